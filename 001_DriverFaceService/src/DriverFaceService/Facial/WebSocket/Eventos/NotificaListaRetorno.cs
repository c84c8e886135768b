/*
 * Event payload that pairs a decoded getuserlist reply (RetornoLista) with the Mensagem connection
 * it arrived on; ServiceEventos builds it before raising OnNotificaListaRetorno.
 */
using DriverFaceService.Facial.Comando;
using System;

namespace DriverFaceService.Facial.WebSocket.Eventos
{
    public class NotificaListaRetorno : EventArgs
    {
        private RetornoLista lista;
        public Mensagem Conexao { get; set; }
        public NotificaListaRetorno(RetornoLista lista , Mensagem conexao)
        {
            Conexao = conexao;
            Lista = lista;
        }
        public RetornoLista Lista { get => lista; set => lista = value; }
    }
}
