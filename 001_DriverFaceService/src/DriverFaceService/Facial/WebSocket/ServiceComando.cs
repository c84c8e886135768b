/*
 * Handles "cmd" messages sent by a reader. ValidarComando picks a handler by the cmd value:
 * registration, access logs, or user uploads. User uploads are routed again by backupnum. Routing
 * reads the Newtonsoft JObject, while typed parsing re-serializes it to text for System.Text.Json.
 * Results become Usuario objects or registration and log events passed to ServiceEventos. An
 * unknown cmd or backupnum throws KeyNotFoundException, which Mensagem.OnMessage handles by
 * closing the connection.
 */
using WebSocketSharp;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using DriverFaceService.Facial.Comando;
using DriverFaceService.Facial.BI.Entidade;
using DriverFaceService.Servico;
using System.Text.Json;

namespace DriverFaceService.Facial.WebSocket
{
    public class ServiceComando
    {
        private Dictionary<string, Action<JObject>> mensagemComando { get; set; }
        private Dictionary<string, Action<JObject>> TiposSendUserBackupnum { get; set; }

        private Mensagem mensagem;
        private ServiceEventos retorno;
        public ServiceComando(Mensagem mensagem, ServiceEventos retorno)
        {
            this.retorno = retorno;
            this.mensagem = mensagem;
            IniciarMensagemComando();
            IniciarTiposSendUserBackupnum();
        }

        public void ValidarComando(JObject json)
        {
            // The dictionary lookup throws for any cmd value without an entry, and ToString throws
            // if the key is missing; both errors reach the caller.
            mensagemComando[json["cmd"].ToString()].Invoke(json);
        }

        private void IniciarMensagemComando()
        {
            mensagemComando = new Dictionary<string, Action<JObject>> {
                { "senduser", ProcessarSendUser },
                { "reg", ProcessarReg }
                , { "sendlog", ProcessarSendLog }
            };
        }

        private void IniciarTiposSendUserBackupnum()
        {
            // Keys are the text of the backupnum token; for example, backupnum 50 becomes "50" and
            // reaches the photo handler. Value 13 has no entry and so throws.
            TiposSendUserBackupnum = new Dictionary<string, Action<JObject>> {
                { "50", ProcessarSendUserFoto },
                { "11", ProcessarSendUserCartao },
                { "10", ProcessarSendUserSenha },
                { "0", ProcessarSendUserTodos }
            };
        }

        private void ProcessarReg(JObject json)
        {
            var reg = System.Text.Json.JsonSerializer.Deserialize<DadosLeitor>(json.ToString());
            // Sets the connection's log tag to the uppercased serial before notifying, so later
            // messages from this reader are logged under it.
            mensagem.equipamento = reg.sn.ToUpper();

            retorno.NotificarLeitorConectado(mensagem, reg);
        }

        private void ProcessarSendLog(JObject json)
        {
            var reg = System.Text.Json.JsonSerializer.Deserialize<Provedor.Entidade.RegistrosAcesso>(json.ToString());
            retorno.NotificarAcessoLeitor(mensagem, reg);
        }

        private void ProcessarSendUser(JObject json)
        {            
            // The reply is sent only after the handler returns. If the handler throws, no OK is
            // sent; if it skips a user because of a long id, OK is still sent.
            TiposSendUserBackupnum[json["backupnum"].ToString()].Invoke(json);
            mensagem.ResponderComandoOK("senduser");
        }

        private void ProcessarSendUserFoto(JObject json)
        {
            var reg = System.Text.Json.JsonSerializer.Deserialize<RetornoFoto>(json.ToString());
            // A reply with no record is skipped without notification.
            if(reg?.record != null)
                if(reg.enrollid.ToString().Length <= 12)
                {
                    var usuario = new DriverFaceService.Facial.BI.Entidade.Usuario()
                    {
                        id = long.Parse(reg.enrollid.ToString()),
                        nome = reg.name,
                        foto = Convert.FromBase64String(reg.record),
                        admin = reg.admin == 1
                    };
                    retorno.NotificarRetornoNovoUsuario(reg.result, usuario, mensagem);
                }
        }

        private void ProcessarSendUserTodos(JObject json)
        {
            // Used for backupnum 0, and the record text is stored as the card.
            var reg = System.Text.Json.JsonSerializer.Deserialize<UsuarioCadastradoEquipamento>(json.ToString());
            if (reg.enrollid.ToString().Length <= 12)
            {
                var usuario = new DriverFaceService.Facial.BI.Entidade.Usuario()
                {
                    id = long.Parse(reg.enrollid.ToString()),
                    nome = reg.name,
                    cartao = reg.record.ToString()
                };

                retorno.NotificarRetornoNovoUsuario(reg.result, usuario, mensagem);
            }
        }

        private void ProcessarSendUserSenha(JObject json)
        {
            // Uses the same checks as the other handlers, but the record text is stored as the
            // password.
            var reg = System.Text.Json.JsonSerializer.Deserialize<RetornoUsuarioCartao>(json.ToString());
            if (reg.enrollid.ToString().Length <= 12)
            {
                var usuario = new DriverFaceService.Facial.BI.Entidade.Usuario()
                {
                    id = long.Parse(reg.enrollid.ToString()),
                    nome = reg.name,
                    senha = reg.record.ToString()
                };

                retorno.NotificarRetornoNovoUsuario(reg.result, usuario, mensagem);
            }
        }

        private void ProcessarSendUserCartao(JObject json)
        {
            try
            {
                var reg = System.Text.Json.JsonSerializer.Deserialize<UsuarioCadastradoEquipamento>(json.ToString());

                if (reg.enrollid.ToString().Length <= 12)
                {
                    var usuario = new DriverFaceService.Facial.BI.Entidade.Usuario()
                    {
                        id = long.Parse(reg.enrollid.ToString()),
                        nome = reg.name,
                        cartao = reg.record.ToString()
                    };

                    retorno.NotificarRetornoNovoUsuario(reg.result, usuario, mensagem);
                }


            }
            catch (Exception error)
            {
                // Logs the error here and rethrows, so OnMessage still reports the error and
                // closes the connection.
                Utils.Erro(error, "");
                throw;
            }
        }
    }
}
