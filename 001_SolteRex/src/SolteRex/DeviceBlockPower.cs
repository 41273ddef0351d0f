/*
 * Power-settings block laid out as a version byte, 6 reserved bytes, a one-byte Vin source record,
 * a primary and a secondary MirevelPower record of 16 bytes each, and 24 reserved bytes: 1 + 6 + 1
 * + 16 + 16 + 24 = 64 bytes. OnRead writes the parts in that order from each child's Buffer, and
 * OnWrite slices the incoming buffer the same way using the children's TOTAL_SIZE constants.
 * OnFactory resets every child to its factory state, then turns off secondary power control for
 * device types that have no secondary supply.
 */
using System;
using System.Xml.Serialization;

namespace SolteRex
{
    //****************************** Настройки питания ********************
    public class DeviceBlockPower : DeviceBlockBase
    {
        private const int RESERVED_SIZE_0 = 6;
        private const int RESERVED_SIZE_1 = 24;

        private byte[] _reserved_0;
        private MirevelPowerInSource _internal;
        private MirevelPower _primary;
        private MirevelPower _secondary;
        private byte[] _reserved_1;

        public byte[] Reserved_0
        {
            get
            {
                return _reserved_0;
            }
            set
            {
                _reserved_0 = value;
            }
        }
        public MirevelPowerInSource Internal
        {
            get
            {
                return _internal;
            }
            set
            {
                _internal = value;
            }
        }
        public MirevelPower Primary
        {
            get
            {
                return _primary;
            }
            set
            {
                _primary = value;
            }
        }
        public MirevelPower Secondary
        {
            get
            {
                return _secondary;
            }
            set
            {
                _secondary = value;
            }
        }
        public byte[] Reserved_1
        {
            get
            {
                return _reserved_1;
            }
            set
            {
                _reserved_1 = value;
            }
        }
        //-----------------------
        public DeviceBlockPower()
            : base(DeviceBlockBaseTyp.Power)
        {
            // The constructor creates the child objects because OnFactory, OnRead and OnWrite use
            // them without null checks.
            Reserved_0 = new byte[RESERVED_SIZE_0];
            Internal   = new MirevelPowerInSource();
            Primary    = new MirevelPower();
            Secondary  = new MirevelPower();
            Reserved_1 = new byte[RESERVED_SIZE_1];
        }
        //------ DeviceBlockBase --------------
        protected override void OnFactory()
        {
            Reserved_0 = new byte[RESERVED_SIZE_0];
            Reserved_1 = new byte[RESERVED_SIZE_1];
            // Each child's Factory sets its flag to true, Src12Volt for Internal and Control for
            // the power records.
            Internal.Factory();
            Primary.Factory();
            Secondary.Factory();

            //--- Для стормасток и маняфора нет вторичной ------
            if (TypDevice == MirevelDeviceTyp.Mirag_T4_02 ||
                TypDevice == MirevelDeviceTyp.Mirag_T4_03 ||
                TypDevice == MirevelDeviceTyp.Mirag_iT_01)
            {
                Secondary.Control = false;
            }
        }
        protected override byte[] OnRead()
        {
            ByteList b = new ByteList();

            b.AddByte8((byte)Version);
            // Reserved_0 and Reserved_1 are written at their current lengths, so they must hold
            // exactly 6 and 24 bytes for the offsets OnWrite expects.
            b.AddBuffer(Reserved_0);
            b.AddBuffer(Internal.Buffer);
            b.AddBuffer(Primary.Buffer);
            b.AddBuffer(Secondary.Buffer);
            b.AddBuffer(Reserved_1);

            byte[] buffer = b.Buffer;
            return buffer;
        }
        protected override bool OnWrite(byte[] buffer)
        {
            ByteList b = new ByteList(buffer);

            Version = b.GetByte8();
            Reserved_0 = b.GetBuffer(RESERVED_SIZE_0);
            // Slice lengths come from each child's TOTAL_SIZE, so the layout follows any change to
            // those constants.
            Internal.Buffer = b.GetBuffer(MirevelPowerInSource.TOTAL_SIZE);
            Primary.Buffer = b.GetBuffer(MirevelPower.TOTAL_SIZE);
            Secondary.Buffer = b.GetBuffer(MirevelPower.TOTAL_SIZE);
            Reserved_1 = b.GetBuffer(RESERVED_SIZE_1);
            return true;
        }
    }
}
