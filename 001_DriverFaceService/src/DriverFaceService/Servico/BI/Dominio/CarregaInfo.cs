/*
 * Passes the registry settings to the singleton's Sistema, which loads the server machine name,
 * and returns its result.
 */
using DriverFaceService.Servico.Online;
using RegistroDriverFace;

namespace DriverFaceService.Servico.BI.Dominio
{
    public class CarregaInfo
    {
        public RegistroConf CarregaNomeMaquinaServidor(RegistroConf registro)
        {
            return OnlineControllerFace.GetInstance().Sistema.CarregarNomeMaquinaServidor(registro);
        }
    }

}
