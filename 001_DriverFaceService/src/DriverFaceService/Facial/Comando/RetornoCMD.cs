/*
 * Adds no members: it serializes the same ret, result and cloudtime as RespostaComando.
 */
namespace DriverFaceService.Facial.Comando
{
    public class RetornoCMD : RespostaComando
    {
    }
}
