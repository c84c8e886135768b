/*
 * Event that carries only its message number, set at construction.
 */
using CydeVik.LOG;

namespace CydeVik.Evento
{
    public class Alive : Evento
    {
        public Alive(byte numero)
        {
            this.NumeroMensagem = numero;
        }
    }
}
