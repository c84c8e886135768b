/*
 * Parses one permission from a byte array passed by ref: a 16-bit code, a one-byte count of time
 * ranges (so at most 255), then that many FaixaHoraria entries of 4 bytes each. Three ranges take
 * 2 + 1 + 12 = 15 bytes.
 */
using System;
using System.Collections.Generic;

namespace CydeVik.Entidades
{
    public class Permissao: TratamentoEntidade
    {
        private int codigo;
        private List<FaixaHoraria> faixa;

        public int Codigo
        {
            get { return codigo; }
            set { codigo = value; }
        }

        public List<FaixaHoraria> Faixa
        {
            get { return faixa; }
            set { faixa = value; }
        }

        public Permissao(ref byte[] array)
        {
            this.faixa = new List<FaixaHoraria>();
            this.codigo = BitConverter.ToInt16(this.DeslocaArrayBytesNumeros(ref array, 2), 0);
            int quantFaixa = Convert.ToInt32(this.DeslocaArrayBytesNumeros(ref array, 1)[0]);
            for (int j = 0; j < quantFaixa; j++)
            {
                this.faixa.Add(new FaixaHoraria(ref array));
            }
        }
    }
}
