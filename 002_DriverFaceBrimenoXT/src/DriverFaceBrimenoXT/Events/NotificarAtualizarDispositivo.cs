using CydeVik.Entidades;
using CydeVik.Evento;

namespace DriverFaceBrimenoXT.Events
{
    public class NotificarAtualizarDispositivo : EventArgs
    {
        public List<DispositivoGerenciador> dispositivo {  get; set; }

        public NotificarAtualizarDispositivo(List<DispositivoGerenciador> dsp)
        {
            this.dispositivo = dsp;
        }
    }
}
