/*
 * JSON reply with eight properties (ret, result, count, access, message, voice, fontSize,
 * cloudTime) that the caller sets directly. MontarComando returns default, and getCmd serializes
 * them, keeping each name's exact casing as the key.
 */
using System.Text.Json;

namespace DriverFaceService.Facial.Comando
{
    public class ResponderAcessoLiberado : Comandos
    {
        public string ret { get; set; }
        public bool result { get; set; }
        public int count { get; set; }
        public byte access { get; set; }
        public string message { get; set; }
        public string voice { get; set; }
        public int fontSize { get; set; }
        public string cloudTime { get; set; }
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
