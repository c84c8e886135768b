/*
 * Dispatches JSON replies from one device connection: ValidarComando reads the ret field and runs
 * the handler that TiposRetorno maps to it. The constructor fills that map. Each handler re-parses
 * the JObject's text with System.Text.Json into a reply type and passes it, with the constructor's
 * Mensagem, to the matching ServiceEventos method, then disposes the reply once those synchronous
 * handlers return. Replies to enabledevice, disabledevice, opendoor, setdevinfo, setdevlock and
 * settime are only printed to the console.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using DriverFaceService.Facial.Comando;
using DriverFaceService.Facial.BI.Entidade;
using System;

namespace DriverFaceService.Facial.WebSocket
{
    public class ServiceRetorno
    {
        /// <summary>
        /// Every raised event is attributed to this connection; the constructor fixes it, so one
        /// instance serves one connection.
        /// </summary>
        private Mensagem mensagem;
        private ServiceEventos retorno;
        
        public Dictionary<long, Usuario> mapUsuario;
        
        /// <summary>
        /// Keys are matched exactly and case-sensitively, so a ret value that differs in case finds
        /// no handler.
        /// </summary>
        private Dictionary<string, Action<JObject>> TiposRetorno;
        void IniciarTiposRetorno()
        {
            TiposRetorno = new Dictionary<string, Action<JObject>>()
            {
                { "getuserlist", ProcessarLista},

                { "getuserinfo", ProcessarRetornarUsuario },

                { "setuserinfo", ProcessarRespostaUsuario },

                { "deleteuser", ProcessarUsuarioRemovido },
                { "cleanuser", ProcessarCleanUser },

                { "getdevcap", ProcessarCapacidadeLeitor },

                /** COMANDOS SEM EVENTOS */
                { "enabledevice", ProcessarComandoSemEvento },
                { "disabledevice", ProcessarComandoSemEvento },
                { "opendoor", ProcessarComandoSemEvento },
                { "setdevinfo", ProcessarComandoSemEvento },
                { "setdevlock", ProcessarComandoSemEvento },
                { "settime", ProcessarComandoSemEvento }
            };
        }
        void ProcessarCleanUser(JObject json)
        {
            // json["result"] must exist, otherwise ToString throws. The comparison ignores case,
            // so "True" and "true" both count, and any other value raises nothing.
            string resultado = json["result"].ToString();
            if (resultado.ToLower().Equals("true"))
            {
                retorno.ExcluiuTodos(true,mensagem);
            }
        }
        public void ValidarComando(JObject json)
        {
            // An unknown ret makes GetValueOrDefault return null, and ?. skips it silently. A
            // reply with no ret makes json["ret"] null, and ToString then throws
            // NullReferenceException to the caller.
            TiposRetorno.GetValueOrDefault(json["ret"].ToString())?.Invoke(json);
        }
        public ServiceRetorno(Mensagem msg,ServiceEventos ret)
        {
            mensagem = msg;
            retorno = ret;
            // This must run in the constructor, because ValidarComando relies on TiposRetorno
            // being non-null.
            IniciarTiposRetorno();
        }
        void ProcessarUsuarioRemovido(JObject json)
        {
            string resultado = json["result"].ToString();
            if (resultado.ToLower().Equals("true"))
            {
                using (RetornoUsuarioCartao usuario = System.Text.Json.JsonSerializer.Deserialize<RetornoUsuarioCartao>(json.ToString()))
                {
                    retorno.NotificarExcluirUsuario(usuario.result, usuario, mensagem);
                }
            }
        }
        void ProcessarRespostaUsuario(JObject json)
        {
            using (RetornoUsuarioCartao usuario = System.Text.Json.JsonSerializer.Deserialize<RetornoUsuarioCartao>(json.ToString()))
            {
                retorno.NotificarCadastroUsuario(usuario.result, usuario,mensagem);
            }
        }
        void ProcessarRetornarUsuario(JObject json)
        {
            // Compares backupnum as text against the enum's integer rendered as a string. A
            // missing backupnum takes this branch and also the photo branch below, so one reply
            // can raise two events.
            if(((json["backupnum"]) == null) || (json["backupnum"].ToString().Equals(Convert.ToInt32(Enums.BackupNum.TodosDados).ToString())))
            {
                using (RetornoUsuario lista = System.Text.Json.JsonSerializer.Deserialize<RetornoUsuario>(json.ToString()	))
                {
                    retorno.NotificarReceberUsuarioLeitor(lista);
                }
            }else if(((json["backupnum"]) == null) || (json["backupnum"].ToString().Equals(Convert.ToInt32(Enums.BackupNum.Cartao).ToString())))
            {
                using (RetornoUsuarioCartao usuario = System.Text.Json.JsonSerializer.Deserialize<RetornoUsuarioCartao>(json.ToString()))
                {
                    // An enrollid longer than 12 characters is dropped without any event. For
                    // example, 123 becomes "123" (length 3) and is parsed to 123 for user.id.
                    if (usuario.enrollid.ToString().Length <= 12)
                    {
                        using (Usuario user = new Usuario())
                        {
                            user.id = long.Parse(usuario.enrollid.ToString());
                            user.nome = usuario.name;
                            user.cartao = usuario.record.ToString();
                            retorno.NotificarRetornoUsuario(usuario.result, user,mensagem);
                        }
                    }
                }
            }
            // This test is independent of the chain above: Foto or a missing backupnum also raises
            // the photo event.
            if (((json["backupnum"]) == null) || (json["backupnum"].ToString().Equals(Convert.ToInt32(Enums.BackupNum.Foto).ToString())))
            {
                using (RetornoFoto receberFoto = System.Text.Json.JsonSerializer.Deserialize<RetornoFoto>(json.ToString()))
                {
                    retorno.NotificarRetornoUsuarioFoto(receberFoto.result, receberFoto,mensagem);
                }
            }
        }
        void ProcessarLista(JObject json)
        {
            using (RetornoLista lista = System.Text.Json.JsonSerializer.Deserialize<RetornoLista>(json.ToString()))
            {
                retorno.NotificarListaRetorno(lista,mensagem);
            }
        }
        void ProcessarCapacidadeLeitor(JObject json)
        {
            using (RetornoCapacidadeLeitor capacidadeDispositivo = System.Text.Json.JsonSerializer.Deserialize<RetornoCapacidadeLeitor>(json.ToString()))
            {
                retorno.NotificarCapacidadeLeitor(capacidadeDispositivo, mensagem);
            }
        }
        void ProcessarComandoSemEvento(JObject json)
        {
            // No event is raised for these commands; the reply text is only written to standard
            // output.
            Console.WriteLine(json.ToString());
        }
    }
}
