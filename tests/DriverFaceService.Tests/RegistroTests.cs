/*
 * Checks that AcessaRegistro.VerificaRegistro reads the registry text file named by
 * REGISTRO_BRIMENO. The constructor gives each test a fresh temp file and points the variable at
 * it; Dispose restores the previous value and deletes the file. One test writes every key under
 * the driver section and checks each typed value, and the other writes only another section and
 * expects null.
 */
using RegistroDriverFace;
using Xunit;

namespace DriverFaceService.Tests
{
    // Configurações lidas pelo stand-in do registro (arquivo indicado por REGISTRO_BRIMENO)
    public class RegistroTests : IDisposable
    {
        private readonly string anterior = Environment.GetEnvironmentVariable("REGISTRO_BRIMENO");
        /// <summary>
        /// GetTempFileName creates an empty file, and each test overwrites it.
        /// </summary>
        private readonly string arquivo = Path.GetTempFileName();

        public RegistroTests()
        {
            Environment.SetEnvironmentVariable("REGISTRO_BRIMENO", arquivo);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("REGISTRO_BRIMENO", anterior);
            File.Delete(arquivo);
        }

        [Fact]
        public void VerificaRegistro_LeAChaveDoDriver()
        {
            File.WriteAllLines(arquivo, new[]
            {
                @"[HKEY_LOCAL_MACHINE\Software\Brimeno\DriverFacialBrimenoXT]",
                "Projeto=1", "CaminhoInstalacao=/opt/driver", "IpServidorSenior=127.0.0.1",
                "PortaServidorSenior=7790", "PortaComunicacaoSenior=7791", "CodigoDriverSenior=12",
                "CaminhoCertificado=/opt/driver/cert.txt", "PortaLeitor=7800", "LogMesesApagar=3", "LogCaminho=/opt/driver/log"
            });

            var registro = AcessaRegistro.VerificaRegistro("Brimeno");

            Assert.Equal(1, registro.Projeto);
            Assert.Equal("/opt/driver", registro.CaminhoInstalacao);
            Assert.Equal("127.0.0.1", registro.IpServidorSenior);
            Assert.Equal(7790, registro.PortaServidorSenior);
            Assert.Equal(7791, registro.PortaComunicacaoSenior);
            Assert.Equal(12, registro.CodigoDriverSenior);
            Assert.Equal("/opt/driver/cert.txt", registro.CaminhoCertificado);
            // PortaLeitor is read through Valor, unlike the plain integer fields.
            Assert.Equal(7800, registro.PortaLeitor.Valor);
            Assert.Equal(3, registro.LogMesesApagar);
            Assert.Equal("/opt/driver/log", registro.LogCaminho);
        }

        [Fact]
        public void VerificaRegistro_SemAChaveDoDriver_RetornaNull()
        {
            // The key sits under a different section, so the result is null rather than a partly
            // filled object.
            File.WriteAllLines(arquivo, new[] { @"[HKEY_LOCAL_MACHINE\Software\Brimeno\OutroSistema]", "CaminhoInstalacao=/opt/driver" });

            Assert.Null(AcessaRegistro.VerificaRegistro("Brimeno"));
        }
    }
}
