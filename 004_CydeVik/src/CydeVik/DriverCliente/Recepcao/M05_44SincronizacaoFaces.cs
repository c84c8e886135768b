/*
 * Decodes a batch of face-photo records for one device and raises a single
 * Driver.RaiseM05_44AtualizacaoFoto with the whole list. Records have variable length. Each one
 * carries its own length, which sets how many bytes its last text field takes. The usual
 * copy-then-queue handoff moves the parsing onto a pool thread.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using CydeVik.Entidades;
using CydeVik.LOG;

namespace CydeVik.DriverCliente.Recepcao
{
    public class M05_44SincronizacaoFaces:MsgRespostaSenior
    {
        public override void FormarRetorno()
        {
            try
            {
                M05_44SincronizacaoFaces msg = new M05_44SincronizacaoFaces();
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
                M05_44SincronizacaoFaces msg = (M05_44SincronizacaoFaces)o;
                byte Numero = msg.Numero;
                byte[] byteArray = new byte[msg.Conteudo.Length];

                Array.Copy(msg.Conteudo, byteArray, msg.Conteudo.Length);

                List<DadosPessoaFoto> listaDados = new List<DadosPessoaFoto>();

                int dispositivo = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref byteArray, 4), 0);
                // This count says how many variable-length records follow.
                int qtd = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref byteArray, 4), 0);


                for (int i = 0; i < qtd; i++)
                {
                    DadosPessoaFoto dados = new DadosPessoaFoto();

                    // DataLength covers the rest of the record after this 4-byte field: the person
                    // id, the timestamp and the text.
                    dados.DataLength = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref byteArray, 4), 0);
                    dados.PersonId = System.Text.Encoding.Default.GetString(DeslocaArrayBytes(ref byteArray, 23));
                    dados.UpdateTime = Utils.ConverterNumeroParaData(BitConverter.ToInt64(DeslocaArrayBytesNumeros(ref byteArray, 8), 0));
                    // The fixed parts take 23 + 8 = 31 bytes, and the text takes whatever remains.
                    // For example, with DataLength 42 the text is 11 bytes, and the whole record
                    // uses 4 + 42 = 46 bytes.
                    dados.Cpf = System.Text.Encoding.Default.GetString(DeslocaArrayBytes(ref byteArray, dados.DataLength - 31));
                    listaDados.Add(dados);

                }
                Driver.RaiseM05_44AtualizacaoFoto(listaDados, dispositivo, Numero);
            }
            catch (Exception ex)
            {
                // An error in any record drops the whole batch. The exception is logged and no
                // event is raised.
                LOGManager.GetInstance().GravaLogException(new Exception($"M05_40DeletaListaSenhas -> {ex.Message}"));
            }
        }
    }
}
