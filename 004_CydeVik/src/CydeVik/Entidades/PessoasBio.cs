/*
 * Parses a person's biometric data from a byte array passed by ref: a 23-byte person code, a
 * one-byte count of entries, then that many TecnologiaBioEmpregado records built with the overload
 * that takes true. Entries are appended in the order they appear, and the count limits them to
 * 255.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace CydeVik.Entidades
{
    public class PessoasBio : TratamentoEntidade
    {
        private string codigoPessoa;
        private List<TecnologiaBioEmpregado> listaTecnologiaBioEmpregado = new List<TecnologiaBioEmpregado>();

        public PessoasBio(ref byte[] array)
        {
            this.codigoPessoa = Encoding.Default.GetString(this.DeslocaArrayBytes(ref array, 23));
            int quantTecnologia = Convert.ToInt32(this.DeslocaArrayBytesNumeros(ref array, 1)[0]);
            for (int i = 0; i < quantTecnologia; i++)
            {
                listaTecnologiaBioEmpregado.Add(new TecnologiaBioEmpregado(ref array, true));
            }
        }
        public List<TecnologiaBioEmpregado> ListaTecnologiaBioEmpregado
        {
            get { return listaTecnologiaBioEmpregado; }
            set { listaTecnologiaBioEmpregado = value; }
        }
    }
}
