/*
 * Parses an access message from a byte array passed by ref and tags it with the device code given
 * by the caller, which is not part of the bytes. The layout is a 16-bit event, a one-byte length
 * and that many bytes of text, then two flag bytes, so a 10-byte message takes 15 bytes.
 */
using System;
using System.Text;

namespace CydeVik.Entidades
{
    public class MensagemAcesso : TratamentoEntidade
    {
        private int evento;
        private string mensagem;
        private bool exibeDataHora;
        private bool exibeCartao;
        private int codigoDispositivo;

        public MensagemAcesso(ref byte[] array, int dispositivo)
        {
            this.Evento = BitConverter.ToInt16(this.DeslocaArrayBytesNumeros(ref array, 2), 0);
            int tamanhoMensagem = this.DeslocaArrayBytes(ref array, 1)[0];
            this.mensagem = Encoding.Default.GetString(this.DeslocaArrayBytes(ref array, tamanhoMensagem));
            // Convert.ToBoolean on a byte gives true for any nonzero value, so 1 and 255 both turn
            // the flag on.
            this.exibeDataHora = Convert.ToBoolean(this.DeslocaArrayBytes(ref array, 1)[0]);
            ExibeCartao = Convert.ToBoolean(this.DeslocaArrayBytes(ref array, 1)[0]);
            codigoDispositivo = dispositivo;
        }

        public int Evento
        {
            get { return evento; }
            set { evento = value; }
        }

        public string Mensagem
        {
            get { return mensagem; }
            set { mensagem = value; }
        }

        public bool ExibeDataHora
        {
            get { return exibeDataHora; }
            set { exibeDataHora = value; }
        }

        public bool ExibeCartao
        {
            get { return exibeCartao; }
            set { exibeCartao = value; }
        }

        public int CodigoDispositivo
        {
            get { return codigoDispositivo; }
            set { codigoDispositivo = value; }
        }

    }
}
