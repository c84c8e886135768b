/*
 * Carries only a text message. Unlike most events here, the constructor does not set
 * NumeroMensagem, so it stays 0.
 */
namespace CydeVik.Evento
{
    public class DesconectadoTentandoConectar : Evento
    {
        private string mensagem;

        public string Mensagem
        {
            get { return mensagem; }
            set { mensagem = value; }
        }

        public DesconectadoTentandoConectar(string mensagem)
        {
            this.mensagem = mensagem;
        }
    }
}
