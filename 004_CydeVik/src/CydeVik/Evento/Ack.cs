/*
 * Event that carries only the message number set by its constructor.
 */
using CydeVik.LOG;

namespace CydeVik.Evento
{
    public class Ack : Evento
    {
        public Ack(byte numero)
        {
            this.NumeroMensagem = numero;
        }
    }
}
