using System;

namespace DriverFaceService.Facial.Comando
{
    /// <summary>
    /// Retorno do leitor a getuserlist
    /// </summary>
    public class RetornoLista : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
