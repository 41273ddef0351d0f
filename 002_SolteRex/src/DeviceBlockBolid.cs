using System;
using System.Xml.Serialization;
using System.Windows;
using Newtonsoft.Json;

namespace SolteRex
{
    /// <summary>
    /// Блок конфигурации объекта ОБ-08 "Болид" - 4 байта
    /// </summary>
    public class DeviceBlockBolid : ModuleNotifyBase
    {
        #region Base Variable --------------------------------------------------------------------------------------------------
        /// <summary>
        /// Сетевой адрес устройства -> объект
        /// </summary>
        private uint _address;
        #endregion



        #region Public Field ---------------------------------------------------------------------------------------------------
        /// <summary>
        /// Сетевой адрес устройства -> объект
        /// </summary>
        public uint Address
        {
            get { return _address; }
            set
            {
                _address = value;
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
        public DeviceBlockBolid()
        {

        }

        /// <summary>
        /// Загрузить заводские настройки
        /// </summary>
        public void Factory()
        {
            // Factory sets address 1. A freshly constructed object holds 0 until Factory or Write
            // runs.
            Address = 1;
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
            // The whole 4-byte block is one address, stored low byte first. For example, 1 is
            // stored as 01 00 00 00.
            Address = list.GetByte32(Endianess.Little);
        }

        /// <summary>
        /// Чтение значений из класса
        /// </summary>
        /// <returns></returns>
        private byte[] Read()
        {
            ByteList list = new ByteList();
            // Writes the same 4-byte little-endian layout that Write reads, so a round trip
            // returns the same address.
            list.AddByte32(Address, Endianess.Little);
            return list.Buffer;
        }
        #endregion
    }
}
