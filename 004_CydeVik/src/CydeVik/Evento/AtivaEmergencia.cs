/*
 * Event carrying a message number and a device number. The constructor sets both, and Dispositivo
 * can change the device number afterwards.
 */
using CydeVik.LOG;

namespace CydeVik.Evento
{
    public class AtivaEmergencia : Evento
    {
        private int dispositivo;

        public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        public AtivaEmergencia(byte numero, int dispositivo)
        {
            this.dispositivo = dispositivo;
            this.NumeroMensagem = numero;
        }
    }
}
