/*
 * Builds the "disabledevice" command: MontarComando ignores its argument and sets only cmd, so stn
 * and sn keep whatever the caller assigned before getCmd serializes them.
 */
using System.Text.Json;

namespace DriverFaceService.Facial.Comando
{
    public class DesabilitarLeitor : Comandos
    {
        public string cmd { get; set; }
        public bool stn { get; set; }
        public string sn { get; set; }

        public override string getCmd()
        {
            return JsonSerializer.Serialize(this);
        }

        public override T MontarComando<T>(object o)
        {
            cmd = "disabledevice";
            return (T)(object)this;
        }
    }
}
