/*
 * Payload for OnNotificarRetornoNovoUsuario: a success flag and a Usuario, both fixed by the
 * constructor and read-only, plus a settable Mensagem connection; it has the same shape as
 * NotificarRetornoUsuario.
 */
using DriverFaceService.Facial.BI.Entidade;
using System;

namespace DriverFaceService.Facial.WebSocket.Eventos
{
    public class NotificarRetornoNovoUsuario : EventArgs
    {
        private bool _retorno;
        private Usuario _user;
        public bool Retorno => _retorno;
        public Usuario User => _user;
        public Mensagem Conexao { get; set; }
        public NotificarRetornoNovoUsuario(bool retorno, Usuario user, Mensagem conexao)
        {
            _retorno = retorno;
            _user = user;
            Conexao = conexao;
        }
    }
}
