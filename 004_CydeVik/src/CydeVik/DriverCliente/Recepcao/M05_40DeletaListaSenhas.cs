/*
 * Decodes a request to delete cards on a device. It raises Driver.RaiseM05_40DeleteListaSenhas
 * with the message number, the device id and the card numbers as strings. The parsing runs on a
 * pool thread, from a private copy of the payload.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CydeVik.Entidades;
using CydeVik.LOG;

namespace CydeVik.DriverCliente.Recepcao
{
    public class M05_40DeletaListaSenhas : MsgRespostaSenior
    {
        public M05_40DeletaListaSenhas()
        {
            RespondeMensagemRecebida = true;
        }
        public override void FormarRetorno()
        {
            try
            {
                M05_40DeletaListaSenhas msg = new M05_40DeletaListaSenhas();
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
                M05_40DeletaListaSenhas msg = (M05_40DeletaListaSenhas)o;
                byte Numero = msg.Numero;
                byte[] byteArray = new byte[msg.Conteudo.Length];
                Array.Copy(msg.Conteudo, byteArray, msg.Conteudo.Length);
                List<String> listaCartoes = new List<string>();
                // The header is two 4-byte ints: the device id, then the number of cards.
                int Dispositivo = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref byteArray, 4), 0);

                int totalCartoes = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref byteArray, 4), 0);

                for (int o1 = 0; o1 < totalCartoes; o1++)
                {
                    // Each card takes 8 bytes and is read as an Int64, then formatted in decimal
                    // with no padding. For example, the value 42 becomes "42". Three cards take 24
                    // bytes after the 8-byte header.
                    listaCartoes.Add(BitConverter.ToInt64(DeslocaArrayBytesNumeros(ref byteArray, 8), 0).ToString());
                }
                Driver.RaiseM05_40DeleteListaSenhas(Numero,Dispositivo, listaCartoes);

            }
            catch (Exception ex)
            {
                // On a parse failure, nothing is raised; the error is logged with the type name.
                LOGManager.GetInstance().GravaLogException(new Exception($"M05_40DeletaListaSenhas -> {ex.Message}"));
            }
        }
    }
}
