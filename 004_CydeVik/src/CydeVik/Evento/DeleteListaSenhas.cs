/*
 * Carries a message number, a device code and a list of card strings. The constructor sets all
 * three, and the properties can change them later.
 */
using System.Collections.Generic;

namespace CydeVik.Evento
{
    public class DeleteListaSenhas : Evento
    {
        private int dispositivo;
        private List<string> cartoes;

        public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        public List<string> Cartoes
        {
            get { return cartoes; }
            set { cartoes = value; }
        }

        public DeleteListaSenhas(byte numero, int dispositivo, List<string> cartoes)
        {
            this.NumeroMensagem = numero;
            this.dispositivo = dispositivo;
            // Keeps the caller's list reference, so later changes to that list are visible through
            // Cartoes.
            this.cartoes = cartoes;
        }
    }
}
