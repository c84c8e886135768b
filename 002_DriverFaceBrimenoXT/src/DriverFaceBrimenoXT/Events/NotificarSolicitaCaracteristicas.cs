/*
 * Payload for CreateEvent.NotificaSolicitarCaracteristicas, pairing a device number with a message
 * number.
 */
using System;
using CydeVik.Evento;

namespace DriverFaceBrimenoXT.Events
{
    public class NotificarSolicitaCaracteristicas : EventArgs
    {
        public int Dispositivo { get; set; }
        public byte NumeroMensagem { get; set; }

        public NotificarSolicitaCaracteristicas(int dispositivo, byte numeroMensagem)
        {
            Dispositivo = dispositivo;
            NumeroMensagem = numeroMensagem;
        }
    }
}
