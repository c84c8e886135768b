/*
 * Carries a device code, a CPF string, a person id and a photo update date. The constructor sets
 * all four.
 */
using System;

namespace CydeVik.Evento
{
    public class FotoAtualizada : Evento
    {
        private int dispositivo;
        private string cpf;
        private string personId;
        private DateTime dataAtualizacaoFoto;

        public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        public string Cpf
        {
            get { return cpf; }
            set { cpf = value; }
        }

        public string PersonId
        {
            get { return personId; }
            set { personId = value; }
        }

        public DateTime DataAtualizacaoFoto
        {
            get { return dataAtualizacaoFoto; }
            set { dataAtualizacaoFoto = value; }
        }

        /// <summary>
        /// No byte is given to this constructor, so NumeroMensagem keeps its default of 0 unlike
        /// most events here.
        /// </summary>
        public FotoAtualizada(int dispositivo, string cpf, string personId, DateTime dataAtualizacaoFoto)
        {
            this.dispositivo = dispositivo;
            this.cpf = cpf;
            this.personId = personId;
            this.dataAtualizacaoFoto = dataAtualizacaoFoto;
        }
    }
}
