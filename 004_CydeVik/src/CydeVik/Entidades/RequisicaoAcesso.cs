/*
 * Plain data holder for an access request from a reader: reader id, date, 16-bit GMT offset, a
 * holiday byte, card number, person code and vehicle plate. Nothing here parses bytes; values come
 * through the setters, and placaVeiculo, unlike the rest, is an auto-property.
 */
using System;

namespace CydeVik.Entidades
{
    public class RequisicaoAcesso
    {
        private int leitor;
        private DateTime data;
        private short gmt;
        private byte feriado;
        private long cartao;
        private string pessoa;

        public int Leitor
        {
            get { return leitor; }
            set { leitor = value; }
        }

        public DateTime Data
        {
            get { return data; }
            set { data = value; }
        }

        public short Gmt
        {
            get { return gmt; }
            set { gmt = value; }
        }

        public byte Feriado
        {
            get { return feriado; }
            set { feriado = value; }
        }

        public long Cartao
        {
            get { return cartao; }
            set { cartao = value; }
        }

        public string Pessoa
        {
            get { return pessoa; }
            set { pessoa = value; }
        }

        public string placaVeiculo { get; set; }
    }
}
