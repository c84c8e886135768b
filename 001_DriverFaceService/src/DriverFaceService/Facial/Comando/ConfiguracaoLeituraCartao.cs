/*
 * Builds the "setdevlock" command entirely in its constructor from two Wiegand settings and a card
 * format. getCmd serializes cmd, wgformat, wgoutput and cardformat under their declared lowercase
 * names.
 */
using System.Text.Json;

namespace DriverFaceService.Facial.Comando
{

    public class ConfiguracaoLeituraCartao : Comandos
    {
        public string cmd { get; set; }
        public int wgformat { get; set; }
        public int wgoutput { get; set; }
        public int cardformat { set; get; }
        public ConfiguracaoLeituraCartao(int formatoWiegand, int saidaWiegand, int formatoCartao)
        {
            cmd = "setdevlock";
            wgformat = formatoWiegand;
            wgoutput = saidaWiegand;
            cardformat = formatoCartao;
            
        }

        public override string getCmd()
        {
            return JsonSerializer.Serialize(this);
        }

        public override T MontarComando<T>(object o)
        {
            // Values arrive only through the constructor, so calling MontarComando on this type
            // throws NotSupportedException.
            throw new System.NotSupportedException();
        }
    }
}
