/*
 * Decodes an insert, update or delete of the device list. FormarRetorno queues a copy of the
 * message on the thread pool under a static lock. The worker reads an operation byte. For Excluir
 * it collects device ids and raises Driver.RaiseExcluirDispositivosM05_33. Otherwise
 * CarregarDispositivos decodes each device record and lets a category-specific Dispositivo read
 * the rest. It builds a tree of manager devices with their children, which goes to
 * Driver.RaiseM05_33AtualizarInserirDispositivos.
 */
namespace CydeVik.DriverCliente.Recepcao
{

    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Threading;

    using CydeVik.Entidades;
    using CydeVik.LOG;

    public class M05_33AtualizaListaDispositivo : MsgRespostaSenior
    {
        /// <summary>
        /// These four properties hold the common header of the record being decoded;
        /// tratarDispositivo overwrites them for every record, and PreencherCabecalho receives the
        /// instance and can read them.
        /// </summary>
        public int Codigo { get; set; }
        public int CodigoGerenciador { get; set; }
        public string Descricao { get; set; }
        public Utils.CategoriaDispositivo Categoria { get; set; }

        /// <summary>
        /// Static, so the copy-and-queue step runs one at a time across all instances; the decoding
        /// itself runs later on the pool thread, outside the lock.
        /// </summary>
        private static readonly object balanceLock = new object();

        /// <summary>
        /// Top-level manager devices, each holding its child devices in DispositivoFilho; the
        /// worker fills the list of the queued copy.
        /// </summary>
        List<DispositivoGerenciador> dispositivos = new List<DispositivoGerenciador>();

        public M05_33AtualizaListaDispositivo()
        {
            RespondeMensagemRecebida = true;
        }

        private void CarregarDispositivos(ref byte[] array, M05_33AtualizaListaDispositivo obj)
        {
            try
            {
                // A two-byte count allows up to 32767 devices per message; a count of zero or less
                // leaves the list empty.
                short qtdDispositivos = BitConverter.ToInt16(DeslocaArrayBytesNumeros(ref array, 2), 0);
               
                for (int i = 0; i < qtdDispositivos; i++)
                {
                    tratarDispositivo(ref array, obj);
                    // The category byte read by tratarDispositivo selects which Dispositivo
                    // decodes the rest of the record, so the header must be read before this
                    // lookup.
                    Dispositivo dispositivo = Utils.GetDispositivo()[obj.Categoria];
                    dispositivo.PreencherCabecalho(obj, ref array);
                    dispositivo.TratarDispositivo(ref array);

                    // A manager record replaces any earlier manager with the same DeviceId, so
                    // only the latest one is kept, and the replacement moves to the end of the
                    // list.
                    if (dispositivo.Categoria == Utils.CategoriaDispositivo.DispositivoGerenciador)
                    {
                        if (obj.dispositivos.Find(a => a.DeviceId == dispositivo.DeviceId) == null)
                        {
                            obj.dispositivos.Add((DispositivoGerenciador)dispositivo);
                        }
                        else
                        {
                            obj.dispositivos.Remove(obj.dispositivos.Find(a => a.DeviceId == dispositivo.DeviceId));
                            obj.dispositivos.Add((DispositivoGerenciador)dispositivo);
                            
                        }
                    }
                    else
                    {
                        // A child is attached to the manager whose DeviceId equals its
                        // CodigoGerenciador, so that manager must come earlier in the payload; a
                        // child whose manager is not yet listed is discarded, and a repeated child
                        // DeviceId replaces the earlier entry. Example: manager 10, then child 11
                        // of manager 10, then child 12 of manager 99, gives manager 10 holding
                        // only child 11.
                        if (obj.dispositivos.Find(a => a.DeviceId == dispositivo.CodigoGerenciador) != null)
                        {
                            if (obj.dispositivos.Find(a => a.DeviceId == dispositivo.CodigoGerenciador).DispositivoFilho.Find(a => a.DeviceId == dispositivo.DeviceId) == null)
                            {
                                obj.dispositivos.Find(a => a.DeviceId == dispositivo.CodigoGerenciador).DispositivoFilho.Add(dispositivo);
                            }
                            else
                            {
                                obj.dispositivos.Find(a => a.DeviceId == dispositivo.CodigoGerenciador).DispositivoFilho.Remove(obj.dispositivos.Find(a => a.DeviceId == dispositivo.CodigoGerenciador).DispositivoFilho.Find(a => a.DeviceId == dispositivo.DeviceId));
                                obj.dispositivos.Find(a => a.DeviceId == dispositivo.CodigoGerenciador).DispositivoFilho.Add(dispositivo);

                            }
                        }
                    }
                }
              
            }
            catch (Exception e)
            {
                LOGManager.GetInstance().GravaLogException(new Exception("ERRO M05_33AtualizaListaDispositivo - Carregar dispositivo" + e.Message));
                // The error is logged here with its own prefix and rethrown, so the catch in
                // ExecutarThread writes a second entry and no event is raised.
                throw e;
            }
        }

        private void tratarDispositivo(ref byte[] array, M05_33AtualizaListaDispositivo obj)
        {
            // Header layout: 4-byte code, 4-byte manager code, one length byte n, n bytes of
            // Encoding.Default description, then one category byte; 10 + n bytes in all, so a
            // 5-byte description makes 15.
            obj.Codigo = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref array, 4), 0);
            obj.CodigoGerenciador = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref array, 4), 0);
            Int32 tamDesc = DeslocaArrayBytesNumeros(ref array, 1)[0];
            obj.Descricao = System.Text.Encoding.Default.GetString(DeslocaArrayBytes(ref array, tamDesc));
            obj.Categoria = (Utils.CategoriaDispositivo)DeslocaArrayBytesNumeros(ref array, 1)[0];
        }
        public override void FormarRetorno()
        {
            try
            {
                lock (balanceLock)
                {

                    M05_33AtualizaListaDispositivo objeto = new M05_33AtualizaListaDispositivo();
                    objeto.Conteudo = this.Conteudo;
                    objeto.Numero = this.Numero;
                    objeto.BufferOriginal = this.BufferOriginal;
                    objeto.TamanhoCabecalho = this.TamanhoCabecalho;
                    objeto.Mensagem = this.Mensagem;
                    objeto.TamanhoMensagem = this.TamanhoMensagem;

                    ThreadPool.QueueUserWorkItem(ExecutarThread, objeto);
                }

            }
            catch (Exception e)
            {
                throw e;
            }
        }

        private void ExecutarThread(object o)
        {
            // The cast happens before the try so the catch can include obj.Mensagem in its log
            // entry.
            M05_33AtualizaListaDispositivo obj = (M05_33AtualizaListaDispositivo)o;

            try
            {
                
                Thread.Sleep(1);
               
                byte numero = obj.Numero;
                byte[] Conteudo = new byte[obj.Conteudo.Length];
                Array.Copy(obj.Conteudo, Conteudo, obj.Conteudo.Length);
                dispositivos = new List<DispositivoGerenciador>();
                byte operacao = DeslocaArrayBytes(ref Conteudo, 1)[0];

                // A delete carries a two-byte count and then one four-byte id per device; a count
                // of 2 means 2 + 2 × 4 = 10 bytes after the operation byte, and no device records
                // are decoded.
                if (operacao == (byte)Utils.Operacao.Excluir)
                {
                    var dispositivosExcluidos = new List<int>();
                    short qtdp = BitConverter.ToInt16(DeslocaArrayBytesNumeros(ref Conteudo, 2), 0);
                    for (int i = 0; i < qtdp; i++)
                    {
                        dispositivosExcluidos.Add(BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref Conteudo, 4), 0));
                        Thread.Sleep(1);
                    }
                    Driver.RaiseExcluirDispositivosM05_33(obj.Numero, dispositivosExcluidos);
                }
                else
                {
                    CarregarDispositivos(ref Conteudo, obj);
                    Driver.RaiseM05_33AtualizarInserirDispositivos(obj.Numero, obj.dispositivos);
                }


            }
            catch (Exception e)
            {
                LOGManager.GetInstance().GravaLogException(new Exception($"M05_33AtualizaListaDispositivo - Formar retorno: {obj.Mensagem.ToString()} -> " + e.Message));
            }
          
        }
    }
}
