/*
 * Reads a time range as two 16-bit numbers, start then end, 4 bytes in all, each turned into a
 * TimeSpan by Utils.ConverterNumeroParaHora.
 */
using System;

namespace CydeVik.Entidades
{
    public class FaixaHoraria : TratamentoEntidade
    {
        public FaixaHoraria(ref byte[] array)
        {
            this.HoraInicial = Utils.ConverterNumeroParaHora(BitConverter.ToInt16(this.DeslocaArrayBytesNumeros(ref array, 2), 0));
            this.HoraFinal = Utils.ConverterNumeroParaHora(BitConverter.ToInt16(this.DeslocaArrayBytesNumeros(ref array, 2), 0));
        }
        public TimeSpan HoraInicial { get; set; }
        public TimeSpan HoraFinal { get; set; }
    }
}
