using DriverFaceService.Facial.Comando;
using System;

namespace DriverFaceService.Facial.WebSocket.Eventos
{
    public class NotificaReceberCapacidadeLeitor : EventArgs
    {
        private RetornoCapacidadeLeitor lista;
        public Mensagem Conexao { get; set; }
        public NotificaReceberCapacidadeLeitor(RetornoCapacidadeLeitor lista, Mensagem conexao)
        {
            Conexao = conexao;
            Lista = lista;
        }
        public RetornoCapacidadeLeitor Lista { get => lista; set => lista = value; }
    }
}
