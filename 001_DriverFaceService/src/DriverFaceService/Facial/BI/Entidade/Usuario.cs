using System;

namespace DriverFaceService.Facial.BI.Entidade
{
    /// <summary>
    /// Usuário como o leitor facial o conhece (enrollid, nome, foto, cartão, senha)
    /// </summary>
    public class Usuario : IDisposable
    {
        public long id { get; set; }
        public string nome { get; set; }
        public byte[] foto { get; set; }
        public bool admin { get; set; }
        public string cartao { get; set; }
        public string senha { get; set; }
        public bool alteraSenha { get; set; }

        public void Dispose()
        {
        }
    }
}
