/*
 * Decodes one packet of a card list for a device. FormarRetorno queues a copy of the message on
 * the thread pool. The worker reads a header with the total and current packet numbers, the device
 * code and a card count. It decodes each card record into a Cartao and passes the list, device and
 * packet position to Driver.RaiseM05_03ListaCartoes. Failures are logged.
 */
namespace CydeVik.DriverCliente.Recepcao
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Threading;

    using CydeVik.Entidades;
    using CydeVik.LOG;
    
    public class M05_03ListaCartoes : MsgRespostaSenior
    {

        public M05_03ListaCartoes()
        {
            RespondeMensagemRecebida = true;
        }

        public override void FormarRetorno()
        {
            try
            {
                M05_03ListaCartoes objeto = new M05_03ListaCartoes();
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
                M05_03ListaCartoes obj = (M05_03ListaCartoes)o;
                byte numero = obj.Numero;
                byte[] Conteudo = new byte[obj.Conteudo.Length];
                Array.Copy(obj.Conteudo, Conteudo, obj.Conteudo.Length);
                // The header is 1 + 1 + 4 + 4 = 10 bytes: total packets, this packet's number,
                // device code and card count, in that order.
                int totalPacotes = Convert.ToInt32(DeslocaArrayBytes(ref Conteudo, 1)[0]);
                int numeroPacote = Convert.ToInt32(DeslocaArrayBytes(ref Conteudo, 1)[0]);
                int dispositivo = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref Conteudo, 4), 0);
                int qtdCartoes = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref Conteudo, 4), 0);

                List<Cartao> listaCartao = new List<Cartao>();

                for (int x = 0; x < qtdCartoes; x++)
                {
                    Cartao cartao = new Cartao();
                    // The card number arrives as an eight-byte integer and is stored as its
                    // decimal text.
                    cartao.NumeroCartao = (BitConverter.ToInt64(DeslocaArrayBytesNumeros(ref Conteudo, 8), 0)).ToString();
                    // The person id is a fixed 23-byte field decoded with Encoding.Default, so any
                    // padding bytes remain part of the string.
                    cartao.PersonId = System.Text.Encoding.Default.GetString(DeslocaArrayBytes(ref Conteudo, 23));
                    cartao.Tecnologia = DeslocaArrayBytes(ref Conteudo, 1)[0];
                    cartao.TipoCartao = DeslocaArrayBytes(ref Conteudo, 1)[0];
                    // A one-byte length n gives the size of the conversion block that follows,
                    // which must be consumed so the next card starts at the right byte. Each
                    // record takes 8 + 23 + 1 + 1 + 1 + n bytes, so two cards with n = 0 make a 10
                    // + 68 = 78-byte payload.
                    int tamConversao = DeslocaArrayBytes(ref Conteudo, 1)[0];
                    byte[] conversao = DeslocaArrayBytes(ref Conteudo, tamConversao);
                    listaCartao.Add(cartao);

                    // The pause adds at least a millisecond per card, so long lists take
                    // noticeably longer to decode.
                    Thread.Sleep(1);
                }
                Driver.RaiseM05_03ListaCartoes(numero, listaCartao, dispositivo, numeroPacote, totalPacotes);
            }
            catch (Exception e)
            {
                LOGManager.GetInstance().GravaLogException(new Exception("M05_03ListaCartoes (Rede perdendo pacotes de dados) -> " + e.Message));
            }
        }
    }
}
