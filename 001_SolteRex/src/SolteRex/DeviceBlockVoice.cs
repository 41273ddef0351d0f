/*
 * Holds the Voice settings block and converts it to and from a byte array. The block is a version
 * byte, a flag byte, a 16-bit time, a reserved area, four auto-answer bytes and a fixed pair of
 * endpoint sub-blocks. OnRead serializes the fields in a fixed order and OnWrite parses a buffer
 * in that same order, so the two must change together. The endpoint array is created in the
 * constructor, and later calls reset or refill those existing objects.
 */
using System;

namespace SolteRex
{
    public class DeviceBlockVoice : DeviceBlockBase
    {
        private const int RESERVED_SIZE = 8;
        private const int ENDPOINT_COUNT = 2;
        private const int TEST_TIME_DEFAULT = 300;

        private byte _flag;
        private ushort _time;
        private byte _autoanswer_1_1;
        private byte _autoanswer_1_2;
        private byte _autoanswer_2_1;
        private byte _autoanswer_2_2;
        private byte[] _reserved;
        /// <summary>
        /// Sized to ENDPOINT_COUNT by the constructor. OnFactory, OnRead and OnWrite index slots 0
        /// and 1 and expect each to hold an object, so an array assigned through Points must keep
        /// that length with no null slots.
        /// </summary>
        private DeviceBlockEndPoint[] _points;

        #region DATA PROPERTIES...

        public byte Flag
        {
            get { return _flag; }
            set { _flag = value; }
        }

        public ushort Time
        {
            get { return _time; }
            set { _time = value; }
        }

        public byte Autoanswer_1_1
        {
            get { return _autoanswer_1_1; }
            set { _autoanswer_1_1 = value; }
        }

        public byte Autoanswer_1_2
        {
            get { return _autoanswer_1_2; }
            set { _autoanswer_1_2 = value; }
        }

        public byte Autoanswer_2_1
        {
            get { return _autoanswer_2_1; }
            set { _autoanswer_2_1 = value; }
        }

        public byte Autoanswer_2_2
        {
            get { return _autoanswer_2_2; }
            set { _autoanswer_2_2 = value; }
        }

        public byte[] Reserved
        {
            get { return _reserved; }
            set { _reserved = value; }
        }

        public DeviceBlockEndPoint[] Points
        {
            get { return _points; }
            set { _points = value; }
        }

        #endregion

        #region CONSTRUCTOR...

        public DeviceBlockVoice()
            : base(DeviceBlockBaseTyp.Voice)
        {
            this.Reserved = new byte[RESERVED_SIZE];
            this.Points = new DeviceBlockEndPoint[ENDPOINT_COUNT];
            for (int idx = 0; idx < ENDPOINT_COUNT; idx++)
            {
                this.Points[idx] = new DeviceBlockEndPoint();
            }
        }
        #endregion

        protected override void OnFactory()
        {
            this.Reserved = new byte[RESERVED_SIZE];
            this.Flag = 0;
            // Time is given its default of 300 only here; a block that is constructed but never
            // factory-reset keeps Time at 0.
            this.Time = TEST_TIME_DEFAULT;
            this.Autoanswer_1_1 = 0;
            this.Autoanswer_1_2 = 0;
            this.Autoanswer_2_1 = 0;
            this.Autoanswer_2_2 = 0;

            for (int idx = 0; idx < ENDPOINT_COUNT; idx++)
            {
                this.Points[idx].Factory();
            }
        }

        protected override byte[] OnRead()
        {
            ByteList data = new ByteList();
            data.AddByte8(this.Version);
            // For the two Mirag_DT device types the flag is cleared before it is written. Because
            // the property itself is set, the object keeps Flag as 0 after the call too.
            if ((this.TypDevice == MirevelDeviceTyp.Mirag_DT_01) || (this.TypDevice == MirevelDeviceTyp.Mirag_DT_02))
            {
                this.Flag = 0;
            }
            data.AddByte8(this.Flag);
            data.AddByte16(this.Time, Endianess.Little);
            data.AddBufferLimited(this.Reserved, RESERVED_SIZE);
            data.AddByte8(this.Autoanswer_1_1);
            data.AddByte8(this.Autoanswer_1_2);
            data.AddByte8(this.Autoanswer_2_1);
            data.AddByte8(this.Autoanswer_2_2);
            for (int idx = 0; idx < ENDPOINT_COUNT; idx++)
            {
                // Each endpoint contributes its own serialized Buffer, endpoint 0 before endpoint
                // 1.
                data.AddBuffer(this.Points[idx].Buffer);
            }
            return data.Buffer;
        }

        protected override bool OnWrite(byte[] buffer)
        {
            ByteList data = new ByteList(buffer);
            this.Version = data.GetByte8();
            this.Flag = data.GetByte8();
            // Decoded as little-endian, matching how OnRead writes Time.
            this.Time = data.GetByte16(Endianess.Little);
            this.Reserved = data.GetBuffer(RESERVED_SIZE);
            this.Autoanswer_1_1 = data.GetByte8();
            this.Autoanswer_1_2 = data.GetByte8();
            this.Autoanswer_2_1 = data.GetByte8();
            this.Autoanswer_2_2 = data.GetByte8();
            for (int idx = 0; idx < ENDPOINT_COUNT; idx++)
            {
                // Each endpoint is filled from a 32-byte slice, and the bytes go into its Buffer,
                // so the existing endpoint objects are refilled rather than replaced.
                this.Points[idx].Buffer = data.GetBuffer(32);
            }

            return true;
        }
    }
}
