using System;

namespace DriverFaceService.Facial.Comando
{
    /// <summary>
    /// Retorno do leitor a setuserinfo, deleteuser e getuserinfo (cartão ou senha)
    /// </summary>
    public class RetornoUsuarioCartao : IDisposable
    {
        public bool result { get; set; }
        public long enrollid { get; set; }
        public string name { get; set; }
        public int backupnum { get; set; }
        public object record { get; set; }
        public string msg { get; set; }

        public void Dispose()
        {
        }
    }
}
