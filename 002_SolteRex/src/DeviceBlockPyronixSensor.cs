/*
 * Converts one radio sensor record to and from its 8-byte device form: category, number within the
 * category, type, a 2-byte Shl.Cfg, Shl.CfgEx and two reserve bytes. The DeviceBlockShl in Shl
 * carries the sensor's configuration. Read serializes it; Write loads it and then derives its
 * detailed type. For the water-leak and siren type codes both directions adjust Shl, so even
 * reading Buffer can change the object.
 */
using System;
using System.Xml.Serialization;
using System.Windows;
using Newtonsoft.Json;

namespace SolteRex
{
    /// <summary>
    /// Блок конфигурации радио сенсора "Пирон-2" - 8 байт
    /// </summary>
    public class DeviceBlockPyronixSensor : ModuleNotifyBase
    {
        #region Base Variable --------------------------------------------------------------------------------------------------
        /// <summary>
        /// Размер сенсора в байтах
        /// </summary>
        public const int TOTAL_SIZE = 8;


        /// <summary>
        /// Категория датчика
        /// </summary>
        private byte _pyroCategory;

        /// <summary>
        /// Номер датчика в категории
        /// </summary>
        private byte _pyroNumber;

        /// <summary>
        /// Тип датчика
        /// </summary>
        private byte _pyroType;

        /// <summary>
        /// Служебная информация
        /// </summary>
        private DeviceBlockShl _shl;
        #endregion



        #region Public Fields --------------------------------------------------------------------------------------------------
        /// <summary>
        /// Категория датчика
        /// </summary>
        public byte PyroCategory
        {
            get { return _pyroCategory; }
            set { _pyroCategory = value; }
        }

        /// <summary>
        /// Номер датчика в категории
        /// </summary>
        public byte PyroNumber
        {
            get { return _pyroNumber; }
            set { _pyroNumber = value; }
        }

        /// <summary>
        /// Тип датчика
        /// </summary>
        public byte PyroType
        {
            get { return _pyroType; }
            set { _pyroType = value; }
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


        /// <summary>
        /// This is the 1-based position assigned by the owner; XmlIgnore leaves it out of XML
        /// serialization.
        /// </summary>
        [XmlIgnore]
        public int Index { get; set; }

        [XmlIgnore]
        public bool PyroIsSiren
        {
            get
            {
                return PyroType == 24; // MIREVEL_TYPE_PYRO_SIREN
            }
        }


        [XmlIgnore]
        public bool PyroIsWaterLeak
        {
            get
            {
                return PyroType == 8; // MIREVEL_TYPE_PYRO_WATER_LEAK_SENSOR
            }
        }
        #endregion



        #region Constructor & Factory ------------------------------------------------------------------------------------------
        /// <summary>
        /// Конструктор -> Заполнение класса значениями по умолчанию
        /// </summary>
        public DeviceBlockPyronixSensor()
        {
            // Shl is created here because Factory, Read and Write use it without a null check.
            Shl = new DeviceBlockShl();
        }


        /// <summary>
        /// Загрузить заводские настройки
        /// </summary>
        public void Factory()
        {
            PyroType = 0;
            PyroCategory = 0;
            PyroNumber = 0;
            // Index is not touched, so the owner's numbering survives a factory reset.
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
            // Produces exactly TOTAL_SIZE bytes: 1 + 1 + 1 + 2 + 1 + 2 reserve = 8.
            ByteList blist = new ByteList();

            blist.AddByte8(PyroCategory);
            blist.AddByte8(PyroNumber);
            blist.AddByte8(PyroType);
            // For the water-leak type, the Shl flags are set on the object itself before Cfg is
            // serialized. Reading Buffer therefore changes state, and the emitted bytes already
            // carry the flags.
            if (PyroIsWaterLeak)
            {
                Shl.Auto = true;
                Shl.Always = true;
                Shl.IsMark_Water = true;
            }
            blist.AddByte16(Shl.Cfg, Endianess.Little);
            blist.AddByte8(Shl.CfgEx);

            // The reserve is always emitted as zeros.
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
            // Fields are parsed in the exact order Read emits them; the two methods must change
            // together.
            ByteList blist = new ByteList(buffer);

            PyroCategory = blist.GetByte8();
            PyroNumber = blist.GetByte8();
            PyroType = blist.GetByte8();
            Shl.Cfg = blist.GetByte16(Endianess.Little);
            Shl.CfgEx = blist.GetByte8();

            // The mark is applied after Cfg and CfgEx are loaded and before DecideShlTypDetailed,
            // so that call runs with it set.
            if (PyroIsWaterLeak)
            {
                Shl.IsMark_Water = true;
            }
            Shl.DecideShlTypDetailed();

            if (PyroIsSiren)
            {
                // Assigned only for the siren type, and only after DecideShlTypDetailed has run on
                // the loaded bytes.
                Shl.TypDetailedOverride = MirevelShlTypDetailed.RadioSiren;
            }

            // The reserve bytes are consumed so the whole 8-byte slice is read; their values are
            // not kept.
            byte reserved1 = blist.GetByte8();
            byte reserved2 = blist.GetByte8();
        }
        #endregion
    }
}
