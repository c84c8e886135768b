/*
 * Evento subclass carrying an int dispositivo and a message number, which the constructor stores
 * in the inherited NumeroMensagem.
 */
namespace CydeVik.Evento
{
    public class StatusSaida : Evento
    {
        private int dispositivo;

        public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        public StatusSaida(byte numero, int dispositivo)
        {
            this.dispositivo = dispositivo;
            this.NumeroMensagem = numero;
        }
    }
}
