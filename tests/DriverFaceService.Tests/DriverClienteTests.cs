/*
 * These tests run the CydeVik DriverCliente against a loopback TcpListener that plays the Senior
 * server. The constructor connects the driver and consumes its first M01_01, so each test starts
 * from an open, already-read conexao. Quadro builds frames that the test sends to the driver, and
 * LerQuadro reassembles the frames the driver writes. Event results are handed back through a
 * TaskCompletionSource and awaited with a 5 s limit. The reconnection tests accept a second socket
 * from the same listener, which shows that the driver opened a new connection.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using CydeVik.DriverCliente;
using CydeVik.Evento;
using Xunit;

namespace DriverFaceService.Tests;

/// <summary>
/// DriverCliente ligado por loopback a um TcpListener que faz o papel do servidor Senior.
/// Quadro: tamanho (4 bytes, big-endian, conta o quadro inteiro), número, instrução, comando,
/// tamanho do cabeçalho (2 bytes, 9) e o conteúdo.
/// </summary>
public class DriverClienteTests : IDisposable
{
    /// <summary>
    /// Port 0 lets the OS choose a free port, which the constructor reads back from LocalEndpoint.
    /// </summary>
    private readonly TcpListener servidor = new TcpListener(IPAddress.Loopback, 0);
    private readonly DriverCliente driver = new DriverCliente();
    private readonly Socket conexao;

    public DriverClienteTests()
    {
        servidor.Start();
        Assert.True(driver.Conectar("127.0.0.1", ((IPEndPoint)servidor.LocalEndpoint).Port, 5, new byte[] { 1, 2, 3 }));
        conexao = servidor.AcceptSocket();
        conexao.ReceiveTimeout = 5000;
        // The driver authenticates as soon as it connects, so this frame has to be read here or it
        // would be taken for a test's reply.
        Assert.Equal(new byte[] { 1, 1 }, LerQuadro()[6..8]); // M01_01 autenticação
    }

    public void Dispose()
    {
        driver.Desconectar();
        conexao.Close();
        servidor.Stop();
    }

    private static byte[] Quadro(byte numero, byte instrucao, byte comando, params byte[] conteudo)
    {
        var quadro = new byte[9 + conteudo.Length];
        // BitConverter uses host byte order; on a little-endian host, reversing gives the
        // big-endian total length. A frame with no content is 9 bytes long, so it starts with 00
        // 00 00 09.
        BitConverter.GetBytes(quadro.Length).Reverse().ToArray().CopyTo(quadro, 0);
        quadro[4] = numero;
        quadro[5] = instrucao;
        quadro[6] = comando;
        // Byte 7 stays 0, so the two-byte header size reads 00 09.
        quadro[8] = 9;
        conteudo.CopyTo(quadro, 9);
        return quadro;
    }

    private byte[] LerQuadro(Socket de = null)
    {
        de ??= conexao;
        var tamanho = new byte[4];
        Ler(de, tamanho);
        // The length prefix counts the whole frame, including itself, so the buffer takes all of
        // it and only the bytes after the first 4 are still to be read.
        var quadro = new byte[BitConverter.ToInt32(tamanho.Reverse().ToArray(), 0)];
        tamanho.CopyTo(quadro, 0);
        Ler(de, quadro.AsSpan(4));
        return quadro;
    }

    private static void Ler(Socket de, Span<byte> destino)
    {
        // Receive may return fewer bytes than asked for, so the loop repeats until the span is
        // full. Zero means the peer closed the connection, and a blocked read throws once the 5 s
        // ReceiveTimeout runs out.
        while (destino.Length > 0)
        {
            int lidos = de.Receive(destino);
            Assert.True(lidos > 0, "o driver fechou a conexão");
            destino = destino[lidos..];
        }
    }

    private static T Esperar<T>(TaskCompletionSource<T> tarefa)
    {
        Assert.True(tarefa.Task.Wait(5000), "evento não disparado");
        return tarefa.Task.Result;
    }

    [Fact]
    public void R00_00ChegaAoOnAck()
    {
        var ack = new TaskCompletionSource<Ack>();
        driver.OnAckR00_00 += (s, e) => ack.TrySetResult(e);

        conexao.Send(Quadro(7, 0, 0));

        Assert.Equal(7, Esperar(ack).NumeroMensagem);
    }

    [Fact]
    public void R00_01ChegaAoOnNackComOTexto()
    {
        var nack = new TaskCompletionSource<Nack>();
        driver.OnNackR00_01 += (s, e) => nack.TrySetResult(e);
        var texto = Encoding.UTF8.GetBytes("Illegal state");

        // The text goes as a two-byte length (00, 13) followed by its bytes, and the trailing 3 is
        // read as Retorno.
        conexao.Send(Quadro(8, 0, 1, [0, (byte)texto.Length, .. texto, 3]));

        var recebido = Esperar(nack);
        Assert.Equal(8, recebido.NumeroMensagem);
        Assert.Equal("Illegal state", recebido.Descricao);
        Assert.Equal(3, recebido.Retorno);
    }

    [Fact]
    public void MensagemSemAssinanteRecebeNackNaoImplementado()
    {
        // M05_31: dispositivo, operação, cartão, tecnologia, pessoa (23), nome, pis (12), status bio
        byte[] conteudo = [0, 0, 0, 12, 1, 0, 0, 0, 0, 0, 0, 0, 99, 1,
            .. Encoding.ASCII.GetBytes("P1".PadRight(23)), 3, .. Encoding.ASCII.GetBytes("Ana"), .. new byte[12], 0];

        conexao.Send(Quadro(21, 5, 31, conteudo));

        // With no subscriber for M05_31, the driver first confirms receipt with R00_03 under the
        // same number 21 and then sends the Nack.
        Assert.Equal(new byte[] { 21, 0, 3 }, LerQuadro()[4..7]); // R00_03 recebida
        var nack = LerQuadro();
        Assert.Equal(new byte[] { 21, 0, 1 }, nack[4..7]);
        // The description length is read from byte 10 alone, which is enough for a text shorter
        // than 256 bytes.
        Assert.Equal("Comando não implementado no Driver.", Encoding.UTF8.GetString(nack, 11, nack[10]));
    }

    [Fact]
    public void DoisQuadrosNumaLeituraEUmQuadroEmDuasLeiturasSaoDecodificados()
    {
        var numeros = new List<byte>();
        var tres = new TaskCompletionSource<bool>();
        driver.OnAckR00_00 += (s, e) =>
        {
            lock (numeros)
            {
                numeros.Add(e.NumeroMensagem);
                if (numeros.Count == 3) tres.TrySetResult(true);
            }
        };

        conexao.Send([.. Quadro(1, 0, 0), .. Quadro(2, 0, 0)]);
        // The pauses make it likely that the two halves of frame 3, split after byte 5, reach the
        // driver in separate reads.
        Thread.Sleep(300);
        var partido = Quadro(3, 0, 0);
        conexao.Send(partido[..5]);
        Thread.Sleep(300);
        conexao.Send(partido[5..]);

        Esperar(tres);
        // The numbers are sorted, so the check does not depend on the order in which the handler
        // received them.
        Assert.Equal(new byte[] { 1, 2, 3 }, numeros.OrderBy(n => n));
    }

    [Fact]
    public void ServidorQueFechaAConexaoAvisaEOProximoEnvioReconectaEEntregaDepoisDaAutenticacao()
    {
        var desconectado = new TaskCompletionSource<bool>();
        driver.OnSocketDesconectado += (s, e) => desconectado.TrySetResult(true);

        conexao.Shutdown(SocketShutdown.Both);
        conexao.Close();
        Esperar(desconectado);
        // Only after this pause does EnviarPacote find the old connection closed, so it has to
        // open a new one.
        Thread.Sleep(500); // o driver termina de fechar a conexão antiga

        driver.MsgEnvioSenior = new CydeVik.DriverCliente.Envio.M00_00Ack(42);
        Assert.True(driver.EnviarPacote());
        using var nova = servidor.AcceptSocket();
        nova.ReceiveTimeout = 5000;
        Assert.Equal(new byte[] { 1, 1 }, LerQuadro(nova)[6..8]); // M01_01
        nova.Send(Quadro(1, 1, 1, 0)); // R01_01 sem propriedades
        // The queued Ack 42 only arrives after the R01_01 reply to the new M01_01.
        Assert.Equal(new byte[] { 42, 0, 0 }, LerQuadro(nova)[4..7]);
    }

    [Fact]
    public void DepoisDeComandoDesconhecidoODriverReconectaEAutentica()
    {
        conexao.Send(Quadro(9, 9, 9)); // instrução 9, comando 9: a CydeVik não conhece

        Assert.True(servidor.Server.Poll(5_000_000, SelectMode.SelectRead), "o driver não reconectou");
        using var nova = servidor.AcceptSocket();
        nova.ReceiveTimeout = 5000;
        Assert.Equal(new byte[] { 1, 1 }, LerQuadro(nova)[6..8]); // M01_01
        // sem assinante de OnDesconectado, nenhum Nack da desconexão (que abriria uma conexão a mais para ir)
        nova.Send(Quadro(1, 1, 1, 0)); // R01_01
        Thread.Sleep(1000);
        // One second with no pending connection and no frame arriving within 200 ms shows that the
        // driver neither reconnected again nor sent a Nack.
        Assert.False(servidor.Pending(), "o driver abriu outra conexão");
        nova.ReceiveTimeout = 200;
        Assert.Throws<SocketException>(() => nova.Receive(new byte[9]));
    }

    [Fact]
    public void NacksDaRecepcaoEMensagensDaAplicacaoEmParaleloChegamCadaUmaUmaVez()
    {
        const int vezes = 3000;
        var aplicacao = new Thread(() =>
        {
            for (int i = 0; i < vezes; i++)
            {
                // The byte cast wraps i at 256, so message numbers repeat; frames are therefore
                // counted by their command byte at offset 6.
                driver.MsgEnvioSenior = new CydeVik.DriverCliente.Envio.R00_07DriveAlive((byte)i);
                driver.EnviarPacote();
            }
        });
        aplicacao.Start();
        for (int i = 0; i < vezes; i++) driver.EnviarNack(0, "N", (byte)i);
        aplicacao.Join();

        var comandos = Enumerable.Range(0, 2 * vezes).Select(_ => LerQuadro()[6]).ToList();
        // With 3000 Nacks from the test thread and 3000 DriveAlive frames from the other thread,
        // exactly 6000 whole frames must arrive, 3000 with command 7 and 3000 with command 1, none
        // lost or duplicated.
        Assert.Equal(vezes, comandos.Count(c => c == 7));
        Assert.Equal(vezes, comandos.Count(c => c == 1));
    }

    [Fact]
    public void R02_02TrazOsItensSmartCard()
    {
        var retorno = new TaskCompletionSource<RetornoAcesso>();
        driver.OnRetornoAcessoR02_02 += (s, e) => retorno.TrySetResult(e);

        // retorno, subretorno 1, tipo pessoa, 1 item (código 7, "AB"), mensagem (32), nível, faixa, biometria, revista
        conexao.Send(Quadro(5, 2, 2, [1, 1, 1, 0, 1, 0, 7, 0, 2, (byte)'A', (byte)'B',
            .. Encoding.ASCII.GetBytes("Bem-vindo".PadRight(32)), 0, 0, 0, 0]));

        var item = Assert.Single(Esperar(retorno).Resposta.ItensSmart);
        Assert.Equal(7, item.Identificador);
        Assert.Equal("AB", item.Campo);
    }

    [Fact]
    public void R01_01ComPropriedadeTruncadaTrazSoAsInteiras()
    {
        var autenticado = new TaskCompletionSource<AutenticadoSucesso>();
        driver.OnAutenticadoSucessoR01_01 += (s, e) => autenticado.TrySetResult(e);

        // 2 propriedades: "A"="1" e "B" com valor de 50 bytes de que chegam 3
        conexao.Send(Quadro(2, 1, 1, [2, 1, (byte)'A', 0, 1, (byte)'1', 1, (byte)'B', 0, 50, 1, 2, 3]));

        var propriedade = Assert.Single(Esperar(autenticado).Propriedades);
        Assert.Equal("1", propriedade.Valor);
    }
}
