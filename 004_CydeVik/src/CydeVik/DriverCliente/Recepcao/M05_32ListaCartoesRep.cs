/*
 * Decodes an employee list for a device. FormarRetorno queues a copy of the message on the thread
 * pool. The worker reads an overwrite flag, the device code and a count, then builds that many
 * Empregado records. After them it reads an optional responsible CPF and a trailing run of
 * per-person CPF records, which are matched to the employees by person id. The finished list goes
 * to Driver.RaiseM05_32ListaListaCartoesEmpregadoRep.
 */
namespace CydeVik.DriverCliente.Recepcao
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Threading;

    using CydeVik.Entidades;
    using CydeVik.LOG;
    
    public class M05_32ListaCartoesRep : MsgRespostaSenior
    {
        public M05_32ListaCartoesRep()
        {
            RespondeMensagemRecebida = true;
        }

        public override void FormarRetorno()
        {
            try
            {
                M05_32ListaCartoesRep objeto = new M05_32ListaCartoesRep();
                objeto.Conteudo = this.Conteudo;
                objeto.Numero = this.Numero;
                objeto.BufferOriginal = this.BufferOriginal;
                objeto.TamanhoCabecalho = this.TamanhoCabecalho;
                objeto.Mensagem = this.Mensagem;
                objeto.TamanhoMensagem = this.TamanhoMensagem;

                ThreadPool.QueueUserWorkItem(ExecutarThread, objeto);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        private void ExecutarThread(object o)
        {
            try
            {
                Thread.Sleep(1);
                M05_32ListaCartoesRep obj = (M05_32ListaCartoesRep)o;
                byte numero = obj.Numero;
                byte[] Conteudo = new byte[obj.Conteudo.Length];
                Array.Copy(obj.Conteudo, Conteudo, obj.Conteudo.Length);
                List<Empregado> listaEmpRep = new();
                // Any nonzero first byte makes sobreEscreve true; the fixed header is 1 + 4 + 4 =
                // 9 bytes.
                bool sobreEscreve = Convert.ToBoolean(DeslocaArrayBytesNumeros(ref Conteudo, 1)[0]);
                int dispositivo = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref Conteudo, 4), 0);
                int tamanhoLista = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref Conteudo, 4), 0);
                // Obtendo os primeiros dados 
                for (int i = 0; i < tamanhoLista; i++)
                {
                    // The two-argument Empregado constructor reads its record from Conteudo by
                    // reference, so the trailing data starts right after the last employee.
                    listaEmpRep.Add(new Empregado(ref Conteudo, true));
                    Thread.Sleep(1);
                }

                // The responsible CPF is only written to the console, not passed on; it is skipped
                // when fewer than 11 bytes remain.
                if(Conteudo.Length >= 11)
                {
                    string CpfResponsavel = System.Text.Encoding.Default.GetString(DeslocaArrayBytes(ref Conteudo, 11));
                    Console.WriteLine("CPF RESP: " + CpfResponsavel);
                }

                if (Conteudo.Length >= 4)
                {
                    //DO WHILE COM AS DEMAIS PESSOAS - pois 23 so da 1, os demais precisam de 24                
                    int processadoraId = 0;
                    // Each trailing record is 4 + 23 + 12 = 39 bytes: an id, a person id and a
                    // CPF. The loop stops after an id of zero or less, or once four bytes or fewer
                    // remain; for example, two records followed by a zero id end the loop on its
                    // third read.
                    do
                    {
                        processadoraId = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref Conteudo, 4), 0);
                        if (processadoraId > 0)
                        {
                            string PersonId = System.Text.Encoding.Default.GetString(DeslocaArrayBytes(ref Conteudo, 23));
                            string cpfPessoa = System.Text.Encoding.Default.GetString(DeslocaArrayBytes(ref Conteudo, 12));
                            // Matching uses exact string equality, including any padding in the
                            // 23-byte field; unmatched records are dropped, and Find updates only
                            // the first employee with that id.
                            var emp = listaEmpRep.Find(a => a.Pessoa == PersonId);
                            if(emp != null)
                            {
                                emp.CPFPessoa = cpfPessoa;
                            }
                        }

                    } while (processadoraId > 0 && Conteudo.Length > 4);
                }
       
                Driver.RaiseM05_32ListaListaCartoesEmpregadoRep(numero, sobreEscreve, dispositivo, listaEmpRep);

            }
            catch (Exception e)
            {
                LOGManager.GetInstance().GravaLogException(new Exception("M05_32ListaCartoesRep -> " + e.Message));
            }
        }
    }
}
