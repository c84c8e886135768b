namespace DriverFaceBrimeno
{
    /// <summary>
    /// Todos os enums genericos usados no projeto ficam aqui.
    /// </summary>
    class Enums
    {
        public Enums()
        {

        }

        /// <summary>
        /// Values start at 1, so a default of 0 matches no member.
        /// </summary>
        public enum TipoProjeto
        {
            DriverFacialSeniorX = 1,
            DriverRondaXT = 2
        }
        public enum TipoBanco
        {
            Sqlite = 1
        }
    }
}
