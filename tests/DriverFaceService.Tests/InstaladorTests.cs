/*
 * Runs the InstaladorServicoXT program with "install" and a temp folder, then reads the batch
 * files it writes. The install script must create the service with DriverFaceService.exe /start
 * and automatic start and set a failure action; the uninstall script must delete the service.
 */
using System.Diagnostics;
using System.Text;
using Xunit;

namespace DriverFaceService.Tests;

public class InstaladorTests
{
    [Fact]
    public void InstallEscreveOsBatsQueCriamEApagamOServico()
    {
        var pasta = Path.Combine(Path.GetTempPath(), "instalador-" + Guid.NewGuid().ToString("N")) + "/";
        Directory.CreateDirectory(pasta);
        var dll = Path.Combine(AppContext.BaseDirectory, "InstaladorServicoXT.dll");
        var processo = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" install \"{pasta}\"") { RedirectStandardOutput = true });
        // Reading all of stdout before WaitForExit keeps the child from blocking on a full
        // redirected pipe.
        processo.StandardOutput.ReadToEnd();
        processo.WaitForExit();

        // Fora do Windows as barras invertidas do destino fazem parte do nome do arquivo.
        var destino = pasta + "Servico\\";
        // Code page 1252 is only available on .NET after this provider is registered.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        var instalador = File.ReadAllLines(destino + "\\InstallerService.bat", Encoding.GetEncoding(1252));
        Assert.Contains("sc.exe create DriverFacialBrimeno_RondaSeniorXT binPath= \"" + destino + "DriverFaceService.exe /start\" start= auto", instalador);
        Assert.Contains(instalador, l => l.StartsWith("sc failure DriverFacialBrimeno_RondaSeniorXT"));
        Assert.Contains("sc.exe delete DriverFacialBrimeno_RondaSeniorXT", File.ReadAllLines(destino + "UninstallerService.bat"));
        Directory.Delete(pasta, true);
    }
}
