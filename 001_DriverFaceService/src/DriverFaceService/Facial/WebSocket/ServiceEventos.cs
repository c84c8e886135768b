/*
 * Turns decoded device replies into .NET events: each method wraps its arguments in the matching
 * Eventos payload and raises one event synchronously, so the caller waits until every handler has
 * run. ServiceRetorno calls several of these methods after deserializing a reply, passing the
 * Mensagem connection the reply came on. Every method except ExcluiuTodos passes
 * typeof(ComunicacaoLeitor), a Type object rather than an instance, as the sender, so handlers
 * take the connection from a payload's Conexao where one exists. Each method catches any
 * exception, including one thrown inside a handler, and passes its stack trace to Utils.Erro under
 * "Geral" instead of rethrowing it.
 */
using System;
using DriverFaceService.Facial.BI.Entidade;
using DriverFaceService.Facial.Comando;
using DriverFaceService.Facial.WebSocket.Eventos;
using DriverFaceService.Provedor.Entidade;
using DriverFaceService.Servico;
using DriverFaceService.Servico.Online;
using DriverFaceBrimeno.Events;
using static DriverFaceService.Servico.Utils;

namespace DriverFaceService.Facial.WebSocket
{
    public class ServiceEventos
    {
        /// <summary>
        /// Handlers run on the thread that raised the event. If a handler throws, the exception
        /// ends the delegate's invocation list, so later handlers of that event are skipped and the
        /// raising method logs the error.
        /// </summary>
        public event EventHandler<NotificarStatusEquipamentoEventArgs> OnNotificarStatusEquipamento;
        public event EventHandler<NotificarLeitorConectado> OnNotificarLeitorConectado;
        public event EventHandler<NotificarCadastroUsuario> OnNotificarCadastroUsuario;
        public event EventHandler<NotificarReceberUsuarioLeitor> OnNotificarReceberUsuarioLeitor;
        public event EventHandler<NotificarRegistroAcesso> OnNotificarRegistroAcesso;
        public event EventHandler<NotificarExcluirTodos> OnExcluirTodos;
        public event EventHandler<NotificarRegisterUsersRep> OnRegisterUsersRep;
        public event EventHandler<NotificaListaRetorno> OnNotificaListaRetorno;
        public event EventHandler<NotificaReceberCapacidadeLeitor> OnNotificaReceberCapacidadeLeitor;
        public event EventHandler<NotificarRetornoUsuario> OnNotificarRetornoUsuario;
        public event EventHandler<NotificarReceberUsuarioFoto> OnNotificarReceberFoto;
        public event EventHandler<NotificarRetornoNovoUsuario> OnNotificarRetornoNovoUsuario;
        public event EventHandler<NotificarHabilitarDispositivo> OnNotificarHabilitarDispositivo;
        public event EventHandler<NotificarExcluirUsuario> OnNotificarExcluirUsuario;
        public event EventHandler<NotificarErro> OnNotificarErro;

        /// <summary>
        /// When no handler is attached, the null-conditional call does nothing, although the
        /// payload has already been built.
        /// </summary>
        public void NotificarStatusEquipamento(bool conectado,Mensagem conexao)
        {
            try 
            { 
                NotificarStatusEquipamentoEventArgs s = new NotificarStatusEquipamentoEventArgs(conectado, conexao);
                OnNotificarStatusEquipamento?.Invoke(typeof(ComunicacaoLeitor), s);
            }
            catch (Exception e)
            {
                // Only the stack trace is logged, not e.Message, so the log shows where the
                // failure happened but not the exception's text.
                DriverFaceService.Servico.Utils.Erro(" Não gerou evento NotificarStatusEquipamento \n\r" + e.StackTrace, "Geral");
            }
        }
        public void NotificarLeitorConectado(Mensagem msg , DadosLeitor dados)
        {
            try
            {
                NotificarLeitorConectado s = new NotificarLeitorConectado(msg,dados);

                // The payload is created before this check, and nothing is invoked when no handler
                // is attached.
                if (OnNotificarLeitorConectado != null)
                {
                    OnNotificarLeitorConectado?.Invoke(typeof(ComunicacaoLeitor), s);
                }
            }
            catch (Exception e)
            {
                // The log text names NotificarAddEquipamento, so search the logs for that name
                // when this method fails.
                DriverFaceService.Servico.Utils.Erro(" Não gerou evento NotificarAddEquipamento \n\r" + e.StackTrace, "Geral");
            }
        }
        /// <summary>
        /// Raises OnNotificarRegistroAcesso. The payload constructor takes the record before the
        /// connection, the reverse of this method's parameter order.
        /// </summary>
        public void NotificarAcessoLeitor(Mensagem  msg , RegistrosAcesso dados)
        {
            try
            {
                NotificarRegistroAcesso s = new NotificarRegistroAcesso(dados,msg);

                if (OnNotificarRegistroAcesso != null)
                {
                    OnNotificarRegistroAcesso?.Invoke(typeof(ComunicacaoLeitor), s);
                }
            }
            catch (Exception e)
            {
                // Logs under the NotificarAddEquipamento text as well, so a log entry with that
                // name may come from either of the two methods.
                DriverFaceService.Servico.Utils.Erro(" Não gerou evento NotificarAddEquipamento \n\r" + e.StackTrace, "Geral");
            }
        }
        /// <summary>
        /// ServiceRetorno calls this for every setuserinfo reply, successful or not; retorno is the
        /// reply's result flag, so handlers tell success from failure by Retorno.
        /// </summary>
        public void NotificarCadastroUsuario(bool retorno,  RetornoUsuarioCartao usuario,Mensagem conexao)
        {
            try
            {
                NotificarCadastroUsuario s = new NotificarCadastroUsuario(retorno,conexao,usuario);
                if (OnNotificarCadastroUsuario != null)
                {
                    OnNotificarCadastroUsuario?.Invoke(typeof(ComunicacaoLeitor), s);
                }
            }
            catch (Exception e)
            {
                DriverFaceService.Servico.Utils.Erro(" Não gerou evento NotificarCadastroUsuario \n\r" + e.StackTrace, "Geral");
            }
        }
        /// <summary>
        /// ServiceRetorno calls this only after a deleteuser reply whose result reads "true", so
        /// handlers do not hear of failed deletions through that path.
        /// </summary>
        public void NotificarExcluirUsuario(bool retorno, RetornoUsuarioCartao usuario, Mensagem conexao)
        {
            try
            {
                NotificarExcluirUsuario s = new NotificarExcluirUsuario(retorno, conexao,usuario);
                if(OnNotificarExcluirUsuario != null)
                {
                    OnNotificarExcluirUsuario?.Invoke(typeof(ComunicacaoLeitor), s);
                }
            }
            catch(Exception e)
            {
                DriverFaceService.Servico.Utils.Erro(" Não gerou evento NotificarExcluirUsuario \n\r" + e.StackTrace, "Geral");
            }
        }
        /// <summary>
        /// Raised for a card-type getuserinfo reply. ServiceRetorno disposes user as soon as this
        /// call returns, so a handler that keeps the reference keeps a disposed object.
        /// </summary>
        public void NotificarRetornoUsuario(bool retorno, Usuario user, Mensagem conexao)
        {
            try
            {
                NotificarRetornoUsuario s = new NotificarRetornoUsuario(retorno, user,conexao);
                if (OnNotificarRetornoUsuario != null)
                {
                    OnNotificarRetornoUsuario?.Invoke(typeof(ComunicacaoLeitor), s);
                }
            }
            catch (Exception e)
            {
                DriverFaceService.Servico.Utils.Erro(" Não gerou evento NotificarRetornoUsuario \n\r" + e.StackTrace, "Geral");
            }
        }
        /// <summary>
        /// The payload constructor order (photo, connection, flag) differs from this method's order
        /// (flag, photo, connection).
        /// </summary>
        public void NotificarRetornoUsuarioFoto(bool retorno, RetornoFoto user, Mensagem conexao)
        {
            try
            {
                NotificarReceberUsuarioFoto s = new NotificarReceberUsuarioFoto(user, conexao,retorno);
                if (OnNotificarReceberFoto != null)
                {
                    OnNotificarReceberFoto?.Invoke(typeof(ComunicacaoLeitor), s);
                }
            }
            catch (Exception e)
            {
                // Logs under the NotificarRetornoUsuario text, the same text the method above
                // uses.
                DriverFaceService.Servico.Utils.Erro(" Não gerou evento NotificarRetornoUsuario \n\r" + e.StackTrace, "Geral");
            }
        }
        /// <summary>
        /// Raises OnNotificarRetornoNovoUsuario with the same argument order as
        /// NotificarRetornoUsuario.
        /// </summary>
        public void NotificarRetornoNovoUsuario(bool retorno, Usuario user, Mensagem conexao)
        {
            try
            {
                NotificarRetornoNovoUsuario s = new NotificarRetornoNovoUsuario(retorno, user,conexao);
                if (OnNotificarRetornoNovoUsuario != null)
                {
                    OnNotificarRetornoNovoUsuario?.Invoke(typeof(ComunicacaoLeitor), s);
                }
            }
            catch (Exception e)
            {
                DriverFaceService.Servico.Utils.Erro(" Não gerou evento NotificarRetornoNovoUsuario \n\r" + e.StackTrace, "Geral");
            }
        }
        /// <summary>
        /// Raised for each getuserlist reply; ServiceRetorno disposes the RetornoLista once the
        /// handlers return.
        /// </summary>
        public void NotificarListaRetorno(RetornoLista lista, Mensagem conexao)
        {
            try
            {
                NotificaListaRetorno s = new NotificaListaRetorno(lista, conexao);
                if (OnNotificaListaRetorno != null)
                {
                    OnNotificaListaRetorno?.Invoke(typeof(ComunicacaoLeitor), s);
                }   
            }catch(Exception e)
            {
                DriverFaceService.Servico.Utils.Erro(" Não gerou evento OnNotificaListaRetorno \n\r" + e.StackTrace, "Geral");
            }
        }
        /// <summary>
        /// Raised for each getdevcap reply; ServiceRetorno disposes the decoded capacity object
        /// once the handlers return.
        /// </summary>
        public void NotificarCapacidadeLeitor(RetornoCapacidadeLeitor capacidade, Mensagem conexao)
        {
            try
            {
                NotificaReceberCapacidadeLeitor s = new NotificaReceberCapacidadeLeitor(capacidade, conexao);
                if (OnNotificaReceberCapacidadeLeitor != null)
                {
                    OnNotificaReceberCapacidadeLeitor?.Invoke(typeof(ComunicacaoLeitor), s);
                }
            }
            catch (Exception e)
            {
                DriverFaceService.Servico.Utils.Erro(" Não gerou evento OnNotificaReceberCapacidadeLeitor \n\r" + e.StackTrace, "Geral");
            }
        }
        /// <summary>
        /// The flag parameter is named conectado but reaches handlers as NotificarErro.Retorno.
        /// Without the explicit null check, the ?. call alone skips invocation when no handler is
        /// attached.
        /// </summary>
        public void NotificarErro(bool conectado, Mensagem conexao)
        {
            try
            {
                NotificarErro s = new NotificarErro(conectado, conexao);
                OnNotificarErro?.Invoke(typeof(ComunicacaoLeitor), s);
            }
            catch (Exception e)
            {
                DriverFaceService.Servico.Utils.Erro(" Não gerou evento NotificarErro \n\r" + e.StackTrace, "Geral");
            }
        }
        
        public void NotificarReceberUsuarioLeitor(RetornoUsuario retornoUsuario)
        {
            try
            {
                NotificarReceberUsuarioLeitor s = new NotificarReceberUsuarioLeitor(retornoUsuario);
                if (OnNotificarReceberUsuarioLeitor != null)
                {
                    OnNotificarReceberUsuarioLeitor?.Invoke(typeof(ComunicacaoLeitor), s);
                }
            }
            catch (Exception e)
            {
                DriverFaceService.Servico.Utils.Erro(" Não gerou evento OnNotificarReceberUsuarioLeitor \n\r" + e.StackTrace, "Geral");
            }
        }

        /// <summary>
        /// ServiceRetorno calls this internal method only after a cleanuser reply whose result
        /// reads "true". Unlike the other methods, it passes this ServiceEventos instance as the
        /// sender.
        /// </summary>
        internal void ExcluiuTodos(bool excluiu, Mensagem conexao)
        {
            try
            {
                NotificarExcluirTodos s = new NotificarExcluirTodos(excluiu, conexao);
                if (OnExcluirTodos != null)
                {
                    OnExcluirTodos?.Invoke(this, s);
                }
            }
            catch(Exception e)
            {
                // Logs under the OnNotificarReceberUsuarioLeitor text, which
                // NotificarReceberUsuarioLeitor also uses.
                DriverFaceService.Servico.Utils.Erro(" Não gerou evento OnNotificarReceberUsuarioLeitor \n\r" + e.StackTrace, "Geral");
            }
        }
    }
}
