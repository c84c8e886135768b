/*
 * Parses a person record from a byte array passed by ref, reading field by field in one of two
 * layouts chosen by constructor overload. The parameterless constructor leaves everything empty
 * for manual filling. Both layouts read a 23-byte code, a name prefixed by a one-byte length, and
 * a 12-byte Pis. They add cards to Cartao and biometric entries to ListaTecnologiaBio, and each
 * TecnologiaBioEmpregado reads its own bytes from the same array.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace CydeVik.Entidades
{
    public class Empregado : TratamentoEntidade
    {
        private string pessoa;
        private string nome;
        private string pis;
        private int statusBio;
        private byte verificacaoBio;
        private List<TecnologiaBioEmpregado> listaTecnologiaBio = new List<TecnologiaBioEmpregado>();
        private List<Cartao> cartao = new List<Cartao>();

        public Empregado() { }

        /// <summary>
        /// Layout: one card first (an 8-byte number kept as decimal text and a 1-byte technology,
        /// with no type), then code, name and Pis, then a status byte that gates the biometric
        /// block.
        /// </summary>
        public Empregado(ref byte[] array)
        {
            Cartao.Add(new Entidades.Cartao
            {
                NumeroCartao = BitConverter.ToInt64(this.DeslocaArrayBytesNumeros(ref array, 8), 0).ToString(),
                Tecnologia = Convert.ToInt32(this.DeslocaArrayBytesNumeros(ref array, 1)[0])
            });

            // Fixed width: exactly 23 bytes become the string and nothing is trimmed, so any
            // padding bytes stay in Pessoa.
            this.pessoa = Encoding.Default.GetString(this.DeslocaArrayBytes(ref array, 23));//Pessoa
            int tamanhoNome = Convert.ToInt32(this.DeslocaArrayBytes(ref array, 1)[0]);
            this.nome = Encoding.Default.GetString(this.DeslocaArrayBytes(ref array, tamanhoNome)); //Nome
            this.pis = Encoding.Default.GetString(this.DeslocaArrayBytes(ref array, 12)); //Pis

            //Bio
            this.statusBio = Convert.ToInt32(this.DeslocaArrayBytes(ref array, 1)[0]);
            // The biometric block is read only when the status is nonzero and the array still has
            // length. With status 0, verificacaoBio stays 0 and the list stays empty.
            if (this.statusBio != 0 && array.Length != 0) //Verifica se existe biometria
            {
                this.verificacaoBio = this.DeslocaArrayBytesNumeros(ref array, 1)[0];
                int quantBio = Convert.ToInt32(this.DeslocaArrayBytes(ref array, 1)[0]);

                for (int j = 0; j < quantBio; j++)
                {
                    this.ListaTecnologiaBio.Add(new Entidades.TecnologiaBioEmpregado(ref array));
                }
            }
        }
        /// <summary>
        /// Layout: code, name, Pis, a verification byte, a 4-byte card count with 10 bytes per card
        /// (number, technology, type), then a one-byte count of biometric entries, so at most 255.
        /// Unlike the other overload there is no status byte, and statusBio stays 0.
        /// </summary>
        public Empregado(ref byte[] array, bool ComListaCartao)
        {
            //Base da pessoa
            this.Pessoa = Encoding.Default.GetString(this.DeslocaArrayBytes(ref array, 23));//Pessoa

            int tamanhoNome = Convert.ToInt32(this.DeslocaArrayBytes(ref array, 1)[0]);
            this.Nome = Encoding.Default.GetString(this.DeslocaArrayBytes(ref array, tamanhoNome));//Nome

            this.Pis = Encoding.Default.GetString(this.DeslocaArrayBytes(ref array, 12));//Pis

            //Bio
            this.verificacaoBio = this.DeslocaArrayBytesNumeros(ref array, 1)[0];

            //Cartao
            int quantCartoes = BitConverter.ToInt32(this.DeslocaArrayBytesNumeros(ref array, 4), 0);
            for (int j = 0; j < quantCartoes; j++)
            {
                Cartao.Add(new Cartao
                {
                    NumeroCartao = BitConverter.ToInt64(this.DeslocaArrayBytesNumeros(ref array, 8), 0).ToString(),
                    Tecnologia = Convert.ToInt32(this.DeslocaArrayBytesNumeros(ref array, 1)[0]),
                    TipoCartao = Convert.ToInt32(this.DeslocaArrayBytesNumeros(ref array, 1)[0])
                });
            }

            //Registro biometrico
            int quantListaTecnologia = Convert.ToInt32(this.DeslocaArrayBytes(ref array, 1)[0]);
            for (int j = 0; j < quantListaTecnologia; j++)
            {
                this.ListaTecnologiaBio.Add(new Entidades.TecnologiaBioEmpregado(ref array));
                // Pauses the thread at least 3 ms per entry, so 20 entries add at least 60 ms to
                // the parse.
                System.Threading.Thread.Sleep(3);
            }
        }

        public string Pessoa
        {
            get { return pessoa; }
            set { pessoa = value; }
        }

        public string Nome
        {
            get { return nome; }
            set { nome = value; }
        }

        public string Pis
        {
            get { return pis; }
            set { pis = value; }
        }

        public int StatusBio
        {
            get { return statusBio; }
            set { statusBio = value; }
        }

        public byte VerificacaoBio
        {
            get { return verificacaoBio; }
            set { verificacaoBio = value; }
        }

        public List<TecnologiaBioEmpregado> ListaTecnologiaBio
        {
            get { return listaTecnologiaBio; }
            set { listaTecnologiaBio = value; }
        }

        public List<Cartao> Cartao
        {
            get { return cartao; }
            set { cartao = value; }
        }

        /// <summary>
        /// Neither constructor sets these two properties; they stay null until assigned.
        /// </summary>
        public string CPFResponsavel { get; set; }
        public string CPFPessoa { get; set; }
    }
}
