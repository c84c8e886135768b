/*
 * Two raw byte holders: a template with its length bytes, and a status entry made of a sized
 * property and a sized value.
 */
namespace CydeVik.Entidades
{
    public class BytesTemplatesCadastros
    {
        public byte[] Tamanhotemplate { get; set; }

        public byte[] Template { get; set; }
    }

    public class BytesStatusDispositivo
    {
        public byte TamanhoPropriedade { get; set; }

        public byte[] Propriedade { get; set; }

        public byte TamanhoValor { get; set; }

        public byte[] Valor { get; set; }
    }
}
