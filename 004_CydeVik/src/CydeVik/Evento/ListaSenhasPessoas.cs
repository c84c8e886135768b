/*
 * Carries a message number, a list of Senhas, a device code and a bool Sobreescreve. The
 * constructor sets all four.
 */
using System.Collections.Generic;
using CydeVik.Entidades;

namespace CydeVik.Evento
{
    public class ListaSenhasPessoas : Evento
    {
        private List<Senhas> senhas;
        private int dispositivo;
        private bool sobreescreve;

        public List<Senhas> Senhas
        {
            get { return senhas; }
            set { senhas = value; }
        }

        public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        public bool Sobreescreve
        {
            get { return sobreescreve; }
            set { sobreescreve = value; }
        }

        public ListaSenhasPessoas(byte numero, List<Senhas> senhas, int dispositivo, bool sobreescreve)
        {
            this.NumeroMensagem = numero;
            this.senhas = senhas;
            this.dispositivo = dispositivo;
            // The flag is stored as given. Nothing in this class acts on it.
            this.sobreescreve = sobreescreve;
        }
    }
}
