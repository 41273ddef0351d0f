using System;
using System.Xml.Serialization;
using System.Windows;
using Newtonsoft.Json;

namespace SolteRex
{
    /// <summary>
    /// Блок конфигурации радио сенсора "Лео" - 8 байт
    /// </summary>
    public class DeviceBlockLeoSensor : ModuleNotifyBase
    {
        #region Base Variable --------------------------------------------------------------------------------------------------
        /// <summary>
        /// Размер сенсора в байтах
        /// </summary>
        public const int TOTAL_SIZE = 8;


        /// <summary>
        /// Номер датчика
        /// </summary>
        private ushort _leoNumber;

        /// <summary>
        /// Тип датчика
        /// </summary>
        private byte _leoType;

        /// <summary>
        /// Служебная информация
        /// </summary>
        private DeviceBlockShl _shl;
        #endregion



        #region Public Fields --------------------------------------------------------------------------------------------------
        /// <summary>
        /// Номер датчика
        /// </summary>
        public ushort LeoNumber
        {
            get { return _leoNumber; }
            set { _leoNumber = value; }
        }

        /// <summary>
        /// Тип датчика
        /// </summary>
        public byte LeoType
        {
            get { return _leoType; }
            set { _leoType = value; }
        }

        /// <summary>
        /// Служебная информация
        /// </summary>
        public DeviceBlockShl Shl
        {
            get { return _shl; }
            set { _shl = value; }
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


        [XmlIgnore]
        public int Index { get; set; }
        #endregion



        #region Constructor & Factory ------------------------------------------------------------------------------------------
        /// <summary>
        /// Конструктор -> Заполнение класса значениями по умолчанию
        /// </summary>
        public DeviceBlockLeoSensor()
        {
            Shl = new DeviceBlockShl();
        }


        /// <summary>
        /// Загрузить заводские настройки
        /// </summary>
        public void Factory()
        {
            LeoType = 0;
            LeoNumber = 0;
            Shl.Factory();
        }
        #endregion



        #region Private Methods ------------------------------------------------------------------------------------------------
        /// <summary>
        /// Чтение значений из класса
        /// </summary>
        /// <returns></returns>
        private byte[] Read()
        {
            ByteList blist = new ByteList();

            // Layout is number (2 bytes, low first), type, Cfg (2 bytes, low first), CfgEx and 2
            // zero bytes, 8 bytes in all.
            blist.AddByte16(LeoNumber, Endianess.Little);
            blist.AddByte8(LeoType);
            // Unlike the other 8-byte sensors, Cfg is written as held, with no flags forced by the
            // sensor type.
            blist.AddByte16(Shl.Cfg, Endianess.Little);
            blist.AddByte8(Shl.CfgEx);

            // The reserved tail is always written as zero.
            byte reserved = 0x00;
            blist.AddByte8(reserved);
            blist.AddByte8(reserved);

            return blist.Buffer;
        }

        /// <summary>
        /// Запись значений в класс из буфера
        /// </summary>
        /// <param name="buffer"></param>
        private void Write(byte[] buffer)
        {
            ByteList blist = new ByteList(buffer);

            LeoNumber = blist.GetByte16(Endianess.Little);
            LeoType = blist.GetByte8();
            Shl.Cfg = blist.GetByte16(Endianess.Little);
            Shl.CfgEx = blist.GetByte8();
            // Recomputes the detailed sensor type from the freshly read Cfg and CfgEx. It must
            // follow those two reads.
            Shl.DecideShlTypDetailed();

            // These bytes are read only to keep the record at 8 bytes. Their values are discarded.
            byte reserved1 = blist.GetByte8();
            byte reserved2 = blist.GetByte8();
        }
        #endregion
    }





    /// <summary>
    /// Блок конфигурации объекта радио приёмника "Лео" - 824 байт
    /// </summary>
    public class DeviceBlockLeo : ModuleNotifyBase
    {
        #region Base Variable --------------------------------------------------------------------------------------------------
        /// <summary>
        /// Размер байт свободных
        /// </summary>
        private const int RESERVED_SIZE = 32;

        /// <summary>
        /// Резерв
        /// </summary>
        private byte[] _reserved;

        /// <summary>
        /// Датчики -> объект
        /// </summary>
        private DeviceBlockLeoSensor[] _leoDev;
        #endregion



        #region Public Field ---------------------------------------------------------------------------------------------------
        /// <summary>
        /// Резерв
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
        /// Датчики -> объект
        /// </summary>
        public DeviceBlockLeoSensor[] Sensors
        {
            get { return _leoDev; }
            set
            {
                _leoDev = value;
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
        public DeviceBlockLeo()
        {
            // A 32-byte reserved header is followed by 99 sensors of 8 bytes, and 32 + 792 = 824.
            Reserved = new byte[RESERVED_SIZE];
            Sensors = new DeviceBlockLeoSensor[99];
            for (int index = 0; index < 99; index++)
            {
                DeviceBlockLeoSensor pyronix = new DeviceBlockLeoSensor();
                // Index is 1-based, so sensor 1 is array slot 0.
                pyronix.Index = index + 1;
                Sensors[index] = pyronix;
            }
        }


        /// <summary>
        /// Загрузить заводские настройки
        /// </summary>
        public void Factory()
        {
            Reserved = new byte[RESERVED_SIZE];
            // Sensors are reset in place, so their Index values are kept.
            for (int index = 0; index < 99; index++)
                Sensors[index].Factory();
        }
        #endregion



        #region Private Methods -------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Запись значений в класс из буфера
        /// </summary>
        /// <param name="buffer"></param>
        private void Write(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);

            // The block begins with the reserved bytes. Sensor data starts at offset 32.
            Reserved = list.GetBuffer(RESERVED_SIZE);
            for (int index = 0; index < 99; index++)
                Sensors[index].Buffer = list.GetBuffer(DeviceBlockLeoSensor.TOTAL_SIZE);
        }

        /// <summary>
        /// Чтение значений из класса
        /// </summary>
        /// <returns></returns>
        private byte[] Read()
        {
            ByteList list = new ByteList();

            // Limiting the reserved area to 32 bytes keeps the 99 sensor records at fixed offsets.
            list.AddBufferLimited(Reserved, RESERVED_SIZE);
            for (int index = 0; index < 99; index++)
                list.AddBuffer(Sensors[index].Buffer);

            return list.Buffer;
        }
        #endregion
    }
}
