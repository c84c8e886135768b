/*
 * Event hub that turns reader connection changes into .NET events. Each Notificar method wraps its
 * arguments, including the Mensagem connection, in an event-args object and raises the matching
 * event. The sender passed is the Type of ComunicacaoLeitor rather than an instance, so handlers
 * must take the connection from the event arguments. When no handler is subscribed, raising does
 * nothing.
 */
using DriverFaceService.Facial.Comando;
using DriverFaceService.Facial.WebSocket.Eventos;
using DriverFaceService.Provedor.Entidade;
using System;

namespace DriverFaceService.Facial.WebSocket
{
    public class ServerRetorno
    {

        public event EventHandler<NotificarStatusEquipamentoEventArgs> OnNotificarStatusEquipamento;

        public event EventHandler<NotificarAddEquipamento> OnNotificarAddEquipamento;

        public event EventHandler<NotificarCadastroUsuario> OnNotificarCadastroUsuario;

        public event EventHandler<NotificarRetornoUsuario> OnNotificarRetornoUsuario;
        public event EventHandler<NotificarRetornoNovoUsuario> OnNotificarRetornoNovoUsuario;
        public event EventHandler<NotificarConsultaLista> OnNotificarConsultaLista;

        public event EventHandler<NotificarHabilitarDispositivo> OnNotificarHabilitarDispositivo;

        public event EventHandler<NotificarErro> OnNotificarErro;

 


        public void NotificarStatusEquipamento(bool conectado, Mensagem msg)
        {
            var cmd = new NotificarStatusEquipamentoEventArgs(conectado, msg);

            OnNotificarStatusEquipamento?.Invoke(typeof(Servico.Online.ComunicacaoLeitor), cmd);
        }




        public void NotificarHabilitarDispositivo(bool habilitar , Mensagem msg)
        {
            var cmd = new NotificarHabilitarDispositivo(habilitar, msg);

            if(OnNotificarHabilitarDispositivo!=null)
                OnNotificarHabilitarDispositivo?.Invoke(typeof(Servico.Online.ComunicacaoLeitor), cmd);
        }

        public void NotificarErro(bool conectado , Mensagem conexao)
        {
            var cmd = new NotificarErro(conectado, conexao);

            OnNotificarErro?.Invoke(typeof(Servico.Online.ComunicacaoLeitor), cmd);
        }


    }
}
