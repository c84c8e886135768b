/*
 * Device whose only data is a module id, read by TratarDispositivo as one 4-byte integer.
 */
using System;

namespace CydeVik.Entidades
{
    public class DispositivoModuloControlador : Dispositivo
    {
        public int IdModulo { get; set; }

        public override void TratarDispositivo(ref byte[] array)
        {
            IdModulo = BitConverter.ToInt32(this.DeslocaArrayBytesNumeros(ref array, 4), 0);
        }
    }
}
