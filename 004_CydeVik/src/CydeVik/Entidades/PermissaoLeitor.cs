/*
 * Parses the permissions of one reader: a 4-byte reader device id, a 16-bit count, then that many
 * Permissao records read in turn from the same array. A count of zero or less leaves
 * ListaPermissoes empty.
 */
using System;
using System.Collections.Generic;

namespace CydeVik.Entidades
{
    public class PermissaoLeitor : TratamentoEntidade
    {
        private List<Permissao> listaPermissoes = new List<Permissao>();

        public PermissaoLeitor(ref byte[] array)
        {
            this.DeviceIdLeitor = BitConverter.ToInt32(this.DeslocaArrayBytesNumeros(ref array, 4), 0);
            short quantPermissao = BitConverter.ToInt16(this.DeslocaArrayBytesNumeros(ref array, 2), 0);
            for (int i = 0; i < quantPermissao; i++)
            {
                this.listaPermissoes.Add(new Permissao(ref array));
            }
        }

        public int DeviceIdLeitor { get; set; }
        public List<Permissao> ListaPermissoes
        {
            get { return listaPermissoes; }
            set { listaPermissoes = value; }
        }
    }
}
