/*
 * Payload for a getuserinfo reply decoded as RetornoUsuario; unlike the other payloads, it carries
 * no Mensagem connection.
 */
using DriverFaceService.Facial.Comando;
using System;

namespace DriverFaceService.Facial.WebSocket.Eventos
{
    public class NotificarReceberUsuarioLeitor : EventArgs
    {
        public RetornoUsuario retornoUsuario { get; set; }

        public NotificarReceberUsuarioLeitor(RetornoUsuario retornoUsuario)
        {
            this.retornoUsuario = retornoUsuario;
        }
    }
}
