/*
 * Packs and parses the device version block: a little-endian 32-bit serial, a device type byte and
 * the four version bytes Hi, Lo, Lit and Base, nine bytes in all. Unlike the other blocks, it
 * carries no leading Version byte in OnRead or OnWrite, and ToString formats the four version
 * bytes through MirevelDeviceVersion.
 */
using System;

namespace SolteRex
{
    public class DeviceBlockVersion : DeviceBlockBase
    {
        private uint _serial;
        private MirevelDeviceTyp _typ;
        private byte _hi;
        private byte _lo;
        private byte _lit;
        private byte _base;

        #region public properties ..
        #region Serial

        public uint Serial
        {
            get { return _serial; }
            set { _serial = value; }
        }

        #endregion
        #region DeviceTyp

        public MirevelDeviceTyp DeviceTyp
        {
            get { return _typ; }
            set { _typ = value; }
        }

        #endregion
        #region Hi

        public byte Hi
        {
            get { return _hi; }
            set { _hi = value; }
        }

        #endregion
        #region Lo

        public byte Lo
        {
            get { return _lo; }
            set { _lo = value; }
        }

        #endregion
        #region Lit

        public byte Lit
        {
            get { return _lit; }
            set { _lit = value; }
        }

        #endregion
        #region Base

        public byte Base
        {
            get { return _base; }
            set { _base = value; }
        }

        #endregion
        #endregion

        #region DeviceBlockVersion constructor

        public DeviceBlockVersion() : base(DeviceBlockBaseTyp.Version)
        {
        }

        #endregion

        #region DeviceBlockVersion overriden method ..

        public override string ToString()
        {
            MirevelDeviceVersion version = new MirevelDeviceVersion(Hi, Lo, Lit, Base);
            return (version.ToString());
        }

        /// <summary>
        /// Clears only the four version bytes; Serial and DeviceTyp keep their current values.
        /// </summary>
        protected override void OnFactory()
        {
            Hi = 0;
            Lo = 0;
            Lit = 0;
            Base = 0;
        }

        protected override byte[] OnRead()
        {
            ByteList list = new ByteList();

            list.AddByte32(Serial, Endianess.Little);
            // The type is written as a single byte, so only values 0-255 survive a round trip.
            list.AddByte8((byte)DeviceTyp);
            list.AddByte8(Hi);
            list.AddByte8(Lo);
            list.AddByte8(Lit);
            list.AddByte8(Base);

            return (list.Buffer);
        }

        protected override bool OnWrite(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);

            Serial = list.GetByte32(Endianess.Little);
            // Any byte converts to the enum, including codes that have no named member.
            DeviceTyp = (MirevelDeviceTyp)list.GetByte8();
            Hi = list.GetByte8();
            Lo = list.GetByte8();
            Lit = list.GetByte8();
            // A received Lit of 32 is stored as 0, so a later OnRead writes 0 where 32 arrived;
            // every other value passes through unchanged.
            if (Lit == 32)
            {
                Lit = 0;
            }
            Base = list.GetByte8();

            return (true);
        }

        #endregion
    }
}
