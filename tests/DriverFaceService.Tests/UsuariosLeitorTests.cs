using System.Data.SQLite;
using Xunit;

namespace DriverFaceService.Tests;

/// <summary>Usuários nos leitores: M05_03, M05_06, M05_43 e M05_44 do Senior até o leitor.</summary>
public class UsuariosLeitorTests
{
    /// <summary>
    /// Opens a new connection to the run's database for each call and joins the table name into the
    /// SQL text as it stands.
    /// </summary>
    private static long Contar(Execucao e, string tabela)
    {
        using var conexao = new SQLiteConnection("Data Source=" + e.Pasta + @"\DB\DriverFaceBrimeno.db");
        conexao.Open();
        using var comando = new SQLiteCommand("SELECT COUNT(*) FROM " + tabela, conexao);
        // SQLite returns COUNT(*) as a 64-bit integer, hence the long cast.
        return (long)comando.ExecuteScalar();
    }

    [Fact]
    public void ListaDeCartoesGuardaAsPessoasEEnviaUmUsuarioPorVezComFotoOuSoCartao()
    {
        using var e = new Execucao();
        e.ConectarLeitor();
        e.Senior.Digitar("cartoes 1 0 1001 12345678:3");
        // The waits expect a getdevcap before each of the two setuserinfo lines, so the users
        // reach the reader one per request.
        e.Senior.Esperar(@"<- M00_00Ack n=1");
        e.Leitor.Esperar(@"<- \{""cmd"":""getdevcap""\}");
        e.Leitor.Esperar(@"<- \{""cmd"":""setuserinfo"",""enrollid"":1001,.*""backupnum"":50");
        e.Leitor.Esperar(@"<- \{""cmd"":""getdevcap""\}");
        e.Leitor.Esperar(@"-> \{""ret"":""setuserinfo"",""result"":true,""enrollid"":12345678,""backupnum"":11");
        e.Leitor.Digitar("usuarios");
        e.Leitor.Esperar("2 usuários, 1 faces");
        e.Leitor.Esperar(@"1001 .* face\(");
        e.Leitor.Esperar(@"12345678 .* cartão=8106606");
        Assert.Equal(2, Contar(e, "PessoaLeitorFacial"));
        // Polls up to 50 times at 100 ms, about five seconds, while the Comandos queue drains
        // asynchronously.
        for (int i = 0; i < 50 && Contar(e, "Comandos") > 0; i++) Thread.Sleep(100);
        Assert.Equal(0, Contar(e, "Comandos"));
    }

    [Fact]
    public void FotoPequenaDoRondaVaiAoLeitor()
    {
        var fotos = Directory.CreateTempSubdirectory().FullName;
        try
        {
            using (var foto = new System.Drawing.Bitmap(64, 64))
                foto.Save(Path.Combine(fotos, "1.jpg"), System.Drawing.Imaging.ImageFormat.Jpeg);
            // Checks that the blank 64x64 JPEG really is small, between 200 and 2900 bytes, before
            // it is sent.
            Assert.InRange(new FileInfo(Path.Combine(fotos, "1.jpg")).Length, 200, 2900);
            using var e = new Execucao(argumentosSenior: "--fotos " + fotos);
            e.ConectarLeitor();
            e.Senior.Digitar("cartoes 1 0 1001");
            e.Leitor.Esperar(@"<- \{""cmd"":""setuserinfo"",""enrollid"":1001,.*""backupnum"":50");
        }
        finally
        {
            Directory.Delete(fotos, true);
        }
    }

    [Fact]
    public void ExclusaoDeCartoesRemoveUmUsuarioEDepoisTodos()
    {
        using var e = new Execucao();
        e.ConectarLeitor();
        e.Senior.Digitar("cartoes 1 1 1001 1002");
        e.Leitor.Esperar(@"-> \{""ret"":""setuserinfo"",""result"":true,""enrollid"":1002");
        e.Senior.Digitar("excluicartoes 1 1001");
        // By the Ack for message 2 the row for 1001 is already gone from the database, leaving
        // 1002, before the reader's deleteuser is awaited.
        e.Senior.Esperar(@"<- M00_00Ack n=2");
        Assert.Equal(1, Contar(e, "PessoaLeitorFacial"));
        e.Leitor.Esperar(@"<- \{""cmd"":""deleteuser"",""enrollid"":1001");
        e.Leitor.Digitar("usuarios");
        e.Leitor.Esperar("1 usuários");
        e.Leitor.Esperar("1002 .* cartão=1002");
        // With no card listed, everything is removed: the reader gets a single cleanuser rather
        // than per-user deletes.
        e.Senior.Digitar("excluicartoes 1");
        e.Senior.Esperar(@"<- M00_00Ack n=3");
        Assert.Equal(0, Contar(e, "PessoaLeitorFacial"));
        e.Leitor.Esperar(@"<- \{""cmd"":""cleanuser""\}");
        e.Leitor.Digitar("usuarios");
        e.Leitor.Esperar("0 usuários, 0 faces");
    }

    [Fact]
    public void LeitorCheioDescartaOsEnviosDaFilaEOsRetomaDaBaseQuandoUmUsuarioSai()
    {
        using var e = new Execucao();
        // A capacity of one lets 1001 fit and leaves 1002 unsent; getdevcap then reports 1 used of
        // 1. After 1001 is deleted, 1002 is sent from the database.
        e.ConectarLeitor(maximoUsuarios: 1);
        e.Senior.Digitar("cartoes 1 1 1001 1002");
        e.Leitor.Esperar(@"-> \{""ret"":""setuserinfo"",""result"":true,""enrollid"":1001");
        e.Leitor.Esperar(@"-> \{""ret"":""getdevcap"",""result"":true,""useduser"":1,""usersize"":1");
        e.Senior.Digitar("excluicartoes 1 1001");
        e.Leitor.Esperar(@"-> \{""ret"":""deleteuser"",""result"":true,""enrollid"":1001");
        e.Leitor.Esperar(@"-> \{""ret"":""setuserinfo"",""result"":true,""enrollid"":1002");
    }

    [Fact]
    public void FotoFormatadaParaOLeitorSegueAQualidadePedida()
    {
        var foto = File.ReadAllBytes(Execucao.Raiz + "stubs/SeniorStandIn/fotos/1.jpg");
        // Both calls use the same 800x800 target and differ only in quality, 10 against 95, so
        // only the encoding size should change.
        var baixa = Convert.FromBase64String(DriverFaceService.Servico.Utils.FormatarImagemPadraoLeitor(foto, 800, 800, 10L, true));
        var alta = Convert.FromBase64String(DriverFaceService.Servico.Utils.FormatarImagemPadraoLeitor(foto, 800, 800, 95L, true));
        Assert.True(baixa.Length < alta.Length, $"qualidade 10: {baixa.Length} bytes, 95: {alta.Length} bytes");
    }

    [Fact]
    public void SincronizacaoEAtualizacaoDeFotoReenviamAPessoaGuardadaEContamAsNaoGuardadas()
    {
        using var e = new Execucao();
        e.ConectarLeitor();
        e.Senior.Digitar("cartoes 1 0 1001");
        e.Leitor.Esperar(@"-> \{""ret"":""setuserinfo"",""result"":true,""enrollid"":1001,""backupnum"":50");
        e.Senior.Digitar("faces 1 1 9");
        // The faces command is answered with a Nack, yet 1001 is still sent to the reader again.
        e.Senior.Esperar(@"<- M00_01Nack n=2 descricao=Identificamos 1 cart");
        e.Leitor.Esperar(@"-> \{""ret"":""setuserinfo"",""result"":true,""enrollid"":1001,""backupnum"":50");
        // The photo date is set before the foto command, which then gets an Ack and resends 1001.
        e.Senior.Digitar("datafoto 1 2099-01-01");
        e.Senior.Digitar("foto 1 1");
        e.Senior.Esperar(@"<- M00_00Ack n=3");
        e.Leitor.Esperar(@"-> \{""ret"":""setuserinfo"",""result"":true,""enrollid"":1001,""backupnum"":50");
    }

    [Fact]
    public void ListaDeCartoesParaLeitorNaoConectadoRecebeNack()
    {
        using var e = new Execucao();
        // No reader is connected here, so the list gets a Nack and no person rows are saved.
        e.Senior.Digitar("cartoes 1 0 1001");
        e.Senior.Esperar(@"<- M00_01Nack n=1 descricao=Dispositivo offline");
        Assert.Equal(0, Contar(e, "PessoaLeitorFacial"));
    }
}
