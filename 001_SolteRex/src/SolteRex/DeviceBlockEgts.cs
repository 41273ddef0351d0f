/*
 * Holds the Egts settings block, made of a version byte, two reserved byte areas and login and
 * password strings, and converts it to and from a byte array. OnRead packs the fields into a
 * ByteList, and OnWrite unpacks a buffer back into them. Both methods walk the same field order,
 * so any layout change must be made in both together.
 */
using System;
using System.Text;

namespace SolteRex
{
    public class DeviceBlockEgts : DeviceBlockBase
    {
        private const int RESERVED_SIZE_0 = 7;
        private const int RESERVED_SIZE_1 = 48;
        /// <summary>
        /// Public width passed to both the writes and the reads of Login and Pass; changing it
        /// shifts every field that follows Login.
        /// </summary>
        public const int TEXT_SIZE = 36;

        private byte[] _reserved_0;
        private byte[] _reserved_1;
        private string _login;
        private string _pass;

        #region DATA PROPERTIES...

        public byte[] Reserved_0
        {
            get { return _reserved_0; }
            set { _reserved_0 = value; }
        }

        public byte[] Reserved_1
        {
            get { return _reserved_1; }
            set { _reserved_1 = value; }
        }
        public string Login
        {
            get { return _login; }
            set { _login = value; }
        }
        public string Pass
        {
            get { return _pass; }
            set { _pass = value; }
        }
        #endregion

        #region CONSTRUCTOR...

        public DeviceBlockEgts()
            : base(DeviceBlockBaseTyp.Egts)
        {

            // The constructor and OnFactory set the same defaults, zero-filled reserved areas and
            // empty strings, so a new block and a factory-reset block serialize the same way.
            _reserved_0 = new byte[RESERVED_SIZE_0];
            _reserved_1 = new byte[RESERVED_SIZE_1];
            _login = "";
            _pass = "";
        }
        #endregion

        protected override void OnFactory()
        {
            _reserved_0 = new byte[RESERVED_SIZE_0];
            _reserved_1 = new byte[RESERVED_SIZE_1];
            _login = "";
            _pass = "";
        }

        protected override byte[] OnRead()
        {
            ByteList data = new ByteList();
            data.AddByte8(this.Version);
            data.AddBufferLimited(this.Reserved_0, RESERVED_SIZE_0);
            data.AddString(this.Login, TEXT_SIZE);
            data.AddString(this.Pass, TEXT_SIZE);
            data.AddBufferLimited(this.Reserved_1, RESERVED_SIZE_1);
            return data.Buffer;
        }

        protected override bool OnWrite(byte[] buffer)
        {
            ByteList data = new ByteList(buffer);
            this.Version = data.GetByte8();
            this.Reserved_0 = data.GetBuffer(RESERVED_SIZE_0);
            this.Login = data.GetString(TEXT_SIZE, null);
            this.Pass = data.GetString(TEXT_SIZE, null);
            this.Reserved_1 = data.GetBuffer(RESERVED_SIZE_1);
            return true;
        }
    }
}
