/*
 * Event carrying a message number, a device number, an Empregado and an operation code. The
 * constructor stores the Empregado reference exactly as the caller passed it.
 */
using CydeVik.LOG;
using CydeVik.Entidades;

namespace CydeVik.Evento
{
    public class AtualizaEmpregado : Evento
    {
        private int dispositivo;
        CydeVik.Entidades.Empregado empregado;
        int operacao;

	    public int Dispositivo 
	    {
		    get { return dispositivo;}
		    set { dispositivo = value;}
	    }

	    public CydeVik.Entidades.Empregado Empregado 
	    {
		    get { return empregado;}
		    set { empregado = value;}
	    }

        /// <summary>
        /// Operacao is a plain int, and nothing in this class limits it to particular values.
        /// </summary>
        public int Operacao
        {
            get { return operacao;}
            set { operacao = value;}
        }
	
        public AtualizaEmpregado(byte numero,int dispositivo,Empregado empregado,int operacao)
        {
            this.dispositivo = dispositivo;
            this.NumeroMensagem = numero;
            this.empregado = empregado;
            this.operacao = operacao;
        }
    }
}
