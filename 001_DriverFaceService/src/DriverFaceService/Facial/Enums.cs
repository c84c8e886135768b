namespace DriverFaceService.Facial
{
    public class Enums
    {

        /// <summary>
        /// Values are explicit, not sequential, and not in ascending order; keep existing numbers
        /// when adding members.
        /// </summary>
        public enum BackupNum
        {
            TodosDados = 0,
            Senha = 10,
            Cartao = 11,
            Foto = 50,
            Todos = 13
        }

        /// <summary>
        /// Recebe o tipo do projeto, se for o projeto Ronda X
        /// </summary>
        public enum TipoProjeto
        {
            RondaX = 1,
            RondaXT = 2
        }

    }
}
