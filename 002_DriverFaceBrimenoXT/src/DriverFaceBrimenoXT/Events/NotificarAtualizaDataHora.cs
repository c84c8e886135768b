/*
 * Event payload carrying a clock reply, raised by CreateEvent.NotificaAtualizarRelogio.
 */
using CydeVik.Evento;

namespace DriverFaceBrimenoXT.Events
{
    public class NotificarAtualizaDataHora : EventArgs
    {
        public RespostaDataHora dataHora { get; set; }

        public NotificarAtualizaDataHora(RespostaDataHora dataHora)
        {
            this.dataHora = dataHora;
        }
    }
}
