using Xunit;

namespace DriverFaceService.Tests;

/// <summary>O leitor que envia reg é achado pelo endereço, configurado e anunciado ao Senior; ao cair, o Senior sabe.</summary>
public class SessaoLeitorTests
{
    /// <summary>Executa um comando na base do serviço da execução (o caminho que o código monta).</summary>
    public static void NaBase(Execucao e, string sql)
    {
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
        NaBase(e, "INSERT INTO Comandos (idLeitorFacial, IdTipoFacial, idUsuario) VALUES (1, 2, 1001)");

        e.ConectarLeitor();
        e.Leitor.Esperar(@"<- \{""ret"":""reg"",""result"":true");
        e.Leitor.Esperar(@"<- \{""cmd"":""settime""");
        e.Leitor.Esperar(@"<- \{""cmd"":""setdevlock""");
        e.Leitor.Esperar(@"<- \{""cmd"":""setdevinfo"",""server_verify"":2");
        e.Leitor.Esperar(@"<- \{""cmd"":""deleteuser"",""enrollid"":1001");

        e.Leitor.Digitar("sair");
        e.Senior.Esperar(@"<- M03_04NotificaEvento .*dispositivo=1 .*tipoEvento=3");
    }
}
