/*
 * Evento subclass carrying one RespostaAcesso and a message number, which the constructor writes
 * into the inherited NumeroMensagem.
 */
using CydeVik.Entidades;

namespace CydeVik.Evento
{
    public class RetornoAcesso : Evento
    {
        private RespostaAcesso resposta;

        public RespostaAcesso Resposta
        {
            get { return resposta; }
            set { resposta = value; }
        }

        public RetornoAcesso(byte numero, RespostaAcesso resposta)
        {
            this.NumeroMensagem = numero;
            this.resposta = resposta;
        }
    }
}
