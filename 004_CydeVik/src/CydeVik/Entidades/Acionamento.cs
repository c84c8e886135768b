/*
 * Builds Dispositivo, Saida and Tempo from a binary buffer. The constructor asks the by-ref array
 * for 4, 4 and then 2 bytes, in that order, and converts each chunk with BitConverter at index 0.
 */
using System;

namespace CydeVik.Entidades
{
    public class Acionamento : TratamentoEntidade
    {
        public int Dispositivo { get; set; }

        public int Saida { get; set; }

        public short Tempo { get; set; }

        public Acionamento(ref byte[] array)
        {
            Dispositivo = BitConverter.ToInt32(this.DeslocaArrayBytesNumeros(ref array, 4), 0);
            Saida = BitConverter.ToInt32(this.DeslocaArrayBytesNumeros(ref array, 4), 0);
            Tempo = BitConverter.ToInt16(this.DeslocaArrayBytesNumeros(ref array, 2), 0);
        }
    }
}
