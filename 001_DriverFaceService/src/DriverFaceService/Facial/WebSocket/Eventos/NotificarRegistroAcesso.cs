/*
 * Payload for OnNotificarRegistroAcesso that pairs a RegistrosAcesso record with the Mensagem it
 * arrived on; the constructor takes the record before the connection.
 */
using DriverFaceService.Provedor.Entidade;
using System;

namespace DriverFaceService.Facial.WebSocket.Eventos
{
    public class NotificarRegistroAcesso : EventArgs
    {
        
        public RegistrosAcesso AcessoLeitor { get; set; }
        public Mensagem Conexao { get; set; }
        public NotificarRegistroAcesso(RegistrosAcesso acessoLeitor, Mensagem sktLeitor)
        {
            AcessoLeitor = acessoLeitor;
            Conexao = sktLeitor;
        }
    }
}
