/*
 * Carries a message number and a device code. The constructor sets both, and the properties can
 * change them later.
 */
namespace CydeVik.Evento
{
    public class DesabilitarSaida : Evento
    {
        private int dispositivo;

        public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        public DesabilitarSaida(byte numero, int dispositivo)
        {
            this.dispositivo = dispositivo;
            this.NumeroMensagem = numero;
        }
    }
}
