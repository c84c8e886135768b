/*
 * Checks that Manager.ConectarDriver connects to the Senior address given in the registry file and
 * sends the M01_01 authentication frame. A loopback listener plays the Senior, and a registry file
 * in a temp folder points at it through REGISTRO_BRIMENO. Dispose restores that variable.
 */
using System.Net;
using System.Net.Sockets;
using DriverFaceBrimeno.Controller;
using Xunit;

namespace DriverFaceService.Tests
{
    public class ManagerTests : IDisposable
    {
        /// <summary>
        /// Environment variables are process-wide, so the previous value is kept and restored for
        /// other tests.
        /// </summary>
        private readonly string anterior = Environment.GetEnvironmentVariable("REGISTRO_BRIMENO");
        private readonly string pasta = Directory.CreateTempSubdirectory().FullName;

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("REGISTRO_BRIMENO", anterior);
            try { Directory.Delete(pasta, true); } catch (IOException) { } // o driver ainda pode estar gravando seus logs ali
        }

        [Fact]
        public void ConectarDriver_EnviaM01_01ComCodigoDoDriverECertificado()
        {
            var senior = new TcpListener(IPAddress.Loopback, 0);
            senior.Start();
            var certificado = Path.Combine(pasta, "certificado.txt");
            File.WriteAllText(certificado, "CERTIFICADO-DE-TESTE");
            var registro = Path.Combine(pasta, "registro.txt");
            File.WriteAllLines(registro, new[]
            {
                @"[HKEY_LOCAL_MACHINE\Software\Brimeno\DriverFacialBrimenoXT]",
                "CaminhoInstalacao=" + pasta + "/", "IpServidorSenior=127.0.0.1",
                "PortaServidorSenior=" + ((IPEndPoint)senior.LocalEndpoint).Port,
                "CodigoDriverSenior=321", "CaminhoCertificado=" + certificado
            });
            Environment.SetEnvironmentVariable("REGISTRO_BRIMENO", registro);

            // The listener's backlog completes the connection, so the test can accept it after
            // ConectarDriver returns.
            Assert.True(new Manager().ConectarDriver(1));

            using var conexao = senior.AcceptTcpClient();
            senior.Stop();
            var stream = conexao.GetStream();
            stream.ReadTimeout = 5000;
            var tamanho = new byte[4];
            stream.ReadExactly(tamanho);
            // The first four bytes are the big-endian total length, which counts themselves; a
            // length of 20 therefore leaves 16 bytes to read.
            var pacote = new byte[(tamanho[0] << 24 | tamanho[1] << 16 | tamanho[2] << 8 | tamanho[3]) - 4];
            stream.ReadExactly(pacote);
            // pacote starts at frame byte 4 (number, protocol, instruction, command), so
            // pacote[2..4] holds instruction and command, expected to be 1 and 1.
            Assert.Equal(new byte[] { 1, 1 }, pacote[2..4]);
            // The driver code is two big-endian bytes after the two-byte header size: 321 is sent
            // as 1, 65. The certificate bytes follow.
            Assert.Equal(321, pacote[6] << 8 | pacote[7]);
            Assert.Equal(File.ReadAllBytes(certificado), pacote[8..]);
        }
    }
}
