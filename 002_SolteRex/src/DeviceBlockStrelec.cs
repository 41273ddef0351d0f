using System;
using System.Xml.Serialization;
using System.Windows;
using Newtonsoft.Json;

namespace SolteRex
{
    /// <summary>
    /// Блок конфигурации раздела объекта ОБ-09 "Стрелец" - 2 байта
    /// </summary>
    public class DeviceBlockStrelecRazdel : ModuleNotifyBase
    {
        #region Base Variable --------------------------------------------------------------------------------------------------
        /// <summary>
        /// Размер сенсора в байтах
        /// </summary>
        public const int TOTAL_SIZE = 2;


        /// <summary>
        /// Метка: раздел используется (0 - не используется, 1 - используется) & Прибор 3.3.3.1
        /// </summary>
        private byte _usedAndReserv;

        /// <summary>
        /// Раздел -> объект
        /// </summary>
        private byte _razM;
        #endregion



        #region Public Fields --------------------------------------------------------------------------------------------------
        /// <summary>
        /// Метка: раздел используется & резерв -> объект
        /// </summary>
        public byte UsedAndReserv
        {
            get { return _usedAndReserv; }
            set
            {
                _usedAndReserv = value;
            }
        }

        /// <summary>
        /// Раздел -> объект
        /// </summary>
        public byte RazM
        {
            get { return _razM; }
            set
            {
                _razM = value;
            }
        }
        #endregion



        #region Public Fields Ext ----------------------------------------------------------------------------------------------
        /// <summary>
        /// Отображение раздела
        /// </summary>
        [XmlIgnore]
        public bool Used
        {
            // Bit 7 of the first byte is the used flag. The other 7 bits are kept unchanged by the
            // setter.
            get { return Conv.GetBit(UsedAndReserv, 7); }
            // Setting Used changes only bit 7. For example, 0x05 with Used true becomes 0x85.
            set { UsedAndReserv = Conv.SetBit(UsedAndReserv, 7, value); }
        }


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



        #region Constructor & Factory ------------------------------------------------------------------------------------------
        /// <summary>
        /// Конструктор -> Заполнение класса значениями по умолчанию
        /// </summary>
        public DeviceBlockStrelecRazdel()
        {
        }


        /// <summary>
        /// Загрузить заводские настройки
        /// </summary>
        public void Factory()
        {
            // Clears the used bit together with the other bits of the first byte.
            UsedAndReserv = 0;
            RazM = 0;
        }
        #endregion



        #region Private Methods ------------------------------------------------------------------------------------------------
        /// <summary>
        /// Чтение значений из класса
        /// </summary>
        /// <returns></returns>
        private byte[] Read()
        {
            ByteList list = new ByteList();
            // Two bytes per partition: flags byte then RazM.
            list.AddByte8(UsedAndReserv);
            list.AddByte8(RazM);
            return list.Buffer;
        }

        /// <summary>
        /// Запись значений в класс из буфера
        /// </summary>
        /// <param name="buffer"></param>
        private void Write(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);
            UsedAndReserv = list.GetByte8();
            RazM = list.GetByte8();
        }
        #endregion
    }





    /// <summary>
    /// Блок конфигурации объекта ОБ-09 "Стрелец" - 544 байт
    /// </summary>
    public class DeviceBlockStrelec : ModuleNotifyBase
    {
        #region Base Variable --------------------------------------------------------------------------------------------------
        /// <summary>
        /// Разделы -> объект
        /// </summary>
        private DeviceBlockStrelecRazdel[] _razS;
        #endregion



        #region Public Fields --------------------------------------------------------------------------------------------------
        /// <summary>
        /// Разделы -> объект
        /// </summary>
        public DeviceBlockStrelecRazdel[] RazS
        {
            get { return _razS; }
            set
            {
                _razS = value;
            }
        }
        #endregion



        #region Public Fields Ext ----------------------------------------------------------------------------------------------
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
        public DeviceBlockStrelec()
        {
            // 272 partitions of 2 bytes make the 544-byte block.
            RazS = new DeviceBlockStrelecRazdel[272];
            for (int index = 0; index < 272; index++)
                RazS[index] = new DeviceBlockStrelecRazdel();
        }

        /// <summary>
        /// Загрузить заводские настройки
        /// </summary>
        public void Factory()
        {
            // Partitions are reset in place, so the same objects stay referenced.
            for (int index = 0; index < 272; index++)
                RazS[index].Factory();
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
            // No header, so partition n sits at offset 2*n.
            for (int index = 0; index < 272; index++)
                list.AddBuffer(RazS[index].Buffer);
            return list.Buffer;
        }

        /// <summary>
        /// Запись значений в класс из буфера
        /// </summary>
        /// <param name="buffer"></param>
        private void Write(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);
            // Each partition reads the next 2 bytes in order.
            for (int index = 0; index < 272; index++)
                RazS[index].Buffer = list.GetBuffer(DeviceBlockStrelecRazdel.TOTAL_SIZE);
        }
        #endregion
    }
}
