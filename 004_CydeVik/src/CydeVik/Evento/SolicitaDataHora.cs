/*
 * Evento subclass holding an int dispositivo and a message number; the constructor stores the byte
 * in the inherited NumeroMensagem.
 */
namespace CydeVik.Evento
{
    public class SolicitaDataHora : Evento
    {
        private int dispositivo;

        public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        public SolicitaDataHora(byte numero, int dispositivo)
        {
            this.dispositivo = dispositivo;
            this.NumeroMensagem = numero;
        }
    }
}
