/*
 * Holds a message number and one device code. The constructor fills both, and the properties can
 * change them later.
 */
namespace CydeVik.Evento
{
    public class ExcluirFeriados : Evento
    {
        private int dispositivo;

        public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        public ExcluirFeriados(byte numero, int dispositivo)
        {
            this.NumeroMensagem = numero;
            this.dispositivo = dispositivo;
        }
    }
}
