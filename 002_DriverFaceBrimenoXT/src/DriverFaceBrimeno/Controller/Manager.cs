/*
 * Bridges the driver's connection to the Senior server with a timed sync of facial photos from the
 * Senior Ronda service. Manager is a process-wide singleton. ConectarDriver reads the "Brimeno"
 * registry settings, starts SeniorRonda's timer and opens the DriverCliente link. Recebeu,
 * Processou, EnviarNack and NotificarEvento then each set one outgoing message and send it.
 * SeniorRonda compares the remote person list with the local list given by StartDriverRep and
 * reports changes through the shared CreateEvent publisher. ConectarDriver must run before
 * SearchPhoto, because only Sync builds the HTTP client.
 */
using DriverFaceBrimeno.Entity;
using DriverFaceBrimeno.Events;
using RegistroDriverFace;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using CydeVik.DriverCliente;
using CydeVik.DriverCliente.Envio;
using CydeVik.Entidades;
using static DriverFaceBrimeno.Controller.Manager;

namespace DriverFaceBrimeno.Controller
{
    public class Manager
    {
        /// <summary>
        /// Settings loaded from the registry by ConectarDriver or ReconectarDriver; null until one
        /// of them runs.
        /// </summary>
        public RegistroConf regs;

        /// <summary>
        /// Single shared instance; SeniorRonda's timer handler also reaches Manager through it.
        /// </summary>
        private static Manager instance;
        private bool initialized = false;
        private bool askAgain = false;

        public DriverCliente DriverCliente { get; set; } = new DriverCliente();

        /// <summary>
        /// Holds the local person list and the sync timer; StartDriverRep, SearchPhoto and
        /// ConectarDriver all work through this one object.
        /// </summary>
        SeniorRonda seniorRonda =new SeniorRonda();

        /// <summary>
        /// Publisher that subscribers attach to; SeniorRonda raises its user events through
        /// GetInstance().createEvent.
        /// </summary>
        public CreateEvent createEvent = new CreateEvent();
        public int gmtDevice = 0;
        private bool validatesExistenceOfPending = false;

        /// <summary>
        /// Running number for messages this driver starts; NotificarEvento uses the current value
        /// and then increments it, wrapping from 255 to 0 as a byte.
        /// </summary>
        public byte numeroMensagem { get; set; }

        public void Recebeu(byte numero)
        {
            // Replies with R00_03, echoing the number of the message that arrived.
            DriverCliente.MsgEnvioSenior = new R00_03RecebidaAceita(numero);
            DriverCliente.EnviarPacote();
        }

        public void Processou(byte numero)
        {
            try
            {
                // Send failures are only logged, so the caller never sees them.
                M00_00Ack ack = new M00_00Ack(numero);
                DriverCliente.MsgEnvioSenior = ack;
                DriverCliente.EnviarPacote();
            }
            catch (Exception ex)
            {
                Utils.LogError(ex);
            }
        }

        public void EnviarNack(byte retorno, string descricao, byte numero)
        {
            // Build and send run inside a critical region; there is no try/catch, so unlike
            // Processou an exception reaches the caller.
            Thread.BeginCriticalRegion();
            M00_01Nack nack = new M00_01Nack(retorno, numero, descricao);
            DriverCliente.MsgEnvioSenior = nack;
            DriverCliente.EnviarPacote();
            Thread.EndCriticalRegion();
        }
        public static Manager GetInstance()
        {
            if (instance == null)
            {
                // Created on the first call; later calls return the same object.
                instance = new Manager();
            }

            return instance;
        }
        public bool ConectarDriver(int projeto)
        {
            // Settings are reloaded on each connect and handed to SeniorRonda, so its timer starts
            // with the configured interval before the connection opens.
            regs = RegistroDriverFace.AcessaRegistro.VerificaRegistro("Brimeno");
            seniorRonda.Sync(regs);

            Utils.LogInfo("-----------------------------------------------");
            Utils.LogInfo("Iniciando o Driver Facial Brimeno Senior XT - Versão: " + Assembly.GetExecutingAssembly().GetName().Version?.ToString());
            // The driver code is converted to a 16-bit integer, so a value outside the Int16 range
            // throws here; a certificate that cannot be read is passed as null.
            return DriverCliente.Conectar(regs.IpServidorSenior, regs.PortaServidorSenior, Convert.ToInt16(regs.CodigoDriverSenior), Utils.getCertificado(regs.CaminhoCertificado));
        }
        public bool ReconectarDriver(int projeto)
        {   
            regs = RegistroDriverFace.AcessaRegistro.VerificaRegistro("Brimeno");

            Utils.LogInfo("-----------------------------------------------");
            Utils.LogInfo("Reiniciando o Driver Facial Brimeno Senior XT - Versão: " + Assembly.GetExecutingAssembly().GetName().Version?.ToString());
            // After a 30-second wait the whole process ends with exit code 0, so callers never
            // receive the false result.
            Thread.Sleep(30000);
            Environment.Exit(0);
            return false;
        }
        public void StartDriverRep(List<PersonRonda> people)
        {
            // Replaces the list that the sync timer compares against; while it is empty, no sync
            // finds a person to update.
            seniorRonda.persons = people;
        }
        public byte[] SearchPhoto(string idPerson)
        {
            return seniorRonda.SearchPhoto(idPerson);
        }

        public byte NotificarEvento(int dispositivo, int gmt, Byte evento)

        {
            // The number is captured before the post-increment below, so the return value is the
            // number actually sent. Example: with numeroMensagem at 7, the message goes out as 7,
            // the property becomes 8 and 7 is returned.
            byte numero = numeroMensagem;
            try
            {
                NotificaEvento notificaEvento = new NotificaEvento();
                // The timestamp is the current UTC time; the gmt offset travels separately, cast
                // to a short.
                notificaEvento.Data = DateTime.Now.ToUniversalTime();
                notificaEvento.Dispositivo = dispositivo;
                notificaEvento.Gmt = (short)gmt;
                notificaEvento.Online = 1;
                notificaEvento.TipoEvento = evento;

                // If building the event above throws, the increment never happens and the next
                // call reuses the same number.
                DriverCliente.MsgEnvioSenior = new M03_04NotificaEvento(numeroMensagem++, notificaEvento);
                DriverCliente.EnviarPacote();
                Utils.LogInfo(string.Format("Número da mensagem {0} Msg Inner Notificou Evento M03_04 Inner {1}  ", numero, dispositivo));
            }
            catch (Exception ex)
            {
                // Errors are logged, and the captured number is still returned even when sending
                // failed.
                Utils.LogError(ex);
            }

            return numero;
        }
    }

    /// <summary>
    /// Keeps the local person list in step with the Ronda service on a timer and fetches single
    /// photos on demand.
    /// </summary>
    public class SeniorRonda
    {
        RegistroConf reg = new RegistroConf();
        DriverFaceBrimeno.Service.CommunicationHTTPSeniorRonda commRonda;
        internal List<Entity.PersonRonda> persons = new List<PersonRonda>();
        System.Timers.Timer timer;
        
        internal void Sync(RegistroConf record)
        {
            this.reg = record;
            commRonda = new Service.CommunicationHTTPSeniorRonda(record);
            // The interval setting is in seconds: 60 gives 60000 ms. System.Timers.Timer repeats
            // by default, so CallDatesPhotos runs every interval on a thread-pool thread.
            timer = new System.Timers.Timer(record.IntervaloSincronizacaoRonda * 1000);
            timer.Elapsed += CallDatesPhotos;
            timer.Start();
        }


        /// <summary>
        /// Runs as async void from the timer, so the catch below is the only place failures from
        /// the fetch or the comparison are handled.
        /// </summary>
        private async void CallDatesPhotos(object? sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                var lstPessoas = await commRonda.ListPersons();
                var lstUpdatePersons = new List<PersonRonda>();
                var lstNowPersons = new List<PersonRonda>();
                foreach (var person in lstPessoas)
                {
                    if (person != null)
                    {
                        // Remote entries whose idtPes is not in the local list are ignored; only
                        // known people are compared.
                        int indiceLocal = persons.FindIndex(p => p.idtPes == person.idtPes);
                        if (indiceLocal > -1)
                        {
                            // lstNowPersons gets the remote object, while lstUpdatePersons gets
                            // the local one after its photo date is copied over. Example: local
                            // A(d1), B(d2) and remote A(d1), B(d3), C give now = [A, B] and update
                            // = [B with d3].
                            lstNowPersons.Add(person);
                            if (person.dataFoto != persons[indiceLocal].dataFoto)
                            {
                                persons[indiceLocal].dataFoto = person.dataFoto;
                                lstUpdatePersons.Add(persons[indiceLocal]);
                            }
                        }
                    }
                }
                // Registration is requested only when at least one photo date changed.
                if(lstUpdatePersons.Count > 0)
                    Manager.GetInstance().createEvent.RegisterUsersRep(lstUpdatePersons, lstNowPersons);
            }
            catch (Exception ex)
            {
                Utils.LogError("ERRO no processo de recebimento de lista e foto dos usuários. ex: " + ex);
            }

            // This call sits outside the try, so the read event is raised after every tick,
            // including failed ones.
            Manager.GetInstance().createEvent.ReadUsersRep();
        }

        public byte[] SearchPhoto(string idPerson)
        {
            try{
                // Blocks the caller until the HTTP call finishes; commRonda exists only after
                // Sync, so an earlier call throws a NullReferenceException that this catch does
                // not handle.
                byte[] image = commRonda.SearchPhoto(idPerson).GetAwaiter().GetResult();
                if(image == null)
                    Utils.LogInfo($"Usuário [id: {idPerson}] não possui biometria facial cadastrada.");
                return image;
            }
            catch(System.Threading.Tasks.TaskCanceledException ex)
            {
                
                // A cancelled request gives null, the same result as a missing photo.
                return null;
            }
        }
    }
}
