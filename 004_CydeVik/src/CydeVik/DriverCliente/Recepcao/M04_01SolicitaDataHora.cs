/*
 * Handles a device's request for the date and time. The constructor sets RespondeMensagemRecebida,
 * and FormarRetorno queues a copy of the message on the thread pool. The worker takes the
 * four-byte device code from the front of the payload and passes it with the message number to
 * Driver.RaiseM04_01SolicitaData, logging any failure.
 */
namespace CydeVik.DriverCliente.Recepcao
{
    using System;
    using System.Threading;

    using CydeVik.Entidades;
    using CydeVik.LOG;

    public class M04_01SolicitaDataHora : MsgRespostaSenior
    {
        public M04_01SolicitaDataHora()
        {
            RespondeMensagemRecebida = true;
        }

        public override void FormarRetorno()
        {
            try
            {
                // The copy is built through the constructor, so the queued instance carries the
                // same RespondeMensagemRecebida flag as this one.
                M04_01SolicitaDataHora objeto = new M04_01SolicitaDataHora();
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
                M04_01SolicitaDataHora obj = (M04_01SolicitaDataHora)o;

                byte numero = obj.Numero;
                byte[] Conteudo = new byte[obj.Conteudo.Length];
                Array.Copy(obj.Conteudo, Conteudo, obj.Conteudo.Length);
                // The device code is the only field read; any bytes after it are ignored.
                int dispositivo = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref Conteudo, 4), 0);
                Driver.RaiseM04_01SolicitaData(numero, dispositivo);

            }
            catch (Exception e)
            {
                LOGManager.GetInstance().GravaLogException(new Exception("M04_01SolicitaDataHora -> " +e.Message));
            }
        }
    }
}
