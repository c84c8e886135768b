using System;

namespace DriverFaceService.Servico.BI.Entidade
{
    public class ProcessosPendentes
    {

        public int Id { get; set; }
        /// <summary>
        /// ID do equipamento
        /// </summary>
        public long IdLeitorFacial { get; set; }
        /// <summary>
        /// Tipo de Processo
        /// </summary>
        public int IdTipoManutencao { get; set; }
        /// <summary>
        /// Identificador do Grupo de Processo
        /// </summary>
        public int IdProcesso { get; set; }
        /// <summary>
        /// Recebe o status do processo
        /// </summary>
        public int Status { get; set; }
        /// <summary>
        /// Data de Início do Processo
        /// </summary>
        public DateTime DataInicio { get; set; }
        /// <summary>
        /// Data Final do Processo
        /// </summary>
        public DateTime? DataFinal { get; set; }
        /// <summary>
        /// Starts empty so the getter has text to work on. Assign a non-null value, because the
        /// getter calls Replace on this field.
        /// </summary>
        private string descricao = "";
        /// <summary>
        /// Recebe a descrição da finalização
        /// </summary>
        public string DescricaoFinalizacao
        {
            get
            {
                // Cleaning happens on read, not on set: the field keeps the raw value. Single and
                // double quotes are removed, @ becomes a, and only lower-case ç becomes c.
                var texto = descricao
                    .Replace("'", "")
                    .Replace("\"", "")
                    .Replace("@", "a")
                    .Replace("ç", "c");

                // Truncation runs after replacement, so the limit counts the cleaned text.
                // Example: 300 characters after cleaning gives the first 255; 40 characters are
                // returned whole.
                return texto.Substring(0, texto.Length > 255 ? 255 : texto.Length);
            }
            set
            {
                descricao = value;
            }
        }
        /// <summary>
        /// Recebe a data de início do Processo Pendente
        /// </summary>
        public DateTime DataInicioProcessoPendente { get; set; }
        /// <summary>
        /// Recebe a data final do Processo Pendente
        /// </summary>
        public DateTime? DataFinalProcessoPendente { get; set; }
        /// <summary>
        /// Recebe o tempo máximo de espera para um processo
        /// </summary>
        public int SegundosMaximoEspera { get; set; }
        /// <summary>
        /// ID do Processo do Originador
        /// </summary>
        public string MacOrigemProcesso { get; set; }

        /// <summary>
        /// última vez que se comunicou com o leitor.
        /// </summary>
        public DateTime? UltimaComunicacao { get; set; }
        /// <summary>
        /// delay para ganho de velocidade da sincronização.
        /// </summary>
        public int delay { get; set; }

    }
}
