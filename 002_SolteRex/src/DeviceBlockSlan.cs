using System;
using System.Xml.Serialization;
using System.Windows;
using Newtonsoft.Json;

namespace SolteRex
{
    /// <summary>
    /// Блок конфигурации объекта "Слан" - 92 байт
    /// </summary>
    public class DeviceBlockSlan : ModuleNotifyBase
    {
        #region Base Variable --------------------------------------------------------------------------------------------------
        /// <summary>
        /// Размер байт свободных
        /// </summary>
        private const int RESERVED1_SIZE = 32;

        /// <summary>
        /// Размер байт свободных
        /// </summary>
        private const int RESERVED3_SIZE = 3;

        /// <summary>
        /// Размер байт свободных
        /// </summary>
        private const int RESERVED4_SIZE = 12;

        /// <summary>
        /// Тип устройства по умолчанию
        /// </summary>
        private const byte DEVICE_SKP_12_01 = 0x40; // object.0

        /// <summary>
        /// Номер первого обслуживаемого шлейфа по умолчанию
        /// </summary>
        private const byte START_INDEX_SHL = 0x08; // object.1


        /// <summary>
        /// Резерв — 1-32
        /// </summary>
        private byte[] _reserved1;

        /// <summary>
        /// Сетевой адрес — разделы 3.3.1.1
        /// </summary>
        private byte _addr;

        /// <summary>
        /// Тип устройства — разделы 3.3.1.2
        /// </summary>
        private byte _device;

        /// <summary>
        /// Номер первого обслуживаемого шлейфа — разделы 3.3.1.3
        /// </summary>
        private byte _shlIndex;

        /// <summary>
        /// Резерв — 36
        /// </summary>
        private byte _reserved2;

        /// <summary>
        /// Выходы «Сухой контакт» -> объект
        /// </summary>
        private byte[] _output;

        /// <summary>
        /// Резерв — 42-44
        /// </summary>
        private byte[] _reserved3;

        /// <summary>
        /// Члейфы -> объект
        /// </summary>
        private DeviceBlockShl[] _sensors;

        /// <summary>
        /// Резерв — 57-68
        /// </summary>
        private byte[] _reserved4;
        #endregion



        #region Public Fields --------------------------------------------------------------------------------------------------
        /// <summary>
        /// Резерв — 1-32
        /// </summary>
        public byte[] Reserved1
        {
            get { return _reserved1; }
            set { _reserved1 = value; }
        }

        /// <summary>
        /// Сетевой адрес — разделы 3.3.1.1
        /// </summary>
        public byte Addr
        {
            get { return _addr; }
            set { _addr = value; }
        }

        /// <summary>
        /// Тип устройства — разделы 3.3.1.2
        /// </summary>
        public byte Device
        {
            get { return _device; }
            set { _device = value; }
        }

        /// <summary>
        /// Номер первого обслуживаемого шлейфа — разделы 3.3.1.3
        /// </summary>
        public byte ShlIndex
        {
            get { return _shlIndex; }
            set { _shlIndex = value; }
        }

        /// <summary>
        /// Резерв — 36
        /// </summary>
        public byte Reserved2
        {
            get { return _reserved2; }
            set { _reserved2 = value; }
        }

        /// <summary>
        /// Выходы «Сухой контакт» -> объект
        /// </summary>
        public byte[] Output
        {
            get { return _output; }
            set
            {
                _output = value;
            }
        }

        /// <summary>
        /// Резерв — 42-44
        /// </summary>
        public byte[] Reserved3
        {
            get { return _reserved3; }
            set { _reserved3 = value; }
        }

        /// <summary>
        /// Члейфы -> объект
        /// </summary>
        public DeviceBlockShl[] Sensors
        {
            get { return _sensors; }
            set
            {
                _sensors = value;
            }
        }

        /// <summary>
        /// Резерв — 57-68
        /// </summary>
        public byte[] Reserved4
        {
            get { return _reserved4; }
            set { _reserved4 = value; }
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
        public DeviceBlockSlan()
        {
            Reserved1 = new byte[RESERVED1_SIZE];
            Reserved3 = new byte[RESERVED3_SIZE];
            Reserved4 = new byte[RESERVED4_SIZE];
            // Five output bytes follow the 4 address bytes at offset 36.
            Output    = new byte[5];
            
            // The sensor count reuses RESERVED4_SIZE, so there are 12 entries of 3 bytes each.
            Sensors = new DeviceBlockShl[RESERVED4_SIZE];
            for (int index = 0; index < RESERVED4_SIZE; index++)
            {
                DeviceBlockShl shl = new DeviceBlockShl();
                // Index counts from 1.
                shl.Index = index + 1;
                Sensors[index] = shl;
            }
        }

        /// <summary>
        /// Загрузить заводские настройки
        /// </summary>
        public void Factory()
        {
            // Reserved2 is not reset here and keeps its last value.
            Addr     = 1;
            Device   = DEVICE_SKP_12_01;
            ShlIndex = START_INDEX_SHL;

            Reserved1 = new byte[RESERVED1_SIZE];
            Reserved3 = new byte[RESERVED3_SIZE];
            Reserved4 = new byte[RESERVED4_SIZE];

            // Factory outputs get the values 5, 6, 7, 8 and 9.
            for (int index = 0; index < 5; index++)
                Output[index] = (byte)(5 + index);

            for (int index = 0; index < RESERVED4_SIZE; index++)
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
            // Layout is 32 reserved bytes, addr, device, first index, 1 reserved byte, 5 outputs
            // and 3 reserved bytes, 44 in all, followed by 12 sensors of 3 bytes (36) and 12
            // reserved bytes, 92 in total.
            Reserved1 = list.GetBuffer(RESERVED1_SIZE);
            Addr = list.GetByte8();
            Device = list.GetByte8();
            ShlIndex = list.GetByte8();
            Reserved2 = list.GetByte8();
            // Output is replaced by a new array read from the buffer.
            Output = list.GetBuffer(5);
            Reserved3 = list.GetBuffer(RESERVED3_SIZE);
            for (int index = 0; index < RESERVED4_SIZE; index++)
            {
                // Each sensor is 3 bytes: Cfg (2 bytes, low first) then CfgEx. The detailed type
                // is decided after both are read.
                Sensors[index].Cfg = list.GetByte16(Endianess.Little);
                Sensors[index].CfgEx = list.GetByte8();
                Sensors[index].DecideShlTypDetailed();
            }
            Reserved4 = list.GetBuffer(RESERVED4_SIZE);
        }

        /// <summary>
        /// Чтение значений из класса
        /// </summary>
        /// <returns></returns>
        private byte[] Read()
        {
            ByteList list = new ByteList();
            list.AddBufferLimited(Reserved1, RESERVED1_SIZE);
            list.AddByte8(Addr);
            list.AddByte8(Device);
            list.AddByte8(ShlIndex);
            list.AddByte8(Reserved2);
            // Output is capped at 5 bytes so that the sensor data stays at offset 44.
            list.AddBufferLimited(Output, 5);
            list.AddBufferLimited(Reserved3, RESERVED3_SIZE);
            for (int index = 0; index < RESERVED4_SIZE; index++)
            {
                // Only Cfg and CfgEx are stored per sensor. Other DeviceBlockShl state is not
                // written.
                list.AddByte16(Sensors[index].Cfg, Endianess.Little);
                list.AddByte8(Sensors[index].CfgEx);
            }
            // The trailing 12 reserved bytes bring the block to 92 bytes.
            list.AddBufferLimited(Reserved4, RESERVED4_SIZE);
            return list.Buffer;
        }
        #endregion
    }
}
