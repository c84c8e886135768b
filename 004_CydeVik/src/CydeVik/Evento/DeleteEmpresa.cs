/*
 * Event carrying a message number, an Empresa and a list of device numbers.
 */
using System.Collections.Generic;
using CydeVik.LOG;
using CydeVik.Entidades;

namespace CydeVik.Evento
{
    public class DeleteEmpresa : Evento
    {
        Empresa empresa;
        List<int> dispositivo;

        public Empresa Empresa
        {
            get { return empresa; }
            set { empresa = value; }
        }

        /// <summary>
        /// Unlike the sibling events, Dispositivo here is a List&lt;int&gt; and not a single int,
        /// so one event can name several devices.
        /// </summary>
        public List<int> Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        public DeleteEmpresa(byte numero, Empresa empresa, List<int> dispositivo)
        {
            this.empresa = empresa;
            this.NumeroMensagem = numero;
            this.dispositivo = dispositivo;
        }
    }
}
