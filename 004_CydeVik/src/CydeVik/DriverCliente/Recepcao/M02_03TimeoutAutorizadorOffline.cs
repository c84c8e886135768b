/*
 * Decodes a timeout notice for a device. FormarRetorno copies the received message fields into a
 * fresh instance and queues it on the thread pool. There ExecutarThread reads the first four bytes
 * of the payload as the device code and passes it with the message number to
 * Driver.Raise_M02_03TimeoutAutorizador. Decoding errors are logged rather than thrown.
 */
namespace CydeVik.DriverCliente.Recepcao
{
    using System;
    using System.Threading;
    using CydeVik.LOG;

    public class M02_03TimeoutAutorizador : MsgRespostaSenior
    {
        public int dispositivo { get; set; }

        public override void FormarRetorno()
        {
            try
            {
                M02_03TimeoutAutorizador objeto = new M02_03TimeoutAutorizador();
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
                M02_03TimeoutAutorizador obj = (M02_03TimeoutAutorizador)o;
                Thread.Sleep(1);

                // Works on a copy, so the reads below advance only the local array while
                // obj.Conteudo keeps the full payload; if reading the device code throws, the
                // catch below logs it and no event is raised.
                byte[] Conteudo = new byte[obj.Conteudo.Length];
                Array.Copy(obj.Conteudo, Conteudo, obj.Conteudo.Length);
                obj.dispositivo = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref Conteudo, 4), 0);
                Driver.Raise_M02_03TimeoutAutorizador(obj.Numero, obj.dispositivo);
            }
            catch (Exception e)
            {
                LOGManager.GetInstance().GravaLogException(new Exception("M02_03TimeoutAutorizador -> Os dados Recebidos não estão integros " + e.Message));
            }

        }

    }
}
