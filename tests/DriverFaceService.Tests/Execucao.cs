/*
 * Starts the external programs a test run needs and drives them through their console lines.
 * Execucao creates a temp folder and launches the SeniorStandIn program. It reads that program's
 * TCP and HTTP ports from its ready line, picks a free reader port, writes a registry file
 * pointing at those ports, creates the database from the schema and, unless told not to, starts
 * the service. Each program runs inside a Processo, which gathers stdout and stderr lines into one
 * locked list. Esperar consumes that list with a cursor, so waits must be made in the order the
 * lines appear. Dispose stops the reader, then the service, then the Senior, and deletes the
 * folder.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Xunit;

namespace DriverFaceService.Tests;

/// <summary>
/// Uma execução como o README a descreve: o stand-in do Senior, o serviço (DriverFaceService /start) com um arquivo de
/// registro que aponta para ele e uma base nova criada do esquema, e, quando pedido, um stand-in de leitor facial.
/// </summary>
public sealed class Execucao : IDisposable
{
    public static readonly string Raiz = AcharRaiz();
    /// <summary>
    /// Pasta ends with "/", so concatenations like Pasta + "registro.txt" land inside the folder.
    /// </summary>
    public readonly string Pasta = Path.Combine(Path.GetTempPath(), "execucao-" + Guid.NewGuid().ToString("N")) + "/";
    public readonly Processo Senior;
    public Processo Servico;
    public Processo Leitor;
    public readonly int PortaLeitor;

    public Execucao(bool iniciarServico = true, string argumentosSenior = "")
    {
        Directory.CreateDirectory(Pasta);
        // Port 0 for both listeners lets the OS choose the ports; the chosen values are only known
        // from the ready line matched next.
        Senior = new Processo(Saida("stubs/SeniorStandIn", "SeniorStandIn"), "--porta 0 --porta-http 0 " + argumentosSenior);
        // Group 1 is the TCP port, which goes to PortaServidorSenior; group 2 is the HTTP port,
        // which goes to PortaComunicacaoSenior.
        var pronto = Regex.Match(Senior.Esperar("SeniorStandIn pronto"), @"tcp 127\.0\.0\.1:(\d+) http http://127\.0\.0\.1:(\d+)/");
        PortaLeitor = PortaLivre(); // depois das portas do Senior, que assim não podem ser a mesma
        // The registry file has one section header followed by key=value lines. CaminhoInstalacao
        // and LogCaminho both point at Pasta, so the database and the logs end up under the temp
        // folder.
        File.WriteAllText(Pasta + "registro.txt", string.Join("\n",
            @"[HKEY_LOCAL_MACHINE\Software\Brimeno\DriverFacialBrimenoXT]",
            "Projeto=1", "CaminhoInstalacao=" + Pasta, "IpServidorSenior=127.0.0.1",
            "PortaServidorSenior=" + pronto.Groups[1].Value, "PortaComunicacaoSenior=" + pronto.Groups[2].Value,
            "CodigoDriverSenior=1", "CaminhoCertificado=" + Raiz + "stubs/Registro/certificado-exemplo.txt",
            "PortaLeitor=" + PortaLeitor, "LogMesesApagar=3", "LogCaminho=" + Pasta));
        // CriarBase builds the database path from Pasta exactly as the service builds it from
        // CaminhoInstalacao, so the service opens this same file.
        CriarBase(Pasta);
        // Passing false lets a test edit registro.txt or occupy the reader port before the service
        // starts.
        if (iniciarServico) IniciarServico();
    }

    public void IniciarServico()
    {
        // The registry path reaches the service only through the REGISTRO_BRIMENO variable that
        // Processo sets.
        Servico = new Processo(Saida("001_DriverFaceService/src", "DriverFaceService"), "/start", Pasta + "registro.txt");
        // The Senior logs M01_02 once the service has authenticated and requested its devices;
        // after that, the method waits until the reader port accepts TCP.
        Senior.Esperar("<- M01_02SolicitaDispositivos");
        EsperarPorta(PortaLeitor);
    }

    public void ConectarLeitor(string serial = "LEITOR01", int maximoUsuarios = 1000)
    {
        // Serial, port and maximum users are positional arguments.
        Leitor = new Processo(Saida("stubs/LeitorFacialStandIn", "LeitorFacialStandIn"), serial + " " + PortaLeitor + " " + maximoUsuarios);
        Leitor.Esperar("Conectado ao driver");
        // Returns only after the Senior logs an M03_04 with tipoEvento=2, so callers can use the
        // reader session right away.
        Senior.Esperar(@"<- M03_04NotificaEvento .*tipoEvento=2");
    }

    /// <summary>Cria a base do esquema que acompanha o serviço, no caminho que o código monta.</summary>
    public static void CriarBase(string caminhoInstalacao)
    {
        var esquema = File.ReadAllText(Raiz + "001_DriverFaceService/src/DriverFaceService/DA/DB/DriverFaceBrimeno.sql");
        // The backslashes follow the service's own path building; outside Windows they become part
        // of the file name rather than separators.
        using var conexao = new System.Data.SQLite.SQLiteConnection("Data Source=" + caminhoInstalacao + @"\DB\DriverFaceBrimeno.db");
        conexao.Open();
        using var comando = conexao.CreateCommand();
        comando.CommandText = esquema;
        // The whole schema script runs as a single command text.
        comando.ExecuteNonQuery();
    }

    /// <summary>
    /// Binding to port 0 makes the OS assign a free port. Stopping the listener releases it so the
    /// service can bind it later.
    /// </summary>
    public static int PortaLivre()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        var porta = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return porta;
    }

    public static void EsperarPorta(int porta)
    {
        // The limit is 30 seconds with 200 ms sleeps between tries. Once the limit passes, the
        // when filter stops catching, so the SocketException propagates and fails the test.
        var limite = DateTime.Now.AddSeconds(30);
        while (true)
        {
            try { using var c = new TcpClient("127.0.0.1", porta); return; }
            catch (SocketException) when (DateTime.Now < limite) { Thread.Sleep(200); }
        }
    }

    private static string Saida(string projeto, string nome)
    {
        // BaseDirectory looks like ".../bin/Release/net10.0/"; after the trailing "/" is trimmed,
        // Parent.Name gives "Release". Sibling projects are therefore taken from the same build
        // configuration.
        var configuracao = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/')).Parent.Name;
        return Path.Combine(Raiz, projeto, "bin", configuracao, "net10.0", nome + ".dll");
    }

    private static string AcharRaiz()
    {
        // Walks upward from the test output folder to the first folder that holds
        // DriverFaceService.sln.
        var d = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(d.FullName, "DriverFaceService.sln"))) d = d.Parent;
        // The trailing "/" lets Raiz + relative path form full paths.
        return d.FullName + "/";
    }

    public void Dispose()
    {
        // Leitor and Servico stay null when never started; Senior always exists after
        // construction.
        Leitor?.Dispose();
        Servico?.Dispose();
        Senior.Dispose();
        // Deleting the folder is best effort; an IOException, for example when a file is still in
        // use, is ignored.
        try { Directory.Delete(Pasta, true); } catch (IOException) { }
    }
}

/// <summary>Um programa da execução: o que digita na entrada padrão e as linhas que imprime.</summary>
public sealed class Processo : IDisposable
{
    private readonly Process processo;
    /// <summary>
    /// One list holds stdout and stderr lines in arrival order and also serves as the lock and
    /// monitor object. The lidas field is the cursor shared by Esperar, Houve and Quantas.
    /// </summary>
    private readonly List<string> linhas = new();
    private int lidas;

    public Processo(string dll, string argumentos, string registro = null)
    {
        // The dll path is quoted so paths with spaces work; every program runs from Raiz.
        var info = new ProcessStartInfo("dotnet", $"\"{dll}\" {argumentos}")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
            WorkingDirectory = Execucao.Raiz,
        };
        if (registro != null) info.Environment["REGISTRO_BRIMENO"] = registro;
        processo = new Process { StartInfo = info };
        // A null Data marks the end of the stream and is skipped. PulseAll wakes an Esperar that
        // is blocked on the list.
        processo.OutputDataReceived += (_, e) => { if (e.Data != null) lock (linhas) { linhas.Add(e.Data); Monitor.PulseAll(linhas); } };
        processo.ErrorDataReceived += (_, e) => { if (e.Data != null) lock (linhas) { linhas.Add(e.Data); Monitor.PulseAll(linhas); } };
        processo.Start();
        // The handlers are attached before Start, and asynchronous reading begins right after it.
        processo.BeginOutputReadLine();
        processo.BeginErrorReadLine();
    }

    public void Digitar(string linha)
    {
        // Flush makes the line reach the program immediately instead of waiting in the buffer.
        processo.StandardInput.WriteLine(linha);
        processo.StandardInput.Flush();
    }

    /// <summary>Espera, depois da última linha esperada, uma linha que case com o padrão, e a devolve.</summary>
    public string Esperar(string padrao, int segundos = 20)
    {
        var limite = DateTime.Now.AddSeconds(segundos);
        lock (linhas)
        {
            while (true)
            {
                // Lines that don't match are consumed as well. For example, with lines
                // ["a","b","c"] and lidas at 0, Esperar("b") returns "b" and leaves lidas at 2, so
                // a later Esperar("a") only looks at "c" onward.
                for (; lidas < linhas.Count; lidas++)
                    if (Regex.IsMatch(linhas[lidas], padrao)) return linhas[lidas++];
                var resta = limite - DateTime.Now;
                // Fails when the time is up, or when the process has exited and no new line
                // arrives within a final 200 ms. A pulse inside that 200 ms loops back to rescan
                // instead.
                if (resta <= TimeSpan.Zero || (processo.HasExited && !Monitor.Wait(linhas, 200)))
                    Assert.Fail($"'{padrao}' não apareceu. Saída:\n" + string.Join("\n", linhas));
                // Sleeps until a new line pulses the monitor or the remaining time runs out.
                Monitor.Wait(linhas, resta > TimeSpan.Zero ? resta : TimeSpan.Zero);
            }
        }
    }

    /// <summary>Diz se alguma linha depois da última esperada casa com o padrão, sem esperar.</summary>
    public bool Houve(string padrao)
    {
        return Quantas(padrao) > 0;
    }

    /// <summary>Quantas linhas depois da última esperada casam com o padrão, sem esperar.</summary>
    public int Quantas(string padrao)
    {
        // Counts the lines after the cursor without moving it, so a later Esperar still sees them.
        lock (linhas) return linhas.Skip(lidas).Count(l => Regex.IsMatch(l, padrao));
    }

    public void Dispose()
    {
        // Kill(true) also ends child processes; the wait gives them at most 5 s.
        try { processo.Kill(true); processo.WaitForExit(5000); } catch (InvalidOperationException) { }
        processo.Dispose();
    }
}
