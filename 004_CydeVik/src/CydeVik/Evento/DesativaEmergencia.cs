/*
 * Holds a device code and a message number, both given to the constructor. The get and set
 * properties can replace them afterwards.
 */
namespace CydeVik.Evento
{
    public class DesativaEmergencia : Evento
    {
        private int dispositivo;

        public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        public DesativaEmergencia(byte numero, int dispositivo)
        {
            this.dispositivo = dispositivo;
            this.NumeroMensagem = numero;
        }
    }
}
