/*
 * Ronda person record; matched by idtPes, and a changed dataFoto triggers resync.
 */
namespace DriverFaceBrimeno.Entity
{
    public class PersonRonda
    {
        public string idtPes { get; set; }
        public DateTime dataFoto { get; set; }
        public byte[] Photo { get; set; }
        public string name { get; set; }
        public string cartao {  get; set; }
    }
}
