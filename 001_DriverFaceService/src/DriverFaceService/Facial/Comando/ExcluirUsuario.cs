using System;
using System.Text.Json;

namespace DriverFaceService.Facial.Comando
{
    public class ExcluirUsuario : Comandos
    {
        public string cmd { get; set; }
        public long enrollid { get; set; }
        public int backupnum { get; set; }

        public override string getCmd()
        {
            return JsonSerializer.Serialize(this);
        }

        public override T MontarComando<T>(object o)
        {
            cmd = "deleteuser";
            // Accepts a number or a numeric string. A null argument gives 0.
            enrollid = Convert.ToInt64(o);
            backupnum = (int)Enums.BackupNum.Todos;
            return (T)(object)this;
        }
    }
}
