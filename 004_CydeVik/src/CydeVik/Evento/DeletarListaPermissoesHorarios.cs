/*
 * Event pairing a message number with one device number. The constructor sets it, and Dispositivo
 * can change it afterwards.
 */
using CydeVik.LOG;
using CydeVik.Entidades;

namespace CydeVik.Evento
{
    public class DeletarListaPermissoesHorarios : Evento
    {
        private int dispositivo;

        public DeletarListaPermissoesHorarios(byte numero,int dispositivo)
        {
            this.NumeroMensagem = numero;
            this.dispositivo = dispositivo;
        }

        public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

    }
}
