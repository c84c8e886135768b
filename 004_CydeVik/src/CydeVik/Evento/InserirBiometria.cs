/*
 * Carries a message number, a list of PessoasCartaoBio, a bool Operacao and a device code. The
 * constructor sets all of them.
 */
using System.Collections.Generic;
using CydeVik.Entidades;

namespace CydeVik.Evento
{
    public class InserirBiometria : Evento
    {
        private List<PessoasCartaoBio> pessoas;
        private bool operacao;
        private int dispositivo;

        public List<PessoasCartaoBio> Pessoas
        {
            get { return pessoas; }
            set { pessoas = value; }
        }

        public bool Operacao
        {
            get { return operacao; }
            set { operacao = value; }
        }

        public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        public InserirBiometria(byte numero, List<PessoasCartaoBio> pessoas, bool operacao, int dispositivo)
        {
            this.NumeroMensagem = numero;
            this.pessoas = pessoas;
            // Operacao is stored exactly as given. Nothing here reads it or gives meaning to true
            // or false.
            this.operacao = operacao;
            this.dispositivo = dispositivo;
        }
    }
}
