/*
 * Decodes a list of reader permissions and schedules for one device. FormarRetorno queues a copy
 * of the message on the thread pool. The worker reads the device code and a reader count from the
 * payload and builds one PermissaoLeitor per reader from the remaining bytes. It then hands the
 * list and the device to Driver.Raise_M05_01EnviaListaPermissoes. Any decoding failure is logged
 * and no event is raised.
 */
namespace CydeVik.DriverCliente.Recepcao
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using CydeVik.Entidades;
    using CydeVik.LOG;

    public class M05_01ListaDePermissoesHorarios : MsgRespostaSenior
    {
        public M05_01ListaDePermissoesHorarios()
        {
            RespondeMensagemRecebida = true;
        }

        public int dispositivo { get; set; }
        public int qtdLeitores { get; set; }
        /// <summary>
        /// Filled by the worker on the queued copy; the instance that called FormarRetorno never
        /// sees these entries.
        /// </summary>
        private List<PermissaoLeitor> lista = new List<PermissaoLeitor>();

        public override void FormarRetorno()
        {
            try
            {
                M05_01ListaDePermissoesHorarios objeto = new M05_01ListaDePermissoesHorarios();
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
                M05_01ListaDePermissoesHorarios obj = (M05_01ListaDePermissoesHorarios)o;
                byte numero = obj.Numero;
                byte[] Conteudo = new byte[obj.Conteudo.Length];
                Array.Copy(obj.Conteudo, Conteudo, obj.Conteudo.Length);
                //Modifica a lista local
                obj.lista = new List<PermissaoLeitor>();
                // Deslocar os 4 bytes dos códigos
                obj.dispositivo = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref Conteudo, 4), 0);
                // The count is a single byte, so at most 255 readers fit in one message; a byte of
                // 3 means three PermissaoLeitor records follow the device code.
                obj.qtdLeitores = Convert.ToInt32(DeslocaArrayBytesNumeros(ref Conteudo, 1)[0]);

                    // Each PermissaoLeitor constructor receives Conteudo by reference, so each
                    // record is read from where the previous one stopped and the records must be
                    // in order.
                    for (int x = 0; x < obj.qtdLeitores; x++)
                    {
                        obj.lista.Add(new PermissaoLeitor(ref Conteudo));
                    }
                   
                    Driver.Raise_M05_01EnviaListaPermissoes(numero, obj.lista, obj.dispositivo);

                
            }
            catch (Exception e)
            {
                LOGManager.GetInstance().GravaLogException(new Exception("M05_01ListaDePermissoesHorarios -> " + e.Message));
            }
        }
    }
}
