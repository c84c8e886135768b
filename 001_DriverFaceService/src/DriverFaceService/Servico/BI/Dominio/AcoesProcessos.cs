/*
 * Returns the reader list from the OnlineControllerFace singleton's Sistema, passing -1L.
 */
using System.Collections.Generic;
using DriverFaceService.Servico.BI.Entidade;
using DriverFaceService.Servico.Online;

namespace DriverFaceService.Servico.BI.Dominio
{
    public class AcoesProcessos
    {

        public List<LeitorFacial> Leitores()
        {
            return OnlineControllerFace.GetInstance().Sistema.Leitores(-1L);
        }

    }

}
