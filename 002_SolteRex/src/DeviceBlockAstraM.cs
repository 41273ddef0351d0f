/*
 * Maps the 560-byte configuration block of a radio receiver to objects and back. DeviceBlockAstraM
 * holds three header bytes, a 29-byte reserve and 66 DeviceBlockAstraMSensor records, and its
 * Buffer property serializes them in that fixed order. Each sensor turns its own 8 bytes into a
 * number, a type and a DeviceBlockShl configuration, so the receiver's Read and Write just walk
 * the sensors in array order at fixed offsets. Getting Buffer builds bytes from the current
 * fields. Setting Buffer parses bytes into the existing objects, so the constructor must have
 * filled Sensors first.
 */
using System;
using System.Xml.Serialization;
using System.Windows;
using Newtonsoft.Json;

namespace SolteRex
{
    /// <summary>
    /// Блок конфигурации радио сенсора "Astra-M"
    /// </summary>
    public class DeviceBlockAstraMSensor : ModuleNotifyBase
    {
        #region Base Variable --------------------------------------------------------------------------------------------------
        /// <summary>
        /// Размер сенсора в байтах
        /// </summary>
        public const int TOTAL_SIZE = 8;


        /// <summary>
        /// Номер датчика
        /// </summary>
        private ushort _astraMNumber;

        /// <summary>
        /// Тип датчика
        /// </summary>
        private byte _astraMType;

        /// <summary>
        /// Служебная информация
        /// </summary>
        private DeviceBlockShl _shl;
        #endregion



        #region Public Fields --------------------------------------------------------------------------------------------------
        /// <summary>
        /// Номер датчика
        /// </summary>
        public ushort AstraMNumber
        {
            get { return _astraMNumber; }
            set { _astraMNumber = value; }
        }

        /// <summary>
        /// Тип датчика
        /// </summary>
        public byte AstraMType
        {
            get { return _astraMType; }
            set { _astraMType = value; }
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
        #endregion



        #region Constructor & Factory ------------------------------------------------------------------------------------------
        /// <summary>
        /// Конструктор -> Заполнение класса значениями по умолчанию
        /// </summary>
        public DeviceBlockAstraMSensor()
        {
            // Each sensor owns its DeviceBlockShl from construction, because Factory, Read and
            // Write all use Shl without a null check.
            Shl = new DeviceBlockShl();
        }


        /// <summary>
        /// Загрузить заводские настройки
        /// </summary>
        public void Factory()
        {
            AstraMType = 0;
            AstraMNumber = 0;
            // Only the sensor's own fields and its Shl are reset; Index keeps the value the owning
            // receiver gave it.
            Shl.Factory();
        }


        /// <summary>
        /// This is the 1-based position of the sensor in the owning receiver, set by
        /// DeviceBlockAstraM's constructor. XmlIgnore keeps it out of XML serialization.
        /// </summary>
        [XmlIgnore]
        public int Index { get; set; }

        [XmlIgnore]
        public bool AstraMIsSiren
        {
            get
            {
                return false;
            }
        }


        [XmlIgnore]
        public bool AstraMIsWaterLeak
        {
            get
            {
                // This is true only for the type value 89. Read and Write use it to force the
                // water-leak settings onto Shl.
                return AstraMType == 89;
            }
        }
        #endregion



        #region Private Methods ------------------------------------------------------------------------------------------------
        /// <summary>
        /// Чтение значений из класса
        /// </summary>
        /// <returns></returns>
        private byte[] Read()
        {
            // Builds the 8-byte image: a 2-byte number, a 1-byte type, a 2-byte Shl.Cfg, a 1-byte
            // Shl.CfgEx and two reserve bytes. That adds up to TOTAL_SIZE, so the receiver can cut
            // its buffer into sensors by that size.
            ByteList blist = new ByteList();

            blist.AddByte16(AstraMNumber, Endianess.Little);
            blist.AddByte8(AstraMType);
            // Reading Buffer has a side effect for the water-leak type: the Shl flags are set on
            // the object itself before Cfg is serialized. The emitted Cfg and CfgEx then include
            // them, and the flags stay set afterwards.
            if (AstraMIsWaterLeak)
            {
                Shl.Auto = true;
                Shl.Always = true;
                Shl.IsMark_Water = true;
            }
            blist.AddByte16(Shl.Cfg, Endianess.Little);
            blist.AddByte8(Shl.CfgEx);

            // The reserve is always written as zeros, whatever bytes the device last sent in those
            // positions.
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
            // Fields are taken in the same order Read writes them. Changing one order without the
            // other shifts every later field.
            ByteList blist = new ByteList(buffer);

            AstraMNumber = blist.GetByte16(Endianess.Little);
            AstraMType = blist.GetByte8();
            Shl.Cfg = blist.GetByte16(Endianess.Little);
            Shl.CfgEx = blist.GetByte8();

            // The water mark is applied after Cfg and CfgEx are loaded and before
            // DecideShlTypDetailed, so that call already runs with the mark set.
            if (AstraMIsWaterLeak)
            {
                Shl.IsMark_Water = true;
            }
            Shl.DecideShlTypDetailed();

            if (AstraMIsSiren)
            {
                Shl.TypDetailedOverride = MirevelShlTypDetailed.RadioSiren;
            }

            // The two reserve bytes are consumed so the parse covers all TOTAL_SIZE bytes; their
            // values are not kept.
            byte reserved1 = blist.GetByte8();
            byte reserved2 = blist.GetByte8();
        }
        #endregion
    }





    /// <summary>
    /// Блок конфигурации объекта радио приёмника "Astra-M" - 560 байт
    /// </summary>
    public class DeviceBlockAstraM : ModuleNotifyBase
    {
        #region Base Variable --------------------------------------------------------------------------------------------------
        /// <summary>
        /// Размер байт свободных
        /// </summary>
        private const int RESERVED_SIZE = 29;


        /// <summary>
        /// Литера устройства -> объект
        /// </summary>
        private byte _litera;

        /// <summary>
        /// Тип РК -> объект
        /// </summary>
        private byte _typeRK;

        /// <summary>
        /// Время канала -> объект
        /// </summary>
        private byte _chnTime;

        /// <summary>
        /// Резерв
        /// </summary>
        private byte[] _reserved;

        /// <summary>
        /// Датчики -> объект
        /// </summary>
        private DeviceBlockAstraMSensor[] _astraMDev;
        #endregion



        #region Public Field ---------------------------------------------------------------------------------------------------
        /// <summary>
        /// Литера устройства -> объект
        /// </summary>
        public byte Litera
        {
            get { return _litera; }
            set
            {
                _litera = value;
            }
        }

        /// <summary>
        /// Тип РК -> объект
        /// </summary>
        public byte TypeRK
        {
            get { return _typeRK; }
            set
            {
                _typeRK = value;
            }
        }

        /// <summary>
        /// Время канала -> объект
        /// </summary>
        public byte ChnTime
        {
            get { return _chnTime; }
            set
            {
                _chnTime = value;
            }
        }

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
        public DeviceBlockAstraMSensor[] Sensors
        {
            get { return _astraMDev; }
            set
            {
                _astraMDev = value;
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
        public DeviceBlockAstraM()
        {
            // Creates 66 sensors numbered 1 to 66 through Index. It also sets the header defaults
            // that Factory loads too: Litera 1, TypeRK 0, ChnTime 60.
            Reserved = new byte[RESERVED_SIZE];
            Sensors = new DeviceBlockAstraMSensor[66];
            for (int index = 0; index < 66; index++)
            {
                DeviceBlockAstraMSensor pyronix = new DeviceBlockAstraMSensor();
                pyronix.Index = index + 1;
                Sensors[index] = pyronix;
            }

            Litera = 1;
            TypeRK = 0;
            ChnTime = 60;
        }


        /// <summary>
        /// Загрузить заводские настройки
        /// </summary>
        public void Factory()
        {
            // Resets the existing sensor objects in place instead of replacing them, so their
            // Index numbers and any outside references to them survive. Only Reserved gets a fresh
            // zero-filled array.
            Reserved = new byte[RESERVED_SIZE];
            for (int index = 0; index < 66; index++)
                Sensors[index].Factory();

            Litera = 1;
            TypeRK = 0;
            ChnTime = 60;
        }
        #endregion



        #region Private Methods -------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Запись значений в класс из буфера
        /// </summary>
        /// <param name="buffer"></param>
        private void Write(byte[] buffer)
        {
            // Expects 3 + 29 + 66 × 8 = 560 bytes. The cursor in list advances with each Get call,
            // so sensor 1 starts at offset 32 and sensor 66 at offset 552.
            ByteList list = new ByteList(buffer);
            Litera = list.GetByte8();
            // A Litera outside 1 to 4 is replaced with 1. A stored 0 or 7 therefore loads as 1,
            // and Read later sends 1 back to the device.
            if (Litera < 1 || Litera > 4) Litera = 1;
            TypeRK = list.GetByte8();
            ChnTime = list.GetByte8();

            Reserved = list.GetBuffer(RESERVED_SIZE);
            // Each sensor receives its own 8-byte slice in array order and parses it through its
            // Buffer setter.
            for (int index = 0; index < 66; index++)
                Sensors[index].Buffer = list.GetBuffer(DeviceBlockAstraMSensor.TOTAL_SIZE);
        }

        /// <summary>
        /// Чтение значений из класса
        /// </summary>
        /// <returns></returns>
        private byte[] Read()
        {
            ByteList list = new ByteList();

            // The header order Litera, TypeRK, ChnTime must mirror Write.
            list.AddByte8(Litera);
            list.AddByte8(TypeRK);
            list.AddByte8(ChnTime);

            // The reserve is passed with RESERVED_SIZE as its limit, matching the 29 bytes Write
            // takes, so the sensor records line up at offset 32 in both directions.
            list.AddBufferLimited(Reserved, RESERVED_SIZE);
            for (int index = 0; index < 66; index++)
                list.AddBuffer(Sensors[index].Buffer);

            return list.Buffer;
        }
        #endregion
    }
}
