/*
 * Parses incoming protocol frames and hands their contents to DriverCliente through its Raise
 * methods. MsgRespostaSenior.Tratar splits the common header into Numero, TamanhoCabecalho and
 * Conteudo. It also provides two helpers that cut leading bytes off a buffer, one reversed for
 * numbers and one as-is for text. Each subclass's FormarRetorno copies these fields into a new
 * instance and queues its ExecutarThread on the thread pool. That method parses a private copy of
 * Conteudo with the helpers and raises the matching driver event. Most workers log parse errors
 * instead of rethrowing, so a bad frame raises no event, while R01_01DriverAutenticado raises from
 * a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CydeVik.Entidades;

namespace CydeVik.DriverCliente.Recepcao
{
    public abstract class MsgRespostaSenior
    {
        private byte[] mensagem;
        private int tamanhoMensagem;
        private byte numero;
        private short tamanhoCabecalho;
        private byte[] conteudo;
        /// <summary>
        /// Each ExecutarThread calls its Raise method through this instance's Driver, because the
        /// queued copies never receive one.
        /// </summary>
        private DriverCliente driver;

        public byte[] BufferOriginal { get; set; }

        public byte[] Mensagem
        {
            get { return mensagem; }
            set { mensagem = value; }
        }
        public int TamanhoMensagem
        {
            get { return tamanhoMensagem; }
            set { tamanhoMensagem = value; }
        }
        public byte Numero
        {
            get { return numero; }
            set { numero = value; }
        }
        public short TamanhoCabecalho
        {
            get { return tamanhoCabecalho; }
            set { tamanhoCabecalho = value; }
        }
        public byte[] Conteudo
        {
            get { return conteudo; }
            set { conteudo = value; }
        }
        public DriverCliente Driver
        {
            get { return driver; }
            set { driver = value; }
        }

        public bool RespondeMensagemRecebida { get; set; }

        public void Tratar(byte[] mensagem)
        {
            try
            {
                // The untouched frame is stored before parsing. The parameter is then reassigned
                // by each shift, which leaves the stored array whole.
                this.mensagem = mensagem;
                // The header is a four-byte length, a one-byte Numero, two skipped single bytes,
                // then a two-byte header size; the rest is Conteudo. E.g. 0x00 0x00 0x00 0x10,
                // 0x07, two bytes, 0x00 0x06 gives TamanhoMensagem 16, Numero 7 and
                // TamanhoCabecalho 6. A frame shorter than nine bytes throws; the error is logged
                // and rethrown.
                tamanhoMensagem = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref mensagem, 4), 0);
                numero = DeslocaArrayBytesNumeros(ref mensagem, 1)[0];
                DeslocaArrayBytesNumeros(ref mensagem, 1);
                DeslocaArrayBytesNumeros(ref mensagem, 1);
                tamanhoCabecalho = BitConverter.ToInt16(DeslocaArrayBytesNumeros(ref mensagem, 2), 0);
                // Conteudo is whatever remains after the nine header bytes; TamanhoCabecalho is
                // stored but no bytes are skipped by it.
                conteudo = mensagem;
            }
            catch(Exception ex)
            {
                LOG.LOGManager.GetInstance().GravaLogException(new Exception("MsgRespostaSenior -> " + ex.Message));
                throw ex;
            }
        }

        public abstract void FormarRetorno();

        /// <summary>
        /// Splits off the first deslocamento bytes, reversed, and replaces the caller's array with
        /// a new copy of the remainder; the input array object is not modified. Reversal turns a
        /// most-significant-first field into the order BitConverter expects on a little-endian
        /// host: 00 00 01 2C with 4 returns 2C 01 00 00, which ToInt32 reads as 300. Zero returns
        /// an empty array. A null array or a count beyond the remaining length throws
        /// ArgumentOutOfRangeException, which is logged and rethrown.
        /// </summary>
        public byte[] DeslocaArrayBytesNumeros(ref byte[] array, int deslocamento)
        {
            try
            {
                if (array == null || deslocamento < 0 || deslocamento > array.Length)
                    throw new ArgumentOutOfRangeException(nameof(deslocamento));
                byte[] destinoNumero = new byte[deslocamento];
                System.Buffer.BlockCopy(array, 0, destinoNumero, 0, destinoNumero.Length);
                Array.Reverse(destinoNumero);
                byte[] destinoArray = new byte[array.Length - deslocamento];
                System.Buffer.BlockCopy(array, deslocamento, destinoArray, 0, array.Length - deslocamento);
                array = destinoArray;
                return destinoNumero;
            }
            catch (Exception ex)
            {
                LOG.LOGManager.GetInstance().GravaLogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Works the same way as DeslocaArrayBytesNumeros but without reversal, for text and other
        /// raw byte runs.
        /// </summary>
        public byte[] DeslocaArrayBytes(ref byte[] array, int deslocamento)
        {
            try
            {
                if (array == null || deslocamento < 0 || deslocamento > array.Length)
                    throw new ArgumentOutOfRangeException(nameof(deslocamento));
                byte[] destinoNumero = new byte[deslocamento];
                System.Buffer.BlockCopy(array, 0, destinoNumero, 0, destinoNumero.Length);
                byte[] destinoArray = new byte[array.Length - deslocamento];
                System.Buffer.BlockCopy(array, deslocamento, destinoArray, 0, array.Length - deslocamento);
                array = destinoArray;
                return destinoNumero;
            }
            catch (Exception ex)
            {
                LOG.LOGManager.GetInstance().GravaLogException(ex);
                throw;
            }
        }
    }

    public class R00_00Ack : MsgRespostaSenior
    {
        #region Funções

        public override void FormarRetorno()
        {
            try
            {
                // The copy holds the current field values for the pool thread. If this instance
                // parses another frame, Tratar assigns new arrays, so the copy's references keep
                // the earlier ones. Driver is not copied.
                R00_00Ack cp_retorno = new R00_00Ack();
                cp_retorno.Conteudo = this.Conteudo;
                cp_retorno.Numero = this.Numero;
                cp_retorno.BufferOriginal = this.BufferOriginal;
                cp_retorno.TamanhoCabecalho = this.TamanhoCabecalho;
                cp_retorno.Mensagem = this.Mensagem;
                cp_retorno.TamanhoMensagem = this.TamanhoMensagem;

                // The caller returns without waiting for the event handlers. ExecutarThread runs
                // bound to this instance, with the copy as its argument.
                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(ExecutarThread), cp_retorno);
            }
            catch (Exception ex)
            {
                LOG.LOGManager.GetInstance().GravaLogException(new Exception("R00_00Ack -> " + ex.Message));
                throw ex;
            }

        }

        private void ExecutarThread(object o)
        {
            try
            {
                // Numero comes from the copy and Driver from this instance.
                byte numeroResposta = ((R00_00Ack)o).Numero;
                Driver.RaiseR00_00Ack(numeroResposta);
            }
            catch (Exception ex)
            {
                LOG.LOGManager.GetInstance().GravaLogException(new Exception("R00_00Ack -> " + ex.Message));
            }
        }

        #endregion
    }
    public class R00_01Nack : MsgRespostaSenior
    {
        #region Funções

        public override void FormarRetorno()
        {
            try
            {
                R00_01Nack cp_retorno = new R00_01Nack();
                cp_retorno.Conteudo = this.Conteudo;
                cp_retorno.Numero = this.Numero;
                cp_retorno.BufferOriginal = this.BufferOriginal;
                cp_retorno.TamanhoCabecalho = this.TamanhoCabecalho;
                cp_retorno.Mensagem = this.Mensagem;
                cp_retorno.TamanhoMensagem = this.TamanhoMensagem;

                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(ExecutarThread), cp_retorno);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        private void ExecutarThread(object o)
        {
            try
            {
                System.Threading.Thread.Sleep(1);
                R00_01Nack cp_retorno = (R00_01Nack)o;
                byte numeroResposta = cp_retorno.Numero;

                byte[] newdata = new byte[cp_retorno.Conteudo.Length];
                Array.Copy(cp_retorno.Conteudo, newdata, cp_retorno.Conteudo.Length);

                byte retorno = 0;
                // Reads back the layout M00_01Nack writes: a two-byte text length, the text, then
                // one Retorno byte. E.g. 00 04 'e' 'r' 'r' 'o' 02 yields the text "erro" and
                // retorno 2. A negative length, or one longer than the remaining bytes, throws,
                // and the event is not raised.
                short tamanhoTexto = BitConverter.ToInt16(DeslocaArrayBytesNumeros(ref newdata, 2), 0);
                string textoRetorno = Encoding.Default.GetString(DeslocaArrayBytes(ref newdata, tamanhoTexto));
                // Retorno is optional; with no byte left it stays 0.
                if (newdata.Length != 0)
                {
                    retorno = DeslocaArrayBytesNumeros(ref newdata, 1)[0];
                }

                Driver.RaiseR00_01Nack(numeroResposta, retorno, textoRetorno);


            }
            catch (Exception ex)
            {
                LOG.LOGManager.GetInstance().GravaLogException(new Exception("R00_01Nack -> " + ex.Message));
            }
        }
        #endregion
    }
    public class R00_04ListaDispositivos : MsgRespostaSenior
    {
        /// <summary>
        /// Holds the top-level manager devices; devices of other categories are nested in their
        /// manager's DispositivoFilho instead.
        /// </summary>
        List<DispositivoGerenciador> ListaDispositivos;

        List<TecnologiaBioDispositivo> ListatecnologiasBio;

        /// <summary>
        /// Created with the instance, unlike the two lists above, which ExecutarThread creates on
        /// the copy before parsing.
        /// </summary>
        List<Acionamento> listaAcionamento = new List<Acionamento>();

        /// <summary>
        /// Codigo through Categoria are refilled for each device by tratarDispositivo before the
        /// object is handed to PreencherCabecalho.
        /// </summary>
        public int Codigo { get; set; }

        public int CodigoGerenciador { get; set; }

        public string Descricao { get; set; }

        public Utils.CategoriaDispositivo Categoria { get; set; }

        #region Funções

        public override void FormarRetorno()
        {
            try
            {
                R00_04ListaDispositivos cp_retorno = new R00_04ListaDispositivos();
                cp_retorno.Conteudo = this.Conteudo;
                cp_retorno.Numero = this.Numero;
                cp_retorno.BufferOriginal = this.BufferOriginal;
                cp_retorno.TamanhoCabecalho = this.TamanhoCabecalho;
                cp_retorno.Mensagem = this.Mensagem;
                cp_retorno.TamanhoMensagem = this.TamanhoMensagem;

                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(ExecutarThread), cp_retorno);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        private void ExecutarThread(object o)
        {
            try
            {
                System.Threading.Thread.Sleep(1);
                R00_04ListaDispositivos cp_retorno = (R00_04ListaDispositivos)o;
                byte numeroResposta = cp_retorno.Numero;

                byte[] newdata = new byte[cp_retorno.Conteudo.Length];
                Array.Copy(cp_retorno.Conteudo, newdata, cp_retorno.Conteudo.Length);

                cp_retorno.ListaDispositivos = new List<DispositivoGerenciador>();
                cp_retorno.ListatecnologiasBio = new List<TecnologiaBioDispositivo>();
                // The body is read in this fixed order, each step consuming its bytes from
                // newdata: technologies, then devices, then actuations. A failure in the first two
                // skips the event. CarregarAcionamentos logs its own failures, so the event may
                // then carry a partial actuation list.
                CarregarTecnologias(ref newdata, cp_retorno);
                CarregarDispositivos(ref newdata, cp_retorno);
                CarregarAcionamentos(ref newdata, cp_retorno);
                Driver.RaiseR00_04InserirDispositivos(numeroResposta, cp_retorno.ListatecnologiasBio, cp_retorno.ListaDispositivos, cp_retorno.listaAcionamento);
            }
            catch (Exception ex)
            {
                LOG.LOGManager.GetInstance().GravaLogException(new Exception("R00_04ListaDispositivos -> " + ex.Message));
            }
        }

        private void CarregarAcionamentos(ref byte[] array, R00_04ListaDispositivos obj)
        {
            try
            {
                // A one-byte count allows at most 255 actuations; each Acionamento constructor
                // consumes its own bytes from the array.
                int quantidadeAcionamentos = Convert.ToInt32(DeslocaArrayBytesNumeros(ref array, 1)[0]);
                for (int i = 0; i < quantidadeAcionamentos; i++)
                {
                    obj.listaAcionamento.Add(new Acionamento(ref array));
                }
            }
            catch(Exception ex)
            {
                LOG.LOGManager.GetInstance().GravaLogException(new Exception("R00_04ListaDispositivos -> CarregarAcionamentos -> " + ex.Message));
            }
        }

        private void CarregarTecnologias(ref byte[] array, R00_04ListaDispositivos obj)
        {
            // A one-byte count of technology records, each consumed by the
            // TecnologiaBioDispositivo constructor.
            int tamanhoArray = DeslocaArrayBytesNumeros(ref array, 1)[0];
            for (int i = 0; i < tamanhoArray; i++)
            {
                obj.ListatecnologiasBio.Add(new TecnologiaBioDispositivo(ref array));
            }
        }

        private void CarregarDispositivos(ref byte[] array, R00_04ListaDispositivos obj)
        {
            // Two-byte count. Each device starts with the common fields read by tratarDispositivo,
            // followed by bytes that PreencherCabecalho and TratarDispositivo consume.
            short qtdDevices = BitConverter.ToInt16(DeslocaArrayBytesNumeros(ref array, 2), 0);
            for (int i = 0; i < qtdDevices; i++)
            {
                tratarDispositivo(ref array, obj);
                // The category just read selects the Dispositivo handler from
                // Utils.GetDispositivo.
                Dispositivo dev = Utils.GetDispositivo()[obj.Categoria];
                dev.PreencherCabecalho(obj, ref array);
                dev.TratarDispositivo(ref array);
                // A manager must appear before its children. If a child's CodigoGerenciador
                // matches no listed DeviceId, Find returns null and the resulting exception
                // abandons the whole list and the event.
                if (dev.Categoria == Utils.CategoriaDispositivo.DispositivoGerenciador)
                {
                    obj.ListaDispositivos.Add((DispositivoGerenciador)dev);
                }
                else
                {
                    obj.ListaDispositivos.Find(a => a.DeviceId == dev.CodigoGerenciador).DispositivoFilho.Add(dev);
                }
                System.Threading.Thread.Sleep(2);
            }
        }

        private void tratarDispositivo(ref byte[] array, R00_04ListaDispositivos obj)
        {
            // The common device header is a four-byte Codigo, a four-byte CodigoGerenciador, a
            // length-prefixed Descricao and a one-byte Categoria.
            obj.Codigo = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref array, 4), 0);
            obj.CodigoGerenciador = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref array, 4), 0);
            // The inner call runs first and consumes the one-byte length. Because array is passed
            // by ref, DeslocaArrayBytes then reads the already-shifted buffer, so 03 'A' 'B' 'C'
            // gives "ABC". Descriptions are limited to 255 bytes.
            obj.Descricao = Encoding.Default.GetString(DeslocaArrayBytes(ref array, DeslocaArrayBytesNumeros(ref array, 1)[0]));
            obj.Categoria = (Utils.CategoriaDispositivo)DeslocaArrayBytesNumeros(ref array, 1)[0];
        }

        #endregion
    }

    public class R00_06ComandoDesconhecido : MsgRespostaSenior
    {
        #region Funções

        public override void FormarRetorno()
        {
            try
            {
                R00_06ComandoDesconhecido cp_retorno = new R00_06ComandoDesconhecido();
                cp_retorno.Conteudo = this.Conteudo;
                cp_retorno.Numero = this.Numero;
                cp_retorno.BufferOriginal = this.BufferOriginal;
                cp_retorno.TamanhoCabecalho = this.TamanhoCabecalho;
                cp_retorno.Mensagem = this.Mensagem;
                cp_retorno.TamanhoMensagem = this.TamanhoMensagem;

                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(ExecutarThread), cp_retorno);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        private void ExecutarThread(object o)
        {
            try
            {
                System.Threading.Thread.Sleep(1);
                byte numeroResposta = ((R00_06ComandoDesconhecido)o).Numero;
                // Passes this instance's Mensagem, the whole frame as received including its
                // header, not only Conteudo.
                Driver.RaiseR00_06ComandoDesconhecido(numeroResposta, Mensagem);
            }
            catch (Exception ex)
            {
                LOG.LOGManager.GetInstance().GravaLogException(new Exception("R00_06ComandoDesconhecido -> " + ex.Message));
            }
        }
        #endregion
    }

    public class R01_01DriverAutenticado : MsgRespostaSenior
    {
        public R01_01DriverAutenticado() : base() { }

        public override void FormarRetorno()
        {
            try
            {
                R01_01DriverAutenticado cp_retorno = new R01_01DriverAutenticado();
                cp_retorno.Conteudo = this.Conteudo;
                cp_retorno.Numero = this.Numero;
                cp_retorno.BufferOriginal = this.BufferOriginal;
                cp_retorno.TamanhoCabecalho = this.TamanhoCabecalho;
                cp_retorno.Mensagem = this.Mensagem;
                cp_retorno.TamanhoMensagem = this.TamanhoMensagem;

                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(ExecutarThread), cp_retorno);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        private void ExecutarThread(object o)
        {
            // These steps sit outside the try, so an exception here is not caught by this method.
            System.Threading.Thread.Sleep(1);
            R01_01DriverAutenticado cp_retorno = (R01_01DriverAutenticado)o;
            byte numeroResposta = cp_retorno.Numero;

            byte[] newdata = new byte[cp_retorno.Conteudo.Length];
            Array.Copy(cp_retorno.Conteudo, newdata, cp_retorno.Conteudo.Length);

            List<PropriedadesExtensiveis> listaPropriedades = new List<PropriedadesExtensiveis>();

            try
            {
                // A one-byte count of PropriedadesExtensiveis records, each reading its own bytes
                // from newdata.
                int quantidadePropriedades = DeslocaArrayBytesNumeros(ref newdata, 1)[0];
                for (int i = 0; i < quantidadePropriedades; i++)
                {
                    listaPropriedades.Add(new PropriedadesExtensiveis(ref newdata));
                }
            }
            catch (Exception ex)
            {
                LOG.LOGManager.GetInstance().GravaLogException(new Exception("R01_01DriverAutenticado -> " + ex.Message));
            }
            finally
            {
                // Raised from finally so the driver learns of the authentication even when a
                // property fails to parse. The list then holds only the properties read before the
                // error, possibly none.
                Driver.RaiseR01_01Autenticado(numeroResposta, listaPropriedades);
            }
        }
    }

    public class R02_02RespostaValidacao : MsgRespostaSenior
    {
        private readonly object balanceLock = new object();

        #region Funções

        public override void FormarRetorno()
        {
            try
            {
                R02_02RespostaValidacao cp_retorno = new R02_02RespostaValidacao();
                cp_retorno.Conteudo = this.Conteudo;
                cp_retorno.Numero = this.Numero;
                cp_retorno.BufferOriginal = this.BufferOriginal;
                cp_retorno.TamanhoCabecalho = this.TamanhoCabecalho;
                cp_retorno.Mensagem = this.Mensagem;
                cp_retorno.TamanhoMensagem = this.TamanhoMensagem;

                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(ExecutarThread), cp_retorno);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        private void ExecutarThread(object o)
        {
            try
            {
                R02_02RespostaValidacao cp_retorno = (R02_02RespostaValidacao)o;
                byte numeroResposta = cp_retorno.Numero;

                byte[] newdata = new byte[cp_retorno.Conteudo.Length];
                Array.Copy(cp_retorno.Conteudo, newdata, cp_retorno.Conteudo.Length);

                // RespostaAcesso reads the whole validation body from newdata.
                RespostaAcesso retorno = new RespostaAcesso(ref newdata);
                Driver.RaiseR02_02RespostaValidacaoAcesso(numeroResposta, retorno);
            }
            catch(Exception ex)
            {
                // A failure is logged twice, once as a frame outside the protocol and once with
                // the class name, and no event is raised.
                LOG.LOGManager.GetInstance().GravaLogException(new Exception("Mensagem fora do Protocolo VII da Senior \n\r" + ex.Message));
                LOG.LOGManager.GetInstance().GravaLogException(new Exception("R02_02RespostaValidacao -> " + ex.Message));
            }
        }

        #endregion
    }

    class R04_04RespostaDataHora : MsgRespostaSenior
    {
        #region Funções

        public override void FormarRetorno()
        {
            try
            {
                R04_04RespostaDataHora cp_retorno = new R04_04RespostaDataHora();
                cp_retorno.Conteudo = this.Conteudo;
                cp_retorno.Numero = this.Numero;
                cp_retorno.BufferOriginal = this.BufferOriginal;
                cp_retorno.TamanhoCabecalho = this.TamanhoCabecalho;
                cp_retorno.Mensagem = this.Mensagem;
                cp_retorno.TamanhoMensagem = this.TamanhoMensagem;

                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(ExecutarThread), cp_retorno);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        private void ExecutarThread(object o)
        {
            try
            {
                R04_04RespostaDataHora cp_retorno = (R04_04RespostaDataHora)o;
                byte numeroResposta = cp_retorno.Numero;

                byte[] newdata = new byte[cp_retorno.Conteudo.Length];
                Array.Copy(cp_retorno.Conteudo, newdata, cp_retorno.Conteudo.Length);
                
                // The body is a four-byte number that Utils.ConverterNumeroParaData turns into a
                // DateTime.
                DateTime dataHora = Utils.ConverterNumeroParaData(BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref newdata, 4), 0));

                Driver.RaiseR04_04RespostaDataHora(numeroResposta, dataHora);
            }
            catch (Exception ex)
            {
                LOG.LOGManager.GetInstance().GravaLogException(new Exception("R04_04RespostaDataHora -> " + ex.Message));
            }
        }
        #endregion
    }

    public class R05_16RespostaRequisicaoBio : MsgRespostaSenior
    {
        #region Funções

        public override void FormarRetorno()
        {
            try
            {
                R05_16RespostaRequisicaoBio cp_retorno = new R05_16RespostaRequisicaoBio();
                cp_retorno.Conteudo = this.Conteudo;
                cp_retorno.Numero = this.Numero;
                cp_retorno.BufferOriginal = this.BufferOriginal;
                cp_retorno.TamanhoCabecalho = this.TamanhoCabecalho;
                cp_retorno.Mensagem = this.Mensagem;
                cp_retorno.TamanhoMensagem = this.TamanhoMensagem;

                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(ExecutarThread), cp_retorno);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        private void ExecutarThread(object o)
        {
            try
            {
                R05_16RespostaRequisicaoBio cp_retorno = (R05_16RespostaRequisicaoBio)o;
                byte numeroResposta = cp_retorno.Numero;

                byte[] newdata = new byte[cp_retorno.Conteudo.Length];
                Array.Copy(cp_retorno.Conteudo, newdata, cp_retorno.Conteudo.Length);

                List<PessoasBio> lista = new List<PessoasBio>();

                // A four-byte count of PessoasBio records, each consuming its own bytes. If
                // reading fails partway, the whole list is dropped and no event is raised.
                int empregados = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref newdata, 4), 0);
                for (int i = 0; i < empregados; i++)
                {
                    lista.Add(new PessoasBio(ref newdata));
                }


                Driver.RaiseR05_16RespostaRequisicaoBio(numeroResposta, lista);
            }
            catch (Exception ex)
            {
                LOG.LOGManager.GetInstance().GravaLogException(new Exception("R05_16RespostaRequisicaoBio -> " + ex.Message));
            }
        }

        #endregion
    }
}
