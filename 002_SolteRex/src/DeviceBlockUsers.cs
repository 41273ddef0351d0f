using System;
using System.Text;
using System.Windows;

namespace SolteRex
{
    /// <summary>
    /// HEX структура пользователя
    /// </summary>
    public class DeviceBlockUser
    {
        /// <summary>
        /// Размер номера телефона
        /// </summary>
        const int PHONE_SIZE = 24;

        /// <summary>
        /// Максимальный размер кода доступа
        /// </summary>
        const int PASS_SIZE = 8;

        /// <summary>
        /// Размер резерва в структуре
        /// </summary>
        const int RESERVED_SIZE = 13;

        /// <summary>
        /// Размер HEX структуры
        /// </summary>
        public const int TOTAL_SIZE = 60;

        #region Extern
        /// <summary>
        /// Получает или задает индекс пользователя
        /// </summary>
        public int Index { get { return _index; } set { _index = value; } }

        /// <summary>
        /// Получает или задает телефон в формате +XXXXXXXXX
        /// </summary>
        public string Phone { get { return _phone; } set { _phone = value; } }

        /// <summary>
        /// Получает или задает код доступа
        /// </summary>
        public string Pass { get { return _pass; } set { _pass = value; } }

        /// <summary>
        /// Получает или задает маску для рассылки по СМС
        /// </summary>
        public uint MaskSms { get { return _maskSms; } set { _maskSms = value; } }

        /// <summary>
        /// Получает или задает маску для рассылки голосом
        /// </summary>
        public uint MaskVoice { get { return _maskVoice; } set { _maskVoice = value; } }

        /// <summary>
        /// Признак видимости кнопки 
        /// </summary>
        public Visibility VoiceVisibility { get { return _voiceVisibility; } set { _voiceVisibility = value; } }

        /// <summary>
        /// Получает или задает разделы для звонка по факту
        /// </summary>
        public byte Pcn { get { return _pcn; } set { _pcn = value; } }

        /// <summary>
        /// Разделы для отправки СМС
        /// </summary>
        public uint MaskRazdel { get { return _maskRazdel; } set { _maskRazdel = value; } }

        /// <summary>
        /// Получает или задает маску флагов
        /// </summary>
        public ushort MaskFlags { get { return _maskFlags; } set { _maskFlags = value; } }


        /// <summary>
        /// Получает или задает резерв
        /// </summary>
        public byte[] Reserved { get { return _reserved; } set { _reserved = value; } }
        #endregion

        #region Private fields
        private int _index;
        private string _phone;
        private string _pass;
        private uint _maskSms;
        private uint _maskVoice;
        private byte _pcn;
        private uint _maskRazdel;
        private ushort _maskFlags;
        private byte[] _reserved;
        private Visibility _voiceVisibility;
        #endregion

        #region Conversion
        /// <summary>
        /// Получает или задает бинарный буфер в режиме чтения или записи
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public byte[] Buffer
        {
            get { return Read(); }
            set { Write(value); }
        }
        #endregion

        #region Constructors and destructor
        /// <summary>
        /// Создает экземпляр структуры
        /// </summary>
        public DeviceBlockUser ()
        {
            Reserved = new byte[RESERVED_SIZE];
            VoiceVisibility = Visibility.Visible;
        }

        /// <summary>
        /// Создает экземпляр структуры с обязательным указанием индекса
        /// </summary>
        /// <param name="idx"></param>
        public DeviceBlockUser(int idx):
            this()
        {
            Index = idx;
            // Users start with no flags set. Index is the slot number and is not part of the
            // binary layout.
            MaskFlags = 0;
        }
        #endregion
        #region Public methods
        /// <summary>
        /// Сбрасывает значения к заводским
        /// </summary>
        public void Factory()
        {
            Reserved = new byte[RESERVED_SIZE];
            Phone = "";
            Pass = "";
            MaskSms = 0;
            MaskVoice = 0;
            Pcn = 0;

            // Все пользователи получают все разделы                                
            MaskRazdel = 0xFFFFFFFF;
            MaskFlags = 0;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Считывает структуру в буфер
        /// </summary>
        /// <returns></returns>
        private byte[] Read()
        {
            // 60-byte layout (TOTAL_SIZE): phone 24, pass 8, SMS mask 4, voice mask 4, Pcn 1,
            // section mask 4, flags 2, reserve 13. Multi-byte fields are little-endian.
            ByteList bl = new ByteList();
            // Strings are fixed-width fields, 24 and 8 bytes.
            bl.AddString(Phone, PHONE_SIZE);
            bl.AddString(Pass, PASS_SIZE);

            bl.AddByte32(MaskSms, Endianess.Little);
            bl.AddByte32(MaskVoice, Endianess.Little);
            bl.AddByte8(Pcn);
            bl.AddByte32(MaskRazdel, Endianess.Little);
            bl.AddByte16(MaskFlags, Endianess.Little);
            bl.AddBufferLimited(Reserved, RESERVED_SIZE);

            return bl.Buffer;
        } // Read

        /// <summary>
        /// Записывает размер их буфера без проверки размера!
        /// </summary>
        /// <param name="buffer"></param>
        private void Write(byte[] buffer)
        {
            ByteList bl = new ByteList(buffer);
            Phone = bl.GetString(PHONE_SIZE);
            Pass = bl.GetString(PASS_SIZE);

            MaskSms = bl.GetByte32(Endianess.Little);
            MaskVoice = bl.GetByte32(Endianess.Little);
            Pcn = bl.GetByte8();
            MaskRazdel = bl.GetByte32(Endianess.Little);
            MaskFlags = bl.GetByte16(Endianess.Little);
            Reserved = bl.GetBuffer(RESERVED_SIZE);
        } // Write
        #endregion
    } // DeviceBlockUser

    /// <summary>                     
    /// HEX структура блока пользователей
    /// </summary>
    public class DeviceBlockUsers:                 
        DeviceBlockBase
    {
        #region Const
        /// <summary>
        /// Размер резерва в структуре
        /// </summary>
        private const int RESERVED_SIZE = 31;
        #endregion

        #region Extern
        /// <summary>
        /// Возвращает или задает пользователей
        /// </summary>
        public DeviceBlockUser[] Users { get { return _users; } set { _users = value; } }

        /// <summary>
        /// Capability flags set by OnSetVerDevice from the device type and firmware. They are not
        /// stored in the block.
        /// </summary>
        public bool IsFlags01Supported { get; set; }

        public bool IsFlagsTimeInSMSSupported { get; set; }

        /// <summary>
        /// Получает или задает резерв
        /// </summary>
        public byte[] Reserved { get { return _reserved; } set { _reserved = value; } }
        #endregion

        #region Private fields
        private DeviceBlockUser[] _users;
        private byte[] _reserved;
        #endregion

        #region Constructors and destructor
        /// <summary>
        /// Создает экземпляр структуры пользователей
        /// </summary>
        public DeviceBlockUsers():
            base(DeviceBlockBaseTyp.Users)
        {
            Users = new DeviceBlockUser[8];
            for (int i = 0; i < 8; i++)
            {
                Users[i] = new DeviceBlockUser(i);
            }
            Reserved = new byte[RESERVED_SIZE];
            IsFlags01Supported = true;
            IsFlagsTimeInSMSSupported = true;
        }
        #endregion

        #region Private
        /// <summary>
        /// Сбрасывает значения к заводским
        /// </summary>
        protected override void OnFactory()
        {
            Reserved = new byte[RESERVED_SIZE];
            for (int i = 0; i < 8; i++)
            {
                Users[i].Factory();
            } // for
            // Recomputes the capability flags after reset, because the Factory calls do not touch
            // them.
            OnSetVerDevice();
        } // Factory

        /// <summary>
        /// Читает свойства класса в буфер
        /// </summary>
        /// <returns></returns>
        protected override byte[] OnRead()
        {
            // Block layout: version (1), reserve (31), then 8 users of 60 bytes each, 512 bytes in
            // all.
            ByteList bl = new ByteList();
            bl.AddByte8(Version);
            bl.AddBufferLimited(Reserved, RESERVED_SIZE);
            for (int i = 0; i < 8; i++)
            {
                bl.AddBuffer(Users[i].Buffer);
            } // for
            return bl.Buffer;
        } // OnRead

        /// <summary>
        /// Записывает в свойства класса из буфера
        /// </summary>
        /// <returns></returns>
        protected override bool OnWrite(byte[] buffer)
        {
            ByteList bl = new ByteList(buffer);
            Version = bl.GetByte8();
            Reserved = bl.GetBuffer(RESERVED_SIZE);
            for (int i = 0; i < 8; i++)
            {
                Users[i].Buffer = bl.GetBuffer(DeviceBlockUser.TOTAL_SIZE);
            } // for

            return true;
        } // OnWrite

        /// <summary>
        /// (Виртуальный) Вызывается после установки VerDevice
        /// </summary>
        protected override void OnSetVerDevice()
        {
            if (TypDevice == MirevelDeviceTyp.Mirag_A8_03)
            {
                // Mirag_A8_03 firmware below 1.1.2 lacks flags 01. When the version is unknown,
                // the flags are treated as supported.
                if ((IsVerKnown()) && (IsVerBelow(1, 1, 2)))
                {
                    IsFlags01Supported = false;
                }
                else
                {
                    IsFlags01Supported = true;
                }

                // Mirag_A8_03 firmware below 1.3.1 lacks time in SMS.
                if ((IsVerKnown()) && (IsVerBelow(1, 3, 1)))
                {
                    IsFlagsTimeInSMSSupported = false;
                }
                else
                {
                    IsFlagsTimeInSMSSupported = true;
                }
            }
            else if ((TypDevice == MirevelDeviceTyp.Mirag_A4_04) ||
                (TypDevice == MirevelDeviceTyp.Mirag_A8_04) ||
                (TypDevice == MirevelDeviceTyp.Mirag_A8_05))
            {
                IsFlags01Supported = true;
                IsFlagsTimeInSMSSupported = true;
            } // if
            else
            {
                // Any other device type supports neither flag.
                IsFlags01Supported = false;
                IsFlagsTimeInSMSSupported = false;
            } // else
        } // OnSetVerDevice
        #endregion
    } // DeviceBlockUsers
}
