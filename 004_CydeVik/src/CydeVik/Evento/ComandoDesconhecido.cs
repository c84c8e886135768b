/*
 * Event holding a message number and raw command bytes. The array is kept as passed, so the
 * caller's later changes to it show here.
 */
using CydeVik.LOG;

namespace CydeVik.Evento
{
    public class ComandoDesconhecido : Evento
    {
        private byte[] comando;

	    public byte[] Comando 
	    {
		    get { return comando;}
		    set { comando = value;}
	    }

        public ComandoDesconhecido(byte numero,byte[] comando)
        {
            this.comando = comando;
            this.NumeroMensagem = numero;
        }
    }
}
