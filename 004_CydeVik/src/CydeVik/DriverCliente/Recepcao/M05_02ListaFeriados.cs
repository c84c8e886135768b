/*
 * Decodes a holiday list for one device. FormarRetorno queues a copy of the message on the thread
 * pool. The worker reads a four-byte device code and a four-byte holiday count. It then converts
 * one eight-byte number per holiday into a date with Utils.ConverterNumeroParaData_s and passes
 * the list to Driver.RaiseM05_02ListaFeriados. Errors are logged and no event is raised.
 */
namespace CydeVik.DriverCliente.Recepcao
{
    using System;
    using System.Threading;
    using CydeVik.Entidades;
    using CydeVik.LOG;

    class M05_02ListaFeriados : MsgRespostaSenior
    {

        public M05_02ListaFeriados()
        {
            RespondeMensagemRecebida = true;
        }

        public int dispositivo { get; set; }
        public int qtdFeriados { get; set; }
        /// <summary>
        /// Starts empty on each new instance; the worker adds only to the list of the queued copy.
        /// </summary>
        private System.Collections.Generic.List<Feriados> listaFeriados = new System.Collections.Generic.List<Feriados>();

        public override void FormarRetorno()
        {
            try
            {
                M05_02ListaFeriados objeto = new M05_02ListaFeriados();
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
                M05_02ListaFeriados obj = (M05_02ListaFeriados)o;

                byte numero = obj.Numero;
                byte[] Conteudo = new byte[obj.Conteudo.Length];
                Array.Copy(obj.Conteudo, Conteudo, obj.Conteudo.Length);
                // Deslocar os 4 bytes dos códigos
                obj.dispositivo = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref Conteudo, 4), 0);
                // Unlike the one-byte reader count in the permission list, this count takes four
                // bytes; with a count of 2 the payload is 4 + 4 + 2 × 8 = 24 bytes.
                obj.qtdFeriados = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref Conteudo, 4), 0);

                for (int x = 0; x < obj.qtdFeriados; x++)
                {
                    Feriados feriado = new Feriados();
                    // Each iteration consumes exactly eight bytes, so the dates are read back to
                    // back, with no separator or length field between them.
                    feriado.Data =  Utils.ConverterNumeroParaData_s(BitConverter.ToInt64(DeslocaArrayBytesNumeros(ref Conteudo, 8), 0));
                    obj.listaFeriados.Add(feriado);
                }
                Driver.RaiseM05_02ListaFeriados(numero, obj.listaFeriados, obj.dispositivo);
            }
            catch (Exception e)
            {
                LOGManager.GetInstance().GravaLogException(new Exception("M05_02ListaFeriados -> " + e.Message));
            }
        }

    }
}
