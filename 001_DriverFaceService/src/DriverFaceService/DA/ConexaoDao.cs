/*
 * Keeps one lazily opened database connection per ConexaoDao and obtains it through an IProvider,
 * which the constructor sets to Sqlite. GetInstance(Conexao) stores the settings in a static field
 * and creates a new shared instance through Iniciar. The parameterless GetInstance returns the
 * last shared instance, or null if Iniciar has never run. ConexaoEscritaLeitura opens the
 * connection on first use and reopens it if it is closed. Dispose closes it and clears the field,
 * so the next call connects again.
 */
using System.Data.SqlClient;
using DriverFaceService.Provedor.Entidade;
using DriverFaceService.DA.Bancos;
using DriverFaceService.Servico;
using System.Data.Common;
using System;
using DriverFaceService.Servico.Online;

namespace DriverFaceService.DA
{
    class ConexaoDao : IDisposable
    {
        /// <summary>
        /// Per-instance settings. When they are still null at first connection, the static settings
        /// from GetInstance(Conexao) are copied in.
        /// </summary>
        public Conexao PrpConexao;
        static Conexao stPrpConexao;
        DbConnection ConEscritaLeitura;

        IProvider provedor;
        public IProvider Provedor
        {
            get { return provedor; }
            set { provedor = value; }
        }

        /// <summary>
        /// Each GetInstance(Conexao) call replaces this instance. An earlier instance keeps its own
        /// connection until it is disposed.
        /// </summary>
        static ConexaoDao conexoes;
        public static ConexaoDao GetInstance()
        {
            return conexoes;
        }

        public static ConexaoDao GetInstance(Conexao Conn)
        {
            stPrpConexao = Conn;
            ConexaoDao.Iniciar(stPrpConexao.TipoBanco);
            return conexoes;
        }

        /// <summary>
        /// Creates a fresh ConexaoDao, which always uses the SQLite provider.
        /// </summary>
        public static void Iniciar(int TipoBanco)
        {
            conexoes = new ConexaoDao();
        }
        public ConexaoDao()
        {
            provedor = new Sqlite();
        }
        public DbConnection ConexaoEscritaLeitura()
        {
            try
            {
                int erro = 0;
                // The connection is created only on the first call or after Dispose has cleared
                // the field.
                if (ConEscritaLeitura == null)
                {
                    if (PrpConexao == null)
                    {
                        PrpConexao = stPrpConexao;
                    }
                    // When the provider returns null, the State check below throws. That lands in
                    // the catch, so the caller gets null.
                    ConEscritaLeitura = provedor.Conexao(PrpConexao.Servidor, PrpConexao.NomeBanco, PrpConexao.Usuario, PrpConexao.Senha, PrpConexao.Caminho, ref erro);
                }
                // A connection that was created earlier but has since been closed is reopened, not
                // rebuilt.
                if (ConEscritaLeitura.State != System.Data.ConnectionState.Open)
                {
                    ConEscritaLeitura.Open();
                }
                return ConEscritaLeitura;
            }
            catch (Exception er)
            {
                // Any failure marks the shared OnlineControllerFace instance inactive before
                // logging, and the caller gets null.
                OnlineControllerFace.GetInstance().Ativa = false;
                Utils.Erro(er);
                return null;
            }
        }

        /// <summary>
        /// Only checks the state; it never opens anything. It returns false when no connection was
        /// ever created, and also when the connection is closed, which is logged as an error.
        /// </summary>
        public bool ConexaoAtiva()
        {
            if (ConEscritaLeitura != null)
            {
                if (ConEscritaLeitura.State != System.Data.ConnectionState.Open)
                {
                    Utils.Erro(new Exception("A conexão com o banco está fechada!"));
                    return false;
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        public void Dispose()
        {
            if (ConEscritaLeitura != null)
            {
                ConEscritaLeitura.Close();
                ConEscritaLeitura.Dispose();
                ConEscritaLeitura = null;
            }
        }
    }
}
