// Stand-in do servidor de controle de acesso Senior e do serviço HTTP de fotos do Senior Ronda.
// O servidor Senior comanda os leitores através deste driver (protocolo binário TCP lido e escrito pela CydeVik) e o
// Senior Ronda serve as fotos das pessoas; nenhum dos dois pode ser obtido aqui. Este programa faz o papel dos dois:
// - TCP em 127.0.0.1:--porta (PortaServidorSenior): responde M01_01 com R01_01, M01_02 com R00_04 montado do arquivo de
//   dispositivos, M02_02 com R02_02 (liberado quando o cartão foi enviado àquele dispositivo pela lista de cartões),
//   M04_04 com R04_04 (seu relógio, UTC) e confirma (R00_00) as notificações; imprime cada quadro recebido decodificado;
// - comandos digitados na entrada padrão enviam as mensagens do Senior ("ajuda" lista), "hex ..." envia um quadro bruto,
//   "silencio" deixa as M02_02 sem resposta (o autorizador que não responde) até ser digitado de novo;
// - HTTP em 127.0.0.1:--porta-http (PortaComunicacaoSenior): servlet/pessoas/data/ e servlet/fotos/?idtpes=N.
// Uso: SeniorStandIn --porta 5000 --porta-http 8080 [--dispositivos ARQ.json] [--pessoas ARQ.json] [--fotos PASTA] [--driver N]
// (porta 0 = uma porta livre, informada na linha "pronto").
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;

namespace SeniorStandIn;

internal static class Program
{
    // Mensagens que o driver envia (CydeVik Envio): instrução, comando -> nome e campos como os codificadores escrevem.
    // Tipos: u1/i2/i4/i8 inteiros big-endian, d4 data em segundos, s2 texto com tamanho de 2 bytes, rN texto de N bytes
    // invertido, * resto em texto, # resto em hexa, ps lista (1 byte) de pares texto/texto com tamanho de 1 byte.
    private static readonly Dictionary<(int, int), (string Nome, string Campos)> Recebidas = new()
    {
        [(0, 0)] = ("M00_00Ack", "extra:#"),
        [(0, 1)] = ("M00_01Nack", "descricao:s2 retorno:u1"),
        [(0, 3)] = ("R00_03RecebidaAceita", ""),
        [(0, 6)] = ("R00_06Desconhecido", ""),
        [(0, 7)] = ("R00_07DriveAlive", ""),
        [(1, 1)] = ("M01_01Autenticacao", "driver:i2 certificado:#"),
        [(1, 2)] = ("M01_02SolicitaDispositivos", "data:i4"),
        [(2, 1)] = ("M02_01NotificaAcesso", "leitor:i4 data:d4 gmt:i2 funcao:u1 direcao:u1 online:u1 cartao:i8 tipoEvento:u1 nivel:u1 faixaCredito:u1 atualizaCartao:u1 cartaoVeiculo:i8 placa:r10 pessoa:r23 nsrPis:*"),
        [(2, 2)] = ("M02_02RequisicaoAcesso", "leitor:i4 data:d4 gmt:i2 feriado:u1 cartao:i8 pessoaPlaca:*"),
        [(2, 5)] = ("M02_05RequisicaoNaoValidaCartao", "leitor:i4 data:d4 gmt:i2 feriado:u1 cartao:i8 pessoa:*"),
        [(3, 4)] = ("M03_04NotificaEvento", "dispositivo:i4 data:d4 gmt:i2 online:u1 tipoEvento:u1"),
        [(3, 5)] = ("M03_05NotificaStatus", "dispositivo:i4 data:d4 gmt:i2 online:u1 percentual:u1 recurso:u1"),
        [(4, 4)] = ("M04_04SolicitaDataHora", ""),
        [(5, 0)] = ("R05_00RespostaStatusLista", "dados:#"),
        [(5, 16)] = ("M05_16RequisicaoBio", "dados:#"),
        [(5, 17)] = ("M05_17CadastraBiometria", "dados:#"),
        [(5, 24)] = ("M05_24InserirAtualizarBioPIS", "dados:#"),
        [(6, 1)] = ("R06_01StatusDispositivo", "status:ps"),
        [(6, 8)] = ("R06_08_Digital_Input_Status", "dados:#"),
    };

    // Mensagens que o Senior envia (CydeVik Recepcao / Utils.GetRespostaSenior).
    private static readonly Dictionary<(int, int), string> Enviadas = new()
    {
        [(0, 0)] = "R00_00Ack", [(0, 1)] = "R00_01Nack", [(0, 4)] = "R00_04ListaDispositivos",
        [(1, 1)] = "R01_01DriverAutenticado", [(2, 2)] = "R02_02RespostaValidacao", [(4, 4)] = "R04_04RespostaDataHora",
        [(4, 1)] = "M04_01SolicitaDataHora", [(4, 6)] = "M04_06DriveAlive", [(5, 2)] = "M05_02ListaFeriados",
        [(5, 3)] = "M05_03ListaCartoes", [(5, 5)] = "M05_05ExcluirFeriados", [(5, 6)] = "M05_06DeleteCartoes",
        [(5, 33)] = "M05_33AtualizaListaDispositivo", [(5, 43)] = "M05_43AtualizacaoFoto", [(5, 44)] = "M05_44SincronizacaoFaces",
        [(6, 1)] = "M06_01SolicitaStatus", [(6, 2)] = "M06_02BloqueiaDispositivo", [(6, 3)] = "M06_03DesbloqueiaDispositivo",
        [(6, 4)] = "M06_04AtivaEmergencia", [(6, 5)] = "M06_05DesativaEmergencia", [(6, 6)] = "M06_06LiberarAcesso",
    };

    // Campos de cada categoria de dispositivo depois do cabeçalho (Codigo i4, Gerenciador i4, Descricao s1, Categoria u1),
    // na ordem em que Dispositivo*.TratarDispositivo os lê; os valores vêm do arquivo de dispositivos (ausente = 0).
    private static readonly Dictionary<int, string> Categorias = new()
    {
        [1] = "Ip:s1 Gmt:i2 Propriedades:pe Mensagens:ma",
        [2] = "IdModulo:i4",
        [3] = "ReaderId:u1 NivelAnterior:i2 ProximoNivel:i2 Direcao:u1 CheckFlag:i2 VerificaAutorizador:u1 MaximoPessoasEscoltadas:u1 TipoLeitor:u1 Tecnologia:u1 TempoAntidupla:i2 TipoValidacaoBio:u1 TecnologiaBio:u1 NivelSegurancaBio:u1 ValidaCreditoAcesso:u1 UtilizaDisplay:u1 SensorUrna:i4 TempoSensorUrna:i4 TiposPessoa:i4 VerificaPlaca:u1",
        [4] = "IdEntrada:i4",
        [5] = "IdSaida:i4 ValorDefault:u1",
    };

    private static readonly object trava = new object();
    private static readonly Dictionary<int, Dictionary<long, string>> cartoesEnviados = new();
    private static NetworkStream driver;
    private static byte numero;
    private static JsonArray dispositivos, pessoas;
    private static string pastaFotos;
    private static long? codigoDriver;
    private static bool silencio;

    private static void Main(string[] args)
    {
        var opcoes = new Dictionary<string, string>();
        for (int i = 0; i + 1 < args.Length; i += 2) opcoes[args[i].TrimStart('-')] = args[i + 1];
        string Opcao(string nome, string padrao) => opcoes.TryGetValue(nome, out var v) ? v : padrao;
        var pasta = AppContext.BaseDirectory;
        dispositivos = JsonNode.Parse(File.ReadAllText(Opcao("dispositivos", Path.Combine(pasta, "dispositivos.json")))).AsArray();
        pessoas = JsonNode.Parse(File.ReadAllText(Opcao("pessoas", Path.Combine(pasta, "pessoas.json")))).AsArray();
        pastaFotos = Opcao("fotos", Path.Combine(pasta, "fotos"));
        if (opcoes.TryGetValue("driver", out var cod)) codigoDriver = long.Parse(cod);

        var tcp = new TcpListener(IPAddress.Loopback, int.Parse(Opcao("porta", "0")));
        tcp.Start();
        int portaHttp = int.Parse(Opcao("porta-http", "0"));
        if (portaHttp == 0)
        {
            var livre = new TcpListener(IPAddress.Loopback, 0);
            livre.Start();
            portaHttp = ((IPEndPoint)livre.LocalEndpoint).Port;
            livre.Stop();
        }
        var http = new HttpListener();
        http.Prefixes.Add($"http://127.0.0.1:{portaHttp}/");
        http.Start();
        new Thread(() => { while (true) { var ctx = http.GetContext(); ThreadPool.QueueUserWorkItem(_ => ResponderHttp(ctx)); } }) { IsBackground = true }.Start();
        new Thread(LerComandos) { IsBackground = true }.Start();
        Console.WriteLine($"SeniorStandIn pronto: tcp 127.0.0.1:{((IPEndPoint)tcp.LocalEndpoint).Port} http http://127.0.0.1:{portaHttp}/");
        while (true)
        {
            var cliente = tcp.AcceptTcpClient();
            new Thread(() => AtenderDriver(cliente)) { IsBackground = true }.Start();
        }
    }

    private static void Log(string texto) => Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {texto}");

    #region TCP

    private static void AtenderDriver(TcpClient cliente)
    {
        var rede = cliente.GetStream();
        lock (trava) driver = rede;
        Log($"driver conectado de {cliente.Client.RemoteEndPoint}");
        try
        {
            while (true)
            {
                var tamanho = LerExato(rede, 4);
                if (tamanho == null) break;
                int total = (int)Ler(tamanho, 0, 4);
                if (total < 9 || total > 50_000_000) { Log($"tamanho de quadro inválido {total}: conexão encerrada"); break; }
                var quadro = new byte[total];
                tamanho.CopyTo(quadro, 0);
                var resto = LerExato(rede, total - 4);
                if (resto == null) break;
                resto.CopyTo(quadro, 4);
                Tratar(quadro);
            }
        }
        catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException) { }
        Log("driver desconectado");
        lock (trava) if (driver == rede) driver = null;
        cliente.Close();
    }

    private static byte[] LerExato(NetworkStream rede, int n)
    {
        var dados = new byte[n];
        for (int lidos = 0, r; lidos < n; lidos += r)
            if ((r = rede.Read(dados, lidos, n - lidos)) == 0) return null;
        return dados;
    }

    private static void Tratar(byte[] q)
    {
        byte num = q[4];
        // M01_01 tem o byte do protocolo (8) antes da instrução e cabeçalho de 10 bytes.
        bool autenticacao = q.Length >= 10 && q[5] == 8 && q[6] == 1 && q[7] == 1 && Ler(q, 8, 2) == 10;
        var chave = autenticacao ? (1, 1) : (q[5], q[6]);
        var (nome, campos) = Recebidas.TryGetValue(chave, out var m) ? m : ($"Desconhecida{chave.Item1:00}_{chave.Item2:00}", "dados:#");
        Dictionary<string, object> v;
        try { v = Decodificar(q, autenticacao ? 10 : 9, campos); }
        catch (Exception) { Log($"<- {nome} n={num} quadro curto: {Convert.ToHexString(q)}"); return; }
        Log($"<- {nome} n={num} " + string.Join(" ", v.Select(c => $"{c.Key}={c.Value}")));

        switch (chave)
        {
            case (1, 1) when codigoDriver != null && Convert.ToInt64(v["driver"]) != codigoDriver:
                Enviar(num, 0, 1, new Escritor().T($"Driver {v["driver"]} não cadastrado", 2).N(0, 1));
                break;
            case (1, 1):
                Enviar(num, 1, 1, new Escritor().N(0, 1));
                break;
            case (1, 2):
                var r = new Escritor().N(0, 1);
                EscreverDispositivos(r, null);
                Enviar(num, 0, 4, r.N(0, 1));
                break;
            case (2, 2) when silencio:
                Log("   silencio: M02_02 sem resposta");
                break;
            case (2, 2):
                ResponderAcesso(num, (int)Convert.ToInt64(v["leitor"]), Convert.ToInt64(v["cartao"]));
                break;
            case (4, 4):
                Enviar(num, 4, 4, new Escritor().N(DateTimeOffset.UtcNow.ToUnixTimeSeconds(), 4));
                break;
            case (2, 1): case (2, 5): case (3, 4): case (3, 5):
                Enviar(num, 0, 0, new Escritor());
                break;
        }
    }

    private static void ResponderAcesso(byte num, int leitor, long cartao)
    {
        int dispositivo = GerenciadorDe(leitor);
        string pessoa = null;
        bool liberado;
        lock (trava) liberado = cartoesEnviados.TryGetValue(dispositivo, out var c) && c.TryGetValue(cartao, out pessoa);
        Log($"   acesso {(liberado ? "liberado" : "negado")}: cartão {cartao} no leitor {leitor} (dispositivo {dispositivo})");
        // tipoRetorno, subRetorno (1 permitido, 17 crachá não encontrado), tipoPessoa, itens de smart card (i2)
        var w = new Escritor().N(liberado ? 1 : 2, 1).N(liberado ? 1 : 17, 1).N(1, 1).N(0, 2);
        if (liberado)
            w.B(Fixo(NomeDaPessoa(pessoa) ?? "Acesso liberado", 32, false, ' ')).N(0, 1).N(0, 1).N(0, 1).N(0, 1);
        Enviar(num, 2, 2, w);
    }

    private static void Enviar(byte num, int instrucao, int comando, Escritor corpo)
    {
        var c = corpo.M.ToArray();
        EnviarBruto(new Escritor().N(9 + c.Length, 4).N(num, 1).N(instrucao, 1).N(comando, 1).N(9, 2).B(c).M.ToArray());
    }

    private static void EnviarBruto(byte[] quadro)
    {
        string nome = quadro.Length >= 7 && Enviadas.TryGetValue((quadro[5], quadro[6]), out var n) ? n : "quadro";
        lock (trava)
        {
            if (driver == null) { Log($"nenhum driver conectado: {nome} não enviado"); return; }
            try { driver.Write(quadro); }
            catch (Exception ex) { Log($"falha ao enviar {nome}: {ex.Message}"); return; }
        }
        Log($"-> {nome} n={(quadro.Length > 4 ? quadro[4] : 0)} {Convert.ToHexString(quadro)}");
    }

    #endregion

    #region Codificação

    private static long Ler(byte[] q, int pos, int n)
    {
        long r = 0;
        for (int i = 0; i < n; i++) r = (r << 8) | q[pos + i];
        return n == 2 ? (short)r : n == 4 ? (int)r : r;
    }

    private static string Texto(byte[] q, int pos, int n) => Encoding.UTF8.GetString(q, pos, n).Trim('\0', ' ');

    private static Dictionary<string, object> Decodificar(byte[] q, int pos, string campos)
    {
        var v = new Dictionary<string, object>();
        foreach (var campo in campos.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            var nome = campo.Split(':')[0];
            var tipo = campo.Split(':')[1];
            int n = tipo.Length > 1 && char.IsDigit(tipo[1]) ? int.Parse(tipo[1..]) : 0;
            switch (tipo[0])
            {
                case 'u': v[nome] = q[pos]; pos += 1; break;
                case 'i': v[nome] = Ler(q, pos, n); pos += n; break;
                case 'd': v[nome] = DateTime.UnixEpoch.AddSeconds(Ler(q, pos, 4)).ToString("yyyy-MM-dd HH:mm:ss"); pos += 4; break;
                case 's': int t = (int)Ler(q, pos, n); v[nome] = Texto(q, pos + n, t); pos += n + t; break;
                case 'r': var inv = q[pos..(pos + n)]; Array.Reverse(inv); v[nome] = Texto(inv, 0, n); pos += n; break;
                case '*': v[nome] = Texto(q, pos, q.Length - pos); pos = q.Length; break;
                case '#': v[nome] = Convert.ToHexString(q, pos, q.Length - pos); pos = q.Length; break;
                case 'p':
                    var pares = new List<string>();
                    for (int i = q[pos++]; i > 0; i--)
                    {
                        string a = Texto(q, pos + 1, q[pos]); pos += 1 + q[pos];
                        pares.Add($"{a}: {Texto(q, pos + 1, q[pos])}"); pos += 1 + q[pos];
                    }
                    v[nome] = "[" + string.Join("; ", pares) + "]";
                    break;
            }
            if (pos > q.Length) throw new IndexOutOfRangeException();
        }
        return v;
    }

    private sealed class Escritor
    {
        public readonly MemoryStream M = new MemoryStream();
        public Escritor N(long valor, int n) { for (int i = n - 1; i >= 0; i--) M.WriteByte((byte)(valor >> (8 * i))); return this; }
        public Escritor B(byte[] dados) { M.Write(dados); return this; }
        public Escritor T(string texto, int tamanho) { var b = Encoding.UTF8.GetBytes(texto ?? ""); return N(b.Length, tamanho).B(b); }
    }

    private static byte[] Fixo(string texto, int n, bool esquerda, char preenche)
    {
        texto ??= "";
        texto = texto.Length > n ? texto[..n] : esquerda ? texto.PadLeft(n, preenche) : texto.PadRight(n, preenche);
        var b = new byte[n];
        Encoding.UTF8.GetBytes(texto).AsSpan(0, Math.Min(n, Encoding.UTF8.GetByteCount(texto))).CopyTo(b);
        return b;
    }

    // PersonId de 23 bytes, alinhado à direita com espaços (como o driver escreve o seu no M02_01).
    private static byte[] Pessoa(string id) => Fixo(id, 23, true, ' ');

    private static long Num(JsonNode o, string nome) => o?[nome] == null ? 0 : long.Parse(o[nome].ToString());

    private static void EscreverDispositivos(Escritor w, int[] codigos)
    {
        var lista = dispositivos.Where(d => codigos == null || codigos.Contains((int)Num(d, "Codigo")) || codigos.Contains((int)Num(d, "Gerenciador")))
            .OrderBy(d => Num(d, "Categoria") == 1 ? 0 : 1).ToList();
        w.N(lista.Count, 2);
        foreach (var d in lista)
        {
            w.N(Num(d, "Codigo"), 4).N(Num(d, "Gerenciador"), 4).T(d["Descricao"]?.ToString(), 1).N(Num(d, "Categoria"), 1);
            foreach (var campo in Categorias[(int)Num(d, "Categoria")].Split(' '))
            {
                var nome = campo.Split(':')[0];
                switch (campo.Split(':')[1])
                {
                    case "u1": w.N(Num(d, nome), 1); break;
                    case "i2": w.N(Num(d, nome), 2); break;
                    case "i4": w.N(Num(d, nome), 4); break;
                    case "s1": w.T(d[nome]?.ToString(), 1); break;
                    case "pe":
                        var props = d[nome]?.AsObject().ToList() ?? new();
                        w.N(props.Count, 1);
                        foreach (var p in props) w.T(p.Key, 1).T(p.Value?.ToString(), 2);
                        break;
                    case "ma":
                        var msgs = d[nome]?.AsArray().ToList() ?? new();
                        w.N(msgs.Count, 1);
                        foreach (var x in msgs)
                            w.N(Num(x, "Evento"), 2).T(x["Mensagem"]?.ToString(), 1).N(Num(x, "ExibeDataHora"), 1).N(Num(x, "ExibeCartao"), 1);
                        break;
                }
            }
        }
    }

    private static int GerenciadorDe(int codigo)
    {
        var d = dispositivos.FirstOrDefault(x => Num(x, "Codigo") == codigo);
        return d != null && Num(d, "Gerenciador") != 0 ? (int)Num(d, "Gerenciador") : codigo;
    }

    private static JsonNode PessoaPor(string campo, string valor)
    {
        lock (trava) return pessoas.FirstOrDefault(p => p?[campo]?.ToString() == valor?.Trim());
    }

    private static string NomeDaPessoa(string id) => PessoaPor("idtPes", id)?["name"]?.ToString();

    private static long MilissegundosFoto(string id)
    {
        var data = PessoaPor("idtPes", id)?["dataFoto"]?.ToString();
        var quando = data != null ? DateTime.Parse(data) : DateTime.Now;
        return (long)(quando - DateTime.UnixEpoch).TotalMilliseconds;
    }

    #endregion

    #region Comandos

    private const string Ajuda = @"comandos (DISP = código do dispositivo; PESSOA = idtPes; DATA = yyyy-MM-dd[THH:mm:ss]):
  cartoes DISP SOBRESCREVE CARTAO[:PESSOA[:TECNOLOGIA[:TIPO]]]...   M05_03 (pessoa padrão: a do cartão em pessoas.json)
  excluicartoes DISP [CARTAO...]       M05_06 (sem cartões: todos)
  status|bloqueia|desbloqueia|emergencia|fimemergencia|libera DISP    M06_01..M06_06
  datahora DISP                        M04_01
  alive                                M04_06
  feriados DISP DATA...                M05_02
  excluiferiados DISP                  M05_05
  dispositivos [CODIGO...]             M05_33 atualiza (do arquivo de dispositivos; sem códigos: todos)
  excluidispositivos CODIGO...         M05_33 exclui
  foto DISP PESSOA [CPF]               M05_43 (data da foto: a de pessoas.json)
  faces DISP PESSOA[:CPF]...           M05_44
  datafoto PESSOA [DATA]               muda a data da foto no Senior Ronda (padrão: agora)
  hex BYTES...                         envia um quadro bruto
  silencio                             deixa de responder M02_02 (de novo: volta a responder)
  (o nome da mensagem, ex. M05_03, também serve de comando)";

    private static void LerComandos()
    {
        var entrada = new StreamReader(Console.OpenStandardInput());
        while (true)
        {
            var linha = entrada.ReadLine();
            if (linha == null) { Thread.Sleep(300); continue; }
            try { Executar(linha.Split(' ', StringSplitOptions.RemoveEmptyEntries)); }
            catch (Exception ex) { Log($"comando inválido ({ex.Message}); digite ajuda"); }
        }
    }

    private static void Executar(string[] p)
    {
        if (p.Length == 0) return;
        var a = p[1..];
        int Disp() => int.Parse(a[0]);
        var w = new Escritor();
        switch (p[0].ToLowerInvariant())
        {
            case "cartoes": case "m05_03":
                var cartoes = a[2..].Select(c => c.Split(':')).ToList();
                w.N(1, 1).N(int.Parse(a[1]), 1).N(Disp(), 4).N(cartoes.Count, 4);
                lock (trava)
                {
                    if (!cartoesEnviados.TryGetValue(Disp(), out var lista) || a[1] == "1") cartoesEnviados[Disp()] = lista = new();
                    foreach (var c in cartoes)
                    {
                        var pessoa = c.Length > 1 ? c[1] : PessoaPor("cartao", c[0])?["idtPes"]?.ToString() ?? c[0];
                        lista[long.Parse(c[0])] = pessoa;
                        w.N(long.Parse(c[0]), 8).B(Pessoa(pessoa)).N(c.Length > 2 ? int.Parse(c[2]) : 1, 1).N(c.Length > 3 ? int.Parse(c[3]) : 1, 1).N(0, 1);
                    }
                }
                Novo(5, 3, w);
                break;
            case "excluicartoes": case "m05_06":
                w.N(Disp(), 4).N(a.Length - 1, 4);
                lock (trava)
                    foreach (var c in a[1..].Select(long.Parse))
                    {
                        w.N(c, 8);
                        if (cartoesEnviados.TryGetValue(Disp(), out var lista)) lista.Remove(c);
                    }
                if (a.Length == 1) lock (trava) cartoesEnviados.Remove(Disp());
                Novo(5, 6, w);
                break;
            case "status": case "m06_01": Novo(6, 1, w.N(Disp(), 4)); break;
            case "bloqueia": case "m06_02": Novo(6, 2, w.N(Disp(), 4)); break;
            case "desbloqueia": case "m06_03": Novo(6, 3, w.N(Disp(), 4)); break;
            case "emergencia": case "m06_04": Novo(6, 4, w.N(Disp(), 4)); break;
            case "fimemergencia": case "m06_05": Novo(6, 5, w.N(Disp(), 4)); break;
            case "libera": case "m06_06": Novo(6, 6, w.N(Disp(), 4)); break;
            case "datahora": case "m04_01": Novo(4, 1, w.N(Disp(), 4)); break;
            case "alive": case "m04_06": Novo(4, 6, w); break;
            case "feriados": case "m05_02":
                w.N(Disp(), 4).N(a.Length - 1, 4);
                foreach (var d in a[1..]) w.N((long)(DateTime.Parse(d) - DateTime.UnixEpoch).TotalSeconds, 8);
                Novo(5, 2, w);
                break;
            case "excluiferiados": case "m05_05": Novo(5, 5, w.N(Disp(), 4)); break;
            case "dispositivos": case "m05_33":
                EscreverDispositivos(w.N(1, 1), a.Length == 0 ? null : a.Select(int.Parse).ToArray());
                Novo(5, 33, w);
                break;
            case "excluidispositivos":
                w.N(2, 1).N(a.Length, 2);
                foreach (var c in a) w.N(int.Parse(c), 4);
                Novo(5, 33, w);
                break;
            case "foto": case "m05_43":
                Novo(5, 43, w.N(Disp(), 4).B(Pessoa(a[1])).N(MilissegundosFoto(a[1]), 8).B(Fixo(a.Length > 2 ? a[2] : "", 12, true, '0')));
                break;
            case "faces": case "m05_44":
                w.N(Disp(), 4).N(a.Length - 1, 4);
                foreach (var f in a[1..].Select(x => x.Split(':')))
                {
                    var cpf = Encoding.UTF8.GetBytes(f.Length > 1 ? f[1] : "");
                    w.N(31 + cpf.Length, 4).B(Pessoa(f[0])).N(MilissegundosFoto(f[0]), 8).B(cpf);
                }
                Novo(5, 44, w);
                break;
            case "datafoto":
                var alvo = PessoaPor("idtPes", a[0]) ?? throw new ArgumentException($"pessoa {a[0]} não existe");
                var data = a.Length > 1 ? DateTime.Parse(a[1]) : DateTime.Now;
                lock (trava) alvo["dataFoto"] = data.ToString("yyyy-MM-ddTHH:mm:ss");
                Log($"pessoa {a[0]}: dataFoto {alvo["dataFoto"]}");
                break;
            case "silencio":
                silencio = !silencio;
                Log(silencio ? "M02_02 sem resposta" : "M02_02 respondidas");
                break;
            case "hex": EnviarBruto(Convert.FromHexString(string.Concat(a))); break;
            case "ajuda": Console.WriteLine(Ajuda); break;
            default: Log($"comando desconhecido: {p[0]} (ajuda lista os comandos)"); break;
        }
    }

    private static void Novo(int instrucao, int comando, Escritor corpo)
    {
        byte num;
        lock (trava) num = ++numero;
        Enviar(num, instrucao, comando, corpo);
    }

    #endregion

    #region HTTP

    private static void ResponderHttp(HttpListenerContext ctx)
    {
        try
        {
            var caminho = ctx.Request.Url.AbsolutePath.Trim('/');
            byte[] corpo = null;
            string tipo = "application/json";
            if (caminho == "servlet/pessoas/data")
            {
                lock (trava) corpo = Encoding.UTF8.GetBytes(new JsonObject { ["listaPessoas"] = pessoas.DeepClone() }.ToJsonString());
            }
            else if (caminho == "servlet/fotos")
            {
                var id = (ctx.Request.QueryString["idtpes"] ?? "").Trim();
                var arquivo = Path.Combine(pastaFotos, id + ".jpg");
                if (id.Length > 0 && id.All(char.IsLetterOrDigit) && File.Exists(arquivo))
                {
                    corpo = File.ReadAllBytes(arquivo);
                    tipo = "image/jpeg";
                }
            }
            Log($"HTTP {ctx.Request.HttpMethod} {ctx.Request.Url.PathAndQuery} -> {(corpo == null ? 404 : 200)} {corpo?.Length}");
            ctx.Response.StatusCode = corpo == null ? 404 : 200;
            if (corpo != null)
            {
                ctx.Response.ContentType = tipo;
                ctx.Response.ContentLength64 = corpo.Length;
                ctx.Response.OutputStream.Write(corpo);
            }
        }
        catch (Exception ex)
        {
            Log($"HTTP erro: {ex.Message}");
            ctx.Response.StatusCode = 500;
        }
        ctx.Response.Close();
    }

    #endregion
}
