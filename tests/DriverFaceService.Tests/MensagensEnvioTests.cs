/*
 * Checks the bytes of the messages the driver sends to the Senior. A theory builds each listed
 * message twice and requires GetArrayBytes and Escrever, called repeatedly and in mixed order, to
 * keep returning the bytes of a fresh Escrever, so neither call changes the message. Two facts pin
 * specific fields: the R06_09 instruction and command bytes, and the ten-byte vehicle plate field.
 */
using System.Text;
using CydeVik.DriverCliente.Envio;
using CydeVik.Entidades;
using Xunit;

namespace DriverFaceService.Tests;

/// <summary>Mensagens que o driver envia ao Senior (CydeVik Envio): os bytes que escrevem e os que enumeram.</summary>
public class MensagensEnvioTests
{
    /// <summary>
    /// placa defaults to null so M02_02 can be built both with and without a plate.
    /// </summary>
    private static RequisicaoAcesso Requisicao(string placa = null) => new RequisicaoAcesso
    {
        Leitor = 3, Data = new DateTime(2026, 12, 11, 10, 0, 0), Gmt = -180, Cartao = 1001, Pessoa = "1", placaVeiculo = placa,
    };

    /// <summary>
    /// Every name must have a case in Criar; "R06_09" falls to the default arm.
    /// </summary>
    public static TheoryData<string> Mensagens => new()
    {
        "M00_00", "M00_01", "M01_01", "M01_02", "M02_01", "M02_02", "M02_05", "M03_04", "M04_04", "R06_08", "R06_09",
    };

    private static MsgEnvioSenior Criar(string nome) => nome switch
    {
        "M00_00" => new M00_00Ack(1),
        "M00_01" => new M00_01Nack(0, 1, "Erro"),
        "M01_01" => new M01_01Autenticacao(1, 5, Encoding.ASCII.GetBytes("CERT")),
        "M01_02" => new M01_02SolicitaDispositivos(2),
        "M02_01" => new M02_01NotificaAcesso(3, new NotificacaoAcesso
        {
            Leitor = 3, Data = new DateTime(2026, 12, 11, 10, 0, 0), Gmt = -180, Cartao = 1001, VehicleCard = 77,
            PlacaVeiculo = "ABC1234", personId = "1",
        }),
        "M02_02" => new M02_02RequisicaoAcesso(4, Requisicao("ABC1234")),
        "M03_04" => new M03_04NotificaEvento(5, new NotificaEvento { Dispositivo = 1, Data = new DateTime(2026, 12, 11, 10, 0, 0), Gmt = -180, Online = 1, TipoEvento = 2 }),
        "M02_05" => new M02_05RequisicaoNaoValidaCartao(4, Requisicao()),
        "M04_04" => new M04_04SolicitaDataHora(5),
        "R06_08" => new R06_08_Digital_Input_Status(6, [new StatusSaidaDigital { Dispositivo = 1, Status = 1 }]),
        _ => new R06_09InformacaoesColeta(7, 1, 300, 2),
    };

    [Theory]
    [MemberData(nameof(Mensagens))]
    public void EnumerarEEscreverDuasVezesDaoOsMesmosBytes(string nome)
    {
        // The expected bytes come from a separate instance, so calls on mensagem cannot shape the
        // reference they are compared with.
        var esperado = Criar(nome).Escrever();
        var mensagem = Criar(nome);

        Assert.Equal(esperado, mensagem.GetArrayBytes());
        Assert.Equal(esperado, mensagem.GetArrayBytes());
        Assert.Equal(esperado, mensagem.Escrever());
        Assert.Equal(esperado, mensagem.Escrever());
        Assert.Equal(esperado, mensagem.GetArrayBytes());
    }

    [Fact]
    public void R06_09SaiComInstrucao6Comando9()
    {
        // The range [5..7] covers bytes 5 and 6.
        Assert.Equal(new byte[] { 6, 9 }, new R06_09InformacaoesColeta(1, 1, 0, 0).Escrever()[5..7]);
    }

    [Fact]
    public void PlacaDoVeiculoOcupaOsDezBytesDoCampo()
    {
        var semPlaca = new M02_02RequisicaoAcesso(1, Requisicao()).Escrever();
        var comPlaca = new M02_02RequisicaoAcesso(1, Requisicao("ABC1234")).Escrever();

        // Equal lengths show that a missing plate still takes up the field. "ABC1234" has seven
        // characters, so it is left-padded with three '0' to "000ABC1234".
        Assert.Equal(semPlaca.Length, comPlaca.Length);
        Assert.Equal("000ABC1234", Encoding.ASCII.GetString(comPlaca[^10..]));
    }
}
