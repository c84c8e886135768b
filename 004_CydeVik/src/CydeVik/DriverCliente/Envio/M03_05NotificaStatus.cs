/*
 * Builds the packet that reports a device resource status from a NotificaRecurso, carrying device,
 * time, GMT offset, online flag, percentage and resource type. MontarMensagem encodes these fields
 * at fixed widths and computes the size. It runs in the constructor and again before each
 * enumeration and each Escrever, so output follows recursoAtual, while Numero is kept from
 * construction. ValidarMensagem checks the size field and the device id of a received array.
 */
using System;
using System.Collections;
using CydeVik.Entidades;

namespace CydeVik.DriverCliente.Envio
{
    public class M03_05NotificaStatus : MsgEnvioSenior
    {
        byte[] dispositivo;
        byte[] data;
        byte[] gmt;
        Byte online;
        Byte percentual;
        Byte recurso;

        NotificaRecurso recursoAtual;
        uint tamanhoPacote;

        public byte[] Dispositivo { get => dispositivo; set => dispositivo = value; }
        public byte[] Data { get => data; set => data = value; }
        public byte[] Gmt { get => gmt; set => gmt = value; }
        public byte Online { get => online; set => online = value; }
        public byte Percentual { get => percentual; set => percentual = value; }
        public byte Recurso { get => recurso; set => recurso = value; }

        public M03_05NotificaStatus(byte numero, NotificaRecurso recurso)
        {
            recursoAtual = recurso;
            this.Numero = numero;

            // Numero is assigned here only; MontarMensagem never touches it.
            MontarMensagem(recursoAtual);
        }

        private void MontarMensagem(NotificaRecurso recurso)
        {
            // Counts the three single-byte fields online, percentual and recurso.
            uint serialPeri = 3;
            this.Tipo = (int)Objeto.Supervisor;
            this.Codigo = (int)EnvioAcesso.NotificaRecurso;
            TamanhoCabecalho = BitConverter.GetBytes((UInt16)Constantes.Checagem.TamanhoMsgCabecalhoPadrão);
            // The casts fix the widths at 4 bytes for device and date and 2 bytes for GMT,
            // whatever the source types are.
            dispositivo = BitConverter.GetBytes((UInt32)recurso.Dispositivo);
            data = BitConverter.GetBytes((UInt32)Utils.ConverterDataParaNumero(recurso.Data));
            gmt = BitConverter.GetBytes((UInt16)recurso.Gmt);
            online = recurso.Online;
            percentual = recurso.Porcentagem;
            // this.recurso is the field; the bare recurso is the parameter.
            this.recurso = recurso.TipoRecurso;

            // Always the header plus 4 + 4 + 2 + 3, that is, the header size plus 13 bytes.
            tamanhoPacote = (UInt32)(Constantes.Checagem.TamanhoMsgCabecalhoPadrão + dispositivo.Length + data.Length + gmt.Length + serialPeri);
            Tamanho = BitConverter.GetBytes(tamanhoPacote);
        }

        /// <summary>
        /// Numeric fields are yielded with BitConverter's byte order reversed, followed by the
        /// three single bytes, in the same order as Escrever.
        /// </summary>
        public override IEnumerator GetEnumerator()
        {
            MontarMensagem(recursoAtual);

            for (int posicao = 0; posicao < Tamanho.Length; posicao++)
                yield return Tamanho[Tamanho.Length - 1 - posicao];

            yield return Numero;
            yield return Tipo;
            yield return Codigo;

            for (int posicao = 0; posicao < TamanhoCabecalho.Length; posicao++)
                yield return TamanhoCabecalho[TamanhoCabecalho.Length - 1 - posicao];

            for (int posicao = 0; posicao < dispositivo.Length; posicao++)
                yield return dispositivo[dispositivo.Length - 1 - posicao];

            for (int posicao = 0; posicao < data.Length; posicao++)
                yield return data[data.Length - 1 - posicao];

            for (int posicao = 0; posicao < gmt.Length; posicao++)
                yield return gmt[gmt.Length - 1 - posicao];

            yield return online;
            yield return percentual;
            yield return recurso;
        }

        public override byte[] Escrever()
        {
            try
            {
                MontarMensagem(recursoAtual);
                int posicao = 0;
                byte[] pacote = new byte[tamanhoPacote];

                this.AcrescentarPacote(ref posicao, ref pacote, Tamanho);
                this.AcrescentarPacote(ref posicao, ref pacote, Numero);
                this.AcrescentarPacote(ref posicao, ref pacote, Tipo);
                this.AcrescentarPacote(ref posicao, ref pacote, Codigo);
                this.AcrescentarPacote(ref posicao, ref pacote, TamanhoCabecalho);
                this.AcrescentarPacote(ref posicao, ref pacote, dispositivo);
                this.AcrescentarPacote(ref posicao, ref pacote, data);
                this.AcrescentarPacote(ref posicao, ref pacote, gmt);
                this.AcrescentarPacote(ref posicao, ref pacote, online);
                this.AcrescentarPacote(ref posicao, ref pacote, percentual);
                this.AcrescentarPacote(ref posicao, ref pacote, recurso);

                return pacote;
            }
            catch (Exception ex)
            {
                // Rethrown with the class name in front; only the message survives.
                throw new Exception("M03_05NotificaStatus -> " + ex.Message);
            }

        }

        public override bool ValidarMensagem(byte[] array)
        {
            int tamanhoPacote = this.LerArrayBytesNumeros(array, 0, 4);
            // Offset 9 lies past the 4-byte size, the three one-byte codes and the 2-byte header
            // length, where the 4-byte device id starts.
            int dispositivo = this.LerArrayBytesNumeros(array, 9, 4);

            if (tamanhoPacote == array.Length && dispositivo == this.recursoAtual.Dispositivo)
                return true;
            return false;
        }
    }
}
