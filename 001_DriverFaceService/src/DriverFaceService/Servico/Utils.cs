/*
 * Static helpers for the driver: Wiegand card-number conversion and validation, log writing,
 * old-log cleanup, image download and JPEG recompression. The three log writers all lock one
 * shared mutex and write into a per-day folder from VerificaDiretorioTemp. That folder's base is
 * the registry path read by CaminhoLog, or else a LOG folder under the application directory.
 * DownloadImageAsync and FormatarImagemPadraoLeitor chain: a failed download yields an empty
 * array, which the formatter turns into null.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using Newtonsoft.Json;

using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using DriverFaceService.Servico.Online;
using RegistroDriverFace;

namespace DriverFaceService.Servico
{
    public class Utils
    {
        private const string NomeSistema = "DriverFacialBrimenoXT";
        /// <summary>
        /// One unnamed mutex shared by Erro, Logs and logComunicacao, so only one writer at a time
        /// opens a log file. Each writer releases it in its finally block, so an exception while
        /// writing does not leave it held.
        /// </summary>
        private static Mutex mutexErro = new Mutex(false);

        public enum TipoComandos
        {
            Inserir = 1,
            Excluir = 2,
            ExcluirTodos = 8,
            InserirCartao = 9
        }

        

        /// <summary> 
        /// 
        /// Método responsavel por converter um cartao WG10 para WG26 
        /// 
        /// </summary> 
        public static string ConvertWg10toWg26(string cartao)
        {
            string cartaoHex;
            // Worked example: "1234567" is 0x12D687, padded to "0012d687". Hex digits 2-3 ("12")
            // give the 3-digit part 018 and digits 4-7 ("d687") give the 5-digit part 54919, so
            // the result is "01854919"; the two leading hex digits are dropped.
            cartaoHex = Int64.Parse(cartao).ToString("x").PadLeft(8, '0');
            return Convert.ToInt32(cartaoHex.Substring(2, 2), 16).ToString().PadLeft(3, '0') + Convert.ToInt32(cartaoHex.Substring(4), 16).ToString().PadLeft(5, '0');
        }

        /// <summary> 
        /// 
        /// Método responsavel por converter um cartao WG26 para WG10 
        /// 
        /// </summary> 
        public static string ConvertWg26toWg10(string cartao)
        {
            string cartaoHex = "";

            // Input of up to 8 characters is read as the 3+5 digit form: the first 3 digits become
            // the high hex part and the rest a 4-hex-digit low part, so "01854919" becomes "12" +
            // "d687". Longer input is parsed as one whole number instead.
            if (cartao.Length <= 8)
            {
                cartaoHex = int.Parse(cartao.PadLeft(8, '0').Substring(0, 3)).ToString("x") + (int.Parse(cartao.PadLeft(8, '0').Substring(3))).ToString("x").PadLeft(4, '0');
            }
            else
            {
                cartaoHex = Int64.Parse(cartao).ToString("x");
            }

            // Only the lowest 6 hex digits (24 bits) are kept, so "12d687" gives 1234567, the
            // inverse of ConvertWg10toWg26 for the same example.
            string cartao2B = cartaoHex.Length > 6 ? cartaoHex.Substring(cartaoHex.Length - 6, 6) : cartaoHex;

            Console.WriteLine(cartaoHex + " - " + Convert.ToInt32(cartao2B, 16).ToString());
            return Convert.ToInt32(cartao2B, 16).ToString();
        }

        public static void Erro(Exception erro, string NumSerie = "")
        {
            // Flattens the exception into its message plus stack trace and writes it through the
            // string overload.
            Erro(erro.Message + "\n" + erro.StackTrace);
        }

        /// <summary>
        /// Escreve um erro no log
        /// </summary>
        /// <param name="NumSerie"> Esse parametro vazio quer dizer que é geral, se tiver um número de série, ele vai para o arquivo de log respectivo</param>
        public static void Erro(string erro, string NumSerie = "Geral")
        {
            mutexErro.WaitOne();
            StreamWriter streamWritter = null;
            try
            {
                // The file is logErro_ plus NumSerie ("Geral" by default) inside today's log
                // folder.
                string Path = VerificaDiretorioTemp() + "\\logErro_" + NumSerie + ".txt";
                if (!File.Exists(Path))
                {
                    File.Create(Path).Dispose();
                }
                // Opened in append mode, so each call adds one timestamped line to the file.
                streamWritter = new StreamWriter(Path, true);
                streamWritter.WriteLine("[" + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "] - " + erro);
            }
            catch (Exception err)
            {
                // Failures inside the try, such as an unwritable folder, are only echoed to the
                // console and never reach the caller.
                Console.WriteLine(err.ToString());
            }
            finally
            {
                if (streamWritter != null)
                {
                    streamWritter.Close();
                }
                mutexErro.ReleaseMutex();
            }
        }

        /// <summary>
        /// Retorna o caminho do arquivo de log do equipamento, passando para o próximo número quando o arquivo atual excede 100 MB
        /// </summary>
        private static string arquivoLog(string caminho, string equipamento)
        {
            bool arquivo = false;
            int contador = 1;
            string path = "";
            do
            {
                path = caminho + "\\" + equipamento + "_" + contador.ToString() + ".txt";
                if (!File.Exists(path))
                {
                    arquivo = true;
                }
                else
                {
                    FileInfo f = new FileInfo(path);
                    // Rolls over at 104857600 bytes. If equipamento_1.txt is larger,
                    // equipamento_2.txt is checked next, and so on; the first file that is missing
                    // or not over the limit is returned.
                    if (f.Length > 104857600)
                    {
                        contador++;
                    }
                    else
                    {
                        arquivo = true;
                    }
                }
            } while (!arquivo);
            return path;
        }

        /// <summary>
        /// Método que verifica o diretório temporario da maquina para ter acesso a criar e ler arquivos de log
        /// </summary>
        private static string VerificaDiretorioTemp()
        {
            // A non-empty path from CaminhoLog wins; otherwise logs go under a LOG folder in the
            // application's base directory.
            string diretorio = CaminhoLog() == "" ? AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\LOG" : CaminhoLog();
            // Logs are grouped in one subfolder per day named yyyyMMdd; CreateDirectory also
            // builds any missing parent folders.
            diretorio = diretorio + "\\" + System.DateTime.Now.ToString("yyyyMMdd");
            if (!Directory.Exists(diretorio))
            {
                Directory.CreateDirectory(diretorio);
            }
            return diretorio;
        }

        private static string CaminhoLog()
        {
            // Reads CaminhoInstalacao under HKLM\Software, then the company key, then NomeSistema,
            // each opened for writing. A missing key yields "", and any exception, such as lacking
            // permission or a missing value, also yields "".
            try
            {
                using RegistryKey software = Registry.LocalMachine.OpenSubKey("Software", true);
                using RegistryKey empresa = software.OpenSubKey("Brimeno", true);
                if (empresa != null)
                {
                    using RegistryKey root = empresa.OpenSubKey(NomeSistema, true);
                    if (root != null)
                    {
                        return root.GetValue("CaminhoInstalacao").ToString() + "\\Log\\";
                    }
                }
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        public static void Logs (string log, string equipamento)
        {
            mutexErro.WaitOne();
            StreamWriter streamWritter = null;
            try
            {
                string path = "";

                // A null or empty device name routes to logInfo_Comunicacao.txt, the same file
                // logComunicacao appends to.
                if (equipamento == null || equipamento.Equals(""))
                {
                    path = VerificaDiretorioTemp() + "\\logInfo_Comunicacao.txt";
                }
                else
                {
                    path = VerificaDiretorioTemp() + "\\logInfo_" + equipamento + ".txt";
                }

                streamWritter = new StreamWriter(path, true);
                streamWritter.WriteLine("[" + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "] - " + log);
            }
            catch
            {
                Console.WriteLine("Não conseguiu escrever no arquivo");
            }
            finally
            {
                if (streamWritter != null)
                {
                    streamWritter.Close();
                }
                mutexErro.ReleaseMutex();
            }
            
        }

        public static void LimpaLogs()
        {
            // Retention settings come from the registry configuration held by the shared
            // OnlineControllerFace instance.
            RegistroConf conf = OnlineControllerFace.GetInstance().Regedit;
            DateTime comparacao;
            // A LogMesesApagar of 100 or more disables cleanup, and nothing happens when
            // LogCaminho does not exist.
            if (conf.LogMesesApagar < 100 && System.IO.Directory.Exists(conf.LogCaminho))
            {
                string[] dirs = System.IO.Directory.GetDirectories(conf.LogCaminho);
                foreach (var dir in dirs)
                {
                    comparacao = Directory.GetCreationTime(dir);
                    // Example: with LogMesesApagar = 3, a subfolder created four months ago is
                    // deleted with all its contents, while one created two months ago stays. Only
                    // subfolders are checked; files directly in LogCaminho are left alone.
                    if (comparacao < DateTime.Now.AddMonths(-conf.LogMesesApagar))
                    {
                        Directory.Delete(dir, true);
                    }
                }
            }
        }

        public static bool ValidaCartao(string cartao)
        {
            // The card must fit in 8 digits once zero-padded; anything longer is rejected at once.
            string cartaoTemp = cartao.PadLeft(8, '0');
            if (cartaoTemp.Length > 8)
            {
                return false;
            }
            // The first 3 digits must be at most 255 and the last 5 at most NUMERO_MAXIMO_WIEGAND.
            // For example, "01854919" passes and "25600001" fails on 256. Non-digit characters
            // make Convert.ToInt32 throw a FormatException instead of returning false.
            if ((Convert.ToInt32(cartaoTemp.Substring(3, cartaoTemp.Length - 3)) > Provedor.Constantes.NUMERO_MAXIMO_WIEGAND) || Convert.ToInt32(cartaoTemp.Substring(0, 3)) > 255)
            {
                return false;
            }
            return true;
        }

        public static async Task<byte[]> DownloadImageAsync(string imageUrl)
        {
            try
            {
                // A new HttpClient is created per call. Any failure, such as a bad URL, a network
                // error or an HTTP error status from GetStreamAsync, is logged and an empty array
                // is returned instead of throwing.
                using (HttpClient client = new HttpClient())
                {
                    using var stream = await client.GetStreamAsync(imageUrl);
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        await stream.CopyToAsync(memoryStream);
                        return memoryStream.ToArray();
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.Erro(ex);
                return new byte[0];
            }
        }

        public static DateTime CalculaDataHora(int Gmt)
        {
            // Gmt is an offset in minutes from UTC; for example, -180 yields UTC minus three
            // hours.
            return DateTime.UtcNow.AddMinutes(Gmt);
        }

        #region CompactarImagem

        public static string FormatarImagemPadraoLeitor(byte[] byteArray, int largura, int altura, long qualidade, bool manterProporcao)
        {
            // Null or empty input returns null, including the empty array from a failed
            // DownloadImageAsync, so Image.FromStream is never reached with no data.
            if (byteArray == null || byteArray.Length == 0)
            {
                return null;
            }

            using (var stream = new MemoryStream(byteArray))
            {
                using Image originalImage = Image.FromStream(stream);
                // Returns the resized, recompressed JPEG bytes as a Base64 string.
                return Convert.ToBase64String(CompactarImagem(originalImage, largura, altura, qualidade, manterProporcao));
            }
        }

        private static byte[] CompactarImagem(Image imagemOriginal, int largura, int altura, long qualidade, bool manterProporcao)
        {
            int novaLargura, novaAltura;

            // Mantém a proporção se a flag estiver definida
            if (manterProporcao)
            {
                // Scales by the smaller of the two ratios so the image fits inside largura x
                // altura. A 1000x500 image into 300x300 gives ratios 0.3 and 0.6, so 300x150. The
                // int cast truncates fractional pixels, and ratios above 1 enlarge smaller images.
                // Without this flag the image is stretched to exactly largura x altura.
                double proporcao = (double)largura / imagemOriginal.Width;
                double alturaProporcao = (double)altura / imagemOriginal.Height;

                // Usa a menor proporção para manter a proporção da imagem
                double minProporcao = Math.Min(proporcao, alturaProporcao);

                novaLargura = (int)(imagemOriginal.Width * minProporcao);
                novaAltura = (int)(imagemOriginal.Height * minProporcao);
            }
            else
            {
                // Se não for para manter a proporção, usa as dimensões fornecidas
                novaLargura = largura;
                novaAltura = altura;
            }

            // Cria uma nova imagem com as dimensões fornecidas
            using Bitmap novaImagem = new Bitmap(novaLargura, novaAltura);
            using (Graphics graphics = Graphics.FromImage(novaImagem))
            {
                // Define a qualidade da interpolação
                graphics.CompositingQuality = CompositingQuality.HighQuality;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = SmoothingMode.HighQuality;

                // Desenha a imagem redimensionada
                graphics.DrawImage(imagemOriginal, 0, 0, novaLargura, novaAltura);
            }

            // Converte a imagem redimensionada em um array de bytes
            using (MemoryStream ms = new MemoryStream())
            {
                // Define o codec e a qualidade da compressão
                using EncoderParameters encoderParameters = new EncoderParameters(1);
                // qualidade is the JPEG compression level handed to the GDI+ encoder.
                encoderParameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, qualidade);

                // Obtém o codec apropriado para o formato da imagem
                ImageCodecInfo jpegCodec = ImageCodecInfo.GetImageDecoders().FirstOrDefault(codec => codec.FormatID == ImageFormat.Jpeg.Guid);
                // The JPEG codec is matched by format GUID. If none is found, nothing is saved and
                // an empty array is returned.
                if (jpegCodec != null)
                {
                    novaImagem.Save(ms, jpegCodec, encoderParameters);
                }
                return ms.ToArray();
            }

        }
        #endregion

        // NAO REMOVER. ELA É USADA NO SALVAR O LOG!!
        internal static void logComunicacao(string mensagem)
        {
            // Uses the same locking and per-day folder as Logs with an empty device name, writing
            // to logInfo_Comunicacao.txt.
            mutexErro.WaitOne();
            StreamWriter streamWritter = null;
            try
            {
                string path = "";

                path = VerificaDiretorioTemp() + "\\logInfo_Comunicacao.txt";

                streamWritter = new StreamWriter(path, true);
                streamWritter.WriteLine("[" + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "] - " + mensagem);
            }
            catch
            {
                Console.WriteLine("Não grava log");
            }
            finally
            {
                if (streamWritter != null)
                {
                    streamWritter.Close();
                }
                mutexErro.ReleaseMutex();
            }
        }

        internal static object RemoverNulos(string mensagemAcessoLiberado)
        {
            // Strips NUL characters, so "OK\0\0" becomes "OK"; a null argument throws.
            return mensagemAcessoLiberado.Replace("\0", "");
        }
    }
}
