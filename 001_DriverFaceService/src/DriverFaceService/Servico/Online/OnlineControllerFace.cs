/*
 * Starts and runs the driver that links facial readers to a remote access-control server. Startup
 * checks the registry and local database, loads the readers, connects the driver, subscribes to
 * server messages, and waits for the device list before it opens the readers' communication port.
 * Most message handlers look up the target reader in the shared Leitores list and act on it
 * through its WebSocket client or the local database. They then answer with Processou, periodic
 * Recebeu keep-alives, a reply packet or a Nack that carries the message number. Server access
 * replies are matched to readers by NumeroMensagemAtual and sent back as access notifications.
 * Card lists and face syncs become commands stored in the database and queued on the reader.
 */
using DriverFaceService.DA;
using CydeVik.DriverCliente.Envio;
using DriverFaceService.Facial.Comando;
using DriverFaceService.Provedor.Entidade;
using DriverFaceService.Servico.BI.Dominio;
using DriverFaceService.Servico.BI.Entidade;
using DriverFaceBrimeno.Entity;
using DriverFaceBrimeno.Events;
using RegistroDriverFace;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using CydeVik;
using CydeVik.Entidades;
using CydeVik.Evento;
using WebSocketSharp;
using static DriverFaceService.Servico.BI.Entidade.LeitorFacial;
using Ack = CydeVik.Evento.Ack;
using Alive = CydeVik.Evento.Alive;

using DriverFaceService.Facial.BI.Entidade;


using DriverFaceBrimeno.Controller;

namespace DriverFaceService.Servico.Online
{
    /// <summary>
    /// Holds the driver's shared state: the reader list, the connection manager, the data access
    /// objects and the sync block list. Handlers use both Leitores and GetInstance().Leitores.
    /// These refer to the same list only when this object is the one returned by GetInstance, so
    /// the controller should always be obtained through GetInstance.
    /// </summary>
    public class OnlineControllerFace
    {
        /// <summary>
        /// Created lazily by GetInstance. IniciarMaquina reads maquina.registro, so startup must
        /// run on the instance GetInstance returned. Otherwise maquina is still null, and the
        /// resulting exception is caught and ends the process.
        /// </summary>
        private static OnlineControllerFace maquina;
        /// <summary>
        /// Set by the startup loop in IniciarMaquina from the result of opening the port. The loop
        /// repeats until this is true.
        /// </summary>
        private bool portaAberta;
        private bool maquinaAtiva;
        /// <summary>
        /// Not read or written by the code shown here.
        /// </summary>
        private bool conexaoAtiva;
        /// <summary>
        /// Set to true in the finally blocks of AtualizarDispositivo and PersistirDispositivos. It
        /// therefore turns true after the first device list is handled, even if that handling
        /// threw. IniciarMaquina waits on it before opening the port.
        /// </summary>
        private bool recebeuEquipamentos;

        /// <summary>
        /// Created in CarregarInformacoesBanco. The card, holiday and person handlers call it, so
        /// those messages must not be handled before ValidacoesIniciais has succeeded.
        /// </summary>
        public DA.ISistema Sistema;

        public ComunicacaoLeitor ComunicacaoLeitorFacial = new ComunicacaoLeitor();

        public List<LeitorFacial> Leitores { get; set; } = new List<LeitorFacial>();
        /// <summary>
        /// When this list is not empty, every face batch that AdicionaFacesBase accepts in
        /// CriaProcessoEnvioFaces also passes it to ApagaFacesBaseErradas together with Leitores.
        /// </summary>
        public List<string> FotosErro = new List<string>();

        /// <summary>
        /// IniciarMaquina replaces this initial object with Manager.GetInstance() before
        /// IniciaEventosDriver runs. The handlers are therefore attached to that shared manager,
        /// and every manager call in the handlers goes to it.
        /// </summary>
        public DriverFaceBrimeno.Controller.Manager manager = new DriverFaceBrimeno.Controller.Manager();

        /// <summary>
        /// Replaced at the end of each AtualizaUsuariosRep run with the persons left in its working
        /// list.
        /// </summary>
        private List<PersonRonda> PersonsRonda = new List<PersonRonda>();
        /// <summary>
        /// Arms the midnight log cleaning in LimpaAntigos. True allows one cleaning, which sets it
        /// to false; any time in hour 1 sets it back to true.
        /// </summary>
        private bool limparBanco = true;
        private RegistroConf registro = new RegistroConf();
        /// <summary>
        /// Created in CarregarInformacoesBanco together with Sistema. The face sync, admin and
        /// process queries all go through it.
        /// </summary>
        public DriverFaceService.DA.IDriverQuerys driverQuerys;
        /// <summary>
        /// Holds the names of running sync processes. AtualizaUsuariosRep adds "Sync" on entry and
        /// removes it at the end; processoBloqueado reads it.
        /// </summary>
        private List<string> syncBloqueada = new List<string>();

        private static readonly object _lock = new object();


        public OnlineControllerFace()
        {

            // Reads the configuration at construction. CarregarRegistro reads it again during
            // startup and replaces it through Regedit.
            registro = AcessaRegistro.VerificaRegistro("Brimeno");

        }


        public RegistroConf Regedit { get => registro; set => registro = value; }
        /// <summary>
        /// Only startup errors write this flag; the code shown never sets it to true.
        /// </summary>
        public bool Ativa { get => maquinaAtiva; set => maquinaAtiva = value; }

        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call,
        /// unless the static field is reset.
        /// </summary>
        public static OnlineControllerFace GetInstance()
        {
            if (maquina == null)
            {
                maquina = new OnlineControllerFace();
            }
            return maquina;
        }

        /// <summary>
        /// Clears and refills the existing list instead of assigning a new one. Holders of the
        /// Leitores reference, such as the local variables in the device update methods, therefore
        /// see the reloaded readers.
        /// </summary>
        public void CarregarDispositivos()
        {
            Leitores.Clear();
            Leitores.AddRange(CarregaLeitores());
        }
        /// <summary>
        /// Appends without a duplicate check. Two readers with the same Id would make the Find
        /// lookups in the handlers return only the first.
        /// </summary>
        public void AdicionarLeitor(LeitorFacial leitor)
        {
            Leitores.Add(leitor);
        }

        /// <summary>
        /// Startup sequence: validate the registry and database, clean logs, load general settings
        /// and readers, take the shared manager, subscribe to its events, connect, and then wait
        /// for the device list before opening the port. Any failure or exception ends the process
        /// with exit code 1, so the caller never returns to a half-started driver.
        /// </summary>
        public void IniciarMaquina()
        {
            try
            {
                Utils.logComunicacao("IniciarMaquina()...");
                // Must come first. It creates Sistema and driverQuerys, which the handlers
                // subscribed below use as soon as messages arrive.
                bool result = ValidacoesIniciais();

                if (result)
                {
                    Utils.logComunicacao("ValidacoesIniciais(): True");
                    // Cleans the logs once at startup. Clearing limparBanco afterwards means a
                    // timed cleaning waits until hour 1 re-arms the flag, so a start at 00:00 does
                    // not clean a second time in the same window.
                    LimpaAntigos(false);
                    limparBanco = false;
                    
                    new CarregaInformacoes().CarregaConfiguracoesGerais(registro);
                    CarregarDispositivos();
                    manager = DriverFaceBrimeno.Controller.Manager.GetInstance();
                    // Subscribes before ConectarDriver, so no message that arrives right after the
                    // connection is missed.
                    IniciaEventosDriver();
                    // Uses the project name from the registry read by ValidacoesIniciais. The
                    // registry is read through the static instance, which is why this method needs
                    // GetInstance's object.
                    if (manager.ConectarDriver(maquina.registro.Projeto))
                    {
                        var now = DateTime.Now;
                        do
                        {
                            // Polls once a second. Because now is earlier than DateTime.Now, the
                            // subtraction is negative and Math.Abs turns it into the elapsed
                            // seconds. If no device list has arrived, a warning is logged on every
                            // pass from second 21 to 60, and after 60 seconds the process exits
                            // with code 1.
                            Thread.Sleep(1000);
                            if (recebeuEquipamentos)
                            {
                                // Once devices have arrived, each failed open logs an error and
                                // waits 15 seconds before the next pass. The loop keeps retrying
                                // until the port opens.
                                portaAberta = AbrirPortaComunicacao(ConfiguracoesGerais.PortaLeitorFacial);
                                if (!portaAberta)
                                {
                                    Utils.Erro("Por favor, verifique a configurações, porque a porta de comunicação " + ConfiguracoesGerais.PortaLeitorFacial + "não foi iniciada", "Geral");
                                    Thread.Sleep(15000);
                                }
                            }
                            else if ((Math.Abs(now.Subtract(DateTime.Now).TotalSeconds) > 60))
                            {
                                Utils.Erro("O Driver será reiniciado, pois os dispositivos não foram carregados.", "Geral");
                                Environment.Exit(1);
                            }
                            else if ((Math.Abs(now.Subtract(DateTime.Now).TotalSeconds) > 20))
                            {
                                Utils.Erro("Os dispositivos ainda não foram carregados.", "Geral");
                            }
                        } while (!portaAberta);
                    }
                    else
                    {
                        // The driver could not connect to the server, so the process exits with
                        // code 1 instead of running without a server link.
                        Utils.Erro("Não foi possível iniciar o Driver Verifique se os Serviços da Senior estão ativos.", "Geral");
                        Environment.Exit(1);
                    }
                }
                else
                {
                    Utils.logComunicacao("ValidacoesIniciais(): False");
                    Utils.Erro("Máquina não iniciado", "Geral");
                    Environment.Exit(1);
                }

            }
            catch (Exception ex)
            {
                // Any exception during startup marks the machine inactive and exits with code 1.
                Utils.Erro($"Máquina não iniciado\n\n" + ex, "Geral");
                maquinaAtiva = false;
                Environment.Exit(1);
            }
        }

        /// <summary>
        /// Turns any exception from the reader layer into false, so the startup loop treats it as a
        /// failed open and retries after its 15 second wait.
        /// </summary>
        private bool AbrirPortaComunicacao(int porta)
        {
            try
            {
                return ComunicacaoLeitorFacial.AbrirPortaComunicacao(porta);
            }
            catch (Exception ex)
            {
                Utils.Erro(ex);
                return false;
            }
        }

        /// <summary>
        /// Errors from closing are logged and not rethrown, so callers can go on with shutdown or
        /// reconfiguration.
        /// </summary>
        private void FecharPortaComunicacao()
        {
            try
            {
                ComunicacaoLeitorFacial.FecharPortaComunicacao();
            }
            catch (Exception ex)
            {
                Utils.Erro(ex);
            }
        }

        /// <summary>
        /// With ValidaHora true, logs are cleaned once inside 00:00–00:01 while limparBanco is set,
        /// and the flag is then cleared so the second minute does not clean again. Any time in hour
        /// 1 re-arms the flag, and other hours do nothing. For example, a run at 00:00 cleans, a
        /// run at 00:01 skips, a run at 01:30 re-arms, and the next 00:00 cleans again. With
        /// ValidaHora false, logs are cleaned at once and the flag is left unchanged.
        /// </summary>
        private void LimpaAntigos(bool ValidaHora)
        {
            try
            {
                if (ValidaHora)
                {
                    DateTime horaAtual = DateTime.Now;
                    if ((limparBanco && horaAtual.Hour == 0) && (horaAtual.Minute == 0 || horaAtual.Minute == 1))
                    {
                        Utils.LimpaLogs();
                        limparBanco = false;
                    }
                    else if (horaAtual.Hour == 1)
                    {
                        limparBanco = true;
                    }
                }
                else
                {
                    Utils.LimpaLogs();
                }
            }
            catch (Exception ex)
            {
                Utils.Erro(ex);
            }
        }

        /// <summary>
        /// The name "all" asks whether any sync process is running, so the result is true while the
        /// list has at least one entry. Any other name asks only about that exact entry.
        /// </summary>
        private bool processoBloqueado(string ns)
        {
            if (ns == "all") { return syncBloqueada.Count > 0; }
            return syncBloqueada.Contains(ns);
        }

        #region Eventos do Driver
        /// <summary>
        /// Attaches one handler to each driver message and the two face sync events. A C# event
        /// calls a handler once per +=, so this must run only once per manager, or every message
        /// would be handled, and answered, twice.
        /// </summary>
        public void IniciaEventosDriver()
        {
            manager.DriverCliente.OnFotoAtualizada05_43 += DriverCliente_OnFotoAtualizada05_43;
            manager.DriverCliente.OnNotificarSincronizacao05_44 += DriverCliente_OnNotificarSincronizacao05_44;
            manager.DriverCliente.OnAckR00_00 += DriverCliente_OnAckR00_00;
            manager.DriverCliente.OnCarregarDispositivoR00_04 += DriverCliente_OnCarregarDispositivoR00_04;
            manager.DriverCliente.OnAutenticadoSucessoR01_01 += DriverCliente_OnAutenticadoSucessoR01_01;
            manager.DriverCliente.OnAtualizarDispositivoM05_33 += DriverCliente_OnAtualizarDispositivoM05_33;
            manager.DriverCliente.OnExcluirDispositivoM05_33 += DriverCliente_OnExcluirDispositivoM05_33;
            manager.DriverCliente.OnAliveM04_06 += DriverCliente_OnAliveM04_06;
            manager.DriverCliente.OnSolicitaDataHoraM04_01 += DriverCliente_OnSolicitaDataHoraM04_01;
            manager.DriverCliente.OnRespostaDataHoraR04_04 += DriverCliente_OnRespostaDataHoraR04_04;
            manager.DriverCliente.OnSolicitaStatusM06_01 += DriverCliente_OnSolicitaStatusM06_01;
            manager.DriverCliente.OnListarCartoesM05_03 += DriverCliente_OnListarCartoesM05_03;
            manager.DriverCliente.OnDeletarCartoesM05_06 += DriverCliente_OnDeletarCartoesM05_06;
            manager.DriverCliente.OnRetornoAcessoR02_02 += DriverCliente_OnRetornoAcessoR02_02;
            manager.DriverCliente.OnDesconectado += DriverCliente_OnDesconectado;
            manager.DriverCliente.OnSocketDesconectado += DriverCliente_OnSocketDesconectado;
            manager.DriverCliente.OnBloqueiaDispositivoM06_02 += DriverCliente_OnBloqueiaDispositivoM06_02;
            manager.DriverCliente.OnDesbloqueiaDispositivoM06_03 += DriverCliente_OnDesbloqueiaDispositivoM06_03;
            manager.DriverCliente.OnAtivarEmergenciaM06_04 += DriverCliente_OnAtivarEmergenciaM06_04;
            manager.DriverCliente.OnDesativaEmergenciaM06_05 += DriverCliente_OnDesativaEmergenciaM06_05;
            manager.DriverCliente.OnHabilitarSaidaM06_06 += DriverCliente_OnHabilitarSaidaM06_06;
            manager.DriverCliente.OnListarFeriadosM05_02 += DriverCliente_OnListarFeriadosM05_02;
            manager.DriverCliente.OnDeleteFeriadosM05_05 += DriverCliente_OnDeleteFeriadosM05_05;
            manager.DriverCliente.OnNackR00_01 += DriverCliente_OnNackR00_01;
            manager.createEvent.OnRegisterUsersRep += AtualizaUsuariosRep;
            manager.createEvent.OnReadUsersRep += LeUsuariosRep;
        }

        /// <summary>
        /// For each device id, removes the reader from the database and from the in-memory list,
        /// and closes its WebSocket if it is open. Ids that are not in memory are still deleted
        /// from the database. A single Processou acknowledges the whole message after the loop.
        /// </summary>
        private void DriverCliente_OnExcluirDispositivoM05_33(object sender, ExcluirDispositivo e)
        {
            var sqlite = new DriverFaceBrimenoSqlite();
            foreach (int item in e.Dispositivos)
            {
                sqlite.DeletaLeitor(item);
                var leitorExcluido = GetInstance().Leitores.FirstOrDefault(x => x.Id == item);
                if (leitorExcluido != null)
                {
                    GetInstance().Leitores.Remove(leitorExcluido);
                    if (leitorExcluido.Cliente != null && leitorExcluido.Cliente.State == WebSocketState.Open)
                        leitorExcluido.Cliente.FecharConexaoLeitor();
                }
            }
            manager.Processou(e.NumeroMensagem);
        }

        /// <summary>
        /// Ends emergency mode for one reader and acknowledges. If the reader is not in the list,
        /// logs the problem and sends a Nack with the same message number. Exceptions are logged
        /// and answered with a Nack, so the server always gets an answer.
        /// </summary>
        private void DriverCliente_OnDesativaEmergenciaM06_05(object sender, DesativaEmergencia e)
        {
            try
            {
                LeitorFacial leitor = Leitores.Find(a => a.Id == e.Dispositivo);
                if (leitor != null)
                {
                    // Cleared before anything else, so a timer tick that runs while this handler
                    // works sees the flag off and does not release the door again.
                    leitor.EstadoEmergencia = false;
                    Utils.Logs($"Leitor [{leitor.Id}: {leitor.NumeroSerial}] Desativou emergência", leitor.NumeroSerial);
                    CydeVik.Entidades.PropriedadesExtensiveis tipo = leitor?.DispositivoIntegrado?.PropriedadesExtensiveis?.Find(a => a.Identificacao.ToUpper().Equals("TIPO"));
                    // For readers whose TIPO property is "8", sends ServidorValida(0, 1) and one
                    // release, then waits 200 ms before the normal configuration is resent.
                    if (tipo != null && tipo.Valor.Equals("8"))
                    {
                        leitor.Cliente.EnviarConfiguracoesServidor(new ServidorValida(0, 1));
                        ComunicacaoLeitorFacial.LiberarAcesso(leitor);
                        Thread.Sleep(200);
                    }
                    // Resends the reader and server settings built from the device properties.
                    // This replaces the settings sent while emergency mode was active.
                    ConfigurarEquipamento(leitor);
                    // Disposing the timer stops further ticks. Setting the field to null lets the
                    // activation handler start a fresh one later.
                    if (leitor.TimerEmergencia != null)
                    {
                        leitor.TimerEmergencia.Dispose();
                        leitor.TimerEmergencia = null;
                    }
                    manager.Processou(e.NumeroMensagem);
                }
                else
                {
                    Utils.Logs($"Comando de Bloqueio não realizado, porque o equipamento de ID [{e.Dispositivo}] não foi encontrado na lista de leitores comunicando", "DeviceId_" + e.Dispositivo);
                    manager.EnviarNack(0, $"Comando de Bloqueio não realizado, porque o equipamento de ID[{e.Dispositivo}] não foi encontrado na lista de leitores comunicando", e.NumeroMensagem);
                }
            }
            catch (Exception ex)
            {
                Utils.Erro(ex);
                Utils.Erro(ex, $"Erro ao tentar deletar o leitor de id [{e.Dispositivo}]. [DriverFace/Servico/OnlineControllerFace/DeletaLeitor]");
                Utils.Logs("Exceção gerada ao tentar desativar emergencia o leitor facial.", "DeviceId_" + e.Dispositivo);
                manager.EnviarNack(0, "Exceção gerada ao tentar desativar emergencia o leitor facial", e.NumeroMensagem);
            }
        }

        /// <summary>
        /// Starts emergency mode: sends server settings, releases the door once, marks the reader
        /// as in emergency, and starts a timer that keeps releasing it. If the reader is not in the
        /// list, the message is answered with a Nack.
        /// </summary>
        private void DriverCliente_OnAtivarEmergenciaM06_04(object sender, AtivaEmergencia e)
        {
            try
            {
                LeitorFacial leitor = Leitores.Find(a => a.Id == e.Dispositivo);
                if (leitor != null)
                {

                    // The timer period defaults to 1300 ms with ServidorValida(0, 1). For TIPO
                    // "8", door_opentime is set to 99 and the period is set to 60000 ms instead.
                    int time = 1300;
                    ServidorValida configurarServidor = new ServidorValida(0, 1);
                    CydeVik.Entidades.PropriedadesExtensiveis tipo = leitor?.DispositivoIntegrado?.PropriedadesExtensiveis?.Find(a => a.Identificacao.ToUpper().Equals("TIPO"));
                    if (tipo != null && tipo.Valor.Equals("8"))
                    {
                        configurarServidor.door_opentime = 99;
                        time = 60000;                 
                    }

                    leitor.Cliente.EnviarConfiguracoesServidor(configurarServidor);
                    // Waits 200 ms between sending the configuration and the release command, so
                    // the two reach the reader in that order.
                    Thread.Sleep(200);
                    var resposta = ComunicacaoLeitorFacial.LiberarAcesso(leitor);
                    Utils.Logs($"Leitor [{leitor.Id}: {leitor.NumeroSerial}] Acesso liberado via software", leitor.NumeroSerial);
                    leitor.EstadoEmergencia = true;
                    // Any previous timer is disposed first, so a repeated activation leaves only
                    // one timer per reader. The new timer fires at once (due time 0) and then
                    // every time milliseconds, with the device id as its state.
                    leitor.TimerEmergencia?.Dispose();
                    leitor.TimerEmergencia = new System.Threading.Timer(TimerCallback, e.Dispositivo, 0, time);
                    manager.Processou(e.NumeroMensagem);
                }
                else
                {
                    Utils.Logs($"Comando de Emergencia não realizado, porque o equipamento de ID [{e.Dispositivo}] não foi encontrado na lista de leitores comunicando", "DeviceID_" + e.Dispositivo);
                    manager.EnviarNack(0, $"Comando de Emergencia não realizado, porque o equipamento de ID [{e.Dispositivo}] não foi encontrado na lista de leitores comunicando", e.NumeroMensagem);
                }
            }
            catch (Exception ex)
            {
                Utils.Erro(ex);
                Utils.Erro(ex, $"Erro ao tentar receber o comando de emergencia o leitor de id [{e.Dispositivo}]. [DriverFacial/Servico/OnlineControllerFace/DeletaLeitor]");
                Utils.Logs("Exceção gerada ao tentar tratar o comando de emergencia o leitor facial.", "DeviceId_" + e.Dispositivo);
                manager.EnviarNack(0, "Exceção gerada ao tentar tratar o comando de emergencia o leitor facial.", e.NumeroMensagem);
            }
        }

        /// <summary>
        /// Looks the reader up by id on each tick instead of holding a reference. A reader that has
        /// been removed from the list, or whose emergency flag is off, is not released, but the
        /// timer keeps ticking until it is disposed.
        /// </summary>
        private void TimerCallback(Object state)
        {
            var device = (int)state;
            LeitorFacial leitor = Leitores.Find(a => a.Id == device);
            if (leitor != null && leitor.EstadoEmergencia)
            {
                ComunicacaoLeitorFacial.LiberarAcesso(leitor);
            }
        }

        /// <summary>
        /// Logs every Nack description. If the description contains "ILLEGAL STATE" in any letter
        /// case, it also writes the message to the console and exits the process with code 1.
        /// </summary>
        private void DriverCliente_OnNackR00_01(object sender, Nack e)
        {
            string mensagem = "Mensagem recebida da Senior: " + e.Descricao + " ";
            Utils.logComunicacao(mensagem);
            if (e.Descricao.ToUpper().Contains("ILLEGAL STATE"))
            {
                Console.WriteLine(mensagem);
                Environment.Exit(1);
            }
        }
        /// <summary>
        /// Both disconnect events, this one and the one below, ask the manager to reconnect with
        /// argument 1 and do nothing else.
        /// </summary>
        private void DriverCliente_OnSocketDesconectado(object sender, SocketDesconectado e)
        {
            manager.ReconectarDriver(1);
        }

        /// <summary>
        /// Deletes the stored holidays only when the reader is known and its WebSocket is open.
        /// Otherwise it sends a Nack that says whether the reader is missing or only disconnected.
        /// Exceptions are logged without a Nack.
        /// </summary>
        private void DriverCliente_OnDeleteFeriadosM05_05(object sender, ExcluirFeriados e)
        {
            try
            {
                var device = Leitores.Find(a => a.Id == e.Dispositivo);
                if (device != null && device.Cliente?.State == WebSocketState.Open)
                {
                    Sistema.ExcluirFeriados(e.Dispositivo);
                    Utils.logComunicacao($"O dispositivo {e.Dispositivo} excluiu os feriados. Mensagem {e.NumeroMensagem}.");
                    manager.Processou(e.NumeroMensagem);
                }
                else
                {
                    manager.EnviarNack(0, (device != null) ? "Equipamento não conectado" : "Equipamento não encontrado no Driver", e.NumeroMensagem);
                }
            }
            catch (Exception ex)
            {
                Utils.Erro(ex);
            }
        }

        /// <summary>
        /// Replaces the reader's holiday list: all stored holidays are deleted and then each
        /// received date is added. For example, a message with three dates produces one delete,
        /// three inserts and the log "recebeu 3 feriados".
        /// </summary>
        private void DriverCliente_OnListarFeriadosM05_02(object sender, ListaFeriados e)
        {
            var device = Leitores.Find(a => a.Id == e.Dispositivo);
            if (device != null && device.Cliente?.State == WebSocketState.Open)
            {
                Sistema.ExcluirFeriados(e.Dispositivo);
                foreach (var feriado in e.Feriado)
                {
                    Sistema.AdicionarFeriado(device.Id, feriado.Data);
                }
                Utils.logComunicacao($"O dispositivo {e.Dispositivo} recebeu {e.Feriado.Count} feriados.");
                manager.Processou(e.NumeroMensagem);
            }
            else
            {
                manager.EnviarNack(0, (device != null) ? "Equipamento não conectado" : "Equipamento não encontrado no Driver", e.NumeroMensagem);
            }
        }

        /// <summary>
        /// Releases the door once. This and the block and unblock handlers below follow the same
        /// rule: act only when the reader is known and its socket is open, otherwise send a Nack
        /// that tells a missing reader from a disconnected one.
        /// </summary>
        private void DriverCliente_OnHabilitarSaidaM06_06(object sender, HabilitaSaida e)
        {
            var device = Leitores.Find(a => a.Id == e.Dispositivo);
            if (device != null && device.Cliente?.State == WebSocketState.Open)
            {
                ComunicacaoLeitorFacial.LiberarAcesso(device);
                manager.Processou(e.NumeroMensagem);
            }
            else
            {
                manager.EnviarNack(0, (device != null) ? "Equipamento não conectado" : "Equipamento não encontrado no Driver", e.NumeroMensagem);
            }
        }

        /// <summary>
        /// Sends the unblock command and acknowledges with Processou.
        /// </summary>
        private void DriverCliente_OnDesbloqueiaDispositivoM06_03(object sender, DesbloqueiaDispositivo e)
        {
            var device = Leitores.Find(a => a.Id == e.Dispositivo);
            if (device != null && device.Cliente?.State == WebSocketState.Open)
            {
                ComunicacaoLeitorFacial.DesbloquearDispositivo(device);
                manager.Processou(e.NumeroMensagem);
            }
            else
            {
                manager.EnviarNack(0, (device != null) ? "Equipamento não conectado" : "Equipamento não encontrado no Driver", e.NumeroMensagem);
            }
        }

        /// <summary>
        /// Sends the block command and acknowledges with Processou.
        /// </summary>
        private void DriverCliente_OnBloqueiaDispositivoM06_02(object sender, BloqueiaDispositivo e)
        {
            var device = Leitores.Find(a => a.Id == e.Dispositivo);
            if (device != null && device.Cliente?.State == WebSocketState.Open)
            {
                ComunicacaoLeitorFacial.BloquearDispositivo(device);
                manager.Processou(e.NumeroMensagem);
            }
            else
            {
                manager.EnviarNack(0, (device != null) ? "Equipamento não conectado" : "Equipamento não encontrado no Driver", e.NumeroMensagem);
            }
        }

        private void DriverCliente_OnDesconectado(object sender, DesconectadoTentandoConectar e)
        {
            manager.ReconectarDriver(1);
        }

        private void DriverCliente_OnRetornoAcessoR02_02(object sender, RetornoAcesso e)
        {
            // A reply matches the reader whose NumeroMensagemAtual equals the reply's message
            // number and that still has a pending access with a non-empty card. Replies with no
            // match are ignored without an answer.
            var device = Leitores.Find(a => a.NumeroMensagemAtual == e.NumeroMensagem && a.AcessoAtual != null && !a.AcessoAtual.cartaoUltimoAcesso.Equals(""));
            if (device != null)
            {
                Console.WriteLine("Recebeu resposta do acesso");
                // The access is marked as answered first. The reader then gets the server's
                // decision, and the decision, the person's level and the credit range are stored
                // so that NotificaAcessoOnLine can report them as an online event (1).
                device.AcessoAtual.Respondido = true;
                ComunicacaoLeitorFacial.ResponderAcessoEquipamento(device, e, device.AcessoAtual.DataAcessoLeitor);
                device.AcessoAtual.RetornoAcesso = e.Resposta.SubRetorno;
                device.AcessoAtual.NivelPessoa = e.Resposta.NivelAtualPessoa;
                device.AcessoAtual.FaixaCreditoAcesso = e.Resposta.FaixaCreditoAcesso;
                NotificaAcessoOnLine(device, 1);
            }
        }
        /// <summary>
        /// Reports the reader's pending access to the server, but only while the reader's Status is
        /// true and an access is pending. On a successful send, the pending access is cleared. On
        /// failure it is kept, so a later call can report it again.
        /// </summary>
        public void NotificaAcessoOnLine(LeitorFacial leitor, byte onLine)
        {
            if (leitor.Status && leitor.AcessoAtual != null)
            {
                System.Threading.Thread.BeginCriticalRegion();

                NotificacaoAcesso notificacaoAcesso = new NotificacaoAcesso();
                notificacaoAcesso.AtualizaCartao = 0;
                // Converts reader time to server time by subtracting the reader's Gmt in minutes.
                // For example, an access at 10:00 with Gmt -180 is reported as 13:00.
                notificacaoAcesso.Data = leitor.AcessoAtual.DataAcessoLeitor.AddMinutes(-(leitor.Gmt));
                notificacaoAcesso.Funcao = 0;
                notificacaoAcesso.Gmt = leitor.Gmt;
                // The card is stored as text and converted here, so a card that is not numeric
                // raises FormatException.
                notificacaoAcesso.Cartao = Convert.ToInt64(leitor.AcessoAtual.cartaoUltimoAcesso);
                notificacaoAcesso.Leitor = leitor.AcessoAtual.idLeitorAcesso;
                notificacaoAcesso.Online = onLine;
                notificacaoAcesso.Funcao = 0;
                notificacaoAcesso.Nivel = proximoNivel(leitor);
                notificacaoAcesso.Direcao = DefinirDirecao(leitor);
                // Offline reports (onLine 0) use credit range 255 and event type 1. Online reports
                // take both values from the server reply stored on the access.
                if (onLine == 0)
                {
                    notificacaoAcesso.FaixaCredito = 255;
                    notificacaoAcesso.TipoEvento = 1;
                }
                else
                {
                    notificacaoAcesso.FaixaCredito = leitor.AcessoAtual.FaixaCreditoAcesso;
                    notificacaoAcesso.TipoEvento = Convert.ToByte(leitor.AcessoAtual.RetornoAcesso);
                }

                // The post-increment sends the current message number and then advances the
                // reader's counter by one. A later reply to this notification therefore no longer
                // matches the value used to find the reader.
                manager.DriverCliente.MsgEnvioSenior =
                    new M02_01NotificaAcesso(leitor.NumeroMensagemAtual++, notificacaoAcesso);
                if (manager.DriverCliente.EnviarPacote())
                {
                    Utils.Logs($"Notificou o acesso a Senior", leitor.NumeroSerial);
                    leitor.AcessoAtual = null;
                }
                else
                {
                    Utils.Logs("Não foi possível notificar o acesso a Senior, falha de comunicação", leitor.NumeroSerial);
                }
                System.Threading.Thread.EndCriticalRegion();
            }
        }

        /// <summary>
        /// Retorna o próximo nível do leitor informado
        /// </summary>
        /// <param name="leitorFacial">Leitor a ser consultado</param>
        private byte proximoNivel(LeitorFacial leitorFacial)
        {
            // Finds the access's child device by idLeitorAcesso. The matched child must be a
            // DispositivoLeitor for the cast to succeed. On a two-way device (Direcao 0), a person
            // already at ProximoNivel is moving back to NivelAnterior; otherwise the next level is
            // ProximoNivel. For example, with ProximoNivel 3 and NivelAnterior 2, a person at
            // level 3 gives 2 and a person at level 2 gives 3. An unknown child gives 99.
            DispositivoLeitor disp = (DispositivoLeitor)leitorFacial.DispositivoIntegrado.DispositivoFilho.Find(a => a.DeviceId == leitorFacial.AcessoAtual.idLeitorAcesso);
            if (disp != null)
            {
                if ((disp.Direcao == 0) && (leitorFacial.AcessoAtual.NivelPessoa == disp.ProximoNivel))
                {
                    return (byte)disp.NivelAnterior;
                }
                else
                {
                    return (byte)disp.ProximoNivel;
                }
            }
            return 99;
        }

        /// <summary>
        /// Defini a direção do leitor informado
        /// </summary>
        /// <param name="leitorFacial">Leitor a ser consultado</param>
        private byte DefinirDirecao(LeitorFacial leitorFacial)
        {
            // Uses the same test as proximoNivel, so level and direction agree. On a two-way
            // device a person at ProximoNivel gets 0 and anyone else gets 1. A device with a
            // nonzero Direcao returns that value unchanged, and an unknown child gives 1.
            DispositivoLeitor disp = (DispositivoLeitor)leitorFacial.DispositivoIntegrado.DispositivoFilho.Find(a => a.DeviceId == leitorFacial.AcessoAtual.idLeitorAcesso);
            if (disp != null)
            {
                if (disp.Direcao == 0)
                {
                    if (leitorFacial.AcessoAtual.NivelPessoa == disp.ProximoNivel)
                    {
                        return 0;
                    }
                    else
                    {
                        return 1;
                    }
                }
                else
                {
                    return disp.Direcao;
                }
            }
            return 1;
        }

        private void DriverCliente_OnDeletarCartoesM05_06(object sender, DeletarCartoes e)
        {

            try
            {
                var leitorFacial = Leitores.Find(a => a.Id == e.Dispositivo);
                // Tells the server the message is being worked on before any card is touched, and
                // before the reader's state decides between Processou and Nack.
                manager.Recebeu(e.NumeroMensagem);

                if (leitorFacial != null && leitorFacial.Status)
                {
                    // An empty card list means "delete all": every stored card is removed and the
                    // reader gets one RemoverTodos command. A non-empty list removes each card
                    // from the database and from the reader one at a time.
                    if (e.Cartoes.Count > 0)
                    {
                        for (int i = 0; i < e.Cartoes.Count; i++)
                        {
                            Sistema.ExcluirCartao(leitorFacial.Id, e.Cartoes[i].NumeroCartao);
                            RemoverUsuarioCartao(leitorFacial, e.Cartoes[i].NumeroCartao);
                        }
                    }
                    else
                    {
                        Sistema.ExcluirTodasPessoasCartao(e.Dispositivo);
                        RemoverTodosUsuarios(leitorFacial);
                    }
                    manager.Processou(e.NumeroMensagem);
                }
                else
                {
                    manager.EnviarNack(0, "Dispositivo offline", e.NumeroMensagem);
                }
            }
            catch (Exception ex)
            {
                Utils.Erro(ex);
                manager.EnviarNack(0, $"Erro {ex.Message}", e.NumeroMensagem);
            }
        }

        /// <summary>
        /// Loads a card list into the database and the reader. Sobreescreve 1 clears every stored
        /// card and reader user first. Every card is saved in the database, but only cards whose
        /// technology matches the reader's card reader are sent to the device.
        /// </summary>
        private void DriverCliente_OnListarCartoesM05_03(object sender, ListarCartoes e)
        {
            try
            {
                var leitorFacial = Leitores.Find(a => a.Id == e.Dispositivo);
                DateTime lastMsg = DateTime.Now;
                manager.Recebeu(e.NumeroMensagem);

                if (leitorFacial != null && leitorFacial.Status)
                {
                    // Without a card reader of technology 1, 2 or 3, the whole list is refused
                    // with a Nack before anything is saved or cleared.
                    var tipoLeitora = BuscarLeitora(leitorFacial);
                    if (tipoLeitora != null)
                    {
                        if (e.Sobreescreve == 1)
                        {
                            Sistema.ExcluirTodasPessoasCartao(leitorFacial.Id);
                            RemoverTodosUsuarios(leitorFacial);
                        }

                        for (int i = 0; i < e.Cartoes.Count; i++)
                        {
                            Sistema.RegistraCartaoPessoa(leitorFacial.Id, e.Cartoes[i]);
                            if (e.Cartoes[i].Tecnologia == tipoLeitora.Tecnologia)
                            {
                                // Sobreescreve 0 adds each card as a full user (Inserir). Any
                                // other value sends the card with InserirCartao, and only when
                                // Utils.ValidaCartao accepts the number. A value such as 2
                                // therefore takes the card-only path without the clearing step,
                                // which runs only for 1.
                                if (e.Sobreescreve == 0)
                                {
                                    RegistraUsuario(leitorFacial.Id, e.Cartoes[i]);
                                }
                                else if (Utils.ValidaCartao(e.Cartoes[i].NumeroCartao))
                                {
                                    RegistraCartaoUsuario(leitorFacial.Id, e.Cartoes[i]);
                                }
                            }

                            // Long lists can take a while. About every 30 seconds another Recebeu
                            // is sent for the same message, so the server keeps seeing the message
                            // as in progress until Processou.
                            if (Math.Abs(lastMsg.Subtract(DateTime.Now).TotalSeconds) > 30)
                            {
                                manager.Recebeu(e.NumeroMensagem);
                                lastMsg = DateTime.Now;
                            }
                        }
                        manager.Processou(e.NumeroMensagem);
                    }
                    else
                    {
                        manager.EnviarNack(0, "Não existe leitora de cartão cadastrada para este dispositivo", e.NumeroMensagem);
                    }
                }
                else
                {
                    manager.EnviarNack(0, "Dispositivo offline", e.NumeroMensagem);
                }
            }
            catch (Exception ex)
            {
                Utils.Erro(ex);
                manager.EnviarNack(0, $"Erro {ex.Message}", e.NumeroMensagem);
            }
        }

        /// <summary>
        /// Returns the first child device in the Leitora category that is a DispositivoLeitor with
        /// technology 1, 2 or 3, or null when there is none.
        /// </summary>
        private DispositivoLeitor BuscarLeitora(LeitorFacial leitor)
        {
            var listaLeitorasCards = leitor.DispositivoIntegrado.DispositivoFilho.FindAll(a => a.Categoria == CydeVik.Utils.CategoriaDispositivo.Leitora).OfType<DispositivoLeitor>().ToList();
            if (listaLeitorasCards.Count > 0)
            {
                return listaLeitorasCards.FirstOrDefault(a => a.Tecnologia == 1 || a.Tecnologia == 2 || a.Tecnologia == 3);
            }
            return null;
        }

        /// <summary>
        /// Answers with R06_01 under the request's own message number, listing serial number,
        /// firmware, user capacity and face capacity. A reader that is unknown or has Status false
        /// gets a Nack instead.
        /// </summary>
        private void DriverCliente_OnSolicitaStatusM06_01(object sender, SolicitaStatus e)
        {
            try
            {
                var leitorFacial = Leitores.Find(a => a.Id == e.Dispositivo);
                if (leitorFacial != null && leitorFacial.Status)
                {
                    List<StatusDispositivo> lstStatus = new List<StatusDispositivo>();
                    lstStatus.Add(new StatusDispositivo() { Propriedade = "Numero de serie", Valor = leitorFacial.NumeroSerial });
                    lstStatus.Add(new StatusDispositivo() { Propriedade = "Versao Firmware", Valor = leitorFacial.Firmware });
                    lstStatus.Add(new StatusDispositivo() { Propriedade = "Capacidade de usuarios", Valor = leitorFacial.MaximoUsuarios.ToString() });
                    lstStatus.Add(new StatusDispositivo() { Propriedade = "Capacidade de faces", Valor = leitorFacial.MaximoFaces.ToString() });

                    manager.DriverCliente.MsgEnvioSenior = new R06_01StatusDispositivo(e.NumeroMensagem, lstStatus);
                    manager.DriverCliente.EnviarPacote();
                }
                else
                {
                    manager.EnviarNack(0, (leitorFacial != null) ? "Equipamento não conectado" : "Equipamento não encontrado no Driver", e.NumeroMensagem);
                }
            }
            catch (Exception ex)
            {
                Utils.Erro(ex);
            }
        }

        /// <summary>
        /// After authentication succeeds, the driver asks the server for its devices using the
        /// manager's counter, then advances it. Exceptions are only logged.
        /// </summary>
        private void DriverCliente_OnAutenticadoSucessoR01_01(object sender, AutenticadoSucesso e)
        {
            try
            {
                manager.DriverCliente.MsgEnvioSenior = new M01_02SolicitaDispositivos(manager.numeroMensagem++);
                manager.DriverCliente.EnviarPacote();
                string logComunicacao = string.Format("Número da mensagem {0} Msg driver autenticado", e.NumeroMensagem);
                Utils.logComunicacao(logComunicacao);
            }
            catch (Exception ex)
            {
                Utils.Erro(ex);
            }
        }

        /// <summary>
        /// Answers each keep-alive with R00_07 under the same message number.
        /// </summary>
        private void DriverCliente_OnAliveM04_06(object sender, Alive e)
        {
            try
            {
                manager.DriverCliente.MsgEnvioSenior = new R00_07DriveAlive(e.NumeroMensagem);
                manager.DriverCliente.EnviarPacote();
            }
            catch (Exception ex)
            {
                Utils.Erro(ex);
            }
        }

        /// <summary>
        /// The request is acknowledged (Recebeu, then Processou) before the date query is sent.
        /// Unknown or offline readers get a Nack.
        /// </summary>
        private void DriverCliente_OnSolicitaDataHoraM04_01(object sender, SolicitaDataHora e)
        {
            try
            {
                manager.Recebeu(e.NumeroMensagem);
                var device = Leitores.Find(a => a.Id == e.Dispositivo);
                if (device != null && device.Status)
                {
                    manager.Processou(e.NumeroMensagem);
                    // Stores the request number on the reader, because the R04_04 answer is
                    // matched to a reader only through this field. M04_04 is sent with the same
                    // number.
                    device.NumeroMensagemAtual = e.NumeroMensagem;
                    manager.DriverCliente.MsgEnvioSenior = new M04_04SolicitaDataHora(e.NumeroMensagem);
                    manager.DriverCliente.EnviarPacote();
                    string mensagem = string.Format("Número da mensagem {0} Msg Solicitação de data hora R04_01  Inner {1}  ", e.NumeroMensagem, device.NumeroSerial);
                    Utils.Logs(mensagem, device.NumeroSerial);
                }
                else
                {
                    manager.EnviarNack(0, $"O dispositivo {e.Dispositivo} esta offline", e.NumeroMensagem);
                }
            }
            catch (Exception ex)
            {
                Utils.Erro(ex);
            }
        }

        /// <summary>
        /// Logs each received device, applies the list through AtualizarDispositivo, and
        /// acknowledges. A failure is answered with a Nack.
        /// </summary>
        private void DriverCliente_OnAtualizarDispositivoM05_33(object sender, AtualizarDispositivo e)
        {
            try
            {
                manager.Recebeu(e.NumeroMensagem);
                foreach (DispositivoGerenciador device in e.ListaDispositivos)
                {
                    Utils.logComunicacao(string.Format("Recebeu atualização do dispositivo: {0}.", device.Descricao));
                }
                AtualizarDispositivo(e.ListaDispositivos);
                manager.Processou(e.NumeroMensagem);
            }
            catch (Exception ex)
            {
                Utils.Erro(ex);
                manager.EnviarNack(0, "Falha ao receber a lista de dispositivo", e.NumeroMensagem);
            }
        }

        /// <summary>
        /// Order matters here. The database is brought in line with the list and the readers are
        /// configured, the in-memory list is reloaded from storage, and only then is the received
        /// device data attached to the reloaded readers.
        /// </summary>
        private void DriverCliente_OnCarregarDispositivoR00_04(object sender, InserirDispositivo e)
        {
            try
            {
                manager.Recebeu(e.NumeroMensagem);
                PersistirDispositivos(e.ListaDispositivos);
                GetInstance().CarregarDispositivos();
                IntegrarDispositivo(e);
                manager.Processou(e.NumeroMensagem);
            }
            catch (Exception ex)
            {
                Utils.Erro(ex);
                manager.EnviarNack(0, "Falha ao receber a lista de dispositivo", e.NumeroMensagem);
            }
        }

        /// <summary>
        /// Matches readers by DeviceId and gives each one its DispositivoIntegrado and Gmt from the
        /// message. Received devices without a loaded reader are only logged.
        /// </summary>
        private static void IntegrarDispositivo(InserirDispositivo e)
        {
            try
            {
                foreach (DispositivoGerenciador device in e.ListaDispositivos)
                {
                    Utils.logComunicacao(string.Format("Recebeu inserção do dispositivo: {0}.", device.Descricao));

                    var deviceFacial = GetInstance().Leitores.Find(a => a.Id == device.DeviceId);
                    if (deviceFacial != null)
                    {
                        deviceFacial.DispositivoIntegrado = device;
                        deviceFacial.Gmt = device.Gmt;
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.Erro(ex);
            }
        }

        /// <summary>
        /// Only logs the acknowledged message number.
        /// </summary>
        private void DriverCliente_OnAckR00_00(object sender, Ack e)
        {
            Utils.logComunicacao(string.Format("Recebeu o ACK {0} da Senior ", e.NumeroMensagem));
        }

        /// <summary>
        /// Builds a RemoverTodos command for the reader and sends it only when the socket is open.
        /// When closed, nothing is sent or queued, so the device keeps its users while the database
        /// no longer has them.
        /// </summary>
        private void RemoverTodosUsuarios(LeitorFacial leitor)
        {
            RemoverTodos cmd = new RemoverTodos();
            cmd = cmd.MontarComando<RemoverTodos>(leitor.Id);
            if (leitor.Cliente != null && leitor.Cliente.State == WebSocketState.Open)
            {
                leitor.Cliente.enviarComando(cmd);
            }
        }

        /// <summary>
        /// Same rule as RemoverTodosUsuarios, but the command removes only the user found by card
        /// number.
        /// </summary>
        private void RemoverUsuarioCartao(LeitorFacial leitor, string cartao)
        {
            ExcluirUsuario cmd = new ExcluirUsuario();
            cmd = cmd.MontarComando<ExcluirUsuario>(cartao);
            if (leitor.Cliente != null && leitor.Cliente.State == WebSocketState.Open)
            {
                leitor.Cliente.enviarComando(cmd);
            }
        }

        #region Eventos Driver - Sincronização de pessoas
        /// <summary>
        /// Re-sends stored persons to the reader after a face sync notice. Persons not found in the
        /// database are counted in aviso and logged. Recebeu is repeated about every 30 seconds
        /// during long lists.
        /// </summary>
        private void DriverCliente_OnNotificarSincronizacao05_44(object sender, NotificarSincronizacaoFoto e)
        {
            try
            {
                DateTime lastMsg = DateTime.Now;
                var leitorFacial = Leitores.Find(a => a.Id == e.dispositivo);

                int aviso = 0;

                if (leitorFacial != null && leitorFacial.Cliente.State == WebSocketState.Open)
                {
                    manager.Recebeu(e.NumeroMensagem);
                    for (int i = 0; i < e.pessoasFoto.Count; i++)
                    {
                        var pessoa = Sistema.BuscarPessoaCadastrada(leitorFacial.Id, e.pessoasFoto[i].PersonId);
                        if (pessoa != null)
                        {
                            Sistema.AtualizarCPF(e.dispositivo, e.pessoasFoto[i].PersonId, e.pessoasFoto[i].Cpf);
                            RegistraUsuario(e.dispositivo, pessoa);
                        }
                        else
                        {
                            Utils.Erro("A pessoa " + e.pessoasFoto[i].PersonId + " não está cadastrada no sistema, para corrigir envie a lista de liberação e depois envie a lista de pessoas com faces.", "Geral");
                            aviso++;
                        }

                        if (Math.Abs(lastMsg.Subtract(DateTime.Now).TotalSeconds) > 30)
                        {
                            manager.Recebeu(e.NumeroMensagem);
                            lastMsg = DateTime.Now;
                        }
                    }

                    // Refuses the message when more than a third of the persons are missing. For
                    // example, with 9 persons and 3 missing, 9 < 9 is false and the message is
                    // acknowledged; with 4 missing, 9 < 12 and a Nack asks for the release list.
                    if (e.pessoasFoto.Count < aviso * 3)
                    {
                        manager.EnviarNack(0, $"Identificamos {aviso} cartões de pessoas com foto que não estão cadastrados no sistema. Poderia, por favor, enviar a lista de liberação? Caso tenha enviado a lista, verifique os logs do Driver para tratar o cadastro de pessoas.", e.NumeroMensagem);
                    }
                    else
                    {
                        manager.Processou(e.NumeroMensagem);
                    }
                }
                else
                {
                    manager.EnviarNack(0, $"O leitor de código de dispositivo: {e.dispositivo} esta offline.", e.NumeroMensagem);
                }
            }
            catch (Exception ex)
            {
                Utils.Erro(ex);
                manager.EnviarNack(0, $"Erro {ex.Message}", e.NumeroMensagem);
            }
        }

        /// <summary>
        /// Updates one person's photo on the reader when the database lookup, which also takes
        /// DataAtualizacaoFoto, returns the person. A null result is only logged.
        /// </summary>
        private void DriverCliente_OnFotoAtualizada05_43(object sender, FotoAtualizada e)
        {
            try
            {
                var leitorFacial = Leitores.Find(a => a.Id == e.Dispositivo);
                if (leitorFacial != null)
                {
                    manager.Recebeu(e.NumeroMensagem);
                    var pessoa = Sistema.BuscarPessoaCadastrada(leitorFacial.Id, e.PersonId, e.DataAtualizacaoFoto);
                    if (pessoa != null)
                    {
                        Sistema.AtualizarCPF(e.Dispositivo, e.PersonId, e.Cpf);
                        RegistraUsuario(leitorFacial.Id, pessoa);
                    }
                    else
                    {
                        Utils.Logs("Recebemos os dados da PersonId " + e.PersonId + ", mas não será atualizado devido ao usuário já está cadastrado no equipamento. ", leitorFacial.NumeroSerial);
                    }
                }
                // Sent even when the reader is not in the list, so the server does not resend
                // photo updates for unknown readers.
                manager.Processou(e.NumeroMensagem);
            }
            catch (Exception ex)
            {
                Utils.Erro(ex);
                manager.EnviarNack(0, $"Erro {ex.Message}", e.NumeroMensagem);
            }
        }
        #endregion

        /// <summary>
        /// Finds the reader by the number stored in NumeroMensagemAtual by the date request. When
        /// the reader is missing or offline, nothing is sent after Recebeu.
        /// </summary>
        private void DriverCliente_OnRespostaDataHoraR04_04(object sender, RespostaDataHora e)
        {
            manager.Recebeu(e.NumeroMensagem);
            var device = Leitores.Find(a => a.NumeroMensagemAtual == e.NumeroMensagem);
            if (device != null && device.Status)
            {
                DateTime dataAtual = DateTime.Now;
                DateTime dataNova = e.Data;
                if (device.DispositivoIntegrado != null)
                {
                    // Uses the server time shifted by the device Gmt in minutes. For example,
                    // 12:00 with Gmt -180 becomes 09:00. Without DispositivoIntegrado, the local
                    // clock is sent unchanged.
                    dataAtual = dataNova.AddMinutes(device.DispositivoIntegrado.Gmt);
                }
                device.Cliente.EnviarComandoAtualizarData(dataAtual);
                DriverFaceBrimeno.Utils.LogInfo($"Leitor [{device.Id}: {device.NumeroSerial}] com data e hora atualizados", device.NumeroSerial);
                manager.Processou(e.NumeroMensagem);
            }
        }
        #endregion

        /// <summary>
        /// Applies an update list without deleting anything: known readers are updated, unknown ids
        /// are added, and then any reader the database lists but memory lacks is appended. The
        /// finally block releases the startup wait even on failure.
        /// </summary>
        private void AtualizarDispositivo(List<DispositivoGerenciador> lstDispositivos)
        {
            try
            {
                var driverFaceBase = new DA.DriverFaceBrimenoSqlite();
                var leitoresBase = GetInstance().Leitores;

                AtualizarLeitoresCadastrados(lstDispositivos, driverFaceBase, leitoresBase);

                CadastrarLeitoresNovos(lstDispositivos, driverFaceBase, leitoresBase);

                // Reads the database list after the two steps above, so readers just registered
                // are already in memory and are not added twice.
                foreach (LeitorFacial item in Sistema.Leitores())
                {
                    if (GetInstance().Leitores.FirstOrDefault(a => a.Id == item.Id) == null)
                    {
                        GetInstance().Leitores.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.Erro(ex);
                DriverFaceBrimeno.Utils.LogError(ex, $"Erro ao tentar cadastrar  os [{lstDispositivos?.Count}] dispositivos. [DriverFace/Servico/OnlineControllerFace/RegistraLeitores]");
                DriverFaceBrimeno.Utils.LogInfo($"Leitor não cadastrad por causa de exceção gerada");
            }
            finally
            {
                recebeuEquipamentos = true;
            }
        }

        /// <summary>
        /// Applies a full device list. Readers absent from the list are deleted from the database,
        /// known ones are updated, new ones are registered, and then every reader in memory is sent
        /// its configuration.
        /// </summary>
        private void PersistirDispositivos(List<DispositivoGerenciador> lstDispositivos)
        {
            try
            {
                var driverFaceBase = new DA.DriverFaceBrimenoSqlite();
                var leitoresBase = GetInstance().Leitores;

                // Deletes only from the database. The in-memory list keeps these readers until the
                // caller reloads it, so the configuration loop below still visits them.
                RemoverLeitorNaoConfigurado(lstDispositivos, driverFaceBase, leitoresBase);

                AtualizarLeitoresCadastrados(lstDispositivos, driverFaceBase, leitoresBase);

                CadastrarLeitoresNovos(lstDispositivos, driverFaceBase, leitoresBase);

                foreach (LeitorFacial leitor in leitoresBase)
                {
                    ConfigurarEquipamento(leitor);
                }
            }
            catch (Exception ex)
            {
                Utils.Erro(ex);
                DriverFaceBrimeno.Utils.LogError(ex, $"Erro ao tentar cadastrar  os [{lstDispositivos.Count}] dispositivos. [DriverFace/Servico/OnlineControllerFace/RegistraLeitores]");
                DriverFaceBrimeno.Utils.LogInfo($"Leitor não cadastrad por causa de exceção gerada");
            }
            finally
            {
                recebeuEquipamentos = true;
            }
        }

        /// <summary>
        /// Creates, persists and appends a LeitorFacial for each device id not yet in memory. Admin
        /// user and password come from the device properties, with defaults when they are missing.
        /// </summary>
        private void CadastrarLeitoresNovos(List<DispositivoGerenciador> dsps, DriverFaceBrimenoSqlite driverFaceBase, List<LeitorFacial> leitoresBase)
        {
            foreach (DispositivoGerenciador device in dsps)
            {
                if (leitoresBase.Find(a => a.Id == device.DeviceId) == null)
                {
                    LeitorFacial novo = new LeitorFacial
                    {
                        Id = device.DeviceId,
                        Descricao = device.Descricao,
                        Ip = device.Ip,
                        Gmt = device.Gmt,
                        NumeroSerial = device.NumeroSerial,
                        DispositivoIntegrado = device,
                        SenhaAdmin = SenhaUsuarioAdmin(device.PropriedadesExtensiveis),
                        UsuarioAdmin = UsuarioAdmin(device.PropriedadesExtensiveis)
                    };
                    driverFaceBase.RegistraLeitores(novo, false);
                    leitoresBase.Add(novo);
                }
            }
        }

        /// <summary>
        /// Merges each known reader with its device entry. Gmt and the admin credentials flow from
        /// the server to the reader, while the serial number and description flow from the reader
        /// to the device object. The merged reader is then saved.
        /// </summary>
        private void AtualizarLeitoresCadastrados(List<DispositivoGerenciador> dsps, DriverFaceBrimenoSqlite driverFaceBase, List<LeitorFacial> leitoresBase)
        {
            foreach (LeitorFacial leitor in leitoresBase)
            {
                DispositivoGerenciador device = dsps.Find(a => a.DeviceId == leitor.Id);
                if (device != null)
                {
                    leitor.UsuarioAdmin = UsuarioAdmin(device.PropriedadesExtensiveis);
                    leitor.SenhaAdmin = SenhaUsuarioAdmin(device.PropriedadesExtensiveis);
                    device.NumeroSerial = leitor.NumeroSerial;
                    device.Descricao = leitor.Descricao;
                    leitor.Gmt = device.Gmt;
                    leitor.DispositivoIntegrado = device;
                    driverFaceBase.AtualizaLeitor(leitor);
                }
            }
        }

        /// <summary>
        /// Looks up SENHA_ADMIN, matching the property name regardless of letter case. A missing
        /// property, or any exception such as a null list, gives the default password constant.
        /// </summary>
        private string SenhaUsuarioAdmin(List<PropriedadesExtensiveis> propriedadesExtensiveis)
        {
            try
            {
                var senha = propriedadesExtensiveis.Find(a => a.Identificacao.ToUpper().Equals("SENHA_ADMIN"));
                if (senha != null)
                {
                    return senha.Valor;
                }
                return Provedor.Constantes.SENHA_ADMIN_PADRAO;
            }
            catch (Exception ex)
            {
                Utils.Erro(ex);
                return Provedor.Constantes.SENHA_ADMIN_PADRAO;
            }
        }

        /// <summary>
        /// Same lookup for USUARIO_ADMIN. A missing property or an exception gives "Admin".
        /// </summary>
        private string UsuarioAdmin(List<PropriedadesExtensiveis> propriedadesExtensiveis)
        {
            try
            {
                var usuario = propriedadesExtensiveis.Find(a => a.Identificacao.ToUpper().Equals("USUARIO_ADMIN"));
                if (usuario != null)
                {
                    return usuario.Valor;
                }
                return "Admin";
            }
            catch (Exception ex)
            {
                Utils.Erro(ex);
                return "Admin";
            }
        }

        /// <summary>
        /// Builds a set of the received ids and deletes every stored reader whose id is not in it.
        /// An empty device list therefore deletes all readers from the database.
        /// </summary>
        private static void RemoverLeitorNaoConfigurado(List<DispositivoGerenciador> dispositivos, DriverFaceBrimenoSqlite driverFaceBase, List<LeitorFacial> leitoresBase)
        {
            var idsDispositivos = dispositivos.Select(x => x.DeviceId).ToHashSet();
            var leitoresRemover = leitoresBase.Where(x => !idsDispositivos.Contains(x.Id)).ToList();
            foreach (LeitorFacial item in leitoresRemover)
            {
                driverFaceBase.DeletaLeitor(item.Id);
            }
        }

        #region Metodos da para tratar Usuários
        /// <summary>
        /// Admin is true only when the reader's admin user equals the person's card. TemFoto is set
        /// to true for every person.
        /// </summary>
        private DriverFaceService.Facial.BI.Entidade.DriverFaceCadastro PrepareDriverFacialCadastro(LeitorFacial leitorFacial, DriverFaceBrimeno.Entity.PersonRonda person, bool v)
        {
            var driverFaceCadastro = new DriverFaceService.Facial.BI.Entidade.DriverFaceCadastro();
            driverFaceCadastro.IdLeitorFacial = leitorFacial.Id;
            driverFaceCadastro.Admin = (leitorFacial.UsuarioAdmin == person.cartao);
            driverFaceCadastro.Cartao = person.cartao;
            driverFaceCadastro.Nome = person.name;
            driverFaceCadastro.TemFoto = true;

            return driverFaceCadastro;
        }
        /// <summary>
        /// Runs one face sync from the server's person list. If any sync is already running, the
        /// call returns at once with only a log entry. Otherwise it marks "Sync" as running, sorts
        /// each person's faces into ready, bad-card and empty groups, logs the problem groups,
        /// keeps the remaining persons in PersonsRonda, creates the per-reader send processes, and
        /// removes the mark.
        /// </summary>
        public void AtualizaUsuariosRep(object sender, NotificarRegisterUsersRep e)
        {
            if (processoBloqueado("all"))
            {
                DriverFaceBrimeno.Utils.LogInfo($"[Processo de recebimento HTTP cancelado pois o processo de sincronização está em andamento]");
                return;
            }
            syncBloqueada.Add("Sync");
            DriverFaceBrimeno.Utils.LogInfo($"[BLOQUEANDO PROCESSO...]");

            // A working copy, so persons can be removed while e.PersonsSend is being iterated.
            List<PersonRonda> personSendWork = new List<PersonRonda>(e.PersonsSend);

            List<long> leitoresEnviar = new List<long>();

            List<FacesBase> listaFotosErradas = new List<FacesBase>();
            List<FacesBase> listaFacesEmpty = new List<FacesBase>();
            List<FacesBase> listaFacesPronta = new List<FacesBase>();

            foreach (PersonRonda person in e.PersonsSend)
            {
                try
                {
                    bool existePersonAntiga = false;
                    // A person counts only if its idtPes also appears in e.Persons. Faces of
                    // persons not listed there are dropped, and the person is removed from the
                    // working list.
                    foreach (var pessoarecebida in e.Persons)
                    {
                        if (pessoarecebida.idtPes == person.idtPes)
                        {
                            existePersonAntiga = true;
                            break;
                        }
                    }

                    List<DriverFaceService.Servico.BI.Entidade.FacesBase> facesBase = driverQuerys.AtualizaFotoUsuarioRonda(person);

                    if (facesBase.Count > 0)
                    {
                        foreach (FacesBase face in facesBase)
                        {
                            // A positive reader id makes the face ready to send. The reader id is
                            // recorded once, even if many faces target it.
                            if (face.IdLeitorFacial > 0)
                            {
                                if (existePersonAntiga)
                                {
                                    listaFacesPronta.Add(face);
                                    if (!leitoresEnviar.Contains(face.IdLeitorFacial))
                                    {
                                        leitoresEnviar.Add(face.IdLeitorFacial);
                                    }
                                }
                            }
                            else if (existePersonAntiga)
                            {
                                // An id of -2 puts the person in listaFotosErradas. Other
                                // non-positive ids put the person in listaFacesEmpty. Both remove
                                // the person from the working list.
                                if (face.IdLeitorFacial == -2)
                                {
                                    listaFotosErradas.Add(face);
                                    personSendWork.Remove(person);
                                }
                                else
                                {
                                    FacesBase faceVazia = new FacesBase { Nome = person.idtPes };
                                    // A new FacesBase is built for each check, so whether a
                                    // duplicate is found depends on how FacesBase defines
                                    // equality.
                                    if (!listaFacesEmpty.Contains(faceVazia))
                                    {
                                        listaFacesEmpty.Add(faceVazia);
                                        personSendWork.Remove(person);
                                    }
                                }
                            }
                            else
                            {
                                personSendWork.Remove(person);
                            }
                        }
                    }
                    else
                    {
                        // A known person without any face rows is reported as empty; an unknown
                        // one is just removed.
                        if (existePersonAntiga)
                        {
                            FacesBase faceVazia = new FacesBase { Nome = person.idtPes };
                            if (!listaFacesEmpty.Contains(faceVazia))
                            {
                                listaFacesEmpty.Add(faceVazia);
                                personSendWork.Remove(person);
                            }
                        }
                        else
                        {
                            personSendWork.Remove(person);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An error for one person is logged and the loop goes on with the next person.
                    DriverFaceBrimeno.Utils.LogInfo("Erro ao cadastrar a biometria do usuário [id: " + person.idtPes + "]. Confirme as informações do usuário.");
                    DriverFaceBrimeno.Utils.LogError(ex, "Erro ao cadastrar a pessoa [" + person.idtPes + "]. [DriverFace/Servico/OnlineControllerFace/AtualizaUsuariosRep]");
                }
            }

            if (listaFotosErradas.Count > 0)
            {
                string usuarios_erradas = "";
                foreach (var item in listaFotosErradas)
                {
                    // Builds a comma-separated list of quoted names. For example, names A and B
                    // give 'A','B'.
                    usuarios_erradas += (usuarios_erradas == "" ? "" : ",") + "'" + item.Nome + "'";
                }

                DriverFaceBrimeno.Utils.LogInfo("O cartão cadastrado para os seguintes usuários está fora do padrão Wiegand: " + usuarios_erradas);
            }

            if (listaFacesEmpty.Count > 0)
            {
                string usuarios_pendentes = "";
                foreach (var item in listaFacesEmpty)
                {
                    usuarios_pendentes += (usuarios_pendentes == "" ? "" : ",") + "'" + item.Nome + "'";
                }

                DriverFaceBrimeno.Utils.LogInfo("Biometria facial não atualizada. Confirme as informações dos seguintes usuários e a tecnologia do cartão cadastrada: " + usuarios_pendentes);
            }

            // Persons removed above are left out, so PersonsRonda keeps only persons that were
            // neither reported nor dropped.
            PersonsRonda = new List<PersonRonda>(personSendWork);

            CriaProcessoEnvioFaces(listaFacesPronta, leitoresEnviar);

            DriverFaceBrimeno.Utils.LogInfo($"[PROCESSO LIBERADO]");
            // The mark is removed only after CriaProcessoEnvioFaces returns, so a second sync
            // request during sending is still refused.
            syncBloqueada.Remove("Sync");
        }

        /// <summary>
        /// For each recorded reader, collects the faces that target it and hands them to
        /// AdicionaFacesBase. On success the reader's sync time is saved, the reader is marked
        /// synced and its command queue is started. On refusal the batch's photo dates are reset
        /// and the refusal is logged. Errors are caught per reader, so one failing reader does not
        /// stop the others.
        /// </summary>
        private void CriaProcessoEnvioFaces(List<FacesBase> faces, List<long> leitoresEnviar)
        {
            if (faces.Count > 0)
            {
                foreach (long leitor in leitoresEnviar)
                {
                    // Reader ids are carried as long and narrowed to int here for comparison with
                    // face ids and for the queries.
                    int idleitor = (int)leitor;
                    try
                    {
                        string usuarios = "";
                        List<FacesBase> faceParaLeitor = new List<FacesBase>();
                        foreach (var face in faces)
                        {
                            if (face.IdLeitorFacial == idleitor)
                            {
                                faceParaLeitor.Add(face);
                                usuarios += (usuarios == "" ? "" : ",") + "'" + face.Nome + "'";
                            }
                        }

                        // A false result is treated as "a send process is already running" for
                        // this reader, which is why the photo dates are reset instead of sending.
                        if (driverQuerys.AdicionaFacesBase(idleitor, faceParaLeitor))
                        {
                            DriverFaceBrimeno.Utils.LogInfo($"A biometria dos seguintes usuários serão enviadas para o leitor [id: {idleitor}]: {usuarios}");
                            ProcessosPendentes envioFotos = new ProcessosPendentes()
                            {
                                IdLeitorFacial = idleitor,
                                SegundosMaximoEspera = 10000,
                                Status = (int)Provedor.Enumeradores.StatusProcesso.criado,
                                IdProcesso = 1,
                                MacOrigemProcesso = "Sync"
                            };

                            if (FotosErro.Count > 0)
                            {
                                driverQuerys.ApagaFacesBaseErradas(Leitores, FotosErro);
                            }

                            DriverFaceBrimeno.Utils.LogInfo($"Processo de envio das novas biometrias para o leitor [id: {idleitor}] criado com sucesso!");

                            // Updates every loaded reader with this id, then calls ExecutarComando
                            // so the queued face commands start going out.
                            foreach (var leitorBase in Leitores)
                            {
                                if (leitorBase.Id == idleitor)
                                {
                                    leitorBase.UltimaSincronizacao = DateTime.Now;
                                    driverQuerys.AtualizaDataSincronizacao(leitorBase);
                                    leitorBase.Sincronizado = true;
                                    ComunicacaoLeitorFacial.ExecutarComando(leitorBase);
                                }
                            }
                        }
                        else
                        {
                            driverQuerys.ZeraDataFoto(idleitor, faceParaLeitor);
                            DriverFaceBrimeno.Utils.LogInfo($"O processo de enviar faces para o leitor [id: {idleitor}] não será criado, pois o mesmo já está executando um processo de envio.");
                        }
                    }
                    catch (Exception ex)
                    {
                        DriverFaceBrimeno.Utils.LogInfo($"Não foi possível criar o processo de envio de faces para o leitor [id: {idleitor}]");
                        DriverFaceBrimeno.Utils.LogError($"Erro ao cadastrar as faces para envio para o leitor [id: {idleitor}]. Erro: {ex.Message}");
                    }
                }
            }
        }

        /// <summary>
        /// Reads all registered users from the database, logs how many were found, and passes them
        /// to the manager's StartDriverRep.
        /// </summary>
        public void LeUsuariosRep(object sender, NotificarReadUsersRep e)
        {
            var pessoas = driverQuerys.UsuariosCadastrados();
            DriverFaceBrimeno.Utils.LogInfo($"[{pessoas.Count}] usuários foram encontrados.");
            manager.StartDriverRep(pessoas);
        }

        #endregion

        /// <summary>
        /// Looks up the reader's admin user. When its id is positive, the password is marked as
        /// updated in the database. The admin id is returned, or zero or less when there is none.
        /// </summary>
        private long EnviaAdmin(List<FacesEquipamento> usuariosLeitor, int idLeitorFacial)
        {
            var userAdmin = driverQuerys.ConsultaAdmin(idLeitorFacial);

            List<FacesEquipamento> adminCadastrar = new List<FacesEquipamento>();
            foreach (var fac in usuariosLeitor)
            {
                if (fac.Admin)
                {
                    if (fac.IdUsuario != userAdmin.id || userAdmin.alteraSenha)
                    {
                        adminCadastrar.Add(fac);
                    }
                }
            }

            if (adminCadastrar.Count > 0)
            {
                ProcessosPendentes apagarUsuario = new ProcessosPendentes { IdLeitorFacial = idLeitorFacial, IdProcesso = 2, MacOrigemProcesso = "SyncAdmin", Status = (int)Provedor.Enumeradores.StatusProcesso.criado };

                LeitorFacial leitorPendente = new LeitorFacial { Id = idLeitorFacial, ProcessoAtual = apagarUsuario};
            }


            if (userAdmin.id > 0)
            {
                ProcessosPendentes mudarSenha = new ProcessosPendentes { IdLeitorFacial = idLeitorFacial, IdProcesso = 1, MacOrigemProcesso = "SyncAdmin", Status = (int)Provedor.Enumeradores.StatusProcesso.criado };

                LeitorFacial leitorPendente = new LeitorFacial{Id= idLeitorFacial, ProcessoAtual = mudarSenha, };
                List<Usuario> usuarios = new List<Usuario> { userAdmin };

                driverQuerys.SenhaAtualizada(idLeitorFacial);
            }

            return userAdmin.id;
        }

        /// <summary>
        /// Configura o equipamento com todas informaçoes
        /// </summary>
        /// <param name="leitor">Parametros do equipamento</param>
        public void ConfigurarEquipamento(LeitorFacial leitor)
        {
            // Does nothing unless the reader's socket is open. It starts from the defaults
            // ServidorValida(0, 5) and ConfiguracaoLeituraCartao(2, 0, 1), overrides them from the
            // device properties when any exist, and sends the reader settings before the server
            // settings.
            try
            {
                if (leitor.Cliente != null && leitor.Cliente.State == WebSocketState.Open)
                {
                    ServidorValida servidorValida = new ServidorValida(0, 5);
                    ConfiguracaoLeituraCartao configLeitor = new ConfiguracaoLeituraCartao(2, 0, 1);
                    var propriedades = leitor?.DispositivoIntegrado?.PropriedadesExtensiveis;
                    // With no properties, the defaults are sent unchanged. Each helper below
                    // changes only its own field, so a missing or bad property leaves that single
                    // default in place.
                    if (propriedades != null && propriedades.Count > 0)
                    {
                        ConfiguraCatracaEasy(servidorValida, propriedades);
                        FormatoWiegand(configLeitor, propriedades);
                        SaidaWiegand(configLeitor, propriedades);
                        FormatoCartao(configLeitor, propriedades);

                    }

                    leitor.Cliente.EnviarConfiguracoesLeitor(configLeitor);
                    leitor.Cliente.EnviarConfiguracoesServidor(servidorValida);
                }
            }
            catch (Exception ex)
            {
                Utils.Erro(ex);
            }
        }

        /// <summary>
        /// Copies FORMATO_CARTAO into cardformat. A value that is not numeric throws inside the try
        /// and is ignored, so the default format stays.
        /// </summary>
        private static void FormatoCartao(ConfiguracaoLeituraCartao configLeitor, List<PropriedadesExtensiveis> propriedades)
        {
            try
            {
                var saida = propriedades.Find(a => a.Identificacao.ToUpper().Equals("FORMATO_CARTAO"));
                if (saida != null)
                {
                    configLeitor.cardformat = Convert.ToInt32(saida.Valor);
                }
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Copies SAIDA_WIEGAND into wgoutput with the same ignore-on-failure rule.
        /// </summary>
        private static void SaidaWiegand(ConfiguracaoLeituraCartao configLeitor, List<PropriedadesExtensiveis> propriedades)
        {
            try
            {
                var saida = propriedades.Find(a => a.Identificacao.ToUpper().Equals("SAIDA_WIEGAND"));
                if (saida != null)
                {
                    configLeitor.wgoutput = Convert.ToInt32(saida.Valor);
                }
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Returns true only when SAIDA_WIEGAND exists and parses to a nonzero number. A missing
        /// property, a value that is not numeric, or a reader without DispositivoIntegrado gives
        /// false.
        /// </summary>
        private bool SaidaWiegand26(LeitorFacial leitor)
        {
            try
            {
                var saida = leitor.DispositivoIntegrado.PropriedadesExtensiveis.Find(a => a.Identificacao.ToUpper().Equals("SAIDA_WIEGAND"));
                if (saida != null)
                {
                    return Convert.ToInt32(saida.Valor) != 0;
                }
            }
            catch
            {
                // ignored
            }
            return false;
        }

        /// <summary>
        /// Copies FORMATO_WIEGAND into wgformat with the same ignore-on-failure rule.
        /// </summary>
        private static void FormatoWiegand(ConfiguracaoLeituraCartao configLeitor, List<PropriedadesExtensiveis> propriedades)
        {
            try
            {
                var saida = propriedades.Find(a => a.Identificacao.ToUpper().Equals("FORMATO_WIEGAND"));
                if (saida != null)
                {
                    configLeitor.wgformat = Convert.ToInt32(saida.Valor);
                }
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Readers whose TIPO is "7" or "8" get server_verify 2 and door_opentime 1. Any other type
        /// keeps the defaults.
        /// </summary>
        private void ConfiguraCatracaEasy(ServidorValida cmdServerValida, List<PropriedadesExtensiveis> propriedades)
        {
            var tipoLeitor = propriedades.Find(a => a.Identificacao.ToUpper().Equals("TIPO"));
            if (tipoLeitor != null)
            {
                if (tipoLeitor.Valor.Equals("7") || tipoLeitor.Valor.Equals("8"))
                {
                    cmdServerValida.server_verify = 2;
                    cmdServerValida.door_opentime = 1;
                }
            }
        }

        /// <summary>
        /// Resets the pending processes of each given reader, storing the fixed description
        /// constant.
        /// </summary>
        private void AtualizaLeitoresTravados(List<LeitorFacial> leitores)
        {
            foreach (LeitorFacial leitor in leitores)
            {
                driverQuerys.ZeraProcessosPendentes(leitor.Id, Provedor.Constantes.MSG_DESCRICAO_ZERA_STATUS);
            }
        }

        /// <summary>
        /// Stores an Inserir command for the card's person and then queues all stored commands for
        /// that device and card on the reader, and starts sending them. A null or empty card number
        /// is skipped without a log. An unknown device is logged as an error.
        /// </summary>
        public void RegistraUsuario(int dispositivo, Cartao cartao)
        {
            try
            {
                var leitorFacial = GetInstance().Leitores.FirstOrDefault(a => a.Id == dispositivo);
                if (leitorFacial != null)
                {
                    if (cartao.NumeroCartao != null && cartao.NumeroCartao.Length > 0)
                    {
                        // The Wiegand output flag is read from the reader's properties and handed
                        // to the database layer with the command.
                        var saida26 = SaidaWiegand26(leitorFacial);
                        if (new DriverFaceBrimenoSqlite().InserirComando(leitorFacial, preparePersonRonda(cartao), (int)Utils.TipoComandos.Inserir, saida26))
                        {
                            Utils.Logs($"Usuário registrado com sucesso > [id: {cartao.PersonId} - cartão: {cartao.NumeroCartao}] - '{cartao.Nome}'", leitorFacial.NumeroSerial);
                            // The card number is converted to long for the lookup, so a card that
                            // is not numeric throws. The exception is caught below and logged
                            // after the command has already been stored.
                            leitorFacial.lstComandosCadastro.AddRange(ComunicacaoLeitorFacial.GerarComandosCadastro(new DriverFaceBrimenoSqlite().ListarComandosCadastros(dispositivo, Convert.ToInt64(cartao.NumeroCartao))));
                            ComunicacaoLeitorFacial.ExecutarComando(leitorFacial);
                        }
                        else
                        {
                            Utils.Logs($"Erro ao tentar registrar a seguinte pessoa > [id: {cartao.PersonId} - cartão: {cartao.NumeroCartao}] - '{cartao.Nome}'", leitorFacial.NumeroSerial);
                        }
                    }
                }
                else
                {
                    Utils.Erro($"Leitor facial não cadastrado corretamente, Código do dispositivo {dispositivo} não encontrado. Pendecia {cartao.PersonId} não executada", "Geral");
                }
            }
            catch (Exception ex)
            {
                Utils.Erro(ex);
            }
        }

        /// <summary>
        /// Same flow as RegistraUsuario, but stores an InserirCartao command. The card lists use
        /// this path when Sobreescreve is not 0.
        /// </summary>
        public void RegistraCartaoUsuario(int dispositivo, Cartao cartao)
        {
            try
            {
                var leitorFacial = GetInstance().Leitores.FirstOrDefault(a => a.Id == dispositivo);
                if (leitorFacial != null)
                {
                    if (cartao.NumeroCartao != null && cartao.NumeroCartao.Length > 0)
                    {
                        var saida26 = SaidaWiegand26(leitorFacial);
                        if (new DriverFaceBrimenoSqlite().InserirComando(leitorFacial, preparePersonRonda(cartao), (int)Utils.TipoComandos.InserirCartao, saida26))
                        {
                            Utils.Logs($"Usuário registrado com sucesso > [id: {cartao.PersonId} - cartão: {cartao.NumeroCartao}] - '{cartao.Nome}'", leitorFacial.NumeroSerial);
                            leitorFacial.lstComandosCadastro.AddRange(ComunicacaoLeitorFacial.GerarComandosCadastro(new DriverFaceBrimenoSqlite().ListarComandosCadastros(dispositivo, Convert.ToInt64(cartao.NumeroCartao))));
                            ComunicacaoLeitorFacial.ExecutarComando(leitorFacial);
                        }
                        else
                        {
                            Utils.Logs($"Erro ao tentar registrar a seguinte pessoa > [id: {cartao.PersonId} - cartão: {cartao.NumeroCartao}] - '{cartao.Nome}'", leitorFacial.NumeroSerial);
                        }
                    }
                }
                else
                {
                    Utils.Erro($"Leitor facial não cadastrado corretamente, Código do dispositivo {dispositivo} não encontrado. Pendecia {cartao.PersonId} não executada", "Geral");
                }
            }
            catch (Exception ex)
            {
                Utils.Erro(ex);
            }
        }

        /// <summary>
        /// Builds the person record for command storage: the card and id come from the Cartao, the
        /// photo date is the current time, and the name is "Pessoa " followed by the id, for
        /// example "Pessoa 42".
        /// </summary>
        private PersonRonda preparePersonRonda(Cartao cartao)
        {
            var pessoa = new PersonRonda();
            pessoa.cartao = cartao.NumeroCartao;
            pessoa.idtPes = cartao.PersonId;
            pessoa.dataFoto = DateTime.Now;
            pessoa.name = "Pessoa " + cartao.PersonId;

            return pessoa;
        }

        #region Métodos de verificação do driver
        /// <summary>
        /// Reads the registry first and passes the result to the database setup, so a missing
        /// registry entry fails validation before any connection is made.
        /// </summary>
        internal bool ValidacoesIniciais()
        {
            return CarregarInformacoesBanco(CarregarRegistro());
        }

        private RegistroConf CarregarRegistro()
        {
            // Assigns through Regedit, replacing the value read in the constructor with a fresh
            // read.
            Regedit = AcessaRegistro.VerificaRegistro("Brimeno");
            return Regedit;
        }

        /// <summary>
        /// Builds the reader list through AcoesProcessos. CarregarDispositivos puts the result into
        /// Leitores.
        /// </summary>
        public List<LeitorFacial> CarregaLeitores()
        {
            return new AcoesProcessos().Leitores();
        }
        private bool CarregarInformacoesBanco(RegistroConf registro)
        {
            try
            {
                // A null registry is logged as an error and reported as false, which makes
                // IniciarMaquina exit.
                if (registro == null)
                {
                    Utils.Erro(new Exception("Registro não identificado"));
                    return false;
                }
                var conexao = new Conexao();
                // Points the connection at the DB folder under the install path, with an empty
                // user and password and database type 1.
                conexao.NomeBanco = registro.CaminhoInstalacao + "\\DB\\DriverFaceBrimeno.db";
                conexao.Usuario = "";
                conexao.Senha = "";
                conexao.TipoBanco = 1;
                // Creates the two data access objects used by every handler, then initializes the
                // shared connection with these settings.
                Sistema = new DriverFaceBrimenoSqlite();
                driverQuerys = new DriverQuerysSqlite();
                ConexaoDao.GetInstance(conexao);

                return true;
            }
            catch (SqlException ex)
            {
                Utils.Erro(ex);
                // SQL errors are logged and rethrown, so IniciarMaquina's catch logs them again
                // and exits. A missing file or any other error returns false instead.
                throw;
            }
            catch (System.IO.FileNotFoundException ex)
            {
                Utils.Erro(ex);
                return false;
            }
            catch (Exception ex)
            {
                Utils.Erro(ex);
                return false;
            }
        }

        #endregion
    }
}
