/*
 * Decodes a list of cards to delete from a device. FormarRetorno queues a copy of the message on
 * the thread pool. The worker reads the device code, a four-byte card count and then one
 * eight-byte card number per entry. It passes the resulting Cartao list to
 * Driver.RaiseM05_06DeleteCartoes. Errors are logged and no event is raised.
 */
namespace CydeVik.DriverCliente.Recepcao
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using CydeVik.Entidades;
    using CydeVik.LOG;

    public class M05_06DeleteCartoes : MsgRespostaSenior
    {
        public M05_06DeleteCartoes()
        {
            RespondeMensagemRecebida = true;
        }
        public override void FormarRetorno()
        {
            try
            {
                M05_06DeleteCartoes objeto = new M05_06DeleteCartoes();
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
                M05_06DeleteCartoes obj = (M05_06DeleteCartoes)o;

                byte numero = obj.Numero;
                byte[] Conteudo = new byte[obj.Conteudo.Length];
                Array.Copy(obj.Conteudo, Conteudo, obj.Conteudo.Length);
                // Deslocar os 4 bytes dos códigos
                int dispositivo = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref Conteudo, 4), 0);
                // Each entry is eight bytes, so a count of 3 means a payload of 4 + 4 + 3 × 8 = 32
                // bytes; a count of 0 raises the event with an empty list.
                int qtdCartao = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref Conteudo, 4), 0);
                List<Cartao> cartoes = new List<Cartao>();
                for (int i = 0; i < qtdCartao; i++)
                {
                    Cartao cartao = new Cartao();
                    // Only NumeroCartao is filled, as the decimal text of the number; the other
                    // Cartao fields keep whatever the Cartao constructor set.
                    cartao.NumeroCartao = BitConverter.ToInt64(DeslocaArrayBytesNumeros(ref Conteudo, 8), 0).ToString();
                    cartoes.Add(cartao);
                }

                Driver.RaiseM05_06DeleteCartoes(numero,cartoes, dispositivo);

            }
            catch (Exception e)
            {
                LOGManager.GetInstance().GravaLogException(new Exception("M05_06DeteteCartoes -> " + e.Message));
            }
        }
    }
}
