/*
 * Evento subclass holding an int dispositivo plus a message number; the constructor places the
 * byte in the inherited NumeroMensagem.
 */
namespace CydeVik.Evento
{
    public class TimeoutAutorizador : Evento
    {
        private int dispositivo;

        public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        public TimeoutAutorizador(byte numero, int dispositivo)
        {
            this.dispositivo = dispositivo;
            this.NumeroMensagem = numero;
        }
    }
}
