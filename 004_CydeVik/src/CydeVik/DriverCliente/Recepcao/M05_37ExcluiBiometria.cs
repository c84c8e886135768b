/*
 * Decodes a request to delete biometric data for a list of people on one device, then raises
 * Driver.RaiseM05_37ExcluiBiometria. FormarRetorno passes a copy of the received fields to the
 * pool thread. There the device id and the parsed person list are stored on that copy, not on the
 * instance FormarRetorno was called on.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CydeVik.Entidades;
using CydeVik.LOG;

namespace CydeVik.DriverCliente.Recepcao
{
    public class M05_37ExcluiBiometria : MsgRespostaSenior
    {
        /// <summary>
        /// Filled in only by ExecutarThread, on the copy made in FormarRetorno.
        /// </summary>
        public int dispositivo { get; set; }
        /// <summary>
        /// This list is replaced with a new one on each parse.
        /// </summary>
        List<PessoasCartaoBio> listaPessoa = new List<PessoasCartaoBio>();

        public M05_37ExcluiBiometria()
        {
            RespondeMensagemRecebida = true;
        }
        public override void FormarRetorno()
        {
            try
            {
                M05_37ExcluiBiometria msg = new M05_37ExcluiBiometria();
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
                M05_37ExcluiBiometria msg = (M05_37ExcluiBiometria)o;
                byte Numero = msg.Numero;
                byte[] byteArray = new byte[msg.Conteudo.Length];
                Array.Copy(msg.Conteudo, byteArray, msg.Conteudo.Length);

                // Payload layout: a 4-byte device id, a 4-byte person count, then that many
                // records.
                msg.dispositivo = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref byteArray, 4), 0);
                msg.listaPessoa = new List<PessoasCartaoBio>();

                int totalPessoas = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref byteArray, 4), 0);

                for (int o1 = 0; o1 < totalPessoas; o1++)
                {
                    // The false argument tells the PessoasCartaoBio constructor which form to
                    // parse. M05_36 passes true for its records.
                    msg.listaPessoa.Add(new PessoasCartaoBio(ref byteArray, false));
                }
                Driver.RaiseM05_37ExcluiBiometria(Numero, msg.listaPessoa, msg.dispositivo);

            }
            catch (Exception ex)
            {
                LOGManager.GetInstance().GravaLogException(new Exception($"M05_37ExcluiBiometria -> {ex.Message}"));
            }
        }
    }
}
