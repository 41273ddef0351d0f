/*
 * Holds the keys block of a device configuration: a version byte, a 7-byte reserved area and eight
 * 8-byte key identifiers, serialized and parsed as one flat byte array. The constructor allocates
 * the eight DallasRomId objects once, and OnFactory and OnWrite later replace only their buffers.
 */
using System;

namespace SolteRex
{
	/// <summary>
	/// Идентификаторы ключей шлейфа
	/// </summary>
	public class DeviceBlockDallas : DeviceBlockBase
	{
		#region Свойства
		public byte[] Reserved
		{
			get { return _reserved; }
			set { _reserved = value; }
		}
		public DallasRomId[] Roms
		{
			get { return _roms; }
			set { _roms = value; }
		}
		#endregion Свойства
		//////////////////////////////////////////////////////////////////////////////////		
		#region Методы
		public DeviceBlockDallas() : base(DeviceBlockBaseTyp.Dallas )
		{
			Reserved = new byte[RESERVED_SIZE];
			// The key count of 8 is repeated as a literal in every loop below, so changing it here
			// alone would break OnFactory, OnRead and OnWrite.
			Roms = new DallasRomId[8];
			for (int i = 0; i < 8; i++ )
			{
				Roms[i] = new DallasRomId();
			}
		}
		protected override void OnFactory()
		{
			// Resets in place: the existing DallasRomId objects are kept and each gets a fresh
			// zero-filled 8-byte buffer.
			Reserved = new byte[RESERVED_SIZE];
			for ( int i = 0; i < 8; i++)
			{
				Roms[i].Buffer = new byte[8];
			}
		}
		protected override byte[] OnRead()
		{
			// Запись идет как массив
			ByteList bl = new ByteList();
			// Layout is 1 version byte, then 7 reserved bytes, then 8 keys of 8 bytes, giving 1 +
			// 7 + 64 = 72 bytes.
			bl.AddByte8(Version);
			bl.AddBuffer(Reserved);
			for ( int i = 0; i < 8; i++)
			{
				bl.AddBuffer( Roms[i].Buffer );
			}
			return bl.Buffer;
		}
		protected override bool OnWrite(byte[] buffer)
		{
			// Запись идет как массив
			ByteList bl = new ByteList(buffer);
			// Fields are taken in exactly the order OnRead writes them, so both methods must
			// change together.
			Version = bl.GetByte8();
			Reserved = bl.GetBuffer(RESERVED_SIZE);
			for ( int i = 0; i < 8; i++)
			{
				Roms[i].Buffer = bl.GetBuffer(8);
			}
			return true;
		}
		#endregion Методы

		private const int RESERVED_SIZE = 7;
		private byte[] _reserved;
		private DallasRomId[] _roms;
	}
}
