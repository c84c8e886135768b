/*
 * Tests service startup against an in-process Senior. SeniorTeste accepts one connection, reads
 * length-prefixed frames on a background thread, stores them in Recebidos, and answers
 * authentication and the device request so startup can go on. ServicoTeste, under a lock and once
 * per process, prepares the folder, database, registry and reader port, points REGISTRO_BRIMENO at
 * them, starts Worker and waits for the reader port. The tests check the frames, the stored reader
 * and the WebSocket endpoint. They also run the service through Execucao with the reader port
 * already taken, and call Program.Main with a missing registry.
 */
using System.Collections.Concurrent;
using System.Data.SQLite;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using DriverFace;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace DriverFaceService.Tests
{
    /// <summary>
    /// Senior de teste em 127.0.0.1: responde M01_01 (que traz o protocolo antes da instrução) com R01_01 e M01_02 com R00_04 (um leitor facial, id 10,
    /// IP 127.0.0.1, TIPO 7) e guarda os quadros que o driver envia. Enviar() manda outro quadro ao driver.
    /// </summary>
    public class SeniorTeste
    {
        /// <summary>
        /// This value must match the device code inside ListaDispositivos and the SELECT in the
        /// startup test.
        /// </summary>
        public const int IdLeitor = 10;
        private readonly TcpListener servidor = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// fluxo is assigned only when Atender accepts the driver, so Enviar may only be used after
        /// the driver has connected.
        /// </summary>
        private NetworkStream fluxo;
        /// <summary>
        /// The background thread adds frames while tests take snapshots with ToArray.
        /// </summary>
        public BlockingCollection<byte[]> Recebidos { get; } = new BlockingCollection<byte[]>();
        public int Porta => ((IPEndPoint)servidor.LocalEndpoint).Port;

        public SeniorTeste()
        {
            servidor.Start();
            // A background thread does not keep the test process alive once the tests finish.
            new Thread(Atender) { IsBackground = true }.Start();
        }

        /// <summary>Quadro Senior: tamanho total (4), número, instrução, comando, tamanho do cabeçalho (2) e conteúdo</summary>
        public static byte[] Quadro(byte numero, byte instrucao, byte comando, params byte[] conteudo)
        {
            // The 9 header bytes count toward the total: one content byte gives a length of 10,
            // sent as 0,0,0,10.
            int tamanho = 9 + conteudo.Length;
            return new byte[] { (byte)(tamanho >> 24), (byte)(tamanho >> 16), (byte)(tamanho >> 8), (byte)tamanho, numero, instrucao, comando, 0, 9 }.Concat(conteudo).ToArray();
        }

        public static byte[] Texto(string texto, int bytesTamanho = 1)
        {
            var valor = Encoding.ASCII.GetBytes(texto);
            // The length prefix is one byte or two big-endian bytes. Texto("7", 2) gives 0,1,'7',
            // and the one-byte form keeps only the low byte of the length.
            return (bytesTamanho == 1 ? new[] { (byte)valor.Length } : new[] { (byte)(valor.Length >> 8), (byte)valor.Length }).Concat(valor).ToArray();
        }

        /// <summary>R00_04: nenhuma tecnologia, um dispositivo gerenciador (código, gerenciador 0, descrição, categoria 1,
        /// IP, GMT 0, propriedade TIPO=7, nenhuma mensagem) e nenhum acionamento</summary>
        public static byte[] ListaDispositivos(byte numero)
        {
            // IdLeitor is the last byte of the device code, which makes that code 10.
            var conteudo = new byte[] { 0, 0, 1, 0, 0, 0, IdLeitor, 0, 0, 0, 0 }
                .Concat(Texto("Leitor Facial")).Concat(new byte[] { 1 })
                .Concat(Texto("127.0.0.1")).Concat(new byte[] { 0, 0, 1 })
                .Concat(Texto("TIPO")).Concat(Texto("7", 2)).Concat(new byte[] { 0, 0 });
            // Instruction 0 with command 4 makes this an R00_04.
            return Quadro(numero, 0, 4, conteudo.ToArray());
        }

        public void Enviar(byte[] quadro)
        {
            fluxo.Write(quadro, 0, quadro.Length);
        }

        private void Atender()
        {
            fluxo = servidor.AcceptTcpClient().GetStream();
            var tamanho = new byte[4];
            // With throwOnEndOfStream false, a closed connection returns fewer than 4 bytes, which
            // ends the loop and the thread.
            while (fluxo.ReadAtLeast(tamanho, 4, false) == 4)
            {
                // The length counts its own four bytes, so the buffer holds the whole frame and
                // the prefix is copied back into it.
                var quadro = new byte[(tamanho[0] << 24) | (tamanho[1] << 16) | (tamanho[2] << 8) | tamanho[3]];
                tamanho.CopyTo(quadro, 0);
                fluxo.ReadExactly(quadro, 4, quadro.Length - 4);
                Recebidos.Add(quadro);
                // M01_01 has the protocol byte at index 5 and its instruction and command at 6 and
                // 7; it is answered with R01_01 carrying content 0. A frame with 1 and 2 at
                // indexes 5 and 6 is the device request, answered with the list.
                if (quadro[5] == CydeVik.Utils.PROTOCOLO_SENIOR && quadro[6] == 1 && quadro[7] == 1)
                    Enviar(Quadro(1, 1, 1, 0));
                else if (quadro[5] == 1 && quadro[6] == 2)
                    Enviar(ListaDispositivos(2));
            }
        }
    }

    /// <summary>
    /// O serviço iniciado como o Worker o inicia (OnlineControllerFace é único no processo: iniciado uma vez, na primeira chamada).
    /// Registro em Caminho/registro.txt (REGISTRO_BRIMENO), base em Caminho + "\DB\DriverFaceBrimeno.db", logs em Caminho + "\Log\...".
    /// </summary>
    public static class ServicoTeste
    {
        /// <summary>
        /// These static properties are shared by every test in the process.
        /// </summary>
        public static string Caminho { get; private set; }
        public static string Base { get; private set; }
        public static int PortaLeitor { get; private set; }
        public static SeniorTeste Senior { get; private set; }
        private static readonly object trava = new object();

        public static void Iniciar()
        {
            lock (trava)
            {
                // A non-null Senior means startup already ran, so later callers return at once;
                // the lock keeps parallel tests from starting it twice.
                if (Senior != null)
                    return;
                Caminho = Path.Combine(Path.GetTempPath(), "DriverFaceTeste_" + Guid.NewGuid().ToString("N")) + "/";
                Directory.CreateDirectory(Caminho);
                // The backslash path is appended to Caminho the same way the service builds it
                // from CaminhoInstalacao.
                Base = Caminho + "\\DB\\DriverFaceBrimeno.db";
                using (var conexao = new SQLiteConnection("data source=" + Base))
                {
                    conexao.Open();
                    // The schema is read from the test output folder, so it has to be copied there
                    // with the build.
                    new SQLiteCommand(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "DB/DriverFaceBrimeno.sql")), conexao).ExecuteNonQuery();
                }
                Senior = new SeniorTeste(); // antes da porta dos leitores, que assim não pode ser a mesma
                var livre = new TcpListener(IPAddress.Loopback, 0);
                livre.Start();
                PortaLeitor = ((IPEndPoint)livre.LocalEndpoint).Port;
                livre.Stop();
                File.WriteAllText(Caminho + "certificado.txt", "CERTIFICADO-TESTE");
                // Both Senior ports point at the single test listener.
                File.WriteAllText(Caminho + "registro.txt", "[HKEY_LOCAL_MACHINE\\Software\\Brimeno\\DriverFacialBrimenoXT]\n" +
                    $"Projeto=1\nCaminhoInstalacao={Caminho}\nIpServidorSenior=127.0.0.1\nPortaServidorSenior={Senior.Porta}\n" +
                    $"PortaComunicacaoSenior={Senior.Porta}\nCodigoDriverSenior=1\nCaminhoCertificado={Caminho}certificado.txt\n" +
                    $"PortaLeitor={PortaLeitor}\nLogMesesApagar=3\nLogCaminho={Caminho}\n");
                Environment.SetEnvironmentVariable("REGISTRO_BRIMENO", Caminho + "registro.txt");

                // After Worker starts, the loop polls the reader port up to 300 times at 100 ms,
                // about 30 s. It does not fail on timeout; a later connect fails instead.
                new Worker(NullLogger<Worker>.Instance).StartAsync(CancellationToken.None).Wait();
                for (int i = 0; i < 300 && !PortaAberta(); i++)
                    Thread.Sleep(100);
            }
        }

        private static bool PortaAberta()
        {
            try
            {
                using (new TcpClient("127.0.0.1", PortaLeitor))
                    return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }

    public class OnlineControllerFaceTests
    {
        [Fact]
        public async Task StartAutenticaGuardaOLeitorDoR00_04EAbreAPortaDosLeitores()
        {
            ServicoTeste.Iniciar();

            // ToArray takes a snapshot of the frames received so far.
            var recebidos = ServicoTeste.Senior.Recebidos.ToArray();
            Assert.Contains(recebidos, q => q[5] == CydeVik.Utils.PROTOCOLO_SENIOR && q[6] == 1 && q[7] == 1);
            Assert.Contains(recebidos, q => q[5] == 1 && q[6] == 2);
            using (var conexao = new SQLiteConnection("data source=" + ServicoTeste.Base))
            {
                conexao.Open();
                Assert.Equal("127.0.0.1", new SQLiteCommand($"SELECT Ip FROM LeitorFacial WHERE IdLeitorFacial = {SeniorTeste.IdLeitor}", conexao).ExecuteScalar());
            }
            using (var leitor = new ClientWebSocket())
            {
                // The 5 s token bounds the WebSocket handshake on the /pub/chat path.
                await leitor.ConnectAsync(new Uri($"ws://127.0.0.1:{ServicoTeste.PortaLeitor}/pub/chat"), new CancellationTokenSource(5000).Token);
                Assert.Equal(WebSocketState.Open, leitor.State);
            }
        }

        [Fact]
        public void PortaDosLeitoresOcupadaERegistradaEAbertaQuandoLiberada()
        {
            // The service is not started yet, so the reader port can be occupied first.
            using var e = new Execucao(iniciarServico: false);
            // Listening on every address keeps the service from binding that port.
            var ocupante = new TcpListener(IPAddress.Any, e.PortaLeitor);
            ocupante.Start();
            e.IniciarServico();
            string log = null;
            // Polls up to 100 times at 100 ms for a file ending in logErro_Geral.txt that contains
            // the failure text.
            for (int i = 0; i < 100 && log == null; i++, Thread.Sleep(100))
                log = Directory.GetFiles(e.Pasta, "*logErro_Geral.txt").FirstOrDefault(a => File.ReadAllText(a).Contains("não foi iniciada"));
            ocupante.Stop();
            Assert.NotNull(log);
            Assert.Contains($"porque a porta de comunicação {e.PortaLeitor}não foi iniciada", File.ReadAllText(log));
            // EsperarPorta's 30 s limit allows for more than one retry; the leitor then connects
            // normally.
            Execucao.EsperarPorta(e.PortaLeitor); // o serviço tenta de novo a cada 15 s
            e.ConectarLeitor();
        }

        [Fact]
        public void MainSemRegistroLegivelRegistraOErroETermina()
        {
            var anterior = Environment.GetEnvironmentVariable("REGISTRO_BRIMENO");
            // The date folder uses the yyyyMMdd format, for example 20261211.
            string log = AppContext.BaseDirectory + "\\LOG\\" + DateTime.Now.ToString("yyyyMMdd") + "\\logErro_Geral.txt";
            // Deleting any earlier log, which does not throw when the file is absent, ensures the
            // text checked below comes from this call.
            File.Delete(log);
            Environment.SetEnvironmentVariable("REGISTRO_BRIMENO", Path.Combine(Path.GetTempPath(), "registro-inexistente.txt"));
            try
            {
                Program.Main(new[] { "/start" });
            }
            finally
            {
                // Restoring the variable in finally still happens if Main throws.
                Environment.SetEnvironmentVariable("REGISTRO_BRIMENO", anterior);
            }
            Assert.Contains("O DriverFace não pôde iniciar", File.ReadAllText(log));
        }
    }
}
