/*
 * Builds a fixed nine-byte message with Tipo 0, Codigo 3 and the given Numero that carries only
 * the header. GetEnumerator and Escrever emit the same bytes, with numbers reversed from
 * BitConverter order.
 */
using System;
using System.Collections;

namespace CydeVik.DriverCliente.Envio
{
    public class R00_03RecebidaAceita : MsgEnvioSenior
    {
        public R00_03RecebidaAceita(byte numero)
        {
            // Fixed at 9 because the header is the whole packet. GetArrayBytes also sizes its
            // buffer from this value.
            Tamanho = BitConverter.GetBytes((uint)9);
            Numero = numero;
            Tipo = 0;
            Codigo = 3;
            TamanhoCabecalho = BitConverter.GetBytes(Utils.TAMANHO_CABECALHO);
        }

        public override IEnumerator GetEnumerator()
        {
            // Yields Tamanho and TamanhoCabecalho with their bytes reversed, and the three single
            // bytes between them unchanged.
            int posicao = 0;
            while (posicao < Tamanho.Length)
            {
                yield return Tamanho[Tamanho.Length - 1 - posicao];
                posicao++;
            }

            yield return Numero;
            yield return Tipo;
            yield return Codigo;


            posicao = 0;
            while (posicao < TamanhoCabecalho.Length)
            {
                yield return TamanhoCabecalho[TamanhoCabecalho.Length - 1 - posicao];
                posicao++;
            }
        }

        public override byte[] Escrever()
        {
            try
            {
                int posicao = 0;
                // The array size must stay equal to Tamanho, since the five writes below make up
                // the whole packet.
                byte[] pacote = new byte[9];

                AcrescentarPacote(ref posicao, ref pacote, Tamanho);
                AcrescentarPacote(ref posicao, ref pacote, Numero);
                AcrescentarPacote(ref posicao, ref pacote, Tipo);
                AcrescentarPacote(ref posicao, ref pacote, Codigo);
                AcrescentarPacote(ref posicao, ref pacote, TamanhoCabecalho);
                return pacote;
            }
            catch (Exception e)
            {
                throw new Exception("R00_03RecebidaAceita -> " + e.Message);
            }
        }

        /// <summary>
        /// True only when the first four bytes, read big-endian, equal the array length.
        /// </summary>
        public override bool ValidarMensagem(byte[] array)
        {
            if (LerArrayBytesNumeros(array, 0, 4) == array.Length)
                return true;
            else
                return false;
        }
    }
}
