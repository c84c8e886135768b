/*
 * Event payload holding a Mensagem connection and an IP string; the constructor fixes the IP,
 * which is read-only afterwards.
 */
using System;

namespace DriverFaceService.Facial.WebSocket.Eventos
{
    public class NotificarAddEquipamento : EventArgs
    {
        private string _ip;
        public Mensagem Conexao { get; set; }
        public NotificarAddEquipamento(Mensagem conexao,string ip)
        {
            Conexao = conexao;
            _ip = ip;
        }

        public string Ip => _ip;
    }
}
