/*
 * Plain data holder for an event notification about a device: its id, a date, a 16-bit GMT offset,
 * an online byte and an event type byte. Nothing here parses bytes; every value comes through the
 * setters.
 */
using System;

namespace CydeVik.Entidades
{
    public class NotificaEvento
    {
        private int dispositivo;
        private DateTime data;
        private short gmt;
        private byte online;
        private byte tipoEvento;

        public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        public DateTime Data
        {
            get { return data; }
            set { data = value; }
        }

        public short Gmt
        {
            get { return gmt; }
            set { gmt = value; }
        }

        public byte Online
        {
            get { return online; }
            set { online = value; }
        }

        public byte TipoEvento
        {
            get { return tipoEvento; }
            set { tipoEvento = value; }
        }
    }
}
