/*
 * Writes two per-day text logs, a message log fed by GravarLogSenior and an exception log fed by
 * GravaLogException, into a folder for each day, and rotates a file once its byte count passes a
 * limit. GravarLogSenior formats a line and hands it to a BackgroundWorker. That worker runs
 * IniciarGravacao, which buffers lines and appends them through a long-lived StreamWriter.
 * GravaLogException instead appends directly through a writer that lives only for the call. Both
 * write paths hold the static lock that GetInstance also uses, and each first calls
 * ValidarViradaDeDia to move to a new folder when the day changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.IO;
using System.Text;
using Microsoft.Win32;

namespace CydeVik.LOG
{
    public class LOGManager
    {
        /// <summary>
        /// Shared writer for the message log. It stays open across calls and is closed on rotation,
        /// on a day change or after 30 seconds. The next flush then reopens it.
        /// </summary>
        private StreamWriter escreveLog;
        private string diretorioLog;
        /// <summary>
        /// Running byte estimate for the current exception file. ValidarCaminho seeds it from the
        /// file's size, and each rotation resets it to zero.
        /// </summary>
        private int qtdBytesArquivoException = 0;
        /// <summary>
        /// Running byte estimate for the current message file. It counts only the buffered text,
        /// not the line breaks.
        /// </summary>
        private int qtdBytesArquivoSenior = 0;
        /// <summary>
        /// Highest rotated index (_1, _2, …) of the message log. It is never raised past 50.
        /// </summary>
        private int numeroArquivoSenior;
        private int numeroArquivoException;

        /// <summary>
        /// Lock shared by GetInstance, IniciarGravacao and GravaLogException. Monitor locks are
        /// reentrant, so a method that holds it can still call GravaLogException.
        /// </summary>
        private static object objSenior = new object();
        /// <summary>
        /// Single-slot semaphore that GravaLogException takes inside the lock. Every WaitOne is
        /// matched by the Release in its finally block.
        /// </summary>
        private static Semaphore PoolException = new Semaphore(1, 1);

        private static LOGManager _log;
        /// <summary>
        /// The public setter can replace or clear the shared instance, and GetInstance builds a new
        /// one only while this is null.
        /// </summary>
        public static LOGManager Log
        {
            get { return LOGManager._log; }
            set { LOGManager._log = value; }
        }

        /// <summary>
        /// Reads the CaminhoInstalacao value under HKLM\Software, through a fixed subkey and then
        /// the subkey named by Utils.NomeSistema, and appends \log\ to it. It returns an empty
        /// string when a key is missing or any step throws, for example on a missing value or on no
        /// write access to keys opened as writable.
        /// </summary>
        private static string CaminhoLog()
        {
            try
            {
                using RegistryKey software = Registry.LocalMachine.OpenSubKey("Software", true);
                using RegistryKey empresa = software.OpenSubKey("Brimeno", true);
                if (empresa != null)
                {
                    using RegistryKey chave = empresa.OpenSubKey(Utils.NomeSistema, true);
                    if (chave != null)
                    {
                        return (chave.GetValue("CaminhoInstalacao")).ToString() + "\\log\\";
                    }
                }
                return "";
            }
            catch (Exception exc)
            {
                return "";
            }
        }

        /// <summary>
        /// Double-checked creation. The unlocked test skips the lock once an instance exists. The
        /// second test, under the lock, stops two threads that both saw null from each building an
        /// instance.
        /// </summary>
        public static LOGManager GetInstance()
        {
            if (Log == null)
            {
                lock (objSenior)
                {
                    if (Log == null)
                        Log = new LOGManager(); 
                }
            }
            return Log;
        }

        /// <summary>
        /// Message-log lines waiting to be written. They are flushed when a sixth line arrives or
        /// the byte limit is passed, so up to five lines can wait until a later call.
        /// </summary>
        List<string> listaLogs = new List<string>();
        DateTime ultimaAtualizacao = System.DateTime.Now;
        /// <summary>
        /// Rotation limit: 5242880 is 5 × 1024 × 1024 bytes, that is 5 MiB per file.
        /// </summary>
        int maximoBytes = 5242880;
        /// <summary>
        /// dataException and dataSenior each hold the day their log last checked.
        /// ValidarViradaDeDia updates only the one it is given.
        /// </summary>
        DateTime dataException = System.DateTime.Now;
        DateTime dataGeral = System.DateTime.Now;
        DateTime dataSenior = System.DateTime.Now;

        /// <summary>
        /// Builds today's folder, then for both logs reads the current file size and finds the
        /// highest rotated index, so a restart continues the existing size and numbering.
        /// </summary>
        public LOGManager()
        {
            diretorioLog = VerificaDiretorioTemp();
            ValidarCaminho(diretorioLog + "\\LOG_" + System.DateTime.Now.ToString("dd.MM") + "_Comunicacao_Senior", ref numeroArquivoSenior, ref qtdBytesArquivoSenior);
            ValidarCaminho(diretorioLog + "\\LOG_" + System.DateTime.Now.ToString("dd.MM") + "_TOPDRIVER_EXCEPTION", ref numeroArquivoException, ref qtdBytesArquivoException);
        }

        /// <summary>
        /// Compares only the day of the month of the given date with today. On a change it records
        /// now, zeroes the given index, closes the shared writer, and recomputes the folder and
        /// both logs' sizes and indexes. The other log's index is not zeroed, so its scan starts
        /// from its current value.
        /// </summary>
        private void ValidarViradaDeDia(ref DateTime data, ref int numero)
        {
            if (data.Day != System.DateTime.Now.Day)
            {
                data = System.DateTime.Now;
                numero = 0;
                FecharEscrevedor();
                diretorioLog = VerificaDiretorioTemp();
                ValidarCaminho(diretorioLog + "\\LOG_" + System.DateTime.Now.ToString("dd.MM") + "_Comunicacao_Senior", ref numeroArquivoSenior, ref qtdBytesArquivoSenior);
                ValidarCaminho(diretorioLog + "\\LOG_" + System.DateTime.Now.ToString("dd.MM") + "_TOPDRIVER_EXCEPTION", ref numeroArquivoException, ref qtdBytesArquivoException);
            }
        }

        /// <summary>
        /// Disposing the StreamWriter flushes its buffer to disk. Nulling the field makes the next
        /// flush open a fresh writer. Errors are swallowed.
        /// </summary>
        private void FecharEscrevedor()
        {
            try
            {
                if (escreveLog != null)
                {
                    escreveLog.Dispose();
                    escreveLog.Close();
                    escreveLog = null;
                }
            }
            catch (Exception es)
            {

            }
        }

        /// <summary>
        /// Gates message logging on the registry. It returns true when the subkey named by
        /// Utils.NomeSistema exists, false when that subkey or its parent is missing, and true
        /// whenever reading the registry throws.
        /// </summary>
        public bool isGravarLogSenior()
        {
            try
            {
                bool verificador = false;

                using RegistryKey software = Registry.LocalMachine.OpenSubKey("Software", true);
                using RegistryKey empresa = software.OpenSubKey("Brimeno", true);
                if (empresa != null)
                {
                    using RegistryKey chave = empresa.OpenSubKey(Utils.NomeSistema, true);
                    if (chave != null)
                    {
                        return true;
                    }
                }
                return verificador;
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Runs on worker threads via bw_DoWork. Under the lock it checks for a new day, buffers
        /// the line and adds its UTF-8 byte count. On the sixth buffered line, or once the count
        /// passes maximoBytes, it appends the whole buffer to today's file; passing the limit then
        /// also closes the writer and rotates. Example: five 100-byte lines stay buffered, and the
        /// sixth triggers a write of all six.
        /// </summary>
        public void IniciarGravacao(string log)
        {
            lock (objSenior)
            {
                try
                {
                    if (isGravarLogSenior())
                    {
                        #region Validar se o arquivo atual passou do numero maximo de linhas.
                        {
                            ValidarViradaDeDia(ref dataSenior, ref numeroArquivoSenior);

                            // This is the same base name ValidarCaminho measured plus .txt, so its
                            // size and index refer to this file.
                            string caminho = diretorioLog + "\\LOG_" + System.DateTime.Now.ToString("dd.MM") + "_Comunicacao_Senior.txt";

                            Thread.BeginCriticalRegion();

                            listaLogs.Add(log);
                            qtdBytesArquivoSenior += Encoding.UTF8.GetBytes(log).Length;

                            if ((listaLogs.Count > 5 || qtdBytesArquivoSenior > this.maximoBytes))
                            {
                                Stopwatch cronometro = new Stopwatch();
                                if (escreveLog == null)
                                {
                                    // Opens in append mode, so reopening after a timed close or a
                                    // restart adds to the existing file.
                                    escreveLog = new StreamWriter(caminho, true);
                                }

                                foreach (string item in listaLogs)
                                {
                                    escreveLog.WriteLine(item);
                                }

                                listaLogs = new List<string>();

                                if (qtdBytesArquivoSenior > this.maximoBytes)
                                {
                                    // The writer must be closed before CascatarArquivo renames the
                                    // base file it holds open.
                                    this.FecharEscrevedor();

                                    // The index grows by one per rotation up to 50 and then stays
                                    // there, so each later cascade discards _50.
                                    numeroArquivoSenior = numeroArquivoSenior == 50 ? numeroArquivoSenior : numeroArquivoSenior + 1;
                                    qtdBytesArquivoSenior = 0;
                                    /*troca o nome dos arquivos para ficar em ordem cascata */
                                    CascatarArquivo(caminho, numeroArquivoSenior);
                                }
                            }

                            Thread.EndCriticalRegion();
                        }
                        #endregion
                    }
                }
                catch (Exception ex)
                {
                    // This re-enters the same lock, which Monitor allows on the same thread.
                    LOGManager.GetInstance().GravaLogException(ex);
                }
                finally
                {
                    if (escreveLog != null)
                    {
                        // A close after more than 30 seconds pushes the writer's buffered text to
                        // disk. ultimaAtualizacao moves only on such a close, so this happens on
                        // the first call after each 30-second span, not on a timer. Math.Abs also
                        // counts a clock that moved backwards.
                        if (Math.Abs(System.DateTime.Now.Subtract(ultimaAtualizacao).TotalSeconds) > 30)
                        {
                            FecharEscrevedor();
                            ultimaAtualizacao = System.DateTime.Now;
                        }
                    }
                }


            }
        }

        /// <summary>
        /// Shifts rotated files up by one. For numero 3 it deletes _3 and moves _2 to _3, then
        /// deletes _2 and moves _1 to _2, then deletes _1 and moves the base to _1, leaving no base
        /// file for the next write to create. Each step sleeps 100 ms, so a cascade of 50 holds the
        /// caller's lock for about 5 seconds. Any failed move silently ends the cascade.
        /// </summary>
        private void CascatarArquivo(string caminho, int numero)
        {
            try
            {
                Stopwatch cronometro = Stopwatch.StartNew();
                for (int x = numero; x > 0; x--)
                {
                    Thread.Sleep(100);
                    if (File.Exists(caminho.Replace(".txt", "_" + x.ToString() + ".txt")))
                    {
                        File.Delete(caminho.Replace(".txt", "_" + x.ToString() + ".txt"));
                    }

                    if (x == 1)
                    {
                        File.Move(caminho, caminho.Replace(".txt", "_" + x.ToString() + ".txt"));
                    }
                    else
                    {
                        File.Move(caminho.Replace(".txt", "_" + (x - 1).ToString() + ".txt"), caminho.Replace(".txt", "_" + x.ToString() + ".txt"));
                    }
                }
                cronometro.Stop();
                DateTime tms = new DateTime(cronometro.ElapsedTicks);

            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Sets qtdbytes to the base file's size if that file exists. It then counts upward from
        /// the incoming numero while the file for that index exists, where 0 is the base file and n
        /// is _n. The first missing index ends the scan, and numero becomes one less, never below
        /// 0. Example from 0 with the base, _1 and _2 present: 3 is the first missing index, so
        /// numero is 2; with no files present numero stays 0.
        /// </summary>
        private void ValidarCaminho(string caminho, ref int numero, ref int qtdbytes)
        {
            try
            {
                if (File.Exists(caminho + ".txt"))
                {
                    qtdbytes = File.ReadAllBytes(caminho + ".txt").Length;
                }
                bool sair = false;
                do
                {
                    if (File.Exists(caminho + (numero == 0 ? "" : "_" + numero.ToString()) + ".txt"))
                    {
                        numero += 1;
                    }
                    else
                    {
                        numero = Math.Max(numero - 1, 0);
                        break;
                    }
                } while (!sair);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds the line on the caller's thread, so its timestamp is the call time, and the
        /// message is padded to 35 characters. A new BackgroundWorker does the writing, so the
        /// caller never waits on the lock or the disk. Workers race for the lock, so lines can land
        /// in the file out of call order. A null mensagem throws in PadRight, and that line is
        /// silently dropped.
        /// </summary>
        public void GravarLogSenior(String mensagem, string buffer)
        {
            try
            {
                string mensagemLog = "LOG:" + DateTime.Now.ToString("HH:mm:ss fff") + " Mensagem: " + mensagem.PadRight(35, ' ') + "| Conteúdo " + buffer;

                BackgroundWorker bw = new BackgroundWorker();
                bw.WorkerSupportsCancellation = true;
                bw.DoWork += new DoWorkEventHandler(bw_DoWork);
                bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
                bw.RunWorkerAsync(mensagemLog);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Same as the string overload, but the packet appears as hyphen-separated hex pairs from
        /// BitConverter.ToString, so {0x01, 0xAB} gives 01-AB. A null packet throws, and nothing is
        /// logged.
        /// </summary>
        public void GravarLogSenior(String mensagem, byte[] pacote)
        {
            try
            {
                string conteudoHEX = BitConverter.ToString(pacote);
                string mensagemLog = "LOG:" + DateTime.Now.ToString("HH:mm:ss fff") + " Mensagem: " + mensagem.PadRight(35, ' ') + "| Conteúdo " + conteudoHEX;

                BackgroundWorker bw = new BackgroundWorker();
                bw.WorkerSupportsCancellation = true;
                bw.DoWork += new DoWorkEventHandler(bw_DoWork);
                bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
                bw.RunWorkerAsync(mensagemLog);
            }
            catch (Exception ex)
            {

            }
        }

        void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ((BackgroundWorker)sender).Dispose();
        }

        /// <summary>
        /// Runs on a thread-pool thread. The argument is the line built by GravarLogSenior.
        /// </summary>
        void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            string mensagemLog = (string)e.Argument;
            IniciarGravacao(mensagemLog);
        }

        #region EXCEPTION E LOG

        /// <summary>
        /// Writes the error message and its stack trace as two lines, and unlike the message log it
        /// has no registry gate. Only the message line's bytes count toward the limit. If anything
        /// fails, a console line is printed and the finally block still releases the semaphore.
        /// </summary>
        public void GravaLogException(System.Exception erro)
        {
            lock (objSenior)
            {
                try
                {
                    PoolException.WaitOne();
                    Thread.BeginCriticalRegion();
                    ValidarViradaDeDia(ref dataException, ref numeroArquivoException);

                    string caminho = diretorioLog + "\\LOG_" + System.DateTime.Now.ToString("dd.MM") + "_TOPDRIVER_EXCEPTION.txt";
                    using StreamWriter escreveLog = new System.IO.StreamWriter(caminho, true);

                    string mensagemLog = "LOG:" + DateTime.Now.ToString("HH:mm:ss fff") + " Erro: " + erro.Message;
                    escreveLog.WriteLine(mensagemLog);
                    escreveLog.WriteLine("Trace:" + DateTime.Now.ToString("HH:mm:ss fff") + " Trace: " + erro.StackTrace);
                    // Closed before the possible rotation below, so the base file is not held open
                    // when it is renamed.
                    escreveLog.Close();

                    qtdBytesArquivoException += Encoding.UTF8.GetBytes(mensagemLog).Length;

                    if (qtdBytesArquivoException > maximoBytes)
                    {
                        numeroArquivoException = numeroArquivoException == 50 ? numeroArquivoException : numeroArquivoException + 1;
                        qtdBytesArquivoException = 0;
                        /*troca o nome dos arquivos para ficar em ordem cascata */
                        CascatarArquivo(caminho, numeroArquivoException);
                    }
                    Thread.EndCriticalRegion();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Ocorreu um erro e não foi possível gravar a exception");
                }
                finally
                {
                    PoolException.Release();
                }
            }
        }

        /// <summary>
        /// Uses the registry path when CaminhoLog returns one, and otherwise a LOG folder under the
        /// application base directory. It then appends a yyyyMMdd folder and creates it if missing,
        /// giving one folder per day. CaminhoLog is called twice, so the registry is read twice.
        /// </summary>
        private static string VerificaDiretorioTemp()
        {
            string diretorioTemporario = (CaminhoLog() == "" ? AppDomain.CurrentDomain.BaseDirectory + "\\LOG" : CaminhoLog());
            diretorioTemporario += "\\" + System.DateTime.Now.ToString("yyyyMMdd");
            if (!Directory.Exists(diretorioTemporario))
            {
                Directory.CreateDirectory(diretorioTemporario);
            }
            return diretorioTemporario;
        }
        #endregion
    }
}
