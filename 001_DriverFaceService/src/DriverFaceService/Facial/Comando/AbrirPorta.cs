/*
 * Builds the "opendoor" command: MontarComando unboxes its argument as the door number and sets
 * cmd, and getCmd serializes cmd and doornum to JSON.
 */
using System.Text.Json;


namespace DriverFaceService.Facial.Comando
{
    public class AbrirPorta : Comandos
    {
        public string cmd { get; set; }
        public int doornum { get; set; }
        public override string getCmd()
        {
            return JsonSerializer.Serialize(this);
        }

        public override T MontarComando<T>(object o)
        {
            cmd = "opendoor";
            // The argument must be a boxed int; any other type throws InvalidCastException.
            doornum = (int)o;
            return (T)(object)this;
        }
    }
}
