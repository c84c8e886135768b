/*
 * Payload for a getuserinfo reply decoded as RetornoFoto:
 * ServiceEventos.NotificarRetornoUsuarioFoto fills receberFoto, the connection and retorno (the
 * reply's result flag), and all three remain settable.
 */
using DriverFaceService.Facial.Comando;
using System;

namespace DriverFaceService.Facial.WebSocket.Eventos
{
    public class NotificarReceberUsuarioFoto : EventArgs
    {
        public RetornoFoto receberFoto { get; set; }
        public Mensagem Conexao { get; set; }
        public bool retorno { get; set; }
        public NotificarReceberUsuarioFoto(RetornoFoto receberFoto, Mensagem conexao , bool retorno)
        {
            this.receberFoto = receberFoto;
            Conexao = conexao;
            this.retorno = retorno;
        }
    }
}
