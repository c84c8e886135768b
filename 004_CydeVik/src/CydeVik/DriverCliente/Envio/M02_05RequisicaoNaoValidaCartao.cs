/*
 * Builds the packet for a card request from a RequisicaoAcesso, carrying reader, event time, GMT
 * offset, holiday flag, card and person. Unlike the other access messages here, it encodes
 * everything once in the constructor and keeps no reference to the request. GetEnumerator and
 * Escrever therefore emit the fields as they stand, including any replaced through the properties,
 * while the size computed at construction stays fixed. ValidarMensagem checks only that the size
 * field equals the array length.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CydeVik;
using CydeVik.Entidades;

namespace CydeVik.DriverCliente.Envio
{
    public class M02_05RequisicaoNaoValidaCartao : MsgEnvioSenior
    {
        byte[] leitor; byte[] data; byte[] gmt; byte feriado; byte[] cartao; byte[] pessoa; uint tamanhoPacote;

        public byte[] Leitor { get => leitor; set => leitor = value; }
        public byte[] Data { get => data; set => data = value; }
        public byte[] Gmt { get => gmt; set => gmt = value; }
        public byte Feriado { get => feriado; set => feriado = value; }
        public byte[] Cartao { get => cartao; set => cartao = value; }
        public byte[] Pessoa { get => pessoa; set => pessoa = value; }

        public M02_05RequisicaoNaoValidaCartao(byte numero, RequisicaoAcesso requisicao)
        {
            // The one byte counted here is the holiday flag, the only single-byte field in the
            // body.
            uint TamanhoPersonID = 1; // 1 periferico;
            this.Numero = numero;
            this.Tipo = (int)Objeto.Acesso;
            this.Codigo = (int)EnvioAcesso.RequisicaoValidaCartao;
            TamanhoCabecalho = BitConverter.GetBytes((UInt16)Constantes.Checagem.TamanhoMsgCabecalhoPadrão);

            leitor = BitConverter.GetBytes(requisicao.Leitor);
            data = BitConverter.GetBytes(Utils.ConverterDataParaNumero(requisicao.Data));
            gmt = BitConverter.GetBytes(requisicao.Gmt);
            feriado = requisicao.Feriado;
            cartao = BitConverter.GetBytes(requisicao.Cartao);
            // A null or empty person becomes 23 zero bytes. Otherwise the encoded text goes in
            // unpadded, so its byte count sets both the field width and the total size.
            if (requisicao.Pessoa != "" && requisicao.Pessoa != null)
                pessoa = Encoding.Default.GetBytes(requisicao.Pessoa);
            else
                pessoa = new byte[23];
            // Header plus reader, date, GMT, the holiday byte, card and person. This value is
            // fixed for the life of the object.
            tamanhoPacote = (UInt32)(Constantes.Checagem.TamanhoMsgCabecalhoPadrão + leitor.Length + data.Length + gmt.Length) + TamanhoPersonID + 
                            (uint)cartao.Length + (uint)pessoa.Length;
            Tamanho = BitConverter.GetBytes(tamanhoPacote);
        }

        /// <summary>
        /// Numeric fields are yielded with their BitConverter bytes reversed; the person bytes keep
        /// their order and come last.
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

            for (int posicao = 0; posicao < Leitor.Length; posicao++)
                yield return Leitor[Leitor.Length - 1 - posicao];

            for (int posicao = 0; posicao < data.Length; posicao++)
                yield return data[data.Length - 1 - posicao];

            for (int posicao = 0; posicao < gmt.Length; posicao++)
                yield return gmt[gmt.Length - 1 - posicao];

            yield return feriado;

            for (int posicao = 0; posicao < cartao.Length; posicao++)
                yield return cartao[cartao.Length - 1 - posicao];

            for (int posicao = 0; posicao < pessoa.Length; posicao++)
                yield return pessoa[posicao];
        }

        public override byte[] Escrever()
        {
            try
            {
                int posicao = 0;
                // Allocated from the size computed in the constructor, so arrays swapped in
                // through the setters must keep their original lengths for the appends to fit.
                byte[] pacote = new byte[tamanhoPacote];
                this.AcrescentarPacote(ref posicao, ref pacote, Tamanho);
                this.AcrescentarPacote(ref posicao, ref pacote, Numero);
                this.AcrescentarPacote(ref posicao, ref pacote, Tipo);
                this.AcrescentarPacote(ref posicao, ref pacote, Codigo);
                this.AcrescentarPacote(ref posicao, ref pacote, TamanhoCabecalho);
                this.AcrescentarPacote(ref posicao, ref pacote, leitor);
                this.AcrescentarPacote(ref posicao, ref pacote, data);
                this.AcrescentarPacote(ref posicao, ref pacote, gmt);
                this.AcrescentarPacote(ref posicao, ref pacote, feriado);
                this.AcrescentarPacote(ref posicao, ref pacote, cartao);
                this.AcrescentarPacoteString(ref posicao, ref pacote, pessoa);
                return pacote;
            }
            catch (Exception ex)
            {
                // Rethrown with the class name in front; only the message survives.
                throw new Exception("M02_05RequisicaoNaoValidaCartao -> " + ex.Message);
            }
        }

        public override bool ValidarMensagem(byte[] array)
        {
            int tamanhoPacote = this.LerArrayBytesNumeros(array, 0, 4);
            // There is no reader check here: a received array passes whenever its first four bytes
            // decode to its own length.
            if (tamanhoPacote == array.Length)
                return true;
            return false;
        }
    }
}
