/*
 * Installs or removes a Windows service from the command line by writing small batch scripts that
 * call sc.exe and then running them. The first argument picks the mode. "install" stops a running
 * service, deletes the old registration, writes and runs a fresh install script, and restarts the
 * service only if it was running before. Any other value only deletes the registration and the
 * scripts. Main works out one destination folder string for all the helpers, and the state
 * ServicoRodando records (whether the service exists, whether it was running, and its controller)
 * decides what the later steps do.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.ServiceProcess;
using System.Text;

namespace InstaladorServico
{
    public class Program
    {
        /// <summary>
        /// Written into the service description by CriarBat.
        /// </summary>
        private static string versao = "1.0.03";
        /// <summary>
        /// Service name used for the ServiceController and in every sc command.
        /// </summary>
        private static string aplicacao = "DriverFacialBrimeno_RondaSeniorXT";
        
        static void Main(string[] args)
        {
            // Helpers append file names directly, so the folder needs a trailing backslash, e.g.
            // "C:\\app\\" + "UninstallerService.bat".
            string destino = Directory.GetCurrentDirectory() + "\\";

            // With no arguments nothing is done.
            if (args.Count() <= 0)
            {
                return;
            }

            bool bInstalar = args[0] == "install";

            // A non-empty second argument replaces the folder with a "Servico\\" subfolder of it,
            // so the caller must end it with a separator: "C:\\x\\" becomes "C:\\x\\Servico\\".
            if (args.Count() > 1 && args[1] != null && args[1] != "")
            {
                destino = args[1] + "Servico\\";
            }
            
            if (!bInstalar)
            {
                // In uninstall mode the folder is always the parent of the executable's folder,
                // overriding any second argument; a base directory of C:\\a\\b\\c\\ yields
                // C:\\a\\b\\.
                destino = Directory.GetParent(Directory.GetParent(AppDomain.CurrentDomain.BaseDirectory).FullName).FullName + "\\";
            }

            bool _iniciarServico = false;
            bool _temServico = false;
            ServiceController service = null;

            try
            {
                Console.WriteLine("Verifica se o serviço está rodando");
                // Must run before uninstalling: it stops a running service and remembers that it
                // was running so it can be restarted at the end.
                ServicoRodando(ref _iniciarServico, ref _temServico, ref service);

                try
                {
                    Console.WriteLine("Achou o serviço: " + _temServico);
                    Console.WriteLine("Destino: " + destino);

                    if (!bInstalar)
                    {
                        Console.WriteLine("Iniciando desinstalação do serviço...");
                        DesinstalarServico(destino, _temServico);
                        Console.WriteLine("Serviço desinstadalo!");
                        RemoverBatDesinstalador(destino);
                    }
                    else
                    {
                        // An existing registration is removed first so that sc create does not
                        // find the name already in use; then tmp and the old installer script are
                        // cleared before the new one is written.
                        DesinstalarServico(destino, _temServico);
                        ExcluirDiretorioTemp(destino);
                        ExcluirBatInstalacao(destino);
                        CriarBat(destino);
                        InstalarServico(destino);
                        // Restarts only a service that was running when the program began; a first
                        // install is not started here.
                        IniciaServico(_iniciarServico, service);
                    }

                    System.Threading.Thread.Sleep(50);
                }
                catch (Exception) //https://cwe.mitre.org/data/definitions/390.html
                {
                    try
                    {
                        // On any failure the tmp folder is removed; errors are printed and held
                        // for two seconds so they can be read.
                        Directory.Delete(destino + "\\tmp", true);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        System.Threading.Thread.Sleep(2000);
                    }
                }
            }
            catch (Exception) //https://cwe.mitre.org/data/definitions/390.html
            {
            }
        }
        
        /// <summary>
        /// Must follow CriarBat, which writes the script run here; the call blocks until the script
        /// exits.
        /// </summary>
        private static void InstalarServico(string destino)
        {
            Process process = new Process();
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = destino + "\\InstallerService.bat";
            startInfo.CreateNoWindow = false;
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            process.StartInfo = startInfo;
            process.Start();
            process.WaitForExit();
        }
        
        /// <summary>
        /// The controller is only used when the flag is true, and ServicoRodando sets the flag only
        /// after creating the controller.
        /// </summary>
        private static void IniciaServico(bool _iniciarServico, ServiceController service)
        {
            if (_iniciarServico)
            {
                service.Start();
            }
        }

        /// <summary>
        /// For a service that does not exist, reading Status throws and the catch reports it as
        /// absent. Results return to Main through the ref parameters.
        /// </summary>
        private static void ServicoRodando(ref bool _iniciarServico, ref bool _temServico, ref ServiceController service)
        {
            try
            {
                service = new ServiceController(aplicacao);
                _iniciarServico = service.Status.Equals(ServiceControllerStatus.Running);

                if (_iniciarServico)
                {
                    service.Stop();
                    // Waits for the stop to finish so the later sc delete and script runs do not
                    // meet a running service.
                    service.WaitForStatus(ServiceControllerStatus.Stopped);
                }

                _temServico = true;
            }
            catch
            {
                _temServico = false;
            }
        }

        /// <summary>
        /// Errors, such as tmp not existing, are ignored.
        /// </summary>
        private static void ExcluirDiretorioTemp(string destino)
        {
            try
            {
                Directory.Delete(destino + "\\tmp", true);
            }
            catch (Exception) //https://cwe.mitre.org/data/definitions/390.html
            {
            }
        }

        private static void ExcluirBatInstalacao(string destino)
        {
            // Only IOException is caught here; other errors reach the handler in Main.
            if (File.Exists(destino + "InstallerService.bat"))
            {
                try
                {
                    // Deleta
                    File.Delete(destino + "InstallerService.bat");
                }
                catch (IOException iox)
                {
                    Console.WriteLine(iox.Message);
                }
            }
        }
        
        private static void CriarBat(string destino)
        {
            try
            {
                // Registers the code-pages provider so that GetEncoding(1252) is available on .NET
                // Core and later.
                Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
                System.IO.StreamWriter arq = new StreamWriter(destino + "\\InstallerService.bat", false, System.Text.Encoding.GetEncoding(1252));
                arq.WriteLine("@ECHO OFF");
                // Switches the console to the same code page the file is written in, so the
                // accented description text is read correctly.
                arq.WriteLine("chcp 1252");
                arq.WriteLine("echo \"" + destino + "InstallerService.bat\"");
                // sc needs a space after "binPath=" and "start="; start= auto makes the service
                // start with Windows.
                arq.WriteLine("sc.exe create " + aplicacao + " binPath= \"" + destino + "DriverFaceService.exe /start\" start= auto");
                arq.WriteLine("sc description " + aplicacao + " \"Serviço do Driver Facial  Brimeno " + versao + " para controle e comunicação dos leitores faciais fornecidos pela Brimeno integrados com o Ronda Senior XT. \" ");
                // After a failure, sc restarts the service after 60000 ms (60 s), with a reset
                // period of 0.
                arq.WriteLine("sc failure " + aplicacao + " reset= 0 actions= restart/60000");
                arq.WriteLine("echo ---------------------------------------------------");
                arq.WriteLine("echo Done.");
                arq.Close();

                File.SetAttributes(destino + "\\InstallerService.bat", FileAttributes.Hidden);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                System.Threading.Thread.Sleep(2000);
            }
        }
        
        /// <summary>
        /// Always rewrites UninstallerService.bat, but runs it only when the service was found;
        /// errors are printed and paused on.
        /// </summary>
        private static void DesinstalarServico(string destino, bool _temServico)
        {
            try
            {
                RemoverBatDesinstalador(destino);
                Console.WriteLine("Criando novo arquivo bat...");

                System.IO.StreamWriter arq = new StreamWriter(destino + "UninstallerService.bat", false);
                arq.WriteLine("@ECHO OFF");
                arq.WriteLine("sc.exe delete " + aplicacao);
                Console.WriteLine("Fechando bat...");

                arq.Close();
                Console.WriteLine("Setando atributos...");
                File.SetAttributes(destino + "UninstallerService.bat", FileAttributes.Hidden);

                Console.WriteLine("Verifica se tem serviço instalado");
                if (_temServico)
                {
                    Console.WriteLine("Desinstalando serviço,Aguarde...");
                    Process process = new Process();
                    ProcessStartInfo startInfo = new ProcessStartInfo();
                    startInfo.FileName = destino + "UninstallerService.bat";
                    Console.WriteLine("Atribuindo caminho:" + startInfo.FileName);
                    startInfo.CreateNoWindow = false;
                    startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    process.StartInfo = startInfo;
                    Console.WriteLine("Executando bat...");
                    process.Start();
                    process.WaitForExit();
                }
                else
                {
                    Console.WriteLine("Serviço não encontrado!");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                System.Threading.Thread.Sleep(2000);
            }
        }

        /// <summary>
        /// Any error, for example a missing folder, is ignored so that both install and uninstall
        /// can go on.
        /// </summary>
        private static void RemoverBatDesinstalador(string destino)
        {
            try
            {
                Console.WriteLine("Apagando os arquivos .bat do caminho: " + destino + "UninstallerService.bat");
                File.Delete(destino + "UninstallerService.bat");
                File.Delete(destino + "InstallerService.bat");
            }
            catch
            {
            }
        }
    }
}
