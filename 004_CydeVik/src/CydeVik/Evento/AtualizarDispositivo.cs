/*
 * Event carrying a message number and a list of DispositivoGerenciador entries.
 */
using System.Collections.Generic;
using CydeVik.LOG;
using CydeVik.Entidades;
namespace CydeVik.Evento
{
    public class AtualizarDispositivo : Evento
    {
        List<DispositivoGerenciador> listaDispositivos;

        public List<DispositivoGerenciador> ListaDispositivos
        {
            get { return listaDispositivos; }
            set { listaDispositivos = value; }
        }
        
        /// <summary>
        /// The list reference is kept as given, not copied, so edits the caller makes later are
        /// visible through ListaDispositivos.
        /// </summary>
        public AtualizarDispositivo(byte numero,List<DispositivoGerenciador> dispositivos)
        {
            this.NumeroMensagem = numero;
            this.listaDispositivos = dispositivos;
        }
    }
}
