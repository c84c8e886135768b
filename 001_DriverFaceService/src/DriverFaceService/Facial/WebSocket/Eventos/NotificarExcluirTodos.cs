/*
 * Payload for a cleanuser reply. ServiceRetorno raises it only with Retorno true, and because
 * Retorno has a setter, handlers can change the flag.
 */
using System;

namespace DriverFaceService.Facial.WebSocket.Eventos
{
    public class NotificarExcluirTodos : EventArgs
    {
        private bool _retorno;
        public bool Retorno { get => _retorno; set => _retorno = value; }
        public Mensagem Conexao { get; set; }
        public NotificarExcluirTodos(bool retorno, Mensagem conexao)
        {
            Retorno = retorno;
            Conexao = conexao;
        }
    }
}
