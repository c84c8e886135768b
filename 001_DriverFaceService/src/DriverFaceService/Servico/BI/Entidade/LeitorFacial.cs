using System;
using System.Collections.Generic;
using DriverFaceService.Servico.BI.Dominio;
using WebSocketSharp;
using RegistroDriverFace;
using DriverFaceService.Facial.Comando;
using DriverFaceService.Facial.BI.Entidade;
using DriverFaceService.Facial.WebSocket;
using DriverFaceService.Provedor;
using DriverFaceService.Servico.Online;
using DriverFaceService.Servico.BI.Entidade;
using CydeVik.Entidades;

namespace DriverFaceService.Servico.BI.Entidade
{
    /// <summary>
    /// Runtime state of one facial reader: its identity, its WebSocket session (Cliente), queued
    /// commands, capacity counters and the access in progress.
    /// </summary>
    public class LeitorFacial
    {
        public  int Id { get; set; }
        public  string NumeroSerial { get; set; }
        public  string Descricao { get; set; }
        public string UltimoMAC { get; set; }
        public Mensagem Cliente { get; set; }
        /// <summary>
        /// May be null; FacesEquipamento.Prepare reads it with a null check.
        /// </summary>
        public ProcessosPendentes ProcessoAtual { get; set; }

        /// <summary>
        /// Both lists start empty, so they are never null right after construction.
        /// </summary>
        public List<Comandos> lstComandosCadastro { get; set; } = new List<Comandos>();

        public List<Usuario> listaUsuarioLeitor { get; set; } = new List<Usuario>();

        /// <summary>
        /// Recebe o comando para ser enviado ao leitor
        /// </summary>
        public Comandos ComandoAEnviar { get; internal set; }



        /// <summary>
        /// Recebe porta do leitor
        /// </summary>
        public String Porta { get; set; }

        /// <summary>
        /// Recebe se o leitor já está sincronizado ou sendo sincronizado
        /// </summary>
        public Boolean Sincronizado { get; set; }

        /// <summary>
        /// Recebe o IP
        /// </summary>
        public String Ip { get; set; }

        
    

        /// <summary>
        /// Recebe o tempo de espera da comunicação com leitores offline
        /// </summary>
        public Int16 Gmt { get; set; }

        /// <summary>
        /// Recebe o timer para execução dos eventos de lib e delib de emergência
        /// </summary>
        public System.Threading.Timer TimerEmergencia { get; set; }

        /// <summary>
        /// Recebe se a emergência está ativa, caso seja true, libera o leitor, caso seja false bloqueia o leitor;
        /// </summary>
        public System.Boolean EstadoEmergencia { get; set; }

        /// <summary>
        /// Recebe data que o equipamento foio movido para versão com a nova rede de comunicação
        /// </summary>
        public DateTime? UltimaSincronizacao { get; set; }

        /// <summary>
        /// Recebe data que o equipamento foio movido para versão com a nova rede de comunicação
        /// </summary>
        public DateTime? UltimaVerificacao { get; set; }

        /// <summary>
        /// Recebe o usuário para sincroniação dos usuários em admin do leitor
        /// </summary>
        public String UsuarioAdmin { get; set; }

        /// <summary>
        /// Recebe a senha para sincroniação dos usuários em admin do leitor
        /// </summary>
        public String SenhaAdmin { get; set; }

        /// <summary>
        /// Recebe o Número Máximo de Tentativas para lib e delib de emergência
        /// </summary>
        public int NumeroMaximoTentativas { get; set; }

        /// <summary>
        /// Recebe a quantidade de equipamentos processados na sincronização
        /// </summary>
        public Int64 Processados { get; set; }

        /// <summary>
        /// Recebe a quantidade máxima de faces suportadas pelo equipamento
        /// </summary>
        public int MaximoFaces { get; set; }

        /// <summary>
        /// Recebe o maximo de usuários suportados por equipamento
        /// </summary>
        public int MaximoUsuarios { get; set; }

        /// <summary>
        /// Recebe a quantidade de usuários no equipamento
        /// </summary>
        public int QtdUsuarios { get; set; }

        /// <summary>
        /// Recebe a quantidade de faces do equipamento
        /// </summary>
        public int QtdFaces { get; set; }


        /// <summary>
        /// Recebe as informações do acesso atual do leitor
        /// </summary>
        public AcessoAtual AcessoAtual { get; set; }

        /// <summary>
        /// Recebe o número da mensagem que deve ser enviada
        /// </summary>
        public byte NumeroMensagemAtual { get; set; }

        /// <summary>
        /// Recebe o Dispositivo gerenciador instanciado pelo leitor
        /// </summary>
        public DispositivoGerenciador DispositivoIntegrado { get; set; }


        /// <summary>
        /// Recebe se ele está online ou off line
        /// </summary>
        public bool Status { get; set; }

        /// <summary>
        /// Recebe a versão do Firmware
        /// </summary>
        public string Firmware { get; set; }

        /// <summary>
        /// Recebe a data do último acesso do leitor
        /// </summary>
        public DateTime DataAcesso { get; set; }

        /// <summary>
        /// Leaves strings and references null and numbers at zero. Status and Sincronizado start
        /// false.
        /// </summary>
        public LeitorFacial() { }

        /// <summary>
        /// Sets only the serial number and description. Everything else keeps its default.
        /// </summary>
        public LeitorFacial(String numserial, String descricao)
        {
            NumeroSerial = numserial;
            Descricao = descricao;
        }

        /// <summary>
        /// Returns base.ToString(), so the result is the type name and shows no data of the reader.
        /// </summary>
        public override string ToString()
        {
            return base.ToString();
        }



    }
}
