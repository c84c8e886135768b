using Xunit;

namespace DriverFaceService.Tests;

/// <summary>O leitor que envia reg é achado pelo endereço, configurado e anunciado ao Senior; ao cair, o Senior sabe.</summary>
public class SessaoLeitorTests
{
    /// <summary>Executa um comando na base do serviço da execução (o caminho que o código monta).</summary>
    public static void NaBase(Execucao e, string sql)
    {
        // Same path as Execucao.CriarBase, backslashes included.
        using var conexao = new System.Data.SQLite.SQLiteConnection("Data Source=" + e.Pasta + @"\DB\DriverFaceBrimeno.db");
        conexao.Open();
        using var comando = conexao.CreateCommand();
        comando.CommandText = sql;
        comando.ExecuteNonQuery();
    }

    [Fact]
    public void RegRecebeRetRegHoraConfiguracoesEComandosPendentes_SeniorSabeOnlineEOffline()
    {
        using var e = new Execucao();
        // This is inserted before the reader connects, so it is pending at reg. It is expected
        // below as deleteuser for enrollid 1001.
        NaBase(e, "INSERT INTO Comandos (idLeitorFacial, IdTipoFacial, idUsuario) VALUES (1, 2, 1001)");

        e.ConectarLeitor();
        // Esperar consumes lines, so these replies must arrive in this order.
        e.Leitor.Esperar(@"<- \{""ret"":""reg"",""result"":true");
        e.Leitor.Esperar(@"<- \{""cmd"":""settime""");
        e.Leitor.Esperar(@"<- \{""cmd"":""setdevlock""");
        e.Leitor.Esperar(@"<- \{""cmd"":""setdevinfo"",""server_verify"":2");
        e.Leitor.Esperar(@"<- \{""cmd"":""deleteuser"",""enrollid"":1001");

        e.Leitor.Digitar("sair");
        // tipoEvento 3 follows the reader leaving, where connecting gave 2.
        e.Senior.Esperar(@"<- M03_04NotificaEvento .*dispositivo=1 .*tipoEvento=3");
    }

    [Fact]
    public void RetDesconhecidoNaoDerrubaOLeitor_SendUserDeCartaoIlegivelNaoRecebeOk()
    {
        using var e = new Execucao();
        var recebidas = new System.Collections.Concurrent.BlockingCollection<string>();
        using var leitor = ConectarComReg(e.PortaLeitor, recebidas);
        // The wait for online happens before anything else is sent.
        e.Senior.Esperar(@"<- M03_04NotificaEvento .*dispositivo=1 .*tipoEvento=2");

        leitor.Send(@"{""ret"":""comandonovo"",""result"":true}");
        leitor.Send(@"{""cmd"":""senduser"",""enrollid"":1001,""name"":""Ana"",""backupnum"":11,""record"":8106606}");
        // An ok to this senduser shows the session survived the unknown ret.
        Assert.True(SendUserOk(recebidas), "o leitor caiu com o ret desconhecido");

        // enrollid como texto: o cartão não é lido, e o leitor não recebe a confirmação
        leitor.Send(@"{""cmd"":""senduser"",""enrollid"":""1002"",""name"":""Bia"",""backupnum"":11,""record"":8106607}");
        e.Senior.Esperar(@"<- M03_04NotificaEvento .*dispositivo=1 .*tipoEvento=3");
        // False once no message arrives within 3 s.
        Assert.False(SendUserOk(recebidas), "o cartão perdido foi confirmado ao leitor");
    }

    /// <summary>
    /// Conecta e envia reg, e conecta de novo se o driver não responde, como o leitor faz: na WebSocketSharp sobre .NET,
    /// uma mensagem que chega antes do fim do OnOpen do servidor derruba a sessão.
    /// </summary>
    private static WebSocketSharp.WebSocket ConectarComReg(int porta, System.Collections.Concurrent.BlockingCollection<string> recebidas)
    {
        for (var tentativa = 1; ; tentativa++)
        {
            var leitor = new WebSocketSharp.WebSocket($"ws://127.0.0.1:{porta}/pub/chat");
            leitor.OnMessage += (_, m) => recebidas.Add(m.Data);
            leitor.Connect();
            leitor.Send(@"{""cmd"":""reg"",""sn"":""LEITOR01"",""devinfo"":{""firmware"":""1.0""}}");
            // TryTake consumes the reply to reg. After the third attempt the socket is returned
            // even without a reply.
            if (recebidas.TryTake(out _, 5000) || tentativa == 3) return leitor;
            ((IDisposable)leitor).Dispose();
        }
    }

    private static bool SendUserOk(System.Collections.Concurrent.BlockingCollection<string> recebidas)
    {
        while (recebidas.TryTake(out var mensagem, 3000))
            if (mensagem.StartsWith(@"{""ret"":""senduser"",""result"":true")) return true;
        return false;
    }
}
