/*
 * Event carrying a message number, a list of Cartao entries and one device number.
 */
using System.Collections.Generic;
using CydeVik.LOG;
using CydeVik.Entidades;

namespace CydeVik.Evento
{
    public class DeletarCartoes : Evento
    {
        private int dispositivo;
        private List<Cartao> cartoes;

        public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        public List<Cartao> Cartoes
        {
            get { return cartoes; }
            set { cartoes = value; }
        }

        /// <summary>
        /// Unlike most sibling events, the list comes before the device number in the parameters.
        /// The list reference is stored as given.
        /// </summary>
        public DeletarCartoes(byte numero, List<Cartao> cartoes, int dispositivo)
        {
            this.NumeroMensagem = numero;
            this.cartoes = cartoes;
            this.dispositivo = dispositivo;
        }
    }
}
