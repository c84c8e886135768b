/*
 * Event pairing a message number with one ItemColetaEventos object, kept as the caller's
 * reference.
 */
using CydeVik.LOG;
using CydeVik.Entidades;

namespace CydeVik.Evento
{
    public class ColetaEventos : Evento
    {
        ItemColetaEventos item;

        public ItemColetaEventos Item
        {
            get { return item; }
            set { item = value; }
        }
        public ColetaEventos(byte numero, ItemColetaEventos item)
        {
            this.NumeroMensagem = numero;
            this.item = item;
        }
    }
}
