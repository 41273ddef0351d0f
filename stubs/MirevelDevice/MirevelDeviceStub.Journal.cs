// Stand-in for a Mirevel panel: the panel is a device, not rebuilt. This part keeps the panel's
// record banks, with a record for each thing the panel was told to do (guard, relays, restart,
// firmware), answers the bank address, data and erase commands, and takes firmware packets (MFTP),
// checking each one and the whole image as a panel does. Records are in the layout Journal reads.
using System;
using System.Collections.Generic;
using System.Text;
using SolteRex;


namespace MirevelDevice
{
	public partial class MirevelDeviceStub
	{
		public const int BANK_COUNT = 4;				// MsrvBankTyp
		public const int SBIN_PACKET_SIZE = 128;		// firmware bytes a packet carries

		private const byte RESTART_REMOTE = 8;			// restart reason "удаленная перезагрузка"
		private const byte SBIN_HEADER = 0;				// Sbin.GetBlock prefixes
		private const byte SBIN_DATA = 1;
		private const byte SBIN_HEADER_ADR = 2;
		private const byte SBIN_DATA_ADR = 3;

		private readonly List<byte[]>[] _banks = { new List<byte[]>(), new List<byte[]>(), new List<byte[]>(), new List<byte[]>() };
		private ushort _messageId;

		private HeaderSbin _sbinHeader;
		private byte[] _sbinImage;
		private int _sbinPacket;


		/// <summary>
		/// Length of the last firmware image taken whole (its checksum held), 0 before one.
		/// </summary>
		public int FirmwareSize { get; private set; }

		/// <summary>
		/// CRC XMODEM of the last firmware image taken whole.
		/// </summary>
		public ushort FirmwareCrc { get; private set; }


		/// <summary>
		/// Adds an event record to the event bank: type, time, channel id LE32, partition, message
		/// id LE16, 4 reserved, address, device type, event code LE16, data type, data length, data.
		/// </summary>
		public void LogEvent(JournalIDEventCode code, int razdel, JournalIDDataType dataTyp, byte[] data)
		{
			lock (_lock)
			{
				ByteList list = new ByteList();
				list.AddByte8((byte)JournalRecordType.Sys);
				list.AddByte32(TimePacked.FromDateTime(Now).Data32, Endianess.Little);
				list.AddByte32(0, Endianess.Little);
				list.AddByte8(razdel);
				list.AddByte16(++_messageId, Endianess.Little);
				list.AddByte32(0, Endianess.Little);
				list.AddByte8(0);
				list.AddByte8((byte)Typ);
				list.AddByte16((int)code, Endianess.Little);
				list.AddByte8((byte)dataTyp);
				list.AddByte8(data.Length);
				list.AddBuffer(data);
				_banks[(int)MsrvBankTyp.Event].Add(list.Buffer);
			}
		}


		/// <summary>
		/// The record of a command the panel has carried out.
		/// </summary>
		private void LogCommand(MsrvCommandCode code, byte[] request)
		{
			switch (code)
			{
			case MsrvCommandCode.MSRV_GUARD_ON:
				LogEvent(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_ON_GUARD, request[0], JournalIDDataType.MIRAJ_ID_DATA_TYPE_INT, new byte[0]);
				break;

			case MsrvCommandCode.MSRV_GUARD_OFF:
				LogEvent(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_OFF_GUARD, request[0], JournalIDDataType.MIRAJ_ID_DATA_TYPE_INT, new byte[0]);
				break;

			case MsrvCommandCode.MSRV_RELE_ACTIVATION:
				LogEvent(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_POUT_ON, 0, JournalIDDataType.MIRAJ_ID_DATA_TYPE_INT, new[] { request[0] });
				break;

			case MsrvCommandCode.MSRV_RELE_DEACTIVATION:
				LogEvent(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_POUT_OFF, 0, JournalIDDataType.MIRAJ_ID_DATA_TYPE_INT, new[] { request[0] });
				break;

			case MsrvCommandCode.MSRV_REMOTE_RESTART:
				LogEvent(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_RESTART, 0, JournalIDDataType.MIRAJ_ID_DATA_TYPE_INT, new[] { RESTART_REMOTE });
				break;
			}
		}


		private static int RecordsLength(List<byte[]> records, int count)
		{
			int length = 0;
			for (int i = 0; i < count; i++)
			{
				length += records[i].Length;
			}
			return length;
		}


		/// <summary>
		/// [depth LE16, bank]; the answer is the address of the oldest of the last depth records
		/// LE32 and their count LE16. When the bank holds fewer, the event bank counts its write
		/// slot too (Journal.JournalLoad takes one off the event bank's count).
		/// </summary>
		private MsrvCommandResult BankReadAddr(byte[] request, ref byte[] answer)
		{
			MsrvCommandResult result = CheckSize(request, 3);
			if (result != MsrvCommandResult.Ok)
			{
				return result;
			}

			if (request[2] >= BANK_COUNT)
			{
				return MsrvCommandResult.BankTypWrong;
			}

			List<byte[]> records = _banks[request[2]];
			int deep = Mem.GetByte16(request, 0, Endianess.Little);
			int count = Math.Min(deep, records.Count);
			int total = count;
			if (deep > records.Count && request[2] == (byte)MsrvBankTyp.Event)
			{
				total++;
			}

			ByteList list = new ByteList();
			list.AddByte32(RecordsLength(records, records.Count - count), Endianess.Little);
			list.AddByte16(total, Endianess.Little);
			answer = list.Buffer;
			return MsrvCommandResult.Ok;
		}


		/// <summary>
		/// [address LE32, size LE16, bank]; the answer is the next address LE32, the length LE16
		/// and the whole records from the address that fit in the size.
		/// </summary>
		private MsrvCommandResult BankReadData(byte[] request, ref byte[] answer)
		{
			MsrvCommandResult result = CheckSize(request, 7);
			if (result != MsrvCommandResult.Ok)
			{
				return result;
			}

			if (request[6] >= BANK_COUNT)
			{
				return MsrvCommandResult.BankTypWrong;
			}

			List<byte[]> records = _banks[request[6]];
			uint addr = Mem.GetByte32(request, 0, Endianess.Little);
			int size = Mem.GetByte16(request, 4, Endianess.Little);

			// The address must begin a record or be the end of the bank
			int index = 0;
			long offset = 0;
			while (index < records.Count && offset < addr)
			{
				offset += records[index++].Length;
			}

			if (offset != addr)
			{
				return MsrvCommandResult.DataWrong;
			}

			ByteList data = new ByteList();
			while (index < records.Count && data.Count + records[index].Length <= size)
			{
				data.AddBuffer(records[index++]);
			}

			ByteList list = new ByteList();
			list.AddByte32(addr + (uint)data.Count, Endianess.Little);
			list.AddByte16(data.Count, Endianess.Little);
			list.AddBuffer(data.Buffer);
			answer = list.Buffer;
			return MsrvCommandResult.Ok;
		}


		/// <summary>
		/// [bank].
		/// </summary>
		private MsrvCommandResult BankErase(byte[] request)
		{
			MsrvCommandResult result = CheckSize(request, 1);
			if (result != MsrvCommandResult.Ok)
			{
				return result;
			}

			if (request[0] >= BANK_COUNT)
			{
				return MsrvCommandResult.BankTypWrong;
			}

			_banks[request[0]].Clear();
			return MsrvCommandResult.Ok;
		}


		/// <summary>
		/// A firmware packet as Sbin.GetBlock makes it: [0, header 128] or [1, number LE16, 128
		/// bytes of the image]. A packet taken is answered [Ok, number of the packet wanted next
		/// LE16, packet size LE16]; a refused one with its SbinResult alone. After the last packet
		/// the image must have the length and CRC XMODEM of its header.
		/// </summary>
		private byte[] OnMftp(byte[] data)
		{
			lock (_lock)
			{
				if (data.Length < 1)
				{
					return SbinReply(SbinResult.SbinWrongSize);
				}

				switch (data[0])
				{
				case SBIN_HEADER:
					return SbinHeader(data);

				case SBIN_DATA:
					return SbinData(data);

				case SBIN_HEADER_ADR:
				case SBIN_DATA_ADR:
					// No devices on the panel's RS-485 line
					return SbinReply(SbinResult.UnknowAddr);

				default:
					return SbinReply(SbinResult.UnknowTypAddr);
				}
			}
		}


		private byte[] SbinHeader(byte[] data)
		{
			if (data.Length != 1 + HeaderSbin.LENGTH)
			{
				return SbinReply(SbinResult.SbinWrongSize);
			}

			HeaderSbin header = new HeaderSbin();
			header.FromBuffer(Mem.Clone(data, 1, HeaderSbin.LENGTH));

			if ((byte)header.Typ != (byte)Typ)
			{
				return SbinReply(SbinResult.DeviceWrong);
			}

			if (header.SoftSize <= 0 || header.SoftSize > FLASH_SIZE)
			{
				return SbinReply(SbinResult.SbinWrongSize);
			}

			_sbinHeader = header;
			_sbinImage = new byte[header.SoftSize];
			_sbinPacket = 0;
			return SbinAck();
		}


		private byte[] SbinData(byte[] data)
		{
			if (_sbinHeader == null)
			{
				return SbinReply(SbinResult.HeaderNotReceived);
			}

			if (data.Length != 3 + SBIN_PACKET_SIZE)
			{
				return SbinReply(SbinResult.SbinWrongSize);
			}

			int packet = Mem.GetByte16(data, 1, Endianess.Little);
			if (packet < _sbinPacket)
			{
				// Taken before, its answer was lost: ask again for the one wanted
				return SbinAck();
			}

			if (packet > _sbinPacket)
			{
				return SbinReply(SbinResult.UnexpectPacket);
			}

			int addr = packet * SBIN_PACKET_SIZE;
			Array.Copy(data, 3, _sbinImage, addr, Math.Min(SBIN_PACKET_SIZE, _sbinImage.Length - addr));
			_sbinPacket++;
			if (_sbinPacket * SBIN_PACKET_SIZE < _sbinImage.Length)
			{
				return SbinAck();
			}

			// The last packet: the image is checked against its header
			HeaderSbin header = _sbinHeader;
			_sbinHeader = null;
			ushort crc = CRCXmodem.Get(_sbinImage);
			if (crc != header.FlashCrc)
			{
				return SbinReply(SbinResult.CrcError);
			}

			FirmwareSize = _sbinImage.Length;
			FirmwareCrc = crc;
			// HeaderSbin.Version would take its text from the WPF resources
			string version = new MirevelDeviceVersion(header.V1, header.V2, header.V3, header.VBase, 0, 0, 0).ToStringCompact(false);
			LogEvent(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_UPDATE_SOFTWARE, 0, JournalIDDataType.MIRAJ_ID_DATA_TYPE_STRING, Encoding.ASCII.GetBytes(version));
			return SbinAck();
		}


		private byte[] SbinAck()
		{
			ByteList list = new ByteList();
			list.AddByte8((byte)SbinResult.Ok);
			list.AddByte16(_sbinPacket, Endianess.Little);
			list.AddByte16(SBIN_PACKET_SIZE, Endianess.Little);
			return list.Buffer;
		}


		private static byte[] SbinReply(SbinResult result)
		{
			return new[] { (byte)result };
		}
	}
}
