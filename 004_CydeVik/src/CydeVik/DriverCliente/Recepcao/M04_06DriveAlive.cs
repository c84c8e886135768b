/*
 * Handles a keep-alive message. FormarRetorno queues a copy of the message on the thread pool, and
 * the worker forwards only the message number to Driver.RaiseM0406Alive without reading the
 * payload. Failures are written to the log.
 */
namespace CydeVik.DriverCliente.Recepcao
{
    using System;
    using System.Threading;

    using CydeVik.LOG;
    
    public class M04_06DriveAlive : MsgRespostaSenior
    {
        public override void FormarRetorno()
        {
            try
            {
                M04_06DriveAlive objeto = new M04_06DriveAlive();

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
                M04_06DriveAlive obj = (M04_06DriveAlive)o;
                byte numero = obj.Numero;

                // No payload field is decoded here, so the content of Conteudo does not affect
                // this event.
                Driver.RaiseM0406Alive(numero);
            }
            catch (Exception e)
            {
                LOGManager.GetInstance().GravaLogException(new Exception("M04_06DriveAlive -> " + e.Message));
            }
        }
    }
}
