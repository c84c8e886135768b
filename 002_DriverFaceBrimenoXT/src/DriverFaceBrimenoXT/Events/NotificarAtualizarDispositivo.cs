/*
 * Event payload carrying the device list from CreateEvent.AtualizarLeitores; the list is stored by
 * reference, not copied.
 */
using CydeVik.Entidades;
using CydeVik.Evento;

namespace DriverFaceBrimenoXT.Events
{
    public class NotificarAtualizarDispositivo : EventArgs
    {
        public List<DispositivoGerenciador> dispositivos {  get; set; }

        public NotificarAtualizarDispositivo(List<DispositivoGerenciador> dispositivos)
        {
            this.dispositivos = dispositivos;
        }
    }
}
