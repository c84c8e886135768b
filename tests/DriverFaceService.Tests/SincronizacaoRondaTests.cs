using Xunit;

namespace DriverFaceService.Tests;

public class SincronizacaoRondaTests
{
    /// <summary>
    /// Com a pessoa gravada no leitor (lista de cartões), a data da foto sem mudança no Senior Ronda não envia
    /// nada; mudada, a sincronização seguinte põe a face na fila do leitor e o leitor recebe o usuário de novo.
    /// </summary>
    [Fact]
    public void DataDaFotoMudadaNoRonda_ReenviaUsuarioAoLeitor()
    {
        using var e = new Execucao(iniciarServico: false);
        // The interval is appended before the service starts so it takes effect, which is why the
        // run is created with the service stopped.
        File.AppendAllText(e.Pasta + "registro.txt", "\nIntervaloSincronizacaoRonda=1");
        e.IniciarServico();
        e.ConectarLeitor();
        e.Senior.Digitar("cartoes 1 0 1001");
        e.Senior.Esperar("-> M05_03ListaCartoes");
        e.Leitor.Esperar(@"-> .*""ret"":""setuserinfo"".*""enrollid"":1001");
        // Two polls are awaited so at least one whole sync pass runs after the user reached the
        // reader.
        e.Senior.Esperar("HTTP GET /servlet/pessoas/data");
        e.Senior.Esperar("HTTP GET /servlet/pessoas/data");

        e.Leitor.Digitar("usuarios");
        e.Leitor.Esperar("1 usuários");
        e.Senior.Esperar("HTTP GET /servlet/pessoas/data");
        e.Senior.Esperar("HTTP GET /servlet/pessoas/data");
        // An unchanged photo date must not have sent the user again.
        Assert.False(e.Leitor.Houve(@"""cmd"":""setuserinfo"""));

        e.Senior.Digitar("datafoto 1");
        e.Leitor.Esperar(@"<- .*""cmd"":""setuserinfo"".*""enrollid"":1001");
    }
}
