/*
 * Decodes a single photo-update notice and raises Driver.RaiseM05_43AtualizacaoFoto. The payload
 * has fixed widths: a 4-byte device id, a 23-byte person id, an 8-byte timestamp and a 12-byte
 * text field, 47 bytes in all. Like the other reception messages, it is parsed on a pool thread
 * from a copied payload.
 */
using System;
using System.Text;
using System.Threading;
using CydeVik.Entidades;
using CydeVik.LOG;

namespace CydeVik.DriverCliente.Recepcao
{
    public class M05_43AtualizacaoFoto:MsgRespostaSenior
    {
        public override void FormarRetorno()
        {
            try
            {
                M05_43AtualizacaoFoto msg = new M05_43AtualizacaoFoto();
                msg.Conteudo = this.Conteudo;
                msg.Numero = this.Numero;
                msg.BufferOriginal = this.BufferOriginal;
                msg.TamanhoCabecalho = this.TamanhoCabecalho;
                msg.Mensagem = this.Mensagem;
                msg.TamanhoMensagem = this.TamanhoMensagem;
                ThreadPool.QueueUserWorkItem(new WaitCallback(ExecutarThread), msg);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        void ExecutarThread(object o)
        {
            try
            {
                Thread.Sleep(1);
                M05_43AtualizacaoFoto msg = (M05_43AtualizacaoFoto)o;
                byte Numero = msg.Numero;
                byte[] byteArray = new byte[msg.Conteudo.Length];
                Array.Copy(msg.Conteudo, byteArray, msg.Conteudo.Length);
                int dispositivo = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref byteArray, 4), 0);
                // The bytes are decoded with the runtime's default encoding and are not trimmed,
                // so any padding within the 23 bytes stays in the string.
                string personId = System.Text.Encoding.Default.GetString(DeslocaArrayBytes(ref byteArray, 23));
                // The 8-byte number becomes a DateTime through Utils.ConverterNumeroParaData.
                DateTime updateTimeStamp = Utils.ConverterNumeroParaData(BitConverter.ToInt64(DeslocaArrayBytesNumeros(ref byteArray, 8), 0));
                string cpf = System.Text.Encoding.Default.GetString(DeslocaArrayBytes(ref byteArray, 12));

                // The argument order differs from the other events: the device comes first and the
                // message number last.
                Driver.RaiseM05_43AtualizacaoFoto(dispositivo, cpf, personId, updateTimeStamp, Numero);

            }
            catch (Exception ex)
            {
                LOGManager.GetInstance().GravaLogException(new Exception($"M05_40DeletaListaSenhas -> {ex.Message}"));
            }
        }
    }
}
