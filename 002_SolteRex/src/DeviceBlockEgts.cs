/*
 * Holds the cloud-connection login and password block and converts it to and from the device's
 * binary image. OnFactory resets it, OnRead lays out version, a reserved run, login, password and
 * a second reserved run, and OnWrite consumes the same fields in the same order and widths.
 * Keeping those two sequences identical is what lets an image that was written read back
 * unchanged.
 */
using System;
using System.Text;

namespace SolteRex
{
    /// <summary>
    /// Параметры Подключение к облаку
    /// </summary>
    public class DeviceBlockEgts : DeviceBlockBase
    {
        /// <summary>
        /// Размер бинарника
        /// </summary>
        const int RESERVED_SIZE_0 = 7;
        /// <summary>
        /// The fields add up to 1 + 7 + 36 + 36 + 48 = 128 bytes: version byte, first reserved run,
        /// login, password, then second reserved run.
        /// </summary>
        const int RESERVED_SIZE_1 = 48;
        public const int TEXT_SIZE = 36;

        byte[] _reserved_0;
        byte[] _reserved_1;

        string _login;
        string _pass;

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

        /// <summary>
        /// login[LT_LOGIN_PASS_SIZE];
        /// </summary>
        public string Login
        {
            get { return _login; }
            set { _login = value; }
        }
        /// <summary>
        /// pass[LT_LOGIN_PASS_SIZE];
        /// </summary>
        public string Pass
        {
            get { return _pass; }
            set { _pass = value; }
        }

        /// <summary>
        /// Starts in the same state OnFactory produces: zero-filled reserved runs and empty login
        /// and password.
        /// </summary>
        public DeviceBlockEgts() : base(DeviceBlockBaseTyp.Egts)
        {
            Reserved_0 = new byte[RESERVED_SIZE_0];
            Reserved_1 = new byte[RESERVED_SIZE_1];

            Login = "";
            Pass = "";
        }

        protected override void OnFactory()
        {
            Reserved_0 = new byte[RESERVED_SIZE_0];
            Reserved_1 = new byte[RESERVED_SIZE_1];

            Login = "";
            Pass = "";
        }
        protected override byte[] OnRead()
        {
            var b = new ByteList();
            b.AddByte8(Version);

            b.AddBufferLimited(Reserved_0, RESERVED_SIZE_0);
            b.AddString(Login, TEXT_SIZE);
            b.AddString(Pass, TEXT_SIZE);

            b.AddBufferLimited(Reserved_1, RESERVED_SIZE_1);

            return b.Buffer;
        }

        /// <summary>
        /// Reserved runs are stored exactly as read, so bytes this class does not interpret survive
        /// a write followed by a read.
        /// </summary>
        protected override bool OnWrite(byte[] buffer)
        {
            var b = new ByteList(buffer);
            Version = b.GetByte8();

            Reserved_0 = b.GetBuffer(RESERVED_SIZE_0);
            Login = b.GetString(TEXT_SIZE);
            Pass = b.GetString(TEXT_SIZE);

            Reserved_1 = b.GetBuffer(RESERVED_SIZE_1);
            return true;
        }
    }
}
