using DriverFaceService.Facial.BI.Entidade;

namespace DriverFaceService.Facial.Comando
{
    /// <summary>
    /// setuserinfo de um comando de cadastro: com foto (como EnviarFoto) ou somente o cartão
    /// </summary>
    public class EnviarUsuario : EnviarFoto
    {
        public override T MontarComando<T>(object o)
        {
            DriverFaceCadastro dado = (DriverFaceCadastro)o;
            base.MontarComando<T>(new Usuario() { id = dado.IdUsuario, nome = dado.Nome, admin = dado.Admin, foto = dado.TemFoto ? dado.foto : null });
            if (!dado.TemFoto)
            {
                backupnum = (int)Enums.BackupNum.Cartao;
                record = dado.Cartao;
            }
            return (T)(object)this;
        }
    }
}
