/*
 * Builds the outgoing message with Tipo 6 and Codigo 1 that carries a list of property/value text
 * pairs. The constructor encodes each pair with a one-byte length before the property and before
 * the value, stores them in listaStatus and sums the size. GetEnumerator and Escrever then emit
 * the header, a one-byte count and the pairs in input order. Only Tamanho and TamanhoCabecalho are
 * reversed, because every other field is a single byte or raw text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CydeVik.Entidades;

namespace CydeVik.DriverCliente.Envio
{
    public class R06_01StatusDispositivo : MsgEnvioSenior
    {
        private uint tamanhoPacote;
        /// <summary>
        /// Number of pairs, sent as one byte before them.
        /// </summary>
        private byte quantidadeStatus;
        private List<BytesStatusDispositivo> listaStatus = new List<BytesStatusDispositivo>() { };

        public R06_01StatusDispositivo(byte numero, List<StatusDispositivo> status)
        {
            // Starts at 1 for the quantidadeStatus byte.
            uint calculoTamanho = 1;
            Numero = numero;
            Tipo = 6;
            Codigo = 1;
            // Convert.ToByte throws OverflowException for more than 255 entries.
            quantidadeStatus =  Convert.ToByte(status.Count);
            for (int i = 0; i < status.Count; i++)
            {
                BytesStatusDispositivo statusDispositivo = new BytesStatusDispositivo();
                // Encoding.GetBytes throws ArgumentNullException if Propriedade or Valor is null.
                statusDispositivo.Propriedade = System.Text.Encoding.Default.GetBytes(status[i].Propriedade);
                // A property or value over 255 encoded bytes makes Convert.ToByte throw, because
                // its length must fit in one byte.
                statusDispositivo.TamanhoPropriedade = Convert.ToByte(statusDispositivo.Propriedade.Length);
                statusDispositivo.Valor = System.Text.Encoding.Default.GetBytes(status[i].Valor);
                statusDispositivo.TamanhoValor = Convert.ToByte(statusDispositivo.Valor.Length);
                // Each pair adds both texts plus 2 for its two length bytes.
                calculoTamanho += (uint)(statusDispositivo.Propriedade.Length + statusDispositivo.Valor.Length + 2);
                listaStatus.Add(statusDispositivo);
            }
            TamanhoCabecalho = BitConverter.GetBytes(Utils.TAMANHO_CABECALHO);
            // Example: one pair "Modo"/"ON" in a single-byte encoding gives 9 + 1 + (4 + 2 + 2) =
            // 18.
            tamanhoPacote = 9 + calculoTamanho;
            Tamanho = BitConverter.GetBytes(tamanhoPacote);
        }

        public override IEnumerator GetEnumerator()
        {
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

            yield return quantidadeStatus;

            posicao = 0;
            // Each entry goes out as length byte, property bytes, length byte, value bytes, with
            // nothing reversed.
            while (posicao < listaStatus.Count)
            {
                yield return listaStatus[posicao].TamanhoPropriedade;

                int posicaok = 0;
                while (posicaok < listaStatus[posicao].Propriedade.Length)
                {
                    yield return listaStatus[posicao].Propriedade[posicaok];
                    posicaok++;
                }

                yield return listaStatus[posicao].TamanhoValor;

                posicaok = 0;
                while (posicaok < listaStatus[posicao].Valor.Length)
                {
                    yield return listaStatus[posicao].Valor[posicaok];
                    posicaok++;
                }

                posicao++;
            }
        }

        /// <summary>
        /// Mirrors GetEnumerator. The entry loop must keep the same field order, or the receiver
        /// would read lengths from text bytes.
        /// </summary>
        public override byte[] Escrever()
        {
            try
            {
                int posicao = 0;
                byte[] pacote = new byte[tamanhoPacote];

                AcrescentarPacote(ref posicao, ref pacote, Tamanho);
                AcrescentarPacote(ref posicao, ref pacote, Numero);
                AcrescentarPacote(ref posicao, ref pacote, Tipo);
                AcrescentarPacote(ref posicao, ref pacote, Codigo);
                AcrescentarPacote(ref posicao, ref pacote, TamanhoCabecalho);

                AcrescentarPacote(ref posicao, ref pacote, quantidadeStatus);

                for (int i = 0; i < listaStatus.Count; i++)
                {
                    AcrescentarPacote(ref posicao, ref pacote, listaStatus[i].TamanhoPropriedade);
                    AcrescentarPacoteString(ref posicao, ref pacote, listaStatus[i].Propriedade);
                    AcrescentarPacote(ref posicao, ref pacote, listaStatus[i].TamanhoValor);
                    AcrescentarPacoteString(ref posicao, ref pacote, listaStatus[i].Valor);
                }

                return pacote;
            }
            catch (Exception e)
            {
                throw new Exception("R06_01StatusDispositivo -> " + e.Message);
            }
        }

        /// <summary>
        /// Accepts the array only when its big-endian first four bytes equal its length.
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
