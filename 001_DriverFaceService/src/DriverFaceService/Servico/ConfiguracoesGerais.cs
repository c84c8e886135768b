namespace DriverFaceService.Servico
{
    public class ConfiguracoesGerais
    {
        private static int portaLeitorFacial = 7792;
        /// <summary>
        /// Porta que os leitores acertam no driver
        /// </summary>
        public static int PortaLeitorFacial
        {
            get
            {
                if (portaLeitorFacial == 0)
                {
                    portaLeitorFacial = 7792;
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
