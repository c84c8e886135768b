/*
 * Declares a set of driver queries: syncing face photos (FacesBase) and registered users with
 * readers, checking and recording sync times, looking up pending processes by MAC and reader or by
 * process id, and reading reader admin users and status. It also covers clearing pending
 * processes, deleting wrong face entries and resetting photo dates. Members are declared with an
 * explicit public modifier, which C# 8 and later allow in interfaces.
 */
using DriverFaceBrimeno.Entity;
using System.Collections.Generic;
using DriverFaceService.Servico.BI.Entidade;
using System;
using DriverFaceService.Facial.BI.Entidade;

namespace DriverFaceService.DA
{
    public interface IDriverQuerys
    {
        public List<FacesBase> AtualizaFotoUsuarioRonda(PersonRonda person);
        public bool AdicionaFacesBase(int idLeitorFacial, List<FacesBase> persons);
        public List<PersonRonda> UsuariosCadastrados();
        public List<FacesBase> UsuariosCadastrados(LeitorFacial leitor);
        public bool ValidaHorarioSincronizacaoFacial(DateTime time, DateTime proximaSinc);
        public void AtualizaDataSincronizacao(LeitorFacial leitor);
        public int BuscaProcesso(string MAC, long idLeitor);
        public ProcessosPendentes BuscaProcesso(int idProcesso);
        public List<FacesEquipamento> BuscaUsuariosSinc(List<PersonRonda> usuarios, long idLeitorFacial);
        public Usuario ConsultaAdmin(long idLeitorFacial);
        public void SenhaAtualizada(long idLeitorFacial);
        public void ZeraProcessosPendentes(long idLeitorFacial, string msg);
        public bool VerificaStatusLeitor(int idLeitorFacial);
        public void ApagaFacesBaseErradas(List<LeitorFacial> leitores, List<string> fotosErro);
        public void ZeraDataFoto(int idLeitorFacial, List<FacesBase> faces);
    }
}
