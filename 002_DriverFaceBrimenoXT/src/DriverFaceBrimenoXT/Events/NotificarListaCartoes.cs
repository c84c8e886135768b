/*
 * Wraps the ListarCartoes object given to CreateEvent.NotificarListaCartoes, unchanged.
 */
using System;
using CydeVik.Evento;

namespace DriverFaceBrimenoXT.Events
{
    public class NotificarListaCartoes : EventArgs
    {
        public ListarCartoes ListaCartoes { get; set; }
        public NotificarListaCartoes(ListarCartoes listaCartoes)
        {
            ListaCartoes = listaCartoes;
        }
    }
}
