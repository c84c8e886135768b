namespace DriverFaceService.Facial.BI.Entidade
{
    /// <summary>
    /// Campo devinfo do comando reg enviado pelo leitor
    /// </summary>
    public class InformacaoDispositivo
    {
        public int usersize { get; set; }
        public int facesize { get; set; }
        public int useduser { get; set; }
        public int usedface { get; set; }
        public string firmware { get; set; }
    }
}
