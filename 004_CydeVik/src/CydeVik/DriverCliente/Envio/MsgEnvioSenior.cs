using System;
using System.Collections;
using CydeVik.Entidades;
using CydeVik.LOG;

namespace CydeVik.DriverCliente.Envio
{
    /// <summary>
    /// Base for outgoing frames: 4-byte size, number, type, code and header size, then the subclass
    /// fields. Numbers are kept in BitConverter host order and reversed only when written out.
    /// </summary>
    public abstract class MsgEnvioSenior :IDisposable
    {
        private byte[] tamanho;

        public byte[] Tamanho
        {
            get { return tamanho; }
            set { tamanho = value; }
        }
        private byte numero;

        public byte Numero
        {
            get { return numero; }
            set { numero = value; }
        }
        private byte tipo;

        public byte Tipo
        {
            get { return tipo; }
            set { tipo = value; }
        }
        private byte codigo;

        public byte Codigo
        {
            get { return codigo; }
            set { codigo = value; }
        }
        private byte[] tamanhoCabecalho;

        public byte[] TamanhoCabecalho
        {
            get { return tamanhoCabecalho; }
            set { tamanhoCabecalho = value; }
        }

        public abstract bool ValidarMensagem(byte[] array);

        public abstract IEnumerator GetEnumerator();

        public byte[] GetArrayBytes()
        {
            int posicao = 0;
            int tamanhoAtual = 0;

            // Tamanho still holds host-order bytes here, so it is read without reversing. Any
            // other length leaves the buffer size at 0.
            if (Tamanho.Length == 4)
                tamanhoAtual += BitConverter.ToInt32(Tamanho, 0);
            else if (Tamanho.Length == 2)
                tamanhoAtual += BitConverter.ToInt16(tamanho, 0);
            else if (tamanho.Length == 8)
                tamanhoAtual += (int)BitConverter.ToInt64(tamanho, 0);

            byte[] arrayByte = new byte[tamanhoAtual];

            try
            {
                // Works through the public GetEnumerator. Every item is unboxed to byte, so
                // subclasses must yield byte values, not int.
                foreach (byte item in this)
                {
                    arrayByte[posicao] = item;
                    posicao++;
                }
            }
            catch (Exception)
            {
                throw;
            }
            return arrayByte;
        }

        /// <summary>
        /// Escreve os dados na variavel do pacote, invertendo a ordem dos bytes
        /// </summary>
        /// <param name="posicao">Referencia para a posicao de escrita</param>
        /// <param name="montador">Array do pacote onde deve ser escrito </param>
        /// <param name="dados">Dados que deve ser escrito na posicao</param>
        public void AcrescentarPacote(ref int posicao, ref byte[] montador, byte[] dados)
        {
            Array.Copy(dados, 0, montador, posicao, dados.Length);
            // Reversing in place turns little-endian BitConverter output into the big-endian frame
            // order. Text must go through AcrescentarPacoteString instead.
            Array.Reverse(montador, posicao, dados.Length);
            posicao = posicao + dados.Length;
        }

        public void AcrescentarPacoteString(ref int posicao, ref byte[] montador, byte[] dados)
        {
            Array.Copy(dados, 0, montador, posicao, dados.Length);
            posicao = posicao + dados.Length;
        }

        public void AcrescentarPacote(ref int posicao, ref byte[] montador, byte dados)
        {
            montador[posicao] = dados;
            posicao = posicao + 1;
        }

        /// <summary>
        /// Reads a big-endian Int32 from the given bytes. A tamanho below 4 or a range past the
        /// array end is caught, logged and returned as 0.
        /// </summary>
        public int LerArrayBytesNumeros(byte[] array, int posInicial, int tamanho)
        {
            try
            {
                // Cria um novo array temporario para ser revertido antes da conversao
                byte[] arrayTemporario = new byte[tamanho];

                // Copia um segmento do array enviado por parametro, Array temporario, posicionando no array a partir da posicao e
                //com o tamanho de bytes
                Buffer.BlockCopy(array, posInicial, arrayTemporario, 0, arrayTemporario.Length);

                // Reverte os bytes
                Array.Reverse(arrayTemporario);

                // Converte os bytes do segmento do array em inteiro
                return BitConverter.ToInt32(arrayTemporario, 0);
            }
            catch (Exception ex)
            {
                LOGManager.GetInstance().GravaLogException(ex);
                return 0;
            }
        }     

        public void Dispose()
        {
            try
            {
                // After Dispose, Tamanho is empty, so GetArrayBytes would size its buffer to 0.
                tamanho = [];
                tipo = 0;
                numero = 0;
            }
            catch (Exception)
            {
                
            }
            
        }

        public abstract byte[] Escrever();

    }
}
