/*
 * Turns a received biometric-technology update into a driver event. FormarRetorno copies the
 * received fields into a new instance and queues ExecutarThread on the thread pool. The worker
 * copies the payload, builds an AtualizacaoTecnologiaBio from it and raises
 * Driver.RaiseM05_34AtualizaTecnologiaBio with the message number.
 */
using System;
using System.Threading;
using CydeVik.Entidades;
using CydeVik.LOG;

namespace CydeVik.DriverCliente.Recepcao
{
    public class M05_34AtualizaTecnologiaBio: MsgRespostaSenior
    {
        public M05_34AtualizaTecnologiaBio()
        {
            // Set on every instance, including the copy made in FormarRetorno, for the base class
            // to act on.
            RespondeMensagemRecebida = true;
        }
        public override void FormarRetorno()
        {
            try
            {
                M05_34AtualizaTecnologiaBio msg = new M05_34AtualizaTecnologiaBio();
                msg.Conteudo = this.Conteudo;
                msg.Numero = this.Numero;
                msg.BufferOriginal = this.BufferOriginal;
                msg.TamanhoCabecalho = this.TamanhoCabecalho;
                msg.Mensagem = this.Mensagem;
                msg.TamanhoMensagem = this.TamanhoMensagem;
                // The event fires later on a pool thread, so it may not have fired yet when
                // FormarRetorno returns.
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
                M05_34AtualizaTecnologiaBio msg = (M05_34AtualizaTecnologiaBio)o;
                byte Numero = msg.Numero;
                byte[] byteArray = new byte[msg.Conteudo.Length];
                Array.Copy(msg.Conteudo, byteArray, msg.Conteudo.Length);

                // The constructor takes the working copy by ref, so msg.Conteudo is left
                // unchanged.
                AtualizacaoTecnologiaBio atualizacaoTecnologiaBio = new AtualizacaoTecnologiaBio(ref byteArray);

               Driver.RaiseM05_34AtualizaTecnologiaBio(Numero, atualizacaoTecnologiaBio);
            }
            catch (Exception ex)
            {
                // A failure, such as a null Conteudo, is logged under the type name and swallowed,
                // so no event is raised.
                LOGManager.GetInstance().GravaLogException(new Exception($"M05_34AtualizaTecnologiaBio -> {ex.Message}"));
            }
        }
    }
}
