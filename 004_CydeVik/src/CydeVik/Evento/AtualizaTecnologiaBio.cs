/*
 * Event pairing a message number with one AtualizacaoTecnologiaBio object. It keeps the same
 * reference the caller passed.
 */
using CydeVik.LOG;
using CydeVik.Entidades;

namespace CydeVik.Evento
{
    public class AtualizaTecnologiaBio : Evento
    {
        AtualizacaoTecnologiaBio tecnologia;

        public AtualizacaoTecnologiaBio Tecnologia
        {
            get { return tecnologia; }
            set { tecnologia = value; }
        }
	
        public AtualizaTecnologiaBio(byte numero,AtualizacaoTecnologiaBio tecnologia)
        {
            this.NumeroMensagem = numero;
            this.tecnologia = tecnologia;
        }
    }
}
