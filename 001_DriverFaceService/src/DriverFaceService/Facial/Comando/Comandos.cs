/*
 * Base type for the command classes. Its two bookkeeping properties are marked JsonIgnore, so the
 * JSON that getCmd produces never includes them.
 */
using System.Text.Json.Serialization;

namespace DriverFaceService.Facial.Comando
{
    public abstract class Comandos
    {
        [JsonIgnore]
        public int idComandoPendente { get; set; }
        [JsonIgnore]
        public bool enviado { get; set; }

        public abstract string getCmd();
        public abstract T MontarComando<T>(object o);
    }
}
