/*
 * Decodes a person update for a device. FormarRetorno queues a copy of the message on the thread
 * pool. The worker reads the device code and an operation byte, then lets the Empregado
 * constructor consume the person record. It optionally reads two CPF fields and passes everything
 * to Driver.RaiseM05_31AtualizaPessoa. Failures are logged.
 */
namespace CydeVik.DriverCliente.Recepcao
{
    using System;
    using System.Text;
    using System.Threading;
    using CydeVik.Entidades;
    using CydeVik.LOG;

    public class M05_31AtualizaPessoa : MsgRespostaSenior
    {
        public M05_31AtualizaPessoa()
        {
            RespondeMensagemRecebida = true;
        }
        public override void FormarRetorno()
        {
            try
            {
                M05_31AtualizaPessoa objeto = new M05_31AtualizaPessoa();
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
                M05_31AtualizaPessoa obj = (M05_31AtualizaPessoa)o;

                byte numero = obj.Numero;
                byte[] Conteudo = new byte[obj.Conteudo.Length];
                Array.Copy(obj.Conteudo, Conteudo, obj.Conteudo.Length);

                int dispositivo = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref Conteudo, 4), 0);
                // The operation is passed on as a number from 0 to 255 and is not checked here.
                int operacao = Convert.ToInt32(DeslocaArrayBytesNumeros(ref Conteudo, 1)[0]);
                Empregado emp = new Entidades.Empregado(ref Conteudo);
                // The two CPF fields are optional trailing data, read only when at least 11 + 12 =
                // 23 bytes remain after the Empregado record; with fewer bytes left the fields
                // keep what the Empregado constructor gave them. Both are fixed-width
                // Encoding.Default text, so padding stays in the strings.
                if(Conteudo.Length >= 23)
                {
                    emp.CPFResponsavel = System.Text.Encoding.Default.GetString(DeslocaArrayBytes(ref Conteudo, 11));
                    emp.CPFPessoa = System.Text.Encoding.Default.GetString(DeslocaArrayBytes(ref Conteudo, 12));
                }
                Driver.RaiseM05_31AtualizaPessoa(numero, dispositivo, emp, operacao);
            }
            catch (Exception e)
            {
                LOGManager.GetInstance().GravaLogException(new Exception("M05_31AtualizaPessoa -> " + e.Message));
              
            }
        }
    }
}
