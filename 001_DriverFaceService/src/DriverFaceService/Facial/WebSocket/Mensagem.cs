/*
 * Runs one WebSocket connection from a facial reader. Each incoming text frame is parsed as a JSON
 * object and passed to ServiceComando when it carries a "cmd" key, or to ServiceRetorno when it
 * carries "ret". The public send methods turn command objects into text with getCmd, log them
 * under the reader's serial and push them on the same socket. Both services get this instance and
 * the shared ServiceEventos, so they can reply and raise notifications. Most failures take one
 * path: report NotificarErro(false, this), log the message and stack trace, then close through
 * FecharConexaoLeitor. When aceitaConexao is false, messages are dropped and OnOpen announces
 * nothing.
 */
using DriverFaceService.Servico;
using System;
using System.Collections.Generic;
using DriverFaceService.Facial.Comando;
using DriverFaceService.Facial.WebSocket.Eventos;
using DriverFaceService.Servico.BI.Entidade;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocketSharp;
using WebSocketSharp.Server;
using DriverFaceService.Provedor.Entidade;
using DriverFaceService.Provedor;
using DriverFaceService.Servico.BI.Dominio;

namespace DriverFaceService.Facial.WebSocket
{
    public class Mensagem : WebSocketBehavior
    {
        /// <summary>
        /// Static, so one lock is shared by every connection instance, and messages from all
        /// readers are handled one at a time.
        /// </summary>
        private static readonly object _lock = new object();
        public string Ip { get; set; }
        /// <summary>
        /// Starts empty and is set to the uppercased serial when a "reg" command arrives; until
        /// then, log lines from this connection carry an empty tag.
        /// </summary>
        public string equipamento { get; set; }
        public ServiceEventos serviceEventos;
        private ServiceComando serviceComando;
        private ServiceRetorno serviceRetorno;
        /// <summary>
        /// Fixed at construction; when false, the socket stays open but no incoming message is
        /// processed and no connected status is reported.
        /// </summary>
        private bool aceitaConexao;

        private Dictionary<string, Action<JObject>> mensagemEntrada { get; set; }


        public Mensagem(ServiceEventos eventos, bool aceitaConexao)
        {
            equipamento = "";
            this.aceitaConexao = aceitaConexao;
            serviceEventos = eventos;
            serviceComando = new ServiceComando(this,serviceEventos);
            serviceRetorno = new ServiceRetorno(this, serviceEventos);
            IniciarMensagemEntrada();
        }

        private void IniciarMensagemEntrada()
        {
            // Routing table for OnMessage: a message matches by the presence of a key, not its
            // value. If a message has both keys, only the first key found is handled, because the
            // loop stops after one dispatch.
            mensagemEntrada = new Dictionary<string, Action<JObject>> {
                { "cmd", ProcessarCmd },
                { "ret", ProcessarRet }
            };
        }
       
        /// <summary>
        /// Has its own try, so a failure while handling a reply is reported and closes the
        /// connection. ProcessarCmd has none, so its exceptions reach the same handling in the
        /// catch of OnMessage.
        /// </summary>
        private void ProcessarRet(JObject json)
        {
            try
            {
                serviceRetorno.ValidarComando(json);
            }
            catch (Exception error)
            {
                serviceEventos.NotificarErro(false, this);
                Utils.Erro("tratarRetorno: " + error.Message, "Geral");
                Utils.Erro(error.StackTrace, "Geral");
                FecharConexaoLeitor();
            }
        }
        private void ProcessarCmd(JObject json)
        {
            serviceComando.ValidarComando(json);
        }



        protected override void OnMessage(MessageEventArgs e)
        {
            lock (_lock)
            {                 
              // Returns inside the lock, so a refused connection drops each message without
              // logging or replying.
              if (!aceitaConexao) return;             
                try
                {

                    using (var stringReader = new System.IO.StringReader(e.Data))
                    using (var reader = new JsonTextReader(stringReader))
                    {
                        // Throws on text that is not a JSON object, which sends control to the
                        // catch below and closes the connection.
                        var json = JObject.Load(reader);

                        Utils.Logs( e.Data,  equipamento);

                        // A message with neither key is logged and then ignored.
                        foreach (var key in mensagemEntrada.Keys)
                        {
                            if (json[key] != null)
                            {
                                mensagemEntrada[key].Invoke(json);
                                break;
                            }
                        }
                        json = null;
                    }
                }
                catch (Exception error)
                {
                    serviceEventos.NotificarErro(false, this);
                    Utils.Erro("OnMessage: " + error.Message, "Geral");
                    Utils.Erro(error.StackTrace, "Geral");
                    FecharConexaoLeitor();
                }
            }

            
        }
       

        protected override void OnOpen()
        {
            try
            {
                // A refused connection is accepted at the socket level but never announced, and
                // its Ip stays unset.
                if (aceitaConexao)
                {
                    serviceEventos.NotificarStatusEquipamento(true, this);
                    IgnoreExtensions = true;
                    // Only the remote address is kept, without the port.
                    Ip = Context.UserEndPoint.Address.ToString();
                }
            }
            catch (Exception error)
            {
                Utils.Erro("OnOpen: " + error.Message, "Geral");
                Utils.Erro(error.StackTrace, "Geral");
                FecharConexaoLeitor();
            }
        }

        /// <summary>
        /// Every close, including a normal one from the reader, is reported through NotificarErro
        /// with false; the connection is closed again only if that report throws.
        /// </summary>
        protected override void OnClose(CloseEventArgs e)
        {
            try
            {
                serviceEventos.NotificarErro(false, this);
            }
            catch (Exception error)
            {
                Utils.Erro("OnClose: " + error.Message, "Geral");
                Utils.Erro(error.StackTrace, "Geral");
                FecharConexaoLeitor();
            }
        }

        /// <summary>
        /// Returns true once Send returns without throwing; on failure the connection is closed and
        /// false is returned, so callers should treat false as the reader being gone.
        /// </summary>
        public bool enviarComando(Comandos comando)
        {
            try
            {

                Utils.Logs(comando.getCmd(), equipamento);
                Send(comando.getCmd());

                
                return true;
            }
            catch (Exception error)
            {
                serviceEventos.NotificarErro(false, this);
                Utils.Erro("Erro em enviar comando: " + error.Message, "Geral");
                Utils.Erro(error.StackTrace, "Geral");
                FecharConexaoLeitor();
                return false;
            }
        }
        public void ResponderComandoOK(string descricao)
        {
            try
            {
                // The acknowledgement echoes the command name passed in descricao and stamps
                // cloudtime with the server's local time in yyyy-MM-dd HH:mm:ss format.
                RespostaComando resposta = new RespostaComando()
                {
                    ret = descricao,
                    result = true,
                    cloudtime = DateTime.Now.AddSeconds(0).ToString("yyyy-MM-dd HH:mm:ss")
                };

                Utils.Logs(resposta.getCmd(), equipamento);
                Send(resposta.getCmd());


            }
            catch (Exception error)
            {
                serviceEventos.NotificarErro(false, this);
                Utils.Erro("Erro em enviar comando: " + error.Message, "Geral");
                Utils.Erro(error.StackTrace, "Geral");
                FecharConexaoLeitor();
            }
        }
      

        

        /// <summary>
        /// Sends the time it is given, not the current time, in the same format as the
        /// acknowledgement's cloudtime.
        /// </summary>
        public void EnviarComandoAtualizarData(DateTime data)
        {
            try
            {
                AtualizarRelogio msg = new AtualizarRelogio()
                {
                    cmd = "settime",
                    cloudtime = data.ToString("yyyy-MM-dd HH:mm:ss")
                };


                Utils.Logs(msg.getCmd(), equipamento);
                this.Send(msg.getCmd());
            }
            catch (Exception error)
            {
                serviceEventos.NotificarErro(false, this);
                Utils.Erro("Erro em enviar comando: " + error.Message, "Geral");
                Utils.Erro(error.StackTrace, "Geral");
                FecharConexaoLeitor();
            }
        }

        public bool ResponderAcessoOnline(ResponderAcessoLiberado acesso)
        {
            try
            {
                string cmd = acesso.getCmd();

                Utils.Logs(cmd, equipamento);
                Send(cmd);

                

                return true;
            }
            catch (Exception error)
            {
                serviceEventos.NotificarErro(false, this);
                Utils.Erro("Erro em enviar comando: " + error.Message, "Geral");
                Utils.Erro(error.StackTrace, "Geral");
                FecharConexaoLeitor();
            }
            return false;
        }

        /// <summary>
        /// Acknowledges a "sendlog" batch by echoing the logIndex received from the reader; false
        /// means the connection was closed.
        /// </summary>
        public bool ResponderAcessoOffLine(int logIndex)
        {
            try
            {
                var cmd = new AcessoOffLine("sendlog", true, 1, logIndex).getCmd();
                Utils.Logs( cmd,  equipamento);
                Send(cmd);

                return true;
            }
            catch (Exception error)
            {
                serviceEventos.NotificarErro(false, this);
                Utils.Erro("Erro em enviar comando: " + error.Message, "Geral");
                Utils.Erro(error.StackTrace, "Geral");
                FecharConexaoLeitor();
            }
            return false;
        }

        /// <summary>
        /// Unlike the other senders, a failure here is only logged: the connection stays open and
        /// no error event is raised.
        /// </summary>
        public void EnviarConfiguracoesLeitor(ConfiguracaoLeituraCartao configuracaoLeituraCartao)
        {
            try
            {
                var cmd = configuracaoLeituraCartao.getCmd();

                Utils.Logs( cmd, equipamento);
                Send(cmd);

                // Blocks the calling thread for 200 ms after each successful send.
                System.Threading.Thread.Sleep(200);
            }
            catch (Exception error)
            {
                Utils.Erro(error, "");
            }
        }

        /// <summary>
        /// Failure handling matches EnviarConfiguracoesLeitor: the error is only logged, with no
        /// notification, no close and no pause after sending.
        /// </summary>
        public void EnviarConfiguracoesServidor(ServidorValida servValida)
        {
            try
            {
                var cmd = servValida.getCmd();
                Utils.Logs( cmd, equipamento);
                Send(cmd);

            }
            catch (Exception error)
            {
                Utils.Erro(error, "");
            }
        }

        /// <summary>
        /// Removes this session from the server's session manager, turns on KeepClean and closes
        /// the socket. It is called from catch blocks, so its own errors are only logged and never
        /// rethrown.
        /// </summary>
        public void FecharConexaoLeitor()
        {
            try
            {                
                Sessions.CloseSession(ID);
                Sessions.KeepClean = true;
                Context.WebSocket.Close();                
            }
            catch (Exception error)
            {
                Utils.Erro("Erro ao fechar conexão " + error.Message, "Geral");
            }
        }
    }
}
