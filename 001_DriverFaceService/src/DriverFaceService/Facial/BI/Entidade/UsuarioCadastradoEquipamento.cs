namespace DriverFaceService.Facial.BI.Entidade
{
    /// <summary>
    /// Usuário enviado pelo leitor no comando senduser (cartão ou todos os dados)
    /// </summary>
    public class UsuarioCadastradoEquipamento
    {
        public bool result { get; set; }
        public long enrollid { get; set; }
        public string name { get; set; }
        public object record { get; set; }
    }
}
