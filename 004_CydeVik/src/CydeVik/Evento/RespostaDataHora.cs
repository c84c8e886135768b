/*
 * Evento subclass pairing a DateTime with a message number; the constructor stores the byte in the
 * inherited NumeroMensagem.
 */
using System;

namespace CydeVik.Evento
{
    public class RespostaDataHora : Evento
    {
        private DateTime data;

        public DateTime Data
        {
            get { return data; }
            set { data = value; }
        }

        public RespostaDataHora(byte numero, DateTime data)
        {
            this.NumeroMensagem = numero;
            this.data = data;
        }
    }
}
