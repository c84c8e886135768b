/*
 * Payload for OnNotificarLeitorConectado that pairs a DadosLeitor object with its Mensagem
 * connection; both properties stay settable after construction.
 */
using DriverFaceService.Facial.Comando;
using System;

namespace DriverFaceService.Facial.WebSocket.Eventos
{
    public class NotificarLeitorConectado : EventArgs
    {
        private DadosLeitor dados;
        public Mensagem Conexao { get; set; }
        public NotificarLeitorConectado(Mensagem conexao, DadosLeitor dados)
        {
            Conexao = conexao;
            Dados = dados;
        }

        public DadosLeitor Dados { get => dados; set => dados = value; }
    }
}
