/*
 * Carries a message number, a list of Cartao, a device code and two ints, Tipo and Sobreescreve.
 * The constructor sets all of them.
 */
using System.Collections.Generic;
using CydeVik.Entidades;

namespace CydeVik.Evento
{
    public class ListarCartoes : Evento
    {
        private List<Cartao> cartoes;
        private int dispositivo;
        private int tipo;
        private int sobreescreve;

        public List<Cartao> Cartoes
        {
            get { return cartoes; }
            set { cartoes = value; }
        }

        public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        public int Tipo
        {
            get { return tipo; }
            set { tipo = value; }
        }

        public int Sobreescreve
        {
            get { return sobreescreve; }
            set { sobreescreve = value; }
        }

        public ListarCartoes(byte numero, List<Cartao> cartoes, int dispositivo, int tipo, int sobreescreve)
        {
            this.NumeroMensagem = numero;
            this.cartoes = cartoes;
            this.dispositivo = dispositivo;
            this.tipo = tipo;
            // Sobreescreve is an int here, while ListaSenhasPessoas uses a bool for it. This class
            // gives no meaning to its values or to Tipo's.
            this.sobreescreve = sobreescreve;
        }
    }
}
