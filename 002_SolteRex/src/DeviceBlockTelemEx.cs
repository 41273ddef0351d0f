using System;

namespace SolteRex
{
    /// <summary>
    /// Расширенная телеметрия
    /// </summary>
    public class MirevelTelemEx
    {
        /// <summary>
        /// Размер полного блока
        /// </summary>
        public const int TOTAL_SIZE = 12;

        /// <summary>
        /// Размер резерва в структуре
        /// </summary>
        private const int RESERVED_SIZE = 5;

        #region Значения для инициализации
        /// <summary>
        /// Идентификатор группы каналов DS1820
        /// </summary>
        public const byte TELEM_CH_GID_DS1820 = 30;

        /// <summary>
        /// Идентификатор группы каналов Livi
        /// </summary>
        public const byte TELEM_CH_GID_LIVI = 107;

        /// <summary>
        /// Идентификатор внутренней температуры контроллера
        /// </summary>
        public const byte TELEM_CH_ID_T_BOARD = 5;
        #endregion

        #region Sludge
        public const byte SLWP_CH_ID_TS_TEMP_IN = 3;
        public const byte SLWP_CH_ID_TS_TEMP_EX_1 = 4;
        public const byte SLWP_CH_ID_TS_TEMP_EX_2 = 5;

        public const byte SLWP_CH_ID_HTS_TEMP = 3;
        public const byte SLWP_CH_ID_HTS_HUMID = 4;
        #endregion

        #region Extern
        /// <summary>
        /// Получает или задает идентификатор группы
        /// </summary>
        public byte IndexGroup
        {
            get { return _indexGroup; }
            set { _indexGroup = value; }
        }

        /// <summary>
        /// Получает или задает идентификатор элемента
        /// </summary>
        public byte IndexChannel
        {
            get { return _indexChannel; }
            set 
            { 
                // Keeps the low byte of IndexChannelEx equal to IndexChannel and leaves the upper
                // 24 bits as they are.
                _indexChannel = value;
                uint prevVal = (_indexChannelEx & 0xFFFFFF00);
                _indexChannelEx = prevVal | ((uint)value);
            }
        }

        /// <summary>
        /// Получает или задает адрес таблицы цифрового преобразования
        /// </summary>
        public byte IndexTransformTable
        {
            get { return _indexTransformTable; }
            set { _indexTransformTable = value; }
        }

        /// <summary>
        /// Получает или задает усреднение
        /// </summary>
        public byte Avg
        {
            get { return _avg; }
            set { _avg = value;}
        }

        /// <summary>
        /// Получает или задает резерв
        /// </summary>
        public byte[] Reserved
        {
            get { return _reserved; }
            set { _reserved = value; }
        }

        /// <summary>
        /// Получает или задает расширенный идентификатор элемента (заменяет IndexChannel для младших 8-ми бит)
        /// </summary>
        public uint IndexChannelEx
        {
            get { return _indexChannelEx; }
            set 
            {
                // The low byte of the extended id is mirrored into IndexChannel, so the two
                // properties always agree.
                _indexChannelEx = value;
                _indexChannel = (byte)value;

            }
        }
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

        #region Private fields
        private byte _indexGroup;
        private byte _indexChannel;
        private byte _indexTransformTable;
        private byte _avg;
        private uint _indexChannelEx;
        private byte[] _reserved;
        #endregion

        #region Constructors and destructor
        /// <summary>
        /// Создает экземпляр расширенной телеметрии
        /// </summary>
        public MirevelTelemEx()
        {
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Сбрасывает значения к заводским
        /// </summary>
        public void Factory()
        {
            IndexGroup = 0;
            IndexChannel = 0;
            // The factory transform table index is 255 rather than 0.
            IndexTransformTable = 255;
            Avg = 0;
            IndexChannelEx = 0;
            Reserved = new byte[RESERVED_SIZE];
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Считывает структуру в буфер
        /// </summary>
        /// <returns></returns>
        private byte[] Read()
        {
            ByteList bl = new ByteList();
            // 12-byte layout (TOTAL_SIZE): group, channel, table, avg, the three upper bytes of
            // IndexChannelEx, then 5 reserve bytes.
            bl.AddByte8(IndexGroup);
            bl.AddByte8(IndexChannel);
            bl.AddByte8(IndexTransformTable);
            bl.AddByte8(Avg);
            // Only the upper three bytes are written here, because the low byte was already sent
            // as IndexChannel. Example: 0x00123405 is written as channel 0x05, then 0x34, 0x12,
            // 0x00.
            bl.AddByte8((byte)(IndexChannelEx >> 8));
            bl.AddByte8((byte)(IndexChannelEx >> 16));
            bl.AddByte8((byte)(IndexChannelEx >> 24));
            bl.AddBufferLimited(Reserved, RESERVED_SIZE);
            return bl.Buffer;
        }

        /// <summary>
        /// Записывает размер их буфера без проверки размера!
        /// </summary>
        /// <param name="buffer"></param>
        private void Write(byte[] buffer)
        {
            ByteList bl = new ByteList(buffer);
            IndexGroup = bl.GetByte8();
            IndexChannel = bl.GetByte8();
            IndexTransformTable = bl.GetByte8();
            Avg = bl.GetByte8();

            uint val1 = (uint)(bl.GetByte8());
            uint val2 = (uint)(bl.GetByte8());
            uint val3 = (uint)(bl.GetByte8());
            // Rebuilds the 32-bit id from the channel byte and the three extra bytes, in the
            // reverse order of Read.
            IndexChannelEx = (uint)(((IndexChannel)) | (val1 << 8) | (val2 << 16) | (val3 << 24));

            Reserved = bl.GetBuffer(RESERVED_SIZE);
        }
        #endregion
    }

    /// <summary>
    /// HEX структура блока расширенной телеметрии
    /// </summary>
    public class DeviceBlockTelemEx:
        DeviceBlockBase
    {
        /// <summary>
        /// Размер резерва в структуре
        /// </summary>
        private const int RESERVED_SIZE = 7;

        #region Extern
        /// <summary>
        /// Возвращает массив расширенных телеметрических каналов
        /// </summary>
        public MirevelTelemEx[] TelemChannels { get { return _telemChannels; } set { _telemChannels = value; } }
        public byte[] Reserved { get { return _reserved; } set { _reserved = value; } }
        #endregion

        #region Constructors and destructor
        /// <summary>
        /// Создает экземпляр структуры расширенной телеметрии
        /// </summary>
        public DeviceBlockTelemEx():
            base(DeviceBlockBaseTyp.TelemEx)
        {
            TelemChannels = new MirevelTelemEx[32];
            for (int i = 0; i < 32; i++)
            {
                TelemChannels[i] = new MirevelTelemEx();
            }
            Reserved = new byte[RESERVED_SIZE];
        }
        #endregion

        #region Private fields
        private MirevelTelemEx[] _telemChannels;
        private byte [] _reserved;
        #endregion

        #region Private
        /// <summary>
        /// Сбрасывает значения к заводским
        /// </summary>
        protected override void OnFactory()
        {
            Reserved = new byte[RESERVED_SIZE];
            for (int i = 0; i < 32; i++)
            {
                TelemChannels[i].Factory();
            } // for
        } // Factory

        /// <summary>
        /// Читает свойства класса в буфер
        /// </summary>
        /// <returns></returns>
        protected override byte[] OnRead()
        {
            // Block layout: version (1), reserve (7), then 32 channels of 12 bytes each, 392 bytes
            // in all.
            ByteList bl = new ByteList();
            bl.AddByte8(Version);
            bl.AddBufferLimited(Reserved, RESERVED_SIZE);
            for (int i = 0; i < 32; i++)
            {
                bl.AddBufferLimited(TelemChannels[i].Buffer, MirevelTelemEx.TOTAL_SIZE);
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
            for (int i = 0; i < 32; i++)                                        
            {
                TelemChannels[i].Buffer = bl.GetBuffer(MirevelTelemEx.TOTAL_SIZE);
            } // for
            return true;
        } // OnWrite

        /// <summary>
        /// (Виртуальный) Вызывается после установки VerDevice
        /// </summary>
        protected override void OnSetVerDevice()
        {
            // Preset only for Mirag_A8_04: channel 0 gets group 5 once the device version is set.
            if (TypDevice == MirevelDeviceTyp.Mirag_A8_04)
            {
                TelemChannels[0].IndexGroup = 5;
            } // if
        } // OnSetVerDevice

        /// <summary>
        /// Получает индекс телеметрического канала по идентификторам группы и канала 
        /// </summary>
        /// <param name="gId"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public int TelemetryChannelIndexGet(byte gId, byte id)
        {
            // Only the first 15 of the 32 channels are searched. Slots 15 to 31 are never matched
            // here.
            int i = 0;
            for (; i < 15; i++) 
            {
                if (
                    (TelemChannels[i].IndexGroup == gId) &&
                    (TelemChannels[i].IndexChannel == id)
                   )
                {
                    return i;
                } // if
            } // for
            return -1;
        } // TelemetryChannelIndexGet

        /// <summary>
        /// Устанавливает индекс телеметрического канала по идентификторам группы и канала и возвращает существующий или вновь созданный (индекс) или -1 
        /// </summary>
        /// <param name="gId"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public int TelemetryChannelIndexSet(byte gId, byte id)
        {
            int ind = TelemetryChannelIndexGet(gId, id);
            if (ind >= 0)
            {
                return ind;
            } // if

            // A slot counts as free when both group and channel are 0, the factory state. The
            // method returns -1 when all 15 searched slots are taken.
            int i = 0;
            for (; i < 15; i++)
            {
                if (
                    (TelemChannels[i].IndexGroup == 0) &&
                    (TelemChannels[i].IndexChannel == 0)
                   )
                {
                    TelemChannels[i].IndexGroup = gId;
                    TelemChannels[i].IndexChannel = id;
                    return i;
                } // if
            } // for
            return -1;
        } // TelemetryChannelIndexSet
        #endregion
    } // DeviceBlockTelemEx
}
