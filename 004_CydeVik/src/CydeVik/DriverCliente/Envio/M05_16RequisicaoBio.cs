/*
 * Builds the outgoing message with Tipo 5 and Codigo 16 from a RequisicaoBio. The constructor
 * turns the person, the biometric technology byte and the date into byte fields, and computes the
 * packet size once. The same layout can then be produced in two ways: GetEnumerator yields it byte
 * by byte, which is what the base GetArrayBytes consumes, and Escrever copies it into an array of
 * tamanhoPacote bytes. Numeric fields go out with their bytes reversed from BitConverter order,
 * while the person bytes keep their own order.
 */
using System;
using System.Collections;
using CydeVik.Entidades;

namespace CydeVik.DriverCliente.Envio
{
    public class M05_16RequisicaoBio : MsgEnvioSenior
    {
        /// <summary>
        /// Total packet length, set only by the constructor. Editing Pessoa or Data through the
        /// setters afterwards does not update it or Tamanho.
        /// </summary>
        private uint tamanhoPacote;
        private byte[] pessoa;

        public byte[] Pessoa
        {
            get { return pessoa; }
            set { pessoa = value; }
        }

        private byte tecnologia;

        public byte Tecnologia
        {
            get { return tecnologia; }
            set { tecnologia = value; }
        }
        private byte[] data;

        public byte[] Data
        {
            get { return data; }
            set { data = value; }
        }

        public M05_16RequisicaoBio(byte numero, RequisicaoBio requisicao)
            : base()
        {
            // Counts the single tecnologia byte of the body.
            uint calculoTamanho = 1;
            Numero = numero;
            Tipo = 5;
            Codigo = 16;
            TamanhoCabecalho = BitConverter.GetBytes(Utils.TAMANHO_CABECALHO);

            // A null or empty person goes to the else branch. A non-empty one is sent at whatever
            // byte length Encoding.Default gives, unpadded.
            if (requisicao.Pessoa != "" && requisicao.Pessoa !=null)
            {
                pessoa = System.Text.Encoding.Default.GetBytes(requisicao.Pessoa);
            }
            else
            {
                pessoa = new byte[23];
            }
            tecnologia = requisicao.TecnologiaBio;

            // The date becomes a four-byte unsigned number.
            data = BitConverter.GetBytes((uint)Utils.ConverterDataParaNumero(requisicao.Data));
            // The 9 covers the fixed header (Tamanho, Numero, Tipo, Codigo, TamanhoCabecalho).
            // Example: person "ABC" in a single-byte encoding gives 9 + 3 + 1 + 4 = 17, and no
            // person gives 9 + 23 + 1 + 4 = 37.
            tamanhoPacote = (uint)(9 + pessoa.Length +calculoTamanho +data.Length);
            Tamanho = BitConverter.GetBytes(tamanhoPacote);

        }

        /// <summary>
        /// Indexing with Length - 1 - posicao reverses each number, so on a little-endian machine a
        /// Tamanho of 17 goes out as 00 00 00 11.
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

            yield return tecnologia;



            posicao = 0;
            while (posicao < data.Length)
            {
                yield return data[data.Length - 1 - posicao];
                posicao++;
            }


        }

        /// <summary>
        /// AcrescentarPacote reverses each array it copies and AcrescentarPacoteString does not, so
        /// the result matches GetEnumerator. Any failure is rethrown with the class name prefixed.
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
                AcrescentarPacote(ref posicao, ref pacote, tecnologia);
                AcrescentarPacote(ref posicao, ref pacote, data);
                return pacote;

            }
            catch (Exception e)
            {
                throw new Exception("M05_16RequisicaoBio -> " + e.Message);
            }
        }

        /// <summary>
        /// Accepts the array only when its first four bytes, read big-endian, equal its own length.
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
