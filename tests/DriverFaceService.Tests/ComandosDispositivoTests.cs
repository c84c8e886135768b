using System.Data.SQLite;
using System.Globalization;
using System.Text.RegularExpressions;
using Xunit;

namespace DriverFaceService.Tests;

/// <summary>
/// Comandos do Senior aos dispositivos numa execução como o README descreve: o stand-in do Senior
/// digita o comando, o serviço o trata e o stand-in do leitor (dispositivo 1, TIPO 7, GMT -180) recebe o que lhe cabe.
/// Os números das mensagens digitadas no Senior começam em 1.
/// </summary>
public class ComandosDispositivoTests
{
    /// <summary>Conecta o leitor e espera o fim da configuração que o serviço manda na conexão.</summary>
    private static void Conectar(Execucao e, string serial = "LEITOR01")
    {
        e.ConectarLeitor(serial);
        // Waiting for setdevinfo keeps later expectations from matching lines of the connect-time
        // setup.
        e.Leitor.Esperar(@"-> \{""ret"":""setdevinfo""");
    }

    private static long Contar(Execucao e, string consulta)
    {
        // Each count opens its own connection, so it sees whatever the service has written up to
        // that moment.
        using var conexao = new SQLiteConnection("Data Source=" + e.Pasta + @"\DB\DriverFaceBrimeno.db");
        conexao.Open();
        using var comando = new SQLiteCommand(consulta, conexao);
        return Convert.ToInt64(comando.ExecuteScalar());
    }

    [Fact]
    public void BloqueiaEDesbloqueiaLeitor_NackParaDispositivoOfflineOuDesconhecido()
    {
        using var e = new Execucao();
        // Device 1 exists but no reader is connected yet, so the Nack says not connected. Device 9
        // below is unknown to the driver.
        e.Senior.Digitar("bloqueia 1");
        e.Senior.Esperar("<- M00_01Nack n=1 descricao=Equipamento não conectado");
        Conectar(e);
        e.Senior.Digitar("bloqueia 1");
        e.Leitor.Esperar(@"<- \{""cmd"":""disabledevice""");
        e.Senior.Esperar("<- M00_00Ack n=2 ");
        e.Senior.Digitar("desbloqueia 1");
        e.Leitor.Esperar(@"<- \{""cmd"":""enabledevice""");
        e.Senior.Esperar("<- M00_00Ack n=3 ");
        e.Senior.Digitar("desbloqueia 9");
        e.Senior.Esperar("<- M00_01Nack n=4 descricao=Equipamento não encontrado no Driver");
    }

    [Fact]
    public void EmergenciaAbrePortaAteDesativarELiberaAbreUmaVez()
    {
        using var e = new Execucao();
        Conectar(e);
        e.Senior.Digitar("emergencia 1");
        e.Leitor.Esperar(@"<- \{""cmd"":""setdevinfo"",""server_verify"":0");
        e.Leitor.Esperar(@"<- \{""cmd"":""opendoor""");
        e.Senior.Esperar("<- M00_00Ack n=1 ");
        // Two more opendoor within 5 s each show that the emergency keeps reopening the door on a
        // timer.
        e.Leitor.Esperar(@"<- \{""cmd"":""opendoor""", 5);
        e.Leitor.Esperar(@"<- \{""cmd"":""opendoor""", 5);
        // A second emergency while one is already active still gets an Ack.
        e.Senior.Digitar("emergencia 1");
        e.Senior.Esperar("<- M00_00Ack n=2 ");
        e.Senior.Digitar("fimemergencia 1");
        e.Leitor.Esperar(@"<- \{""cmd"":""setdevinfo"",""server_verify"":2");
        e.Senior.Esperar("<- M00_00Ack n=3 ");
        // 1.5 s is longer than one 1.3 s period, so a timer left running would have sent another
        // opendoor.
        Thread.Sleep(1500);
        Assert.False(e.Leitor.Houve("opendoor"), "a porta continuou abrindo depois do fim da emergência");
        // ativada de novo, abre no ritmo de um só temporizador (1,3 s), e não também no das ativações anteriores
        e.Senior.Digitar("emergencia 1");
        e.Senior.Esperar("<- M00_00Ack n=4 ");
        // 2.8 s covers two 1.3 s periods plus some slack.
        Thread.Sleep(2800);
        Assert.InRange(e.Leitor.Quantas(@"<- \{""cmd"":""opendoor"""), 1, 5);
        e.Senior.Digitar("fimemergencia 1");
        e.Leitor.Esperar(@"<- \{""cmd"":""setdevinfo"",""server_verify"":2");
        e.Senior.Esperar("<- M00_00Ack n=5 ");
        e.Senior.Digitar("libera 1");
        e.Leitor.Esperar(@"<- \{""cmd"":""opendoor""");
        e.Senior.Esperar("<- M00_00Ack n=6 ");
    }

    [Fact]
    public void DataHoraDoSeniorVaiAoLeitorComOGmtDoDispositivo()
    {
        using var e = new Execucao();
        Conectar(e);
        e.Senior.Digitar("datahora 1");
        e.Senior.Esperar("<- M04_04SolicitaDataHora n=1");
        var settime = e.Leitor.Esperar(@"<- \{""cmd"":""settime""");
        var hora = DateTime.ParseExact(Regex.Match(settime, @"""cloudtime"":""([^""]+)""").Groups[1].Value, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        // With GMT -180 minutes, cloudtime must be UTC minus 3 h, within 10 s; for example, 15:00
        // UTC gives 12:00:00.
        Assert.InRange((hora - DateTime.UtcNow.AddMinutes(-180)).TotalSeconds, -10, 10);
    }

    [Fact]
    public void StatusTrazSerialFirmwareECapacidadesDoLeitor_NackParaLeitorDesconectado()
    {
        using var e = new Execucao();
        e.Senior.Digitar("status 1");
        e.Senior.Esperar("<- M00_01Nack n=1 descricao=Equipamento não conectado");
        Conectar(e, "SERIE09");
        e.Senior.Digitar("status 1");
        // Dots and brackets are escaped because Esperar takes a regular expression.
        e.Senior.Esperar(@"<- R06_01StatusDispositivo n=2 status=\[Numero de serie: SERIE09; Versao Firmware: LeitorFacialStandIn 1\.0; Capacidade de usuarios: 1000; Capacidade de faces: 1000\]");
    }

    [Fact]
    public void FeriadosGuardadosMarcamARequisicaoDeAcessoEExcluidosNao()
    {
        using var e = new Execucao();
        Conectar(e);
        // Today plus one future date gives two rows; today's date makes the next request carry
        // feriado=1.
        e.Senior.Digitar($"feriados 1 {DateTime.Now:yyyy-MM-dd} 2030-12-25");
        e.Senior.Esperar("<- M00_00Ack n=1 ");
        Assert.Equal(2, Contar(e, "SELECT COUNT(*) FROM Feriados WHERE idLeitorFacial = 1"));
        e.Leitor.Digitar("acesso 1001");
        e.Senior.Esperar(@"<- M02_02RequisicaoAcesso .* feriado=1 cartao=1001");
        // The access outcome does not matter here; only the feriado flag is checked.
        e.Leitor.Esperar("Acesso (liberado|negado|respondido)");
        e.Senior.Digitar("excluiferiados 1");
        e.Senior.Esperar("<- M00_00Ack n=2 ");
        // Counting every row works because device 1 is the only device in this run.
        Assert.Equal(0, Contar(e, "SELECT COUNT(*) FROM Feriados"));
        e.Leitor.Digitar("acesso 1001");
        e.Senior.Esperar(@"<- M02_02RequisicaoAcesso .* feriado=0 cartao=1001");
    }

    [Fact]
    public void ListaDeDispositivosAtualizaIncluiEExcluiLeitores()
    {
        using var e = new Execucao();
        // excluído sem estar conectado: sai também da lista do serviço, e o Senior recebe o Ack
        e.Senior.Digitar("excluidispositivos 1");
        e.Senior.Esperar("<- M00_00Ack n=1 ");
        e.Senior.Digitar("bloqueia 1");
        e.Senior.Esperar("<- M00_01Nack n=2 descricao=Equipamento não encontrado no Driver");
        // Sending the device list again puts device 1 back in the service's list before the reader
        // connects.
        e.Senior.Digitar("dispositivos 1");
        e.Senior.Esperar("<- M00_00Ack n=3 ");
        Conectar(e);
        e.Senior.Digitar("dispositivos 1");
        // Captures the hex frame the service logs, so it can be replayed below with one field
        // changed.
        var quadro = Regex.Match(e.Senior.Esperar("-> M05_33AtualizaListaDispositivo n=4 "), "[0-9A-F]+$").Value;
        e.Senior.Esperar("<- M00_00Ack n=4 ");
        // o mesmo quadro com o GMT do dispositivo 1 (-180, logo depois do IP 127.0.0.1) trocado por 60
        e.Senior.Digitar("hex " + quadro.Replace("2E31FF4C", "2E31003C"));
        // FF4C is -180 as a signed 16-bit value and 003C is 60. Keeping 2E31 in the match limits
        // the swap to the field right after the IP. The replay reuses number 4, so its Ack is n=4
        // again.
        e.Senior.Esperar("<- M00_00Ack n=4 ");
        Assert.Equal(1, Contar(e, "SELECT COUNT(*) FROM LeitorFacial WHERE IdLeitorFacial = 1 AND Gmt = 60"));
        // Excluding a reader that is connected also disconnects it.
        e.Senior.Digitar("excluidispositivos 1");
        e.Leitor.Esperar("Desconectado do driver");
        e.Senior.Esperar("<- M00_00Ack n=5 ");
        Assert.Equal(0, Contar(e, "SELECT COUNT(*) FROM LeitorFacial"));
        e.Senior.Digitar("dispositivos 1");
        e.Senior.Esperar("<- M00_00Ack n=6 ");
        // Resending the list restores device 1 with its original GMT of -180.
        Assert.Equal(1, Contar(e, "SELECT COUNT(*) FROM LeitorFacial WHERE IdLeitorFacial = 1 AND Gmt = -180"));
    }

    [Fact]
    public void AliveNackDoSeniorEMensagemNaoTratada()
    {
        using var e = new Execucao();
        e.Senior.Digitar("alive");
        e.Senior.Esperar("<- R00_07DriveAlive n=1");
        // R00_01 (n=7) com o texto "ABCD" e retorno 10: só registrado no log de comunicação
        e.Senior.Digitar("hex 00000010 07 00 01 0009 0004 41424344 0A");
        // M06_07 (desabilita saída), que a CydeVik decodifica e o serviço não assina
        e.Senior.Digitar("hex 0000000D 08 06 07 0009 00000001");
        // Sizes count the whole frame. 0x10 = 16 is 9 header bytes plus a 2-byte length, 4 text
        // bytes and 1 retorno. 0x0D = 13 is 9 plus the 4-byte device. The M06_07 is message 8, so
        // the Nack carries n=8.
        e.Senior.Esperar("<- M00_01Nack n=8 descricao=Comando não implementado no Driver.");
        var log = Directory.GetFiles(e.Pasta, "*logInfo_Comunicacao.txt", SearchOption.AllDirectories).Single();
        // Polls for up to 50 × 100 ms = 5 s, because the log line may land after the Nack.
        for (int i = 0; i < 50 && !File.ReadAllText(log).Contains("Mensagem recebida da Senior: ABCD"); i++) Thread.Sleep(100);
        Assert.Contains("Mensagem recebida da Senior: ABCD", File.ReadAllText(log));
        // mensagens sem conteúdo (M02_03, M04_01, M05_01 a M05_06, M05_09, M05_32): descartadas, o serviço segue
        foreach (var comando in new[] { "02 03", "04 01", "05 01", "05 02", "05 03", "05 04", "05 05", "05 06", "05 09", "05 20" })
            e.Senior.Digitar($"hex 00000009 0A {comando} 0009");
        // An alive answered at the end shows the service kept running after the empty messages.
        e.Senior.Digitar("alive");
        e.Senior.Esperar("<- R00_07DriveAlive n=");
    }
}
