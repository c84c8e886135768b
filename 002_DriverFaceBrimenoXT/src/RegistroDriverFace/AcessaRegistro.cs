/*
 * Reads the driver's settings into a RegistroConf from the local machine registry, under Software,
 * then the given company key, then the key named by NomeSistema. All keys are opened read-only. A
 * missing company or driver key returns null, and so does any exception during the read. A caller
 * therefore cannot tell which of these happened.
 */
using Microsoft.Win32;

namespace RegistroDriverFace
{
    public class AcessaRegistro
    {
        private const string NomeSistema = "DriverFacialBrimenoXT";

        /// <summary>
        /// Lê as configurações do driver em HKEY_LOCAL_MACHINE\Software\[empresa]\DriverFacialBrimenoXT
        /// </summary>
        /// <returns>null quando a chave não existe ou não pôde ser lida</returns>
        public static RegistroConf VerificaRegistro(string empresa)
        {
            // A missing "Software" key, a missing CaminhoInstalacao value (ToString on null) or a
            // non-numeric value throws here, and the catch turns any of these into null.
            try
            {
                using RegistryKey software = Registry.LocalMachine.OpenSubKey("Software", false);
                using RegistryKey chaveEmpresa = software.OpenSubKey(empresa, false);
                if (chaveEmpresa == null)
                    return null;
                using RegistryKey chave = chaveEmpresa.OpenSubKey(NomeSistema, false);
                if (chave == null)
                    return null;

                var registro = new RegistroConf();
                // Convert.ToInt32 of a missing value gives 0, and Convert.ToString of a missing
                // value gives "", so these settings quietly default.
                registro.Projeto = Convert.ToInt32(chave.GetValue("Projeto"));
                registro.CaminhoInstalacao = chave.GetValue("CaminhoInstalacao").ToString();
                registro.IpServidorSenior = Convert.ToString(chave.GetValue("IpServidorSenior"));
                registro.PortaServidorSenior = Convert.ToInt32(chave.GetValue("PortaServidorSenior"));
                registro.PortaComunicacaoSenior = Convert.ToInt32(chave.GetValue("PortaComunicacaoSenior"));
                registro.CodigoDriverSenior = Convert.ToInt32(chave.GetValue("CodigoDriverSenior"));
                registro.CaminhoCertificado = Convert.ToString(chave.GetValue("CaminhoCertificado"));
                // PortaLeitor stays null when the value is absent, which keeps "not set" apart
                // from a configured 0.
                if (chave.GetValue("PortaLeitor") != null)
                    registro.PortaLeitor = new ValorRegistro() { Valor = Convert.ToInt32(chave.GetValue("PortaLeitor")) };
                registro.LogMesesApagar = Convert.ToInt32(chave.GetValue("LogMesesApagar"));
                registro.LogCaminho = Convert.ToString(chave.GetValue("LogCaminho"));
                // The 60 applies only when the value is absent. A stored 30 gives 30.
                registro.IntervaloSincronizacaoRonda = Convert.ToInt32(chave.GetValue("IntervaloSincronizacaoRonda") ?? 60);
                return registro;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
