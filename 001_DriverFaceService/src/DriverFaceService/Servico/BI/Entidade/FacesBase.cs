/*
 * Record of a user entry held on the server for a given reader: card, name, password, face
 * biometric bytes, admin flag and selection flag.
 */
using System.Data.SqlClient;
using RegistroDriverFace;
using System;

namespace DriverFaceService.Servico.BI.Entidade
{
    public class FacesBase
    {
        public long IdFaceBase { get; set; }
        public long IdLeitorFacial { get; set; }
        public long IdUsuario { get; set; }
        public string Cartao { get; set; }
        public string Nome { get; set; }
        public string Senha { get; set; }
        public byte[] BiometriaFacial { get; set; }
        /// <summary>
        /// Nullable, so an entry with no photo date is stored as null.
        /// </summary>
        public DateTime? DataFoto { get; set; }
        public bool Admin { get; set; }
        public string MacOrigemProcesso { get; set; }
        public bool Selecionado { get; set; }        
        public string UrlBiometria { get; set; }
        public FacesBase() { }

    }
}
