/*
 * Pairs a socket with a data buffer; each new instance starts with its own 2048-byte array, which
 * the Dados setter can replace.
 */
using System.Net.Sockets;
namespace CydeVik.DriverCliente
{
    public class PacoteTCPCliente
    {
        public PacoteTCPCliente()
        {
            this.Dados = new byte[2048];
        }

        public Socket thisSocket { get; set; }
        public byte[] Dados { get => dados; set => dados = value; }
        byte[] dados = null;

       


    }
}
