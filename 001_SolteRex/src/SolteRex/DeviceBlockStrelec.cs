using System;
using System.Xml.Serialization;

namespace SolteRex
{
    /// <summary>Блок данных с настройками для Strelec (одного раздела).</summary>
    public class DeviceBlockStrelecRazdel : ModuleNotifyBase
    {
        #region Константы...
        /// <summary>Общая размерность блока (количество байт данных).</summary>
        public const int TOTAL_SIZE = 2;
        #endregion

        #region Поля... 
        /// <summary>
        /// Bit 7 is the Used flag. The other bits are kept as read, so a read then write round trip
        /// leaves them unchanged.
        /// </summary>
        private byte _usedAndReserv;
        private byte _razM;
        #endregion

        #region Свойства...
        /// <summary>Принадлежность раздела панели.</summary>
        public byte UsedAndReserv
        {
            get { return _usedAndReserv; }
            set { _usedAndReserv = value; }
        }

        /// <summary>Задержка на снятие раздела в минутах.</summary>
        public byte RazM
        {
            get { return _razM; }
            set { _razM = value; }
        }
        #endregion

        #region Свойства и поля для XML-сериализации (отдельно)...
        [XmlIgnore]
        /// <summary>Раздел используется?</summary>
        public bool Used
        {
            get
            {
                // Bit 7 of UsedAndReserv, for example 0x80 means the partition is in use.
                return Conv.GetBit(UsedAndReserv, 7);
            }
            set
            {
                // Only bit 7 changes. The remaining bits of UsedAndReserv stay as they were.
                UsedAndReserv = Conv.SetBit(UsedAndReserv, 7, value);
            }
        }
        #endregion

        /// <summary>Буфер для чтения и записи. Может использоваться в обоих 
        /// направлениях. Используется методами Read и Write. </summary>
        [XmlIgnore]
        public byte[] Buffer
        {
            get { return Read(); }
            set { Write(value); }
        }
        #region Ctor...

        /// <summary>Конструктор для создания инстанции класса.</summary>
        public DeviceBlockStrelecRazdel() : base()
        {
        }
        #endregion

        #region Методы...

        /// <summary>Установка параметров по умолчанию.</summary>
        public void Factory()
        {
            // Clearing the whole byte also clears Used and the other bits.
            UsedAndReserv = 0;
            RazM = 0;
        }

        /// <summary>Чтение всех данных из внутренних переменных.</summary>
        private byte[] Read()
        {
            // Пакетировать убогое
            ByteList buffer = new ByteList();
            // Wire order is UsedAndReserv then RazM, one byte each, which matches TOTAL_SIZE = 2.
            // Write reads the bytes in this same order.
            buffer.AddByte8(UsedAndReserv);
            buffer.AddByte8(RazM);
            return buffer.Buffer;
        }

        /// <summary>Запись всех данных во внутренние переменные.</summary>
        /// <param name="buffer">Буфер данных.</param>
        private void Write(byte[] buffer)
        {
            // Распаковать убогое
            ByteList array = new ByteList(buffer);
            // Must read in the same order as Read: the flags byte first, then the delay.
            UsedAndReserv = array.GetByte8();
            RazM = array.GetByte8();
        }

        #endregion
    }

    /// <summary>Блок данных с настройками Strelec (всех разделов).</summary>
    public class DeviceBlockStrelec : ModuleNotifyBase
    {
        #region Константы...
        /// <summary>Количество разделов.</summary>
        private const int RAZDEL_MAX = 272;
        #endregion

        #region Поля...
        /// <summary>
        /// Always holds RAZDEL_MAX entries, created in the constructor.
        /// </summary>
        private DeviceBlockStrelecRazdel[] _razS;
        #endregion

        #region Свойства...
        /// <summary>Массив разделов.</summary>
        public DeviceBlockStrelecRazdel[] RazS
        {
            get { return _razS; }
            set { _razS = value; }
        }
        #endregion

        /// <summary>Буфер для чтения и записи. Может использоваться в обоих 
        /// направлениях. Используется методами Read и Write. </summary>
        [XmlIgnore]
        public byte[] Buffer
        {
            get { return Read(); }
            set { Write(value); }
        }
        #region Ctor...
        /// <summary>Конструктор для создания инстанции класса.</summary>
        public DeviceBlockStrelec() : base()
        {
            RazS = new DeviceBlockStrelecRazdel[RAZDEL_MAX];
            for (int i = 0; i < RAZDEL_MAX; i++)
            {
                RazS[i] = new DeviceBlockStrelecRazdel();
            }
        }
        #endregion

        #region Методы...
        /// <summary>
        /// Установка параметров по умолчанию.
        /// </summary>
        public void Factory()
        {
            for (int i = 0; i < RAZDEL_MAX; i++)
            {
                RazS[i].Factory();
            }
        }

        /// <summary>Чтение всех данных из внутренних переменных.</summary>
        private byte[] Read()
        {
            // Пакетировать убогое
            ByteList buffer = new ByteList();
            // Partitions are packed in index order, 272 * 2 = 544 bytes in total.
            for (int i = 0; i < RAZDEL_MAX; i++)
            {
                buffer.AddBuffer(RazS[i].Buffer);
            }
            return buffer.Buffer;
        }

        /// <summary>Запись всех данных во внутренние переменные.</summary>
        /// <param name="buffer">Буфер данных.</param>
        private void Write(byte[] buffer)
        {
            // Распаковать убогое
            ByteList array = new ByteList(buffer);
            // Each partition takes TOTAL_SIZE bytes in index order. The input must hold 544 bytes
            // to fill every partition.
            for (int i = 0; i < RAZDEL_MAX; i++)
            {
                RazS[i].Buffer = array.GetBuffer(DeviceBlockStrelecRazdel.TOTAL_SIZE);
            }
        }
        #endregion
    }
}
