/*
 * Abstract base for a device settings block that converts between its typed fields and a raw byte
 * image. Each subclass passes its DeviceBlockBaseTyp to the constructor, which looks up the read
 * and write command codes and the description in DeviceBlockBaseTable, and Size is looked up there
 * on every access. ToBuffer and FromBuffer wrap the subclass hooks OnRead and OnWrite and check or
 * adjust the image length against Size. Factory restores the version byte and hands the rest of
 * the reset to OnFactory. SetVerDevice stores the firmware version that IsVerKnown and IsVerBelow
 * test, and the XmlInclude list lets XmlSerializer handle the listed derived classes through a
 * base reference.
 */
using System;
using System.Xml.Serialization;

namespace SolteRex
{
    //===========================================================================
    [XmlInclude(typeof(DeviceBlockOutputs))]
    [XmlInclude(typeof(DeviceBlockPass))]
    [XmlInclude(typeof(DeviceBlockStrings))]
    [XmlInclude(typeof(DeviceBlockCalibr))]
    [XmlInclude(typeof(DeviceBlockDvn))]
    [XmlInclude(typeof(DeviceBlockPower))]
    [XmlInclude(typeof(DeviceBlockPlaylist))]
    [XmlInclude(typeof(DeviceBlockRs485))]
    [XmlInclude(typeof(DeviceBlockKeys))]
    [XmlInclude(typeof(DeviceBlockRcd))]
    [XmlInclude(typeof(DeviceBlockShls))]
    [XmlInclude(typeof(DeviceBlockData))]
    [XmlInclude(typeof(DeviceBlockSms))]
    [XmlInclude(typeof(DeviceBlockVoice))]
    [XmlInclude(typeof(DeviceBlockMi))]
    [XmlInclude(typeof(DeviceBlockSti))]
    [XmlInclude(typeof(DeviceBlockLog))]
    [XmlInclude(typeof(DeviceBlockSchedules))]
    [XmlInclude(typeof(DeviceBlockVersion))]
    [XmlInclude(typeof(DeviceBlockSoftwdt))]
    [XmlInclude(typeof(DeviceBlockEgts))]
    [XmlInclude(typeof(DeviceBlockTamper))]
    [XmlInclude(typeof(DeviceBlockUsers))]
    [XmlInclude(typeof(DeviceBlockPartite))]
    [XmlInclude(typeof(DeviceBlockPartite2))]
    [XmlInclude(typeof(DeviceBlockRelays))]
    [XmlInclude(typeof(DeviceBlockDallas))]
    [XmlInclude(typeof(DeviceBlockTelem))]
    //===========================================================================
    /// <summary>
    /// Класс, инкапсулирующий блоки памяти счетчиков.
    /// </summary>
    public abstract class DeviceBlockBase : ModuleNotifyBase, IMarshalBuffer
    {
        //- PROPERTIES --------------------------------------------------------
        DeviceBlockBaseTyp _typ;
        /// <summary>
        /// Block version byte, which the shown subclasses read and write as the first byte of their
        /// image; Factory resets it from _versionFactory.
        /// </summary>
        byte _version;
        /// <summary>
        /// Value that Factory copies into Version; subclasses can change it through the protected
        /// VersionFactory property, and it starts at 0xaa like _version.
        /// </summary>
        byte _versionFactory;
        MirevelDeviceTyp _typDevice;
        /// <summary>
        /// Command codes and description are fixed per block type by the constructor and have no
        /// setters.
        /// </summary>
        MsrvCommandCode _cmdRead;
        MsrvCommandCode _cmdWrite;
        string _desc;
        /// <summary>
        /// Outcome flags of the last write and read; XmlIgnore keeps them out of serialized
        /// settings, and the constructor resets both to false.
        /// </summary>
        bool _isWrite;
        bool _isRead;
        /// <summary>
        /// Firmware version in three parts; all three zero means the version is unknown, the same
        /// test SetVerDevice and IsVerKnown use.
        /// </summary>
        byte _verHi;
        byte _verLo;
        byte _verLit;
        /// <summary>
        /// Starts as true in the constructor; nothing in this class changes it afterwards.
        /// </summary>
        bool _isSupportedByFirmware;
        
        /// <summary>
        /// Last image built by ToBuffer; ToBuffer returns this same array reference.
        /// </summary>
        byte[] _dataBuffer;
        /// <summary>
        /// Set to true by the constructor and by Factory; this class never clears it, so only
        /// callers reset it through the property.
        /// </summary>
        bool _isDirty;
        //===========================================================================
        #region public byte VersionFactory //
        /// <summary>
        /// Заводская версия блока.
        /// </summary>
        protected byte VersionFactory
        {
            get { return _versionFactory; }
            set { _versionFactory = value; }
        }

        #endregion
        #region public DeviceBlockBaseTyp Typ //
        /// <summary>
        /// Тип блока.
        /// </summary>
        public DeviceBlockBaseTyp Typ
        {
            // Read-only, because the type selects size, commands and description from
            // DeviceBlockBaseTable; another type needs a new block object.
            get { return _typ; }
        }
        #endregion
        #region public byte Version //
        /// <summary>
        /// Версия блока.
        /// </summary>
        public byte Version
        {
            get { return _version; }
            set { _version = value; }
        }
        #endregion
        #region public int Size //
        /// <summary>
        /// Размер блока.
        /// </summary>
        public int Size
        {
            // Not cached: each access asks DeviceBlockBaseTable, and both ToBuffer and FromBuffer
            // compare lengths against this value.
            get { return DeviceBlockBaseTable.GetSize(this.Typ); }
        }
        #endregion
        #region public MirevelDeviceTyp TypDevice //
        /// <summary>
        /// Тип счетчика.
        /// </summary>
        public MirevelDeviceTyp TypDevice
        {
            get { return _typDevice; }
            set { _typDevice = value; }
        }
        #endregion
        #region public MsrvCommandCode CmdRead //
        /// <summary>
        /// Команда чтения параметров блока.
        /// </summary>
        public MsrvCommandCode CmdRead
        {
            get { return _cmdRead; }
        }
        #endregion
        #region public MsrvCommandCode CmdWrite //
        /// <summary>
        /// Команда записи параметров блока.
        /// </summary>
        public MsrvCommandCode CmdWrite
        {
            get { return _cmdWrite; }
        }
        #endregion
        #region public string Desc //
        /// <summary>
        /// Описание блока настроек.
        /// </summary>
        public string Desc
        {
            get { return _desc; }
        }
        #endregion
        #region public bool IsWrite //
        /// <summary>
        /// Статус последней операции записи - успешно/неуспешно.
        /// Значение не сохраняется.
        /// </summary>
        [XmlIgnore]
        public bool IsWrite
        {
            get { return _isWrite; }
            set { _isWrite = value; }
        }
        #endregion
        #region public bool IsRead //
        /// <summary>
        /// Статус последней операции чтения - успешно/неуспешно.
        /// Значение не сохраняется.
        /// </summary>
        [XmlIgnore]
        public bool IsRead
        {
            get { return _isRead; }
            set { _isRead = value; }
        }
        #endregion
        #region public byte VerHi //
        /// <summary>
        /// Текущая версия встроенного програмного обеспечения. Старший индекс.
        /// </summary>
        public byte VerHi
        {
            get { return _verHi; }
            set { _verHi = value; }
        }
        #endregion
        #region public byte VerLo //
        /// <summary>
        /// Текущая версия встроенного програмного обеспечения. Младший индекс.
        /// </summary>                
        public byte VerLo
        {
            get { return _verLo; }
            set { _verLo = value; }
        }
        #endregion
        #region public byte VerLit //
        /// <summary>
        /// Текущая версия встроенного програмного обеспечения. Литера.
        /// </summary>   
        public byte VerLit
        {
            get { return _verLit; }
            set { _verLit = value; }
        }
        #endregion
        #region public bool IsSupportedByFirmware //
        /// <summary>
        /// Данный блок поддерживается типом устройства и текущей версией встроенного ПО.
        /// </summary>
        public bool IsSupportedByFirmware
        {
            get { return _isSupportedByFirmware; }
            set { _isSupportedByFirmware = value; }
        }
        #endregion
        #region public int PartialBlock //
        /// <summary>
        /// Номер текущего частичного сервисного блока.
        /// </summary>
        [XmlIgnore]
        public int PartialBlock
        {
            // Starts at -1 in the constructor; XmlIgnore keeps it out of saved settings.
            get;
            set;
        }
        #endregion
        #region public bool IsDirty //
        /// <summary>
        /// Блок можно редактировать.
        /// </summary>  
        public bool IsDirty
        {
            get { return _isDirty; }
            set { _isDirty = value; }
        }
        //===========================================================================
        #endregion
        //===========================================================================
        #region protected abstract void OnFactory(); //
        /// <summary>
        /// Вернуться к заводским настройкам.
        /// </summary>
        protected abstract void OnFactory();
        #endregion
        #region protected abstract bool OnWrite(byte[] buffer); //
        /// <summary>
        /// Получить данные в объект из буфера.
        /// </summary>
        /// <param name="buffer">Буфер с данными блока.</param>
        protected abstract bool OnWrite(byte[] buffer);
        #endregion
        #region protected abstract byte[] OnRead() //
        /// <summary>
        /// Отдать данные в буфер из объекта.
        /// </summary>
        /// <returns>Буфер с данными блока.</returns>
        protected abstract byte[] OnRead();
        //===========================================================================
        #endregion
        /// <summary>
        /// Конструктор базового блока.
        /// </summary>
        /// <param name="typ">Тип блока настроек.</param>
        public DeviceBlockBase(DeviceBlockBaseTyp typ)
        {
            _typ = typ;
            // Version and VersionFactory both start at 0xaa, so a new block and a block reset by
            // Factory carry the same version byte until a subclass changes VersionFactory or a
            // read overwrites Version.
            _version = 0xaa;
            _versionFactory = 0xaa;
            // false selects the read command and true the write command for this block type.
            _cmdRead = DeviceBlockBaseTable.GetCommandCode(_typ, false);
            _cmdWrite = DeviceBlockBaseTable.GetCommandCode(_typ, true);
            _desc = DeviceBlockBaseTable.GetDesc(_typ);
            this.IsWrite = false;
            this.IsRead = false;
            this.VerHi = 0;
            this.VerLo = 0;
            this.VerLit = 0;
            this.IsSupportedByFirmware = true;
            // No image exists until the first ToBuffer call.
            _dataBuffer = null;
            this.PartialBlock = -1;
            this.IsDirty = true;
        }
        //--------------------------------------------
        /// <summary>
        /// Задать тип устройства.
        /// </summary>
        public void SetTypDevice(MirevelDeviceTyp typDevice)
        {
            // The device type is stored before the hook runs, so an override of OnSetTypDevice
            // already sees the new TypDevice.
            _typDevice = typDevice;
            OnSetTypDevice(typDevice);
        }
        /// <summary>
        /// Empty hook for subclasses that depend on the device type.
        /// </summary>
        protected virtual void OnSetTypDevice(MirevelDeviceTyp typDevice)
        {
        }
        //--------------------------------------------
        /// <summary>
        /// Задать версию устройства.
        /// </summary>
        public void SetVerDevice(byte hi, byte lo, byte lit)
        {
            // An all-zero version means unknown, so it is ignored: the stored version stays as it
            // was and OnSetVerDevice is not called.
            if (hi == 0 && lo == 0 && lit == 0)
            {
                return;
            }
            this.VerHi = hi;
            this.VerLo = lo;
            this.VerLit = lit;
            OnSetVerDevice();
        }
        public bool IsVerKnown()
        {
            if (this.VerHi == 0 && this.VerLo == 0 && this.VerLit == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// Compares the stored version with hi.lo.lit part by part, most significant part first,
        /// and returns true only when the stored version is strictly lower. Example: stored 2.5.9
        /// against 2.6.0 has equal hi, then 5 &lt; 6, so the result is true; an equal version falls
        /// through to false. An unknown 0.0.0 is below any non-zero version.
        /// </summary>
        public bool IsVerBelow(byte hi, byte lo, byte lit)
        {
            if (this.VerHi > hi)
            {
                return false;
            }
            else if (this.VerHi < hi)
            {
                return true;
            }

            if (this.VerLo > lo)
            {
                return false;
            }
            else if (this.VerLo < lo)
            {
                return true;
            }

            if (this.VerLit > lit)
            {
                return false;
            }
            else if (this.VerLit < lit)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Runs only after SetVerDevice has stored a non-zero version.
        /// </summary>
        protected virtual void OnSetVerDevice()
        {
        }
        //--------------------------------------------
        /// <summary>
        /// Вернуться к заводским настройкам.
        /// </summary>
        public void Factory()
        {
            // Version is restored before OnFactory runs, so an override can still change Version;
            // the block is also marked dirty.
            this.Version = VersionFactory;
            this.IsDirty = true;
            this.OnFactory();
        }
        //--------------------------------------------
        /// <summary>
        /// Получить количество частичных телеметрических блоков.
        /// </summary>
        /// <returns>Количество частичных телеметрических блоков.</returns>
        public virtual int GetPartialParts()
        {
            // Default for a block sent whole: one part, with GetPartialSize returning 0;
            // subclasses can override both.
            return 1;
        }
        //--------------------------------------------
        /// <summary>
        /// Получить размер запрашиваемого частичного телеметрического блока.
        /// </summary>
        /// <returns>Размер запрашиваемого частичного телеметрического блока.</returns>
        public virtual int GetPartialSize()
        {
            return 0;
        }
        //--------------------------------------------
        /// <summary>
        /// Отдать данные в буфер из объекта.
        /// </summary>
        /// <returns>Буфер с данными блока.</returns>
        public byte[] ToBuffer()
        {
            // The subclass builds the image, and the length check below compares it with the table
            // Size.
            _dataBuffer = OnRead();
            // Five types are exempt from the length adjustment and are returned exactly as OnRead
            // built them. For any other type, a shorter image goes to Mem.Resize with the negated
            // shortfall: Size 100 and a 90-byte OnRead result give delta 10 and Mem.Resize(buffer,
            // -10). An image of Size bytes or longer is left as it is.
            if (_typ != DeviceBlockBaseTyp.Rs485 && _typ != DeviceBlockBaseTyp.ShlsMars &&
                _typ != DeviceBlockBaseTyp.OutputsMars && _typ != DeviceBlockBaseTyp.RcdMars 
                && _typ != DeviceBlockBaseTyp.SibCalib_0_0
                && _dataBuffer.Length < Size)
            {
                int delta = Size - _dataBuffer.Length;
                _dataBuffer = Mem.Resize(_dataBuffer, -delta);
            }
            return _dataBuffer;
        }
        //--------------------------------------------
        /// <summary>
        /// Получить данные в объект из буфера.
        /// </summary>
        /// <param name="buffer">Буфер с данными блока.</param>
        public void FromBuffer(byte[] buffer)
        {                        
            // A null buffer is given length 0, and the null test below rejects it anyway.
            int realSize = (buffer != null) ? buffer.Length : 0;
            // The same five types exempt in ToBuffer skip the length check here: realSize is
            // forced to Size, so any non-null buffer of these types reaches OnWrite.
            if (this._typ == DeviceBlockBaseTyp.Rs485)
            {
                realSize = this.Size;
            }
            if (this._typ == DeviceBlockBaseTyp.ShlsMars)
            {
                realSize = this.Size;
            }
            if (this._typ == DeviceBlockBaseTyp.OutputsMars)
            {
                realSize = this.Size;
            }
            if (this._typ == DeviceBlockBaseTyp.RcdMars)
            {
                realSize = this.Size;
            }
            if (this._typ == DeviceBlockBaseTyp.SibCalib_0_0)
            {
                realSize = this.Size;
            }
            // For all other types only a buffer of exactly Size bytes is loaded. A buffer of any
            // other length leaves the block unchanged and raises no exception, and the bool
            // returned by OnWrite is discarded.
            if (buffer != null && realSize == this.Size)
            {
                this.OnWrite(buffer);
            }
        }
    }
}
