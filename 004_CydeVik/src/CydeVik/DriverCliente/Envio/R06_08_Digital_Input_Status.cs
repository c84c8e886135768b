/*
 * Builds an outgoing message of type 6, code 8 that carries a count byte and then one
 * device/status pair per entry. The constructor sets the header fields and computes the total
 * size. That size fills the size field and also sets the buffer length in Escrever. GetEnumerator
 * and Escrever walk the fields in the same order, but GetEnumerator yields each multi-byte array
 * from its last byte to its first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CydeVik.Entidades;

namespace CydeVik.DriverCliente.Envio
{
    public class R06_08_Digital_Input_Status : MsgEnvioSenior
    {
        public R06_08_Digital_Input_Status(byte numero, List<StatusSaidaDigital> status) : base()
        {
            // The status part is one count byte plus two bytes per entry, so 3 entries give 1 + 6
            // = 7.
            uint tamanhoStatus = Convert.ToUInt32((1 + (status.Count * 2)));
            Numero = numero;
            Tipo = 6;
            Codigo = 8;
            // Convert.ToByte throws OverflowException when the list holds more than 255 entries,
            // which caps the message at 255 pairs.
            quantidadeStatus = Convert.ToByte(status.Count);

            // Copies each entry's Dispositivo and Status into a new object, so the message keeps
            // its own list apart from the caller's.
            for (int contador = 0; contador < status.Count; contador++)
            {
                StatusSaidaDigital obj = new StatusSaidaDigital()
                {
                    Dispositivo = status[contador].Dispositivo,
                    Status = status[contador].Status
                };

                listaStatus.Add(obj); 
            }

            TamanhoCabecalho = BitConverter.GetBytes(Utils.TAMANHO_CABECALHO);
            // Adds 9 fixed bytes for the header fields to the status part; with 3 entries the
            // packet is 9 + 7 = 16 bytes, and Escrever allocates exactly that many.
            tamanhoPacote = Convert.ToUInt32(9 + tamanhoStatus);
            Tamanho = BitConverter.GetBytes(tamanhoPacote);
        }

        private uint tamanhoPacote;
        private List<StatusSaidaDigital> listaStatus = new List<StatusSaidaDigital>();
        private Byte quantidadeStatus;

        public override bool ValidarMensagem(byte[] array)
        {
            // Accepts the array only when the number read from its leading bytes equals its full
            // length, matching the size field that is written first.
            if (LerArrayBytesNumeros(array, 0, 4) == array.Length)
                return true;
            else return false;
        }

        public override IEnumerator GetEnumerator()
        {
            for (int contador = 0; contador < Tamanho.Length; contador++)
                yield return Tamanho[Tamanho.Length - 1 - contador];

            yield return Numero;
            yield return Tipo;
            yield return Codigo;

            for (int contador = 0; contador < TamanhoCabecalho.Length; contador++)
                yield return TamanhoCabecalho[TamanhoCabecalho.Length - 1 - contador];

            yield return quantidadeStatus;

            for (int contador = 0; contador < listaStatus.Count; contador++)
            {
                yield return listaStatus[contador].Dispositivo;
                yield return listaStatus[contador].Status;
            }
        }

        public override byte[] Escrever()
        {
            try
            {
                int posicaoByte = 0;
                byte[] pacote = new byte[tamanhoPacote];

                //Size
                AcrescentarPacote(ref posicaoByte, ref pacote, Tamanho);

                //Num
                AcrescentarPacote(ref posicaoByte, ref pacote, Numero);

                //Kind
                AcrescentarPacote(ref posicaoByte, ref pacote, Tipo);

                //Command
                AcrescentarPacote(ref posicaoByte, ref pacote, Codigo);

                //Size of Data
                AcrescentarPacote(ref posicaoByte, ref pacote, TamanhoCabecalho);

                //Quantidade
                AcrescentarPacote(ref posicaoByte, ref pacote, quantidadeStatus);

                //Status
                for (int contador = 0; contador < listaStatus.Count; contador++)
                {
                    AcrescentarPacote(ref posicaoByte, ref pacote, listaStatus[contador].Dispositivo);
                    AcrescentarPacote(ref posicaoByte, ref pacote, listaStatus[contador].Status);
                }

                return pacote;
            }
            catch (Exception e)
            {
                // Rethrows as a plain Exception that carries only the original message, prefixed
                // with the class name.
                throw new Exception("R06_08_Digital_Input_Status -> " + e.Message);
            }
        }
    }
}
