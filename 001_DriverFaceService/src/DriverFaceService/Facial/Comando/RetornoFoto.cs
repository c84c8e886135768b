using System;

namespace DriverFaceService.Facial.Comando
{
    /// <summary>
    /// Usuário com a foto (backupnum 50) em base64, vindo do leitor
    /// </summary>
    public class RetornoFoto : IDisposable
    {
        public bool result { get; set; }
        public long enrollid { get; set; }
        public string name { get; set; }
        public int admin { get; set; }
        public string record { get; set; }

        public void Dispose()
        {
        }
    }
}
