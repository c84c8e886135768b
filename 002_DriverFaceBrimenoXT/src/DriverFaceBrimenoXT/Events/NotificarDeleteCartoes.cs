/*
 * Payload for CreateEvent.NotificarDeleteCartoes; unlike the other payloads, it does not derive
 * from EventArgs.
 */
using CydeVik.Evento;

namespace DriverFaceBrimenoXT.Events
{
    public class NotificarDeleteCartoes
    {
        public DeletarCartoes DeleteCartoes { get; set; }
        public NotificarDeleteCartoes(DeletarCartoes d)
        {
            DeleteCartoes = d;
        }
    }
}
