/*
 * A command with no fields: getCmd returns an empty string and MontarComando returns the default
 * of T.
 */
namespace DriverFaceService.Facial.Comando
{
    public class ConfigurarLeitor : Comandos
    {
        public override string getCmd()
        {
            return "";
        }

        public override T MontarComando<T>(object o)
        {
            return default;
        }
    }
}
