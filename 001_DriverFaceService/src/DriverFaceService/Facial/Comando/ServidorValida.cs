/*
 * Builds a setdevinfo command whose server_verify and door_opentime come only from the
 * constructor. getCmd serializes cmd and both values as JSON. MontarComando throws
 * NotSupportedException, so the constructor is the only way to build one.
 */
using System.Text.Json;

namespace DriverFaceService.Facial.Comando
{
    public class ServidorValida : Comandos
    {
        public string cmd { get; set; }
        public int server_verify { get; set; }
        public int door_opentime { get; set; }
        public ServidorValida(int validacaoServidor, int tempoPortaAberta)
        {
            cmd = "setdevinfo";
            server_verify = validacaoServidor;
            door_opentime = tempoPortaAberta;
        }

        public override string getCmd()
        {
            return JsonSerializer.Serialize(this);
        }

        public override T MontarComando<T>(object o)
        {
            throw new System.NotSupportedException();
        }
    }
}
