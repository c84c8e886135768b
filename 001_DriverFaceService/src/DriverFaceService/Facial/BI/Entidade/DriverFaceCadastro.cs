namespace DriverFaceService.Facial.BI.Entidade
{
    /// <summary>
    /// Comando de cadastro pendente (tabela Comandos) para um leitor facial
    /// </summary>
    public class DriverFaceCadastro
    {
        public int Id { get; set; }
        public int IdLeitorFacial { get; set; }
        public int IdTipoComando { get; set; }
        public long IdUsuario { get; set; }
        public string Cartao { get; set; }
        public string Nome { get; set; }
        public string personId { get; set; }
        public bool TemFoto { get; set; }
        public bool Admin { get; set; }
        public byte[] foto { get; set; }
    }
}
