/*
 * Primary or secondary power record that converts to and from 16 bytes through Buffer: one Control
 * flag byte followed by 15 reserved bytes. Factory clears the reserved bytes and sets Control to
 * true. The owning DeviceBlockPower reads exactly TOTAL_SIZE bytes for each record.
 */
using System;
using System.Xml.Serialization;

namespace SolteRex
{
    //************************** Параметры первичного  и вторичного питания ***********************
    public class MirevelPower
    {
        private const int RESERVED_SIZE = 15;
        public const int TOTAL_SIZE = 16;

        //--- 0 - bit напряжения пренадлежат константам питания/
        // 0 - default     1-user
        private bool _control;
        private byte[] _reserved;

        public bool Control
        {
            get
            {
                return _control;
            }
            set
            {
                _control = value;
            }
        }
        public byte[] Reserved
        {
            get
            {
                return _reserved;
            }
            set
            {
                _reserved = value;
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
        public MirevelPower()
        {
            Reserved = new byte[RESERVED_SIZE];
        }
        public void Factory()
        {
            //-- заводские настройки -----
            Reserved = new byte[RESERVED_SIZE];
            Control = true;
        }
        private byte[] Read()
        {
            ByteList b = new ByteList();

            // Control is encoded as 1 for true and 0 for false.
            b.AddByte8((byte)(Control ? 1 : 0));
            // Reserved is written at its current length, so it must hold 15 bytes for the record
            // to be TOTAL_SIZE long.
            b.AddBuffer(Reserved);

            byte[] buffer = b.Buffer;
            return buffer;
        }
        private void Write(byte[] buffer)
        {
            ByteList b = new ByteList(buffer);

            // Any nonzero byte decodes as true, e.g. 0x02 gives true and 0x00 gives false.
            Control = b.GetByte8() == 0 ? false : true;
            Reserved = b.GetBuffer(RESERVED_SIZE);
        }
    }
}
