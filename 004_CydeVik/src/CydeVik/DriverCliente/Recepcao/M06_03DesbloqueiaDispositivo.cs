/*
 * Reads a device-unblock command and raises Driver.RaiseM06_03DesbloqueioDispositivo with the
 * message number and device id. Like the block command, FormarRetorno only copies the received
 * fields and queues the work. The payload is parsed on a pool thread.
 */
using System;
using CydeVik.LOG;

namespace CydeVik.DriverCliente.Recepcao
{
    public class M06_03DesbloqueiaDispositivo : MsgRespostaSenior
    {
        public override void FormarRetorno()
        {
            try
            {
                M06_03DesbloqueiaDispositivo msg = new M06_03DesbloqueiaDispositivo();
                msg.Conteudo = this.Conteudo;
                msg.Numero = this.Numero;
                msg.BufferOriginal = this.BufferOriginal;
                msg.TamanhoCabecalho = this.TamanhoCabecalho;
                msg.Mensagem = this.Mensagem;
                msg.TamanhoMensagem = this.TamanhoMensagem;
                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(ExecutarThread), msg);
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
                System.Threading.Thread.Sleep(1);
                M06_03DesbloqueiaDispositivo msg = (M06_03DesbloqueiaDispositivo)o;
                byte Numero = msg.Numero;
                byte[] byteArray = new byte[msg.Conteudo.Length];

                System.Array.Copy(msg.Conteudo, byteArray, msg.Conteudo.Length);
                // The first four bytes of a private copy of Conteudo become the device id. The
                // received array is not modified.
                int Dispositivo = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref byteArray, 4), 0);

                Driver.RaiseM06_03DesbloqueioDispositivo(Numero,Dispositivo);

            }
            catch (Exception ex)
            {
                // If parsing fails, the error is logged and the unblock event is never raised for
                // that message.
                LOGManager.GetInstance().GravaLogException(new System.Exception($"M06_03DesbloqueiaDispositivo -> {ex.Message}"));
            }
        }
    }
}
