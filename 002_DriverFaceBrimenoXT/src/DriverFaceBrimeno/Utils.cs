/*
 * Provides the logging and certificate-loading helpers shared by the driver. Each log call takes
 * the same process-local mutex and resolves a daily folder under a registry-configured or default
 * base path. It then picks a file no larger than 100 MiB, appends one timestamped line and closes
 * the file. Because of the shared mutex, log writers within this process never interleave.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace DriverFaceBrimeno
{
    /// <summary>
    /// Armazena todos os metodos independentes de escopo e criticos para o projeto que serão reutilizaveis
    /// </summary>
    public class Utils
    {
        /// <summary>
        /// Unnamed and created unowned, so it orders threads of this process only; all four log
        /// methods share it, so Info, Error and CommunicationSenior writes also wait on each other.
        /// </summary>
        private static Mutex mutexErro = new Mutex(false);
        private const string NomeSistema = "DriverFacialBrimenoXT";
        /// <summary>
        /// Writes only ex.Message, not the stack trace or inner exceptions. Write failures are not
        /// caught: the finally releases the mutex and the exception reaches the caller.
        /// </summary>
        public static void LogError(Exception ex, string mensage = "", string NumSerie = "")
        {
            mutexErro.WaitOne();
            StreamWriter log = null;
            try
            {
                var path = VerificaDiretorioTemp();

                log = new StreamWriter(FileNameLog(path, "Error", NumSerie), true);
                // The line is the bracketed timestamp, then " - " and the context when one is
                // given, then " - ex.Message: " and the message.
                log.WriteLine("[" + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + ((mensage != "") ? "] - " + mensage : "]") + " - ex.Message: " + ex.Message);
            }
            finally
            {
                if (log != null)
                    log.Close();
                mutexErro.ReleaseMutex();
            }
        }
        public static void LogError(string mensage, string NumSerie = "")
        {

            mutexErro.WaitOne();
            StreamWriter log = null;
            try
            {
                var path = VerificaDiretorioTemp();

                log = new StreamWriter(FileNameLog(path, "Error", NumSerie), true);
                log.WriteLine("[" + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "] - " + mensage);
            }
            finally
            {
                if (log != null)
                    log.Close();
                mutexErro.ReleaseMutex();
            }
        }
        public static byte[] getCertificado(string caminho)
        {
            try
            {
                // Reads the whole file as text and converts it to ASCII bytes, so any non-ASCII
                // character becomes '?'; a missing or unreadable file is logged and gives null.
                var cert = new StreamReader(caminho);
                var cript = cert.ReadToEnd();
                cert.Close();
                return new ASCIIEncoding().GetBytes(cript);
            }
            catch (Exception ex)
            {
                LogError(ex, $"Erro ao ler o certificado [{caminho}]. [Utils/getCertificado]");
                return null;
            }


        }

        /// <summary>
        /// Returns caminho\equipamento_N.txt for the lowest N from 1 whose file is missing or at
        /// most 104857600 bytes (100 MiB). Example: _1 at 120 MiB and _2 at 3 MiB gives _2.
        /// </summary>
        static string arquivoLog(string caminho, string equipamento)
        {
            bool captura = false;
            int sequencia = 1;
            string Arquivo = "";
            do
            {
                Arquivo = caminho + "\\" + equipamento + "_" + sequencia.ToString() + ".txt";

                if (!File.Exists(Arquivo))
                {
                    captura = true;
                }
                else
                {
                    FileInfo objFile = new FileInfo(Arquivo);

                    if (objFile.Length > 104857600)
                    {
                        sequencia++;
                        continue;
                    }
                    else
                    {
                        captura = true;
                    }
                }

            } while (!captura);

            return Arquivo;
        }

        /// <summary>
        /// Esse verifica o diretorio temporario de log
        /// </summary>
        /// <returns></returns>
        private static string VerificaDiretorioTemp()
        {
            // CaminhoLog returns an empty string when the registry lookup fails, which selects the
            // LOG folder under the application directory.
            var path = $"{(CaminhoLog() == "" ? AppDomain.CurrentDomain.BaseDirectory + @"\LOG\" : CaminhoLog())}";
            // One subfolder per day, named yyyyMMdd, created on demand so the first write of a day
            // also succeeds.
            path = $"{path}\\{DateTime.Now.ToString("yyyyMMdd")}";
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            return path;
        }
        private static string CaminhoLog()
        {
            try
            {
                // The keys are opened with write access; any access failure here is caught below
                // and yields the default path.
                using var registroPai = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software", true);
                using var registroEmpresa = registroPai.OpenSubKey("Brimeno", true);
                if (registroEmpresa != null)
                {
                    using var registro = registroEmpresa.OpenSubKey(NomeSistema, true);

                    if (registro != null)
                    {
                        // The value is Software\Brimeno\DriverFacialBrimenoXT\CaminhoInstalacao
                        // plus \log\; if the value is missing, ToString throws and the catch
                        // returns the default.
                        return registro.GetValue("CaminhoInstalacao").ToString() + "\\log\\";
                    }
                }

                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Same locking and line format as the string LogError, written to the Info file.
        /// </summary>
        public static void LogInfo(string mensage, string NumSerie = "")
        {
            mutexErro.WaitOne();
            StreamWriter log = null;
            try
            {
                var path = VerificaDiretorioTemp();

                log = new StreamWriter(FileNameLog(path, "Info", NumSerie), true);
                log.WriteLine("[" + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "] - " + mensage);
            }
            finally
            {
                if (log != null)
                    log.Close();
                mutexErro.ReleaseMutex();
            }
        }

        /// <summary>
        /// Same again for the CommunicationSenior file, where the HTTP service logs endpoints and
        /// responses.
        /// </summary>
        public static void LogSenior(string mensage, string NumSerie = "")
        {
            mutexErro.WaitOne();
            StreamWriter log = null;
            try
            {
                var path = VerificaDiretorioTemp();

                log = new StreamWriter(FileNameLog(path, "CommunicationSenior", NumSerie), true);
                log.WriteLine("[" + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "] - " + mensage);
            }
            finally
            {
                if (log != null)
                    log.Close();
                mutexErro.ReleaseMutex();
            }
        }

        /// <summary>
        /// The base name is path\tipo.txt, or path\tipo - [NumSerie] .txt when a serial is given.
        /// While the candidate file exceeds 100 MiB, _2, _3 and so on are appended before .txt.
        /// Example: Info.txt at 101 MiB with no Info_2.txt gives Info_2.txt.
        /// </summary>
        private static string FileNameLog(string path, string tipo, string NumSerie = "")
        {
            bool captura = false;
            int sequencia = 1;

            string numeracao = sequencia > 1 ? " (" + sequencia.ToString() + ")" : "";
            string Arquivo = path + "\\" + tipo + (NumSerie != "" ? " - [" + NumSerie + "] " : "") + numeracao + ".txt";
            do
            {
                if (!File.Exists(Arquivo))
                {
                    captura = true;
                }
                else
                {
                    FileInfo objFile = new FileInfo(Arquivo);


                    if (objFile.Length > 104857600)
                    {
                        sequencia++;
                        Arquivo = path + "\\" + tipo + (NumSerie != "" ? " - [" + NumSerie + "] " : "") + numeracao + "_" + sequencia.ToString() + ".txt";
                    }
                    else
                    {
                        captura = true;
                    }
                }

            } while (!captura);

            return Arquivo;
        }
    }
}
