/*
 * Builds the outgoing message with Tipo 5 and Codigo 17 that registers biometric templates for a
 * person and card. The constructor encodes the person, an eight-byte card number, the technology
 * byte and a template count, and wraps each template with a two-byte length. It sums every part
 * into tamanhoPacote. GetEnumerator and Escrever then emit the same layout: header, person, card,
 * technology, count, and then length followed by data for each template. Numbers are reversed from
 * BitConverter order, while person and template bytes keep their own order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CydeVik.Entidades;


namespace CydeVik.DriverCliente.Envio
{
    public class M05_17CadastraBiometria: MsgEnvioSenior
    {
        /// <summary>
        /// Set only in the constructor. Replacing Pessoa, Cartao or Templates later does not update
        /// it or Tamanho, and Escrever allocates exactly this many bytes.
        /// </summary>
        private uint tamanhoPacote;
        private byte[] pessoa;

        public byte[] Pessoa
        {
            get { return pessoa; }
            set { pessoa = value; }
        }

        private byte[] cartao;

        public byte[] Cartao
        {
            get { return cartao; }
            set { cartao = value; }
        }

        private byte tecnologiaBio;

        public byte TecnologiaBio
        {
            get { return tecnologiaBio; }
            set { tecnologiaBio = value; }
        }

        private byte quantidadeTemplates;

        public byte QuantidadeTemplates
        {
            get { return quantidadeTemplates; }
            set { quantidadeTemplates = value; }
        }

        /// <summary>
        /// One entry per Biometria item, in input order, each holding the template's two-byte
        /// length and its raw bytes.
        /// </summary>
        private List<BytesTemplatesCadastros> templates = new List<BytesTemplatesCadastros>() { };

        public List<BytesTemplatesCadastros> Templates
        {
            get { return templates; }
            set { templates = value; }
        }

        public M05_17CadastraBiometria(byte numero, CadastroBio listaTemplate)
            : base()
        {
            // Starts at 2 for the tecnologiaBio and quantidadeTemplates bytes. Each template then
            // adds its own length plus 2 for its length field.
            int calcularTamanho = 2;
            Numero = numero;
            Tipo = 5;
            Codigo = 17;
            TamanhoCabecalho = BitConverter.GetBytes(Utils.TAMANHO_CABECALHO);

            if (listaTemplate.Pessoa != "" && listaTemplate.Pessoa != null)
            {
                pessoa = System.Text.Encoding.Default.GetBytes(listaTemplate.Pessoa);
            }
            else
            {
                // With no person, 23 zero bytes are sent instead. A non-empty person is sent at
                // its encoded length, unpadded.
                pessoa = new byte[23];
            }

            // The card number becomes eight bytes, reversed on output.
            cartao = BitConverter.GetBytes((ulong)listaTemplate.Cartao);

            tecnologiaBio = listaTemplate.TecnologiaBio;
            quantidadeTemplates = (byte)listaTemplate.Biometria.Count;
            for (int i = 0; i < listaTemplate.Biometria.Count; i++)
            {
                // Convert.ToInt16 throws OverflowException for a template longer than 32767 bytes,
                // so the constructor fails on such input.
                templates.Add(new BytesTemplatesCadastros()
                {
                    Tamanhotemplate = BitConverter.GetBytes(Convert.ToInt16(listaTemplate.Biometria[i].Template.Length)),
                    Template = listaTemplate.Biometria[i].Template
                });
                calcularTamanho += (listaTemplate.Biometria[i].Template.Length + 2);
            }

            // Example: no person (23 bytes) and templates of 400 and 380 bytes give 9 + 23 + 8 + 2
            // + 402 + 382 = 826.
            tamanhoPacote = (uint)(9 + pessoa.Length + cartao.Length + + calcularTamanho);
            Tamanho = BitConverter.GetBytes(tamanhoPacote);

        }

        /// <summary>
        /// Yields the packet in wire order. Each template's length bytes are reversed, but its data
        /// bytes are yielded front to back.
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
            while (posicao < pessoa.Length)
            {
                yield return pessoa[posicao];
                posicao++;
            }

            posicao = 0;
            //envia os bytes para a stream da leitora.
            while (posicao < cartao.Length)
            {
                yield return cartao[cartao.Length - 1 - posicao];
                posicao++;
            }

            yield return TecnologiaBio;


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
        /// Writes the same layout as GetEnumerator. The loop must keep length-then-data per
        /// template, or the receiver would misread every following template.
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
                AcrescentarPacoteString(ref posicao, ref pacote, pessoa);
                AcrescentarPacote(ref posicao, ref pacote, cartao);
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
                throw new Exception("M05_17CadastraBiometria -> " + e.Message);
            }
        }
        /// <summary>
        /// True only when the big-endian number in the first four bytes equals the array length.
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
