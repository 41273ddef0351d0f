using System;
using System.Xml.Serialization;
using System.Windows;
using Newtonsoft.Json;

namespace SolteRex
{
    /// <summary>
    /// Блок конфигурации датчика объекта ОБ-02 "Астра" - 2 байта
    /// </summary>
    public class DeviceBlockAstraSensor : ModuleNotifyBase
    {
        #region Base Variable --------------------------------------------------------------------------------------------------
        /// <summary>
        /// Размер сенсора в байтах
        /// </summary>
        public const int TOTAL_SIZE = 2;


        /// <summary>
        /// Логический адрес датчика -> объект
        /// </summary>
        private byte _adrLog;

        /// <summary>
        /// Условное обозначение -> Прибор 3.3.2.1, 3.3.2.2
        /// </summary>
        private byte _razdelAndPru;
        #endregion



        #region Public Fields --------------------------------------------------------------------------------------------------
        /// <summary>
        /// Логический адрес датчика -> объект
        /// </summary>
        public byte AdrLog
        {
            get { return _adrLog; }
            set { _adrLog = value; }
        }

        /// <summary>
        /// Условное обозначение -> Прибор 3.3.2.1, 3.3.2.2
        /// </summary>
        public byte RazdelAndPru
        {
            get { return _razdelAndPru; }
            set { _razdelAndPru = value; }
        }
        #endregion



        #region Public Fields Ext ----------------------------------------------------------------------------------------------
        /// <summary>
        /// Управление отображением раздела
        /// </summary>
        [XmlIgnore]
        public byte Razdel
        {
            // The low 4 bits of the shared byte hold Razdel, so it ranges 0..15.
            get { return Conv.GetLowTetr(RazdelAndPru); }
            // Only the low nibble changes, and the Rpu half of the byte is kept.
            set { RazdelAndPru = Conv.SetLowTetr(RazdelAndPru, value); }
        }


        /// <summary>
        /// Управление отображением РПУ
        /// </summary>
        [XmlIgnore]
        public byte Rpu
        {
            // The high 4 bits hold Rpu. For example, 0x3A gives Rpu 3 and Razdel 10.
            get { return Conv.GetHighTetr(RazdelAndPru); }
            // Only the high nibble changes, so Razdel is preserved.
            set { RazdelAndPru = Conv.SetHighTetr(RazdelAndPru, value); }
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
        public DeviceBlockAstraSensor()
        {

        }


        /// <summary>
        /// Загрузить заводские настройки
        /// </summary>
        public void Factory()
        {
            AdrLog = 0;
            RazdelAndPru = 0;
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
            // Two bytes per sensor: the logical address, then the packed Razdel/Rpu byte.
            list.AddByte8(AdrLog);
            list.AddByte8(RazdelAndPru);
            return list.Buffer;
        }

        /// <summary>
        /// Запись значений в класс из буфера
        /// </summary>
        /// <param name="buffer"></param>
        private void Write(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);
            AdrLog = list.GetByte8();
            RazdelAndPru = list.GetByte8();
        }
        #endregion
    }





    /// <summary>
    /// Блок конфигурации объекта ОБ-02 "Астра" - 512 байт
    /// </summary>
    public class DeviceBlockAstra : ModuleNotifyBase
    {
        #region Base Variable --------------------------------------------------------------------------------------------------
        /// <summary>
        /// Шлейфы -> объект
        /// </summary>
        private DeviceBlockAstraSensor[] _sensors;
        #endregion



        #region Public Fields --------------------------------------------------------------------------------------------------
        /// <summary>
        /// Шлейфы -> объект
        /// </summary>
        public DeviceBlockAstraSensor[] Sensors
        {
            get { return _sensors; }
            set
            {
                _sensors = value;
                // Assigning a new array raises the change event. Changing items inside the array
                // does not.
                OnPropertyChanged("Sensors");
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
        public DeviceBlockAstra()
        {
            // 256 sensors of 2 bytes make the 512-byte block.
            Sensors = new DeviceBlockAstraSensor[256];
            for (int index = 0; index < 256; index++)
                Sensors[index] = new DeviceBlockAstraSensor();
        }

        /// <summary>
        /// Загрузить заводские настройки
        /// </summary>
        public void Factory()
        {
            // Sensors are reset in place, so the array itself is not replaced.
            for (int index = 0; index < 256; index++)
                Sensors[index].Factory();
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
            // Sensors are packed back to back with no header, so sensor n starts at offset 2*n.
            for (int index = 0; index < 256; index++)
                list.AddBuffer(Sensors[index].Buffer);
            return list.Buffer;
        }

        /// <summary>
        /// Запись значений в класс из буфера
        /// </summary>
        /// <param name="buffer"></param>
        private void Write(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);
            // Each sensor takes the next 2 bytes in array order.
            for (int index = 0; index < 256; index++)
                Sensors[index].Buffer = list.GetBuffer(DeviceBlockAstraSensor.TOTAL_SIZE);
        }
        #endregion
    }
}
