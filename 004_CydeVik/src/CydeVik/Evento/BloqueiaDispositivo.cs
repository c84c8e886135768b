/*
 * Event pairing a message number with the number of one device. The constructor sets both values.
 */
using CydeVik.LOG;
using CydeVik.Entidades;

namespace CydeVik.Evento
{
    public class BloqueiaDispositivo : Evento
    {
        int dispositivo;

	    public int Dispositivo 
	    {
		    get { return dispositivo;}
		    set { dispositivo = value;}
	    }

        public BloqueiaDispositivo(byte numero,int dispositivo)
        {
            this.NumeroMensagem = numero;
            this.dispositivo = dispositivo;
        }
    }
}
