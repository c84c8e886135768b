/*
 * Implements IProvider on SQLite through System.Data.SQLite. Conexao builds a connection string
 * whose data source is nomeBanco, opens it and returns the open connection. On a SQLiteException
 * it logs through Utils.Erro, copies the error code into the ref argument and returns null.
 * Comando and the two parameter factories wrap the SQLite ADO.NET types so callers can stay on
 * DbConnection, DbCommand and DbParameter. TestarConexao reuses Conexao and reports whether an
 * open connection came back.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using DriverFaceService.Servico;

namespace DriverFaceService.DA.Bancos
{
    /// <summary>
    /// Classe responsável por gerenciar as manipulações nos banco de dados.
    /// </summary>
    internal class Sqlite : IProvider
    {

        /// <summary>
        /// Callers must check for null, because only a SQLiteException is turned into a null
        /// result. On success erro keeps whatever value the caller passed in.
        /// </summary>
        public DbConnection Conexao(string local, string nomeBanco, string usuario, string senha, string caminho, ref int erro)
        {
            SQLiteConnection conexao;
            string StrConexao;

            try
            {
                // failifmissing=True makes Open fail when the database file does not exist instead
                // of creating an empty one. pooling=False gives every call its own physical
                // connection, and synchronous=Full waits for writes to reach the disk.
                StrConexao = String.Format(@"read only=False;
                                                    synchronous=Full;
                                                    data source={0};
                                                    default timeout=10000;
                                                    pooling=False;
                                                    failifmissing=True;
                                                    version=3;
                                                    journal mode=Default", nomeBanco);
                conexao = new SQLiteConnection(StrConexao);
                conexao.Open();
                return conexao;
            }
            catch (SQLiteException ex)
            {
                // Other exception types are not caught here and reach the caller, as with
                // TestarConexao.
                Utils.Erro(ex);
                erro = ex.ErrorCode;
                return null;
            }
        }

        public DbCommand Comando(string query, DbConnection conexao)
        {

            // The cast requires a SQLiteConnection. Any other DbConnection throws
            // InvalidCastException.
            return new SQLiteCommand(query, (SQLiteConnection)conexao);
        }

        public DbParameter Parametro(string parameterName, object value)
        {
            // No DbType is given, so the SQLite parameter infers its type from the runtime type of
            // value.
            return new SQLiteParameter(parameterName, value);
        }

        public DbParameter ParametroDateTime(string parameterName, object value)
        {
            // The DbType is fixed to DateTime before Value is set, so the value is bound as a date
            // whatever object type it arrives as.
            var parametro = new SQLiteParameter(parameterName, DbType.DateTime);
            parametro.Value = value;
            return parametro;
        }

        public bool TestarConexao(string local, string nomeBanco, string usuario, string senha, string caminho, ref int erroConexao)
        {
            try
            {
                // Conexao may return null. The using block accepts that, and the method then falls
                // through to return false.
                using (SQLiteConnection conexao = (SQLiteConnection)Conexao(local, nomeBanco, usuario, senha, caminho, ref erroConexao))
                {
                    if (conexao != null)
                    {
                        if (conexao.State == ConnectionState.Open)
                        {
                            // The connection is only opened to prove it works. It is closed right
                            // away, and the using block disposes it again on exit.
                            conexao.Close();
                            conexao.Dispose();

                            return true;
                        }
                        else
                        {
                            conexao.Close();
                            conexao.Dispose();

                        }
                    }
                }

                return false;
            }
            catch (Exception exception)
            {
                // Only the message is carried over. The original exception type and stack trace
                // are not kept in the new Exception.
                throw new Exception(exception.Message);
            }
        }
    }
}
