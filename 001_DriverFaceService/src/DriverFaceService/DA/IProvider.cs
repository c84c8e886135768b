/*
 * Abstracts the database provider behind ADO.NET base types. ConexaoDao holds one and opens its
 * connection through Conexao, and Sqlite reports open failures through the ref int with a null
 * result.
 */
using System.Data.Common;

namespace DriverFaceService.DA
{
    /// <summary>
    /// Cria os metodos que manipularão o banco de dados
    /// </summary>
    internal interface IProvider
    {
        DbConnection Conexao(string local, string nomeBanco, string usuario, string senha, string caminho, ref int erro);
        DbCommand Comando(string query, DbConnection conexao);
        DbParameter Parametro(string parameterName, object value);
        DbParameter ParametroDateTime(string parameterName, object value);
        bool TestarConexao(string local, string nomeBanco, string usuario, string senha, string caminho, ref int erroConexao);
    }
}
