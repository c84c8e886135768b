/*
 * Event payload carrying an enabled flag, fixed in the constructor and read-only afterwards, and
 * the Mensagem connection of the device it describes.
 */
using System;

namespace DriverFaceService.Facial.WebSocket.Eventos
{
    public class NotificarHabilitarDispositivo : EventArgs
    {
        private bool _habilitado;
        public bool Habilitado => _habilitado;
        public Mensagem Conexao { get; set; }

        public NotificarHabilitarDispositivo(bool habilitado, Mensagem conexao)
        {
            _habilitado = habilitado;
            Conexao = conexao;
        }
    }
}
