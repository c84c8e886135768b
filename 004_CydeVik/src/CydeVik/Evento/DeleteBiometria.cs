/*
 * Event carrying a message number, a list of PessoasCartaoBio entries and one device number.
 */
using System.Collections.Generic;
using CydeVik.LOG;
using CydeVik.Entidades;


namespace CydeVik.Evento
{
    public class DeleteBiometria : Evento
    {
        List<PessoasCartaoBio> pessoas;
        private int dispositivo;

        public List<PessoasCartaoBio> Pessoas
        {
            get { return pessoas; }
            set { pessoas = value; }
        }

        public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        /// <summary>
        /// The list comes before the device in the parameter order, and it is stored by reference,
        /// not copied.
        /// </summary>
        public DeleteBiometria(byte numero, List<PessoasCartaoBio> pessoas, int dispositivo)
        {
            this.NumeroMensagem = numero;
            this.pessoas = pessoas;
            this.dispositivo = dispositivo;
        }
    }
}
