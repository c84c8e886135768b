/*
 * Turns a received event-collection message into a driver event. FormarRetorno copies the received
 * fields and queues ExecutarThread. The worker hands a copy of the payload to ItemColetaEventos
 * for decoding, then raises Driver.RaiseM06_09Coleta.
 */
using System;
using CydeVik.Entidades;
using CydeVik.LOG;

namespace CydeVik.DriverCliente.Recepcao
{
    public class M06_09ColetaEventos : MsgRespostaSenior
    {
        public M06_09ColetaEventos()
        {
            // Set on every instance, including the copy used by the worker, for the base class to
            // act on.
            RespondeMensagemRecebida = true;
        }
        public override void FormarRetorno()
        {
            try
            {
                M06_09ColetaEventos msg = new M06_09ColetaEventos();
                msg.Conteudo = this.Conteudo;
                msg.Numero = this.Numero;
                msg.BufferOriginal = this.BufferOriginal;
                msg.TamanhoCabecalho = this.TamanhoCabecalho;
                msg.Mensagem = this.Mensagem;
                msg.TamanhoMensagem = this.TamanhoMensagem;
                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(ExecutarThread), msg);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }
        void ExecutarThread(object o)
        {
            try
            {
                System.Threading.Thread.Sleep(1);
                M06_09ColetaEventos msg = (M06_09ColetaEventos)o;
                byte Numero = msg.Numero;
                byte[] byteArray = new byte[msg.Conteudo.Length];

                System.Array.Copy(msg.Conteudo, byteArray, msg.Conteudo.Length);

                // Unlike the device commands, the payload is not read here. The whole copied array
                // goes by ref to the ItemColetaEventos constructor.
                ItemColetaEventos item = new ItemColetaEventos(ref byteArray);
                Driver.RaiseM06_09Coleta(Numero,item);
            }
            catch (Exception ex)
            {
                // Decoding errors from the constructor are caught and logged, and the collected
                // item is dropped.
                LOGManager.GetInstance().GravaLogException(new System.Exception($"M06_09ColetaEventos -> {ex.Message}"));
            }
        }
    }
}
