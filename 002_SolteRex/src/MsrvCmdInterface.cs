/*
 * Builds the payloads of three MSRV commands, each derived from MsrvCommand with its command code
 * passed to the base constructor: closing an interface, sending a block of bytes through an
 * interface, and running an AT command on a modem. Each OnFillSend lays out the request bytes from
 * the fields set in its constructor. Only the AT command reads its answer in OnFillAnswer, where
 * it stores the reply text in AtReply.
 */
using System;
using System.Text;

namespace SolteRex
{
	/**
	 * @brief Команда закрытия интерфейса
	 *
	 * @image html MsrvCmdInterfaceClose.png
	 */	
	public class MsrvCmdInterfaceClose : MsrvCommand
	{
	
		/* Private -------------------------------------------------------- */
		private MirevelInterfaceType _iFace;
		private byte _interfaceId;

		/* Construct && Destruct ------------------------------------------ */
		/**
		 * @brief Конструктор
		*/		
		public MsrvCmdInterfaceClose(MirevelInterfaceType iFace, byte interfaceId) : base(0, MsrvCommandCode.MSRV_INTERFACE_CLOSE)
		{
			_iFace = iFace;
			_interfaceId = interfaceId;
		}

		/* Abstract Metods ------------------------------------------------ */
		/**
		 * @brief Нагрузка для отравки
		 */
		protected override byte[] OnFillSend()
		{
			byte[] buffer = new byte[8];
			Mem.PutByte8(buffer, 0, (byte)_iFace);
			Mem.PutByte8(buffer, 1, (byte)_interfaceId);
			// Bytes 2..7 stay zero, so the payload always has 8 bytes: interface type, interface
			// id, then six zero bytes.
			Array.Clear(buffer, 2, 6);
			return buffer;
		}

		/**
		 * @brief Обработка нагрузки ответа
		 */
		protected override void OnFillAnswer(byte[] data)
		{

		}
	}
	
	/**
	 * @brief Блочная передача данных через интерфейс
	 *
	 * @image html MsrvCmdInterfaceSend.png
	 */	
	public class MsrvCmdInterfaceSend : MsrvCommand
	{
	
		/* Private -------------------------------------------------------- */
		private MirevelInterfaceType _iFace;
		private byte _interfaceId;
		private byte[] _buffer;

		/* Construct && Destruct ------------------------------------------ */
		/**
		 * @brief Конструктор
		*/
		public MsrvCmdInterfaceSend(MirevelInterfaceType iFace, byte interfaceId, byte[] buffer) : base(0, MsrvCommandCode.MSRV_INTERFACE_SEND)
		{
			_iFace = iFace;
			_interfaceId = interfaceId;
			// The caller's array is kept by reference, so changes made to it before sending appear
			// in the payload.
			_buffer = buffer;
		}

		/* Abstract Metods ------------------------------------------------ */
		/**
		 * @brief Нагрузка для отравки
		 */
		protected override byte[] OnFillSend()
		{
			// The payload has the interface type at byte 0, the id at byte 1, the length
			// little-endian at bytes 2-3, then the data. For example, a 10-byte buffer gives a
			// 14-byte payload with 0x0A, 0x00 at bytes 2-3.
			ushort len = (ushort)_buffer.Length;
			byte[] buffer = new byte[4 + len];
			Mem.PutByte8(buffer, 0, (byte)_iFace);
			Mem.PutByte8(buffer, 1, (byte)_interfaceId);
			Mem.PutByte16(buffer, 2, len, Endianess.Little);
			Mem.Copy(buffer, 4, _buffer, 0, len);
			return (buffer);
		}

		/**
		 * @brief Обработка нагрузки ответа
		 */
		protected override void OnFillAnswer(byte[] data)
		{
			
		}
	}

	/**
	 * @brief реализует команду MSRV_EXEC_AT
	 *
	 * @image html MsrvCmdExecAt.png
	 */
	public class MsrvCmdExecAt : MsrvCommand
	{
		private byte _indexOfModem;
		private string _atCommand;

		/// <summary>
		/// Empty after construction; it gets text only when OnFillAnswer parses an answer.
		/// </summary>
		private string _atReply;

		public byte IndexOfModem
		{
			get { return _indexOfModem; }
			set { _indexOfModem = value; }
		}

		public string AtCommand
		{
			get { return _atCommand; }
			set { _atCommand = value; }
		}

		public string AtReply
		{
			get { return _atReply; }
			set { _atReply = value; }
		}

		/**
		 * @brief указывает класс команды и её параметр
		 */
		public MsrvCmdExecAt(byte indexOfModem, string atCommand) : base(0, MsrvCommandCode.MSRV_EXEC_AT)
		{
			IndexOfModem = indexOfModem;
			AtCommand = atCommand;
			AtReply = "";
		}

		protected override byte[] OnFillSend()
		{
			// The payload holds the modem index, one length byte, then the command text. For
			// example, "AT" gives 4 bytes: the index, 2, then the two encoded characters.
			int strLen = AtCommand.Length;
			byte[] sendBuf = new byte[2 + strLen];
			Mem.PutByte8(sendBuf, 0, IndexOfModem);
			Mem.PutByte8(sendBuf, 1, (byte)strLen);
			Mem.Copy(sendBuf, 2, Encoding.Default.GetBytes(AtCommand), 0, strLen);

			return sendBuf;
		}
		
		protected override void OnFillAnswer(byte[] data)
		{
			AtReply = "";
			// An answer of two bytes or fewer carries no text, so a fixed message is stored
			// instead.
			if ( data.Length > 2 )
			{
				ByteList buffer = new ByteList(data);
				// The first byte is skipped. The second byte gives the text length that GetString
				// reads.
				buffer.GetByte8();

				byte StrLen = buffer.GetByte8();
				AtReply = buffer.GetString(StrLen, " ");
			}
			else
			{
				AtReply = "Нет ответа от модема";
			}
		}
	}
}
