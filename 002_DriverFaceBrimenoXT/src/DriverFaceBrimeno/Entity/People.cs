/*
 * JSON envelope whose listaPessoas holds the Ronda person list.
 */
namespace DriverFaceBrimeno.Entity
{
    internal class People
    {
        public List<PersonRonda> listaPessoas {get; set; }

        public People()
        {

        }
    }
}
