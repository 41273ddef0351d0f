/*
 * Holds 20 schedule entries behind an 8-byte header of one version byte and 7 reserved bytes. It
 * converts them to and from a 328-byte image: 8 + 20 × 16. Each entry is packed and unpacked by
 * DeviceBlockSchedule through its Buffer property.
 */
using System;

namespace SolteRex
{
    public class DeviceBlockSchedules : DeviceBlockBase
    {
        private const int RESERVED_SIZE = 7;

        private byte[] _reserved;

        private DeviceBlockSchedule[] _schedules;

        public byte[] Reserved
        {
            get { return _reserved; }
            set
            {
                _reserved = value;
            }
        }

        public DeviceBlockSchedule[] Schedules
        {
            get { return _schedules; }
            set
            {
                _schedules = value;
            }
        }

        public DeviceBlockSchedules()
            : base(DeviceBlockBaseTyp.Schedules)
        {
            Reserved = new byte[RESERVED_SIZE];

            // The 20 entries are created once here; factory reset and OnWrite only refill them in
            // place.
            Schedules = new DeviceBlockSchedule[20];

            for (int i = 0; i < 20; i++)
            {
                Schedules[i] = new DeviceBlockSchedule();
            }
        }

        protected override void OnFactory()
        {
            Reserved = new byte[RESERVED_SIZE];

            for (int i = 0; i < 20; i++)
            {
                Schedules[i].Factory();
            }
        }

        protected override byte[] OnRead()
        {
            ByteList buffer = new ByteList();

            buffer.AddByte8(Version);
            buffer.AddBufferLimited(Reserved, RESERVED_SIZE);

            for (int i = 0; i < 20; i++)
            {
                buffer.AddBuffer(Schedules[i].Buffer);
            }

            return buffer.Buffer;
        }

        protected override bool OnWrite(byte[] buffer)
        {
            ByteList bufferList = new ByteList(buffer);

            // Version is taken from the image and replaces the value held by the base block.
            Version = bufferList.GetByte8();
            Reserved = bufferList.GetBuffer(RESERVED_SIZE);

            for (int i = 0; i < 20; i++)
            {
                // Entry i occupies bytes 8 + 16·i through 8 + 16·i + 15; entry 3, for example,
                // starts at byte 56.
                Schedules[i].Buffer = bufferList.GetBuffer(DeviceBlockSchedule.TOTAL_SIZE);
            }

            return true;
        }

    }
}
