/*
 * Holds one template. The parsing constructor reads a 2-byte length and then takes exactly that
 * many bytes as Template.
 */
using System;

namespace CydeVik.Entidades
{
    public class Biometria : TratamentoEntidade
    {
        public byte[] Template { get; set; }

        public Biometria() { }

        public Biometria(ref byte[] array)
        {
            short tamanhoTemplate = BitConverter.ToInt16(this.DeslocaArrayBytesNumeros(ref array, 2), 0);
            Template = this.DeslocaArrayBytes(ref array, tamanhoTemplate);
        }
    }
}
