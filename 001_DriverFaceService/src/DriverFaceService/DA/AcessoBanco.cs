/*
 * Runs SQL text on the shared read-write connection that ConexaoDao.GetInstance provides, and
 * turns column values that may be null or DBNull into plain defaults. Each execute helper builds a
 * new command through Comando, attaches the optional parameters and disposes the command when it
 * returns. The reader that ExecuteReader returns belongs to the caller, and the callers here wrap
 * it in using.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace DriverFaceService.DA
{
    /// <summary>
    /// Base das classes de acesso ao banco: executa as consultas na conexão do ConexaoDao
    /// </summary>
    public class AcessoBanco
    {
        /// <summary>
        /// The provider creates the command already bound to the read-write connection. A null list
        /// means the query runs with no parameters.
        /// </summary>
        private DbCommand Comando(string query, List<DbParameter> parametros)
        {
            ConexaoDao conexao = ConexaoDao.GetInstance();
            DbCommand comando = conexao.Provedor.Comando(query, conexao.ConexaoEscritaLeitura());
            if (parametros != null)
            {
                comando.Parameters.AddRange(parametros.ToArray());
            }
            return comando;
        }

        protected DbDataReader ExecuteReader(string query, List<DbParameter> parametros = null)
        {
            using (DbCommand comando = Comando(query, parametros))
            {
                // The command is disposed when this method returns, but the reader is handed back
                // for the caller to read and then dispose.
                return comando.ExecuteReader();
            }
        }

        protected int ExecuteNonQuery(string query, List<DbParameter> parametros = null)
        {
            using (DbCommand comando = Comando(query, parametros))
            {
                return comando.ExecuteNonQuery();
            }
        }

        protected int ValidarDadoInt(object dado)
        {
            // Null and DBNull both give 0. Any other value goes through Convert.ToInt32, so "12"
            // gives 12, while a non-numeric string or a value out of range throws.
            return dado == null || dado == DBNull.Value ? 0 : Convert.ToInt32(dado);
        }

        protected long ValidarDadoInt64(object dado)
        {
            return dado == null || dado == DBNull.Value ? 0 : Convert.ToInt64(dado);
        }

        protected string ValidarDadoString(object dado)
        {
            // Trims the text, so " ab " becomes "ab". Null and DBNull give "".
            return dado == null || dado == DBNull.Value ? "" : dado.ToString().Trim();
        }

        protected bool ValidarDadoBool(object dado)
        {
            // Short-circuits, so DBNull never reaches Convert. 1 gives true and 0 gives false.
            return dado != null && dado != DBNull.Value && Convert.ToBoolean(dado);
        }
    }
}
