/*
 * One-byte record for the Vin input selection, converted through the Buffer property. Factory
 * selects 12 V by setting Src12Volt to true. DeviceBlockPower reads TOTAL_SIZE, one byte, for this
 * record.
 */
using System;
using System.Xml.Serialization;

namespace SolteRex
{
    //************************** Параметры входа Vin ***********************
    public class MirevelPowerInSource
    {
        public const int TOTAL_SIZE = 1;

        //--- 0 - bit напряжения поступающее на разръем Vin
        // 0 - 6v     1-12v
        private bool _src12Volt;

        public bool Src12Volt
        {
            get
            {
                return _src12Volt;
            }
            set
            {
                _src12Volt = value;
            }
        }

        //-- Для сериализации -------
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
        //---------------------
        public MirevelPowerInSource()
        {
        }
        public void Factory()
        {
            //-- заводские настройки = 12 Vin -----
            Src12Volt = true;
        }
        private byte[] Read()
        {
            ByteList b = new ByteList();

            // Only the values 0 and 1 are produced, and the value is narrowed to a single byte
            // below.
            UInt16 v = (UInt16)(Src12Volt ? 1 : 0);

            b.AddByte8((byte)v);

            byte[] buffer = b.Buffer;
            return buffer;
        }
        private void Write(byte[] buffer)
        {
            ByteList b = new ByteList(buffer);

            UInt16 v = b.GetByte8();

            // Only bit 0 is tested and the other bits are ignored, e.g. 0x03 gives true and 0x02
            // gives false.
            Src12Volt = (v & 1) == 0 ? false : true;
        }
    }
}
