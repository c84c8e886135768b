/*
 * Evento subclass carrying only a text message; its constructor assigns no message number.
 */
namespace CydeVik.Evento
{
    public class SocketDesconectado : Evento
    {
        private string mensagem;

        public string Mensagem
        {
            get { return mensagem; }
            set { mensagem = value; }
        }

        public SocketDesconectado(string mensagem)
        {
            this.mensagem = mensagem;
        }
    }
}
