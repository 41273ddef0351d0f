using System;
using System.Text;

namespace SolteRex
{
    /// <summary>                     
    /// HEX структура блока пользователей 2
    /// </summary>
    public class DeviceBlockUsers2:                 
        DeviceBlockBase
    {
        #region Const
        /// <summary>
        /// Размер резерва в структуре
        /// </summary>
        private const int RESERVED_SIZE = 383;

        /// <summary>
        /// Размер номера телефона
        /// </summary>
        const int PHONE_SIZE = 16;
        #endregion

        #region Extern
        /// <summary>
        /// Получает или задает телефоны пользователей
        /// </summary>
        public string [] Phones { get { return _phones; } set { _phones = value; } }
        public byte[] Reserved { get { return _reserved; } set { _reserved = value; } }

        /// <summary>
        /// Получает или задает признак поддержки второго телефона
        /// </summary>
        public bool IsTwoPhonesSupported { get; set; }
        #endregion

        #region Constructors and destructor
        /// <summary>
        /// Создает экземпляр структуры пользователей 2
        /// </summary>
        public DeviceBlockUsers2():
            base(DeviceBlockBaseTyp.Users2)
        {
            _phones = new string [8];
            for (int i = 0; i < 8; i++)
            {
                _phones[i] = "";
            }
            IsTwoPhonesSupported = true;
            Reserved = new byte[RESERVED_SIZE];
        }
        #endregion

        #region Private fields
        private string[] _phones;
        private byte[] _reserved;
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
                _phones[i] = "";
            } // for
            // Recomputes the support flags after reset.
            OnSetVerDevice();
        } // Factory

        /// <summary>
        /// Читает свойства класса в буфер
        /// </summary>
        /// <returns></returns>
        protected override byte[] OnRead()
        {
            // Layout: version (1), 8 phones of 16 bytes, reserve (383), 512 bytes in all.
            ByteList bl = new ByteList();
            bl.AddByte8(Version);
            for (int i = 0; i < 8; i++)
            {
                bl.AddString(Phones[i], PHONE_SIZE);
            }
            bl.AddBufferLimited(Reserved, RESERVED_SIZE);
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
            for (int i = 0; i < 8; i++)
            {
                Phones[i] = bl.GetString(PHONE_SIZE);
            }
            Reserved = bl.GetBuffer(RESERVED_SIZE);
            return true;
        } // OnWrite

        /// <summary>
        /// (Виртуальный) Вызывается после установки VerDevice
        /// </summary>
        protected override void OnSetVerDevice()
        {
            if (TypDevice == MirevelDeviceTyp.Mirag_A8_03)
            {
                // Only Mirag_A8_03 below 1.3.1 marks the whole block unsupported by firmware.
                // Other types leave IsSupportedByFirmware untouched.
                if ((IsVerKnown()) && (IsVerBelow(1, 3, 1)))
                {
                    IsSupportedByFirmware = false;
                    IsTwoPhonesSupported = false;
                }
                else
                {
                    IsSupportedByFirmware = true;
                    IsTwoPhonesSupported = true;
                }
            } // if
            else if (TypDevice == MirevelDeviceTyp.Mirag_A4_04)
            {
                IsTwoPhonesSupported = true;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_A8_04)
            {
                IsTwoPhonesSupported = true;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_A8_05)
            {
                IsTwoPhonesSupported = true;
            }
            else
            {
                IsTwoPhonesSupported = false;
            } // else
        } // OnSetVerDevice
        #endregion
    } // DeviceBlockUsers2
}
