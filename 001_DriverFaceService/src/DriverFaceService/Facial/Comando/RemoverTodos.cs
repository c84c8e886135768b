/*
 * Builds a cleanuser command: MontarComando ignores its argument and sets cmd, which getCmd
 * serializes as JSON.
 */
using System.Text.Json;

namespace DriverFaceService.Facial.Comando
{
    public class RemoverTodos : Comandos
    {
        public string cmd { get; set; }

        public override string getCmd()
        {
            return JsonSerializer.Serialize(this);
        }

        public override T MontarComando<T>(object o)
        {
            cmd = "cleanuser";
            return (T)(object)this;
        }
    }
}
