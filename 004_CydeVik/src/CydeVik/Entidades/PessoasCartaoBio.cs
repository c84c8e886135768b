/*
 * Parses a person code and, optionally, its biometric entries from a byte array passed by ref; the
 * parameterless constructor leaves both empty. Entries are built with the one-argument
 * TecnologiaBioEmpregado constructor, unlike in PessoasBio.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace CydeVik.Entidades
{
    public class PessoasCartaoBio : TratamentoEntidade
    {
        private string codigoPessoa;
        private List<TecnologiaBioEmpregado> listaTecnologiaBioEmpregado = new List<TecnologiaBioEmpregado>();

        public PessoasCartaoBio() { }
        public PessoasCartaoBio(ref byte[] array, bool inserir)
        {
            codigoPessoa = Encoding.Default.GetString(this.DeslocaArrayBytes(ref array, 23));
            // With inserir false only the 23-byte code is consumed and the list stays empty. With
            // true, a one-byte count and that many entries follow.
            if (inserir)
            {
                int quantTec = Convert.ToInt32(this.DeslocaArrayBytesNumeros(ref array, 1)[0]);
                for (int i = 0; i < quantTec; i++)
                {
                    listaTecnologiaBioEmpregado.Add(new TecnologiaBioEmpregado(ref array));
                }
            }
        }

        public string CodigoPessoa
        {
            get { return codigoPessoa; }
            set { codigoPessoa = value; }
        }

        public List<TecnologiaBioEmpregado> ListaTecnologiaBioEmpregado
        {
            get { return listaTecnologiaBioEmpregado; }
            set { listaTecnologiaBioEmpregado = value; }
        }

    }
}
