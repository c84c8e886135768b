/*
 * Holds entity types that are parsed from a byte buffer, some plain data holders, and the shared
 * base TratamentoEntidade that does the reading. Each parsing constructor takes the buffer by
 * reference and calls the two shift helpers. These cut bytes off the front and replace the
 * caller's array with the remainder, so constructors must read fields in wire order, and several
 * entities can be read back to back from one buffer. Multi-byte numbers go through
 * DeslocaArrayBytesNumeros, which reverses them before BitConverter reads them. Raw text and hex
 * go through DeslocaArrayBytes.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace CydeVik.Entidades
{
    public class Senhas : TratamentoEntidade
    {
        private string cartao;
        private string senha;

        public Senhas()
        {
        }

        public Senhas(ref byte[] array)
        {
            // Eight reversed bytes are read as an Int64 and stored as its decimal text.
            this.cartao = BitConverter.ToInt64(DeslocaArrayBytesNumeros(ref array, 8), 0).ToString();
            // Sixteen bytes are kept in buffer order and rendered as 32 uppercase hex digits
            // without dashes; for example, bytes 0A FF become "0AFF".
            this.senha = BitConverter.ToString(DeslocaArrayBytes(ref array, 16)).Replace("-", "");
        }

        public string Cartao { get => cartao; set => cartao = value; }
        public string Senha { get => senha; set => senha = value; }
    }

    /// <summary>
    /// RespostaAcesso.AtualizacaoSmartCard fills this with a two-byte identifier and the decoded
    /// text.
    /// </summary>
    public class ItemSmartCard
    {
        private int identificador;
        private string campo;

        public int Identificador { get => identificador; set => identificador = value; }
        public string Campo { get => campo; set => campo = value; }

        public ItemSmartCard()
        {
        }
    }

    public class StatusDispositivo
    {
        private string propriedade;
        private string valor;

        public string Propriedade { get => propriedade; set => propriedade = value; }
        public string Valor { get => valor; set => valor = value; }

        public StatusDispositivo()
        {
        }
    }

    public class StatusLista
    {
        private int dispositivo;
        private int registros;
        private int qtdbytes;
        private int bytesDisponivel;
        private DateTime atualizado;

        public int Dispositivo { get => dispositivo; set => dispositivo = value; }
        public int Registros { get => registros; set => registros = value; }
        public int Qtdbytes { get => qtdbytes; set => qtdbytes = value; }
        public int BytesDisponivel { get => bytesDisponivel; set => bytesDisponivel = value; }
        public DateTime Atualizado { get => atualizado; set => atualizado = value; }

        public StatusLista()
        {
        }
    }

    public class StatusSaidaDigital
    {
        public byte Dispositivo { get; set; }
        public byte Status { get; set; }

        public StatusSaidaDigital() { }
    }

    public class TecnologiaBioDispositivo : TratamentoEntidade
    {
        private int codigo;
        private short maximoNivel;
        private short minimoNivel;

        public TecnologiaBioDispositivo(ref byte[] array)
        {
            // The code is one byte read without reversal, and the two levels follow as reversed
            // two-byte values.
            this.codigo = DeslocaArrayBytes(ref array, 1)[0];
            this.maximoNivel = BitConverter.ToInt16(this.DeslocaArrayBytesNumeros(ref array, 2), 0);
            this.minimoNivel = BitConverter.ToInt16(this.DeslocaArrayBytesNumeros(ref array, 2), 0);
        }

        public int Codigo { get => codigo; set => codigo = value; }
        public short MaximoNivel { get => maximoNivel; set => maximoNivel = value; }
        public short MinimoNivel { get => minimoNivel; set => minimoNivel = value; }
    }

    public class TecnologiaBioEmpregado : TratamentoEntidade
    {
        private byte tecnologia;
        private short nivelSeguranca;
        private List<Biometria> biometria = new List<Biometria>();

        public TecnologiaBioEmpregado() { }

        public TecnologiaBioEmpregado(ref byte[] array)
        {
            this.tecnologia = DeslocaArrayBytes(ref array, 1)[0];
            // In this constructor the security level is a single byte, from 0 to 255.
            this.nivelSeguranca = Convert.ToInt16(DeslocaArrayBytes(ref array, 1)[0]);

            // The record count is one byte, so at most 255 biometric records follow.
            int registros = Convert.ToInt32(DeslocaArrayBytes(ref array, 1)[0]);
            for (int i = 0; i < registros; i++)
            {
                // The buffer goes in by reference, with the three header bytes already removed.
                this.biometria.Add(new Biometria(ref array));
                Thread.Sleep(1);
            }
        }

        public TecnologiaBioEmpregado(ref byte[] array, bool doisBytesNivelSeguranca)
        {
            this.tecnologia = DeslocaArrayBytes(ref array, 1)[0];
            // Unlike the other constructor, the level here takes two bytes and is read through
            // DeslocaArrayBytes, so the bytes are not reversed before BitConverter reads them.
            this.nivelSeguranca = BitConverter.ToInt16(DeslocaArrayBytes(ref array, 2), 0);

            int registros = Convert.ToInt32(DeslocaArrayBytes(ref array, 1)[0]);
            for (int i = 0; i < registros; i++)
                this.biometria.Add(new Biometria(ref array));
        }

        public byte Tecnologia { get => tecnologia; set => tecnologia = value; }
        public short NivelSeguranca { get => nivelSeguranca; set => nivelSeguranca = value; }
        public List<Biometria> Biometria
        {
            get => biometria;
            set => biometria = value;
        }
    }

    public class TipoPessoa : TratamentoEntidade
    {
        private int tipo;
        private int direcao;
        private int codigoLeitor;

        public TipoPessoa() { }

        /// <summary>
        /// Reads the type and then the direction, one byte each. The reader code comes from the
        /// caller, not from the buffer.
        /// </summary>
        public TipoPessoa(ref byte[] array, int codigoLeitor)
        {
            this.tipo = DeslocaArrayBytes(ref array, 1)[0];
            this.direcao = DeslocaArrayBytes(ref array, 1)[0];
            this.codigoLeitor = codigoLeitor;
        }

        public int Tipo { get => tipo; set => tipo = value; }
        public int Direcao { get => direcao; set => direcao = value; }
        public int CodigoLeitor { get => codigoLeitor; set => codigoLeitor = value; }
    }

    public abstract class TratamentoEntidade
    {
        /// <summary>
        /// Copies the first deslocamento bytes, reverses them, and replaces array with a new array
        /// holding the rest. For example, buffer 00 05 07 with deslocamento 2 returns 05 00 and
        /// leaves 07. A shift of zero returns an empty array and an unchanged copy of the buffer. A
        /// shift larger than the buffer makes the first copy throw. The exception is logged and
        /// rethrown, and array keeps its old value, because it is only reassigned after both copies
        /// succeed.
        /// </summary>
        public byte[] DeslocaArrayBytesNumeros(ref byte[] array, int deslocamento)
        {
            try
            {
                byte[] dados = new byte[deslocamento];
                Buffer.BlockCopy(array, 0, dados, 0, dados.Length);
                Array.Reverse(dados);

                byte[] novoArray = new byte[array.Length - deslocamento];
                Buffer.BlockCopy(array, deslocamento, novoArray, 0, array.Length - deslocamento);
                array = novoArray;

                return dados;
            }
            catch (Exception ex)
            {
                LOG.LOGManager.GetInstance().GravaLogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Works like DeslocaArrayBytesNumeros, including its error handling, but keeps the bytes
        /// in buffer order, for text and raw data.
        /// </summary>
        public byte[] DeslocaArrayBytes(ref byte[] array, int deslocamento)
        {
            try
            {
                byte[] dados = new byte[deslocamento];
                Buffer.BlockCopy(array, 0, dados, 0, dados.Length);

                byte[] novoArray = new byte[array.Length - deslocamento];
                Buffer.BlockCopy(array, deslocamento, novoArray, 0, array.Length - deslocamento);
                array = novoArray;

                return dados;
            }
            catch (Exception ex)
            {
                LOG.LOGManager.GetInstance().GravaLogException(ex);
                throw;
            }
        }
    }

}
