/*
 * Builds a JSON reply that carries ret, result, count and logindex. The constructor fills all
 * four, and getCmd serializes the public properties with System.Text.Json, using the property
 * names as keys. MontarComando returns default.
 */
using System.Text.Json;

namespace DriverFaceService.Facial.Comando
{
    public class AcessoOffLine : Comandos
    {
        public string ret { get; set; }
        public bool result { get; set; }
        public int count { get; set; }
        public int logindex { get; set; }
        public AcessoOffLine(string ret, bool result, int count, int logindex)
        {
            this.ret = ret;
            this.result = result;
            this.count = count;
            this.logindex = logindex;
        }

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
