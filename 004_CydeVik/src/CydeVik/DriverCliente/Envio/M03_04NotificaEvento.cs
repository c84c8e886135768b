/*
 * Builds the packet that reports a device event from a NotificaEvento, carrying device, event
 * time, GMT offset, online flag and event type. MontarPacote encodes these fields and the total
 * size. The constructor, GetEnumerator and Escrever run it first, so output follows eventoAtual
 * and Numero at the moment of the call. getInstance keeps one shared static instance and, on later
 * calls, retargets it to the new number and event, so every holder of that instance sees the
 * latest event. Escrever locks the instance while it rebuilds and copies.
 */
using System;
using System.Collections;
using CydeVik.Entidades;

namespace CydeVik.DriverCliente.Envio
{
    public class M03_04NotificaEvento : MsgEnvioSenior
    {
        byte[] dispositivo;
        byte[] data;
        byte[] gmt;
        Byte online;
        Byte tipoEvento;

        NotificaEvento eventoAtual;

        uint tamanhoPacote;

        public byte[] Dispositivo { get => dispositivo; set => dispositivo = value; }
        public byte[] Data { get => data; set => data = value; }
        public byte[] Gmt { get => gmt; set => gmt = value; }
        public byte Online { get => online; set => online = value; }
        public byte TipoEvento { get => tipoEvento; set => tipoEvento = value; }

        /// <summary>
        /// Created on the first getInstance call and reused afterwards; the public constructor
        /// still makes independent instances.
        /// </summary>
        private static M03_04NotificaEvento _M03_04NotificaEvento;
        /// <summary>
        /// The first call constructs the instance, and later calls overwrite Numero and the event
        /// and then rebuild. Calling with 5 and then with 6 leaves the one object carrying number 6
        /// for both callers.
        /// </summary>
        public static M03_04NotificaEvento getInstance(byte numero, NotificaEvento evento)
        {
            if (_M03_04NotificaEvento == null)
            {
                _M03_04NotificaEvento = new M03_04NotificaEvento(numero, evento);
            }
            else
            {
                _M03_04NotificaEvento.Numero = numero;
                _M03_04NotificaEvento.eventoAtual = evento;
                _M03_04NotificaEvento.MontarPacote(numero, evento);
            }
            return _M03_04NotificaEvento;
        }

        public M03_04NotificaEvento(byte numero, NotificaEvento evento)
        {
            this.Numero = numero;
            eventoAtual = evento;
            MontarPacote(numero, evento);
        }

        private void MontarPacote(byte numero, NotificaEvento evento)
        {
            eventoAtual = evento;
            // Counts the two single-byte body fields, online and tipoEvento, which are not arrays.
            uint perifericoID = 2;

            this.Numero = numero;
            this.Tipo = (int)Objeto.Supervisor;
            this.Codigo = (int)EnvioAcesso.NotificaEvento;
            TamanhoCabecalho = BitConverter.GetBytes((UInt16)Constantes.Checagem.TamanhoMsgCabecalhoPadrão);
            dispositivo = BitConverter.GetBytes(evento.Dispositivo);
            data = BitConverter.GetBytes(Utils.ConverterDataParaNumero(evento.Data));
            gmt = BitConverter.GetBytes(evento.Gmt);
            online = evento.Online;
            tipoEvento = evento.TipoEvento;
            // Header plus the device, date and GMT array lengths, plus those two bytes.
            tamanhoPacote = (UInt32)(Constantes.Checagem.TamanhoMsgCabecalhoPadrão + dispositivo.Length + data.Length + gmt.Length + perifericoID);
            Tamanho = BitConverter.GetBytes(tamanhoPacote);
        }

        /// <summary>
        /// Same order as Escrever: size, Numero, Tipo, Codigo and header length, then device, date
        /// and GMT with bytes reversed, then the two flags. No lock is taken here.
        /// </summary>
        public override IEnumerator GetEnumerator()
        {
            MontarPacote(Numero, eventoAtual);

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
            yield return tipoEvento;
        }

        public override byte[] Escrever()
        {
            try
            {
                // The lock covers the rebuild and copy, so two Escrever calls on the shared
                // instance do not interleave their field updates.
                lock (this)
                {
                    MontarPacote(Numero, eventoAtual);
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
                    this.AcrescentarPacote(ref posicao, ref pacote, tipoEvento);

                    return pacote;
                }
            }
            catch (Exception ex)
            {
                // Rethrown with the class name in front; only the message survives.
                throw new Exception("M03_04NotificaEvento -> " + ex.Message);
            }
        }

        public override bool ValidarMensagem(byte[] array)
        {
            int tamanhoPacote = this.LerArrayBytesNumeros(array, 0, 4);
            // Offset 9 lies past the 4-byte size, the three one-byte codes and the 2-byte header
            // length, where the device id begins.
            int dispositivo = this.LerArrayBytesNumeros(array, 9, 4);

            if (tamanhoPacote == array.Length && dispositivo == this.eventoAtual.Dispositivo)
                return true;
            return false;
        }

        public override string ToString()
        {
            try
            {
                // Logs the size, code, type, the event time as day/month/year hours:minutes, and
                // the device.
                return string.Format("Tamanho do Pacote {0} " +
                    "codigo {1}_{2} " +
                    "data {3} " +
                    "dispositivo {4}",
                    this.tamanhoPacote,
                    Codigo,
                    Tipo,
                    this.eventoAtual.Data.ToString("dd/MM/yyyy HH:mm"),
                    this.eventoAtual.Dispositivo.ToString());
            }
            catch
            {
                // Falls back to the default text if formatting fails, such as when there is no
                // stored event.
                return base.ToString();
            }
        }
    }
}
