using System;

namespace DriverFaceService.Provedor
{
    /// <summary>
    /// Shared messages, limits and defaults. SEGUNDOS_MAXIMO_ESPERA is in seconds.
    /// NUMERO_MAXIMO_WIEGAND is 65535 = 2^16 - 1, the largest unsigned 16-bit value. MSG_ERRO ends
    /// in a colon and a space so the error text can be appended to it.
    /// </summary>
    public class Constantes
    {
        /// <summary>
        /// Constante de retorno OK
        /// </summary>
        public const string MSG_SUCESSO = "Processo finalizado com sucesso!";
        /// <summary>
        /// Constante de retorno Sem Faces Encontradas
        /// </summary>
        public const string MSG_PROCESSO_SEM_FACES = "Processo finalizado sem execução, pois não foram encontradas faces selecionadas";
        /// <summary>
        /// Constante de retorno do erro na execução do comando
        /// </summary>
        public const string MSG_ERRO = "Erro na execução do processo: ";

        /// <summary>
        /// Constante cacelmaento do processo
        /// </summary>
        public const string MSG_CANCELADO = "Processo foi cancelado";
        /// <summary>
        /// Constante de retorno do maximo de tempo que o comando pode ser processado
        /// </summary>
        public const string MSG_TEMPO_EXCEDIDO = "Processo finalizado por tempo excedido!";
        /// <summary>
        /// Constante de retorno de equipamento desconectado
        /// </summary>
        public const string MSG_EQUIPAMENTO_DESCONECTADO = "Não foi possível comunicar com o leitor selecionado. Verifique a rede e se, no leitor, o ícone da nuvem está aparecendo.";
        /// <summary>
        /// Constante de retorno de zerador do processo que busca o último comando, definindo como cancelado
        /// </summary>
        public const string MSG_DESCRICAO_ZERA_STATUS = "Status atualizado na inicialização por estar travado como Processando";
        /// <summary>
        /// Constante de retorno de zerador do processo que busca o último comando, definindo como cancelado caso o equipamento caia no meio de um processo
        /// </summary>
        public const string MSG_ZERA_PROCESSOS_OFFLINE = "Status do processo atualizado por motivo de oscilação na comunicação com o equipamento";
        /// <summary>
        /// Constante do número máximo de segundos para uma requisição ou resposta da comunicação 
        /// </summary>
        public const int SEGUNDOS_MAXIMO_ESPERA = 60;
        /// <summary>
        /// Constante da descrição padrão 
        /// </summary>
        public const string DESCRICAO_PADRAO = "Cadastro por Facial";
        /// <summary>
        /// Constante que recebe o maior número 
        /// </summary>
        public const int NUMERO_MAXIMO_WIEGAND = 65535;
        /// <summary>
        /// Constante que recebe a porta padrão do leitor.
        /// </summary>
        public const int PORTA_PADRAO_LEITOR_FACIAL = 7792;

        /// <summary>
        /// Constante que recebe a variável do registro Sync
        /// </summary>
        public const string VARIAVEL_SYNC = "Sync";

        /// <summary>
        /// Constante que recebe a variável do registro Sync Admin
        /// </summary>
        public const string VARIAVEL_SYNC_ADMIN = "SyncAdmin";

        /// <summary>
        /// Constante que recebe a variável do registro Exclui Admin
        /// </summary>
        public const string VARIAVEL_EXCLUI_ADMIN = "ExcluiAdmin";

        /// <summary>
        /// Constante que recebe o nome de exibição do usuário admin
        /// </summary>
        public const string NOME_EXIBICAO_ADMIN = "Admin";

        /// <summary>
        /// Constante que recebe o número do cartão do usuário admin
        /// </summary>
        public const Int64 ID_CARTAO_ADMIN = 99999999;

        /// <summary>
        /// Constante que recebe a senha padrão do admin do leitor
        /// </summary>
        public const string SENHA_ADMIN_PADRAO = "123456";


        #region Enums

        /// <summary>
        /// Enums com tipo de evento de funcionamento (start / offline / online)
        /// </summary>
        public enum EventosFuncionamento
        {
            /// <summary>
            /// Numbering starts at 1, so an unset field holding 0 matches no member.
            /// </summary>
            Iniciado = 1,
            Online = 2,
            OffLine = 3
        }

        /// <summary>
        /// Values are explicit, with gaps (11, 14, 16 are absent), and are not declared in
        /// ascending order (48 comes before 47 and 44). Compare by value, never by declaration
        /// position, and keep existing numbers when adding members.
        /// </summary>
        public enum SubRetornoSenior
        {
            Permitido = 1,
            NegadoPorLocalNaoPermitido = 2,
            NegadoPelaSituacao = 3,
            NegadoValidade = 4,
            NegadoNivelIncorreto = 5,
            NegadoAfastamento = 6,
            NegadoFaltaCreditos = 7,
            NegadoFaixaHoraria = 8,
            DesistenciaAcesso = 9,
            LiberacaoIncondicionalCrachaMestre = 10,
            NegadoFaixaHorariaPermissao = 12,
            NegadoTipoPessoa = 13,
            Permitido_Burla = 15,
            NegadoCrachaNaoEncontrado = 17,
            NegadoSaidaTipoPessoa = 22,
            NegadoIntervaloAlmoco = 24,
            NegadoBloqueadoFalta = 25,
            NegadoInterjoranda = 32,
            PermitidoAcompanhadoAutorizador = 34,
            PermitidoAutorizador = 35,
            NegadoAcompanhadoAutorizador = 36,
            NegadoAutorizadorIncorreto = 37,
            NegadoAguardandoProximaValidacaoAutorizador = 38,
            NegadoSenhaInvalida = 40,
            DesistenciaAcessoRevista = 48,
            PermitidoComRevistaAleatoria = 47,
            NegadoPermanencia = 44,
            NegadoAntidupla = 45,
            NegadoForaFaixaCredito = 46,
            NegadoFilialBloqueada = 51,
            NegadoIdentificadorBloqueado = 52,
            NegadoViaCrachaInvalido = 53,
            NegadoLeitorIncorreto = 152,
            PermitidoAguardandoSenha = 153
        }

        /// <summary>
        /// Numbering starts at 1, so default(TipoManutencao), which is 0, is no named member.
        /// Values 1 to 7 have the same names and numbers as Enumeradores.ProcessoLeitor; 8 and 9
        /// exist only here.
        /// </summary>
        public enum TipoManutencao
        {
            EnviarFaces = 1,
            ExcluirFaces = 2,
            ListarFaces = 3,
            ListarFacesBase = 4,
            ReceberFaces = 5,
            ListarFacesBaseSemFacial = 6,
            ListarFacesBaseVisitantes = 7,
            /// <summary>
            /// Renaming this member changes its ToString text and the text Enum.Parse accepts.
            /// </summary>
            excluirTodos = 8,
            EnviarCartao = 9
        }


        #endregion

    }
}
