/*
 * Turns a Usuario into a "setuserinfo" command: MontarComando copies the id, name and admin flag,
 * sets backupnum to BackupNum.Foto, and stores the formatted photo in record before getCmd
 * serializes everything.
 */
using System.Text.Json;

namespace DriverFaceService.Facial.Comando
{
    public class EnviarFoto :Comandos
    {
        public string cmd { get; set; }
        public long enrollid { get; set; }
        public string name { get; set; }
        public int backupnum { get; set; }
        public int admin { get; set; }
        public string record { get; set; }

        public override string getCmd()
        {
            return JsonSerializer.Serialize(this);
        }

        public override T MontarComando<T>(object o)
        {
            // This cast throws InvalidCastException unless the argument is a Usuario.
            BI.Entidade.Usuario _usuario = (BI.Entidade.Usuario)o;
            cmd = "setuserinfo";
            enrollid = _usuario.id;
            name = _usuario.nome;
            backupnum = (int)Enums.BackupNum.Foto;
            record = DriverFaceService.Servico.Utils.FormatarImagemPadraoLeitor(_usuario.foto, 800, 800, 50L, true);
            // admin becomes 1 only when Usuario.admin == true, and 0 otherwise.
            admin = _usuario.admin == true ? 1 : 0;
            return (T)(object)this;
        }
    }
}
