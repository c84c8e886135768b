/*
 * Carries a message number, a return code byte and a text description. The constructor sets all
 * three, and the properties allow later changes.
 */
namespace CydeVik.Evento
{
    public class Nack : Evento
    {
        private byte retorno;
        private string descricao;

        public byte Retorno
        {
            get { return retorno; }
            set { retorno = value; }
        }

        public string Descricao
        {
            get { return descricao; }
            set { descricao = value; }
        }

        public Nack(byte numero, byte retorno, string descricao)
        {
            this.NumeroMensagem = numero;
            this.retorno = retorno;
            this.descricao = descricao;
        }
    }
}
