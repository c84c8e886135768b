/*
 * Describes one event collection request for a device: a date range and a range of sequence
 * numbers. It is parsed from 28 bytes of a byte array passed by ref (a 4-byte device, two 4-byte
 * dates, two 8-byte values), or filled through the parameterless constructor and the properties.
 */
using System;

namespace CydeVik.Entidades
{
    public class ItemColetaEventos : TratamentoEntidade
    {
        private int dispositivo;
        private DateTime dataInicial;
        private DateTime dataFinal;
        private long nsrInicial;
        private long nsrFinal;

        public ItemColetaEventos() { }

        public ItemColetaEventos(ref byte[] array)
        {
            dispositivo = BitConverter.ToInt32(this.DeslocaArrayBytesNumeros(ref array, 4), 0);
            // Dates arrive as 32-bit numbers and are turned into DateTime by
            // Utils.ConverterNumeroParaData.
            dataInicial = Utils.ConverterNumeroParaData(BitConverter.ToInt32(this.DeslocaArrayBytesNumeros(ref array, 4), 0));
            dataFinal = Utils.ConverterNumeroParaData(BitConverter.ToInt32(this.DeslocaArrayBytesNumeros(ref array, 4), 0));
            nsrInicial = BitConverter.ToInt64(this.DeslocaArrayBytesNumeros(ref array, 8), 0);
            // Written through the property rather than the field; the setter only stores the
            // value, so the effect is the same.
            NsrFinal = BitConverter.ToInt64(this.DeslocaArrayBytesNumeros(ref array, 8), 0);
        }

        public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        public DateTime DataInicial
        {
            get { return dataInicial; }
            set { dataInicial = value; }
        }

        public DateTime DataFinal
        {
            get { return dataFinal; }
            set { dataFinal = value; }
        }

        public long NsrInicial
        {
            get { return nsrInicial; }
            set { nsrInicial = value; }
        }

        public long NsrFinal
        {
            get { return nsrFinal; }
            set { nsrFinal = value; }
        }
    }
}
