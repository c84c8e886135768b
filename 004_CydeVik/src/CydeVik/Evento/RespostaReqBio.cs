/*
 * Evento subclass holding a list of PessoasBio and a message number; the constructor stores the
 * byte in the inherited NumeroMensagem and keeps the list reference exactly as passed.
 */
using System.Collections.Generic;
using CydeVik.Entidades;

namespace CydeVik.Evento
{
    public class RespostaReqBio : Evento
    {
        private List<PessoasBio> pessoasBio;

        public List<PessoasBio> PessoasBio
        {
            get { return pessoasBio; }
            set { pessoasBio = value; }
        }

        public RespostaReqBio(byte numero, List<PessoasBio> pessoasBio)
        {
            this.NumeroMensagem = numero;
            this.pessoasBio = pessoasBio;
        }
    }
}
