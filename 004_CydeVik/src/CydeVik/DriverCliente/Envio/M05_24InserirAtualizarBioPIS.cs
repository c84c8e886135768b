/*
 * Builds the outgoing message with Tipo 5 and Codigo 24 that inserts or updates biometric
 * templates keyed by a PIS instead of a person and card. The constructor encodes the PIS as text,
 * then the technology byte, the template count and each template with a two-byte length, summing
 * the size once. GetEnumerator yields the bytes for the base GetArrayBytes, and Escrever writes
 * the same layout into an array. Numbers are reversed from BitConverter order, while PIS and
 * template bytes are not.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CydeVik.Entidades;


namespace CydeVik.DriverCliente.Envio
{
    public class M05_24InserirAtualizarBioPIS: MsgEnvioSenior
    {
        /// <summary>
        /// Computed once in the constructor. Changing Templates afterwards leaves it and Tamanho
        /// unchanged.
        /// </summary>
        private uint tamanhoPacote;
        private byte[] pis;

        private byte tecnologiaBio;

        private byte quantidadeTemplates;

        public byte QuantidadeTemplates
        {
            get { return quantidadeTemplates; }
            set { quantidadeTemplates = value; }
        }

        private List<BytesTemplatesCadastros> templates = new List<BytesTemplatesCadastros>() { };

        public List<BytesTemplatesCadastros> Templates
        {
            get { return templates; }
            set { templates = value; }
        }

        public M05_24InserirAtualizarBioPIS(byte numero, CadastroBioPis listaTemplate)
            : base()
        {
            // 2 accounts for the tecnologiaBio and quantidadeTemplates bytes. Each template adds
            // its length plus 2.
            int calcularTamanho = 2;
            Numero = numero;
            Tipo = 5;
            Codigo = 24;
            TamanhoCabecalho = BitConverter.GetBytes(Utils.TAMANHO_CABECALHO);

            if (listaTemplate.Pis != "" && listaTemplate.Pis != null)
            {
                // Shorter values get leading zeros, for example "123" becomes "000000000123". A
                // value of 12 or more characters is kept whole, so the packet grows with it.
                pis = System.Text.Encoding.Default.GetBytes(listaTemplate.Pis.PadLeft(12,'0'));
            }
            else
            {
                // A null or empty PIS is sent as 12 zero bytes.
                pis = new byte[12];
            }

            tecnologiaBio = listaTemplate.TecnologiaBio;
            quantidadeTemplates = (byte)listaTemplate.Biometria.Count;
            for (int i = 0; i < listaTemplate.Biometria.Count; i++)
            {
                // Convert.ToInt16 throws OverflowException when a template exceeds 32767 bytes.
                templates.Add(new BytesTemplatesCadastros()
                {
                    Tamanhotemplate = BitConverter.GetBytes(Convert.ToInt16(listaTemplate.Biometria[i].Template.Length)),
                    Template = listaTemplate.Biometria[i].Template
                });
                calcularTamanho += (listaTemplate.Biometria[i].Template.Length + 2);
            }

            // Example: PIS "123" (12 bytes) with one 500-byte template gives 9 + 12 + 2 + 502 =
            // 525.
            tamanhoPacote = (uint)(9 + pis.Length + +calcularTamanho);
            Tamanho = BitConverter.GetBytes(tamanhoPacote);

        }

        /// <summary>
        /// The order must match Escrever: header, PIS as is, technology, count, then a reversed
        /// length and the raw data for each template.
        /// </summary>
        public override IEnumerator GetEnumerator()
        {
            //envia os bytes do array na ordem inversa (big endian)
            int posicao = 0;
            //envia os bytes para a stream da leitora.
            //nesse caso envia 4 bytes.
            while (posicao < Tamanho.Length)
            {
                yield return Tamanho[Tamanho.Length - 1 - posicao];
                posicao++;
            }

            yield return Numero;
            yield return Tipo;
            yield return Codigo;

            //envia os bytes do array na ordem inversa (big endian)
            posicao = 0;
            //envia os bytes para a stream da leitora.
            while (posicao < TamanhoCabecalho.Length)
            {
                yield return TamanhoCabecalho[TamanhoCabecalho.Length - 1 - posicao];
                posicao++;
            }

            posicao = 0;
            while (posicao < pis.Length)
            {
                yield return pis[posicao];
                posicao++;
            }

            yield return tecnologiaBio;


            yield return QuantidadeTemplates;

            posicao = 0;
            while (posicao < templates.Count)
            {

                int posicaoK = 0;
                while (posicaoK < templates[posicao].Tamanhotemplate.Length)
                {
                    yield return templates[posicao].Tamanhotemplate[templates[posicao].Tamanhotemplate.Length - 1 - posicaoK];
                    posicaoK++;
                }

                posicaoK = 0;
                while (posicaoK < templates[posicao].Template.Length)
                {
                    yield return templates[posicao].Template[posicaoK];
                    posicaoK++;
                }

                posicao++;
            }

        }

        /// <summary>
        /// Any exception is rethrown with the class name added to its message.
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
                AcrescentarPacoteString(ref posicao, ref pacote, pis);
                AcrescentarPacote(ref posicao, ref pacote, tecnologiaBio);
                AcrescentarPacote(ref posicao, ref pacote, QuantidadeTemplates);
                for (int i = 0; i < templates.Count; i++)
                {
                    AcrescentarPacote(ref posicao, ref pacote, templates[i].Tamanhotemplate);
                    AcrescentarPacoteString(ref posicao, ref pacote, templates[i].Template);
                }

                return pacote;

            }
            catch (Exception e)
            {
                throw new Exception("M05_24InserirAtualizarBioPIS -> " + e.Message);
            }
        }
        /// <summary>
        /// Compares the big-endian first four bytes with the array length.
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
