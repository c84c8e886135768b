/*
 * Decodes a list of passwords for one device and raises Driver.RaiseM05_39Senhas with an overwrite
 * flag. The handoff to a pool thread works as in the other reception messages. The payload is read
 * front to back: a 1-byte flag, a 4-byte device id, a 4-byte count and that many Senhas records.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CydeVik.Entidades;
using CydeVik.LOG;

namespace CydeVik.DriverCliente.Recepcao
{
    public class M05_39ListaSenhasPessoas :MsgRespostaSenior
    {
        public M05_39ListaSenhasPessoas()
        {
            RespondeMensagemRecebida = true;
        }
        public override void FormarRetorno()
        {
            try
            {
                M05_39ListaSenhasPessoas msg = new M05_39ListaSenhasPessoas();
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
                M05_39ListaSenhasPessoas msg = (M05_39ListaSenhasPessoas)o;
                byte Numero = msg.Numero;
                byte[] byteArray = new byte[msg.Conteudo.Length];
                Array.Copy(msg.Conteudo, byteArray, msg.Conteudo.Length);
                List<Senhas> listaSenhas = new List<Senhas>();
                // Any nonzero byte gives true. The flag is passed last to the event.
                bool sobreescreve = Convert.ToBoolean(DeslocaArrayBytesNumeros(ref byteArray, 1)[0]);
                int Dispositivo = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref byteArray, 4), 0);

                // With a count of zero, the event is still raised, with an empty list.
                int totalSenhas = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref byteArray, 4), 0);

                for (int o1 = 0; o1 < totalSenhas; o1++)
                {
                    // Each Senhas constructor consumes its own record from the working copy by
                    // ref, so the records must be read in order.
                    listaSenhas.Add(new Senhas(ref byteArray));
                }
                Driver.RaiseM05_39Senhas(Numero, listaSenhas, Dispositivo,sobreescreve);

            }
            catch (Exception ex)
            {
                LOGManager.GetInstance().GravaLogException(new Exception($"M05_39ListaSenhasPessoas -> {ex.Message}"));
            }
        }
    }
}
