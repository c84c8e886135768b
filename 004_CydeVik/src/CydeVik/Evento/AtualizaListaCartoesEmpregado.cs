/*
 * Event carrying a message number, a device number, the Sobreescreve flag and a list of Empregado
 * entries.
 */
using System.Collections.Generic;
using CydeVik.LOG;
using CydeVik.Entidades;
namespace CydeVik.Evento
{
    public class AtualizaListaCartoesEmpregado : Evento
    {
        private int dispositivo;
        private bool sobreescreve;
        List<Empregado> listaEmpregado;
        

	    public int Dispositivo 
	    {
		    get { return dispositivo;}
		    set { dispositivo = value;}
	    }
        public bool Sobreescreve
        {
            get { return sobreescreve;}
            set { sobreescreve = value;}
        }

        public List<Empregado> ListaEmpregado
        {
            get { return listaEmpregado;}
            set { listaEmpregado = value;}
        }
        
	
        /// <summary>
        /// The parameter order differs from the sibling events, with the flag placed before the
        /// device number. The list is stored by reference, not copied, so later changes the caller
        /// makes to it show through ListaEmpregado.
        /// </summary>
        public AtualizaListaCartoesEmpregado(byte numero, bool sobreescreve, int dispositivo,List<Empregado> listaEmpregado)
        {
            this.NumeroMensagem = numero;
            this.sobreescreve = sobreescreve;
            this.dispositivo = dispositivo;
            this.listaEmpregado = listaEmpregado;            
        }

    }
}
