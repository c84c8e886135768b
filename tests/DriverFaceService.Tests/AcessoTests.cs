using Xunit;

namespace DriverFaceService.Tests;

/// <summary>Acesso no leitor (TIPO 7) -> M02_02 ao Senior -> resposta ao leitor e M02_01.</summary>
public class AcessoTests
{
    [Fact]
    public void AcessoNegadoELiberadoChegamAoLeitorEOM02_01AoSenior()
    {
        using var e = new Execucao();
        e.ConectarLeitor();
        // Access is only typed after the reader has printed this settime reply, so the connection
        // setup has reached the reader first.
        e.Leitor.Esperar(@"-> \{""ret"":""settime""");

        e.Leitor.Digitar("acesso 1001");
        e.Senior.Esperar(@"<- M02_02RequisicaoAcesso .*leitor=3 .*feriado=0 cartao=1001");
        e.Leitor.Esperar("Acesso negado: Cracha nao encontrado");
        e.Senior.Esperar(@"<- M02_01NotificaAcesso .*leitor=3 .*online=1 cartao=1001 tipoEvento=17 ");

        // A holiday row for today on reader 1 makes the next M02_02 carry feriado=1 instead of
        // feriado=0.
        SessaoLeitorTests.NaBase(e, $"INSERT INTO Feriados (idLeitorFacial, data) VALUES (1, '{DateTime.Now:yyyyMMdd}')");
        // Card 1001 is sent to reader 1, and the reader has to confirm it as enrollid 1001 before
        // the second access is liberated for the same card.
        e.Senior.Digitar("cartoes 1 0 1001");
        e.Leitor.Esperar(@"-> \{""ret"":""setuserinfo"",""result"":true,""enrollid"":1001");
        e.Leitor.Digitar("acesso 1001");
        e.Senior.Esperar(@"<- M02_02RequisicaoAcesso .*leitor=3 .*feriado=1 cartao=1001");
        e.Leitor.Esperar("Acesso liberado: Ana Souza");
        e.Senior.Esperar(@"<- M02_01NotificaAcesso .*leitor=3 .*online=1 cartao=1001 tipoEvento=1 ");
    }

    [Fact]
    public void SemRespostaDoSeniorOLeitorRecebeARespostaOfflineEOSeniorUmM02_01Offline()
    {
        using var e = new Execucao();
        e.ConectarLeitor();
        e.Leitor.Esperar(@"-> \{""ret"":""settime""");
        e.Senior.Digitar("silencio");
        e.Senior.Esperar("M02_02 sem resposta");

        e.Leitor.Digitar("acesso 1001");
        e.Senior.Esperar(@"<- M02_02RequisicaoAcesso .*cartao=1001");
        e.Leitor.Esperar("Acesso respondido offline pelo driver");
        e.Senior.Esperar(@"<- M02_01NotificaAcesso .*leitor=3 .*online=0 cartao=1001 ");
    }
}
