/*
 * Event pairing a message number with one device number. Both are set by the constructor and can
 * be changed later.
 */
using CydeVik.LOG;
using CydeVik.Entidades;

namespace CydeVik.Evento
{
public class ColetaBio : Evento
    {
        int dispositivo;

	    public int Dispositivo 
	    {
		    get { return dispositivo;}
		    set { dispositivo = value;}
	    }
        
        public ColetaBio(byte numero,int dispositivo)
        {
            this.NumeroMensagem = numero;
            this.dispositivo = dispositivo;
        }
    }
}
