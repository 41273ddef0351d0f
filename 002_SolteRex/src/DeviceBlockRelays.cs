/*
 * Describes relay configuration as 32 three-byte entries of global number, bus address and local
 * number, 96 bytes in all. DeviceBlockRelay packs one entry. DeviceBlockRelaysBase owns the array,
 * fills factory values and, for certain device types, fixed values that it reapplies before every
 * serialization. DeviceBlockRelays and DeviceBlockRelays2 differ only in the block type passed to
 * the base.
 */
using System;
using System.Xml.Serialization;

namespace SolteRex
{
	public class DeviceBlockRelay
	{
		/// <summary>
		/// Bytes per entry: Global, Adr and Local, one byte each.
		/// </summary>
		public const int TOTAL_SIZE		= 3;

		int _global;
		int _adr;
		int _local;

		/// <summary>
		/// Глобальный номер реле
		/// </summary>
		public int Global
		{
			get { return _global; }
			set
			{
					_global = value;
			}
		}


		/// <summary>
		/// Адрес на шине БУС2
		/// </summary>
		public int Adr
		{
			get { return _adr; }
			set
			{
					_adr = value;
			}
		}

		/// <summary>
		/// Локальный номер Реле на устройстве
		/// </summary>
		public int Local
		{
			get { return _local; }
			set
			{
					_local = value;
			}
		}

		/// <summary>
		/// Serializes fresh on every get and parses on every set. XmlIgnore keeps it out of XML, so
		/// the three int properties carry the data there.
		/// </summary>
		[XmlIgnore]
		public byte[] Buffer
		{
			get { return Read(); }
			set { Write(value); }
		}

		public DeviceBlockRelay()
		{
		}

		public void Factory()
		{
			// All three fields start at 0xFF; entries that no device rule touches keep these
			// values.
			Global	= 0xFF;
			Adr		= 0xFF;
			Local	= 0xFF;
		}

		private byte[] Read()
		{
			ByteList	bl	= new ByteList();

			// In an unchecked context the cast keeps only the low byte, so values above 255 do not
			// survive a round trip.
			bl.AddByte8((byte)	Global);
			bl.AddByte8((byte)	Adr);
			bl.AddByte8((byte)	Local);

			return bl.Buffer;
		}

		private void Write(byte[] buffer)
		{
			ByteList	bl	= new ByteList(buffer);

			Global			= bl.GetByte8();
			Adr				= bl.GetByte8();
			Local			= bl.GetByte8();
		}
	}

	//Блок конфигурации реле
	//Размер блока 32 * 3 = 96
	public class DeviceBlockRelaysBase : DeviceBlockBase
	{
		/// <summary>
		/// Equals 32 entries times TOTAL_SIZE.
		/// </summary>
		private const int RESERVED_SIZE		= 96;


		DeviceBlockRelay[] _relays;


		public DeviceBlockRelay[] Relays
		{
			get { return _relays; }
			set { _relays = value; }
		}

		public DeviceBlockRelaysBase(DeviceBlockBaseTyp typ)
			: base(typ)
		{
			// Always 32 entries, so the loops below index 0 to 31 without null checks.
			Relays = new DeviceBlockRelay[32];
			for(int i = 0; i < 32; i++)
			{
				Relays[i] = new DeviceBlockRelay();
			}
		}

		protected override void OnFactory()
		{
			for(int i = 0; i < 32; i++)
			{
				Relays[i].Factory();
			}

			//4-х канальные новые
			if	(	TypDevice == MirevelDeviceTyp.Mirag_T4_02 ||
					TypDevice == MirevelDeviceTyp.Mirag_T4_03 ||
					TypDevice == MirevelDeviceTyp.Mirag_T4_04 ||
					TypDevice == MirevelDeviceTyp.Mirag_iT_01
				)
			{
				// Spreads 20 relays over addresses 129 to 132, five per address. For example, i =
				// 7 gives Global 8, Adr 130 and Local 2.
				for(int i = 0; i < 20; i++)
				{
					int adrPlus		= i / 5;
					int localPlus	= i % 5;
					Relays[i].Global= i + 1;
					Relays[i].Adr	= (byte)(129 + adrPlus);
					Relays[i].Local	= (byte)(localPlus);
				}
			}

			//старые и новые А4-х
			RefreshConstantValues();
		}

		protected override bool OnWrite(byte[] buffer)
		{
			ByteList bl = new ByteList(buffer);

			// Consumes 32 slices of TOTAL_SIZE, which is 96 bytes in order.
			for(int i = 0; i < 32; i++)
			{
				Relays[i].Buffer = bl.GetBuffer(DeviceBlockRelay.TOTAL_SIZE);
			}

			return true;
		}

		protected override byte[] OnRead()
		{
			// Reapplies the fixed entries first, so edits to them never reach the buffer.
			RefreshConstantValues();

			ByteList bl = new ByteList();
			for(int i = 0; i < 32; i++)
			{
				bl.AddBuffer(Relays[i].Buffer);
			}

			return bl.Buffer;
		}


		//Восполняем известные поля
		private void RefreshConstantValues()
		{
			//Миraг-А4-02, А8-01: 4 реле общих
			if	(	TypDevice == MirevelDeviceTyp.Mirag_A4_02 ||
					TypDevice == MirevelDeviceTyp.Mirag_A8_01
				)
			{
				// Each branch writes Global 1..n, Adr 0 and Local 0..n-1, then returns; entries
				// past n are left unchanged.
				for(int i = 0; i < 4; i++)
				{
					Relays[i].Global= i + 1;
					Relays[i].Adr	= 0x00;
					Relays[i].Local	= (byte)(i);
				}
				return;
			}

			//Миraг-А8-03: 9 реле общих
			if	(	TypDevice == MirevelDeviceTyp.Mirag_A8_03
				)
			{
				for(int i = 0; i < 9; i++)
				{
					Relays[i].Global= i + 1;
					Relays[i].Adr	= 0x00;
					Relays[i].Local	= (byte)(i);
				}
				return;
			}

			//Миraг-А4-03: 3 реле общих
			if	(	TypDevice == MirevelDeviceTyp.Mirag_A4_03
				)
			{
				for(int i = 0; i < 3; i++)
				{
					Relays[i].Global= i + 1;
					Relays[i].Adr	= 0x00;
					Relays[i].Local	= (byte)(i);
				}
				return;
			}

			//Миraг_AX4-01: 2 реле общих
			if(TypDevice == MirevelDeviceTyp.Mirag_AX4_01)
			{
				for(int i = 0; i < 2; i++)
				{
					Relays[i].Global= i + 1;
					Relays[i].Adr	= 0x00;
					Relays[i].Local	= (byte)(i);
				}
				return;
			}

			//Миraг-А4-04, А8-04, А8-05: 32 реле общих
			if	(	TypDevice == MirevelDeviceTyp.Mirag_A4_04 ||
					TypDevice == MirevelDeviceTyp.Mirag_A8_04 ||
					TypDevice == MirevelDeviceTyp.Mirag_A8_05
				)
			{
				for(int i = 0; i < 32; i++)
				{
					Relays[i].Global= i + 1;
					Relays[i].Adr	= 0x00;
					Relays[i].Local	= (byte)(i);
				}
				return;
			}
		}
	}

	public class DeviceBlockRelays : DeviceBlockRelaysBase
	{
		public DeviceBlockRelays()
			: base(DeviceBlockBaseTyp.Relays)
		{
		}
	}

	public class DeviceBlockRelays2 : DeviceBlockRelaysBase
	{
		public DeviceBlockRelays2()
			: base(DeviceBlockBaseTyp.Relays2)
		{
		}
	}
}
