/*
 * Card data: NumeroCartao kept as a string, PersonId, Tecnologia, TipoCartao and the holder's
 * Nome.
 */
namespace CydeVik.Entidades
{
    public class Cartao
    {
        public string NumeroCartao { get; set; }

        public string PersonId { get; set; }

        public int Tecnologia { get; set; }

        public int TipoCartao { get; set; }

        public string Nome { get; set; }
    }
}
