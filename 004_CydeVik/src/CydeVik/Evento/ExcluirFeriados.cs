namespace CydeVik.Evento
{
    public class ExcluirFeriados : Evento
    {
        private int dispositivos;

        public int Dispositivos
        {
            get { return dispositivos; }
            set { dispositivos = value; }
        }

        public ExcluirFeriados(byte numero, int dispositivos)
        {
            this.NumeroMensagem = numero;
            this.dispositivos = dispositivos;
        }
    }
}
