/*
 * Entry point of the Windows service. It checks the registry configuration through AcessaRegistro.
 * Only when that succeeds and the process was started with /start as its first argument does it
 * build and run the host that hosts Worker.
 */
using DriverFace;
using RegistroDriverFace;

using DriverFaceService.Servico;

namespace DriverFaceService
{
    public class Program
    {
        public static void Main(string[] args)
        {
            RegistroDriverFace.RegistroConf reg = AcessaRegistro.VerificaRegistro("Brimeno");
            // A null configuration stops startup and records the reason in the general error log.
            // Without /start, Main returns silently.
            if (reg != null)
            {
                if ((args.Length >= 1) && (args[0] == "/start"))
                {
                    CreateHostBuilderWin(args).Build().Run();
                }
            }
            else
            {
                Utils.Erro("O DriverFace não pôde iniciar por problemas na leitura dos registros do Windows.");
            }
        }

        /// <summary>
        /// Criando o serviço de rodagem em plataforma Windows 
        /// (esse é o único serviço que deverá criar e utilizar)
        /// </summary>
        public static IHostBuilder CreateHostBuilderWin(string[] args)
        {
            return Host.CreateDefaultBuilder(args).UseWindowsService()
                .ConfigureServices((hostContext, services) =>
                {
                    services.AddHostedService<Worker>();
                });
        }
    }
}
