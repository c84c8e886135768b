/*
 * Parses one named property from a byte array passed by ref: a one-byte length and the name, then
 * a 16-bit length and the value. Names are therefore at most 255 bytes and values at most 32767.
 */
using System;
using System.Text;

namespace CydeVik.Entidades
{
    public class PropriedadesExtensiveis : TratamentoEntidade
    {
        private string identificacao;
        private string valor;

        public PropriedadesExtensiveis(ref byte[] array)
        {
            try
            {
                int tamanho = this.DeslocaArrayBytesNumeros(ref array, 1)[0];
                identificacao = Encoding.Default.GetString(this.DeslocaArrayBytes(ref array, tamanho));
                int tamanhoValor = BitConverter.ToInt16(this.DeslocaArrayBytesNumeros(ref array, 2), 0);
                valor = Encoding.Default.GetString(this.DeslocaArrayBytes(ref array, tamanhoValor));
            }
            catch (Exception)
            {
                // A bare throw passes any exception from the reads to the caller with its original
                // stack trace, and the partly filled object is never returned.
                throw;
            }
        }

        public string Identificacao
        {
            get { return identificacao; }
            set { identificacao = value; }
        }

        public string Valor
        {
            get { return valor; }
            set { valor = value; }
        }
    }
}
