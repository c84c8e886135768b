/*
 * Contract that DriverFaceBrimenoSqlite fulfils for the driver. It covers reader lookup, the
 * Comandos queue (list, insert, delete), person and card links per reader with their photo date
 * and CPF, per-reader holidays, and loading general settings from a RegistroConf.
 */
using DriverFaceService.Servico.BI.Entidade;
using System.Collections.Generic;
using DriverFaceService.Facial.BI.Entidade;
using DriverFaceBrimeno.Entity;
using CydeVik.Entidades;
using System;

namespace DriverFaceService.DA
{
    public interface ISistema
    {
        public void AtualizarDataFoto(long idComando, long idLeitor);
        public void AtualizarCPF(long idLeitor, string personId, string cpf);
        /// <summary>
        /// In the SQLite implementation a negative id lists all readers and returns only Id, serial
        /// and IP. The parameterless overload fills all the columns it reads.
        /// </summary>
        public List<LeitorFacial> Leitores(long id);
        public List<LeitorFacial> Leitores();
        public List<DriverFaceCadastro> ListarComandosCadastros(long idLeitor);
        public void ExcluirComandoCadastro(long idLeitor, long idComando);
        public bool CarregarConfiguracoesGerais(RegistroDriverFace.RegistroConf registro);
        public RegistroDriverFace.RegistroConf CarregarNomeMaquinaServidor(RegistroDriverFace.RegistroConf registro);
        /// <summary>
        /// saidaWiegand forces the card number through the Wiegand 26 to 10 conversion before it is
        /// queued.
        /// </summary>
        public bool InserirComando(LeitorFacial leitor, PersonRonda person, int tipoComando, bool saidaWiegand);
        public bool RegistraCartaoPessoa(int idLeitorFacial, Cartao cartao);
        public bool ExcluirTodasPessoasCartao(int dispositivo);
        public bool ExcluirCartao(int dispositivo, string cartao);
        /// <summary>
        /// Leaving dataFoto at its default turns off the photo-date filter. Any other value returns
        /// only persons whose photo date is older than it or missing.
        /// </summary>
        public Cartao BuscarPessoaCadastrada(int idLeitor, string personId, DateTime dataFoto = new DateTime());
        public void ExcluirFeriados(int id);
        public void AdicionarFeriado(int dispositivo, DateTime data);
        public bool VerificarFeriadoHoje(int dispositivo);
    }
}
