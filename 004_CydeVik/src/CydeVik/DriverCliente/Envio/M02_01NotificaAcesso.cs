/*
 * Turns one NotificacaoAcesso into the byte packet of an access notification, either one byte at a
 * time through the enumerator or as a single array from Escrever. MontarPacote converts every
 * field of the notification into byte arrays or single bytes and recomputes the total size. The
 * constructor, GetEnumerator and Escrever each run it first, so output follows notificacaoAtual
 * and Numero as they are at that moment. The Rep flag of the notification decides whether NSR and
 * PIS text is appended at the end. ValidarMensagem checks a received array against the size and
 * the reader of the stored notification.
 */
using System;
using System.Collections;
using CydeVik.Entidades;

namespace CydeVik.DriverCliente.Envio
{
    public class M02_01NotificaAcesso : MsgEnvioSenior
    {
        byte[] leitor;
        byte[] dataEvento;
        byte[] gmt;
        Byte funcao;
        Byte direcao;
        Byte online;
        byte[] cartao;
        Byte tipoEvento;
        Byte nivel;
        Byte faixaCredito;
        Byte atualizaCartao;
        byte[] nsr;
        byte[] pis;

        /// <summary>
        /// Source of every rebuild. Values put through the public setters are overwritten on the
        /// next MontarPacote.
        /// </summary>
        NotificacaoAcesso notificacaoAtual;
        /// <summary>
        /// Total packet length in bytes, used both for the Tamanho field and to size the array
        /// Escrever allocates.
        /// </summary>
        uint tamanhoPacote;
        /// <summary>
        /// Copied from the notification on each rebuild. When false, the NSR and PIS fields are
        /// empty and are left out of both the size and the output.
        /// </summary>
        bool rep = false;

        public byte[] Leitor { get => leitor; set => leitor = value; }
        public byte[] DataEvento { get => dataEvento; set => dataEvento = value; }
        public byte[] Gmt { get => gmt; set => gmt = value; }
        public byte Funcao { get => funcao; set => funcao = value; }
        public byte Direcao { get => direcao; set => direcao = value; }
        public byte Online { get => online; set => online = value; }
        public byte[] Cartao { get => cartao; set => cartao = value; }
        public byte TipoEvento { get => tipoEvento; set => tipoEvento = value; }
        public byte Nivel { get => nivel; set => nivel = value; }
        public byte FaixaCredito { get => faixaCredito; set => faixaCredito = value; }
        public byte AtualizaCartao { get => atualizaCartao; set => atualizaCartao = value; }
        public byte[] Nsr { get => nsr; set => nsr = value; }
        public byte[] Pis { get => pis; set => pis = value; }
        public byte[] VehicleCard { get; set; }
        public byte[] LicencePlate { get; set; }
        public byte[] personID { get; set; }

        public M02_01NotificaAcesso(byte numero, NotificacaoAcesso notificacao) 
        {
            notificacaoAtual = notificacao;
            this.Numero = numero;
            MontarPacote(numero, notificacao);
        }

        private void MontarPacote(byte numero, NotificacaoAcesso notificacao)
        {
            notificacaoAtual = notificacao;
            rep = notificacao.Rep;
            // Counts the seven single-byte fields (funcao, direcao, online, tipoEvento, nivel,
            // faixaCredito, atualizaCartao). They are not arrays, so they enter the size sum as a
            // constant.
            uint TamanhoPersonID = 7; // 3 leitor 4 periferico

            this.Numero = numero;
            this.Tipo = (int)Objeto.Acesso;
            this.Codigo = (int)EnvioAcesso.NotificacaoAcesso;
            TamanhoCabecalho = BitConverter.GetBytes((UInt16)Constantes.Checagem.TamanhoMsgCabecalhoPadrão);

            leitor = BitConverter.GetBytes(notificacao.Leitor);
            dataEvento = BitConverter.GetBytes(Utils.ConverterDataParaNumero(notificacao.Data));
            gmt = BitConverter.GetBytes(notificacao.Gmt);
            funcao = notificacao.Funcao;
            direcao = notificacao.Direcao;
            online = notificacao.Online;
            cartao = BitConverter.GetBytes(notificacao.Cartao);
            tipoEvento = notificacao.TipoEvento;
            nivel = notificacao.Nivel;
            faixaCredito = notificacao.FaixaCredito;
            atualizaCartao = notificacao.AtualizaCartao;
            VehicleCard = BitConverter.GetBytes(notificacao.VehicleCard);
            // PadLeft only widens: a plate shorter than 10 characters gets leading spaces, and a
            // longer one is kept whole, so the field and the total size grow with it. Under a
            // multi-byte Default encoding, a non-ASCII character also adds more than one byte.
            LicencePlate = System.Text.Encoding.Default.GetBytes(notificacao.PlacaVeiculo.PadLeft(10, ' '));
            // Same rule as the plate, with a width of 23 characters for the person id.
            personID = System.Text.Encoding.Default.GetBytes(notificacao.personId.PadLeft(23, ' '));

            if (rep)
            {
                // Digits are left-padded with zeros to 9 for NSR and 12 for PIS, so "123" becomes
                // "000000123".
                nsr = System.Text.Encoding.Default.GetBytes(notificacao.Nsr.PadLeft(9, '0'));
                pis = System.Text.Encoding.Default.GetBytes(notificacao.Pis.PadLeft(12, '0'));
            }
            else
            {
                // Empty arrays add nothing to the size sum below and make the later loops do
                // nothing.
                nsr = Array.Empty<byte>();
                pis = Array.Empty<byte>();
            }

            // Header plus every array length plus the seven single bytes. With rep and ASCII text,
            // NSR and PIS add exactly 21 bytes, the plate at least 10 and the person id at least
            // 23.
            tamanhoPacote = (UInt32)(Constantes.Checagem.TamanhoMsgCabecalhoPadrão + leitor.Length + dataEvento.Length + gmt.Length +
                cartao.Length + nsr.Length + pis.Length) + TamanhoPersonID + (uint)personID.Length + (uint)LicencePlate.Length + (uint)VehicleCard.Length;
            Tamanho = BitConverter.GetBytes(tamanhoPacote);
        }

        /// <summary>
        /// Yields the packet one byte at a time. Numeric fields come out in reverse of
        /// BitConverter's order, which on a little-endian machine puts the most significant byte
        /// first, while plate, person, NSR and PIS bytes are also reversed or kept as coded below.
        /// </summary>
        public override IEnumerator GetEnumerator()
        {
            MontarPacote(Numero, notificacaoAtual);

            // Size first, then Numero, Tipo and Codigo, then the header length, matching the order
            // Escrever appends.
            for (int posicao = 0; posicao < Tamanho.Length; posicao++)
                yield return Tamanho[Tamanho.Length - 1 - posicao];

            yield return Numero;
            yield return Tipo;
            yield return Codigo;

            for (int posicao = 0; posicao < TamanhoCabecalho.Length; posicao++)
                yield return TamanhoCabecalho[TamanhoCabecalho.Length - 1 - posicao];

            for (int posicao = 0; posicao < Leitor.Length; posicao++)
                yield return Leitor[Leitor.Length - 1 - posicao];

            for (int posicao = 0; posicao < dataEvento.Length; posicao++)
                yield return dataEvento[dataEvento.Length - 1 - posicao];

            for (int posicao = 0; posicao < gmt.Length; posicao++)
                yield return gmt[gmt.Length - 1 - posicao];

            yield return funcao;
            yield return direcao;
            yield return online;

            for (int posicao = 0; posicao < cartao.Length; posicao++)
                yield return cartao[cartao.Length - 1 - posicao];

            yield return tipoEvento;
            yield return nivel;
            yield return faixaCredito;
            yield return atualizaCartao;
            for (int posicao = 0; posicao < VehicleCard.Length; posicao++)
                yield return VehicleCard[VehicleCard.Length - 1 - posicao];
            for (int posicao = 0; posicao < LicencePlate.Length; posicao++)
                yield return LicencePlate[LicencePlate.Length - 1 - posicao];
            for (int posicao = 0; posicao < personID.Length; posicao++)
                yield return personID[personID.Length - 1 - posicao];

            // Tied to rep so the enumerated length matches tamanhoPacote from the same rebuild;
            // NSR and PIS bytes keep their character order.
            if(rep)
            {
                for (int posicao = 0; posicao < nsr.Length; posicao++)
                    yield return nsr[posicao];

                for (int posicao = 0; posicao < pis.Length; posicao++)
                    yield return pis[posicao];
            }
        }

        public override byte[] Escrever()
        {
            try
            {
                // Rebuilding first keeps the allocated length and the Tamanho field in agreement
                // with the fields appended below.
                MontarPacote(Numero, notificacaoAtual);
                int posicao = 0;
                byte[] pacote = new byte[tamanhoPacote];

                this.AcrescentarPacote(ref posicao, ref pacote, Tamanho);
                this.AcrescentarPacote(ref posicao, ref pacote, Numero);
                this.AcrescentarPacote(ref posicao, ref pacote, Tipo);
                this.AcrescentarPacote(ref posicao, ref pacote, Codigo);
                this.AcrescentarPacote(ref posicao, ref pacote, TamanhoCabecalho);
                this.AcrescentarPacote(ref posicao, ref pacote, leitor);
                this.AcrescentarPacote(ref posicao, ref pacote, dataEvento);
                this.AcrescentarPacote(ref posicao, ref pacote, Gmt);
                this.AcrescentarPacote(ref posicao, ref pacote, funcao);
                this.AcrescentarPacote(ref posicao, ref pacote, direcao);
                this.AcrescentarPacote(ref posicao, ref pacote, online);
                this.AcrescentarPacote(ref posicao, ref pacote, cartao);
                this.AcrescentarPacote(ref posicao, ref pacote, tipoEvento);
                this.AcrescentarPacote(ref posicao, ref pacote, nivel);
                this.AcrescentarPacote(ref posicao, ref pacote, faixaCredito);
                this.AcrescentarPacote(ref posicao, ref pacote, atualizaCartao);
                this.AcrescentarPacote(ref posicao, ref pacote, VehicleCard);
                this.AcrescentarPacote(ref posicao, ref pacote, LicencePlate);
                this.AcrescentarPacote(ref posicao, ref pacote, personID);

                // NSR and PIS go through the string variant of the appender, and only when rep
                // holds, matching the size computed in the rebuild.
                if (rep)
                {
                    this.AcrescentarPacoteString(ref posicao, ref pacote, nsr);
                    this.AcrescentarPacoteString(ref posicao, ref pacote, pis);
                }

                return pacote;
            }
            catch (Exception ex)
            {
                // Any failure is rethrown with the class name in front. Only the message is
                // carried over, not the original exception.
                throw new Exception("M02_01NotificaAcesso -> " + ex.Message);
            }

        }

        public override bool ValidarMensagem(byte[] array)
        {
            // The value decoded from the first four bytes must equal the array length.
            int tamanhoPacote = this.LerArrayBytesNumeros(array, 0, 4);
            // Offset 9 lies past the 4-byte size, the three one-byte codes and the 2-byte header
            // length, which is where the reader id starts. It must match the stored notification's
            // reader.
            int leitor = this.LerArrayBytesNumeros(array, 9, 4);

            if (tamanhoPacote == array.Length && notificacaoAtual.Leitor == leitor)
                return true;
            return false;
        }

        public override string ToString()
        {
            try
            {
                // Renders the size, the code and type, the event time as day/month/year
                // hours:minutes, and the notification's own text.
                return string.Format("Tamanho do Pacote {0} " +
                    "codigo {1}_{2} " +
                    "data {3} " +
                    "leitor {4}",
                    this.tamanhoPacote,
                    Codigo, Tipo,
                    this.notificacaoAtual.Data.ToString("dd/MM/yyyy HH:mm"),
                    this.notificacaoAtual.ToString());
            }
            catch
            {
                // Any failure while formatting, such as having no stored notification, falls back
                // to the default text.
                return base.ToString();
            }
        }

    }
}
