/*
 * Converts the presence settings to and from a 32-byte image: version, Flag and Invert as one byte
 * each, a little-endian TimeAuto, then 27 reserved bytes. The constructor only allocates Reserved,
 * so TimeAuto is 0 until OnFactory sets 60 or OnWrite reads a value.
 */
using System;

namespace SolteRex
{
	public class DeviceBlockPresence : DeviceBlockBase
	{
		private const int RESERVED_SIZE = 27;

		private bool _flag;
		private bool _invert;
		private UInt16 _timeAuto;
		private byte[] _reserved;

		public bool Flag
		{
			get { return _flag; }
			set { _flag = value; }
		}

		public bool Invert
		{
			get { return _invert; }
			set { _invert = value; }
		}

		public UInt16 TimeAuto
		{
			get { return _timeAuto; }
			set { _timeAuto = value; }
		}

		public byte[] Reserved
		{
			get { return _reserved; }
			set { _reserved = value; }
		}

		public DeviceBlockPresence()
			: base(DeviceBlockBaseTyp.Presence)
		{
			Reserved = new byte[RESERVED_SIZE];
		}

		protected override void OnFactory()
		{
			Reserved = new byte[RESERVED_SIZE];

			Flag = false;
			Invert = false;
			TimeAuto = 60;
		}

		protected override byte[] OnRead()
		{
			ByteList bl = new ByteList();

			bl.AddByte8(Version);
			bl.AddByte8((byte) ((Flag) ? 1 : 0));
			bl.AddByte8((byte) ((Invert) ? 1 : 0));
			bl.AddByte16(TimeAuto, Endianess.Little);

			bl.AddBufferLimited(Reserved, RESERVED_SIZE);

			return bl.Buffer;
		}

		protected override bool OnWrite(byte[] buffer)
		{
			ByteList bl = new ByteList(buffer);

			Version = bl.GetByte8();
			// Any nonzero byte counts as true, while OnRead writes 1, so 0x05 comes back as 0x01
			// after a round trip.
			Flag = (bl.GetByte8() == 0) ? (false) : (true);
			Invert = (bl.GetByte8() == 0) ? (false) : (true);
			TimeAuto = bl.GetByte16(Endianess.Little);

			Reserved = bl.GetBuffer(RESERVED_SIZE);

			return true;
		}
	}
}
