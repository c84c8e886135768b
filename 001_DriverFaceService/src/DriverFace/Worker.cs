using DriverFaceService.Servico.Online;
using DriverFaceService.Servico;

namespace DriverFace
{
    /// <summary>
    /// Hosted service that only starts the reader state machine on its own thread. ExecuteAsync
    /// returns as soon as that thread is started.
    /// </summary>
    public class Worker : BackgroundService
    {
        private readonly ILogger<Worker> _logger;
        private Thread rodaControle;

        public Worker(ILogger<Worker> logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Método que inicia a Thread da máquina de estados dos leitores
        /// </summary>
        /// <param name="stoppingToken">Parâmetro que checa se é necessário interromper a thread</param>
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            try
            {
                // These catch blocks only see errors raised while the thread is created or
                // started. Exceptions thrown later inside IniciarMaquina happen on that thread and
                // never reach them.
                rodaControle = new Thread(OnlineControllerFace.GetInstance().IniciarMaquina);
                rodaControle.Name = "DriverFacial - Máquina de Estados";
                rodaControle.Start();
            }
            catch (System.Data.SqlClient.SqlException err)
            {
                Utils.Erro(err);
                Utils.Erro(new Exception("Driver Reiniciado"));
                Environment.Exit(1); // Código de saída 1 indica erro
            }
            catch (TaskCanceledException)
            {
                Utils.Erro("Serviço foi finalizado", "Geral");
                Utils.Erro(new Exception("Driver Reiniciado"));
                Environment.Exit(1); // Código de saída 1 indica erro
            }
            catch (Exception err)
            {
                Utils.Erro(err);
                Utils.Erro(new Exception("Driver Reiniciado"));
                Environment.Exit(1); // Código de saída 1 indica erro
            }
        }
    }
}
