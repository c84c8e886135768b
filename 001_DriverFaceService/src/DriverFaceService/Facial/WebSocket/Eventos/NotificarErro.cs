/*
 * Payload for OnNotificarErro: ServiceEventos.NotificarErro passes its flag as Retorno, which is
 * read-only after construction, plus the Mensagem connection.
 */
using System;

namespace DriverFaceService.Facial.WebSocket.Eventos
{
    public class NotificarErro : EventArgs
    {
        private bool _retorno;
        public bool Retorno => _retorno;
        public Mensagem Conexao { get; set; }
        public NotificarErro(bool retorno, Mensagem conexao)
        {
            _retorno = retorno;
            Conexao = conexao;
        }
    }
}
