/*
 * Describes one schedule entry and converts it to and from a fixed 16-byte record: type, day mask,
 * hour, minute, a little-endian 16-bit duration and 10 reserved bytes. DeviceBlockSchedules holds
 * 20 of these and slices its buffer by TOTAL_SIZE, so the field layout and that constant must stay
 * in step.
 */
using System;
using System.Xml.Serialization;

namespace SolteRex
{
    public class DeviceBlockSchedule
    {
        // block Reserved для выравнивания 32 бита
        private const int RESERVED_SIZE = 10; //10

        /// <summary>
        /// 1 + 1 + 1 + 1 + 2 + 10 = 16, the sum of the fields Read writes.
        /// </summary>
        public const int TOTAL_SIZE = 16;

        private MirevelScheduleTyp _typ;
        private byte _dayMask;
        private byte _hour;
        private byte _min;
        private ushort _duration;
        private byte[] _reserved;

        public MirevelScheduleTyp Typ
        {
            get { return _typ; }
            set
            {
                _typ = value;
            }
        }

        public byte DayMask
        {
            get { return _dayMask; }
            set
            {
                _dayMask = value;
            }
        }

        public byte Hour
        {
            get { return _hour; }
            set
            {
                _hour = value;
            }
        }

        public byte Min
        {
            get { return _min; }
            set
            {
                _min = value;
            }
        }

        public ushort Duration
        {
            get { return _duration; }
            set
            {
                _duration = value;
            }
        }

        public byte[] Reserved
        {
            get { return _reserved; }
            set
            {
                _reserved = value;
            }
        }

        [XmlIgnore]
        public byte[] Buffer
        {
            get { return Read(); }
            set { Write(value); }
        }

        public DeviceBlockSchedule()
        {
            // Reserved starts as a zeroed 10-byte array, so Read always has reserved bytes to
            // emit.
            Reserved = new byte[RESERVED_SIZE];
        }

        public void Factory()
        {
            Reserved = new byte[RESERVED_SIZE];

            Typ = MirevelScheduleTyp.MaskDay;
            DayMask = 0;
            Hour = 0;
            Min = 0;
            Duration = 0;
        }

        private byte[] Read()
        {
            ByteList bufferList = new ByteList();

            bufferList.AddByte8((byte)Typ);

            bufferList.AddByte8(DayMask);
            bufferList.AddByte8(Hour);
            bufferList.AddByte8(Min);
            // Little-endian: a duration of 300 (0x012C) is stored as 0x2C followed by 0x01.
            bufferList.AddByte16(Duration, Endianess.Little);

            // The RESERVED_SIZE limit ties this part to the 10 reserved bytes counted in
            // TOTAL_SIZE.
            bufferList.AddBufferLimited(Reserved, RESERVED_SIZE);

            return bufferList.Buffer;
        }

        private void Write(byte[] buffer)
        {
            ByteList bufferList = new ByteList(buffer);

            // Fields are read in the same order Read writes them, and Reserved is replaced by the
            // 10 bytes read back.
            Typ = (MirevelScheduleTyp)bufferList.GetByte8();
            DayMask = bufferList.GetByte8();
            Hour = bufferList.GetByte8();
            Min = bufferList.GetByte8();
            Duration = bufferList.GetByte16(Endianess.Little);
            Reserved = bufferList.GetBuffer(RESERVED_SIZE);
        }
    }
}
