namespace DriverFaceService.Provedor
{
    public class Enumeradores
    {
        public enum ProcessoComunicacao
        {
            /// <summary>
            /// Processo de comunicação é nenhum
            /// </summary>
            Nenhum = 0,
            /// <summary>
            /// Processo de comunicação de recebimento de Dados da Lista do Equipamento
            /// </summary>
            BuscarListaUsuario = 1,
            /// <summary>
            /// Processo de comunicação de recebimento de Dados da Lista do Dados do Equipamento com foto
            /// </summary>
            BaixarFotos = 2,
            /// <summary>
            /// Processo de comunicação de envia Lista Dados do Servidor Para o Equipamento
            /// </summary>
            EnviarLista = 3,
            /// <summary>
            /// Processo de Sincronização da Lista entre  os Dados do Servidor Para o Equipamento
            /// </summary>
            Sincronizar = 4,
            /// <summary>
            /// Processo de exclusão de usuário do Equipamento
            /// </summary>
            ExcluirUsuario = 5
        }


        /// <summary>
        /// Same names and values as Facial.Enums.BackupNum. They are distinct types, so moving a
        /// value between them needs a cast; keep both in step if either changes.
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
        /// Enumerador de Status do Processo
        /// </summary>
        public enum StatusProcesso
        {
            /// <summary>
            /// No explicit values: criado is 0 and cancelado is 4. ProcessosPendentes.Status is an
            /// int, so inserting or reordering members shifts which number means which status.
            /// </summary>
            criado,
            processando,
            finalizado,
            erro,
            cancelado
        }




        /// <summary>
        /// Enumerador de Processos do Leitor
        /// </summary>
        public enum ProcessoLeitor
        {
            /// <summary>
            /// Numbering starts at 1, so 0 is no named member.
            /// </summary>
            EnviarFaces = 1,
            ExcluirFaces = 2,
            ListarFaces = 3,
            ListarFacesBase = 4,
            ReceberFaces = 5,
            ListarFacesBaseSemFacial=6,
            ListarFacesBaseVisitantes=7,
        }


    }
}
