/*
 * Keeps photo dates in the SQLite tables PessoaLeitorFacial, Comandos and LeitorFacial in step
 * through the AcessoBanco helpers. UsuariosCadastrados gives each person's oldest photo date.
 * AtualizaFotoUsuarioRonda stamps a newer date on that person's outdated rows and returns those
 * rows as faces. AdicionaFacesBase queues faces as insert commands, and ZeraDataFoto clears the
 * date on given rows so the next pass picks them up again. Dates are stored as text in
 * FormatoData. Interface members with no SQLite version here throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using DriverFaceBrimeno.Entity;
using DriverFaceService.Facial.BI.Entidade;
using DriverFaceService.Servico.BI.Entidade;

namespace DriverFaceService.DA
{
    /// <summary>
    /// Consultas da sincronização das fotos com o Senior Ronda, na base SQLite do driver
    /// </summary>
    public class DriverQuerysSqlite : AcessoBanco, IDriverQuerys
    {
        /// <summary>
        /// The format is fixed-width, zero-padded and runs from most to least significant field.
        /// Because of that, the text "&lt;" in SQL agrees with time order, and DateTime.Parse in
        /// UsuariosCadastrados can read the text back.
        /// </summary>
        private const string FormatoData = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// Marca com a nova data da foto as pessoas gravadas nos leitores com foto mais antiga e devolve uma face por leitor
        /// </summary>
        public List<FacesBase> AtualizaFotoUsuarioRonda(PersonRonda person)
        {
            var faces = new List<FacesBase>();
            var parametros = new List<DbParameter>();
            // A null id becomes "". The id is trimmed to match the TRIM(personId) in the filter.
            parametros.Add(new SQLiteParameter("@personId", person.idtPes?.Trim() ?? ""));
            parametros.Add(new SQLiteParameter("@dataFoto", person.dataFoto.ToString(FormatoData)));
            // The SELECT and the UPDATE share this filter, so the rows stamped are the rows just
            // read. A row whose DataFoto is NULL counts as outdated.
            string filtro = " WHERE TRIM(personId) = @personId AND (DataFoto < @dataFoto OR DataFoto IS NULL)";

            // rowid is SQLite's implicit row id. It is kept as IdFaceBase, and AdicionaFacesBase
            // and ZeraDataFoto later use it to find the same row.
            using (DbDataReader reader = ExecuteReader("SELECT rowid, idLeitorFacial, cartao, nome FROM PessoaLeitorFacial" + filtro, parametros))
            {
                while (reader.Read())
                {
                    // IdUsuario and Cartao both come from the cartao column. For example, "00123"
                    // gives IdUsuario 123 and Cartao "00123". A card value that is not numeric
                    // makes Convert.ToInt64 throw.
                    faces.Add(new FacesBase
                    {
                        IdFaceBase = ValidarDadoInt64(reader["rowid"]),
                        IdLeitorFacial = ValidarDadoInt64(reader["idLeitorFacial"]),
                        IdUsuario = ValidarDadoInt64(reader["cartao"]),
                        Cartao = ValidarDadoString(reader["cartao"]),
                        Nome = ValidarDadoString(reader["nome"]),
                        DataFoto = person.dataFoto
                    });
                }
            }
            // Runs after the reader is closed. The stamped rows no longer match the filter, so a
            // second call with the same date returns an empty list.
            ExecuteNonQuery("UPDATE PessoaLeitorFacial SET DataFoto = @dataFoto" + filtro, parametros);
            return faces;
        }

        /// <summary>
        /// Coloca as faces na fila de comandos do leitor (tabela Comandos), como a lista de cartões
        /// </summary>
        public bool AdicionaFacesBase(int idLeitorFacial, List<FacesBase> persons)
        {
            var sistema = new DriverFaceBrimenoSqlite();
            var leitor = new LeitorFacial { Id = idLeitorFacial };
            foreach (FacesBase face in persons)
            {
                // Looks up the person id by the row's rowid. If the row is gone, the command is
                // queued with personId "".
                using (DbDataReader reader = ExecuteReader($"SELECT personId FROM PessoaLeitorFacial WHERE rowid = {face.IdFaceBase}"))
                {
                    var pessoa = new PersonRonda { idtPes = reader.Read() ? reader["personId"].ToString() : "", cartao = face.Cartao, name = face.Nome };
                    // Stops at the first failed insert and returns false. Faces already queued
                    // before it stay in the queue.
                    if (!sistema.InserirComando(leitor, pessoa, (int)Servico.Utils.TipoComandos.Inserir, false))
                        return false;
                }
            }
            // Also returns true for an empty list.
            return true;
        }

        /// <summary>
        /// Pessoas gravadas nos leitores, com a data da foto mais antiga entre eles
        /// </summary>
        public List<PersonRonda> UsuariosCadastrados()
        {
            var pessoas = new List<PersonRonda>();
            try
            {
                // Groups rows by trimmed id. IFNULL turns a NULL date into '', which sorts before
                // any date text. So one reader without a date is enough to make MIN give '' for
                // that person.
                using (DbDataReader reader = ExecuteReader("SELECT personId, MIN(IFNULL(DataFoto, '')) AS DataFoto FROM PessoaLeitorFacial GROUP BY TRIM(personId)"))
                {
                    while (reader.Read())
                    {
                        // '' becomes new DateTime(), which is 0001-01-01 and older than any real
                        // photo date.
                        string dataFoto = ValidarDadoString(reader["DataFoto"]);
                        pessoas.Add(new PersonRonda
                        {
                            idtPes = ValidarDadoString(reader["personId"]),
                            dataFoto = dataFoto == "" ? new DateTime() : DateTime.Parse(dataFoto)
                        });
                    }
                }
            }
            catch (Exception e)
            {
                // The error is logged and whatever was read before it is returned, which may be an
                // empty or partial list.
                DriverFaceBrimeno.Utils.LogError(e, "Erro ao listar as pessoas cadastradas nos leitores. [DriverQuerysSqlite/UsuariosCadastrados]");
            }
            return pessoas;
        }

        public void AtualizaDataSincronizacao(LeitorFacial leitor)
        {
            // A null UltimaSincronizacao writes an empty string to the column.
            ExecuteNonQuery($"UPDATE LeitorFacial SET UltimaSincronizacao = '{leitor.UltimaSincronizacao?.ToString(FormatoData)}' WHERE IdLeitorFacial = {leitor.Id}");
        }

        /// <summary>
        /// Apaga dos comandos pendentes as pessoas cujas fotos deram erro
        /// </summary>
        public void ApagaFacesBaseErradas(List<LeitorFacial> leitores, List<string> fotosErro)
        {
            // Runs one DELETE for each pair of reader and person id. For example, 2 readers and 3
            // ids make 6 statements.
            foreach (LeitorFacial leitor in leitores)
            {
                foreach (string personId in fotosErro)
                {
                    ExecuteNonQuery($"DELETE FROM Comandos WHERE idLeitorFacial = {leitor.Id} AND TRIM(personId) = @personId",
                        new List<DbParameter> { new SQLiteParameter("@personId", personId?.Trim() ?? "") });
                }
            }
        }

        /// <summary>
        /// Tira a data da foto das faces que não entraram na fila, para irem na próxima sincronização
        /// </summary>
        public void ZeraDataFoto(int idLeitorFacial, List<FacesBase> faces)
        {
            foreach (FacesBase face in faces)
            {
                // Both the reader id and the rowid must match, so a face whose row belongs to
                // another reader is left unchanged.
                ExecuteNonQuery($"UPDATE PessoaLeitorFacial SET DataFoto = NULL WHERE idLeitorFacial = {idLeitorFacial} AND rowid = {face.IdFaceBase}");
            }
        }

        /// <summary>
        /// These members are not supported by this class and throw on every call.
        /// </summary>
        public List<FacesBase> UsuariosCadastrados(LeitorFacial leitor) => throw new NotSupportedException();
        public bool ValidaHorarioSincronizacaoFacial(DateTime time, DateTime proximaSinc) => throw new NotSupportedException();
        public int BuscaProcesso(string MAC, long idLeitor) => throw new NotSupportedException();
        public ProcessosPendentes BuscaProcesso(int idProcesso) => throw new NotSupportedException();
        public List<FacesEquipamento> BuscaUsuariosSinc(List<PersonRonda> usuarios, long idLeitorFacial) => throw new NotSupportedException();
        public Usuario ConsultaAdmin(long idLeitorFacial) => throw new NotSupportedException();
        public void SenhaAtualizada(long idLeitorFacial) => throw new NotSupportedException();
        public void ZeraProcessosPendentes(long idLeitorFacial, string msg) => throw new NotSupportedException();
        public bool VerificaStatusLeitor(int idLeitorFacial) => throw new NotSupportedException();
    }
}
