/*
 * Carries a message number, an Empresa and a list of device codes. The fields have no access
 * modifier, so they are private.
 */
using System.Collections.Generic;
using CydeVik.Entidades;

namespace CydeVik.Evento
{
    public class InsereEmpresa : Evento
    {
        Empresa empresa;
        List<int> dispositivo;

        public Empresa Empresa
        {
            get { return empresa; }
            set { empresa = value; }
        }

        public List<int> Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        public InsereEmpresa(byte numero, Empresa empresa, List<int> dispositivo)
        {
            this.empresa = empresa;
            this.NumeroMensagem = numero;
            // Keeps the list reference given by the caller rather than copying it.
            this.dispositivo = dispositivo;
        }
    }
}
