/*
 * Payload for a setuserinfo reply: ServiceRetorno decodes the reply into RetornoUsuarioCartao and
 * passes its result flag as Retorno, which stays read-only, together with the user record and the
 * connection.
 */
using DriverFaceService.Facial.Comando;
using System;

namespace DriverFaceService.Facial.WebSocket.Eventos
{
    public class NotificarCadastroUsuario : EventArgs
    {
        private bool _retorno;
        private RetornoUsuarioCartao usuario;

        public bool Retorno => _retorno;
        public RetornoUsuarioCartao Usuario { get => usuario; set => usuario = value; }
        public Mensagem Conexao { get; set; }
        public NotificarCadastroUsuario(bool retorno, Mensagem conexao, RetornoUsuarioCartao usuario)
        {
            Usuario = usuario;
            _retorno = retorno;
            Conexao = conexao;
        }
    }
}
