/*
 * Shared constants, enums and static helpers. GetRespostaSenior builds one cached map from numeric
 * message codes to MsgRespostaSenior objects. GetDispositivo builds a new map from device category
 * to Dispositivo objects on every call. The remaining methods convert between DateTime values and
 * counts of seconds, milliseconds or minutes, measured from the Unix epoch or from midnight.
 * LOGManager reads NomeSistema to find its registry key.
 */
using System;
using System.Collections.Generic;
using CydeVik.LOG;
using CydeVik.Entidades;
using CydeVik.DriverCliente.Recepcao;

namespace CydeVik
{
    public class Utils
    {
        public const int TEMPO_MAXIMO_OCIOSIDADE = 60;
        public const byte PROTOCOLO_SENIOR = 8;
        public const ushort TAMANHO_CABECALHO_AUTENTICACAO = 10;
        public const ushort TAMANHO_CABECALHO = 9;

        public enum TipoAcesso
        {
            Permitido = 1,
            NegadoValidade = 4,
            NegadoAfastamento = 6,
        }

        /// <summary>
        /// Leitora and Leitor are aliases with value 3, the same as LeitoraUnidadeIdentificacao, so
        /// as dictionary keys all three reach the same entry.
        /// </summary>
        public enum CategoriaDispositivo
        {
            DispositivoGerenciador = 1, /*Dispositivo que gerencia dispositivo*/
            ModuloControlador = 2,
            LeitoraUnidadeIdentificacao = 3, /*Reconhecimento biométrico*/
            DispositivoEntrada = 4,
            DispositivoSaida = 5,
            Leitora = LeitoraUnidadeIdentificacao,
            Leitor = LeitoraUnidadeIdentificacao
        }

        private static string nomeSistema = "DriverFacialBrimenoXT";

        /// <summary>
        /// LOGManager looks up this name in the registry on construction, on a day change and on
        /// each message-log write, so changing it redirects those lookups.
        /// </summary>
        public static string NomeSistema
        {
            get { return nomeSistema; }
            set { nomeSistema = value; }
        }

        public enum Operacao
        {
            InserirAtualizar = 1,
            Excluir = 2
        }

        /// <summary>
        /// Filled once on the first request and then shared, so every caller gets the same
        /// MsgRespostaSenior instances.
        /// </summary>
        private static IDictionary<int, MsgRespostaSenior> resposta;

        /// <summary>
        /// Metodo que retorna Map de mensagens
        /// </summary>
        ///  
        public static IDictionary<int, MsgRespostaSenior> GetRespostaSenior()
        {
            // Each key follows the digits in its class name. Single-digit codes add to the tens
            // (R04_04 is 44) and two-digit codes add to the hundreds (R05_16 is 516). Add throws
            // on a repeated key, so every key must stay unique.
            if (resposta == null)
            {
                resposta = new Dictionary<int, MsgRespostaSenior>();
                resposta.Add(0, new R00_00Ack());
                resposta.Add(1, new R00_01Nack());
                resposta.Add(4, new R00_04ListaDispositivos());
                resposta.Add(44, new R04_04RespostaDataHora());
                resposta.Add(11, new R01_01DriverAutenticado());
                resposta.Add(22, new R02_02RespostaValidacao());
                resposta.Add(516, new R05_16RespostaRequisicaoBio());
                resposta.Add(23, new M02_03TimeoutAutorizador());
                resposta.Add(41, new M04_01SolicitaDataHora());
                resposta.Add(46, new M04_06DriveAlive());
                resposta.Add(51, new M05_01ListaDePermissoesHorarios());
                resposta.Add(53, new M05_03ListaCartoes());
                resposta.Add(54, new M05_04DeletarListaPermissoesHorarios());
                resposta.Add(55, new M05_05ExcluirFeriados());
                resposta.Add(56, new M05_06DeleteCartoes());                
                resposta.Add(59, new M05_09StatusListaCartao());
                resposta.Add(531, new M05_31AtualizaPessoa());
                resposta.Add(532, new M05_32ListaCartoesRep());
                resposta.Add(533, new M05_33AtualizaListaDispositivo());
                resposta.Add(534, new M05_34AtualizaTecnologiaBio());
                resposta.Add(535, new M05_35InsereDeleteEmpresa());
                resposta.Add(536, new M05_36AtualizaInsereBio());
                resposta.Add(537, new M05_37ExcluiBiometria());
                resposta.Add(539, new M05_39ListaSenhasPessoas());
                resposta.Add(540, new M05_40DeletaListaSenhas());
                resposta.Add(543, new M05_43AtualizacaoFoto());
                resposta.Add(544, new M05_44SincronizacaoFaces());
                //-------------------Mensagens 06 ----------------------
                resposta.Add(61, new M06_01SolicitaStatus());
                resposta.Add(62, new M06_02BloqueiaDispositivo());
                resposta.Add(63, new M06_03DesbloqueiaDispositivo());
                resposta.Add(64, new M06_04AtivaEmergencia());
                resposta.Add(65, new M06_05DesativaEmergencia());
                resposta.Add(66, new M06_06LiberarAcesso());
                resposta.Add(67, new M06_07Disable_Digital_Output());
                resposta.Add(68, new M06_08_Digital_Input_Status());
                resposta.Add(69, new M06_09ColetaEventos());
                resposta.Add(617, new M06_17ColetaBio());
                resposta.Add(52, new M05_02ListaFeriados());
            }
            return resposta;
        }

        public static IDictionary<CategoriaDispositivo, Dispositivo> GetDispositivo()
        {
            // A new dictionary with new objects is made on every call, one per distinct category
            // value. Lookups by Leitora or Leitor reach the DispositivoLeitor entry.
            Dictionary<CategoriaDispositivo, Dispositivo> resposta = new Dictionary<CategoriaDispositivo, Dispositivo>();
            resposta.Add(CategoriaDispositivo.DispositivoGerenciador, new DispositivoGerenciador());
            resposta.Add(CategoriaDispositivo.LeitoraUnidadeIdentificacao, new DispositivoLeitor());
            resposta.Add(CategoriaDispositivo.DispositivoEntrada, new DispositivoEntrada());
            resposta.Add(CategoriaDispositivo.DispositivoSaida, new DispositivoSaida());
            resposta.Add(CategoriaDispositivo.ModuloControlador, new DispositivoModuloControlador());            
            return resposta;
        }

        /// <summary>
        /// Reads data as seconds since the epoch, and zero or a negative value gives the epoch
        /// itself. Example: 90 gives 00:01:30 on the epoch day. A value too large for AddSeconds
        /// throws, is logged, and DateTime.MinValue is returned.
        /// </summary>
        public static DateTime ConverterNumeroParaData_s(long data)
        {
            try
            {
                // Both fields are 01, so day-first and month-first cultures parse the same date.
                // The result's Kind is Unspecified, not Utc.
                DateTime timeZero = DateTime.Parse("01/01/1970");
                if (data > 0)
                    return timeZero.AddSeconds(data);
                else
                    return timeZero;
            }
            catch (Exception ex)
            { LOGManager.GetInstance().GravaLogException(ex); }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Like the method above, but data counts milliseconds. The int overload below takes
        /// seconds, so the argument type picks the unit: 86400 as an int gives one day after the
        /// epoch, while as a long it gives 86.4 seconds after it.
        /// </summary>
        public static DateTime ConverterNumeroParaData(long data)
        {
            try
            {
                DateTime timeZero = DateTime.Parse("01/01/1970");
                if (data > 0)
                    return timeZero.AddMilliseconds(data);
                else
                    return timeZero;
            }
            catch (Exception ex)
            { LOGManager.GetInstance().GravaLogException(ex); }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Converte um numero em segundos para data
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static DateTime ConverterNumeroParaData(int data)
        {
            try
            {
                DateTime timeZero = DateTime.Parse("01/01/1970");
                // Unlike the long versions, negative values are not clamped, so -60 gives one
                // minute before the epoch.
                return timeZero.AddSeconds(data);
            }
            catch (Exception ex)
            { LOGManager.GetInstance().GravaLogException(ex); }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Converte data para segundos
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static int ConverterDataParaNumero(System.DateTime data)
        {
            // Subtracts the epoch's ticks and divides by 10,000,000 ticks per second, which
            // truncates to whole seconds, so 1.9 seconds past the epoch gives 1. Dates at or
            // before the epoch give 0. The int result cannot exceed int.MaxValue seconds, about 68
            // years past the epoch.
            try
            {
                System.DateTime timeZero;
                timeZero = System.DateTime.Parse("01/01/1970");
                TimeSpan rtspan = new TimeSpan(timeZero.Ticks);
                if (data.Subtract(System.DateTime.Parse("01/01/1970")).TotalSeconds > 0)
                {
                    DateTime dt = data.Subtract(rtspan);
                    return (int)(dt.Ticks / 10000000);
                }
                else {
                    return 0;
                }               
            }
            catch (Exception e)
            {
                return 0;
            }
        }
        /// <summary>
        /// Gives the same count as a long, but with no lower-bound check. A date before the epoch
        /// makes Subtract throw, and the catch returns 0.
        /// </summary>
        public static long ConverterDataParaNumeroLong(System.DateTime data)
        {
            try
            {
                System.DateTime timeZero;
                timeZero = System.DateTime.Parse("01/01/1970");
                TimeSpan rtspan = new TimeSpan(timeZero.Ticks);
                DateTime dt = data.Subtract(rtspan);
                return dt.Ticks / 10000000;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// Adds numero minutes to DateTime.MinValue and keeps only the time of day, so values wrap
        /// every 1440 minutes: 90 gives 01:30 and 1500 gives 01:00. A negative value throws,
        /// because it falls before DateTime.MinValue.
        /// </summary>
        public static TimeSpan ConverterNumeroParaHora(Int16 numero)
        {
            DateTime horario = new DateTime();
            horario = horario.AddMinutes(numero);
            return new TimeSpan(horario.Hour, horario.Minute, horario.Second);
        }
    }
}
