/*
 * Plain data holder for a biometric request: a person code, a biometric technology byte and a
 * date, all set and read through simple properties.
 */
using System;

namespace CydeVik.Entidades
{
    public class RequisicaoBio
    {
        private string pessoa;
        private byte tecnologiaBio;
        private DateTime data;

        public string Pessoa
        {
            get { return pessoa; }
            set { pessoa = value; }
        }

        public byte TecnologiaBio
        {
            get { return tecnologiaBio; }
            set { tecnologiaBio = value; }
        }

        public DateTime Data
        {
            get { return data; }
            set { data = value; }
        }
    }
}
