/*
 * Decodes biometric insert/update data for several devices and raises one driver event per device.
 * The work runs on a pool thread and is marked as a critical region for its whole span. The
 * payload starts with a 1-byte flag and a 4-byte device count. Each device block then holds a
 * 4-byte device id, a 4-byte person count and that many PessoasCartaoBio records, which are parsed
 * in sequence from the same working copy.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CydeVik.Entidades;
using CydeVik.LOG;

namespace CydeVik.DriverCliente.Recepcao
{
    public class M05_36AtualizaInsereBio : MsgRespostaSenior
    {
        public M05_36AtualizaInsereBio()
        {
            RespondeMensagemRecebida = true;
        }
        public override void FormarRetorno()
        {
            try
            {
                M05_36AtualizaInsereBio msg = new M05_36AtualizaInsereBio();
                msg.Conteudo = this.Conteudo;
                msg.Numero = this.Numero;
                msg.BufferOriginal = this.BufferOriginal;
                msg.TamanhoCabecalho = this.TamanhoCabecalho;
                msg.Mensagem = this.Mensagem;
                msg.TamanhoMensagem = this.TamanhoMensagem;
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
                // This is paired with EndCriticalRegion in the finally block, which also runs on
                // the early return and when an exception is caught.
                Thread.BeginCriticalRegion();
                M05_36AtualizaInsereBio msg = (M05_36AtualizaInsereBio)o;
                byte Numero = msg.Numero;
                byte[] byteArray = new byte[msg.Conteudo.Length];
                Array.Copy(msg.Conteudo, byteArray, msg.Conteudo.Length);


                // Any nonzero byte converts to true. The same value is passed with every device's
                // event.
                bool permiteProcessarPredominante = Convert.ToBoolean(DeslocaArrayBytes(ref byteArray, 1)[0]);
                int totalDispositivos = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref byteArray, 4), 0);

                // With a device count of 2, the event is raised twice, each time with its own
                // list. With zero or a negative count, no event is raised.
                for (int i = 0; i < totalDispositivos; i++)
                {
                   int dispositivo = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref byteArray, 4), 0);
                   
                    List<PessoasCartaoBio> pessoasBio = new List<PessoasCartaoBio>();
                    int totalPessoas = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref byteArray, 4), 0);

                    for (int o1 = 0; o1 < totalPessoas; o1++)
                    {
                        // Each record consumes its own bytes by ref, so the next device block
                        // begins right after the last person of this one.
                        pessoasBio.Add(new PessoasCartaoBio(ref byteArray, true));
                    }
                    Driver.RaiseM05_36AtualizaInsereBio(Numero, permiteProcessarPredominante, pessoasBio, dispositivo);
                }
                return;

            }
            catch (Exception ex)
            {
                LOGManager.GetInstance().GravaLogException(new Exception($"M05_36AtualizaInsereBio -> {ex.Message}"));
            }
            finally
            {
                Thread.EndCriticalRegion();

            }
        }
    }
}
