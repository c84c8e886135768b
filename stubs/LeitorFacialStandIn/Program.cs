// Stand-in do leitor facial Brimeno (equipamento que estas máquinas não têm).
// Conecta ao WebSocket do DriverFaceService (ws://127.0.0.1:PORTA/pub/chat), envia "reg" com o número de série e
// as capacidades, guarda os usuários que o driver grava e exclui, responde cada comando com o "ret" que
// ServiceRetorno lê, tira o relógio do "settime" e, no comando digitado "acesso ENROLLID", envia um "sendlog".
// Uso: LeitorFacialStandIn NUMERO_SERIAL [PORTA=7792] [MAX_USUARIOS=1000] [MAX_FACES=MAX_USUARIOS]
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocketSharp;

namespace LeitorFacialStandIn
{
    public class UsuarioLeitor
    {
        public long enrollid { get; set; }
        public string name { get; set; }
        public int admin { get; set; }
        /// <summary>
        /// Dados do usuário por backupnum (50 foto em base64, 11 cartão, 10 senha)
        /// </summary>
        public Dictionary<int, JToken> dados { get; set; } = new Dictionary<int, JToken>();
        public bool TemFace => dados.ContainsKey(Foto);
        public const int Foto = 50;
        public const int Cartao = 11;
        public const int Senha = 10;
    }

    public class Program
    {
        private const string FormatoData = "yyyy-MM-dd HH:mm:ss";
        private const string Firmware = "LeitorFacialStandIn 1.0";
        private static readonly object locker = new object();
        private static readonly SortedDictionary<long, UsuarioLeitor> usuarios = new SortedDictionary<long, UsuarioLeitor>();
        private static string numeroSerial;
        private static int maximoUsuarios;
        private static int maximoFaces;
        private static TimeSpan ajusteRelogio = TimeSpan.Zero;
        private static bool habilitado = true;
        private static bool conectado;
        private static int indiceLog;
        private static WebSocket cliente;

        private static DateTime Relogio => DateTime.Now + ajusteRelogio;
        private static int FacesUsadas => usuarios.Values.Count(a => a.TemFace);

        public static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("Uso: LeitorFacialStandIn NUMERO_SERIAL [PORTA=7792] [MAX_USUARIOS=1000] [MAX_FACES=MAX_USUARIOS]");
                return;
            }
            numeroSerial = args[0];
            int porta = args.Length > 1 ? int.Parse(args[1]) : 7792;
            maximoUsuarios = args.Length > 2 ? int.Parse(args[2]) : 1000;
            maximoFaces = args.Length > 3 ? int.Parse(args[3]) : maximoUsuarios;
            Console.WriteLine($"Leitor {numeroSerial}: ws://127.0.0.1:{porta}/pub/chat, {maximoUsuarios} usuários, {maximoFaces} faces");
            Console.WriteLine("Comandos: acesso ENROLLID | usuarios | sair");
            new Thread(() => Conectar(porta)) { IsBackground = true }.Start();

            string linha;
            while ((linha = Console.ReadLine()) != null)
            {
                ExecutarDigitado(linha.Trim());
            }
            Thread.Sleep(Timeout.Infinite);
        }

        private static void Conectar(int porta)
        {
            while (true)
            {
                if (!conectado)
                {
                    var ws = new WebSocket($"ws://127.0.0.1:{porta}/pub/chat");
                    ws.Log.Output = (dados, arquivo) => { };
                    ws.OnOpen += (s, e) =>
                    {
                        conectado = true;
                        Console.WriteLine("Conectado ao driver");
                        lock (locker)
                        {
                            Enviar(ws, new JObject { ["cmd"] = "reg", ["sn"] = numeroSerial, ["devinfo"] = Capacidades(new JObject { ["firmware"] = Firmware }) });
                        }
                    };
                    ws.OnMessage += (s, e) => Receber(ws, e.Data);
                    ws.OnClose += (s, e) =>
                    {
                        if (conectado)
                        {
                            Console.WriteLine($"Desconectado do driver ({e.Code})");
                        }
                        conectado = false;
                    };
                    cliente = ws;
                    try
                    {
                        ws.Connect();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Erro ao conectar: " + ex.Message);
                    }
                }
                Thread.Sleep(2000);
            }
        }

        private static void Receber(WebSocket ws, string texto)
        {
            try
            {
                JObject json;
                using (var leitor = new JsonTextReader(new StringReader(texto)) { DateParseHandling = DateParseHandling.None })
                {
                    json = JObject.Load(leitor);
                }
                Console.WriteLine("<- " + Resumo(json));
                lock (locker)
                {
                    if (json["cmd"] != null)
                    {
                        Enviar(ws, Responder(json["cmd"].ToString(), json));
                    }
                    else if (json["ret"]?.ToString() == "reg" && json["cloudtime"] != null)
                    {
                        AjustarRelogio(json["cloudtime"].ToString());
                    }
                    else if (json["ret"]?.ToString() == "sendlog")
                    {
                        Console.WriteLine(json["access"] == null ? "Acesso respondido offline pelo driver"
                            : ((int)json["access"] == 1 ? "Acesso liberado: " : "Acesso negado: ") + json["message"]);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erro ao tratar mensagem: " + ex.Message);
            }
        }

        private static JObject Responder(string cmd, JObject json)
        {
            var ret = new JObject { ["ret"] = cmd, ["result"] = true };
            switch (cmd)
            {
                case "setuserinfo":
                    GravarUsuario(json, ret);
                    break;
                case "deleteuser":
                    ExcluirUsuario(json, ret);
                    break;
                case "cleanuser":
                    usuarios.Clear();
                    break;
                case "getuserinfo":
                    LerUsuario(json, ret);
                    break;
                case "getuserlist":
                    var lista = new JArray(usuarios.Values.SelectMany(u => u.dados.Keys.Select(b => new JObject { ["enrollid"] = u.enrollid, ["admin"] = u.admin, ["backupnum"] = b })));
                    ret["count"] = lista.Count;
                    ret["record"] = lista;
                    break;
                case "getdevcap":
                    Capacidades(ret);
                    break;
                case "settime":
                    AjustarRelogio(json["cloudtime"].ToString());
                    break;
                case "enabledevice":
                case "disabledevice":
                    habilitado = cmd == "enabledevice";
                    Console.WriteLine(habilitado ? "Leitor habilitado" : "Leitor desabilitado");
                    break;
                case "opendoor":
                    Console.WriteLine($"Porta {json["doornum"]} aberta às {Relogio.ToString(FormatoData)}");
                    break;
                case "setdevlock":
                case "setdevinfo":
                    break;
                default:
                    ret["result"] = false;
                    ret["msg"] = "unknown command";
                    break;
            }
            return ret;
        }

        private static void GravarUsuario(JObject json, JObject ret)
        {
            long id = (long)json["enrollid"];
            int backupnum = (int?)json["backupnum"] ?? 0;
            JToken registro = json["record"];
            ret["enrollid"] = id;
            ret["backupnum"] = backupnum;
            usuarios.TryGetValue(id, out UsuarioLeitor usuario);
            string erro = null;
            if (usuario == null && usuarios.Count >= maximoUsuarios)
            {
                erro = "user full";
            }
            else if (backupnum == UsuarioLeitor.Foto)
            {
                var duplicado = usuarios.Values.FirstOrDefault(a => a.enrollid != id && a.TemFace && a.dados[UsuarioLeitor.Foto].ToString() == registro?.ToString());
                if (!FotoValida(registro?.ToString()))
                {
                    erro = "no face in picture";
                }
                else if (duplicado != null)
                {
                    erro = "face is double,id=" + duplicado.enrollid;
                }
                else if (usuario?.TemFace != true && FacesUsadas >= maximoFaces)
                {
                    erro = "face full";
                }
            }
            if (erro != null)
            {
                ret["result"] = false;
                ret["msg"] = erro;
                return;
            }
            if (usuario == null)
            {
                usuario = usuarios[id] = new UsuarioLeitor { enrollid = id };
            }
            usuario.name = json["name"]?.ToString() ?? usuario.name;
            usuario.admin = (int?)json["admin"] ?? usuario.admin;
            if (registro != null)
            {
                usuario.dados[backupnum] = registro;
            }
        }

        private static bool FotoValida(string base64)
        {
            try
            {
                byte[] foto = Convert.FromBase64String(base64 ?? "");
                return foto.Length > 2 && foto[0] == 0xFF && foto[1] == 0xD8;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        private static void ExcluirUsuario(JObject json, JObject ret)
        {
            long id = (long)json["enrollid"];
            int? backupnum = (int?)json["backupnum"];
            ret["enrollid"] = id;
            if (backupnum != null)
            {
                ret["backupnum"] = backupnum;
            }
            bool existe = usuarios.TryGetValue(id, out UsuarioLeitor usuario);
            if (existe && (backupnum == UsuarioLeitor.Foto || backupnum == UsuarioLeitor.Cartao || backupnum == UsuarioLeitor.Senha))
            {
                existe = usuario.dados.Remove(backupnum.Value);
            }
            else if (existe)
            {
                usuarios.Remove(id);
            }
            if (!existe)
            {
                ret["result"] = false;
                ret["msg"] = "user not exist";
            }
        }

        private static void LerUsuario(JObject json, JObject ret)
        {
            long id = (long)json["enrollid"];
            int backupnum = (int?)json["backupnum"] ?? 0;
            ret["sn"] = numeroSerial;
            ret["enrollid"] = id;
            ret["backupnum"] = backupnum;
            if (!usuarios.TryGetValue(id, out UsuarioLeitor usuario) || (backupnum != 0 && !usuario.dados.ContainsKey(backupnum)))
            {
                ret["result"] = false;
                ret["msg"] = "user not exist";
                return;
            }
            ret["name"] = usuario.name;
            ret["admin"] = usuario.admin;
            if (backupnum == 0)
            {
                ret["card"] = usuario.dados.TryGetValue(UsuarioLeitor.Cartao, out JToken cartao) ? cartao : 0;
                ret["faceflag"] = usuario.TemFace ? 1 : 0;
            }
            else
            {
                ret["record"] = usuario.dados[backupnum];
            }
        }

        private static JObject Capacidades(JObject json)
        {
            json["useduser"] = usuarios.Count;
            json["usersize"] = maximoUsuarios;
            json["usedface"] = FacesUsadas;
            json["facesize"] = maximoFaces;
            return json;
        }

        private static void AjustarRelogio(string data)
        {
            ajusteRelogio = DateTime.ParseExact(data, FormatoData, CultureInfo.InvariantCulture) - DateTime.Now;
            Console.WriteLine("Relógio do leitor: " + Relogio.ToString(FormatoData));
        }

        private static void ExecutarDigitado(string linha)
        {
            string[] partes = linha.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (partes.Length == 0)
            {
                return;
            }
            lock (locker)
            {
                if (partes[0] == "acesso" && partes.Length > 1 && long.TryParse(partes[1], out long id))
                {
                    if (!conectado)
                    {
                        Console.WriteLine("Leitor não conectado ao driver");
                    }
                    else if (!habilitado)
                    {
                        Console.WriteLine("Leitor desabilitado: acesso não lido");
                    }
                    else
                    {
                        usuarios.TryGetValue(id, out UsuarioLeitor usuario);
                        var registro = new JObject { ["enrollid"] = id, ["name"] = usuario?.name ?? "", ["time"] = Relogio.ToString(FormatoData), ["mode"] = 0, ["inout"] = 0, ["event"] = 0 };
                        Enviar(cliente, new JObject { ["cmd"] = "sendlog", ["sn"] = numeroSerial, ["count"] = 1, ["logindex"] = ++indiceLog, ["record"] = new JArray(registro) });
                    }
                }
                else if (partes[0] == "usuarios")
                {
                    Console.WriteLine($"{usuarios.Count} usuários, {FacesUsadas} faces");
                    foreach (var u in usuarios.Values)
                    {
                        Console.WriteLine($"  {u.enrollid} '{u.name}' admin={u.admin}"
                            + (u.dados.TryGetValue(UsuarioLeitor.Cartao, out JToken cartao) ? " cartão=" + cartao : "")
                            + (u.dados.ContainsKey(UsuarioLeitor.Senha) ? " senha" : "")
                            + (u.TemFace ? $" face({u.dados[UsuarioLeitor.Foto].ToString().Length} caracteres)" : ""));
                    }
                }
                else if (partes[0] == "sair")
                {
                    Environment.Exit(0);
                }
                else
                {
                    Console.WriteLine("Comandos: acesso ENROLLID | usuarios | sair");
                }
            }
        }

        private static void Enviar(WebSocket ws, JObject json)
        {
            ws.Send(json.ToString(Formatting.None));
            Console.WriteLine("-> " + Resumo(json));
        }

        /// <summary>
        /// Texto da mensagem sem os base64 longos
        /// </summary>
        private static string Resumo(JObject json)
        {
            var copia = (JObject)json.DeepClone();
            foreach (var valor in copia.Descendants().OfType<JValue>().Where(a => a.Type == JTokenType.String && a.ToString().Length > 64).ToList())
            {
                valor.Value = $"<{valor.ToString().Length} caracteres>";
            }
            return copia.ToString(Formatting.None);
        }
    }
}
