/*
 * Parses company identification from a byte array passed by ref, reading length-prefixed text
 * fields in sequence. The one-argument constructor reads five fields, each with a one-byte length,
 * so each is at most 255 bytes. The two-argument constructor reads four, with a two-byte length
 * for the company name.
 */
using System;

namespace CydeVik.Entidades
{
    public class Empresa : TratamentoEntidade
    {
        private string cnpj;
        private string cpf;
        private string cei;
        private string razaoSocial;
        private string local;        


        public Empresa() { }
        public Empresa(ref byte[] array)
        {
            // Example: a length byte of 14 followed by 14 bytes fills cnpj, and the next byte read
            // is the cpf length.
            int tamanho = this.DeslocaArrayBytes(ref array, 1)[0];
            cnpj = System.Text.Encoding.Default.GetString(this.DeslocaArrayBytes(ref array, tamanho));
            tamanho = this.DeslocaArrayBytes(ref array, 1)[0];
            cpf = System.Text.Encoding.Default.GetString(this.DeslocaArrayBytes(ref array, tamanho));
            tamanho = this.DeslocaArrayBytes(ref array, 1)[0];
            cei = System.Text.Encoding.Default.GetString(this.DeslocaArrayBytes(ref array, tamanho));
            tamanho = this.DeslocaArrayBytes(ref array, 1)[0];
            razaoSocial = System.Text.Encoding.Default.GetString(this.DeslocaArrayBytes(ref array, tamanho));
            tamanho = this.DeslocaArrayBytes(ref array, 1)[0];
            local = System.Text.Encoding.Default.GetString(this.DeslocaArrayBytes(ref array, tamanho));
        }

        public Empresa(ref byte[] array, bool atualiza)
        {
            int tamanho = this.DeslocaArrayBytes(ref array, 1)[0];
            cnpj = System.Text.Encoding.Default.GetString(this.DeslocaArrayBytes(ref array, tamanho));
            tamanho = this.DeslocaArrayBytes(ref array, 1)[0];
            cpf = System.Text.Encoding.Default.GetString(this.DeslocaArrayBytes(ref array, tamanho));
            tamanho = this.DeslocaArrayBytes(ref array, 1)[0];
            cei = System.Text.Encoding.Default.GetString(this.DeslocaArrayBytes(ref array, tamanho));
            // Here the name length is a 16-bit value, so names longer than 255 bytes fit; the
            // three fields before it still use one-byte lengths.
            tamanho = Convert.ToInt32(BitConverter.ToInt16(this.DeslocaArrayBytesNumeros(ref array, 2), 0));
            razaoSocial = System.Text.Encoding.Default.GetString(this.DeslocaArrayBytes(ref array, tamanho));
            // Not present in this layout, so it is set to an empty string rather than left null.
            this.local = "";
        }


        public string Cnpj
        {
            get { return cnpj; }
            set { cnpj = value; }
        }

        public string Cpf
        {
            get { return cpf; }
            set { cpf = value; }
        }

        public string Cei
        {
            get { return cei; }
            set { cei = value; }
        }

        public string RazaoSocial
        {
            get { return razaoSocial; }
            set { razaoSocial = value; }
        }

        public string Local
        {
            get { return local; }
            set { local = value; }
        }
    }
}
