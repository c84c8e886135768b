/*
 * Holds the configuration of one reader device and fills it from a byte array in
 * TratarDispositivo. That method reads fixed-width fields one after another from the same array,
 * passed by ref, so the order and widths below must match the layout of the incoming data. A
 * 16-bit flag word is split by TratarCheckFlag into ten booleans. A counted block of TipoPessoa
 * entries is parsed near the end of the layout, and each entry reads its own bytes from the same
 * array. The properties are plain accessors over the parsed fields and can also be set directly.
 */
using System;
using System.Collections.Generic;

namespace CydeVik.Entidades
{
    public class DispositivoLeitor : Dispositivo
    {
        private byte readerId;
        private short nivelAnterior;
        private short proximoNivel;
        private byte direcao;
        /// <summary>
        /// Set from bit 0 of the flag word. This field and the nine booleans after it, down to
        /// intervaloAlmoco, each come from one bit of that word in declaration order, bits 0 to 9.
        /// </summary>
        private bool faixaHorariaPermissao;
        private bool faixaHorariaPessoa;
        private bool permissao;
        private bool afastamento;
        private bool situacaoCracha;
        private bool validadeCracha;
        private bool nivel;
        private bool antiDupla;
        private bool interJornada;
        private bool intervaloAlmoco;
        private byte verificaAutorizador;
        private byte maximoPessoasEscoltadas;
        private byte tipoLeitor;
        private byte tecnologia;
        /// <summary>
        /// Stored as int but filled from a 16-bit field, so parsed values stay within -32768 to
        /// 32767.
        /// </summary>
        private int tempoAntidupla;
        private byte tipoValidacaoBio;
        private byte tecnologiaBio;
        private byte nivelSegurancaBio;
        private byte validaCreditoAcesso;
        private byte utilizaDisplay;
        private int sensorUrna;
        private int tempoSensorUrna;
        /// <summary>
        /// Created once with the object, and TratarDispositivo only appends to it. Parsing twice
        /// into the same instance leaves the entries of both calls in the list.
        /// </summary>
        private List<TipoPessoa> tipoPessoa = new List<TipoPessoa>();

        public byte ReaderId 
        {
            get { return readerId; }
            set { readerId = value; }
        }
        
        public short NivelAnterior 
        {
            get { return nivelAnterior; }
            set { nivelAnterior = value; }
        }
        
        public short ProximoNivel 
        {
            get { return proximoNivel; }
            set { proximoNivel = value; }
        }
        
        public byte Direcao 
        {
            get { return direcao; }
            set { direcao = value; }
        }
        
        public bool FaixaHorariaPermissao 
        {
            get { return faixaHorariaPermissao; }
            set { faixaHorariaPermissao = value; }
        }
        
        public bool FaixaHorariaPessoa 
        {
            get { return faixaHorariaPessoa; }
            set { faixaHorariaPessoa = value; }
        }
        
        public bool Permissao 
        {
            get { return permissao; }
            set { permissao = value; }
        }
        
        public bool Afastamento 
        {
            get { return afastamento; }
            set { afastamento = value; }
        }
        
        public bool SituacaoCracha 
        {
            get { return situacaoCracha; }
            set { situacaoCracha = value; }
        }
        
        public bool ValidadeCracha 
        {
            get { return validadeCracha; }
            set { validadeCracha = value; }
        }
        
        public bool Nivel 
        {
            get { return nivel; }
            set { nivel = value; }
        }
        
        public bool AntiDupla 
        {
            get { return antiDupla; }
            set { antiDupla = value; }
        }
        
        public bool InterJornada 
        {
            get { return interJornada; }
            set { interJornada = value; }
        }
        
        public bool IntervaloAlmoco 
        {
            get { return intervaloAlmoco; }
            set { intervaloAlmoco = value; }
        }
        
        public byte VerificaAutorizador 
        {
            get { return verificaAutorizador; }
            set { verificaAutorizador = value; }
        }
        
        public byte MaximoPessoasEscoltadas 
        {
            get { return maximoPessoasEscoltadas; }
            set { maximoPessoasEscoltadas = value; }
        }
        
        public byte TipoLeitor 
        {
            get { return tipoLeitor; }
            set { tipoLeitor = value; }
        }
        
        public byte Tecnologia 
        {
            get { return tecnologia; }
            set { tecnologia = value; }
        }
        
        public int TempoAntidupla 
        {
            get { return tempoAntidupla; }
            set { tempoAntidupla = value; }
        }
        
        public byte TipoValidacaoBio 
        {
            get { return tipoValidacaoBio; }
            set { tipoValidacaoBio = value; }
        }
        
        public byte TecnologiaBio 
        {
            get { return tecnologiaBio; }
            set { tecnologiaBio = value; }
        }
        
        public byte NivelSegurancaBio 
        {
            get { return nivelSegurancaBio; }
            set { nivelSegurancaBio = value; }
        }
        
        public byte ValidaCreditoAcesso 
        {
            get { return validaCreditoAcesso; }
            set { validaCreditoAcesso = value; }
        }
        
        public byte UtilizaDisplay 
        {
            get { return utilizaDisplay; }
            set { utilizaDisplay = value; }
        }
        
        public int SensorUrna 
        {
            get { return sensorUrna; }
            set { sensorUrna = value; }
        }
        
        public int TempoSensorUrna 
        {
            get { return tempoSensorUrna; }
            set { tempoSensorUrna = value; }
        }
        
        public List<TipoPessoa> TipoPessoa 
        {
            get { return tipoPessoa; }
            set { tipoPessoa = value; }
        }
        
        /// <summary>
        /// Not backed by a named field like the others; it is set only from the last byte of the
        /// layout.
        /// </summary>
        public bool VerificaPlaca { get; set; }

        /// <summary>
        /// The fixed part before the person entries takes 31 bytes: 1 for the reader id, 2+2 for
        /// the levels, 1 for direction, 2 for the flag word, 4 single bytes, 2 for the anti-double
        /// time, 5 single bytes, then three 4-byte integers, the last being the entry count. One
        /// more byte is read after the entries, so changing any width shifts every later field.
        /// </summary>
        public override void TratarDispositivo(ref byte[] array)
        {
            readerId = this.DeslocaArrayBytes(ref array, 1)[0];
            nivelAnterior = BitConverter.ToInt16(this.DeslocaArrayBytesNumeros(ref array, 2), 0);
            proximoNivel = BitConverter.ToInt16(this.DeslocaArrayBytesNumeros(ref array, 2), 0);
            direcao = this.DeslocaArrayBytesNumeros(ref array, 1)[0];
            // The flag word is consumed here, between direction and the authorizer byte, and
            // decoded at once; the raw value is not kept.
            this.TratarCheckFlag(BitConverter.ToInt16(this.DeslocaArrayBytesNumeros(ref array, 2), 0));
            verificaAutorizador = this.DeslocaArrayBytes(ref array, 1)[0];
            maximoPessoasEscoltadas = this.DeslocaArrayBytes(ref array, 1)[0];
            tipoLeitor = this.DeslocaArrayBytes(ref array, 1)[0];
            tecnologia = this.DeslocaArrayBytes(ref array, 1)[0];
            tempoAntidupla = BitConverter.ToInt16(this.DeslocaArrayBytesNumeros(ref array, 2), 0);
            tipoValidacaoBio = this.DeslocaArrayBytes(ref array, 1)[0];
            tecnologiaBio = this.DeslocaArrayBytes(ref array, 1)[0];
            nivelSegurancaBio = this.DeslocaArrayBytes(ref array, 1)[0];
            validaCreditoAcesso = this.DeslocaArrayBytes(ref array, 1)[0];
            utilizaDisplay = this.DeslocaArrayBytes(ref array, 1)[0];
            sensorUrna = BitConverter.ToInt32(this.DeslocaArrayBytesNumeros(ref array, 4), 0);
            tempoSensorUrna = BitConverter.ToInt32(this.DeslocaArrayBytesNumeros(ref array, 4), 0);
            // A count of zero or less skips the loop and leaves the list as it was. Each
            // TipoPessoa constructor must consume exactly its own entry for the final
            // VerificaPlaca byte to line up.
            int quantPessoas = BitConverter.ToInt32(this.DeslocaArrayBytesNumeros(ref array, 4), 0);
            for (int i = 0; i < quantPessoas; i++)
            {
                // Every entry receives the DeviceId this device inherits.
                tipoPessoa.Add(new TipoPessoa(ref array, this.DeviceId));
            }
            // Only a byte equal to 1 gives true; 0, 2 or any other value gives false.
            VerificaPlaca = this.DeslocaArrayBytes(ref array, 1)[0] == 1;
        }

        private void TratarCheckFlag(short flag)
        {
            // Convert.ToString with base 2 gives the bits most significant first with no leading
            // zeros, and a negative short yields all 16 bits in two's complement. Padding to 15
            // characters keeps the ten Substring calls below in range even for a flag of 0.
            // Indexing from the end makes Length - 1 bit 0.
            string binario = Convert.ToString(flag, 2).PadLeft(15, '0');
            // Example: flag 5 is binary 101, so faixaHorariaPermissao and permissao become true
            // and faixaHorariaPessoa false. Bits 10 to 15 are never read.
            faixaHorariaPermissao = Convert.ToBoolean(Convert.ToInt32(binario.Substring(binario.Length - 1, 1)));
            faixaHorariaPessoa = Convert.ToBoolean(Convert.ToInt32(binario.Substring(binario.Length - 2, 1)));
            permissao = Convert.ToBoolean(Convert.ToInt32(binario.Substring(binario.Length - 3, 1)));
            afastamento = Convert.ToBoolean(Convert.ToInt32(binario.Substring(binario.Length - 4, 1)));
            situacaoCracha = Convert.ToBoolean(Convert.ToInt32(binario.Substring(binario.Length - 5, 1)));
            validadeCracha = Convert.ToBoolean(Convert.ToInt32(binario.Substring(binario.Length - 6, 1)));
            nivel = Convert.ToBoolean(Convert.ToInt32(binario.Substring(binario.Length - 7, 1)));
            antiDupla = Convert.ToBoolean(Convert.ToInt32(binario.Substring(binario.Length - 8, 1)));
            interJornada = Convert.ToBoolean(Convert.ToInt32(binario.Substring(binario.Length - 9, 1)));
            intervaloAlmoco = Convert.ToBoolean(Convert.ToInt32(binario.Substring(binario.Length - 10, 1)));
        }
    }
}
