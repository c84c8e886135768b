/*
 * Reads the manager-specific part of a device record from a byte array, in this order: an IP
 * length byte and the IP text, a 2-byte GMT, a count byte with that many properties, and a count
 * byte with that many access messages. Each read passes the array by ref, so the order of the
 * reads must follow the byte layout exactly. DispositivoFilho is not filled here.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace CydeVik.Entidades
{
    public class DispositivoGerenciador : Dispositivo
    {
        public string Ip { get; set; }

        public short Gmt { get; set; }

        public string NumeroSerial { get; set; }

        public List<PropriedadesExtensiveis> PropriedadesExtensiveis { get; set; } = new List<PropriedadesExtensiveis>();

        public List<MensagemAcesso> MensagensAcesso { get; set; } = new List<MensagemAcesso>();

        public List<Dispositivo> DispositivoFilho { get; set; } = new List<Dispositivo>();

        public override void TratarDispositivo(ref byte[] array)
        {
            // The length is a single byte, so the IP text is at most 255 bytes. For example, 11
            // followed by 11 bytes of text.
            int tamanhoIp = this.DeslocaArrayBytes(ref array, 1)[0];
            Ip = Encoding.Default.GetString(this.DeslocaArrayBytes(ref array, tamanhoIp));
            // BitConverter reads the two bytes in the machine's byte order.
            Gmt = BitConverter.ToInt16(this.DeslocaArrayBytesNumeros(ref array, 2), 0);
            int quantPropriedades = this.DeslocaArrayBytes(ref array, 1)[0];
            for (int i = 0; i < quantPropriedades; i++)
            {
                PropriedadesExtensiveis.Add(new PropriedadesExtensiveis(ref array));
            }
            int quantMensagens = this.DeslocaArrayBytes(ref array, 1)[0];
            for (int i = 0; i < quantMensagens; i++)
            {
                // Each message gets this.DeviceId, so PreencherCabecalho must run before
                // TratarDispositivo, or the messages get 0.
                MensagensAcesso.Add(new MensagemAcesso(ref array, this.DeviceId));
            }
        }
    }
}
