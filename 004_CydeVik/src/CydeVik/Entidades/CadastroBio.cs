/*
 * Two enrollment records for templates: one keyed by Pessoa and Cartao, the other by Pis. Both
 * carry TecnologiaBio and start with an empty Biometria list.
 */
using System.Collections.Generic;

namespace CydeVik.Entidades
{
    public class CadastroBio
    {
        public string Pessoa { get; set; }

        public long Cartao { get; set; }

        public byte TecnologiaBio { get; set; }

        public List<Biometria> Biometria { get; set; } = new List<Biometria>();
    }

    public class CadastroBioPis
    {
        public string Pis { get; set; }

        public byte TecnologiaBio { get; set; }

        public List<Biometria> Biometria { get; set; } = new List<Biometria>();
    }
}
