/*
 * Reply holding ret, result and cloudtime, which the caller fills and getCmd serializes.
 * MontarComando returns default, and RetornoCMD inherits all of this unchanged.
 */
using System.Text.Json;

namespace DriverFaceService.Facial.Comando
{
    public class RespostaComando : Comandos
    {
        public string ret { get; set; }
        public bool result { get; set; }
        public string cloudtime { get; set; }
        public override string getCmd()
        {
            return JsonSerializer.Serialize(this);
        }

        public override T MontarComando<T>(object o)
        {
            return default;
        }
    }
}
