/*
 * Evento subclass holding two ints, dispositivo and tipo, plus a message number; the constructor
 * copies all three, the byte going to the inherited NumeroMensagem, and both ints stay writable
 * afterwards.
 */
namespace CydeVik.Evento
{
    public class StatusListaCartao : Evento
    {
        private int dispositivo;
        private int tipo;

        public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        public int Tipo
        {
            get { return tipo; }
            set { tipo = value; }
        }

        public StatusListaCartao(byte numero, int dispositivo, int tipo)
        {
            this.NumeroMensagem = numero;
            this.dispositivo = dispositivo;
            this.tipo = tipo;
        }
    }
}
