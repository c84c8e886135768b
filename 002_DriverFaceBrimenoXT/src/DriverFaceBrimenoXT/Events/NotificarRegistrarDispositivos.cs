/*
 * Payload for CreateEvent.CadastrarLeitores, bundling devices, Acionamento entries and biometric
 * technologies so one handler receives all three lists.
 */
using System;
using System.Collections.Generic;
using System.Reflection.Emit;
using CydeVik.Entidades;

namespace DriverFaceBrimenoXT.Events
{
    public class NotificarRegistrarDispositivos : EventArgs
    {
        public List<DispositivoGerenciador> lstDispositivos { get; set; }
        public List<Acionamento> lstAcionamentos { get; set; }
        public List<TecnologiaBioDispositivo> lstTecnologiaBios { get; set; }

        /// <summary>
        /// Stores the three lists by reference; a null argument stays null.
        /// </summary>
        public NotificarRegistrarDispositivos(List<DispositivoGerenciador> lstDispositivos, List<Acionamento> lstAcionamentos, List<TecnologiaBioDispositivo> lstTecnologiaBios) {
            this.lstTecnologiaBios = lstTecnologiaBios;
            this.lstAcionamentos = lstAcionamentos;
            this.lstDispositivos = lstDispositivos;
        }
    }
}
