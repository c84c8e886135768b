using System;
using System.Collections;
using CydeVik.Entidades;

namespace CydeVik.DriverCliente.Envio
{
    /// <summary>
    /// Answer of type 5, code 0. Five numeric fields follow the header, each sent big-endian.
    /// </summary>
    public class R05_00RespostaStatusLista: MsgEnvioSenior
    {
        private uint tamanhoPacote;
        private byte[] dispositivo;
        private byte[] qtdregistro;
        private byte[] qtdBytesUsados;
        private byte[] qtdBytesLivres;
        private byte[] atualizado;

        public R05_00RespostaStatusLista(byte numero, StatusLista status)
        {
            Numero = numero;
            Tipo = 5;
            Codigo = 0;
            TamanhoCabecalho = BitConverter.GetBytes(Utils.TAMANHO_CABECALHO);
            // Field widths come from the types of the StatusLista values and of the date
            // conversion. tamanhoPacote and both writers use the produced lengths, so the frame
            // size follows those types.
            dispositivo = BitConverter.GetBytes(status.Dispositivo);
            qtdregistro = BitConverter.GetBytes(status.Registros);
            qtdBytesUsados = BitConverter.GetBytes(status.Qtdbytes);
            qtdBytesLivres = BitConverter.GetBytes(status.BytesDisponivel);
            atualizado = BitConverter.GetBytes(Utils.ConverterDataParaNumeroLong(status.Atualizado));
            // 9 is the fixed header. The rest is the sum of the five field lengths.
            tamanhoPacote = (uint)(9 + dispositivo.Length + qtdregistro.Length + qtdBytesUsados.Length + qtdBytesLivres.Length + atualizado.Length);
            Tamanho = BitConverter.GetBytes(tamanhoPacote);
        }

        /// <summary>
        /// The field order here must match Escrever, because GetArrayBytes fills exactly Tamanho
        /// bytes.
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

            //envia os bytes do array na ordem inversa (big endian)
            posicao = 0;
            //envia os bytes para a stream da leitora.
            while (posicao < dispositivo.Length)
            {
                yield return dispositivo[dispositivo.Length - 1 - posicao];
                posicao++;
            }
            //envia os bytes do array na ordem inversa (big endian)
            posicao = 0;
            //envia os bytes para a stream da leitora.
            while (posicao < qtdregistro.Length)
            {
                yield return qtdregistro[qtdregistro.Length - 1 - posicao];
                posicao++;
            }
            //envia os bytes do array na ordem inversa (big endian)
            posicao = 0;
            //envia os bytes para a stream da leitora.
            while (posicao < qtdBytesUsados.Length)
            {
                yield return qtdBytesUsados[qtdBytesUsados.Length - 1 - posicao];
                posicao++;
            }

            //envia os bytes do array na ordem inversa (big endian)
            posicao = 0;
            //envia os bytes para a stream da leitora.
            while (posicao < qtdBytesLivres.Length)
            {
                yield return qtdBytesLivres[qtdBytesLivres.Length - 1 - posicao];
                posicao++;
            }

            //envia os bytes do array na ordem inversa (big endian)
            posicao = 0;
            //envia os bytes para a stream da leitora.
            while (posicao < atualizado.Length)
            {
                yield return atualizado[atualizado.Length - 1 - posicao];
                posicao++;
            }


        }

        public override byte[] Escrever()
        {
            try
            {
                int posicao = 0;
                byte[] pacote = new byte[tamanhoPacote];

                // Every body field goes through the reversing append because all of them are
                // numbers, not text.
                AcrescentarPacote(ref posicao, ref pacote, Tamanho);
                AcrescentarPacote(ref posicao, ref pacote, Numero);
                AcrescentarPacote(ref posicao, ref pacote, Tipo);
                AcrescentarPacote(ref posicao, ref pacote, Codigo);
                AcrescentarPacote(ref posicao, ref pacote, TamanhoCabecalho);


                //acrescenta no cabecalho o tipo Dispositivo
                AcrescentarPacote(ref posicao, ref pacote, dispositivo);

                //acrescenta no cabecalho a Qtd de Registros
                AcrescentarPacote(ref posicao, ref pacote, qtdregistro);

                //acrescenta no cabecalho os Bytes usados na Lista
                AcrescentarPacote(ref posicao, ref pacote, qtdBytesUsados);

                //acrescenta no cabecalho os Bytes Livres na Lista
                AcrescentarPacote(ref posicao, ref pacote, qtdBytesLivres);
                //acrescenta no cabecalho a data da atualizacao 
                AcrescentarPacote(ref posicao, ref pacote, atualizado);


                return pacote;

            }
            catch (Exception e)
            {
                throw new Exception("R05_00RespostaStatusLista -> "+e.Message);
            }
        }

        /// <summary>
        /// Passes only when the big-endian length in the first 4 bytes equals the array length.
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
