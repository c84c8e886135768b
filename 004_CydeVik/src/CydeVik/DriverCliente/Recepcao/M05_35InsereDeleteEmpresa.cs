/*
 * Decodes a company insert/update or delete message on a pool thread and raises one of two driver
 * events with the decoded Empresa and a list of ints. FormarRetorno hands a copy of the received
 * fields to ExecutarThread. That method reads the fields from the front of a private copy of the
 * payload: an operation byte, the company, a 2-byte count and then that many 4-byte values. Unlike
 * most of its neighbours, it leaves RespondeMensagemRecebida at the base default.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CydeVik.Entidades;
using CydeVik.LOG;

namespace CydeVik.DriverCliente.Recepcao
{
    public class M05_35InsereDeleteEmpresa:MsgRespostaSenior
    {
        public override void FormarRetorno()
        {
            try
            {
                M05_35InsereDeleteEmpresa msg = new M05_35InsereDeleteEmpresa();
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
                M05_35InsereDeleteEmpresa msg = (M05_35InsereDeleteEmpresa)o;
                byte Numero = msg.Numero;
                byte[] ByteArray = new byte[msg.Conteudo.Length];
                Array.Copy(msg.Conteudo, ByteArray, msg.Conteudo.Length);
                List<int> lista =new List<int>();
                // The first byte selects the operation and is cast to Utils.Operacao; it is read
                // before the company record.
                Utils.Operacao operacao = (Utils.Operacao)Convert.ToInt32(DeslocaArrayBytes(ref ByteArray, 1)[0]);

                // Empresa consumes its own bytes from the front of the working copy, so the count
                // below starts right after the company record.
                Empresa empresa = new Empresa(ref ByteArray, true);

                // The count is a 16-bit value. For example, a count of 3 makes the loop read 12
                // more bytes.
                int tam = Convert.ToInt32(BitConverter.ToInt16(DeslocaArrayBytesNumeros(ref ByteArray, 2), 0));
                for (int i = 0; i < tam; i++)
                {
                    lista.Add(BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref ByteArray, 4), 0));
                }

                // Any operation value other than these two is still parsed, but no event is
                // raised.
                if (operacao == Utils.Operacao.InserirAtualizar)
                {
                    Driver.RaiseM05_35InsereAtualizaEmpresa(this.Numero, empresa, lista);
                }
                else if (operacao == Utils.Operacao.Excluir)
                {
                    Driver.RaiseM05_35DeleteEmpresa(Numero, empresa, lista);
                }

            }
            catch (Exception ex)
            {
                LOGManager.GetInstance().GravaLogException(new Exception($"M05_35InsereDeleteEmpresa -> {ex.Message}"));
            }
        }
    }
}
