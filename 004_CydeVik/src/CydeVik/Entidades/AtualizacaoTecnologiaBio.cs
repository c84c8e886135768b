/*
 * Reads a 4-byte Dispositivo, then a one-byte count, then that many TecnologiaBioDispositivo
 * entries, each built from the same by-ref array.
 */
using System;
using System.Collections.Generic;

namespace CydeVik.Entidades
{
    public class AtualizacaoTecnologiaBio : TratamentoEntidade
    {
        public int Dispositivo { get; set; }

        public List<TecnologiaBioDispositivo> Tecnologias { get; set; } = new List<TecnologiaBioDispositivo>();

        public AtualizacaoTecnologiaBio(ref byte[] array)
        {
            Dispositivo = BitConverter.ToInt32(this.DeslocaArrayBytesNumeros(ref array, 4), 0);
            // The count is a single byte, so at most 255 entries are read; a count of 0 leaves
            // Tecnologias empty.
            int quantTecnologias = this.DeslocaArrayBytes(ref array, 1)[0];
            for (int i = 0; i < quantTecnologias; i++)
            {
                Tecnologias.Add(new TecnologiaBioDispositivo(ref array));
            }
        }
    }
}
