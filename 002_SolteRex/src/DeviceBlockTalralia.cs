using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows;
using Newtonsoft.Json;

namespace SolteRex
{
    /// <summary>
    /// Блок конфигурации объекта шлейфов "Рилта" - 544 байт
    /// </summary>
    public class DeviceBlockTalralia : ModuleNotifyBase
    {
        #region Base Variable --------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Размер байт свободных
        /// </summary>
        private const int RESERVED_SIZE = 22;

        /// <summary>
        /// Заводской CID сообщения -> Рилта 24-30
        /// </summary>
        private const int FACTORY_CID = 7;

        /// <summary>
        /// Заводское значение времени разрыва канала связи
        /// </summary>
        private const int FACTORY_LINK_TIME = 60;


        /// <summary>
        /// Частота -> 31-34
        /// </summary>
        private uint _freq;

        /// <summary>
        /// CID сообщения -> Рилта 24-30
        /// </summary>
        private byte _cid;

        /// <summary>
        /// Время разрыва канала связи (секунды) -> Рилта 16-23
        /// </summary>
        private ushort _timeLink;

        /// <summary>
        /// Отправлять тревогу если связь прервана -> Рилта 9-15
        /// </summary>
        private byte _flagLinkAlarm;

        /// <summary>
        /// Зашифрованный обмен -> Рилта 1-8
        /// </summary>
        private byte _flagCrypt;

        /// <summary>
        /// Литера устройства -> Рилта 17 объект
        /// </summary>
        private byte _litera;

        /// <summary>
        /// Резерв — 35-57
        /// </summary>
        private byte[] _reserved;

        /// <summary>
        /// Шлейфы -> Рилта 450-1265
        /// </summary>
        private DeviceBlockTalraliaSensor[] _sensors;
        #endregion



        #region Public Field ---------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Частота -> 31-34
        /// </summary>
        public uint Freq
        {
            get { return _freq; }
            set
            {
                _freq = value;
            }
        }

        /// <summary>
        /// CID сообщения -> Рилта 24-30
        /// </summary>
        public byte Cid
        {
            get { return _cid; }
            set
            {
                _cid = value;
            }
        }

        /// <summary>
        /// Время разрыва канала связи (секунды) -> Рилта 16-23
        /// </summary>
        public ushort TimeLink
        {
            get { return _timeLink; }
            set
            {
                _timeLink = value;
            }
        }

        /// <summary>
        /// Отправлять тревогу если связь прервана -> Рилта 9-15
        /// </summary>
        public byte FlagLinkAlarm
        {
            get { return _flagLinkAlarm; }
            set
            {
                _flagLinkAlarm = value;
            }
        }

        /// <summary>
        /// Зашифрованный обмен -> Рилта 1-8
        /// </summary>
        public byte FlagCrypt
        {
            get { return _flagCrypt; }
            set
            {
                _flagCrypt = value;
            }
        }

        /// <summary>
        /// Литера устройства -> Рилта 17 объект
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
        /// Резерв — 35-57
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
        /// Шлейфы -> Рилта 450-1265
        /// </summary>
        public DeviceBlockTalraliaSensor[] Sensors
        {
            get { return _sensors; }
            set
            {
                _sensors = value;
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
        public DeviceBlockTalralia()
        {
            // Reserved bytes start zeroed so that Read writes 22 zero bytes until a device buffer
            // has been loaded.
            Reserved = new byte[RESERVED_SIZE];
            // 32 sensors of 16 bytes each follow a 32-byte header, which gives the 544-byte block:
            // 4+1+2+1+1+1+22 = 32 and 32*16 = 512.
            Sensors = new DeviceBlockTalraliaSensor[32];
            for (int index = 0; index < 32; index++)
            {
                DeviceBlockTalraliaSensor sensor = new DeviceBlockTalraliaSensor();
                // Index counts from 1 for display, so sensor 1 sits at array slot 0.
                sensor.Index = index + 1;
                Sensors[index] = sensor;
            }

            // The constructor sets only the crypt flag and litera. Freq, Cid, TimeLink and
            // FlagLinkAlarm stay zero until Factory or Write runs.
            FlagCrypt = 1;
            Litera    = 1;
        }

        /// <summary>
        /// Загрузить заводские настройки
        /// </summary>
        public void Factory()
        {
            // A new array replaces the reserved bytes, so any caller holding the old array keeps
            // its stale contents.
            Reserved = new byte[RESERVED_SIZE];
            Freq = 0;
            Cid = FACTORY_CID;
            TimeLink = FACTORY_LINK_TIME;
            FlagLinkAlarm = 2;
            FlagCrypt     = 1;
            Litera  = 1;
            // Every sensor object is reset in place and keeps its Index.
            for (int index = 0; index < 32; index++)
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
            // Fields are read in exactly the order Read writes them. Reordering either method
            // shifts every later field.
            ByteList list = new ByteList(buffer);
            // Freq is 4 bytes and TimeLink is 2 bytes, both low byte first. For example, 60 is
            // stored as 3C 00.
            Freq = list.GetByte32(Endianess.Little);
            Cid = list.GetByte8();
            TimeLink = list.GetByte16(Endianess.Little);
            FlagLinkAlarm = list.GetByte8();
            FlagCrypt = list.GetByte8();

            Litera = list.GetByte8();
            // Any litera outside 1..4, including 0, is replaced by 1 so the model always holds a
            // value in that range.
            if (Litera < 1 || Litera > 4) Litera = 1;

            Reserved = list.GetBuffer(RESERVED_SIZE);
            // Each sensor takes the next 16 bytes, at offsets 32, 48 and so on up to 528.
            for (int index = 0; index < 32; index++)
                Sensors[index].Buffer = list.GetBuffer(DeviceBlockTalraliaSensor.TOTAL_SIZE);
        }

        /// <summary>
        /// Чтение значений из класса
        /// </summary>
        /// <returns></returns>
        private byte[] Read()
        {
            ByteList list = new ByteList();
            list.AddByte32(Freq, Endianess.Little);
            list.AddByte8(Cid);
            list.AddByte16(TimeLink, Endianess.Little);
            list.AddByte8(FlagLinkAlarm);
            list.AddByte8(FlagCrypt);

            list.AddByte8(Litera);

            // Writes at most 22 reserved bytes so the sensor table always starts at offset 32.
            list.AddBufferLimited(Reserved, RESERVED_SIZE);
            for (int index = 0; index < 32; index++)
                list.AddBuffer(Sensors[index].Buffer);

            return list.Buffer;
        }



        /// <summary>
        /// Получение списка всех датчиков типа Ретранслятор
        /// </summary>
        /// <returns></returns>
        public List<DeviceBlockTalraliaSensor> GetRouterList()
        {
            // Returns the sensor objects themselves, so a change to an item in the list changes
            // this block.
            List<DeviceBlockTalraliaSensor> list = new List<DeviceBlockTalraliaSensor>();
            for (int index = 0; index < 32; index++)
            {
                if (Sensors[index].IsRouter)
                    list.Add(Sensors[index]);
            }
            return list;
        }


        /// <summary>
        /// Получение логического адреса ретранслятора
        /// </summary>
        /// <param name="phy"></param>
        /// <returns></returns>
        public byte GetRouterAddrLog(byte phy)
        {
            // The first sensor whose physical address matches wins. 0 means no match, which is
            // also what a sensor with logical address 0 returns.
            for (int index = 0; index < 32; index++)
            {
                if (Sensors[index].AdrPhy == phy)
                    return Sensors[index].AdrLog;
            }
            return 0;
        }
        #endregion
    }
}
