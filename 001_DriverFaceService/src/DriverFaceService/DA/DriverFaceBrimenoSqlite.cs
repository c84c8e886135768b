/*
 * Reads and writes the SQLite tables of the face-reader driver. LeitorFacial holds the readers,
 * PessoaLeitorFacial links persons and cards to each reader, Comandos queues commands per reader,
 * and Feriados holds holiday dates per reader. Queries run through ExecuteReader and
 * ExecuteNonQuery inherited from AcessoBanco. Many text values are bound as SQLiteParameter, while
 * ids, flags, dates and some personId filters are written straight into the SQL text. Several
 * methods count rows first and then choose INSERT or UPDATE. Most methods catch, log and return
 * false, null or nothing, but the Comandos listing and deletion, AtualizarDataFoto and
 * AtualizarCPF let exceptions reach the caller.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using DriverFaceService.Servico.BI.Entidade;
using DriverFaceService.Servico;
using DriverFaceBrimeno;
using DriverFaceService.Facial.BI.Entidade;
using System.Data.SQLite;
using System.Linq;
using DriverFaceBrimeno.Entity;
using CydeVik.Entidades;
using RegistroDriverFace;

namespace DriverFaceService.DA
{
    public class DriverFaceBrimenoSqlite : AcessoBanco, ISistema
    {
        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal; for example
        /// O'Neil becomes O''Neil. A null input gives null, which string interpolation writes as
        /// empty, so the filter becomes personId = ''.
        /// </summary>
        private static string EscaparTexto(string valor)
        {
            return valor?.Replace("'", "''");
        }

        /// <summary>
        /// Inserts a reader only when no row has its Id, and never updates an existing one. Status
        /// is always stored as 'False', and sincronizado is stored as the text 'True' or 'False'.
        /// </summary>
        public void RegistraLeitores(LeitorFacial leitor, bool sincronizado)
        {
            try
            {
                string admincol = "";
                string adminstr = "";
                var parametros = new List<DbParameter>();
                parametros.Add(new SQLiteParameter("@NumeroSerial", leitor.NumeroSerial ?? ""));
                parametros.Add(new SQLiteParameter("@Ip", leitor.Ip ?? ""));

                // The admin columns are added only when both user and password are non-empty.
                // Otherwise the INSERT leaves them to the table defaults.
                if (!string.IsNullOrEmpty(leitor.UsuarioAdmin) && !string.IsNullOrEmpty(leitor.SenhaAdmin))
                {
                    admincol = ", UsuarioAdmin, SenhaAdmin";
                    adminstr = ", @UsuarioAdmin, @SenhaAdmin";
                    parametros.Add(new SQLiteParameter("@UsuarioAdmin", leitor.UsuarioAdmin));
                    parametros.Add(new SQLiteParameter("@SenhaAdmin", leitor.SenhaAdmin));
                }
                using (DbDataReader reader = ExecuteReader($"SELECT COUNT(*) AS Qnt FROM LeitorFacial " +
                    $"WHERE IdLeitorFacial = {leitor.Id} "))
                {
                    if (reader.Read())
                    {
                        // A count above zero means the reader already exists, and nothing is
                        // written.
                        if (Convert.ToInt64(reader["Qnt"]) <= 0)
                        {
                            ExecuteNonQuery($"INSERT INTO LeitorFacial(IdLeitorFacial, " +
                            $"NumeroSerial, Ip, Status, Sincronizado, Gmt {admincol}) " +
                            $"VALUES ({leitor.Id}, @NumeroSerial, @Ip, 'False', '{sincronizado}',{leitor.Gmt} {adminstr})", parametros);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are only logged, so the caller cannot tell whether the insert happened.
                DriverFaceBrimeno.Utils.LogInfo($"Erro ao registrar o leitor [{leitor.Id}] na base DriverFaceBrimeno");
                DriverFaceBrimeno.Utils.LogError(e, $"Erro ao tentar registrar o leitor [{leitor.Id}]. [DriverFaceBrimenoSqlite/RegistraLeitores]");
            }
        }

        /// <summary>
        /// Removes only the LeitorFacial row. Card links in PessoaLeitorFacial and queued Comandos
        /// rows are left in place.
        /// </summary>
        public void DeletaLeitor(long idLeitor)
        {
            try
            {
                ExecuteNonQuery($"DELETE FROM LeitorFacial WHERE IdLeitorFacial = {idLeitor}");
            }
            catch (Exception e)
            {
                DriverFaceBrimeno.Utils.LogInfo($"Erro ao deletar o leitor [{idLeitor}] da base DriverFaceBrimeno");
                DriverFaceBrimeno.Utils.LogError(e, $"Erro ao tentar deletar o leitor [{idLeitor}]. [DriverFaceBrimenoSqlite/DeletaLeitor]");
            }
        }

        /// <summary>
        /// Overwrites a reader row with the given values and stores senha, not leitor.SenhaAdmin,
        /// as the admin password.
        /// </summary>
        private void AtualizarLeitorFacial(LeitorFacial leitor, string senha)
        {
            try
            {
                // When NumeroSerial is null, the serial and description columns are left
                // untouched. An empty string still assigns them, which writes ''.
                string numerolocal = (leitor.NumeroSerial == null ? "" : "NumeroSerial = @NumeroSerial, Descricao = @Descricao, ");
                if (!string.IsNullOrEmpty(leitor.NumeroSerial))
                {
                    // Blanks the serial and description on every row that already holds this
                    // serial, including this reader's own row. The UPDATE below then assigns it
                    // again, so a serial can belong to only one reader.
                    ExecuteNonQuery("UPDATE LeitorFacial SET NumeroSerial = '', Descricao = '' WHERE NumeroSerial = @NumeroSerial;",
                        new List<DbParameter> { new SQLiteParameter("@NumeroSerial", leitor.NumeroSerial) });
                }
                // Status and Sincronizado are written as quoted text from their ToString, and Gmt
                // as a bare number. UsuarioAdmin and SenhaAdmin are always overwritten, with ''
                // when no value is given.
                string query = $"UPDATE LeitorFacial SET {numerolocal} Ip = @Ip, Status = '{leitor.Status}', " +
                                    $"Sincronizado = '{leitor.Sincronizado}', Gmt = {leitor.Gmt}, " +
                                    "UsuarioAdmin = @UsuarioAdmin, " +
                                    "SenhaAdmin = @SenhaAdmin " +
                                    $"WHERE idLeitorFacial = {leitor.Id};";

                var parametros = new List<DbParameter>();
                if (leitor.NumeroSerial != null)
                {
                    parametros.Add(new SQLiteParameter("@NumeroSerial", leitor.NumeroSerial));
                    parametros.Add(new SQLiteParameter("@Descricao", leitor.Descricao ?? ""));
                }
                parametros.Add(new SQLiteParameter("@Ip", leitor.Ip ?? ""));
                parametros.Add(new SQLiteParameter("@UsuarioAdmin", leitor.UsuarioAdmin == null ? "" : leitor.UsuarioAdmin));
                parametros.Add(new SQLiteParameter("@SenhaAdmin", string.IsNullOrEmpty(senha) ? "" : senha));

                ExecuteNonQuery(query, parametros);
            }
            catch (Exception)
            {
                // Rethrows to AtualizaLeitor, which logs the error.
                throw;
            }
        }

        /// <summary>
        /// Updates a known reader after normalizing its admin password, and registers an unknown
        /// one instead.
        /// </summary>
        public void AtualizaLeitor(LeitorFacial leitor)
        {
            try
            {
                using (DbDataReader reader = ExecuteReader($"SELECT COUNT(*) AS Qnt, UsuarioAdmin, SenhaAdmin " +
                    $"FROM LeitorFacial WHERE idLeitorFacial = {leitor.Id}"))
                {
                    if (reader.Read())
                    {
                        if (Convert.ToInt64(reader["Qnt"]) > 0)
                        {
                            string senha = String.Empty;
                            // A password is kept only if it is all digits and at most 8
                            // characters; anything else becomes SENHA_ADMIN_PADRAO. For example,
                            // "1234" is kept, "12a4" and the 9-digit "123456789" are replaced, and
                            // "" fails the regex, which needs at least one digit.
                            if (leitor.SenhaAdmin != null)
                            {
                                senha = leitor.SenhaAdmin.ToString();
                                System.Text.RegularExpressions.Regex oRegex = new System.Text.RegularExpressions.Regex("^[0-9]+$");
                                senha = oRegex.IsMatch(senha) ? senha : Provedor.Constantes.SENHA_ADMIN_PADRAO;
                                senha = senha.Length > 8 ? Provedor.Constantes.SENHA_ADMIN_PADRAO : senha;
                            }
                            else
                            {
                                senha = Provedor.Constantes.SENHA_ADMIN_PADRAO;
                            }
                            AtualizarLeitorFacial(leitor, senha);
                        }
                        else
                        {
                            // An unknown reader is inserted with Sincronizado false.
                            RegistraLeitores(leitor, false);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                DriverFaceBrimeno.Utils.LogInfo($"Erro ao tentar o atualizar [{leitor.Id}] da base DriverFaceBrimeno");
                DriverFaceBrimeno.Utils.LogError(e, $"Erro ao tentar atualizar o leitor [{leitor.Id}]. [DriverFaceBrimenoSqlite/AtualizaLeitor/device]");
            }
        }

        /// <summary>
        /// Inserts or updates a person's card for one reader, keyed by personId, reader and
        /// TipoCartao. The name is always "Pessoa " followed by the personId. It then returns
        /// whether the person has a non-empty card on that reader. It returns false when no row is
        /// found or an error occurs.
        /// </summary>
        public bool RegistraCartaoPessoa(int idLeitorFacial, Cartao cartao)
        {
            try
            {
                var parametros = new List<DbParameter>();
                parametros.Add(new SQLiteParameter("@personId", cartao.PersonId ?? ""));
                parametros.Add(new SQLiteParameter("@cartao", cartao.NumeroCartao ?? ""));
                parametros.Add(new SQLiteParameter("@nome", "Pessoa " + cartao.PersonId));

                using (DbDataReader reader = ExecuteReader($"SELECT COUNT(*) AS Qnt FROM PessoaLeitorFacial " +
                    $"WHERE personId = '{EscaparTexto(cartao.PersonId)}' AND idLeitorFacial = {idLeitorFacial} AND TipoCartao = {cartao.TipoCartao}"))
                {
                    if (reader.Read())
                    {
                        if (Convert.ToInt64(reader["Qnt"]) <= 0)
                        {
                            ExecuteNonQuery($"INSERT INTO PessoaLeitorFacial(idLeitorFacial, personId, cartao, nome, TipoCartao) " +
                                $"VALUES({idLeitorFacial}, @personId, @cartao, @nome, {cartao.TipoCartao})", parametros);
                        }
                        else
                        {
                            ExecuteNonQuery($"UPDATE PessoaLeitorFacial SET nome = @nome, " +
                                $"cartao = @cartao  WHERE personId = @personId AND " +
                                $"idLeitorFacial = {idLeitorFacial} AND tipoCartao = {cartao.TipoCartao}", parametros);
                            DriverFaceBrimeno.Utils.LogInfo($"O cadastro do usuário [personId: {cartao.PersonId}] - '{("Pessoa " + cartao.PersonId)}' foi atualizado");
                        }
                    }
                }

                // This second lookup does not filter by TipoCartao. When a person has rows for
                // several card types, the first row returned decides the result.
                using (DbDataReader reader = ExecuteReader($"SELECT * FROM PessoaLeitorFacial WHERE " +
                    $"personId = '{EscaparTexto(cartao.PersonId)}' AND idLeitorFacial = {idLeitorFacial}"))
                {
                    if (reader != null)
                    {
                        if (reader.Read())
                        {
                            // A NULL cartao column reads as DBNull, whose ToString is empty, so it
                            // also yields false.
                            if (string.IsNullOrEmpty(reader["cartao"].ToString()))
                            {
                                return false;
                            }

                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                DriverFaceBrimeno.Utils.LogInfo($"Erro ao tentar cadastrar a pessoa [id: {cartao.PersonId}] '{ "Pessoa: " + cartao.PersonId}' na base DriverFaceBrimeno");
                DriverFaceBrimeno.Utils.LogError(e, $"Erro ao tentar cadastrar a pessoa [id: {cartao.PersonId}] '{ "Pessoa " + cartao.PersonId}'. [DriverFaceBrimenoSqlite/RegistraPessoa]");
            }

            return false;
        }

        /// <summary>
        /// Removes every card link of one reader. It returns false only when ExecuteNonQuery
        /// throws, and that error is not logged.
        /// </summary>
        public bool ExcluirTodasPessoasCartao(int dispositivo)
        {
            try
            {
                ExecuteNonQuery($"DELETE FROM PessoaLeitorFacial WHERE idLeitorFacial = {dispositivo}");
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes only the links whose cartao text matches exactly on that reader. A null card is
        /// matched as ''.
        /// </summary>
        public bool ExcluirCartao(int dispositivo, string cartao)
        {
            try
            {
                ExecuteNonQuery($"DELETE FROM PessoaLeitorFacial WHERE idLeitorFacial = {dispositivo} And cartao = @cartao",
                    new List<DbParameter> { new SQLiteParameter("@cartao", cartao ?? "") });
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the first PessoaLeitorFacial row for the person on that reader as a Cartao, with
        /// NULL columns mapped to "" or 0. It returns null when nothing matches or an error occurs.
        /// </summary>
        public Cartao BuscarPessoaCadastrada(int idLeitor, string personId, DateTime dataFoto = new DateTime())
        {
            try
            {
                Cartao cartao = null;
                string sql = $"SELECT * FROM PessoaLeitorFacial WHERE personId = '{EscaparTexto(personId)}' AND idLeitorFacial = {idLeitor} ";
                // The default DateTime means no date filter. Any other value keeps only rows whose
                // DataFoto is NULL or earlier, compared in the same yyyy-MM-dd HH:mm:ss text form
                // that AtualizarDataFoto writes.
                sql += dataFoto == new DateTime() ? "" : $" and (DataFoto < '{dataFoto.ToString("yyyy-MM-dd HH:mm:ss")}' or DataFoto is null)";
                using (DbDataReader reader = ExecuteReader(sql))
                {
                    if (reader != null)
                    {
                        if (reader.Read())
                        {
                            cartao = new Cartao();
                            cartao.PersonId = reader.GetValue(reader.GetOrdinal("personId")) == DBNull.Value ? "" : reader.GetValue(reader.GetOrdinal("personId")).ToString();
                            cartao.Nome = reader.GetValue(reader.GetOrdinal("nome")) == DBNull.Value ? "" : reader.GetString(reader.GetOrdinal("nome"));
                            cartao.NumeroCartao = reader.GetValue(reader.GetOrdinal("cartao")) == DBNull.Value ? "" : reader.GetValue(reader.GetOrdinal("cartao")).ToString();
                            cartao.TipoCartao = reader.GetValue(reader.GetOrdinal("TipoCartao")) == DBNull.Value ? 0 : reader.GetInt32(reader.GetOrdinal("TipoCartao"));
                        }
                    }
                }
                return cartao;
            }
            catch (Exception e)
            {
                DriverFaceService.Servico.Utils.Erro(e);
                return null;
            }
        }

        /// <summary>
        /// Queues one command row for a reader, storing tipoComando in IdTipoFacial and always
        /// setting Admin to false. It returns false, after logging, when any step throws.
        /// </summary>
        public bool InserirComando(LeitorFacial leitor, PersonRonda person, int tipoComando, bool wiegand)
        {
            const string sql = @"INSERT INTO Comandos
                            (idLeitorFacial,
                             IdTipoFacial,
                             idUsuario,
                             personId,
                             Cartao,
                             Nome,
                             Admin)
                        VALUES
                            (@IdLeitorFacial,
                             @IdTipoFacial,
                             @idUsuario,
                             @personId,
                             @Cartao,
                             @Nome,
                             @Admin)";

            try
            {
                var parameters = new List<DbParameter>();
                parameters.Add(new SQLiteParameter("@IdLeitorFacial", leitor.Id));
                parameters.Add(new SQLiteParameter("@IdTipoFacial", tipoComando));
                // idUsuario is the card text parsed as Int64. A non-numeric card throws here, so
                // nothing is inserted and the method returns false.
                parameters.Add(new SQLiteParameter("@idUsuario", Convert.ToInt64(person.cartao)));
                parameters.Add(new SQLiteParameter("@personId", person.idtPes));
                // Converts the card with ConvertWg26toWg10 when the wiegand flag is set,
                // ValidaCartao accepts it, or it is longer than 10 characters; otherwise the card
                // text is stored unchanged.
                if (wiegand || DriverFaceService.Servico.Utils.ValidaCartao(person.cartao) || person.cartao.Length > 10)
                {
                    parameters.Add(new SQLiteParameter("@Cartao", DriverFaceService.Servico.Utils.ConvertWg26toWg10(person.cartao)));
                }
                else
                {
                    parameters.Add(new SQLiteParameter("@Cartao", person.cartao));
                }
                
                parameters.Add(new SQLiteParameter("@Nome", person.name));
                parameters.Add(new SQLiteParameter("@Admin", false));

                ExecuteNonQuery(sql, parameters);
                return true;
            }
            catch (Exception e)
            {
                DriverFaceBrimeno.Utils.LogInfo("Não foi possível inser");
                DriverFaceBrimeno.Utils.LogError(e, $"Erro ao tentar inserir pessoa [{person.idtPes}] '{person.name}' na tabela FacesBase. [DriverFaceBrimenoSqlite/CarregarFacesBaseSW]");
                return false;
            }
        }

        /// <summary>
        /// Maps every reader row. An empty table gives an empty list, while any read or parse error
        /// is logged and gives null.
        /// </summary>
        public List<LeitorFacial> Leitores()
        {
            try
            {
                var leitores = new List<LeitorFacial>();
                using (DbDataReader reader = ExecuteReader("SELECT * FROM LeitorFacial"))
                {
                    while (reader.Read())
                    {
                        var leitor = new LeitorFacial
                        {
                            Id = int.Parse(reader["IdLeitorFacial"].ToString()),
                            NumeroSerial = reader["NumeroSerial"].ToString(),
                            Descricao = reader["Descricao"].ToString(),
                            Ip = reader["Ip"].ToString(),
                            Sincronizado = (bool)reader["Sincronizado"],
                            Gmt = short.Parse(reader["Gmt"].ToString()),
                            UsuarioAdmin = reader["UsuarioAdmin"].ToString(),
                            SenhaAdmin = reader["SenhaAdmin"].ToString()
                        };
                        leitores.Add(leitor);
                    }
                }

                return leitores;
            }
            catch (Exception e)
            {
                DriverFaceBrimeno.Utils.LogInfo($"Erro ao listar os leitores");
                DriverFaceBrimeno.Utils.LogError(e, $"Erro ao listar os leitores. [DriverFaceBrimenoSqlite/Leitores]");
                return null;
            }
        }

        public List<LeitorFacial> Leitores(long idLeitorFacial)
        {
            try
            {
                var leitores = new List<LeitorFacial>();
                using (DbDataReader reader = ExecuteReader("SELECT * FROM LeitorFacial WHERE @IdLeitorFacial < 0 OR IdLeitorFacial = @IdLeitorFacial",
                    new List<DbParameter> { new SQLiteParameter("@IdLeitorFacial", idLeitorFacial) }))
                {
                    while (reader.Read())
                    {
                        var leitor = new LeitorFacial
                        {
                            Id = int.Parse(reader["IdLeitorFacial"].ToString()),
                            NumeroSerial = reader["NumeroSerial"].ToString(),
                            Ip = reader["Ip"].ToString()
                        };
                        leitores.Add(leitor);
                    }
                }

                return leitores;
            }
            catch (Exception e)
            {
                DriverFaceBrimeno.Utils.LogInfo($"Erro ao listar o leitor de id [{idLeitorFacial}]");
                DriverFaceBrimeno.Utils.LogError(e, $"Erro ao listar o leitor de id [{idLeitorFacial}]. [DriverFaceBrimenoSqlite/Leitores/idLeitorFacial]");
                return null;
            }
        }

        /// <summary>
        /// Reads at most 50 queued commands for the reader. With no ORDER BY, which 50 come back is
        /// up to SQLite.
        /// </summary>
        public List<DriverFaceCadastro> ListarComandosCadastros(long idLeitor)
        {
            var list = new List<DriverFaceCadastro>();

            string query = @"SELECT id, IdTipoFacial, idUsuario,
                                Cartao, nome, admin, personId
                            FROM Comandos            
                            WHERE idLeitorFacial = " + idLeitor.ToString() + " LIMIT 50";

            using (DbDataReader reader = ExecuteReader(query))
            {
                while (reader.Read())
                {
                    DriverFaceCadastro pessoa = new DriverFaceCadastro();
                    pessoa.Id = ValidarDadoInt(reader["id"]);
                    pessoa.IdTipoComando = ValidarDadoInt(reader["IdTipoFacial"]);
                    pessoa.IdUsuario = ValidarDadoInt64(reader["idUsuario"]);
                    pessoa.Cartao = ValidarDadoString(reader["cartao"]);
                    pessoa.Nome = ValidarDadoString(reader["nome"]);
                    pessoa.personId = ValidarDadoString(reader["personId"]);
                    // A command counts as having a photo when it carries a personId.
                    pessoa.TemFoto = !string.IsNullOrEmpty(pessoa.personId);
                    pessoa.Admin = ValidarDadoBool(reader["admin"]);
                    list.Add(pessoa);
                }
            }

            return list;
        }

        /// <summary>
        /// Looks up a reader's commands by idUsuario, the card number that InserirComando parsed
        /// into that column. Here TemFoto is always true.
        /// </summary>
        public List<DriverFaceCadastro> ListarComandosCadastros(long idLeitor, long cartao)
        {
            var list = new List<DriverFaceCadastro>();

            string query = @"SELECT id, IdTipoFacial, idUsuario, 
                                cartao, nome, admin, personId
                            FROM Comandos            
                            WHERE idLeitorFacial = " + idLeitor.ToString() + "" +
                            " AND idUsuario  = " + cartao.ToString();

            using (DbDataReader reader = ExecuteReader(query))
            {
                while (reader.Read())
                {
                    DriverFaceCadastro pessoa = new DriverFaceCadastro();
                    pessoa.Id = ValidarDadoInt(reader["id"]);
                    pessoa.IdTipoComando = ValidarDadoInt(reader["IdTipoFacial"]);
                    pessoa.IdUsuario = ValidarDadoInt64(reader["idUsuario"]);
                    pessoa.Cartao = ValidarDadoString(reader["cartao"]);
                    pessoa.Nome = ValidarDadoString(reader["nome"]);
                    pessoa.personId = ValidarDadoString(reader["personId"]);
                    pessoa.TemFoto = true;
                    pessoa.Admin = ValidarDadoBool(reader["admin"]);
                    list.Add(pessoa);
                }
            }

            return list;
        }

        /// <summary>
        /// Deletes one queued command. It must match both the reader and the command id, so an id
        /// from another reader deletes nothing.
        /// </summary>
        public void ExcluirComandoCadastro(long idLeitor, long idComando)
        {
            string query = "DELETE FROM Comandos WHERE idLeitorFacial = " + idLeitor.ToString() + " AND id = " + idComando.ToString() + ";";
            ExecuteNonQuery(query);
        }

        /// <summary>
        /// Stamps the current local time on the reader's person rows whose personId appears on
        /// command idComando. This is the value BuscarPessoaCadastrada later compares with
        /// dataFoto.
        /// </summary>
        public void AtualizarDataFoto(long idComando, long idLeitor)
        {
            var d = DateTime.Now;
            string query = $@"Update PessoaLeitorFacial SET datafoto = '{d.ToString("yyyy-MM-dd HH:mm:ss")}' where 
                            idLeitorFacial = {idLeitor} and personId in (Select personId from comandos where id = {idComando})";

            ExecuteNonQuery(query);
        }

        /// <summary>
        /// Binds both values and writes '' for a null input. Rows are matched by reader and
        /// personId.
        /// </summary>
        public void AtualizarCPF(long idLeitor, string personId, string cpf)
        {
            string query = $@"Update PessoaLeitorFacial SET CPF = @cpf where 
                            idLeitorFacial = {idLeitor} and personId = @personId";

            var parametros = new List<DbParameter>();
            parametros.Add(new SQLiteParameter("@cpf", cpf ?? ""));
            parametros.Add(new SQLiteParameter("@personId", personId ?? ""));

            ExecuteNonQuery(query, parametros);
        }

        /// <summary>
        /// Sets the static ConfiguracoesGerais.PortaLeitorFacial from the registry value, or from
        /// PORTA_PADRAO_LEITOR_FACIAL when PortaLeitor is null. It returns false if this throws,
        /// for example when registro itself is null.
        /// </summary>
        public bool CarregarConfiguracoesGerais(RegistroConf registro)
        {
            try
            {
                ConfiguracoesGerais.PortaLeitorFacial = registro.PortaLeitor == null ? Provedor.Constantes.PORTA_PADRAO_LEITOR_FACIAL : registro.PortaLeitor.Valor;
                return true;
            }
            catch (Exception e)
            {
                DriverFaceService.Servico.Utils.Erro(e);
                return false;
            }
        }

        /// <summary>
        /// Returns the given object unchanged.
        /// </summary>
        public RegistroConf CarregarNomeMaquinaServidor(RegistroConf registro)
        {
            return registro;
        }

        /// <summary>
        /// Removes all holidays of one reader. Errors are logged and swallowed.
        /// </summary>
        public void ExcluirFeriados(int id)
        {
            try
            {
                string query = $@"Delete from Feriados Where idLeitorFacial = {id}";
                ExecuteNonQuery(query);
            }
            catch (Exception es)
            {
                DriverFaceService.Servico.Utils.Erro(es);
            }
        }

        /// <summary>
        /// Stores only the day as yyyyMMdd text and drops the time of day. Existing dates are not
        /// checked, so the same day can be stored twice.
        /// </summary>
        public void AdicionarFeriado(int dispositivo, DateTime data)
        {
            try
            {
                string query = $@"Insert into Feriados (idLeitorFacial, data) values
                            ({dispositivo}, '{data.ToString("yyyyMMdd")}')";
                ExecuteNonQuery(query);
            }
            catch (Exception es)
            {
                DriverFaceService.Servico.Utils.Erro(es);
            }
        }

        /// <summary>
        /// Compares against today's local date in the same yyyyMMdd form that AdicionarFeriado
        /// writes, and returns true if at least one row matches.
        /// </summary>
        public bool VerificarFeriadoHoje(int dispositivo)
        {
            try
            {
                string query = $@"Select idLeitorFacial from Feriados Where idLeitorFacial = {dispositivo} And data = '{DateTime.Now.ToString("yyyyMMdd")}' ";

                using (DbDataReader reader = ExecuteReader(query))
                {
                    if (reader != null)
                    {
                        if (reader.Read())
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
            catch (Exception es)
            {
                DriverFaceService.Servico.Utils.Erro(es);
                return false;
            }
        }
    }
}
