/*
 * Record of a user as stored on a reader. Prepare fills it from a RetornoUsuario reply and the
 * LeitorFacial, then returns this so it can be chained.
 */
using DriverFaceService.Facial.Comando;
using DriverFaceService.Servico;
using DriverFaceService.Servico.BI.Entidade;
using System;

namespace DriverFaceService.Servico.BI.Entidade
{
    public class FacesEquipamento
    {
        public int IdFaceEquipamento { get; set; }
        public long IdLeitorFacial { get; set; }
        public long IdUsuario { get; set; }
        public string Cartao { get; set; }
        public string Nome { get; set; }
        public bool Admin { get; set; }
        public string Senha { get; set; }
        public byte[] BiometriaFacial { get; set; }
        public string MacOrigemProcesso { get; set; }
        public bool Selecionado { get; set; }
        public bool TemCartao { get; set; }
        public bool TemFace { get; set; }



        public FacesEquipamento Prepare(RetornoUsuario retornoUsuario, LeitorFacial leitor)
        {

            // The card number goes through Utils.ConvertWg10toWg26; TemCartao is true only when
            // that returns a non-empty string.
            Cartao = Utils.ConvertWg10toWg26(retornoUsuario?.card.ToString());

            TemCartao = Cartao != null && Cartao.Length > 0;

            // True only when faceflag is exactly 1.
            TemFace = retornoUsuario?.faceflag == 1;

            IdLeitorFacial = leitor.Id;

            IdUsuario = retornoUsuario.enrollid;

            // Null when the reader has no current process.
            MacOrigemProcesso = leitor.ProcessoAtual?.MacOrigemProcesso;

            // Admin is compared as text, so only a value whose string form is "1" counts.
            Admin = retornoUsuario.admin.ToString().Equals("1");

            Nome = retornoUsuario.name;

            return this;
        }
    }
}
