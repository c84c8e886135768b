/*
 * Passes the registry settings to the singleton's Sistema to load general settings and returns its
 * bool result.
 */
using DriverFaceService.Servico.Online;
using RegistroDriverFace;

namespace DriverFaceService.Servico.BI.Dominio
{
    public class CarregaInformacoes
    {
        public bool CarregaConfiguracoesGerais(RegistroConf registro)
        {
            return OnlineControllerFace.GetInstance().Sistema.CarregarConfiguracoesGerais(registro);
        }
    }
}
