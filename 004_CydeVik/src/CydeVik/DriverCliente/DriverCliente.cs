/*
 * Keeps one TCP connection to a concentrator, authenticates it, cuts the incoming byte stream into
 * length-prefixed frames and turns each frame into an event. Conectar sends the M01_01
 * authentication through EnviarPacote, which posts the first receive; each PacoteRecebido appends
 * data, cuts whole frames and posts the next receive. Each frame runs on its own joined thread, so
 * frames are handled one at a time and in arrival order. Outgoing messages go through the
 * thread-local MsgEnvioSenior; if the socket is down they are parked in pacoteEnviar, the driver
 * reconnects and R01_01 releases them. Failures end in finalizarConexao.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CydeVik.DriverCliente.Envio;
using CydeVik.DriverCliente.Recepcao;
using CydeVik.Entidades;
using CydeVik.Evento;
using CydeVik.LOG;

namespace CydeVik.DriverCliente;

/// <summary>
/// One instance owns one connection: the receive buffer, the pending frame length, the parked
/// packet and the stored connection parameters all belong to it and are replaced or reset by
/// Conectar, finalizarConexao and ReiniciarConexao.
/// </summary>
public class DriverCliente
{
    /// <summary>
    /// Handlers are invoked synchronously by the matching Raise method on the caller's thread. The
    /// event names carry the instruction and command they are raised for.
    /// </summary>
    public event EventHandler<Ack> OnAckR00_00;
    public event EventHandler<Nack> OnNackR00_01;
    public event EventHandler<InserirDispositivo> OnCarregarDispositivoR00_04;
    public event EventHandler<ComandoDesconhecido> OnComandoDesconhecidoR00_06;
    public event EventHandler<AutenticadoSucesso> OnAutenticadoSucessoR01_01;
    public event EventHandler<TimeoutAutorizador> OnTimeoutAutorizadorM02_03;
    public event EventHandler<RetornoAcesso> OnRetornoAcessoR02_02;
    public event EventHandler<SolicitaDataHora> OnSolicitaDataHoraM04_01;
    public event EventHandler<Alive> OnAliveM04_06;
    public event EventHandler<RespostaDataHora> OnRespostaDataHoraR04_04;
    public event EventHandler<EnviaListaPermissoes> OnEnviaListaPermissoesM05_01;
    public event EventHandler<ListarCartoes> OnListarCartoesM05_03;
    public event EventHandler<ListaFeriados> OnListarFeriadosM05_02;
    public event EventHandler<DeletarListaPermissoesHorarios> OnDeletarListaPermissoesHorariosM05_04;
    public event EventHandler<DeletarCartoes> OnDeletarCartoesM05_06;
    public event EventHandler<StatusListaCartao> OnStatusListaCartaoM05_09;
    public event EventHandler<RespostaReqBio> OnRespostaReqBioR05_16;
    public event EventHandler<AtualizaEmpregado> OnAtualizaEmpregadoM05_31;
    public event EventHandler<AtualizaListaCartoesEmpregado> OnAtualizaListaCartoesEmpregadoM05_32;
    public event EventHandler<AtualizarDispositivo> OnAtualizarDispositivoM05_33;
    public event EventHandler<ExcluirDispositivo> OnExcluirDispositivoM05_33;
    public event EventHandler<AtualizaTecnologiaBio> OnAtualizaTecnologiaBioM05_34;
    public event EventHandler<DeleteEmpresa> OnDeleteEmpresaM05_35;
    public event EventHandler<InsereEmpresa> OnInsereEmpresaM05_35;
    public event EventHandler<InserirBiometria> OnInserirBiometriaM05_36;
    public event EventHandler<DeleteBiometria> OnDeleteBiometriaM05_37;
    public event EventHandler<ExcluirFeriados> OnDeleteFeriadosM05_05;
    public event EventHandler<ListaSenhasPessoas> OnListaSenhasPessoasM05_39;
    public event EventHandler<DeleteListaSenhas> OnDeleteListaSenhasM05_40;
    public event EventHandler<SolicitaStatus> OnSolicitaStatusM06_01;
    public event EventHandler<BloqueiaDispositivo> OnBloqueiaDispositivoM06_02;
    public event EventHandler<DesbloqueiaDispositivo> OnDesbloqueiaDispositivoM06_03;
    public event EventHandler<AtivaEmergencia> OnAtivarEmergenciaM06_04;
    public event EventHandler<DesativaEmergencia> OnDesativaEmergenciaM06_05;
    public event EventHandler<HabilitaSaida> OnHabilitarSaidaM06_06;
    public event EventHandler<DesabilitarSaida> OnDesabilitarSaidaM06_07;
    public event EventHandler<StatusSaida> OnStatusSaidaM06_08;
    public event EventHandler<ColetaEventos> OnColetaEventosM06_09;
    public event EventHandler<ColetaBio> OnColetaBioM06_17;
    /// <summary>
    /// Raised by ReiniciarConexao just before it closes the socket and reconnects.
    /// </summary>
    public event EventHandler<DesconectadoTentandoConectar> OnDesconectado;
    /// <summary>
    /// Raised by finalizarConexao after Desconectar has already shut the socket down; nothing here
    /// starts a reconnection.
    /// </summary>
    public event EventHandler<SocketDesconectado> OnSocketDesconectado;
    public event EventHandler<FotoAtualizada> OnFotoAtualizada05_43;
    public event EventHandler<NotificarSincronizacaoFoto> OnNotificarSincronizacao05_44;

    /// <summary>
    /// Time of the last send completed through EnvioAsyncrono.
    /// </summary>
    private DateTime dataAtual;
    /// <summary>
    /// Replaced with a new TcpClient on every Conectar, so any reference taken earlier may point at
    /// a closed socket.
    /// </summary>
    private TcpClient clienteSenior;
    /// <summary>
    /// Connection parameters stored by Conectar and reused by EnviarPacote and ReiniciarConexao to
    /// reconnect. servidor goes through IPAddress.Parse, so it must be an IP literal; reconnecting
    /// before the first Conectar fails on the empty default.
    /// </summary>
    private string servidor = "";
    private int porta;
    private Int16 driver;
    private byte[] certificado;
    /// <summary>
    /// Set true when R01_01 arrives and false by Desconectar.
    /// </summary>
    private Boolean autenticado;
    /// <summary>
    /// Cached delegate to PacoteRecebido, created on the first AguardandoPacote and reused for
    /// every later BeginReceive.
    /// </summary>
    private AsyncCallback asyncRetorno;
    /// <summary>
    /// Length of the frame at the head of bytesEmProcesso once its prefix has been read; 0 means
    /// the prefix still has to be read. It survives between receives so a frame split over several
    /// reads resumes from the stored length.
    /// </summary>
    private int tamanhoUltimoPacote;
    /// <summary>
    /// Bytes received but not yet consumed as whole frames; starts empty and is emptied again
    /// whenever the connection is closed or restarted.
    /// </summary>
    private byte[] bytesEmProcesso = new byte[0];
    /// <summary>
    /// Serialized message waiting for authentication; sent and cleared by EnviarPacoteArmazenado.
    /// Null or empty means nothing is waiting.
    /// </summary>
    private byte[] pacoteEnviar;
    /// <summary>
    /// Serializes receive completions so only one PacoteRecebido works on bytesEmProcesso and
    /// tamanhoUltimoPacote at a time.
    /// </summary>
    private readonly object balancePacoteRecebido = new object();
    /// <summary>
    /// Held while one frame is dispatched in GerarObjetos.
    /// </summary>
    private readonly object balanceLock = new object();
    private readonly object balanceLockOut = new object();
    /// <summary>
    /// Per-thread outgoing message: frame-processing threads and application threads each see their
    /// own value, so a reply built while handling a frame does not overwrite a message another
    /// thread is about to send.
    /// </summary>
    private readonly ThreadLocal<MsgEnvioSenior> msgEnvioSenior = new ThreadLocal<MsgEnvioSenior>();
    private M01_01Autenticacao autenticacaoSenior;

    /// <summary>
    /// Exposes the live TcpClient; assigning it swaps the socket used by every send and receive
    /// path.
    /// </summary>
    public TcpClient ClienteSenior
    {
        get { return clienteSenior; }
        set { clienteSenior = value; }
    }

    /// <summary>
    /// Reads and writes only the calling thread's slot. Set it and call EnviarPacote on the same
    /// thread, which disposes the message afterwards.
    /// </summary>
    public MsgEnvioSenior MsgEnvioSenior
    {
        get { return msgEnvioSenior.Value; }
        set { msgEnvioSenior.Value = value; }
    }

    /// <summary>
    /// Posts one asynchronous receive. PacoteRecebido posts the next one only after handling the
    /// data, so each chain has at most one receive outstanding.
    /// </summary>
    public void AguardandoPacote()
    {
        try
        {
            if (asyncRetorno == null) asyncRetorno = PacoteRecebido;
            // A fresh state object per receive carries the buffer and the socket to the callback.
            var pacoteTCPCliente = new PacoteTCPCliente();
            pacoteTCPCliente.thisSocket = clienteSenior.Client;

            clienteSenior.Client.BeginReceive(pacoteTCPCliente.Dados, 0, pacoteTCPCliente.Dados.Length,
                SocketFlags.None, asyncRetorno, pacoteTCPCliente);
        }
        catch (ObjectDisposedException ex)
        {
            // A disposed socket triggers a full reconnect through ReiniciarConexao, which also
            // posts a new receive via the authentication send.
            LOGManager.GetInstance().GravaLogException(new Exception("Método: AguardandoPacote \n\r" + ex.Message));
            ReiniciarConexao();
        }
        catch (SocketException ex)
        {
            // A socket error closes the connection without reconnecting.
            LOGManager.GetInstance().GravaLogException(new Exception("Método: AguardandoPacote \n\r" + ex.Message));
            finalizarConexao(ex.Message);
        }
        catch (Exception ex)
        {
            // Any other error is only logged, so no receive stays posted until the next
            // authentication send starts one.
            LOGManager.GetInstance().GravaLogException(new Exception("Método: AguardandoPacote \n\r" + ex.Message));
        }
    }


    /// <summary>
    /// Caps the process-wide thread pool at 10 worker and 2800 completion-port threads, which
    /// affects every pool user in the process; the call changes nothing if either value is below
    /// the processor count or the current minimum.
    /// </summary>
    public DriverCliente()
    {
        ThreadPool.SetMaxThreads(10, 2800);
    }

    /// <summary>
    /// Sets the shared Utils.NomeSistema; unlike the parameterless constructor it leaves the
    /// thread-pool limits alone.
    /// </summary>
    public DriverCliente(string nomeSistema)
    {
        Utils.NomeSistema = nomeSistema;
    }


    /// <summary>
    /// Completes a receive and assembles frames. Each frame starts with a 4-byte big-endian length
    /// that counts the prefix itself, so a 12-byte frame begins 00 00 00 0C.
    /// </summary>
    private void PacoteRecebido(IAsyncResult result)
    {
        try
        {
            lock (balancePacoteRecebido)
            {
                var bytesProcessados = 0;
                var pacoteTCPCliente = (PacoteTCPCliente)result.AsyncState;
                // EndReceive returns 0 when the peer has closed the connection, which is handled
                // by the else branch below.
                var bytesRecebidos = pacoteTCPCliente.thisSocket.EndReceive(result);

                var dadosAgrupados = pacoteTCPCliente.Dados;
                // Copies only the bytes actually received out of the receive buffer; the remainder
                // left in dadosAgrupados is not used.
                var trataBytesRecebidos = DeslocaArrayBytes(ref dadosAgrupados, bytesRecebidos);

                //Carregando a quantidade de bytes que estão em processo 
                bytesProcessados = bytesEmProcesso.Length;

                if (bytesRecebidos > 0)
                {
                    // Fast path: with nothing buffered and at least 9 bytes, TratarPacoteUnico
                    // handles a read that is exactly one frame. A short read, buffered leftovers,
                    // or a read holding more or less than one frame is appended instead and cut by
                    // TratarPacoteRecebido. Short-circuiting means TratarPacoteUnico runs only
                    // when the buffer is empty.
                    if (bytesProcessados > 0 || bytesRecebidos < 9 || !TratarPacoteUnico(trataBytesRecebidos))
                    {
                        //Aumentando o tamanho do bytes que formarão a nova mensagem. 
                        Array.Resize(ref bytesEmProcesso, trataBytesRecebidos.Length + bytesProcessados);
                        Array.Copy(trataBytesRecebidos, 0, bytesEmProcesso, bytesProcessados,
                            trataBytesRecebidos.Length);
                        // Below 9 buffered bytes nothing is parsed; the bytes wait for the next
                        // receive.
                        if (bytesEmProcesso.Length >= 9) TratarPacoteRecebido();
                    }

                    // The next receive is posted only after this data is handled and while the
                    // lock is held, which keeps frames in arrival order.
                    AguardandoPacote();
                }
                else
                    finalizarConexao("Método: PacoteRecebido  O servidor encerrou a conexão");
            }
        }
        catch (ObjectDisposedException ex)
        {
            // Every receive failure ends the connection without posting another receive.
            finalizarConexao(
                "Método: PacoteRecebido  O driver foi desconectado (ObjectDisposedException) \n\r Erro: " + ex.Message);
        }
        catch (SocketException ex)
        {
            finalizarConexao(
                "Método: PacoteRecebido  O driver foi desconectado (SocketException) \n\r Erro: " + ex.Message);
        }
        catch (Exception ex)
        {
            LOGManager.GetInstance().GravaLogException(ex);
            finalizarConexao("Método: PacoteRecebido  O driver foi desconectado (Exception) \n\r Erro: " + ex.Message);
        }
    }

    /// <summary>
    /// Returns true when the read is exactly one frame and has been processed; false tells the
    /// caller to buffer it. Example: 12 bytes with prefix 00 00 00 0C give length 12, equal to the
    /// read, so it is processed at once; a prefix of 20 with 12 bytes returns false.
    /// </summary>
    private bool TratarPacoteUnico(byte[] pacote)
    {
        try
        {
            if (pacote.Length > 0)
            {
                // The ref call below only re-points this local, so pacote keeps its prefix when
                // handed to ProcessarMensagem.
                var trataBytesPacote = pacote;
                //Verificando se o tamanho informado corresponde ao pacote recebido
                var tamanhoTotalMensagem = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref trataBytesPacote, 4), 0);
                if (tamanhoTotalMensagem == pacote.Length)
                {
                    // A whole frame leaves no partial length pending.
                    tamanhoUltimoPacote = 0;
                    ProcessarMensagem(pacote);
                    return true;
                }
            }
        }
        catch (Exception erro)
        {
            // Errors close the connection and are rethrown, so PacoteRecebido's general handler
            // logs and closes again.
            LOGManager.GetInstance().GravaLogException(erro);
            finalizarConexao("Método: TratarPacoteUnico  O driver foi desconectado (Exception) \n\r Erro: " +
                             erro.Message);
            throw erro;
        }
        //Retorna falso por que tem bytes em processo
        return false;
    }


    /// <summary>
    /// Cuts as many complete frames as possible from the front of bytesEmProcesso and keeps any
    /// partial tail. Example: 30 buffered bytes with prefix 12 give one 12-byte frame; if the next
    /// prefix says 25 while 18 remain, the loop breaks with tamanhoUltimoPacote = 25 and waits for
    /// more data.
    /// </summary>
    private void TratarPacoteRecebido()
    {
        try
        {
            var respostaTamanho = new byte[4];
            var trataBytesPacote = new byte[0];

            do
            {
                //Lendo o tamanho da mensagem
                if (tamanhoUltimoPacote == 0)
                {
                    // The prefix is big-endian: reversing it before BitConverter gives the right
                    // value on a little-endian host.
                    Array.Copy(bytesEmProcesso, 0, respostaTamanho, 0, 4);
                    Array.Reverse(respostaTamanho);
                    tamanhoUltimoPacote = BitConverter.ToInt32(respostaTamanho, 0);
                }

                if (tamanhoUltimoPacote > 0)
                {
                    //Verificando se todo o pacote foi recebido.
                    if (tamanhoUltimoPacote > bytesEmProcesso.Length) break;

                    // Removes the whole frame, prefix included, from the head of the buffer.
                    trataBytesPacote = DeslocaArrayBytes(ref bytesEmProcesso, tamanhoUltimoPacote);
                    tamanhoUltimoPacote = 0;
                    ProcessarMensagem(trataBytesPacote);
                }
                else
                {
                    //Removendo tamanho negativo. 
                    Array.Reverse(bytesEmProcesso);
                    // Reverse, shrink by one and reverse again drops the first byte, moving the
                    // read position one byte forward. A zero length stays 0, so the next pass
                    // reads a new prefix one byte further on.
                    Array.Resize(ref bytesEmProcesso, bytesEmProcesso.Length - 1);
                    Array.Reverse(bytesEmProcesso);
                }
            } while (bytesEmProcesso.Length >= 9);
        }
        catch (Exception erro)
        {
            // Errors here are only logged; the buffer keeps whatever was not yet consumed.
            LOGManager.GetInstance().GravaLogException(new Exception("Método: TratarPacoteRecebido\n\r" + erro.Message));
        }
    }

    /// <summary>
    /// Runs GerarObjetos on a new highest-priority thread and joins it, so the caller blocks until
    /// the frame is fully handled. The new thread starts with its own empty MsgEnvioSenior slot.
    /// </summary>
    private void ProcessarMensagem(byte[] msg)
    {
        try
        {
            var thread = new Thread(GerarObjetos);
            thread.Priority = ThreadPriority.Highest;
            thread.Start(msg);
            thread.Join();
        }
        catch (Exception ex)
        {
            LOGManager.GetInstance()
                .GravaLogException(new Exception("Método: ProcessarMensagem\n\r" + ex.Message));
        }
    }

    /// <summary>
    /// Dispatches one frame: the command code picks a handler from Utils.GetRespostaSenior(), the
    /// receipt is acknowledged if that handler asks for it, then the handler parses the frame and
    /// builds its result.
    /// </summary>
    private void GerarObjetos(object e)
    {
        Thread.Sleep(1);
        try
        {
            lock (balanceLock)
            {
                // Tells the host that an abort inside this section could affect other work, since
                // the handler shares driver state.
                System.Threading.Thread.BeginCriticalRegion();
                var pacote = (byte[])e;
                MsgRespostaSenior msgRespostaSenior;


                // The key is the decimal text of bytes 5 and 6 joined, e.g. bytes 5 and 33 give
                // "533" and key 533. The second lookup appends pacote[6] without ToString, which
                // concatenates to the same string. An unknown code throws and so closes the
                // connection.
                if (Utils.GetRespostaSenior().ContainsKey(Convert.ToInt32(pacote[5].ToString() + pacote[6].ToString())))
                    msgRespostaSenior = Utils.GetRespostaSenior()[Convert.ToInt32(pacote[5].ToString() + pacote[6])];
                else
                    throw new Exception(
                        "Comando desconhecido, provavelmente houve uma perda de pacotes. ");


                LOGManager.GetInstance()
                    .GravarLogSenior(msgRespostaSenior.GetType().Name, pacote);

                Thread.Sleep(1);
                if (msgRespostaSenior.RespondeMensagemRecebida)
                {
                    // Byte 4 is echoed as the message number of the acknowledgement. This sets the
                    // worker thread's own MsgEnvioSenior, so it cannot clobber a message another
                    // thread is preparing.
                    MsgEnvioSenior = new R00_03RecebidaAceita(pacote[4]);
                    EnviarPacote();
                }

                // The handler receives the raw frame and this driver before Tratar, and
                // FormarRetorno runs only after Tratar has parsed the frame.
                msgRespostaSenior.BufferOriginal = pacote;
                msgRespostaSenior.Driver = this;
                msgRespostaSenior.Tratar(pacote);
                msgRespostaSenior.FormarRetorno();
                System.Threading.Thread.EndCriticalRegion();
            }
        }
        catch (Exception ex)
        {
            // Any failure in dispatch or in a handler closes the connection.
            LOGManager.GetInstance().GravaLogException(ex);
            finalizarConexao(" Método GerarObjetos - Ocorreu um erro ao receber pacotes " + ex.Message);
        }
    }

    /// <summary>
    /// Sends the calling thread's MsgEnvioSenior and returns true only if it passed validation and
    /// the socket still reported connected after BeginSend. Conectar must have run first, since it
    /// creates clienteSenior and stores the address reused here.
    /// </summary>
    public bool EnviarPacote()
    {
        var resultado = false;
        var bytesArray = new byte[0];

        try
        {
            if (!clienteSenior.Client.Connected)
            {
                // A mensagem fica armazenada e vai depois da autenticação (R01_01); Conectar usa o campo para a M01_01
                var mensagem = MsgEnvioSenior;
                // The message bytes are parked in pacoteEnviar; RaiseR01_01Autenticado sends them
                // once the new connection is authenticated.
                pacoteEnviar = mensagem.Escrever();

                // Conectar overwrites this thread's MsgEnvioSenior with the authentication message
                // and sends it through a nested EnviarPacote, which disposes it.
                var conectado = Conectar(IPAddress.Parse(servidor).ToString(), porta, driver, certificado);
                // Restoring the caller's message lets the finally below dispose it instead of
                // disposing the authentication message a second time.
                MsgEnvioSenior = mensagem;
                return conectado;
            }

            // Antes de tudo escreve na stream, pois parametros em buffer podem ser alterados durante o metodo escrever
            bytesArray = MsgEnvioSenior.Escrever();

            // Envia a msg se ela for válida
            if (MsgEnvioSenior.ValidarMensagem(bytesArray))
            {
                LOGManager.GetInstance().GravarLogSenior(MsgEnvioSenior.GetType().Name, bytesArray);

                resultado = Send(bytesArray);
            }

            // Receiving starts here: each authentication send posts the first BeginReceive of its
            // connection.
            if (MsgEnvioSenior is M01_01Autenticacao)
                AguardandoPacote();
        }
        catch (ObjectDisposedException ex)
        {
            LOGManager.GetInstance().GravaLogException(ex);
            // On failure the serialized bytes are parked for resending after re-authentication; if
            // serialization itself failed they are empty and nothing will be resent.
            pacoteEnviar = new byte[bytesArray.Length];
            Array.Copy(bytesArray, pacoteEnviar, bytesArray.Length);
            finalizarConexao(ex.Message);
        }
        catch (SocketException ex)
        {
            LOGManager.GetInstance().GravaLogException(ex);
            pacoteEnviar = new byte[bytesArray.Length];
            Array.Copy(bytesArray, pacoteEnviar, bytesArray.Length);
            finalizarConexao(ex.Message);
        }
        catch (Exception ex)
        {
            LOGManager.GetInstance().GravaLogException(ex);
            pacoteEnviar = new byte[bytesArray.Length];
            Array.Copy(bytesArray, pacoteEnviar, bytesArray.Length);
            finalizarConexao(ex.Message);
        }
        finally
        {
            // Runs on every path, including the reconnect branch, so the message must not be
            // reused after EnviarPacote returns.
            MsgEnvioSenior.Dispose();
        }

        return resultado;
    }

    /// <summary>
    /// Sends the parked packet synchronously and clears it only if some bytes went out; a socket
    /// exception reaches the caller.
    /// </summary>
    private void EnviarPacoteArmazenado()
    {
        if (pacoteEnviar != null && pacoteEnviar.Length > 0)
            if (clienteSenior.Client.Send(pacoteEnviar) > 0)
                pacoteEnviar = null;
    }


    /// <summary>
    /// Send completion that takes the Socket itself as state and records the completion time in
    /// dataAtual; Send uses SendCallback instead.
    /// </summary>
    private void EnvioAsyncrono(IAsyncResult ar)
    {
        try
        {
            var handler = (Socket)ar.AsyncState;

            var resultado = handler.EndSend(ar);
            dataAtual = DateTime.Now;
        }
        catch (ObjectDisposedException ex)
        {
            finalizarConexao(ex.Message);
        }
        catch (SocketException ex)
        {
            finalizarConexao(ex.Message);
        }
        catch (Exception ex)
        {
            LOGManager.GetInstance().GravaLogException(ex);
            finalizarConexao(ex.Message);
        }
    }


    /// <summary>
    /// Opens a new TCP connection and sends authentication. The result is whether the socket
    /// connected, not whether authentication succeeded; that is signalled later by R01_01.
    /// </summary>
    public bool Conectar(string servidor, int porta, Int16 driver, byte[] certificado)
    {
        try
        {
            // Drops any partial-frame length left by the previous connection.
            tamanhoUltimoPacote = 0;
            var autentica = new M01_01Autenticacao(1, (ushort)driver, certificado);
            // Parsing happens before the fields are stored, so a malformed address leaves the
            // previous parameters in place; it is logged by the last catch and the method returns
            // false.
            var endereco = new IPEndPoint(IPAddress.Parse(servidor), porta);

            // Kept so EnviarPacote and ReiniciarConexao can reconnect with the same parameters.
            this.driver = driver;
            this.certificado = certificado;
            this.porta = porta;
            this.servidor = servidor;


            // Nagle stays enabled (NoDelay false). The 10-second timeouts apply only to
            // synchronous socket calls such as the parked-packet Send, not to BeginReceive or
            // BeginSend.
            clienteSenior = new TcpClient();
            clienteSenior.NoDelay = false;
            clienteSenior.Client.SendTimeout = 10000;
            clienteSenior.Client.ReceiveTimeout = 10000;
            clienteSenior.Client.ReceiveBufferSize = 200000;
            clienteSenior.Client.SendBufferSize = 200000;
            clienteSenior.Client.NoDelay = false;

            // Blocking connect; a timeout here surfaces as the SocketException handled below.
            clienteSenior.Connect(endereco);
            autenticacaoSenior = autentica;
            // The authentication message goes through the normal send path, which also starts
            // receiving.
            MsgEnvioSenior = autentica;

            EnviarPacote();

            return clienteSenior.Connected;
        }
        catch (ObjectDisposedException ex)
        {
            finalizarConexao(ex.Message);
        }
        catch (SocketException ex)
        {
            // 10060 is the Winsock connection-timed-out code; that case reports the server address
            // instead of the exception text.
            if (ex.ErrorCode == 10060)
                finalizarConexao(
                    " Não foi possível conectar-se a Concentradora Senior - Verifique se os Serviços Senior estão corretamente configurados e ativos. " +
                    servidor);
            else
                finalizarConexao(
                    " Não foi possível conectar-se a Concentradora Senior - Verifique se os Serviços Senior estão corretamente configurados e ativos. " +
                    ex.Message);
        }
        catch (Exception ex)
        {
            // Other errors are only logged, without a disconnect notification.
            LOGManager.GetInstance().GravaLogException(ex);
        }

        return false;
    }

    /// <summary>
    /// Shuts the socket down and returns false only if that throws. It writes its log entry on
    /// every call, whether or not a socket was open.
    /// </summary>
    public bool Desconectar()
    {
        try
        {
            LOGManager.GetInstance().GravaLogException(new Exception(
                "A comunicação com a Concentradora Senior foi finalizada, verifique os Serviços da Concentradora Senior e se a CSM Console está ativa."));
            if (clienteSenior != null && clienteSenior.Client.Connected)
            {
                // Disconnect(false) keeps the socket from being reused, and Close(1) waits up to
                // one second for queued data to go out.
                clienteSenior.Client.Disconnect(false);
                clienteSenior.Client.Close(1);
            }

            // Reset even if no socket was open.
            autenticado = false;
            return true;
        }
        catch (Exception ex)
        {
            LOGManager.GetInstance()
                .GravaLogException(new Exception("Médodo: Desconectar -> Erro " + ex.Message));
            return false;
        }
    }


    /// <summary>
    ///     Responsável por interpretar os pacotes de resposta do concentrador, instrução M04, comando 06.
    /// </summary>
    public void RaiseM0406Alive(byte numero)
    {
        // Unlike the request events further down, Alive, Ack and Nack are raised with no reply
        // when nobody subscribes.
        var evento = new Alive(numero);

        if (OnAliveM04_06 != null)
            OnAliveM04_06(this, evento);
    }


    /// <summary>
    ///     Responsável por interpretar os pacotes de resposta do concentrador, instrução R00 comando 0.
    /// </summary>
    public void RaiseR00_00Ack(byte numero)
    {
        var evento = new Ack(numero);

        if (OnAckR00_00 != null)
            OnAckR00_00(this, evento);
    }

    /// <summary>
    ///     Responsável por interpretar os pacotes de resposta do concentrador, instrução R01 comando 01.
    /// </summary>
    public void RaiseR01_01Autenticado(byte numero, List<PropriedadesExtensiveis> propriedades)
    {
        // Authentication confirmed: the parked packet goes out before subscribers are notified, so
        // it precedes anything they send in response.
        autenticado = true;

        EnviarPacoteArmazenado();

        var evento = new AutenticadoSucesso(numero, propriedades);

        if (OnAutenticadoSucessoR01_01 != null)
            OnAutenticadoSucessoR01_01(this, evento);
    }

    /// <summary>
    ///     Responsável por interpretar os pacotes de resposta do concentrador, instrução R00 comando 01.
    /// </summary>
    public void RaiseR00_01Nack(byte numero, byte retorno, string descricao)
    {
        // Only notifies; a Nack from the concentrator does not touch the connection or the parked
        // packet.
        var evento = new Nack(numero, retorno, descricao);

        if (OnNackR00_01 != null)
            OnNackR00_01(this, evento);
    }

    /// <summary>
    ///     Responsavel por realizar o envio de um Nack 
    /// </summary>
    /// <param name="retorno"></param>
    /// <param name="descricao"></param>
    /// <param name="numero"></param>
    public void EnviarNack(byte retorno, string descricao, byte numero)
    {       
            // Uses and overwrites the calling thread's MsgEnvioSenior, so a message pending in
            // that slot would be replaced and disposed.
            System.Threading.Thread.BeginCriticalRegion();
            // M00_01Nack takes retorno, numero, descricao, a different order from this method's
            // retorno, descricao, numero.
            var nack = new Envio.M00_01Nack(retorno, numero, descricao);
            MsgEnvioSenior = nack;
            EnviarPacote();       
            System.Threading.Thread.EndCriticalRegion();        
    }

    /// <summary> 
    ///     Dispositivos
    /// </summary>
    public void RaiseR00_04InserirDispositivos(byte numero, List<TecnologiaBioDispositivo> tecBio,
        List<DispositivoGerenciador> dispositivos, List<Acionamento> listaAcionamento)
    {
        // Pattern for the request events: with no subscriber, a Nack with code 0 and the request's
        // message number is sent so the concentrator still gets a reply.
        var evento = new InserirDispositivo(numero, tecBio, dispositivos, listaAcionamento);

        if (OnCarregarDispositivoR00_04 != null)
            OnCarregarDispositivoR00_04(this, evento);
        else
            EnviarNack(0, "Comando não implementado no Driver.", numero);
    }

    /// <summary>
    ///     Excluir
    /// </summary>
    public void RaiseExcluirDispositivosM05_33(byte numero, List<int> dispositivos)
    {
        // Deleting and updating devices share instruction M05_33 but raise separate events.
        var evento = new ExcluirDispositivo(numero, dispositivos);

        if (OnExcluirDispositivoM05_33 != null)
            OnExcluirDispositivoM05_33(this, evento);
        else
            EnviarNack(0, "Comando não implementado no Driver.", numero);
    }

    /// <summary>
    ///     Atualizar e inserir dispositivos
    /// </summary>
    public void RaiseM05_33AtualizarInserirDispositivos(byte numero, List<DispositivoGerenciador> dispositivos)
    {
        var evento = new AtualizarDispositivo(numero, dispositivos);

        if (OnAtualizarDispositivoM05_33 != null)
            OnAtualizarDispositivoM05_33(this, evento);
        else
            EnviarNack(0, "Comando não implementado no Driver.", numero);
    }
    
    /// <summary>
    ///     Responsável por interpretar os pacotes de resposta do concentrador, instrução M04 comando 1.
    /// </summary>
    public void RaiseM04_01SolicitaData(byte numero, int dispositivo)
    {
        var evento = new SolicitaDataHora(numero, dispositivo);

        if (OnSolicitaDataHoraM04_01 != null)
            OnSolicitaDataHoraM04_01(this, evento);
        else
            EnviarNack(0, "Comando não implementado no Driver.", numero);
    }

    /// <summary>
    ///     Responsável por interpretar os pacotes de resposta do concentrador, instrução M05 comando 03.
    /// </summary>
    public void RaiseM05_03ListaCartoes(byte numero, List<Cartao> cartoes, int dispositivo, int sobreescreve,
        int tipo)
    {
        // ListarCartoes takes tipo before sobreescreve, the reverse of this method's parameter
        // order.
        var evento = new ListarCartoes(numero, cartoes, dispositivo, tipo, sobreescreve);

        if (OnListarCartoesM05_03 != null)
            OnListarCartoesM05_03(this, evento);
        else
            EnviarNack(0, "Comando não implementado no Driver.", numero);
    }

    /// <summary>
    ///     Atualizar ou inserir feriados
    /// </summary>
    public void RaiseM05_02ListaFeriados(byte numero, List<Feriados> feriados, int dispositivo)
    {
        var evento = new ListaFeriados(numero, feriados, dispositivo);

        if (OnListarFeriadosM05_02 != null)
            OnListarFeriadosM05_02(this, evento);
        else
            EnviarNack(0, "Comando não implementado no Driver.", numero);
    }

    /// <summary>
    ///     Responsável por interpretar os pacotes de resposta do concentrador, instrução M05 comando 06.
    /// </summary>
    public void RaiseM05_06DeleteCartoes(byte numero, List<Cartao> cartoes, int dispositivo)
    {
        var evento = new DeletarCartoes(numero, cartoes, dispositivo);

        if (OnDeletarCartoesM05_06 != null)
            OnDeletarCartoesM05_06(this, evento);
        else
            EnviarNack(0, "Comando não implementado no Driver.", numero);
    }

    /// <summary>
    ///     Responsável por interpretar os pacotes de resposta do concentrador, instrução M05 comando 09.
    /// </summary>
    public void RaiseM05_09StatusLista(byte numero, int dispositivo, int tipo)
    {
        var evento = new StatusListaCartao(numero, dispositivo, tipo);

        if (OnStatusListaCartaoM05_09 != null)
            OnStatusListaCartaoM05_09(this, evento);
        else
            EnviarNack(0, "Comando não implementado no Driver.", numero);
    }

    /// <summary>
    ///     Responsável por interpretar os pacotes de resposta do concentrador, instrução M05 comando 31.
    /// </summary>
    public void RaiseM05_31AtualizaPessoa(byte numero, int dispositivo, Empregado empregado, int operacao)
    {
        var evento = new AtualizaEmpregado(numero, dispositivo, empregado, operacao);

        if (OnAtualizaEmpregadoM05_31 != null)
            OnAtualizaEmpregadoM05_31(this, evento);
        else
            EnviarNack(0, "Comando não implementado no Driver.", numero);
    }

    public void RaiseM05_32ListaListaCartoesEmpregadoRep(byte numero, bool sobreEscreve, int dispositivo,
        List<Empregado> listaEmpregado)
    {
        var evento = new AtualizaListaCartoesEmpregado(numero, sobreEscreve, dispositivo, listaEmpregado);

        if (OnAtualizaListaCartoesEmpregadoM05_32 != null)
            OnAtualizaListaCartoesEmpregadoM05_32(this, evento);
        else
            EnviarNack(0, "Comando não implementado no Driver.", numero);
    }

    /// <summary>
    ///     Responsável por interpretar os pacotes de resposta do concentrador, instrução M05 comando 34.
    /// </summary>
    public void RaiseM05_34AtualizaTecnologiaBio(byte numero, AtualizacaoTecnologiaBio atualizacao)
    {
        var evento = new AtualizaTecnologiaBio(numero, atualizacao);

        if (OnAtualizaTecnologiaBioM05_34 != null)
            OnAtualizaTecnologiaBioM05_34(this, evento);
        else
            EnviarNack(0, "Comando não implementado no Driver.", numero);
    }

    /// <summary>
    ///     Responsável por interpretar os pacotes de resposta do concentrador, instrução M05 comando 35.
    /// </summary>
    public void RaiseM05_35InsereAtualizaEmpresa(byte numero, Empresa empresa, List<int> dispositivo)
    {
        // Inserting or updating and deleting a company share instruction M05_35 but raise separate
        // events.
        var evento = new InsereEmpresa(numero, empresa, dispositivo);

        if (OnInsereEmpresaM05_35 != null)
            OnInsereEmpresaM05_35(this, evento);
        else
            EnviarNack(0, "Comando não implementado no Driver.", numero);
    }

    /// <summary>
    ///     Responsável por interpretar os pacotes de resposta do concentrador, instrução M05 comando 35.
    /// </summary>
    public void RaiseM05_35DeleteEmpresa(byte numero, Empresa empresa, List<int> dispositivo)
    {
        var evento = new DeleteEmpresa(numero, empresa, dispositivo);

        if (OnDeleteEmpresaM05_35 != null)
            OnDeleteEmpresaM05_35(this, evento);
        else
            EnviarNack(0, "Comando não implementado no Driver.", numero);
    }


    /// <summary>
    ///     Responsável por interpretar os pacotes de resposta do concentrador, instrução M05 comando 36.
    /// </summary>
    public void RaiseM05_36AtualizaInsereBio(byte numero, Boolean operacao, List<PessoasCartaoBio> pessoas,
        int dispositivo)
    {
        // InserirBiometria takes pessoas before operacao, the reverse of this method's parameter
        // order.
        var evento = new InserirBiometria(numero, pessoas, operacao, dispositivo);

        if (OnInserirBiometriaM05_36 != null)
            OnInserirBiometriaM05_36(this, evento);
        else
            EnviarNack(0, "Comando não implementado no Driver.", numero);
    }

    /// <summary>
    ///     Responsável por interpretar os pacotes de resposta do concentrador, instrução M05 comando 05.
    /// </summary>
    public void RaiseM05_05DeleteFeriados(byte numero, int dispositivo)
    {
        var evento = new ExcluirFeriados(numero, dispositivo);

        if (OnDeleteFeriadosM05_05 != null)
            OnDeleteFeriadosM05_05(this, evento);
        else
            EnviarNack(0, "Comando não implementado no Driver.", numero);
    }

    /// <summary>
    ///     Responsável por interpretar os pacotes de resposta do concentrador, instrução M05 comando 37.
    /// </summary>
    public void RaiseM05_37ExcluiBiometria(byte numero, List<PessoasCartaoBio> listaPessoas, int dispositivo)
    {
        var evento = new DeleteBiometria(numero, listaPessoas, dispositivo);

        if (OnDeleteBiometriaM05_37 != null)
            OnDeleteBiometriaM05_37(this, evento);
        else
            EnviarNack(0, "Comando não implementado no Driver.", numero);
    }


    /// <summary>
    ///     Responsável por interpretar os pacotes de resposta do concentrador, instrução M05 comando 39.
    /// </summary>
    public void RaiseM05_39Senhas(byte numero, List<Senhas> senhas, int dispositivo, Boolean sobreescreve)
    {
        var evento = new ListaSenhasPessoas(numero, senhas, dispositivo, sobreescreve);

        if (OnListaSenhasPessoasM05_39 != null)
            OnListaSenhasPessoasM05_39(this, evento);
        else
            EnviarNack(0, "Comando não implementado no Driver.", numero);
    }

    /// <summary>
    ///     Responsável por interpretar os pacotes de resposta do concentrador, instrução M05 comando 40.
    /// </summary>
    public void RaiseM05_40DeleteListaSenhas(byte numero, int dispositivo, List<string> cartoes)
    {
        var evento = new DeleteListaSenhas(numero, dispositivo, cartoes);

        if (OnDeleteListaSenhasM05_40 != null)
            OnDeleteListaSenhasM05_40(this, evento);
        else
            EnviarNack(0, "Comando não implementado no Driver.", numero);
    }


    /// <summary>
    ///     Responsável por solicitar o status do acesso físico
    /// </summary>
    /// <param name="numero">parametro numero da mensagem que originou o disparo</param>
    /// <param name="dispositivo">parametro dispositivo que foi solicitado o status</param>
    public void RaiseM06_01SolicitaStatus(byte numero, int dispositivo)
    {
        var evento = new SolicitaStatus(numero, dispositivo);

        if (OnSolicitaStatusM06_01 != null)
            OnSolicitaStatusM06_01(this, evento);
        else
            EnviarNack(0, "Comando não implementado no Driver.", numero);
    }

    /// <summary>
    ///     Responsável por bloqueio de acesso
    /// </summary>
    /// <param name="numero">parametro numero da mensagem que originou o disparo</param>
    /// <param name="dispositivo">parametro dispositivo que foi enviado o comando</param>
    public void RaiseM06_02BloqueioDispositivo(byte numero, int dispositivo)
    {
        var evento = new BloqueiaDispositivo(numero, dispositivo);

        if (OnBloqueiaDispositivoM06_02 != null)
            OnBloqueiaDispositivoM06_02(this, evento);
        else
            EnviarNack(0, "Comando não implementado no Driver.", numero);
    }

    /// <summary>
    ///     Responsavel pelo desbloqueio de acesso
    /// </summary>
    /// <param name="numero">parametro numero da mensagem que originou o disparo</param>
    /// <param name="dispositivo">parametro dispositivo que foi enviado o comando</param>
    public void RaiseM06_03DesbloqueioDispositivo(byte numero, int dispositivo)
    {
        var evento = new DesbloqueiaDispositivo(numero, dispositivo);

        if (OnDesbloqueiaDispositivoM06_03 != null)
            OnDesbloqueiaDispositivoM06_03(this, evento);
        else
            EnviarNack(0, "Comando não implementado no Driver.", numero);
    }

    /// <summary>
    ///     Responsavel pela ativação de emergência
    /// </summary>
    /// <param name="numero">parametro numero da mensagem que originou o disparo</param>
    /// <param name="dispositivo">parametro dispositivo que foi enviado o comando</param>
    public void RaiseM06_04Emergencia(byte numero, int dispositivo)
    {
        var evento = new AtivaEmergencia(numero, dispositivo);

        if (OnAtivarEmergenciaM06_04 != null)
            OnAtivarEmergenciaM06_04(this, evento);
        else
            EnviarNack(0, "Comando não implementado no Driver.", numero);
    }

    /// <summary>
    ///     Desativa a emergência de acesso que estava ativa
    /// </summary>
    /// <param name="numero">parametro numero da mensagem que originou o disparo</param>
    /// <param name="dispositivo">parametro dispositivo que foi enviado o comando</param>
    public void RaiseM06_05DesativaEmergencia(byte numero, int dispositivo)
    {
        var evento = new DesativaEmergencia(numero, dispositivo);

        if (OnDesativaEmergenciaM06_05 != null)
            OnDesativaEmergenciaM06_05(this, evento);
        else
            EnviarNack(0, "Comando não implementado no Driver.", numero);
    }

    /// <summary>
    ///     Responsavel por liberar acesso
    /// </summary>
    /// <param name="numero">parametro numero da mensagem que originou o disparo</param>
    /// <param name="dispositivo">parametro dispositivo que foi enviado o comando</param>
    public void RaiseM06_06LiberaAcesso(byte numero, int dispositivo)
    {
        // Raises OnHabilitarSaidaM06_06 with the requesting message number.
        var evento = new HabilitaSaida(numero, dispositivo);

        if (OnHabilitarSaidaM06_06 != null)
            OnHabilitarSaidaM06_06(this, evento);
        else
            EnviarNack(0, "Comando não implementado no Driver.", numero);
    }

    /// <summary>
    ///     Responsavel por desabilitar saida
    /// </summary>
    /// <param name="numero">parametro numero da mensagem que originou o disparo</param>
    /// <param name="dispositivo">parametro dispositivo que foi enviado o comando</param>
    public void RaiseM06_07DesabilitarSaida(byte numero, int dispositivo)
    {
        var evento = new DesabilitarSaida(numero, dispositivo);

        if (OnDesabilitarSaidaM06_07 != null)
            OnDesabilitarSaidaM06_07(this, evento);
        else
            EnviarNack(0, "Comando não implementado no Driver.", numero);
    }

    /// <summary>
    ///     Responsavel por solicitar status da saida
    /// </summary>
    /// <param name="numero">parametro numero da mensagem que originou o disparo</param>
    /// <param name="dispositivo">parametro dispositivo que foi enviado o comando</param>
    public void RaiseM06_08SolicitaStatusSaida(byte numero, int dispositivo)
    {
        var evento = new StatusSaida(numero, dispositivo);

        if (OnStatusSaidaM06_08 != null)
            OnStatusSaidaM06_08(this, evento);
        else
            EnviarNack(0, "Comando não implementado no Driver.", numero);
    }

    /// <summary>
    ///     Responsavel por fazer a coleta 
    /// </summary>
    /// <param name="numero">parametro numero da mensagem que originou o disparo</param>
    /// <param name="itemColeta">itens que serão necesssários para realizar a coleta</param>
    public void RaiseM06_09Coleta(byte numero, ItemColetaEventos itemColeta)
    {
        var evento = new ColetaEventos(numero, itemColeta);

        if (OnColetaEventosM06_09 != null)
            OnColetaEventosM06_09(this, evento);
        else
            EnviarNack(0, "Comando não implementado no Driver.", numero);
    }

    /// <summary>
    /// Responvel por Solicitar coleta de biometria
    /// </summary>
    /// <param name="numero">parametro numero da mensagem que originou o disparo</param>
    /// <param name="dispositivo">parametro dispositivo que foi enviado o comando</param>
    public void RaiseM06_17ColetaBio(byte numero, int dispositivo)
    {
        var evento = new ColetaBio(numero, dispositivo);

        if (OnColetaBioM06_17 != null)
            OnColetaBioM06_17(this, evento);
        else
            EnviarNack(0, "Comando não implementado no Driver.", numero);
    }

    /// <summary>
    ///     Responsável por interpretar os pacotes de resposta do concentrador, instrução R02 comando 02.
    /// </summary>
    public void RaiseR02_02RespostaValidacaoAcesso(byte numero, RespostaAcesso respostaAcesso)
    {
        // This response is also answered with a Nack when no subscriber handles it.
        var evento = new RetornoAcesso(numero, respostaAcesso);

        if (OnRetornoAcessoR02_02 != null)
            OnRetornoAcessoR02_02(this, evento);
        else
            EnviarNack(0, "Comando não implementado no Driver.", numero);
    }

    /// <summary>
    ///     Responsável por interpretar os pacotes de resposta do concentrador, instrução R05 comando 16.
    /// </summary>
    public void RaiseR05_16RespostaRequisicaoBio(byte numero, List<PessoasBio> pessoasBio)
    {
        var evento = new RespostaReqBio(numero, pessoasBio);

        if (OnRespostaReqBioR05_16 != null)
            OnRespostaReqBioR05_16(this, evento);
        else
            EnviarNack(0, "Comando não implementado no Driver.", numero);
    }


    /// <summary>
    ///     Responsável por interpretar os pacotes de resposta do concentrador, instrução R04 comando 4.
    /// </summary>
    public void RaiseR04_04RespostaDataHora(byte numero, DateTime data)
    {
        var evento = new RespostaDataHora(numero, data);

        if (OnRespostaDataHoraR04_04 != null)
            OnRespostaDataHoraR04_04(this, evento);
        else
            EnviarNack(0, "Comando não implementado no Driver.", numero);
    }


    /// <summary>
    ///     Responsável por interpretar os pacotes de resposta do concentrador, instrução R00 comando 06.
    /// </summary>
    public void RaiseR00_06ComandoDesconhecido(byte numero, byte[] comando)
    {
        // Passes the raw comando bytes on to subscribers unchanged.
        var evento = new ComandoDesconhecido(numero, comando);

        if (OnComandoDesconhecidoR00_06 != null)
            OnComandoDesconhecidoR00_06(this, evento);
        else
            EnviarNack(0, "Comando não implementado no Driver.", numero);
    }

    /// <summary>
    ///     Responsável por notificar que o driver foi desconectado.
    /// </summary>
    public void Raise_Desconectado(string mensagem)
    {
        // Handler exceptions are swallowed so ReiniciarConexao goes on to close and reconnect.
        try
        {
            var evento = new DesconectadoTentandoConectar(mensagem);
            if (OnDesconectado != null)
                OnDesconectado(this, evento);
        }
        catch
        {
            // ignored
        }
    }

    /// <summary>
    /// Desconectar runs before subscribers are told, so handlers see the socket already shut; their
    /// exceptions are swallowed so finalizarConexao can finish its cleanup.
    /// </summary>
    public void Raise_SocketDesconectado(string mensagem)
    {
        try
        {
            var evento = new SocketDesconectado(mensagem);
            Desconectar();
            if (OnSocketDesconectado != null)
                OnSocketDesconectado(this, evento);
        }
        catch
        {
            // ignored
        }
    }

    /// <summary>
    /// This event and the next two send no Nack when nobody subscribes.
    /// </summary>
    public void Raise_M05_01EnviaListaPermissoes(byte numero, List<PermissaoLeitor> listaPermissao, int dispositivo)
    {
        var evento = new EnviaListaPermissoes(numero, listaPermissao, dispositivo);

        if (OnEnviaListaPermissoesM05_01 != null)
            OnEnviaListaPermissoesM05_01(this, evento);
    }

    public void Raise_M02_03TimeoutAutorizador(byte numero, int dispositivo)
    {
        var evento = new TimeoutAutorizador(numero, dispositivo);

        if (OnTimeoutAutorizadorM02_03 != null)
            OnTimeoutAutorizadorM02_03(this, evento);
    }

    /// <summary>
    /// Responsável por interpretar os pacotes de resposta do concentrador, instrução M05 comando 04
    /// </summary>
    /// <param name="numero">Número da instrução</param>
    /// <param name="dispositivo">Código do disposivivo</param>
    public void Raise_M05_04DeletarListaPermissoesHorarios(byte numero, int dispositivo)
    {
        var evento = new DeletarListaPermissoesHorarios(numero, dispositivo);

        if (OnDeletarListaPermissoesHorariosM05_04 != null)
            OnDeletarListaPermissoesHorariosM05_04(this, evento);
    }

    /// <summary>
    ///     Usado para notificar manager sobre a atualização de alguma foto de pessoa cadastrada no dispositivo
    /// </summary>
    public void RaiseM05_43AtualizacaoFoto(int dispositivo, string cpf, string personId, DateTime dataAtualizacaoFoto,
        byte numero)
    {
        // The message number is set through the initializer, since the constructor takes only the
        // photo data.
        var evento = new FotoAtualizada(dispositivo, cpf, personId, dataAtualizacaoFoto) { NumeroMensagem = numero };

        if (OnFotoAtualizada05_43 != null)
            OnFotoAtualizada05_43(this, evento);
    }

    /// <summary>
    ///     Usado para notificar manager sobre a sincronização de fotos pela concentradora e enviar a lista de códigos de
    ///     pessoas.
    /// </summary>
    public void RaiseM05_44AtualizacaoFoto(List<DadosPessoaFoto> lstDadosPessoas, int dispositivo,
        byte numero)
    {
        var eventoRecebido = new NotificarSincronizacaoFoto(dispositivo, lstDadosPessoas) { NumeroMensagem = numero };

        if (OnNotificarSincronizacao05_44 != null)
            OnNotificarSincronizacao05_44(this, eventoRecebido);
    }




    #region Métodos Extras

    /// <summary>
    /// Splits off the first deslocamento bytes in reversed order and replaces array with the
    /// remainder. Example: [00 00 00 0C, A, B] with 4 returns [0C 00 00 00], ready for BitConverter
    /// on a little-endian host, and leaves [A, B]. A count larger than the array throws, which is
    /// logged and rethrown.
    /// </summary>
    private byte[] DeslocaArrayBytesNumeros(ref byte[] array, int deslocamento)
    {
        try
        {
            var parteRetorna = new byte[deslocamento];
            //Copiando o que será retornado
            Buffer.BlockCopy(array, 0, parteRetorna, 0, parteRetorna.Length);
            Array.Reverse(parteRetorna);
            //Criando novo array com os dados removidos 
            var novoArray = new byte[array.Length - deslocamento];
            Buffer.BlockCopy(array, deslocamento, novoArray, 0, array.Length - deslocamento);
            array = novoArray;

            return parteRetorna;
        }
        catch (Exception erro)
        {
            LOGManager.GetInstance().GravaLogException(erro);
            throw erro;
        }
    }

    /// <summary>
    /// Common failure path: notifies and shuts down through Raise_SocketDesconectado, clears
    /// buffered partial frames so they cannot be joined with data from a later connection, then
    /// closes the socket. It does not reconnect; the next EnviarPacote does that when it finds the
    /// socket disconnected.
    /// </summary>
    private void finalizarConexao(string motivo)
    {
        try
        {
            Raise_SocketDesconectado(motivo);

            LOGManager.GetInstance().GravaLogException(new Exception(motivo));
            Thread.Sleep(100);

            bytesEmProcesso = new byte[0];
            clienteSenior.Client.Close(1);
            Thread.Sleep(100);
        }
        catch (Exception erro)
        {
            LOGManager.GetInstance().GravaLogException(erro);
        }
    }


    /// <summary>
    /// Called from AguardandoPacote when the socket was already disposed: notifies through
    /// OnDesconectado, clears the buffer, closes the socket and reconnects with the stored
    /// parameters. The reconnect's authentication send starts a new receive chain.
    /// </summary>
    private void ReiniciarConexao()
    {
        try
        {
            Raise_Desconectado("O driver foi desconectado");

            LOGManager.GetInstance().GravaLogException(
                new Exception("O driver foi desconectado pelo TopDriver."));
            Thread.Sleep(100);

            bytesEmProcesso = new byte[0];
            clienteSenior.Client.Close(1);
            Thread.Sleep(100);
            Conectar(IPAddress.Parse(servidor).ToString(), porta, driver, certificado);
        }
        catch (Exception erro)
        {
            LOGManager.GetInstance().GravaLogException(erro);
        }
    }


    /// <summary>
    /// Starts an asynchronous send and returns the socket's Connected flag, not whether the bytes
    /// were delivered; completion is handled in SendCallback. Errors while starting close the
    /// connection and are rethrown, so EnviarPacote's handlers run as well.
    /// </summary>
    public bool Send(byte[] byteData)
    {
        try
        {
            var pacoteTcpCliente = new PacoteTCPCliente();
            pacoteTcpCliente.thisSocket = clienteSenior.Client;
            pacoteTcpCliente.Dados = byteData;
            // The state object carries the socket so SendCallback can end the operation on it.
            clienteSenior.Client.BeginSend(pacoteTcpCliente.Dados, 0, byteData.Length, SocketFlags.None,
                SendCallback, pacoteTcpCliente);
            return clienteSenior.Client.Connected;
        }
        catch (Exception erro)
        {
            LOGManager.GetInstance().GravaLogException(erro);
            finalizarConexao(erro.Message);
            throw erro;
        }
    }


    /// <summary>
    /// Any error completing a send closes the connection.
    /// </summary>
    private void SendCallback(IAsyncResult ar)
    {
        try
        {
            var mParam = (PacoteTCPCliente)ar.AsyncState;
            mParam.thisSocket.EndSend(ar);
        }
        catch (ObjectDisposedException ex)
        {
            finalizarConexao(ex.Message);
        }
        catch (SocketException ex)
        {
            finalizarConexao(ex.Message);
        }
        catch (Exception ex)
        {
            finalizarConexao(ex.Message);
        }
    }


    /// <summary>
    /// Same split as DeslocaArrayBytesNumeros but keeps byte order; it trims the receive buffer to
    /// the received count and cuts whole frames off bytesEmProcesso. Example: 20 bytes with 12
    /// return the first 12 and leave 8.
    /// </summary>
    private byte[] DeslocaArrayBytes(ref byte[] array, int deslocamento)
    {
        try
        {
            var parteRetorna = new byte[deslocamento];
            //Copiando o que será retornado
            Buffer.BlockCopy(array, 0, parteRetorna, 0, parteRetorna.Length);
            //Criando novo array com os dados removidos 
            var novoArray = new byte[array.Length - deslocamento];
            Buffer.BlockCopy(array, deslocamento, novoArray, 0, array.Length - deslocamento);
            array = novoArray;

            return parteRetorna;
        }
        catch (Exception erro)
        {
            LOGManager.GetInstance().GravaLogException(erro);
            throw erro;
        }
    }

    #endregion
}
