// Stand-in: o registro do Windows (Microsoft.Win32.Registry), que estas máquinas não têm.
// Compilado só fora do Windows (ver os .csproj); no Windows vale o registro real.
// As chaves vêm do arquivo de texto indicado pela variável de ambiente REGISTRO_BRIMENO:
// seções como [HKEY_LOCAL_MACHINE\Software\Brimeno\DriverFacialBrimenoXT] e linhas Nome=Valor.
// Só leitura; OpenSubKey devolve null para uma chave que não está no arquivo, como o registro real.
namespace Microsoft.Win32
{
    internal static class Registry
    {
        public static RegistryKey LocalMachine
        {
            get { return new RegistryKey("HKEY_LOCAL_MACHINE"); }
        }
    }

    internal class RegistryKey : IDisposable
    {
        private readonly string nome;

        internal RegistryKey(string nome)
        {
            this.nome = nome;
        }

        /// <summary>
        /// writable is ignored here; the real Registry opens the key for writing when it is true.
        /// </summary>
        public RegistryKey OpenSubKey(string name, bool writable = false)
        {
            var caminho = nome + "\\" + name;
            foreach (var chave in LerArquivo().Keys)
            {
                if (chave.Equals(caminho, StringComparison.OrdinalIgnoreCase) || chave.StartsWith(caminho + "\\", StringComparison.OrdinalIgnoreCase))
                    return new RegistryKey(caminho);
            }
            return null;
        }

        /// <summary>Nada a liberar: a chave é só o seu nome.</summary>
        public void Dispose()
        {
        }

        public object GetValue(string name)
        {
            // Always a string here; real DWORD values come back as int.
            if (LerArquivo().TryGetValue(nome, out var valores) && valores.TryGetValue(name, out var valor))
                return valor;
            return null;
        }

        private static Dictionary<string, Dictionary<string, string>> LerArquivo()
        {
            var chaves = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            var arquivo = Environment.GetEnvironmentVariable("REGISTRO_BRIMENO");
            if (string.IsNullOrEmpty(arquivo) || !File.Exists(arquivo))
                return chaves;

            Dictionary<string, string> valores = null;
            foreach (var linha in File.ReadAllLines(arquivo).Select(l => l.Trim()))
            {
                if (linha.StartsWith("[") && linha.EndsWith("]"))
                {
                    var chave = linha.Substring(1, linha.Length - 2);
                    if (!chaves.TryGetValue(chave, out valores))
                        chaves[chave] = valores = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                }
                else if (valores != null && linha.Contains('=') && !linha.StartsWith(";"))
                {
                    var posicao = linha.IndexOf('=');
                    valores[linha.Substring(0, posicao).Trim()] = linha.Substring(posicao + 1).Trim();
                }
            }
            return chaves;
        }
    }
}
