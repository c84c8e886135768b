/*
 * Carries a message number and three lists: the biometric technologies, the manager devices and
 * the actuations. The fields are private with get/set properties.
 */
using System.Collections.Generic;
using CydeVik.Entidades;

namespace CydeVik.Evento
{
    public class InserirDispositivo : Evento
    {
        List<TecnologiaBioDispositivo> tecnologiasBio;
        List<DispositivoGerenciador> listaDispositivos;
        List<Acionamento> listaAcionamento;

        public List<TecnologiaBioDispositivo> TecnologiasBio
        {
            get { return tecnologiasBio; }
            set { tecnologiasBio = value; }
        }

        public List<DispositivoGerenciador> ListaDispositivos
        {
            get { return listaDispositivos; }
            set { listaDispositivos = value; }
        }

        public List<Acionamento> ListaAcionamento
        {
            get { return listaAcionamento; }
            set { listaAcionamento = value; }
        }

        public InserirDispositivo(byte numero, List<TecnologiaBioDispositivo> tecnologiasBio,
            List<DispositivoGerenciador> dispositivos, List<Acionamento> listaAcionamento)
        {
            this.NumeroMensagem = numero;
            this.tecnologiasBio = tecnologiasBio;
            // The constructor parameter dispositivos ends up in listaDispositivos, which is
            // exposed as ListaDispositivos. The list reference is kept as passed, with no copy.
            this.listaDispositivos = dispositivos;
            this.listaAcionamento = listaAcionamento;
        }
    }
}
