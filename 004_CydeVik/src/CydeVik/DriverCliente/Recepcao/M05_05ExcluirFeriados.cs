/*
 * Handles a request to delete the holidays of a device. FormarRetorno queues a copy of the message
 * on the thread pool. The worker copies the payload, reads the four-byte device code and passes it
 * with the message number to Driver.RaiseM05_05DeleteFeriados. No holiday data is read, and
 * failures end in a log entry.
 */
namespace CydeVik.DriverCliente.Recepcao
{
    using System;
    using System.Threading;
    using CydeVik.Entidades;
    using CydeVik.LOG;
    public class M05_05ExcluirFeriados : MsgRespostaSenior
    {
        public M05_05ExcluirFeriados()
        {
            RespondeMensagemRecebida = true;
        }

        public override void FormarRetorno()
        {
            try
            {
                M05_05ExcluirFeriados objeto = new M05_05ExcluirFeriados();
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
                M05_05ExcluirFeriados obj = (M05_05ExcluirFeriados)o;

                byte numero = obj.Numero;
                byte[] Conteudo = new byte[obj.Conteudo.Length];
                Array.Copy(obj.Conteudo, Conteudo, obj.Conteudo.Length);
                // Deslocar os 4 bytes dos códigos
                int dispositivo = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref Conteudo, 4), 0);
               
                // Only the message number and the device reach the handler; if reading the device
                // code throws, the catch below logs it and this call is skipped.
                Driver.RaiseM05_05DeleteFeriados(numero, dispositivo);

            }
            catch (Exception e)
            {
                LOGManager.GetInstance().GravaLogException(new Exception("M05_05ExcluirFeriados -> " + e.Message));
            }
        }
    }
}
