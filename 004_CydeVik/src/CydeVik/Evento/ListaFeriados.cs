/*
 * Carries a message number, a list of Feriados and a device code. The constructor sets all three,
 * and each can be replaced through its property.
 */
using System.Collections.Generic;
using CydeVik.Entidades;

namespace CydeVik.Evento
{
    public class ListaFeriados : Evento
    {
        private List<Feriados> feriado;
        private int dispositivo;

        public List<Feriados> Feriado
        {
            get { return feriado; }
            set { feriado = value; }
        }

        public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        public ListaFeriados(byte numero, List<Feriados> feriado, int dispositivo)
        {
            this.NumeroMensagem = numero;
            this.feriado = feriado;
            this.dispositivo = dispositivo;
        }
    }
}
