/*
 * Holds the Bluetooth settings block and converts it to and from the device's byte layout. OnRead
 * packs the fields into a ByteList in a fixed order, and OnWrite unpacks a received buffer in that
 * same order, so the two must always be changed together. The constructor runs OnFactory, which
 * gives every field a default and creates the MacAddr holder that OnWrite later fills in place.
 */
using System;
using System.Text;

namespace SolteRex
{
    public class DeviceBlockBluetooth : DeviceBlockBase
    {
        /// <summary>
        /// These are the byte counts of the fixed-size fields. Together with the one-byte version
        /// and the one-byte state they add up to 1 + 5 + 1 + 6 + 51 = 64 bytes.
        /// </summary>
        private const int RESERVED_SIZE = 51;
        private const int PIN_SIZE = 5;
        private const int MAC_SIZE = 6;

        private string _bluePin;
        public string BluePin
        {
            get { return _bluePin; }
            set { _bluePin = value; } 
        }

        private byte _blueState;
        public byte BlueState
        {
            get { return _blueState; }
            set { _blueState = value; } 
        }

        private string _blueName;
        public string BlueName
        {
            get { return _blueName; }
            set { _blueName = value; } 
        }

        private MacAddr _blueAdr;
        public MacAddr BlueAdr
        {
            get { return _blueAdr; }
            set { _blueAdr = value; } 
        }

        private byte[] _reserved;

        public byte[] Reserved
        {
            get { return _reserved; }
            set { _reserved = value; } 
        }

        public DeviceBlockBluetooth()
            : base(DeviceBlockBaseTyp.Bluetooth)
        {
            this.OnFactory();
        }

        protected override void OnFactory()
        {
            this.Reserved = new byte[RESERVED_SIZE];

            this.BluePin = "0000";
            this.BlueState = 0;
            this.BlueName = "";
            this.BlueAdr = new MacAddr();
        }

        protected override byte[] OnRead()
        {
            ByteList buffer = new ByteList();

            buffer.AddByte8(this.Version);
            buffer.AddString(this.BluePin, PIN_SIZE);
            buffer.AddByte8(this.BlueState);
            buffer.AddBufferLimited(this.BlueAdr.Buffer, MAC_SIZE);
            buffer.AddBufferLimited(this.Reserved, RESERVED_SIZE);

            return buffer.Buffer;
        }

        protected override bool OnWrite(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);

            this.Version = list.GetByte8();
            this.BluePin = list.GetString(PIN_SIZE);
            this.BlueState = list.GetByte8();
            // Sets the buffer of the existing MacAddr instead of creating a new one, so BlueAdr
            // must not be null here; the constructor's OnFactory call provides it.
            this.BlueAdr.Buffer = list.GetBuffer(MAC_SIZE);
            this.Reserved = list.GetBuffer(RESERVED_SIZE);
            
            return true;
        }

        /// <summary>
        /// Does not touch IsSupportedByFirmware, so the device version has no effect on this block.
        /// </summary>
        protected override void OnSetVerDevice()
        {
        }
    }
}
