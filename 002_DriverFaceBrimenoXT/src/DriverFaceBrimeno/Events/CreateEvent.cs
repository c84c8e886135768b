/*
 * Turns driver-side calls into .NET events. Each method wraps its arguments in a matching payload
 * object and raises one event. If no subscriber is attached, the null-conditional invoke does
 * nothing and the call is dropped without notice. SeniorRonda uses ReadUsersRep and
 * RegisterUsersRep after its sync ticks. The device, clock and card methods pass their data on
 * unchanged.
 */
using DriverFaceBrimeno.Entity;
using DriverFaceBrimenoXT.Events;
using CydeVik.Evento;

namespace DriverFaceBrimeno.Events
{
    public class CreateEvent
    {
        /// <summary>
        /// Raised only through RegisterUsersRep, with the changed people and the matched remote
        /// list.
        /// </summary>
        public event EventHandler<NotificarRegisterUsersRep>? OnRegisterUsersRep;

        public event EventHandler<NotificarReadUsersRep>? OnReadUsersRep;
        public event EventHandler<NotificarRegistrarDispositivos>? OnRegistrarDispositivos;
        public event EventHandler<NotificarAtualizarDispositivo>? OnAtualizarDispositivo;
        public event EventHandler<NotificarSolicitarDataHora>? OnSolicitarDataHora;
        public event EventHandler<NotificarAtualizaDataHora>? OnAtualizaDataHora;
        public event EventHandler<NotificarSolicitaCaracteristicas>? OnSolicitaCaracteristicas;
        public event EventHandler<NotificarListaCartoes>? OnListaCartoes;
        public event EventHandler<NotificarDeleteCartoes>? OnDeleteCartoes;


        public void ReadUsersRep()
        {
            Utils.LogInfo("Buscando usuários cadastrados na base do Driver Acesso");
            // Carries no data; it only signals that a sync tick has finished.
            OnReadUsersRep?.Invoke(this, new NotificarReadUsersRep());
        }

        public void RegisterUsersRep(List<PersonRonda> persons, List<PersonRonda> personsSend)
        {
            // The count logged is the number of people whose photo date changed, not the size of
            // personsSend.
            Utils.LogInfo("Enviando comando para incluir [" + persons.Count + "] novos usuários");
            OnRegisterUsersRep?.Invoke(this, new NotificarRegisterUsersRep(persons, personsSend));
        }

        public void CadastrarLeitores(List<CydeVik.Entidades.DispositivoGerenciador> dsps, List<CydeVik.Entidades.Acionamento> acionamentos, List<CydeVik.Entidades.TecnologiaBioDispositivo> tecBios)
        {
            // The three lists reach subscribers in a single payload, so a handler sees devices,
            // Acionamento entries and biometric technologies together.
            OnRegistrarDispositivos?.Invoke(this, new NotificarRegistrarDispositivos(dsps, acionamentos, tecBios));
        }


        /// <summary>
        /// Solicitação de atualizações de leitores
        /// </summary>
        /// <param name="dsps"></param>
        public void AtualizarLeitores(List<CydeVik.Entidades.DispositivoGerenciador> dsps)
        {
            OnAtualizarDispositivo?.Invoke(this, new NotificarAtualizarDispositivo(dsps));
        }

        /// <summary>
        /// Solicita Atualiza do relógio
        /// </summary>
        /// <param name="numeroMensagem"></param>
        /// <param name="dispositivo"></param>
        public void NotificaSolicitarDataHora(byte numeroMensagem, int dispositivo)
        {
            OnSolicitarDataHora?.Invoke(this, new NotificarSolicitarDataHora(numeroMensagem, dispositivo));
        }
        /// <summary>
        /// Notifica Atualiza do relógio
        /// </summary>
        /// <param name="resposta"></param>
        public void NotificaAtualizarRelogio(RespostaDataHora resposta)
        {
            // The clock reply is forwarded as is; no validation happens here.
            OnAtualizaDataHora?.Invoke(this, new NotificarAtualizaDataHora(resposta));
        }

        internal void NotificaSolicitarCaracteristicas(int dispositivo, byte numeroMensagem)
        {
            OnSolicitaCaracteristicas?.Invoke(this, new NotificarSolicitaCaracteristicas(dispositivo, numeroMensagem));
        }

        internal void NotificarListaCartoes(ListarCartoes listaCartoes)
        {
            OnListaCartoes?.Invoke(this, new NotificarListaCartoes(listaCartoes));
        }

        internal void NotificarDeleteCartoes(DeletarCartoes e)
        {
            OnDeleteCartoes?.Invoke(this, new NotificarDeleteCartoes(e));
        }
    }

    /// <summary>
    /// Has no members, so handlers receive only the sender.
    /// </summary>
    public class NotificarReadUsersRep : EventArgs
    {
        public NotificarReadUsersRep()
        {
        }
    }
    /// <summary>
    /// Persons are local entries with updated photo dates; PersonsSend are the remote entries
    /// matched by id in the same sync. Both lists are stored by reference, not copied.
    /// </summary>
    public class NotificarRegisterUsersRep : EventArgs
    {
        public List<PersonRonda> Persons { get; private set; }
        public List<PersonRonda> PersonsSend { get; private set; }

        public NotificarRegisterUsersRep(List<PersonRonda> persons, List<PersonRonda> personsSend)
        {
            Persons = persons;
            PersonsSend = personsSend;
        }
    }
}
