/*
 * Builds an outgoing message of type 6, code 9 that carries a device number and two event counts
 * as 4-byte integers after the common header. The constructor converts each value with
 * BitConverter and sizes the packet from those arrays. Escrever fills a buffer of that size, and
 * GetEnumerator yields the same fields, taking each multi-byte array from its last byte to its
 * first.
 */
using System;
using System.Collections;

namespace CydeVik.DriverCliente.Envio
{
    public class R06_09InformacaoesColeta : MsgEnvioSenior
    {
        private uint tamanhoPacote;
        private byte[] dispositivo;
        private byte[] quantidadeEventosAcesso;
        private byte[] quantidadeEventosAlarme;

        public R06_09InformacaoesColeta(byte numero, int dispositivo, int quantidadeEventosAcesso, int quantidadeEventosAlarme)
        {
            this.dispositivo = BitConverter.GetBytes(dispositivo);
            this.quantidadeEventosAcesso = BitConverter.GetBytes(quantidadeEventosAcesso);
            this.quantidadeEventosAlarme = BitConverter.GetBytes(quantidadeEventosAlarme);
            Numero = numero;
            Tipo = 6;
            Codigo = 9;
            TamanhoCabecalho = BitConverter.GetBytes(Utils.TAMANHO_CABECALHO);
            // BitConverter.GetBytes of an int gives 4 bytes, so the three values add 12 to the 9
            // header bytes and the packet is always 21 bytes.
            tamanhoPacote = Convert.ToUInt32(9 + this.dispositivo.Length + this.quantidadeEventosAcesso.Length + this.quantidadeEventosAlarme.Length);
            Tamanho = BitConverter.GetBytes(tamanhoPacote);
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

            // Reversing turns BitConverter's host-order bytes into most-significant-first on
            // little-endian machines, the same order used above for Tamanho and TamanhoCabecalho.
            for (int contador = 0; contador < dispositivo.Length; contador++)
                yield return dispositivo[dispositivo.Length - 1 - contador];

            for (int contador = 0; contador < quantidadeEventosAcesso.Length; contador++)
                yield return quantidadeEventosAcesso[quantidadeEventosAcesso.Length - 1 - contador];

            for (int contador = 0; contador < quantidadeEventosAlarme.Length; contador++)
                yield return quantidadeEventosAlarme[quantidadeEventosAlarme.Length - 1 - contador];
        }

        public override byte[] Escrever()
        {
            try
            {
                int posicaoByte = 0;
                // The buffer is sized from tamanhoPacote, so the writes below must fill exactly
                // the fields counted in the constructor.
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

                //Outras COmposicoes
                AcrescentarPacote(ref posicaoByte, ref pacote, dispositivo);
                // The two counts follow the device in the same order GetEnumerator yields them.
                AcrescentarPacote(ref posicaoByte, ref pacote, quantidadeEventosAcesso);
                AcrescentarPacote(ref posicaoByte, ref pacote, quantidadeEventosAlarme);

                return pacote;
            }
            catch (Exception e)
            {
                // Rethrows as a plain Exception that carries only the original message, prefixed
                // with the class name.
                throw new Exception("R06_09InformacaoesColeta -> " + e.Message);
            }
        }

        public override bool ValidarMensagem(byte[] array)
        {
            // Returns true only when the value read from the leading bytes equals the array
            // length.
            if (LerArrayBytesNumeros(array, 0, 4) == array.Length)
                return true;
            else return false;
        }
    }
}
