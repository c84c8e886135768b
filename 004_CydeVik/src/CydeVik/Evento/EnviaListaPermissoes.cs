/*
 * Carries a message number, a list of PermissaoLeitor and a device code, all set by the
 * constructor.
 */
using System.Collections.Generic;
using CydeVik.Entidades;

namespace CydeVik.Evento
{
    public class EnviaListaPermissoes : Evento
    {
        private List<PermissaoLeitor> listaPermissao;
        private int dispositivo;

        public List<PermissaoLeitor> ListaPermissao
        {
            get { return listaPermissao; }
            set { listaPermissao = value; }
        }

        public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        public EnviaListaPermissoes(byte numero, List<PermissaoLeitor> listaPermissao, int dispositivo)
        {
            this.NumeroMensagem = numero;
            // Stores the caller's list itself rather than a copy, so anything the caller later
            // adds or removes shows through ListaPermissao.
            this.listaPermissao = listaPermissao;
            this.dispositivo = dispositivo;
        }
    }
}
