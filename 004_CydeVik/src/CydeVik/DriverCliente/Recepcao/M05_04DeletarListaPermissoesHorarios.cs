/*
 * Handles a request to delete the permission and schedule list of a device. The constructor sets
 * RespondeMensagemRecebida, and FormarRetorno queues a copy of the message on the thread pool. The
 * worker takes only the four-byte device code from the payload and passes it with the message
 * number to Driver.Raise_M05_04DeletarListaPermissoesHorarios. Errors are logged instead of
 * thrown.
 */
namespace CydeVik.DriverCliente.Recepcao
{
    using System;
    using System.Threading;
    using CydeVik.LOG;

    public class M05_04DeletarListaPermissoesHorarios : MsgRespostaSenior
    {
        public M05_04DeletarListaPermissoesHorarios()
        {
            RespondeMensagemRecebida = true;
        }

        public override void FormarRetorno()
        {
            try
            {
                // The pool thread reads this copy, so property assignments made to this instance
                // after queuing do not reach the worker.
                M05_04DeletarListaPermissoesHorarios objeto = new M05_04DeletarListaPermissoesHorarios();
                objeto.Conteudo = this.Conteudo;
                objeto.Numero = this.Numero;
                objeto.BufferOriginal = this.BufferOriginal;
                objeto.TamanhoCabecalho = this.TamanhoCabecalho;
                objeto.Mensagem = this.Mensagem;
                objeto.TamanhoMensagem = this.TamanhoMensagem;

                ThreadPool.QueueUserWorkItem(ExecutarThread, objeto);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        private void ExecutarThread(object o)
        {
            try
            {
                Thread.Sleep(1);
                M05_04DeletarListaPermissoesHorarios obj = (M05_04DeletarListaPermissoesHorarios)o;

                byte numero = obj.Numero;
                byte[] Conteudo = new byte[obj.Conteudo.Length];
                Array.Copy(obj.Conteudo, Conteudo, obj.Conteudo.Length);
                // Deslocar os 4 bytes dos códigos
                int dispositivo = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref Conteudo, 4), 0);
                
                // Bytes after the device code are not read, so a longer payload still raises the
                // event with the same values.
                Driver.Raise_M05_04DeletarListaPermissoesHorarios(numero, dispositivo);

            

            }
            catch (Exception e)
            {
                LOGManager.GetInstance().GravaLogException(new Exception("M05_04DeletarListaPermissoesHorarios -> " + e.Message));
            }
        }
    }
}
