/*
 * Builds outgoing protocol frames for four request kinds: an acknowledgement, a negative
 * acknowledgement carrying a text and a return code, an authentication request carrying a driver
 * number and a certificate, and a device-list request. Each class fills the header fields it
 * inherits from MsgEnvioSenior and computes the total frame length. It then lays the fields out in
 * one fixed order both in GetEnumerator and in Escrever, which writes them through
 * AcrescentarPacote into an array of that length. ValidarMensagem accepts a frame only when its
 * four-byte length prefix equals its actual size.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CydeVik.DriverCliente.Envio
{
    public class M00_00Ack : MsgEnvioSenior
    {
        /// <summary>
        /// Stores the sequence number and fills every header field at once, so the frame can be
        /// enumerated or written right after construction.
        /// </summary>
        public M00_00Ack(byte numero)
        {
            this.Numero = numero;
            this.MontarPacote(numero);
        }

        private void MontarPacote(byte numero)
        {
            // Nine is the whole frame: four length bytes, then Numero, Tipo and Codigo as single
            // bytes, then the header size. For that count to hold, TamanhoCabecalho must take two
            // bytes, which is the width MsgRespostaSenior.Tratar reads back.
            this.Tamanho = BitConverter.GetBytes((uint)9);
            this.Numero = numero;
            this.Tipo = 0;
            this.Codigo = 0;
            this.TamanhoCabecalho = BitConverter.GetBytes(Utils.TAMANHO_CABECALHO);
        }

        public override IEnumerator GetEnumerator()
        {
            // Rebuilding here picks up any change to Numero since construction and resets Tipo,
            // Codigo and both size fields to the acknowledgement values.
            MontarPacote(this.Numero);
            // Multi-byte fields are emitted last byte first. With BitConverter on a little-endian
            // host this sends the most significant byte first, so a length of 9 goes out as 00 00
            // 00 09.
            for (int i = 0; i < this.Tamanho.Length; i++)
                yield return this.Tamanho[this.Tamanho.Length - 1 - i];

            yield return this.Numero;
            yield return this.Tipo;
            yield return this.Codigo;

            for (int i = 0; i < this.TamanhoCabecalho.Length; i++)
                yield return this.TamanhoCabecalho[this.TamanhoCabecalho.Length - 1 - i];
        }

        public override byte[] Escrever()
        {


            try
            {
                // posicao is shared by reference across the calls, so the fields land in the order
                // listed, which is the same order GetEnumerator yields.
                this.MontarPacote(this.Numero);
                int posicao = 0;
                byte[] mensagem = new byte[9];
                this.AcrescentarPacote(ref posicao, ref mensagem, Tamanho);
                this.AcrescentarPacote(ref posicao, ref mensagem, Numero);
                this.AcrescentarPacote(ref posicao, ref mensagem, Tipo);
                this.AcrescentarPacote(ref posicao, ref mensagem, Codigo);
                this.AcrescentarPacote(ref posicao, ref mensagem, TamanhoCabecalho);


                return mensagem;
            }
            catch (Exception ex)
            {
                // Only the message text is kept, prefixed with the class name; the inner exception
                // and its stack trace are not attached.
                throw new Exception("M00_00Ack -> " + ex.Message);
            }
        }

        public override bool ValidarMensagem(byte[] array)
        {
            // LerArrayBytesNumeros reads the first four bytes as the declared frame length. The
            // frame is accepted only when that equals the real array length, so a truncated or
            // padded buffer returns false.
            if (LerArrayBytesNumeros(array, 0, 4) == array.Length)
            {
                return true;
            }

            return false;
        }
    }

    public class M00_01Nack : MsgEnvioSenior
    {
        /// <summary>
        /// Kept as text because MontarPacote re-encodes it on every build, so a value assigned
        /// directly to Descricao is overwritten.
        /// </summary>
        private String strDescricao = "";
        /// <summary>
        /// Total frame length, recomputed by MontarPacote and used to size the array in Escrever.
        /// </summary>
        private UInt32 tamanhoPacote;

        public byte[] TamanhoDescricao { get; set; }

        public byte[] Descricao { get; set; }

        public byte Retorno { get; set; }

        public M00_01Nack(byte retorno, byte numero, string descricao)
        {
            this.strDescricao = descricao;
            this.Numero = numero;
            Retorno = retorno;
            this.MontarPacote(this.Retorno, this.Numero, this.strDescricao);
        }

        private void MontarPacote(byte retorno, byte numero, string descricao)
        {
            this.Numero = numero;
            this.Tipo = 0;
            this.Codigo = 1;
            this.TamanhoCabecalho = BitConverter.GetBytes(Utils.TAMANHO_CABECALHO);
            this.Retorno = retorno;
            this.Descricao = Encoding.Default.GetBytes(descricao);
            // Convert.ToInt16 throws OverflowException for a description over 32767 encoded bytes.
            // Encoding.Default depends on the platform (ANSI code page on .NET Framework, UTF-8 on
            // .NET Core), so the byte count can differ from the character count.
            this.TamanhoDescricao = BitConverter.GetBytes(Convert.ToInt16(this.Descricao.Length));
            // The total is 9 header bytes, the text bytes, two length bytes and one Retorno byte;
            // a four-byte description gives 9 + 4 + 3 = 16.
            this.tamanhoPacote = (UInt32)(9 + this.Descricao.Length + (this.TamanhoDescricao.Length + 1));
            this.Tamanho = BitConverter.GetBytes(this.tamanhoPacote);
        }

        public override IEnumerator GetEnumerator()
        {
            // Rebuilt before enumeration so the current Retorno and Numero values are used.
            MontarPacote(this.Retorno, this.Numero, this.strDescricao);
            for (int i = 0; i < this.Tamanho.Length; i++)
                yield return this.Tamanho[this.Tamanho.Length - 1 - i];
            yield return this.Numero;
            yield return this.Tipo;
            yield return this.Codigo;

            for (int i = 0; i < this.TamanhoCabecalho.Length; i++)
                yield return this.TamanhoCabecalho[this.TamanhoCabecalho.Length - 1 - i];

            // The two-byte text length is reversed like the other numbers. The text bytes below go
            // out in their own order, and the single Retorno byte closes the frame.
            for (int i = 0; i < this.TamanhoDescricao.Length; i++)
                yield return this.TamanhoDescricao[this.TamanhoDescricao.Length - 1 - i];

            for (int i = 0; i < this.Descricao.Length; i++)
                yield return this.Descricao[i];

            yield return this.Retorno;
        }

        public override byte[] Escrever()
        {
            try
            {
                this.MontarPacote(this.Retorno, this.Numero, this.strDescricao);

                int posicao = 0;
                // The array length comes from the tamanhoPacote just recomputed, so it matches the
                // current description.
                byte[] mensagem = new byte[(int)this.tamanhoPacote];
                this.AcrescentarPacote(ref posicao, ref mensagem, Tamanho);
                this.AcrescentarPacote(ref posicao, ref mensagem, Numero);
                this.AcrescentarPacote(ref posicao, ref mensagem, Tipo);
                this.AcrescentarPacote(ref posicao, ref mensagem, Codigo);
                this.AcrescentarPacote(ref posicao, ref mensagem, TamanhoCabecalho);
                this.AcrescentarPacote(ref posicao, ref mensagem, TamanhoDescricao);
                // The text goes through AcrescentarPacoteString, keeping the split the enumerator
                // makes between numeric fields and raw text.
                this.AcrescentarPacoteString(ref posicao, ref mensagem, Descricao);
                this.AcrescentarPacote(ref posicao, ref mensagem, Retorno);


                return mensagem;
            }
            catch (Exception ex)
            {
                throw new Exception("M00_01Nack -> " + ex.Message);
            }
        }

        public override bool ValidarMensagem(byte[] array)
        {
            if (LerArrayBytesNumeros(array, 0, 4) == array.Length)
            {
                return true;
            }

            return false;
        }
    }

    public class M01_01Autenticacao : MsgEnvioSenior
    {
        #region Atributos

        /// <summary>
        /// Computed once in the constructor. Escrever and GetEnumerator never rebuild, so Driver
        /// and Certificado must keep their lengths after construction.
        /// </summary>
        private UInt32 tamanhoPacote;

        public byte Protocolo { get; set; }

        public byte[] Certificado { get; set; }

        public byte[] Driver { get; set; }

        #endregion

        #region Construtor

        public M01_01Autenticacao(byte numero, ushort driver, byte[] certificado)
        {

            // A ushort gives two bytes, so the frame is 10 + 2 + the certificate length; a
            // 100-byte certificate makes 112. The 10 counts four length bytes, Numero, Protocolo,
            // Tipo, Codigo and a two-byte header size. A null certificado throws here.
            this.Driver = BitConverter.GetBytes(driver);
            this.Certificado = certificado;
            this.tamanhoPacote = (UInt32)(10 + this.Driver.Length + this.Certificado.Length);
            this.Tamanho = BitConverter.GetBytes(this.tamanhoPacote);

            this.Numero = numero;
            this.Protocolo = Utils.PROTOCOLO_SENIOR;
            this.Tipo = 1;
            this.Codigo = 1;
            this.TamanhoCabecalho = BitConverter.GetBytes(Utils.TAMANHO_CABECALHO_AUTENTICACAO);


        }

        #endregion

        #region Metodos

        public override IEnumerator GetEnumerator()
        {
            for (int i = 0; i < this.Tamanho.Length; i++)
                yield return this.Tamanho[this.Tamanho.Length - 1 - i];

            yield return this.Numero;
            // Protocolo sits between Numero and Tipo only in this frame, which makes this fixed
            // header one byte longer than the nine of the other frames.
            yield return this.Protocolo;
            yield return this.Tipo;
            yield return this.Codigo;

            for (int i = 0; i < this.TamanhoCabecalho.Length; i++)
                yield return this.TamanhoCabecalho[this.TamanhoCabecalho.Length - 1 - i];

            for (int i = 0; i < this.Driver.Length; i++)
                yield return this.Driver[this.Driver.Length - 1 - i];

            // Certificate bytes are sent unreversed, as raw data.
            for (int i = 0; i < this.Certificado.Length; i++)
                yield return this.Certificado[i];
        }

        public override byte[] Escrever()
        {


            try
            {
                int posicao = 0;
                byte[] mensagem = new byte[(int)this.tamanhoPacote];
                this.AcrescentarPacote(ref posicao, ref mensagem, Tamanho);
                this.AcrescentarPacote(ref posicao, ref mensagem, Numero);
                this.AcrescentarPacote(ref posicao, ref mensagem, Protocolo);
                this.AcrescentarPacote(ref posicao, ref mensagem, Tipo);
                this.AcrescentarPacote(ref posicao, ref mensagem, Codigo);
                this.AcrescentarPacote(ref posicao, ref mensagem, TamanhoCabecalho);
                this.AcrescentarPacote(ref posicao, ref mensagem, Driver);
                this.AcrescentarPacoteString(ref posicao, ref mensagem, Certificado);

                return mensagem;
            }
            catch (Exception ex)
            {
                throw new Exception("M01_01Autenticacao -> " + ex.Message);
            }
        }

        public override bool ValidarMensagem(byte[] array)
        {
            if (LerArrayBytesNumeros(array, 0, 4) == array.Length)
            {
                return true;
            }

            return false;
        }

        #endregion
    }

    public class M01_02SolicitaDispositivos : MsgEnvioSenior
    {
        #region Atributos
        private UInt32 tamanhoPacote;
        private byte[] data;
        #endregion

        #region Construtor

        public M01_02SolicitaDispositivos(byte numero)
        {
            this.Numero = numero;
            Tipo = 1;
            Codigo = 2;
            TamanhoCabecalho = BitConverter.GetBytes(Utils.TAMANHO_CABECALHO);
            // The payload is four zero bytes, giving a 13-byte frame.
            this.data = new byte[4];
            this.tamanhoPacote = (UInt32)(9 + data.Length);
            Tamanho = BitConverter.GetBytes(this.tamanhoPacote);
        }

        #endregion

        #region Metodos

        public override IEnumerator GetEnumerator()
        {
            for (int i = 0; i < this.Tamanho.Length; i++)
                yield return this.Tamanho[this.Tamanho.Length - 1 - i];

            yield return this.Numero;
            yield return this.Tipo;
            yield return this.Codigo;


            for (int i = 0; i < this.TamanhoCabecalho.Length; i++)
                yield return this.TamanhoCabecalho[this.TamanhoCabecalho.Length - 1 - i];

            // The payload is all zeros, so reversing it changes nothing on the wire.
            for (int i = 0; i < this.data.Length; i++)
                yield return this.data[this.data.Length - 1 - i];
        }

        public override byte[] Escrever()
        {


            try
            {
                int posicao = 0;
                byte[] mensagem = new byte[(int)this.tamanhoPacote];
                this.AcrescentarPacote(ref posicao, ref mensagem, Tamanho);
                this.AcrescentarPacote(ref posicao, ref mensagem, Numero);
                this.AcrescentarPacote(ref posicao, ref mensagem, Tipo);
                this.AcrescentarPacote(ref posicao, ref mensagem, Codigo);
                this.AcrescentarPacote(ref posicao, ref mensagem, TamanhoCabecalho);
                this.AcrescentarPacote(ref posicao, ref mensagem, data);

                return mensagem;
            }
            catch (Exception ex)
            {
                throw new Exception("M01_02SolicitaDispositivos -> " + ex.Message);
            }
        }

        public override bool ValidarMensagem(byte[] array)
        {
            if (LerArrayBytesNumeros(array, 0, 4) == array.Length)
            {
                return true;
            }

            return false;
        }

        #endregion
    }
}
