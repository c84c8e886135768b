/*
 * Plain data holder for an access notification from a reader. It carries the card number, event
 * type, direction, level and related bytes, the sequence number and Pis as text, a Rep flag, and
 * the vehicle card and plate. No parsing happens here; the only behaviour is the constructor,
 * which gives the person id and plate non-null defaults.
 */
using System;

namespace CydeVik.Entidades
{
    public class NotificacaoAcesso
    {
        private int leitor;
        private DateTime data;
        private short gmt;
        private byte funcao;
        private byte direcao;
        private byte online;
        /// <summary>
        /// The card number is kept as a 64-bit integer, while Nsr and Pis are text.
        /// </summary>
        private long cartao;
        private byte tipoEvento;
        private byte nivel;
        private byte faixaCredito;
        private byte atualizaCartao;
        /// <summary>
        /// Unlike personId and PlacaVeiculo, these two strings get no default and stay null until
        /// set.
        /// </summary>
        private string nsr;
        private string pis;
        private bool rep;
        private long vehicleCard;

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

        public byte Funcao
        {
            get { return funcao; }
            set { funcao = value; }
        }

        public byte Direcao
        {
            get { return direcao; }
            set { direcao = value; }
        }

        public byte Online
        {
            get { return online; }
            set { online = value; }
        }

        public long Cartao
        {
            get { return cartao; }
            set { cartao = value; }
        }

        public byte TipoEvento
        {
            get { return tipoEvento; }
            set { tipoEvento = value; }
        }

        public byte Nivel
        {
            get { return nivel; }
            set { nivel = value; }
        }

        public byte FaixaCredito
        {
            get { return faixaCredito; }
            set { faixaCredito = value; }
        }

        public byte AtualizaCartao
        {
            get { return atualizaCartao; }
            set { atualizaCartao = value; }
        }

        public string Nsr
        {
            get { return nsr; }
            set { nsr = value; }
        }

        public string Pis
        {
            get { return pis; }
            set { pis = value; }
        }

        public bool Rep
        {
            get { return rep; }
            set { rep = value; }
        }

        public long VehicleCard
        {
            get { return vehicleCard; }
            set { vehicleCard = value; }
        }

        public string PlacaVeiculo { get; set; }
        public string personId { get; set; }

        /// <summary>
        /// Sets personId and PlacaVeiculo to empty strings so code reading a new notification gets
        /// "" rather than null. vehicleCard is set to 0, which a long field already holds by
        /// default.
        /// </summary>
        public NotificacaoAcesso()
        {
            personId = "";
            PlacaVeiculo = "";
            vehicleCard = 0;
        }
    }
}
