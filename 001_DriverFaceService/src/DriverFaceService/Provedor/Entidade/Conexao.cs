/*
 * Holds database connection settings: database name, server, credentials, authentication mode,
 * database type, file path and provider name.
 */
namespace DriverFaceService.Provedor.Entidade
{
    class Conexao
    {
        public string NomeBanco { get; set; }
        public string Servidor { get; set; }
        public string Usuario { get; set; }
        public string Senha { get; set; }
        public string Autenticacao { get; set; }
        public int TipoBanco { get; set; }
        public string Caminho { get; set; } // caso for conexão do banco SQLITE
        public string Provedor { get; set; }
    }
}
