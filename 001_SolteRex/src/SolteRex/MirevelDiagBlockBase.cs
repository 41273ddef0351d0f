using System.Xml.Serialization;
using SolteRex;

namespace SolteRex
{
    //===========================================================================
    /// <summary>
    /// Класс, инкапсулирующий сервисные блоки телеметрии.
    /// </summary>
    public abstract class MirevelDiagBlockBase : IMarshalBuffer
    {
        /// <summary>Базовая команда телеметрии.</summary>
        public const MsrvCommandCode BASE_COMMAND_CODE = MsrvCommandCode.MSRV_CMD_DIAG;
        //- PROPERTIES --------------------------------------------------------
        MirevelDiagBlockTyp _typ;                     
        MsrvCommandDiagCode _code;                  
        string _desc;
        //- INTERFACE FUNCTIONS -----------------------------------------------
        #region abstract protected abstract bool Write(byte[] buffer); //
        /// <summary>
        /// Получить данные в объект из буфера.
        /// </summary>
        /// <param name="buffer">Буфер с данными блока.</param>
        protected abstract bool Write(byte[] buffer);
        #endregion
        #region abstract protected abstract byte[] Read() //
        /// <summary>
        /// Отдать данные в буфер из объекта.
        /// </summary>
        /// <returns>Буфер с данными блока.</returns>
        protected abstract byte[] Read();
        #endregion
        //===========================================================================
        #region public MirevelDiagBlockTyp Typ //
        /// <summary>
        /// Тип сервисного блока телеметрии.
        /// </summary>
        public MirevelDiagBlockTyp Typ
        {
            get { return _typ; }
            set { _typ = value; }
        }
        #endregion
        #region public MsrvCommandDiagCode Code //
        /// <summary>
        /// Код команды для чтения сервисного блока телеметрии.
        /// Сейчас код команды чтения телеметрии и код типа блока совпадает.
        /// </summary>
        public MsrvCommandDiagCode Code
        {
            get { return _code; }
            set { _code = value; }
        }
        #endregion
        #region public string Desc //
        /// <summary>
        /// Расшифровка(описание) типа сервисного блока телеметрии.
        /// </summary>
        public string Desc
        {
            get { return _desc; }
            set { _desc = value; }
        }
        #endregion
        #region public bool IsReadAtLeastOnce //
        /// <summary>
        /// Был ли считан данный телеметрический блок хотя бы один раз.
        /// Если данный блок не проверять, его потом не будет в настройках.
        /// </summary>
        [XmlIgnore]
        public bool IsReadAtLeastOnce { get; set; }
        #endregion
        #region public int DiagPartialBlock //
        /// <summary>
        /// Номер текущего частичного сервисного блока.
        /// </summary>
        [XmlIgnore]
        public int DiagPartialBlock { get; set; }
        //---------------------------------------------------------------------------        
        #endregion
        //===========================================================================
        /// <summary>
        /// Конструктор базового сервисного блока телеметрии.
        /// </summary>
        /// <param name="typ">Тип сервисного блока телеметрии.</param>
        public MirevelDiagBlockBase(MirevelDiagBlockTyp typ)
        {
            _typ = typ;
            // Code and Desc come from MirevelDiagTable for typ. FromBuffer later replaces Code
            // with the value read from byte 0.
            _code = MirevelDiagTable.GetCode(typ);
            _desc = MirevelDiagTable.GetDesc(typ);
            IsReadAtLeastOnce = false;
            // Starts at -1, before any partial block has been set.
            DiagPartialBlock = -1;
        }
        //--------------------------------------------
        /// <summary>
        /// Отдать данные в буфер из объекта.
        /// </summary>
        /// <returns>Буфер с данными блока.</returns>
        public byte[] ToBuffer()
        {
            // Read may return null for a block with no payload to send. The result is then the
            // code byte alone.
            byte[] buffer = this.Read();

            if (buffer == null)
            {
                buffer = new byte[1];
            }
            else
            {
                buffer = Mem.Resize(buffer, 1);
            }

            // Byte 0 always carries Code. This is the same position FromBuffer reads the code
            // from.
            buffer[0] = (byte)this.Code;
            return buffer;
        }
        //--------------------------------------------
        /// <summary>
        /// Получить данные в объект из буфера.
        /// </summary>
        /// <param name="buffer">Буфер с данными блока.</param>
        public void FromBuffer(byte[] buffer)
        {
            // The buffer needs at least one byte, because byte 0 is the code. Only the bytes after
            // it reach Write, so a one-byte buffer hands Write an empty array.
            this.Code = (MsrvCommandDiagCode)buffer[0];
            buffer = (byte[])Mem.Clone(buffer, 1, buffer.Length - 1);
            this.Write(buffer);
            // This is set whatever Write returns.
            this.IsReadAtLeastOnce = true;
        }
        //--------------------------------------------
        /// <summary>
        /// Получить количество частичных телеметрических блоков.
        /// </summary>
        /// <returns>Количество частичных телеметрических блоков.</returns>
        public virtual int DiagGetPartialParts()
        {
            // By default there is one part and the block is fetched whole. Multi-part blocks
            // override this together with DiagGetPartialSize.
            return 1;
        }
        //--------------------------------------------
        /// <summary>
        /// Получить размер запрашиваемого частичного телеметрического блока.
        /// </summary>
        /// <returns>Размер запрашиваемого частичного телеметрического блока.</returns>
        public virtual int DiagGetPartialSize()
        {
            return 0;
        }
    }
}
