/*
 * Photo metadata: DataLength, PersonId, UpdateTime and Cpf.
 */
using System;

namespace CydeVik.Entidades
{
    public class DadosPessoaFoto
    {
        public int DataLength { get; set; }

        public string PersonId { get; set; }

        public DateTime UpdateTime { get; set; }

        public string Cpf { get; set; }
    }
}
