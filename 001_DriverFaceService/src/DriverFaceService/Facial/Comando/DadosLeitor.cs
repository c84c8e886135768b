/*
 * Holds reg, sn and a nested devinfo object. getCmd serializes all three, writing devinfo as a
 * nested JSON object, while MontarComando fills nothing and returns the default of T.
 */
using DriverFaceService.Facial.BI.Entidade;

using System.Text.Json;
using System.Text.Json.Serialization;

namespace DriverFaceService.Facial.Comando
{
    public class DadosLeitor : Comandos
    {
        public string reg { get; set; }
        public string sn { get; set; }
        public InformacaoDispositivo devinfo { get; set; }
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
