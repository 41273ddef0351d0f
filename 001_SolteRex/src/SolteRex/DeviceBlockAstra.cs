using System;
using System.Xml.Serialization;

namespace SolteRex
{
    /// <summary>
    /// Блок данных с настройками Astra (одной зоны). 
    /// </summary>
    public class DeviceBlockAstra : ModuleNotifyBase
    {
        /// <summary>Количество датчиков.</summary>
        private const int SENSOR_MAX = 256;
        /// <summary>Размер данных одного датчика.</summary>
        private const int SENSOR_SIZE = 2;

        /// <summary>
        /// Always holds SENSOR_MAX entries, created in the constructor. Read and Write index every
        /// slot without checking the length.
        /// </summary>
        private DeviceBlockAstraSensor[] _sensors;
        /// <summary>
        /// Массив датчиков.
        /// </summary>
        public DeviceBlockAstraSensor[] Sensors
        {
            get { return _sensors; }
            set { _sensors = value; OnPropertyChanged("Sensors"); }
        }

        /// <summary>
        /// Буфер для чтения и записи. Может использоваться в обоих 
        /// направлениях. Используется методами Read и Write. 
        /// </summary>
        [XmlIgnore]
        public byte[] Buffer
        {
            // A new array is built on every get, so changes to the returned bytes do not reach the
            // sensors. Assign Buffer to apply changes.
            get { return Read(); }
            set { Write(value); }
        }

        #region Ctor...

        /// <summary>
        /// Конструктор для создания инстанции класса.
        /// </summary>
        public DeviceBlockAstra()
            : base()
        {
            Sensors = new DeviceBlockAstraSensor[SENSOR_MAX];
            for (int i = 0; i < SENSOR_MAX; i++)
            {
                Sensors[i] = new DeviceBlockAstraSensor();
            }
        }
        #endregion

        #region Методы...

        /// <summary>
        /// Установка параметров по умолчанию.
        /// </summary>
        public void Factory()
        {
            for (int i = 0; i < SENSOR_MAX; i++)
            {
                Sensors[i].Factory();
            }
        }

        /// <summary>
        /// Чтение всех данных из внутренних переменных.
        /// </summary>
        private byte[] Read()
        {
            // Sensors are packed in index order, SENSOR_SIZE bytes each, so the block is 256 * 2 =
            // 512 bytes.
            ByteList buffer = new ByteList();
            for (int i = 0; i < SENSOR_MAX; i++)
            {
                buffer.AddBuffer(Sensors[i].Buffer);
            }
            return buffer.Buffer;
        }

        /// <summary>
        /// Запись всех данных во внутренние переменные.
        /// </summary>
        /// <param name="buffer">Буфер данных.</param>
        private void Write(byte[] buffer)
        {
            // Takes SENSOR_SIZE bytes per sensor in index order, which is the same layout Read
            // produces. The input must hold 512 bytes for all slots to be filled.
            ByteList array = new ByteList(buffer);
            for (int i = 0; i < SENSOR_MAX; i++)
            {
                Sensors[i].Buffer = array.GetBuffer(SENSOR_SIZE);
            }
        }

        #endregion
    }

}
