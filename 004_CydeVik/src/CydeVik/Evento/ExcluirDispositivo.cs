/*
 * Carries a message number and a list of device codes. The list is stored as the reference the
 * caller passes in, not a copy.
 */
using System.Collections.Generic;

namespace CydeVik.Evento
{
    public class ExcluirDispositivo : Evento
    {
        private List<int> dispositivos;

        public List<int> Dispositivos
        {
            get { return dispositivos; }
            set { dispositivos = value; }
        }

        public ExcluirDispositivo(byte numero, List<int> dispositivos)
        {
            this.NumeroMensagem = numero;
            this.dispositivos = dispositivos;
        }
    }
}
