/*
 * Keeps the facial reader port as process-wide static state, starting at the default constant. A
 * stored zero is replaced by that default on read, so the getter never returns 0.
 */
namespace DriverFaceService.Servico
{
    public class ConfiguracoesGerais
    {
        private static int portaLeitorFacial = Provedor.Constantes.PORTA_PADRAO_LEITOR_FACIAL;
        /// <summary>
        /// Porta que os leitores acertam no driver
        /// </summary>
        public static int PortaLeitorFacial
        {
            get
            {
                if (portaLeitorFacial == 0)
                {
                    portaLeitorFacial = Provedor.Constantes.PORTA_PADRAO_LEITOR_FACIAL;
                }
                return portaLeitorFacial;
            }
            set
            {
                portaLeitorFacial = value;
            }
        }

    }
}
