/*
 * Builds a header-only message asking for the date and time: size, number, type, code and header
 * length, with no body. Because there is no body, the size field and the header-length field carry
 * the same value, and Escrever allocates exactly that many bytes. ValidarMensagem accepts any
 * array whose first four bytes decode to its own length.
 */
using System;
using System.Collections;

namespace CydeVik.DriverCliente.Envio
{
    public class M04_04SolicitaDataHora : MsgEnvioSenior
    {
        public M04_04SolicitaDataHora(byte numero)
        {
            this.Tamanho = BitConverter.GetBytes((UInt32)Constantes.Checagem.TamanhoMsgCabecalhoPadrão);
            this.Numero = numero;
            this.Tipo = (int)Objeto.Geral;
            this.Codigo = (int)(EnvioSeniorGeral.SolicitaDataHora);
            TamanhoCabecalho = BitConverter.GetBytes((UInt16)Constantes.Checagem.TamanhoMsgCabecalhoPadrão);
        }

        /// <summary>
        /// Yields the header fields only, with size and header length in reverse of BitConverter's
        /// byte order.
        /// </summary>
        public override IEnumerator GetEnumerator()
        {
            for (int posicao = 0; posicao < Tamanho.Length; posicao++)
                yield return Tamanho[Tamanho.Length - 1 - posicao];

            yield return Numero;
            yield return Tipo;
            yield return Codigo;

            for (int posicao = 0; posicao < TamanhoCabecalho.Length; posicao++)
                yield return TamanhoCabecalho[TamanhoCabecalho.Length - 1 - posicao];
        }

        public override byte[] Escrever()
        {
            try
            {
                int posicao = 0;
                byte[] pacote = new byte[Constantes.Checagem.TamanhoMsgCabecalhoPadrão];

                this.AcrescentarPacote(ref posicao, ref pacote, Tamanho);
                this.AcrescentarPacote(ref posicao, ref pacote, Numero);
                this.AcrescentarPacote(ref posicao, ref pacote, Tipo);
                this.AcrescentarPacote(ref posicao, ref pacote, Codigo);
                this.AcrescentarPacote(ref posicao, ref pacote, TamanhoCabecalho);

                return pacote;
            }
            catch (Exception ex)
            {
                // Rethrown with the class name in front; only the message survives.
                throw new Exception("M04_04SolicitaDataHora -> " + ex.Message);
            }
        }

        public override bool ValidarMensagem(byte[] array)
        {
            int tamanhoPacote = this.LerArrayBytesNumeros(array, 0, 4);
            if (tamanhoPacote == array.Length)
                return true;
            else
                return false;
        }
    }
}
