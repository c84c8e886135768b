/*
 * Decodes a card-list status report from a device. FormarRetorno queues a copy of the message on
 * the thread pool. The worker reads a one-byte status and the four-byte device code and passes
 * both with the message number to Driver.RaiseM05_09StatusLista. Decoding errors are logged.
 */
namespace CydeVik.DriverCliente.Recepcao
{
    using System;
    using System.Threading;

    using CydeVik.LOG;

    public class M05_09StatusListaCartao : MsgRespostaSenior
    {
        public override void FormarRetorno()
        {
            try
            {
                M05_09StatusListaCartao objeto = new M05_09StatusListaCartao();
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
                M05_09StatusListaCartao obj = (M05_09StatusListaCartao)o;
                byte numero = obj.Numero;

                byte[] Conteudo = new byte[obj.Conteudo.Length];
                Array.Copy(obj.Conteudo, Conteudo, obj.Conteudo.Length);

                // Here the status byte comes before the device code, whereas the other messages
                // start with the device code; swapping the two reads would misdecode both values.
                // The status ranges from 0 to 255.
                int status = Convert.ToInt32(DeslocaArrayBytes(ref Conteudo, 1)[0]);
      
                int dispositivo = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref Conteudo, 4), 0);
                
                Driver.RaiseM05_09StatusLista(numero, dispositivo, status);
            }
            catch (Exception e)
            {
                LOGManager.GetInstance().GravaLogException(new Exception("M05_09StatusListaCartao -> " + e.Message));
            }
        }
    }
}
