namespace RegistroDriverFace
{
    /// <summary>
    /// Configurações do driver lidas do registro do Windows (HKEY_LOCAL_MACHINE\Software\Brimeno\DriverFacialBrimenoXT)
    /// </summary>
    public class RegistroConf
    {
        public int Projeto { get; set; }
        public string CaminhoInstalacao { get; set; }
        /// <summary>
        /// IpServidorSenior and PortaComunicacaoSenior together form the base address of the HTTP
        /// person-list and photo requests.
        /// </summary>
        public string IpServidorSenior { get; set; }
        public int PortaServidorSenior { get; set; }
        public int PortaComunicacaoSenior { get; set; }
        public int CodigoDriverSenior { get; set; }
        public string CaminhoCertificado { get; set; }
        /// <summary>
        /// Porta que os leitores acessam no driver; null quando não configurada
        /// </summary>
        public ValorRegistro PortaLeitor { get; set; }
        public int LogMesesApagar { get; set; }
        public string LogCaminho { get; set; }
        /// <summary>
        /// Segundos entre as sincronizações das datas das fotos com o Senior Ronda (padrão 60)
        /// </summary>
        public int IntervaloSincronizacaoRonda { get; set; }
    }

    /// <summary>
    /// Wraps an int so that a reference can stand for "not configured" as null.
    /// </summary>
    public class ValorRegistro
    {
        public int Valor { get; set; }
    }
}
