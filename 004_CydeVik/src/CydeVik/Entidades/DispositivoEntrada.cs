/*
 * Dispositivo subtype whose TratarDispositivo reads a single 4-byte IdEntrada from the by-ref
 * buffer.
 */
using System;

namespace CydeVik.Entidades
{
    public class DispositivoEntrada : Dispositivo
    {
        public int IdEntrada { get; set; }

        public override void TratarDispositivo(ref byte[] array)
        {
            IdEntrada = BitConverter.ToInt32(this.DeslocaArrayBytesNumeros(ref array, 4), 0);
        }
    }
}
