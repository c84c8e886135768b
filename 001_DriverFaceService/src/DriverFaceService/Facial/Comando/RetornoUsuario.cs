using System;

namespace DriverFaceService.Facial.Comando
{
    /// <summary>
    /// Retorno do leitor a getuserinfo com todos os dados do usuário
    /// </summary>
    public class RetornoUsuario : IDisposable
    {
        public string sn { get; set; }
        public long enrollid { get; set; }
        public string name { get; set; }
        public int admin { get; set; }
        public long card { get; set; }
        public int faceflag { get; set; }

        public void Dispose()
        {
        }
    }
}
