/*
 * Runs a WebSocket server that facial readers connect to, and links each connection to a
 * configured LeitorFacial, matched by client IP or by the serial number in the payload. Each
 * reader keeps a command queue, lstComandosCadastro, built from stored pending records. Only its
 * head is sent, and it is flagged enviado while in flight. When the reader confirms, the head is
 * removed, its stored record deleted, and ExecutarComando sends the next one; inserts first go
 * through a capacity query. Access logs from readers whose TIPO property is "7" or "8" become
 * online access requests. A watcher thread answers offline if no decision arrives within one
 * second.
 */
using DriverFaceService.DA;
using DriverFaceService.Servico.BI.Entidade;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.Net.Http;
using System.Threading;
using CydeVik.Entidades;
using WebSocketSharp.Server;

namespace DriverFaceService.Servico.Online
{
    /// <summary>
    /// Reader state lives in the LeitorFacial objects of the OnlineControllerFace singleton, not
    /// here. This class holds only the server, the accept flag and the user-capture fields.
    /// </summary>
    public class ComunicacaoLeitor
    {
        /// <summary>
        /// Cleared by FecharPortaComunicacao. The session factory in AbrirPortaComunicacao reads it
        /// each time a session is created, so sessions opened after shutdown starts receive false.
        /// </summary>
        private bool aceitaConexao = true;

        /// <summary>
        /// Created only by AbrirPortaComunicacao. If FecharPortaComunicacao runs before it, the
        /// resulting exception is caught and logged.
        /// </summary>
        private WebSocketServer wssv;

        private Mutex mutex = new Mutex();

        /// <summary>
        /// Serialises OnCadastroUsuario and CadastrarNovoUsuario, so insert confirmations and user
        /// captures do not change a queue or usuarioRecebido at the same time.
        /// </summary>
        private readonly object locker = new object();

        /// <summary>
        /// Filled by OnRetornoUsuario while aguardandoUsuario is true, or by CadastrarNovoUsuario,
        /// which reuses an existing instance and overwrites its fields.
        /// </summary>
        public FacesEquipamento usuarioRecebido;
        /// <summary>
        /// When true, the next user reply is captured into usuarioRecebido instead of updating
        /// lstFacesEquipamento. OnRetornoUsuario clears it after one capture.
        /// </summary>
        private bool aguardandoUsuario;
        /// <summary>
        /// AtualizarUsuario updates every entry here whose IdUsuario matches a reply; no entries
        /// are added or removed here.
        /// </summary>
        public List<FacesEquipamento> lstFacesEquipamento = new List<FacesEquipamento>();
        private int cartaoPedidos;
        private int biometriaPedidas;
        /// <summary>
        /// Incremented only by AtualizarUsuario, once per successful reply with a card number above
        /// zero. biometriaRecebidas counts replies that carried a photo.
        /// </summary>
        private int cartaoRecebidos;
        private int biometriaRecebidas;

        /// <summary>
        /// Sends the head of the queue without checking its enviado flag, so after a reconnect an
        /// in-flight command is sent again. The head stays queued until a confirmation handler
        /// removes it. Exceptions are swallowed, and a closed or missing connection sends nothing.
        /// </summary>
        private void EnviarComandoCadastro(LeitorFacial leitor)
        {
            if (leitor.Cliente != null && leitor.Cliente.State == WebSocketSharp.WebSocketState.Open)
            {
                try
                {
                    if (leitor.lstComandosCadastro.Count > 0)
                    {
                        // The flag is what ExecutarComando checks to avoid sending the head a
                        // second time before it is confirmed.
                        leitor.lstComandosCadastro[0].enviado = true;
                        leitor.Cliente.enviarComando(leitor.lstComandosCadastro[0]);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Looks the reader up by serial, ignoring case, and closes the connection only if it is
        /// open. An unknown serial, or a reader that is not connected, does nothing.
        /// </summary>
        public void FecharComunicacaoLeitor(string equipamento)
        {
            try
            {
                var leitor = OnlineControllerFace.GetInstance().Leitores.Find(a => a.NumeroSerial.Equals(equipamento, StringComparison.CurrentCultureIgnoreCase));
                if (leitor != null && leitor.Cliente != null && leitor.Cliente.State == WebSocketSharp.WebSocketState.Open)
                {
                    leitor.Cliente.FecharConexaoLeitor();
                }
            }
            catch (Exception e)
            {
                Utils.Erro(e, "");
            }
        }

        /// <summary>
        /// Fills the queue from the system's pending records only when it is empty, so a queued or
        /// in-flight head is never duplicated. lock(this) stops two callers on the same instance
        /// from both seeing an empty list and loading it twice.
        /// </summary>
        public void CarregarComandos(LeitorFacial leitor)
        {
            lock (this)
            {
                if (leitor.lstComandosCadastro.Count == 0)
                {
                    leitor.lstComandosCadastro.AddRange(GerarComandosCadastro(OnlineControllerFace.GetInstance().Sistema.ListarComandosCadastros(leitor.Id), leitor.NumeroSerial));
                }
            }
        }

        /// <summary>
        /// Sends a successful "reg" reply whose cloudtime is UTC shifted by the reader's Gmt in
        /// minutes. For example, with Gmt -180 at 15:00:00 UTC the reader gets 12:00:00 in
        /// yyyy-MM-dd HH:mm:ss. A null Cliente or a send failure is logged.
        /// </summary>
        public void AtualizaDataHora(LeitorFacial leitor)
        {
            try
            {
                DriverFaceService.Facial.Comando.RetornoCMD cmd = new DriverFaceService.Facial.Comando.RetornoCMD()
                {
                    ret = "reg",
                    result = true,
                    cloudtime = DateTime.UtcNow.AddMinutes(leitor.Gmt).ToString("yyyy-MM-dd HH:mm:ss")
                };
                leitor.Cliente.enviarComando(cmd);
            }
            catch (Exception e)
            {
                Utils.Erro("Não foi possível enviar o comando data hora " + e.Message, "Geral");
            }
        }
        /// <summary>
        /// Builds the disable command for the reader's serial and sends it on its connection. Any
        /// exception, including a missing connection, is caught and logged.
        /// </summary>
        public void BloquearDispositivo(LeitorFacial leitor)
        {
            try
            {
                Facial.Comando.DesabilitarLeitor cmd = new Facial.Comando.DesabilitarLeitor();
                cmd = cmd.MontarComando<Facial.Comando.DesabilitarLeitor>(leitor.NumeroSerial);                
                leitor.Cliente.enviarComando(cmd);
            }
            catch (Exception e)
            {
                Utils.Erro("Não foi possível enviar o comando data hora " + e.Message, "Geral");
            }
        }        

        /// <summary>
        /// Mirror of BloquearDispositivo with the enable command, handling failures the same way.
        /// </summary>
        public void DesbloquearDispositivo(LeitorFacial leitor)
        {
            try
            {
                Facial.Comando.HabilitarLeitor cmd = new Facial.Comando.HabilitarLeitor();
                cmd = cmd.MontarComando<Facial.Comando.HabilitarLeitor>(leitor.NumeroSerial);
                leitor.Cliente.enviarComando(cmd);
            }
            catch (Exception e)
            {
                Utils.Erro("Não foi possível enviar o comando data hora " + e.Message, "Geral");
            }
        }        

        /// <summary>
        /// Maps each pending record to a command by IdTipoComando and keeps only the first command
        /// per idComandoPendente. Unlike the public overload, it has no card case and no per-record
        /// try, so one failing record aborts the whole list. Unlike gerarComandoEnvio, its insert
        /// builder does not look up a photo.
        /// </summary>
        private List<DriverFaceService.Facial.Comando.Comandos> GerarComandosCadastro(List<DriverFaceService.Facial.BI.Entidade.DriverFaceCadastro> listFacialCadastroPendentes, string numeroSerial)
        {
            var lstRetorno = new List<DriverFaceService.Facial.Comando.Comandos>();
            DriverFaceService.Facial.Comando.Comandos? comando = null;
            foreach (var dado in listFacialCadastroPendentes)
            {
                switch (dado.IdTipoComando)
                {
                    case (int)Utils.TipoComandos.Inserir:
                        comando = GerarComandoEnvio(dado);
                        break;
                    case (int)Utils.TipoComandos.Excluir:
                        comando = GerarComandoExclusao(dado);
                        break;
                    case (int)Utils.TipoComandos.ExcluirTodos:
                        comando = GerarComandoExclusaoTodos(dado);
                        break;
                }
                if (comando != null)
                {
                    // Duplicate check: two records with Id 7 yield one command, because the second
                    // finds an existing idComandoPendente of 7.
                    if (!lstRetorno.Exists(a => a.idComandoPendente == comando.idComandoPendente))
                    {
                        lstRetorno.Add(comando);
                    }
                }
            }
            return lstRetorno;
        }

        /// <summary>
        /// The delete-all command is built from the record's IdUsuario and stamped with the record
        /// Id. That Id is what OnExcluirTodos passes to ExcluirComandoCadastro after confirmation.
        /// </summary>
        private DriverFaceService.Facial.Comando.Comandos? GerarComandoExclusaoTodos(DriverFaceService.Facial.BI.Entidade.DriverFaceCadastro dado)
        {
            var cmd = new Facial.Comando.RemoverTodos();
            cmd = cmd.MontarComando<Facial.Comando.RemoverTodos>(dado.IdUsuario);
            cmd.idComandoPendente = dado.Id;
            return cmd;
        }

        /// <summary>
        /// Same pattern for a single delete. The idComandoPendente lets
        /// RemoverComandoExcluirEnviado delete the stored record when the reader confirms.
        /// </summary>
        private DriverFaceService.Facial.Comando.Comandos? GerarComandoExclusao(DriverFaceService.Facial.BI.Entidade.DriverFaceCadastro dado)
        {
            var cmd = new Facial.Comando.ExcluirUsuario();
            cmd = cmd.MontarComando<Facial.Comando.ExcluirUsuario>(dado.IdUsuario);
            cmd.idComandoPendente = dado.Id;
            return cmd;
        }

        /// <summary>
        /// Here idComandoPendente is set on the new instance before MontarComando, and cmd is then
        /// replaced by what MontarComando returns, which is built from the whole record.
        /// </summary>
        private DriverFaceService.Facial.Comando.Comandos? GerarComandoEnvio(DriverFaceService.Facial.BI.Entidade.DriverFaceCadastro dado)
        {
            Facial.Comando.Comandos cmd = new Facial.Comando.EnviarUsuario();
            cmd.idComandoPendente = dado.Id;
            cmd = cmd.MontarComando<Facial.Comando.EnviarUsuario>(dado);            
            return cmd;
        }



        public bool AceitaConexao { get => aceitaConexao; }

        /// <summary>
        /// Shutdown order: first stop accepting sessions, then shorten the server wait to 2 s and
        /// the services wait to 1 s. Next close every session on every path with an abnormal
        /// status, then stop the server. Any exception is logged, and later steps are skipped.
        /// </summary>
        public void FecharPortaComunicacao()
        {
            try
            {
                // Set first so any session the factory builds during shutdown already receives
                // false.
                aceitaConexao = false;
                Utils.Erro("Iniciou fechamento", "Geral");
                wssv.WaitTime = TimeSpan.FromSeconds(2);
                wssv.WebSocketServices.WaitTime = new TimeSpan(0, 0, 1);
                foreach (var item in wssv.WebSocketServices.Paths)
                {
                    var sessions = wssv.WebSocketServices[item].Sessions;
                    foreach (var ID in sessions.IDs)
                    {
                        var session = sessions[ID];
                        var webSocket = session.Context.WebSocket;
                        webSocket.Close(WebSocketSharp.CloseStatusCode.Abnormal, "Forçado");
                    }
                }
                wssv.Stop(WebSocketSharp.CloseStatusCode.Abnormal, "Forçado");
            }
            catch (Exception e)
            {
                Utils.Erro(e, "");
            }
        }

        /// <summary>
        /// Used by OnLeitorConectado and ExecutarComando. It also handles card-only inserts. Each
        /// record has its own try, so a failure, such as in the photo lookup, is logged and the
        /// remaining records are still converted. Commands are deduplicated by idComandoPendente,
        /// as in the private overload.
        /// </summary>
        public List<DriverFaceService.Facial.Comando.Comandos> GerarComandosCadastro(List<DriverFaceService.Facial.BI.Entidade.DriverFaceCadastro> listFacialCadastroPendentes)
        {
            var lstRetorno = new List<DriverFaceService.Facial.Comando.Comandos>();
            DriverFaceService.Facial.Comando.Comandos? comando = null;
            foreach (var dado in listFacialCadastroPendentes)
            {
                try
                {
                    switch (dado.IdTipoComando)
                    {
                        case (int)Utils.TipoComandos.Inserir:
                            comando = gerarComandoEnvio(dado);
                            break;
                        case (int)Utils.TipoComandos.Excluir:
                            comando = gerarComandoExclusao(dado);
                            break;
                        case (int)Utils.TipoComandos.ExcluirTodos:
                            comando = gerarComandoExclusaoTodos(dado);
                            break;
                        case (int)Utils.TipoComandos.InserirCartao:
                            comando = gerarComandoEnvioCartao(dado);
                            break;
                    }
                    if (comando != null)
                    {
                        if (!lstRetorno.Exists(a => a.idComandoPendente == comando.idComandoPendente))
                        {
                            lstRetorno.Add(comando);
                        }
                    }
                }
                catch (Exception e)
                {
                    Utils.Erro(e, "");
                }
            }
            return lstRetorno;
        }

        /// <summary>
        /// Identical to GerarComandoExclusaoTodos: the command is built from IdUsuario and carries
        /// the record Id for later deletion.
        /// </summary>
        private DriverFaceService.Facial.Comando.Comandos? gerarComandoExclusaoTodos(DriverFaceService.Facial.BI.Entidade.DriverFaceCadastro dado)
        {
            var cmd = new Facial.Comando.RemoverTodos();
            cmd = cmd.MontarComando<Facial.Comando.RemoverTodos>(dado.IdUsuario);
            cmd.idComandoPendente = dado.Id;
            return cmd;
        }

        private DriverFaceService.Facial.Comando.Comandos? gerarComandoExclusao(DriverFaceService.Facial.BI.Entidade.DriverFaceCadastro dado)
        {
            var cmd = new Facial.Comando.ExcluirUsuario();
            cmd = cmd.MontarComando<Facial.Comando.ExcluirUsuario>(dado.IdUsuario);
            cmd.idComandoPendente = dado.Id;
            return cmd;
        }
        /// <summary>
        /// Fetches the person's photo by personId through the Manager singleton before building the
        /// insert. A null or zero-length result sets TemFoto to false, so the command goes out
        /// without a face.
        /// </summary>
        private DriverFaceService.Facial.Comando.Comandos? gerarComandoEnvio(DriverFaceService.Facial.BI.Entidade.DriverFaceCadastro dado)
        {
            Facial.Comando.Comandos cmd = new Facial.Comando.EnviarUsuario();
            cmd.idComandoPendente = dado.Id;
            dado.foto = DriverFaceBrimeno.Controller.Manager.GetInstance().SearchPhoto(dado.personId.ToString());
            dado.TemFoto = dado.foto != null && dado.foto.Length > 0;
            cmd = cmd.MontarComando<Facial.Comando.EnviarUsuario>(dado);
            return cmd;
        }

        /// <summary>
        /// A card-only insert never searches for a photo and forces TemFoto to false. It is still
        /// an EnviarUsuario, so the capacity check and RemoverComandoUsuarioEnviado treat it as an
        /// insert.
        /// </summary>
        private DriverFaceService.Facial.Comando.Comandos? gerarComandoEnvioCartao(DriverFaceService.Facial.BI.Entidade.DriverFaceCadastro dado)
        {
            Facial.Comando.Comandos? cmd = new Facial.Comando.EnviarUsuario();
            cmd.idComandoPendente = dado.Id;
            dado.TemFoto = false;
            cmd = cmd.MontarComando<Facial.Comando.EnviarUsuario>(dado);
            return cmd;
        }


        /// <summary>
        /// One ServiceEventos instance, with every handler attached, is shared by all sessions on
        /// path /pub/chat, so each event carries its connection for the reader lookup. The server
        /// is stopped, given a 30 ms pause and a 30 s wait time, then started. Any exception
        /// returns false without logging, for example a port that is already in use.
        /// </summary>
        public bool AbrirPortaComunicacao(int porta)
        {
            try
            {
                var serviceEventos = new Facial.WebSocket.ServiceEventos();
                serviceEventos.OnNotificarLeitorConectado += OnLeitorConectado;
                serviceEventos.OnNotificarRegistroAcesso += Leitor_VerificarAcesso;
                serviceEventos.OnNotificarCadastroUsuario += OnCadastroUsuario;
                serviceEventos.OnNotificaListaRetorno += OnTratalistaRetorno;
                serviceEventos.OnNotificaReceberCapacidadeLeitor += OnReceberCapacidadeLeitor;
                serviceEventos.OnNotificarReceberUsuarioLeitor += OnUsuarioRecebidoLeitor;
                serviceEventos.OnNotificarExcluirUsuario += OnNotificarExcluirFuncionario;
                serviceEventos.OnExcluirTodos += OnExcluirTodos;
                serviceEventos.OnNotificarRetornoUsuario += OnRetornoUsuario;
                serviceEventos.OnNotificarRetornoNovoUsuario += OnRetornoNovoUsuario;
                serviceEventos.OnNotificarReceberFoto += OnReceberUsuarioFoto;
                serviceEventos.OnNotificarErro += ServiceEventos_OnNotificarErro;

                wssv = new WebSocketServer(porta);
                // The factory runs once per incoming connection and reads aceitaConexao at that
                // moment.
                wssv.AddWebSocketService("/pub/chat", () => new Facial.WebSocket.Mensagem(serviceEventos, aceitaConexao));
                wssv.Stop();
                Thread.Sleep(30);
                // WebSocketSharp uses this wait time for ping and close replies from sessions.
                // FecharPortaComunicacao lowers it to 1 s before closing.
                wssv.WebSocketServices.WaitTime = new TimeSpan(0, 0, 30);
                wssv.Start();
                return true;
            }
            catch
            {
                return false;
            }
        }

        private void ServiceEventos_OnCloseConnection(object sender, Facial.WebSocket.Eventos.NotificarStatusEquipamentoEventArgs e)
        {

        }

        private void ServiceEventos_OnNotificarStatusEquipamento(object sender, Facial.WebSocket.Eventos.NotificarStatusEquipamentoEventArgs e)
        {
            try
            {
                if (e.Conexao != null)
                {
                    if (e?.Conexao?.Context?.UserEndPoint != null && e.Conexao.Context.UserEndPoint.Address != null)
                    {
                        string enderecoIP = e.Conexao.Context.UserEndPoint.Address.ToString();
                        var leitor = OnlineControllerFace.GetInstance().Leitores.Find(a => a.Ip.Equals(enderecoIP, StringComparison.CurrentCultureIgnoreCase));
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Handles access logs from a reader matched by connection IP. For readers whose TIPO
        /// property is "7" or "8", each record may be turned into an online request. Other readers,
        /// or readers without a TIPO property, get one offline reply per record. An exception, such
        /// as a bad timestamp, is logged and the remaining records are dropped.
        /// </summary>
        private void Leitor_VerificarAcesso(object sender, Facial.WebSocket.Eventos.NotificarRegistroAcesso e)
        {
            try
            {

                string enderecoIP = e.Conexao.Ip;
                var leitor = OnlineControllerFace.GetInstance().Leitores.Find(a => a.Ip.Equals(enderecoIP, StringComparison.CurrentCultureIgnoreCase));

                if (leitor != null)
                {
                    // The identification is upper-cased before comparison, so "tipo" and "Tipo"
                    // also match. The value comparison is exact.
                    var tipoEquipamento = leitor?.DispositivoIntegrado?.PropriedadesExtensiveis?.Find(a => a.Identificacao.ToUpper().Equals("TIPO"));

                    if (tipoEquipamento != null)
                    {
                        if (tipoEquipamento.Valor.Equals("7") || tipoEquipamento.Valor.Equals("8"))
                        {
                            foreach (DriverFaceService.Provedor.Entidade.LogRecord acesso in e.AcessoLeitor.record)
                            {
                                long cartao = acesso.enrollid;
                                // ParseExact with the invariant culture accepts only this format.
                                // Anything else throws FormatException, which the outer catch
                                // logs.
                                DateTime dataAcesso = DateTime.ParseExact(acesso.time, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                                // A fresh AcessoAtual per record replaces the previous one, so
                                // with several records only the last remains for
                                // ResponderAcessoEquipamento and AguardarAcesso. Respondido starts
                                // false, which keeps the watcher thread waiting.
                                leitor.AcessoAtual = new Servico.BI.Entidade.AcessoAtual();
                                leitor.AcessoAtual.UltimoAcesso = System.DateTime.Now;
                                leitor.AcessoAtual.DataAcessoLeitor = dataAcesso;
                                leitor.AcessoAtual.cartaoUltimoAcesso = cartao.ToString();
                                leitor.AcessoAtual.idLeitorAcesso = BuscarLeitorBiometriaFacial(leitor.DispositivoIntegrado);
                                leitor.AcessoAtual.Respondido = false;
                                // The reader's local time is shifted back by Gmt to UTC and must
                                // be within 3 s of now. Example: Gmt -180, reader time 12:00:01,
                                // giving 15:00:01 against 15:00:00 UTC, a gap of 1000 ms, so the
                                // record goes online. A record 5 s old takes the offline branch.
                                if (Math.Abs(dataAcesso.AddMinutes(-(leitor.Gmt)).Subtract(DateTime.UtcNow).TotalMilliseconds) < 3000)
                                {
                                    // The holiday flag is 1 when the system reports today as a
                                    // holiday for this reader. A request that cannot be sent is
                                    // reported at once through NotificaAcessoOnLine with 0.
                                    if (!SolicitarAcesso(leitor, dataAcesso, (byte)((OnlineControllerFace.GetInstance().Sistema.VerificarFeriadoHoje(leitor.Id) ? 1 : 0)), cartao))
                                    {
                                        OnlineControllerFace.GetInstance().NotificaAcessoOnLine(leitor, 0);
                                    }
                                    else
                                    {
                                        // One watcher thread per sent request. It answers offline
                                        // if no decision marks AcessoAtual as answered within a
                                        // second.
                                        Thread thrAguardarAcesso = new Thread(AguardarAcesso);
                                        thrAguardarAcesso.Start(leitor);
                                    }
                                }
                                else if (ResponderAcessoOffline(leitor, e.AcessoLeitor.logindex))
                                {
                                    OnlineControllerFace.GetInstance().NotificaAcessoOnLine(leitor, 0);
                                }
                            }
                            return;
                        }

                    }
                    // Every record in the batch gets the same logindex, because the index comes
                    // from the batch and not from each record.
                    foreach (DriverFaceService.Provedor.Entidade.LogRecord acesso in e.AcessoLeitor.record)
                    {
                        ResponderAcessoOffline(leitor, e.AcessoLeitor.logindex);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.Erro(ex, "");
            }
        }

        /// <summary>
        /// Returns the DeviceId of the child device to report access against. The first choice is a
        /// Leitor-category child with TecnologiaBio 99. Otherwise the first DispositivoLeitor child
        /// is used, with a log entry. With neither, 0 is returned, also with a log entry. When the
        /// search throws, the error is logged and 0 returned.
        /// </summary>
        private int BuscarLeitorBiometriaFacial(DispositivoGerenciador? dispositivoIntegrado)
        {
            try
            {
                var leitorFacial = dispositivoIntegrado.DispositivoFilho.Find(a => a.Categoria == CydeVik.Utils.CategoriaDispositivo.Leitor && (a as DispositivoLeitor).TecnologiaBio == 99);
                if (leitorFacial != null)
                {
                    return leitorFacial.DeviceId;
                }
                else
                {
                    for (int i = 0; i < dispositivoIntegrado.DispositivoFilho.Count; i++)
                    {
                        if (dispositivoIntegrado.DispositivoFilho[i] is CydeVik.Entidades.DispositivoLeitor dispositivoLeitor)
                        {
                            Utils.Logs($"Este dispositivo {dispositivoIntegrado.CodigoGerenciador} não tem leitor biométrico facial cadastrado, e será utilizado outro leitor.", dispositivoIntegrado.NumeroSerial);
                            return dispositivoIntegrado.DispositivoFilho[i].DeviceId;
                        }
                    }
                    Utils.Logs($"Este dispositivo {dispositivoIntegrado.CodigoGerenciador} não tem leitor cadastrado, e será utilizado outro leitor.", dispositivoIntegrado.NumeroSerial);
                    return 0;

                }

            }
            catch (Exception ex)
            {
                Utils.Logs($"Este dispositivo {dispositivoIntegrado.CodigoGerenciador} Está fora do padrão de cadastro.\nErro: {ex.Message}", dispositivoIntegrado.NumeroSerial);
                return 0;
            }
        }

        /// <summary>
        /// Watcher thread started by Leitor_VerificarAcesso. It polls until AcessoAtual is gone or
        /// answered. Once more than 1000 ms of local time has passed since UltimoAcesso, it answers
        /// offline with index 0, notifies with 0 and clears AcessoAtual. The cleared AcessoAtual
        /// also stops any later online reply.
        /// </summary>
        private void AguardarAcesso(object obj)
        {
            var leitor = (LeitorFacial)obj;
            // The loop has no pause between checks, so it keeps re-evaluating until one of the
            // exit conditions holds.
            while (leitor.AcessoAtual != null && leitor.AcessoAtual.Respondido == false)
            {
                if (Math.Abs(leitor.AcessoAtual.UltimoAcesso.Subtract(DateTime.Now).TotalMilliseconds) > 1000)
                {
                    ResponderAcessoOffline(leitor, 0);
                    OnlineControllerFace.GetInstance().NotificaAcessoOnLine(leitor, 0);
                    leitor.AcessoAtual = null;
                    Console.WriteLine("Timeout acesso");
                    return;
                }
            }
        }

        /// <summary>
        /// Requires AcessoAtual to be set, because its idLeitorAcesso becomes the request's reader.
        /// Builds a request with card, timestamp, holiday flag and Gmt, and hands it to the shared
        /// DriverCliente. Returns whatever EnviarPacote reports; any exception is logged and
        /// returns false.
        /// </summary>
        public bool SolicitarAcesso(LeitorFacial dadosLeitor, DateTime dataAcesso, byte feriado, long cartao)
        {
            try
            {
                CydeVik.Entidades.RequisicaoAcesso requisicao = new CydeVik.Entidades.RequisicaoAcesso();
                requisicao.Cartao = cartao;
                requisicao.Data = dataAcesso;
                var dataSemHora = new DateTime(requisicao.Data.Year, requisicao.Data.Month, requisicao.Data.Day);
                requisicao.Feriado = feriado;
                requisicao.Gmt = dadosLeitor.Gmt;
                requisicao.Leitor = dadosLeitor.AcessoAtual.idLeitorAcesso;
                requisicao.Pessoa = "";

                // The per-reader message number is incremented before the message is built, so
                // each request carries a new number in that reader's sequence.
                dadosLeitor.NumeroMensagemAtual++;
                OnlineControllerFace.GetInstance().manager.DriverCliente.MsgEnvioSenior = new CydeVik.DriverCliente.Envio.M02_02RequisicaoAcesso(dadosLeitor.NumeroMensagemAtual, requisicao);

                if (!OnlineControllerFace.GetInstance().manager.DriverCliente.EnviarPacote())
                {
                    Console.WriteLine("Não solicitou acesso");
                    Utils.Logs("Não foi possível enviar a solicitação de acesso para a Senior", dadosLeitor.NumeroSerial);
                    return false;
                }
                else
                {
                    Utils.Logs($"Realizou solicitação de acesso para a face com id {cartao}", dadosLeitor.NumeroSerial);
                    Console.WriteLine("solicitou acesso");
                    return true;
                }
            }
            catch (Exception ex)
            {
                Utils.Erro(ex, "");
                return false;
            }
        }

        /// <summary>
        /// Returns false without sending when there is no connection or it is not open. Otherwise
        /// returns the client's own result.
        /// </summary>
        private bool ResponderAcessoOffline(LeitorFacial leitor, int logIndex)
        {
            if (leitor.Cliente != null && leitor.Cliente.State == WebSocketSharp.WebSocketState.Open)
                return leitor.Cliente.ResponderAcessoOffLine(logIndex);
            else
                return false;
        }

        /// <summary>
        /// Builds the "sendlog" reply. access is 1 only when SubRetorno equals Permitido. The
        /// spoken text and the trimmed display text come from PreencherMensagemAcesso. cloudTime
        /// echoes the reader's own access timestamp, so AcessoAtual must still exist. After a
        /// watcher timeout it is null, the exception is logged, and the method returns false.
        /// </summary>
        public bool ResponderAcessoEquipamento(LeitorFacial leitor, CydeVik.Evento.RetornoAcesso respostaAcesso, DateTime dataAcesso)
        {
            try
            {
                string mensagem = PreencherMensagemAcesso(leitor, respostaAcesso.Resposta);
                var cmd = new Facial.Comando.ResponderAcessoLiberado();
                cmd.access = (byte)(respostaAcesso.Resposta.SubRetorno == (int)Provedor.Constantes.SubRetornoSenior.Permitido ? 1 : 0);
                cmd.voice = mensagem;
                cmd.result = true;
                cmd.ret = "sendlog";
                cmd.message = mensagem.Trim();
                cmd.fontSize = 12;
                cmd.cloudTime = leitor.AcessoAtual.DataAcessoLeitor.ToString("yyyy-MM-dd HH:mm:ss");
                cmd.count = 1;
                if (leitor.Cliente != null && leitor.Cliente.State == WebSocketSharp.WebSocketState.Open)
                {
                    return leitor.Cliente.ResponderAcessoOnline(cmd);
                }
            }
            catch (Exception e)
            {
                Utils.Erro(e, "");
            }

            return false;
        }

        /// <summary>
        /// A non-blank explicit message wins, checked after RemoverNulos. Otherwise the device's
        /// configured message for the SubRetorno event is used. If none is configured, Find returns
        /// null and reading Mensagem throws into the caller's catch.
        /// </summary>
        private string PreencherMensagemAcesso(LeitorFacial leitor, CydeVik.Entidades.RespostaAcesso respostaAcesso)
        {
            if (respostaAcesso.MensagemAcessoLiberado != null && !Utils.RemoverNulos(respostaAcesso.MensagemAcessoLiberado).Equals(""))
            {
                return respostaAcesso.MensagemAcessoLiberado;
            }
            else
            {
                var mensagemAcesso = leitor.DispositivoIntegrado.MensagensAcesso.Find(a => a.Evento.Equals(respostaAcesso.SubRetorno));
                return mensagemAcesso.Mensagem;
            }
        }

        /// <summary>
        /// The photo reply itself is not stored here. It only advances the queue. An unknown IP is
        /// ignored.
        /// </summary>
        private void OnReceberUsuarioFoto(object sender, Facial.WebSocket.Eventos.NotificarReceberUsuarioFoto e)
        {
            string enderecoIP = e.Conexao.Context.UserEndPoint.Address.ToString();
            var leitor = OnlineControllerFace.GetInstance().Leitores.Find(a => a.Ip.Equals(enderecoIP, StringComparison.CurrentCultureIgnoreCase));
            if (leitor == null)
            {
                return;
            }
            ExecutarComando(leitor);
        }

        /// <summary>
        /// Delete-all confirmation: the head is dequeued only when the text from its getCmd()
        /// contains "cleanuser", compared in lower case. Its stored record is deleted first. The
        /// queue is advanced either way.
        /// </summary>
        private void OnExcluirTodos(object sender, Facial.WebSocket.Eventos.NotificarExcluirTodos e)
        {
            try
            {
                string enderecoIP = e.Conexao.Context.UserEndPoint.Address.ToString();
                var leitor = OnlineControllerFace.GetInstance().Leitores.FirstOrDefault(a => a.Ip.Equals(enderecoIP, StringComparison.CurrentCultureIgnoreCase));
                if (leitor == null)
                {
                    return;
                }
                if (leitor.lstComandosCadastro.Count > 0 && leitor.lstComandosCadastro[0].getCmd().ToLower().Contains("cleanuser"))
                {
                    OnlineControllerFace.GetInstance().Sistema.ExcluirComandoCadastro(leitor.Id, leitor.lstComandosCadastro[0].idComandoPendente);
                    leitor.lstComandosCadastro.RemoveAt(0);
                }
                ExecutarComando(leitor);
            }
            catch (Exception ex)
            {
                Utils.Erro(ex, "");
            }
        }

        /// <summary>
        /// Unlike most handlers, this matches the reader by the serial in the reply, sn, not by IP.
        /// The reply is turned into a FacesEquipamento through Prepare, then the queue is advanced.
        /// </summary>
        private void OnUsuarioRecebidoLeitor(object sender, Facial.WebSocket.Eventos.NotificarReceberUsuarioLeitor e)
        {
            var leitor = OnlineControllerFace.GetInstance().Leitores.Find(a =>
            a.NumeroSerial.Equals(e.retornoUsuario.sn, StringComparison.CurrentCultureIgnoreCase));

            if (leitor == null)
            {
                return;
            }
            var face = new FacesEquipamento();
            face.Prepare(e.retornoUsuario, leitor);
            ExecutarComando(leitor);
        }

        private void OnTratalistaRetorno(object sender, Facial.WebSocket.Eventos.NotificaListaRetorno e)
        {
        }

        /// <summary>
        /// Reply to the capacity query that enviarComando sends before any insert. If used users or
        /// used faces have reached their limits, it logs and drops every EnviarUsuario from the
        /// in-memory queue without sending anything. Otherwise it sends the insert parked in
        /// ComandoAEnviar. Example: usersize 1000 with useduser 1000 counts as full.
        /// </summary>
        private void OnReceberCapacidadeLeitor(object sender, Facial.WebSocket.Eventos.NotificaReceberCapacidadeLeitor e)
        {
            string enderecoIP = e.Conexao.Context.UserEndPoint.Address.ToString();
            var leitor = OnlineControllerFace.GetInstance().Leitores.Find(a => a.Ip.Equals(enderecoIP, StringComparison.CurrentCultureIgnoreCase));
            if (leitor == null)
            {
                return;
            }
            if (e.Capacidade.useduser >= e.Capacidade.usersize || e.Capacidade.usedface >= e.Capacidade.facesize)
            {
                var log = $"O Leitor Facial {e.Conexao.equipamento} atingiu a capacidade máxima de {e.Capacidade.usersize} usuários cadastrados.";
                Utils.Erro(log, "Geral");

                if (leitor.lstComandosCadastro.Count > 0)
                {
                    var lstComandos = leitor.lstComandosCadastro.FindAll(a => a is DriverFaceService.Facial.Comando.EnviarUsuario);
                    if (lstComandos.Count > 0)
                    {
                        // Only inserts are dropped. Queued deletes stay, and their stored pending
                        // records are not touched here.
                        leitor.lstComandosCadastro.RemoveAll(a => a is DriverFaceService.Facial.Comando.EnviarUsuario);
                    }
                }
            }
            else
            {
                leitor.Cliente.enviarComando(leitor.ComandoAEnviar);
            }
        }

        /// <summary>
        /// Delete confirmation: removes the head only if it is the sent delete for the same
        /// enrollid, then sends the next command.
        /// </summary>
        private void OnNotificarExcluirFuncionario(object sender, Facial.WebSocket.Eventos.NotificarExcluirUsuario e)
        {
            try
            {
                string enderecoIP = e.Conexao.Context.UserEndPoint.Address.ToString();
                var leitor = OnlineControllerFace.GetInstance().Leitores.Find(a => a.Ip.Equals(enderecoIP, StringComparison.CurrentCultureIgnoreCase));
                if (leitor == null)
                {
                    return;
                }
                RemoverComandoExcluirEnviado(leitor, e.Usuario.enrollid);
                ExecutarComando(leitor);
            }
            catch (Exception ex)
            {
                Utils.Erro(ex, "");
            }
        }

        /// <summary>
        /// Handles a new connection. The reader is matched by IP and bound to the connection, and
        /// its counts and firmware are stored. The handler sends the OK reply and the time, then
        /// takes the device-reported serial and marks the reader online. Then it raises the Online
        /// event, configures the device, loads the queue if empty and sends its head. An unknown IP
        /// is only logged.
        /// </summary>
        private void OnLeitorConectado(object sender, Facial.WebSocket.Eventos.NotificarLeitorConectado e)
        {
            string enderecoIP = e.Conexao.Context.UserEndPoint.Address.ToString();
            var leitor = OnlineControllerFace.GetInstance().Leitores.Find(a => a.Ip.Equals(enderecoIP, StringComparison.CurrentCultureIgnoreCase));

            if (leitor != null)
            {
                // Cliente must be assigned first, because ResponderComandoOK,
                // EnviarDataHoraEquipamento and the queue send all use it.
                leitor.Cliente = e.Conexao;
                leitor.QtdUsuarios = e.Dados.devinfo.useduser;
                leitor.QtdFaces = e.Dados.devinfo.usedface;
                leitor.MaximoFaces = e.Dados.devinfo.facesize;
                leitor.MaximoUsuarios = e.Dados.devinfo.usersize;
                leitor.Firmware = e.Dados.devinfo.firmware;
                leitor.Cliente.ResponderComandoOK("reg");
                EnviarDataHoraEquipamento(leitor);
                // From here on, lookups by serial, such as FecharComunicacaoLeitor,
                // OnUsuarioRecebidoLeitor and CadastrarNovoUsuario, match the value the device
                // reports, not the configured one.
                leitor.NumeroSerial = e.Dados.sn;
                leitor.Status = true;
                Thread.Sleep(10);
                OnlineControllerFace.GetInstance().manager.NotificarEvento(leitor.Id, leitor.Gmt, (byte)Provedor.Constantes.EventosFuncionamento.Online);
                OnlineControllerFace.GetInstance().ConfigurarEquipamento(leitor);
                Thread.Sleep(200);
                if (leitor.lstComandosCadastro.Count == 0)
                    leitor.lstComandosCadastro.AddRange(GerarComandosCadastro(new DriverFaceService.DA.DriverFaceBrimenoSqlite().ListarComandosCadastros(leitor.Id)));
                // Resends the head even if it was flagged as sent before the reconnect, because
                // EnviarComandoCadastro ignores the enviado flag.
                EnviarComandoCadastro(leitor);
            }
            else
            {
                Utils.Erro("Leitor facial " + e.Dados.sn + " e IP:" + enderecoIP + " ainda não cadastrado no sistema ou cadastrado incorretamente. Por favor, avaliar os dados.", "Geral");
            }
        }

        /// <summary>
        /// Computes UTC by removing the local offset, then applies the device's Gmt. Example: local
        /// offset -03:00 at 12:00 gives 15:00 UTC; Gmt -120 then sends 13:00. A Gmt of 0 or a
        /// missing device sends the local time unchanged, not UTC.
        /// </summary>
        private static void EnviarDataHoraEquipamento(LeitorFacial leitor)
        {
            DateTime dataHoraAtual = DateTime.Now;

            var dataHoraUtc = DateTime.Now.AddMinutes(TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalMinutes * -1);

            if (leitor.DispositivoIntegrado != null)
            {
                if (leitor.DispositivoIntegrado.Gmt != 0)
                {
                    dataHoraAtual = dataHoraUtc.AddMinutes(leitor.DispositivoIntegrado.Gmt);
                }
            }
            leitor.Cliente.EnviarComandoAtualizarData(dataHoraAtual);
        }

        /// <summary>
        /// Removes the head only when it is an insert for the confirmed enrollid. The stored record
        /// is deleted only when the list is the reader's own queue, checked by reference. Returns
        /// true when commands remain to be sent.
        /// </summary>
        private bool ProcessarListaComandosInclusao(List<DriverFaceService.Facial.Comando.Comandos> listaComandos, LeitorFacial leitor, DriverFaceService.Facial.Comando.RetornoUsuarioCartao usuario)
        {
            var comando = listaComandos.FirstOrDefault() as DriverFaceService.Facial.Comando.EnviarUsuario;
            if (comando != null && comando.enrollid == usuario.enrollid)
            {
                listaComandos.RemoveAt(0);
                if (listaComandos == leitor.lstComandosCadastro)
                {
                    OnlineControllerFace.GetInstance().Sistema.ExcluirComandoCadastro(leitor.Id, comando.idComandoPendente);
                }
                return listaComandos.Count > 0;
            }
            return false;
        }

        /// <summary>
        /// Only dispatches the head; the head stays queued. An insert is parked in ComandoAEnviar
        /// and a capacity query goes out instead, and OnReceberCapacidadeLeitor sends or drops it.
        /// Other commands go directly. Returns false only when the list is empty.
        /// </summary>
        private bool enviarComando(List<DriverFaceService.Facial.Comando.Comandos> listaComandos, LeitorFacial leitor)
        {
            if (listaComandos.Count > 0)
            {
                if (listaComandos[0] is DriverFaceService.Facial.Comando.EnviarUsuario)
                {
                    leitor.ComandoAEnviar = listaComandos[0];
                    leitor.Cliente.enviarComando(new DriverFaceService.Facial.Comando.ReceberCapacidadeLeitor().MontarComando<DriverFaceService.Facial.Comando.ReceberCapacidadeLeitor>(false));
                }
                else
                {
                    leitor.Cliente.enviarComando(listaComandos[0]);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Delete counterpart of ProcessarListaComandosInclusao. The stored record is deleted
        /// before the head is removed, then the callback sends the next command. Returns true only
        /// when the head matched.
        /// </summary>
        private bool ProcessarListaComandosExclusao(List<DriverFaceService.Facial.Comando.Comandos> listaComandos, LeitorFacial leitor, DriverFaceService.Facial.Comando.RetornoUsuarioCartao usuario, Action<LeitorFacial> enviarComando)
        {
            var comando = listaComandos.FirstOrDefault() as DriverFaceService.Facial.Comando.ExcluirUsuario;
            if (comando != null && comando.enrollid == usuario.enrollid)
            {
                if (listaComandos == leitor.lstComandosCadastro)
                {
                    OnlineControllerFace.GetInstance().Sistema.ExcluirComandoCadastro(leitor.Id, comando.idComandoPendente);
                }
                listaComandos.RemoveAt(0);
                enviarComando(leitor);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses e.Conexao.Ip rather than the context endpoint. The matched reader is marked offline
        /// and the OffLine event is raised. An unknown reader is logged.
        /// </summary>
        private void ServiceEventos_OnNotificarErro(object sender, Facial.WebSocket.Eventos.NotificarErro e)
        {
            string enderecoIP = e.Conexao.Ip;
            var leitor = OnlineControllerFace.GetInstance().Leitores.Find(a => a.Ip.Equals(enderecoIP, StringComparison.CurrentCultureIgnoreCase));
            if (leitor != null)
            {
                leitor.Status = false;
                OnlineControllerFace.GetInstance().manager.NotificarEvento(leitor.Id, leitor.Gmt, (byte)Provedor.Constantes.EventosFuncionamento.OffLine);
            }
            else
            {
                Utils.Erro("Leitor Facial " + e.Conexao.equipamento + " não cadastrado no sistema.", "Geral");
            }
        }

        /// <summary>
        /// While a capture is pending, the reply's name, photo and id fill a new usuarioRecebido
        /// and the flag is cleared. Otherwise the reply updates lstFacesEquipamento.
        /// </summary>
        private void OnRetornoUsuario(object sender, Facial.WebSocket.Eventos.NotificarRetornoUsuario e)
        {
            if (aguardandoUsuario)
            {
                usuarioRecebido = new FacesEquipamento();
                usuarioRecebido.Nome = e.User.nome;
                usuarioRecebido.BiometriaFacial = e.User.foto;
                usuarioRecebido.IdUsuario = e.User.id;
                aguardandoUsuario = false;
            }
            else
            {
                AtualizarUsuario(e.Retorno, e.User, e.Conexao.equipamento);
            }
        }

        private void OnRetornoNovoUsuario(object sender, Facial.WebSocket.Eventos.NotificarRetornoNovoUsuario e)
        {
        }

        /// <summary>
        /// Handles an insert confirmation. When a photo insert fails with "face is double", the
        /// conflicting user is deleted first: the delete is put at the head and sent immediately.
        /// Any other result, success or failure, removes the confirmed insert and its stored
        /// record, so a rejected photo is not retried. The queue is then advanced.
        /// </summary>
        private void OnCadastroUsuario(object sender, Facial.WebSocket.Eventos.NotificarCadastroUsuario e)
        {
            try
            {
                lock (locker)
                {
                    string enderecoIP = e.Conexao.Context.UserEndPoint.Address.ToString();
                    var leitor = OnlineControllerFace.GetInstance().Leitores.Find(a => a.Ip.Equals(enderecoIP, StringComparison.CurrentCultureIgnoreCase));

                    if (leitor != null)
                    {

                        // The "face is double" check is case-insensitive, because msg is lowered
                        // before the comparison.
                        if (e.Usuario.backupnum == (int)Facial.Enums.BackupNum.Foto && !e.Usuario.result && e.Usuario.msg.ToLower().Contains("face is double"))
                        {
                            if (leitor.Cliente.State == WebSocketSharp.WebSocketState.Open)
                            {


                                // Clearing the insert's flag lets ExecutarComando send it again
                                // once it is back at the head behind the inserted delete.
                                DesmarcarEnviado(leitor);
                                var exclusao = ExcluirFaceExistente(e);
                                leitor.lstComandosCadastro.Insert(0, exclusao);

                                leitor.Cliente.enviarComando(exclusao);
                                Utils.Erro($"Dados incorretos no sistema: Usuário de identificador facial {e.Usuario.enrollid} com foto duplicada no leitor, o usuário de identificador facial {exclusao.enrollid} será removido do leitor. ", "Geral");
                                AtivarParaReenviar(leitor, e.Usuario.enrollid);
                            }
                        }
                        else
                        {
                            // Failures only add a logged reason. The removal below still runs, and
                            // RemoverComandoUsuarioEnviado also updates the photo date.
                            if (!e.Usuario.result)
                            {
                                TratarErroFoto(e);
                            }
                            RemoverComandoUsuarioEnviado(leitor, e.Usuario.enrollid);
                            ExecutarComando(leitor);
                        }
                    }
                    else
                    {
                        Utils.Erro($"O leitor facial {e.Conexao.equipamento} não está cadastrado no sistema, por favor, verifique se o cadastro está correto. ", "Geral");
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.Erro(ex, "");
            }
        }

        /// <summary>
        /// Clears the flag only on a head that was marked sent. An empty queue is left untouched.
        /// </summary>
        private static void DesmarcarEnviado(LeitorFacial leitor)
        {

            if (leitor.lstComandosCadastro.Count > 0 && leitor.lstComandosCadastro[0].enviado)
            {
                leitor.lstComandosCadastro[0].enviado = false;
            }

        }

        /// <summary>
        /// Maps known reader messages to actionable log text and logs any other message verbatim.
        /// These Contains checks are case-sensitive, unlike the "face is double" check.
        /// </summary>
        private void TratarErroFoto(Facial.WebSocket.Eventos.NotificarCadastroUsuario e)
        {
            if (e.Usuario.msg.Contains("picture quality too low"))
            {
                Utils.Erro($"A foto enviada para a pessoa de identificador facial {e.Usuario.enrollid} não foi aceita. Motivo: Foto de qualidade muito ruim. Ação: Trocar a foto deste usuário.", "Geral");
            }
            else if (e.Usuario.msg.Contains("face too small"))
            {
                Utils.Erro($"A foto enviada para a pessoa de identificador facial {e.Usuario.enrollid} não foi aceita. Motivo: Foto é muito pequena (menos de 20 KB). Ação: Trocar a foto deste usuário.", "Geral");
            }
            else if (e.Usuario.msg.Contains("face too big"))
            {
                Utils.Erro($"A foto enviada para a pessoa de identificador facial {e.Usuario.enrollid} não foi aceita. Motivo: Foto é muito grande. Ação: Trocar a foto deste usuário.", "Geral");
            }
            else if (e.Usuario.msg.Contains("no face in picture"))
            {
                Utils.Erro($"A foto enviada para a pessoa de identificador facial: {e.Usuario.enrollid} não foi aceita. Motivo: Foto não atende a especificação deste leitor facial. Ação: Trocar a foto deste usuário.", "Geral");
            }
            else
            {
                Utils.Erro($"A foto enviada para a pessoa de identificador facial {e.Usuario.enrollid} não foi aceita no leitor, motivo: {e.Usuario.msg} ", "Geral");
            }
        }

        /// <summary>
        /// Expects msg to have a second comma-separated part of the form "id=&lt;number&gt;". For
        /// example, "face is double,id=42" gives enrollid 42. A missing part or a non-numeric value
        /// throws, and OnCadastroUsuario logs it.
        /// </summary>
        private DriverFaceService.Facial.Comando.ExcluirUsuario ExcluirFaceExistente(Facial.WebSocket.Eventos.NotificarCadastroUsuario e)
        {
            string[] split = e.Usuario.msg.Split(',');
            long enrollid = Convert.ToInt64(split[1].Replace("id=", ""));
            var excluirFace = new DriverFaceService.Facial.Comando.ExcluirUsuario();
            excluirFace.enrollid = enrollid;
            excluirFace = excluirFace.MontarComando<DriverFaceService.Facial.Comando.ExcluirUsuario>(enrollid);

            return excluirFace;
        }

        /// <summary>
        /// Queue pump called after each confirmation. A null head is removed and the method
        /// recurses. A head not yet sent, on an open connection, is flagged and dispatched. A head
        /// already in flight is left to its confirmation. An empty queue is reloaded from a new
        /// data-access instance and its head is sent. Example: with [A sent, B], nothing happens
        /// until A's confirmation removes it; the next call sends B.
        /// </summary>
        public void ExecutarComando(LeitorFacial leitor)
        {
            if (leitor.lstComandosCadastro.Count > 0)
            {
                if (leitor.lstComandosCadastro[0] != null)
                {
                    if (!leitor.lstComandosCadastro[0].enviado && leitor.Cliente != null && leitor.Cliente.State == WebSocketSharp.WebSocketState.Open)
                    {
                        leitor.lstComandosCadastro[0].enviado = true;
                        enviarComando(leitor.lstComandosCadastro, leitor);
                    }
                    // Runs on every call with a non-null head, sent or not, so each pump extends
                    // the current process's wait.
                    AumentaSegundosProcesso(leitor);
                }
                else
                {
                    leitor.lstComandosCadastro.RemoveAt(0);
                    ExecutarComando(leitor);
                }
            }
            else
            {
                leitor.lstComandosCadastro.AddRange(GerarComandosCadastro(new DriverFaceBrimenoSqlite().ListarComandosCadastros(leitor.Id)));
                EnviarComandoCadastro(leitor);
            }
        }

        /// <summary>
        /// Adds 3000 to the wait of the reader's current process. For example, a process created by
        /// CadastrarNovoUsuario with 4000 reaches 7000 after one pump. A reader without a process
        /// is untouched.
        /// </summary>
        private static void AumentaSegundosProcesso(LeitorFacial leitor)
        {
            if (leitor.ProcessoAtual != null)
            {
                leitor.ProcessoAtual.SegundosMaximoEspera += 3000;
            }
        }

        /// <summary>
        /// Acts only on a sent head that is an insert for the same enrollid. It updates the photo
        /// date, deletes the stored record, then dequeues. Confirmations for any other user leave
        /// the queue unchanged.
        /// </summary>
        public void RemoverComandoUsuarioEnviado(LeitorFacial leitor, long enrollid)
        {
            if (leitor.lstComandosCadastro.Count > 0)
            {
                if (leitor.lstComandosCadastro[0].enviado)
                {
                    if ((leitor.lstComandosCadastro[0] as DriverFaceService.Facial.Comando.EnviarUsuario) != null && (leitor.lstComandosCadastro[0] as DriverFaceService.Facial.Comando.EnviarUsuario).enrollid == enrollid)
                    {
                        OnlineControllerFace.GetInstance().Sistema.AtualizarDataFoto(leitor.lstComandosCadastro[0].idComandoPendente, leitor.Id);
                        OnlineControllerFace.GetInstance().Sistema.ExcluirComandoCadastro(leitor.Id, leitor.lstComandosCadastro[0].idComandoPendente);
                        leitor.lstComandosCadastro.RemoveAt(0);
                    }
                }
            }
        }

        /// <summary>
        /// Same guard as RemoverComandoUsuarioEnviado, but for deletes. There is no photo-date
        /// update: the stored record is deleted and the head removed.
        /// </summary>
        public void RemoverComandoExcluirEnviado(LeitorFacial leitor, long enrollid)
        {
            if (leitor.lstComandosCadastro.Count > 0)
            {
                if (leitor.lstComandosCadastro[0].enviado)
                {
                    if ((leitor.lstComandosCadastro[0] as DriverFaceService.Facial.Comando.ExcluirUsuario) != null && (leitor.lstComandosCadastro[0] as DriverFaceService.Facial.Comando.ExcluirUsuario).enrollid == enrollid)
                    {
                        OnlineControllerFace.GetInstance().Sistema.ExcluirComandoCadastro(leitor.Id, leitor.lstComandosCadastro[0].idComandoPendente);
                        leitor.lstComandosCadastro.RemoveAt(0);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a sent insert for this enrollid to unsent, so the next ExecutarComando sends it
        /// again. Any other head is left as is.
        /// </summary>
        public void AtivarParaReenviar(LeitorFacial leitor, long enrollid)
        {
            if (leitor.lstComandosCadastro.Count > 0)
            {
                if (leitor.lstComandosCadastro[0].enviado)
                {
                    if ((leitor.lstComandosCadastro[0] as DriverFaceService.Facial.Comando.EnviarUsuario) != null && (leitor.lstComandosCadastro[0] as DriverFaceService.Facial.Comando.EnviarUsuario).enrollid == enrollid)
                    {
                        leitor.lstComandosCadastro[0].enviado = false;
                    }
                }
            }
        }

        /// <summary>
        /// Under locker, fills usuarioRecebido for a reader found by serial and starts a
        /// ReceberFaces process on it with a 4000 initial wait. Users without a photo are ignored
        /// entirely. Card numbers are converted from Wiegand-10 to Wiegand-26 text by Utils.
        /// </summary>
        private void CadastrarNovoUsuario(DriverFaceService.Facial.BI.Entidade.Usuario user, string equipamento)
        {
            lock (locker)
            {
                if (user.foto == null) return;

                var leitor = OnlineControllerFace.GetInstance().Leitores.Find(a => a.NumeroSerial.Equals(equipamento, StringComparison.CurrentCultureIgnoreCase));
                if (leitor != null)
                {
                    if (usuarioRecebido == null)
                    {
                        usuarioRecebido = new FacesEquipamento();
                    }

                    usuarioRecebido.IdUsuario = user.id;
                    usuarioRecebido.Nome = user.nome;
                    usuarioRecebido.Admin = user.admin;
                    usuarioRecebido.Selecionado = true;
                    usuarioRecebido.IdLeitorFacial = leitor.Id;
                    usuarioRecebido.MacOrigemProcesso = equipamento;

                    if (user.foto != null)
                    {
                        usuarioRecebido.BiometriaFacial = user.foto;
                    }

                    if (user.cartao != null)
                    {
                        usuarioRecebido.Cartao = Utils.ConvertWg10toWg26(user.cartao);
                    }

                    ProcessosPendentes processo = new ProcessosPendentes() { Status = (int)Provedor.Enumeradores.StatusProcesso.criado, IdLeitorFacial = leitor.Id, IdTipoManutencao = (int)Provedor.Constantes.TipoManutencao.ReceberFaces, delay = 1, SegundosMaximoEspera = 4000 };
                    leitor.ProcessoAtual = processo;


                }
            }
        }

        /// <summary>
        /// Applies a successful reply field by field to every list entry with the same user id.
        /// Null fields leave entries unchanged. An unsuccessful reply changes nothing.
        /// </summary>
        private void AtualizarUsuario(bool retorno, DriverFaceService.Facial.BI.Entidade.Usuario user, string equipamento)
        {

            if (retorno)
            {
                if (user.cartao != null)
                {
                    // long.Parse throws for non-numeric card text, and the exception reaches the
                    // event raiser. A card of "0" is skipped and not counted.
                    if (long.Parse(user.cartao) > 0)
                    {
                        cartaoRecebidos++;
                        foreach (FacesEquipamento item in lstFacesEquipamento)
                        {
                            if (item.IdUsuario == user.id)
                            {
                                item.Cartao = Utils.ConvertWg10toWg26(user.cartao);
                            }
                        }
                    }
                }

                if (user.foto != null)
                {
                    biometriaRecebidas++;
                    foreach (FacesEquipamento item in lstFacesEquipamento)
                    {
                        if (item.IdUsuario == user.id)
                        {
                            item.BiometriaFacial = user.foto;
                        }
                    }
                }

                if (user.nome != null)
                {
                    foreach (FacesEquipamento item in lstFacesEquipamento)
                    {
                        if (item.IdUsuario == user.id)
                        {
                            item.Nome = user.nome;
                        }
                    }
                }

                if (user.admin != null)
                {
                    foreach (FacesEquipamento item in lstFacesEquipamento)
                    {
                        if (item.IdUsuario == user.id)
                        {
                            item.Admin = user.admin;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Sends the open-door command built with argument 1 and returns the connection's send
        /// result. Exceptions, including a missing connection, are logged and return false.
        /// </summary>
        public bool LiberarAcesso(LeitorFacial leitor)
        {
            try
            {
                DriverFaceService.Facial.Comando.AbrirPorta cmd = new DriverFaceService.Facial.Comando.AbrirPorta();
                cmd = cmd.MontarComando<DriverFaceService.Facial.Comando.AbrirPorta>(1);
                return leitor.Cliente.enviarComando(cmd);
            }
            catch (Exception e)
            {
                Utils.Erro("Não foi possível enviar o comando data hora " + e.Message, "Geral");
                return false;
            }
        }

    }
}
