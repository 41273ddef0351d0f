/*
 * Holds one arming-schedule entry and converts it to and from a 17-byte record. The record holds a
 * little-endian 16-bit Misc word, WeekDayMask, start hour and minute, end hour and minute, then 10
 * reserved bytes. The constructor runs Factory, so a new entry already carries the default values.
 * Buffer builds or parses the record on each access rather than caching it.
 */
using System;
using System.Xml.Serialization;

namespace SolteRex
{
	/// <summary>
	/// Partite weekday arming settings
	/// </summary>
	public class DeviceBlockPartiteShed
	{
		/// <summary>
		/// Reserved memory size
		/// </summary>
		private const int RESERVED_SIZE = 10;

		/// <summary>
		/// The total size of the structure
		/// </summary>
		public const int TOTAL_SIZE = 2 + 1 + 1 + 1 + 1 + 1 + RESERVED_SIZE;

		private UInt16 _misc;
		private byte _weekDayMask;
		private byte _hhSince;
		private byte _mmSince;
		private byte _hhTo;
		private byte _mmTo;
		private byte[] _reserved;

		public UInt16 Misc
		{
			get { return _misc; }
			set { _misc = value; }
		}

		public byte WeekDayMask
		{
			get { return _weekDayMask; }
			set { _weekDayMask = value; }
		}

		public byte HHSince
		{
			get { return _hhSince; }
			set { _hhSince = value; }
		}

		public byte MMSince
		{
			get { return _mmSince; }
			set { _mmSince = value; }
		}

		public byte HHTo
		{
			get { return _hhTo; }
			set { _hhTo = value; }
		}

		public byte MMTo
		{
			get { return _mmTo; }
			set { _mmTo = value; }
		}

		public byte[] Reserved
		{
			get { return _reserved; }
			set { _reserved = value; }
		}

		[XmlIgnore]
		public byte[] Buffer
		{
			get { return Read(); }
			set { Write(value); }
		}

		public DeviceBlockPartiteShed()
		{
			Factory();
		}

		/// <summary>
		/// Reserved is replaced with a new zeroed array rather than cleared in place, so an array a
		/// caller obtained earlier no longer belongs to this entry.
		/// </summary>
		public void Factory()
		{
			Reserved = new byte[RESERVED_SIZE];

			Misc		= 0;
			WeekDayMask	= 0xfe;
			HHSince		= 0xff;
			MMSince		= 0xff;
			HHTo		= 0xff;
			MMTo		= 0xff;
		}

		private byte[] Read()
		{
			ByteList bl = new ByteList();

			bl.AddByte16(Misc, Endianess.Little);

			bl.AddByte8(WeekDayMask);
			bl.AddByte8(HHSince);
			bl.AddByte8(MMSince);

			bl.AddByte8(HHTo);
			bl.AddByte8(MMTo);

			bl.AddBufferLimited(Reserved, RESERVED_SIZE);

			return bl.Buffer;
		}

		/// <summary>
		/// Expects at least TOTAL_SIZE bytes and reads them in the same order Read writes them.
		/// </summary>
		private void Write(byte[] buffer)
		{
			ByteList bl = new ByteList(buffer);

			Misc = bl.GetByte16(Endianess.Little);

			WeekDayMask = bl.GetByte8();
			HHSince = bl.GetByte8();
			MMSince = bl.GetByte8();

			HHTo = bl.GetByte8();
			MMTo = bl.GetByte8();

			Reserved = bl.GetBuffer(RESERVED_SIZE);
		}
	}
}
