/*
 * Event carrying a message number and a list of PropriedadesExtensiveis entries.
 */
using System.Collections.Generic;
using CydeVik.LOG;
using CydeVik.Entidades;

namespace CydeVik.Evento
{
    public class AutenticadoSucesso : Evento
    {
        List<CydeVik.Entidades.PropriedadesExtensiveis> propriedades;

        public List<CydeVik.Entidades.PropriedadesExtensiveis> Propriedades
        {
            get { return propriedades; }
            set { propriedades = value; }
        }

        /// <summary>
        /// Stores the caller's list reference as it is, and a null list is accepted and kept.
        /// </summary>
        public AutenticadoSucesso(byte numero, List<CydeVik.Entidades.PropriedadesExtensiveis> propriedades)
        {
            this.NumeroMensagem = numero;
            this.propriedades = propriedades;
        }

    }
}
