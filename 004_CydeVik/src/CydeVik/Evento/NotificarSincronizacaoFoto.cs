/*
 * Evento subclass carrying an int dispositivo and a list of DadosPessoaFoto, both set by the
 * constructor; unlike its sibling events, it takes no message number.
 */
using System.Collections.Generic;
using CydeVik.Entidades;

namespace CydeVik.Evento
{
    public class NotificarSincronizacaoFoto : Evento
    {
        public int dispositivo { get; set; }

        public List<DadosPessoaFoto> pessoasFoto { get; set; }

        public NotificarSincronizacaoFoto(int dispositivo, List<DadosPessoaFoto> pessoasFoto)
        {
            this.dispositivo = dispositivo;
            this.pessoasFoto = pessoasFoto;
        }
    }
}
