/*
 * Payload for CreateEvent.NotificaSolicitarDataHora; its constructor takes the message number
 * first, the reverse of NotificarSolicitaCaracteristicas.
 */
using System;
using CydeVik.Evento;

namespace DriverFaceBrimenoXT.Events
{
    public class NotificarSolicitarDataHora : EventArgs
    {        
        public int Dispositivo { get; set; }
        public byte NumeroMensagem { get; set; }

        public NotificarSolicitarDataHora(byte numeroMensagem,int dispositivo)
        {
            NumeroMensagem = numeroMensagem;
            Dispositivo = dispositivo;
        }
    }
}
