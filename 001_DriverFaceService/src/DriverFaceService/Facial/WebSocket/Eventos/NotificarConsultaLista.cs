/*
 * Event payload with a success flag, set once in the constructor and read-only afterwards, plus
 * the Mensagem connection it concerns.
 */
using System;

namespace DriverFaceService.Facial.WebSocket.Eventos
{
    public class NotificarConsultaLista : EventArgs
    {
        private bool _retorno;
        public bool Retorno => _retorno;
        public Mensagem Conexao { get; set; }
        public NotificarConsultaLista(bool retorno, Mensagem conexao)
        {
            _retorno = retorno;
            Conexao = conexao;
        }
    }
}
