/*
 * Decodes an access reply from a byte buffer that the caller passes by reference. Each read strips
 * its bytes from the front of that buffer, so fields must be read in exactly the order below, and
 * the caller keeps whatever is left over. Three one-byte codes come first, then a variable-length
 * list of smart card items, then a tail whose layout depends on the sub-return code. Fields
 * outside the chosen tail keep their defaults.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace CydeVik.Entidades
{
    public class RespostaAcesso : TratamentoEntidade
    {
        private int tipoRetorno;

        private int subRetorno;

        private int tipoPessoa;

        private DateTime dataFinalValidade;

        /// <summary>
        /// Initialized here so that both the parameterless constructor and a reply with zero items
        /// leave an empty list rather than null.
        /// </summary>
        private List<ItemSmartCard> itensSmart = new List<ItemSmartCard>();

        private DateTime dataInicioAfastamento;

        private DateTime dataFinalAfastamento;

        private string mensagemAcessoLiberado;

        private byte nivelAtualPessoa;

        private byte faixaCreditoAcesso;

        private bool verificaBiometria;

        private byte tipoRevistaAleatoria;

        public RespostaAcesso()
        {
        }

        public RespostaAcesso(ref byte[] array)
        {
            // For a single byte, the reversal in DeslocaArrayBytesNumeros changes nothing, and [0]
            // takes that only byte.
            this.tipoRetorno = Convert.ToInt32(this.DeslocaArrayBytesNumeros(ref array, 1)[0]);
            this.subRetorno = Convert.ToInt32(this.DeslocaArrayBytesNumeros(ref array, 1)[0]);
            this.TipoPessoa = Convert.ToInt32(this.DeslocaArrayBytesNumeros(ref array, 1)[0]);
            // Must run before the sub-return branch, because the item list sits between the three
            // header bytes and the tail.
            this.AtualizacaoSmartCard(ref array);
            // At most one case reads a tail. A sub-return code matching none of the three leaves
            // the rest of the buffer unread.
            if (this.subRetorno == (int)Utils.TipoAcesso.NegadoValidade)
            {
                // Eight bytes are reversed and read as an Int64, which the shared converter turns
                // into a date.
                this.dataFinalValidade = Utils.ConverterNumeroParaData(BitConverter.ToInt64(this.DeslocaArrayBytesNumeros(ref array, 8), 0));
                return;
            }
            if (this.subRetorno == (int)Utils.TipoAcesso.NegadoAfastamento)
            {
                this.dataInicioAfastamento = Utils.ConverterNumeroParaData(BitConverter.ToInt64(this.DeslocaArrayBytesNumeros(ref array, 8), 0));
                this.dataFinalAfastamento = Utils.ConverterNumeroParaData(BitConverter.ToInt64(this.DeslocaArrayBytesNumeros(ref array, 8), 0));
                return;
            }
            if (this.subRetorno == (int)Utils.TipoAcesso.Permitido)
            {
                // A fixed 32-byte text field decoded with the system default encoding, so any
                // padding bytes stay in the string.
                this.mensagemAcessoLiberado = Encoding.Default.GetString(this.DeslocaArrayBytes(ref array, 32));
                this.nivelAtualPessoa = this.DeslocaArrayBytesNumeros(ref array, 1)[0];
                this.faixaCreditoAcesso = this.DeslocaArrayBytesNumeros(ref array, 1)[0];
                // Any nonzero byte gives true, and zero gives false.
                this.verificaBiometria = Convert.ToBoolean(this.DeslocaArrayBytesNumeros(ref array, 1)[0]);
                this.tipoRevistaAleatoria = this.DeslocaArrayBytesNumeros(ref array, 1)[0];
            }
        }

        /// <summary>
        /// Layout is a two-byte count, then for each item a two-byte identifier, a two-byte length
        /// and that many text bytes. For count bytes 00 02, the reversed pair 02 00 reads as 2 on a
        /// little-endian host. A zero or negative count skips the loop. A negative length makes the
        /// allocation in the shift helper throw, which is logged and rethrown.
        /// </summary>
        private byte[] AtualizacaoSmartCard(ref byte[] array)
        {
            var itens = BitConverter.ToInt16(this.DeslocaArrayBytesNumeros(ref array, 2), 0);
            for (int i = 0; i < itens; i++)
            {
                byte[] codigo = this.DeslocaArrayBytesNumeros(ref array, 2);
                short tamanhoCodigo = BitConverter.ToInt16(this.DeslocaArrayBytesNumeros(ref array, 2), 0);
                byte[] retorno = this.DeslocaArrayBytes(ref array, tamanhoCodigo);
                this.itensSmart.Add(new ItemSmartCard { Identificador = BitConverter.ToInt16(codigo, 0), Campo = Encoding.Default.GetString(retorno) });
            }

            return array;
        }

        public int TipoRetorno
        {
            get { return this.tipoRetorno; }
            set { this.tipoRetorno = value; }
        }

        public int SubRetorno
        {
            get { return this.subRetorno; }
            set { this.subRetorno = value; }
        }

        public int TipoPessoa
        {
            get { return this.tipoPessoa; }
            set { this.tipoPessoa = value; }
        }

        public List<ItemSmartCard> ItensSmart { get => this.itensSmart; set => this.itensSmart = value; }

        public DateTime DataFinalValidade { get => this.dataFinalValidade; set => this.dataFinalValidade = value; }

        public DateTime DataInicioAfastamento { get => this.dataInicioAfastamento; set => this.dataInicioAfastamento = value; }

        public DateTime DataFinalAfastamento { get => this.dataFinalAfastamento; set => this.dataFinalAfastamento = value; }

        public string MensagemAcessoLiberado { get => this.mensagemAcessoLiberado; set => this.mensagemAcessoLiberado = value; }

        public byte NivelAtualPessoa { get => this.nivelAtualPessoa; set => this.nivelAtualPessoa = value; }

        public byte FaixaCreditoAcesso { get => this.faixaCreditoAcesso; set => this.faixaCreditoAcesso = value; }

        public bool VerificaBiometria { get => this.verificaBiometria; set => this.verificaBiometria = value; }

        public byte TipoRevistaAleatoria { get => this.tipoRevistaAleatoria; set => this.tipoRevistaAleatoria = value; }
    }
}
