/*
 * Holds four counters: usersize, facesize, useduser and usedface. Dispose has an empty body, so a
 * using block around it releases nothing.
 */
using System;

namespace DriverFaceService.Facial.Comando
{
    /// <summary>
    /// Retorno do leitor a getdevcap
    /// </summary>
    public class RetornoCapacidadeLeitor : IDisposable
    {
        public int usersize { get; set; }
        public int facesize { get; set; }
        public int useduser { get; set; }
        public int usedface { get; set; }

        public void Dispose()
        {
        }
    }
}
