namespace CydeVik.DriverCliente.Envio
{
    public class Constantes
    {
        public class Checagem
        {
            /// <summary>
            /// Bytes that come before the first body field. ValidarMensagem reads the reader number
            /// at this offset.
            /// </summary>
            public const int TamanhoMsgCabecalhoPadrão = 9;
        }
    }

    /// <summary>
    /// Instrução (tipo) das mensagens enviadas à Senior
    /// </summary>
    public enum Objeto
    {
        Acesso = 2,
        Supervisor = 3,
        Geral = 4
    }

    /// <summary>
    /// Comandos das instruções Acesso (M02) e Supervisor (M03)
    /// </summary>
    public enum EnvioAcesso
    {
        NotificacaoAcesso = 1,
        RequisicaoAcesso = 2,
        NotificaEvento = 4,
        NotificaRecurso = 5,
        RequisicaoValidaCartao = 5
    }

    public enum EnvioSeniorGeral
    {
        SolicitaDataHora = 4
    }
}
