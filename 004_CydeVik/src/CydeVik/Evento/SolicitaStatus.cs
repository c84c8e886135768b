/*
 * Evento subclass pairing an int dispositivo with a message number, the byte going to the
 * inherited NumeroMensagem in the constructor.
 */
namespace CydeVik.Evento
{
    public class SolicitaStatus : Evento
    {
        private int dispositivo;

        public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        public SolicitaStatus(byte numero, int dispositivo)
        {
            this.dispositivo = dispositivo;
            this.NumeroMensagem = numero;
        }
    }
}
