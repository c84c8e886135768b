using System;

namespace DriverFaceService.Servico.BI.Entidade
{
    /// <summary>
    /// Per-reader state of the access being processed. Defaults are card "0", NivelPessoa 99,
    /// Respondido false and idLeitorAcesso 0. The DateTime fields start at DateTime.MinValue.
    /// </summary>
    public class AcessoAtual
    {


        /// <summary>
        /// Recebe o ID do Leitor Leitura (Só é preenchido em leitores Wiegand)
        /// </summary>
        public int idLeitorAcesso { get; set; } = 0;

        /// <summary>
        /// Recebe a Data do Acesso do Usuário no WebSocket
        /// </summary>
        public DateTime DataAcessoLeitor { get; set; }

        /// <summary>
        /// Recebe a última data processada pelo serviço
        /// </summary>
        public DateTime UltimoAcesso { get; set; }

        /// <summary>
        /// Campo somente para controle de atualização do acesso direto no banco
        /// </summary>
        public int RetornoAcesso { get; set; }

        /// <summary>
        /// Recebe o número do Cartão do Acesso
        /// </summary>
        public string cartaoUltimoAcesso { get; set; } = "0";

        /// <summary>
        /// Recebe se a Direção do Acesso 
        /// </summary>
        public byte DirecaoAcesso { get; set; }

        /// <summary>
        /// Recebe se todas as leituras para o acesso foram respondidas pelo equipamento
        /// </summary>
        public bool Respondido { get; set; } = false;

        /// <summary>
        /// Recebe a Faixa de Crédito do Leitor
        /// </summary>
        public byte FaixaCreditoAcesso { get; set; }

        /// <summary>
        /// Recebe o Nivel de Acesso da Pessoa no Leitor
        /// </summary>
        public byte NivelPessoa { get; set; }= 99;
    }

}
