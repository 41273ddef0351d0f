using System;
using System.Text;
using System.Xml.Serialization;
using System.Windows;
using Newtonsoft.Json;

namespace SolteRex
{
    /// <summary>
    /// Блок конфигурации объекта канала связи PSTN" - 226 байт
    /// </summary>
    public class DeviceBlockPstn : ModuleNotifyBase
    {
        #region Base Variable --------------------------------------------------------------------------------------------------
        /// <summary>
        /// Размер байт свободных
        /// </summary>
        private const int RESERVED_SIZE = 127;


        /// <summary>
        /// Максимальное количество телефонных номеров
        /// </summary>
        private const int PHONE_COUNT = 4;

        /// <summary>
        /// Максимальная длина телефонного номера
        /// </summary>
        private const int PHONE_SIZE = 24;


        /// <summary>
        /// Таймаут DTMF -> 0-1
        /// </summary>
        private ushort _dtmfTime;

        /// <summary>
        /// Количество гудков -> 2
        /// </summary>
        private byte _ring;

        /// <summary>
        /// Резерв - 3-126
        /// </summary>
        private byte[] _reserved;

        /// <summary>
        /// Номер телефона ПЦН -> 127-222
        /// </summary>
        private string[] _phones;
        #endregion



        #region Public Field ---------------------------------------------------------------------------------------------------
        /// <summary>
        /// Таймаут DTMF -> 0-1
        /// </summary>
        public ushort DtmfTime
        {
            get { return _dtmfTime; }
            set
            {
                _dtmfTime = value;
            }
        }

        /// <summary>
        /// Количество гудков -> 2
        /// </summary>
        public byte Ring
        {
            get { return _ring; }
            set
            {
                _ring = value;
            }
        }

        /// <summary>
        /// Резерв - 3-126
        /// </summary>
        public byte[] Reserved
        {
            get { return _reserved; }
            set
            {
                _reserved = value;
            }
        }

        /// <summary>
        /// Номер телефона ПЦН -> 127-222
        /// </summary>
        public string[] Phones
        {
            get { return _phones; }
            set
            {
                _phones = value;
            }
        }
        #endregion



        #region Public Field Ext ---------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Поле для записи и чтения блока конфигурации в устройство
        /// </summary>
        [XmlIgnore]
        public byte[] Buffer
        {
            get
            {
                return Read();
            }
            set
            {
                Write(value);
            }
        }
        #endregion



        #region Constructor   -------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Конструктор -> Заполнение класса значениями по умолчанию
        /// </summary>
        public DeviceBlockPstn()
        {
            Reserved = new byte[RESERVED_SIZE];
            // Phones start as empty strings rather than null so that Read always has a value to
            // encode.
            Phones = new string[PHONE_COUNT];
            for (int index = 0; index < PHONE_COUNT; index++)
                Phones[index] = "";
        }


        /// <summary>
        /// Загрузить заводские настройки
        /// </summary>
        public void Factory()
        {
            Reserved = new byte[RESERVED_SIZE];
            // Factory defaults are a DTMF timeout of 50 and 1 ring. The constructor leaves both at
            // zero.
            DtmfTime = 50;
            Ring = 1;
            for (int index = 0; index < PHONE_COUNT; index++)
                Phones[index] = "";
        }
        #endregion



        #region Private Methods -------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Чтение значений из класса
        /// </summary>
        /// <returns></returns>
        private byte[] Read()
        {
            ByteList list = new ByteList();
            // DtmfTime is 2 bytes, low byte first, then Ring is 1 byte. Offsets 0 and 1 hold
            // DtmfTime and offset 2 holds Ring.
            list.AddByte16(DtmfTime, Endianess.Little);
            list.AddByte8(Ring);

            // 3 + 127 reserved bytes place the phones at offset 130. 4 phones of 24 bytes take 96
            // bytes, so the block is 226.
            list.AddBufferLimited(Reserved, RESERVED_SIZE);
            for (int index = 0; index < PHONE_COUNT; index++)
                list.AddString(Phones[index], PHONE_SIZE);

            return list.Buffer;
        }

        /// <summary>
        /// Запись значений в класс из буфера
        /// </summary>
        /// <param name="buffer"></param>
        private void Write(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);
            // Fields are read in the same order Read writes them.
            DtmfTime = list.GetByte16(Endianess.Little);
            Ring = list.GetByte8();

            Reserved = list.GetBuffer(RESERVED_SIZE);
            for (int index = 0; index < PHONE_COUNT; index++)
                Phones[index] = list.GetString(PHONE_SIZE, null);
        }
        #endregion
    }
}
