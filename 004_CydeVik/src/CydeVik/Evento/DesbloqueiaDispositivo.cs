/*
 * Event data of a message number and a device code. The constructor fills both, and the properties
 * allow later changes.
 */
namespace CydeVik.Evento
{
    public class DesbloqueiaDispositivo : Evento
    {
        private int dispositivo;

        public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        public DesbloqueiaDispositivo(byte numero, int dispositivo)
        {
            this.dispositivo = dispositivo;
            this.NumeroMensagem = numero;
        }
    }
}
