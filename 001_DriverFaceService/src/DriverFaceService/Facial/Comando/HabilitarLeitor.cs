/*
 * MontarComando ignores its argument and sets only cmd to enabledevice. getCmd serializes cmd, stn
 * and sn, so stn and sn go out as false and null unless set beforehand.
 */
using System.Text.Json;

namespace DriverFaceService.Facial.Comando
{
    public class HabilitarLeitor : Comandos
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
            cmd = "enabledevice";
            return (T)(object)this;
        }
    }
}
