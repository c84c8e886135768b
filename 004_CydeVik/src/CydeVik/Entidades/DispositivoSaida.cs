/*
 * Output device parsed in TratarDispositivo from 5 bytes: a 4-byte output id, then one byte for
 * the default value.
 */
using System;

namespace CydeVik.Entidades
{
    public class DispositivoSaida : Dispositivo
    {
        public int IdSaida { get; set; }
        public byte ValorDefault { get; set; }

        public override void TratarDispositivo(ref byte[] array)
        {
            IdSaida = BitConverter.ToInt32(this.DeslocaArrayBytesNumeros(ref array, 4), 0);
            ValorDefault = this.DeslocaArrayBytes(ref array, 1)[0];
        }
    }
}
