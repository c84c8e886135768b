/*
 * Payload for OnNotificarStatusEquipamento: it carries the Conectado flag passed by
 * ServiceEventos.NotificarStatusEquipamento, read-only after construction, together with the
 * Mensagem connection.
 */
using System;

namespace DriverFaceService.Facial.WebSocket.Eventos
{
    public class  NotificarStatusEquipamentoEventArgs : EventArgs
    {
        private bool _conectado;
        public bool Conectado => _conectado;
        public Mensagem Conexao { get; set; }
        public NotificarStatusEquipamentoEventArgs(bool conectado, Mensagem conexao)
        {
            _conectado = conectado;
            Conexao = conexao;
        }
    }
}
