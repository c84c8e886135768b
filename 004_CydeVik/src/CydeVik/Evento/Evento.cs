/*
 * EventArgs base that holds the message number byte. It is 0 unless a subclass or caller sets it.
 */
using System;

namespace CydeVik.Evento
{
    public class Evento : EventArgs
    {
        private byte numeroMensagem;

        public byte NumeroMensagem
        {
            get { return numeroMensagem; }
            set { numeroMensagem = value; }
        }
    }
}
