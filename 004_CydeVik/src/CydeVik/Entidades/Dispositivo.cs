namespace CydeVik.Entidades
{
    /// <summary>
    /// Base for devices read from the device list message; subclasses parse their own trailing
    /// fields.
    /// </summary>
    public abstract class Dispositivo : TratamentoEntidade
    {
        public int DeviceId { get; set; }

        public int CodigoGerenciador { get; set; }

        public string Descricao { get; set; }

        public Utils.CategoriaDispositivo Categoria { get; set; }

        /// <summary>
        /// Copia o cabeçalho comum (código, gerenciador, descrição e categoria) já lido pela mensagem
        /// </summary>
        public void PreencherCabecalho(dynamic cabecalho, ref byte[] array)
        {
            DeviceId = cabecalho.Codigo;
            CodigoGerenciador = cabecalho.CodigoGerenciador;
            Descricao = cabecalho.Descricao;
            Categoria = cabecalho.Categoria;
        }

        public abstract void TratarDispositivo(ref byte[] array);
    }
}
