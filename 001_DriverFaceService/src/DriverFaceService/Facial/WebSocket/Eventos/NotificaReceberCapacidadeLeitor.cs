/*
 * Event payload for a getdevcap reply: ServiceRetorno decodes the reply into
 * RetornoCapacidadeLeitor, and ServiceEventos wraps it here with its Mensagem connection before
 * raising OnNotificaReceberCapacidadeLeitor.
 */
using DriverFaceService.Facial.Comando;
using System;

namespace DriverFaceService.Facial.WebSocket.Eventos
{
    public class NotificaReceberCapacidadeLeitor : EventArgs
    {
        private RetornoCapacidadeLeitor capacidade;
        public Mensagem Conexao { get; set; }
        public NotificaReceberCapacidadeLeitor(RetornoCapacidadeLeitor capacidade, Mensagem conexao)
        {
            Conexao = conexao;
            Capacidade = capacidade;
        }
        public RetornoCapacidadeLeitor Capacidade { get => capacidade; set => capacidade = value; }
    }
}
