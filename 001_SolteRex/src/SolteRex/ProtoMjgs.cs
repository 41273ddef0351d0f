/*
 * Runs a framed request/response protocol over another LinkBase channel, in one of two modes
 * picked at construction by isSibir. OnOpen authorizes by walking a chain of server versions
 * through DoAuthorization, which also decides whether request and answer bodies are encoded with
 * SKey. Each request is built by FormOutPacket and sent on Channel. The answer arrives through
 * EventDataReceived, attached to Channel.DataReceived, which reassembles fragments into
 * _packetInCollected and sets _mjgsRawReadDoneEvent. ParseInPacket waits on that event and
 * validates the answer. The handler ignores bytes unless _mjgsDataWelcome is set, and _ioLocker
 * serialises the public send methods.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;


namespace SolteRex
{
public class ProtoMjgs : LinkBase
{
	public LinkBase Channel
	{
		get
		{
			return _channel;
		}
		set
		{
			#region CODE
			_channel = value;
			#endregion
		}
	}

	public uint DestinationSerial
	{
		get
		{
			return _destinationSerial;
		}
		set
		{
			#region CODE
			_destinationSerial = value;
			#endregion
		}
	}

	public string AuthName
	{
		get
		{
			return _authName;
		}
		set
		{
			#region CODE
			_authName = value;
			#endregion
		}
	}
	public string AuthPass
	{
		get
		{
			return _authPass;
		}
		set
		{
			#region CODE
			_authPass = value;
			#endregion
		}
	}

	public bool IsEncrypted
	{
		get
		{
			return _isEncrypted;
		}
		set
		{
			#region CODE
			_isEncrypted = value;
			#endregion
		}
	}

	/// <summary>
	/// Packed as major &lt;&lt; 16 | minor, so 4.8 is 262152. Every DoAuthorization attempt
	/// overwrites it, so after a failed OnOpen it holds the last version tried.
	/// </summary>
	public uint PcnVersion
	{
		get
		{
			return _pcnVersion;
		}
	}
	/// <summary>
	/// Set only on the Sibir path, when a mismatch reply had no parsable version and one of the
	/// fixed 2.x fallbacks then succeeded.
	/// </summary>
	public bool IsBeforeVersionDecrease
	{
		get
		{
			return _isBeforeVersionDecrease;
		}
	}
	public string PcnVersionString
	{
		get
		{
			return _pcnVersionString;
		}
	}

	/// <summary>
	/// Read from the first four bytes of a successful authorization answer; zero until then.
	/// </summary>
	public uint PcnId
	{
		get
		{
			return _pcnID;
		}
	}


	/// <summary>
	/// IsEncrypted starts true, but DoAuthorization overwrites it for each version tried, so the
	/// default only affects packets formed before authorization.
	/// </summary>
	public ProtoMjgs(bool isSibir) : base(ModuleTyp.ProtoMjgs, "Mjgs")
	{
		#region CODE
		_isSibir = isSibir;
		Channel = null;
		_bufIn = new Byte[MJGS_BUF_SIZE];
		_packetIn = null;
		_packetInCollected = null;
		_packetInCollectedLocker = new object();
		ResetProto();
		DestinationSerial = 0;
		AuthName = "";
		AuthPass = "";
		IsEncrypted = true;

		_pcnID = 0;
		_pcnFlags = 0;
		_ioLocker = new object();
		_mjgsRawReadDoneEvent = new AutoResetEvent(false);
		_mjgsDataWelcome = false;
		_pcnVersionString = "";
		_isBeforeVersionDecrease = false;
		#endregion
	}

	protected override bool OnOpen()
	{
		#region CODE
		// Clears any half-parsed frame left from an earlier connection, so the first answer is
		// framed from its signature.
		ResetProto();
		if (!_isSibir)
		{
			if (DoAuthorization(PCN_SERVER_VERSION_4_8))
			{
				return true;
			}
			// A reply starting with the version-mismatch text may carry the server version between
			// the two markers. For example, "(сервер: 4.10, клиент: ..." gives s = "4.10" and
			// srvVer = 4 << 16 | 10 = 262154, which is then tried directly.
			if (LastError.Message.IndexOf("Версия сервера отличается от версии клиента") == 0)
			{// для последних версий протокола 4-го ПКН
				int i = 0;
				string s = LastError.Message.GetBetween("(сервер: ", ", клиент:", ref i);
				if (s != null)
				{
					var arr = s.SplitEx(".");
					if (arr.Length != 2)
					{
						LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка получения версии сервера, код 1");
						return false;
					}
					_pcnVersionString = s;
					uint srvVer = (arr[0].ToUInt32Ex() << 16) | arr[1].ToUInt16Ex();
					if (DoAuthorization(srvVer))
					{
						return true;
					}
					return false;
				}
				else
				{
					LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка получения версии сервера, код 2");
					return false;
				}
			}
			// Any other failure ends the attempt, except an invalid-request-format error. That
			// error leads to a retry with 4.7 and then, on the exact version-mismatch message,
			// with 4.6.
			if (LastError.Message != "Неверный формат запроса")
			{
				return false;
			}
			if (DoAuthorization(PCN_SERVER_VERSION_4_7))
			{
				return true;
			}
			if (LastError.Message != "Версия сервера отличается от версии клиента.\r\nНеобходимо обновить приложение клиента")
			{
				return false;
			}
			if (DoAuthorization(PCN_SERVER_VERSION_4_6))
			{
				return true;
			}
			return false;
		}
		//Сибирь
		if (DoAuthorization(GPS_SERVER_VERSION_2_2))
		{
			return true;
		}
		// For Sibir servers, 2.2 is tried first; a mismatch reply carrying a version is handled
		// the same way as in the non-Sibir branch.
		if (LastError.Message.IndexOf("Версия сервера отличается от версии клиента") == 0)
		{// для последних версий протокола для серверов НВК
			int i = 0;
			string s = LastError.Message.GetBetween("(сервер: ", ", клиент:", ref i);
			if (s != null)
			{
				var arr = s.SplitEx(".");
				if (arr.Length != 2)
				{
					LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка получения версии сервера, код 1");
					return false;
				}
				_pcnVersionString = s;
				uint srvVer = (arr[0].ToUInt32Ex() << 16) | arr[1].ToUInt16Ex();
				if (DoAuthorization(srvVer))
				{
					return true;
				}
				return false;
			}
			else
			{
				// With no parsable server version, 2.0, 2.1 and 2.2 are tried in that order. The
				// flag is set after a success because DoAuthorization clears it at the start of
				// each attempt.
				if (DoAuthorization(GPS_SERVER_VERSION_2_0))
				{
					_isBeforeVersionDecrease = true;
					return true;
				}
				if (DoAuthorization(GPS_SERVER_VERSION_2_1))
				{
					_isBeforeVersionDecrease = true;
					return true;
				}
				if (DoAuthorization(GPS_SERVER_VERSION_2_2))
				{
					_isBeforeVersionDecrease = true;
					return true;
				}
				LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка получения версии сервера, код 2");
				return false;
			}
		}
		// From here each older version, 2.1 down to 1.10, is tried only while the last error is
		// exactly the version-mismatch text; any other error stops the chain.
		if (LastError.Message != "Версия сервера отличается от версии клиента.\r\nНеобходимо обновить приложение клиента")
		{
			return false;
		}
		if (DoAuthorization(GPS_SERVER_VERSION_2_1))
		{
			return true;
		}
		if (LastError.Message != "Версия сервера отличается от версии клиента.\r\nНеобходимо обновить приложение клиента")
		{
			return false;
		}
		if (DoAuthorization(GPS_SERVER_VERSION_2_0))
		{
			return true;
		}
		if (LastError.Message != "Версия сервера отличается от версии клиента.\r\nНеобходимо обновить приложение клиента")
		{
			return false;
		}
		if (DoAuthorization(GPS_SERVER_VERSION_1_12))
		{
			return true;
		}
		if (LastError.Message != "Версия сервера отличается от версии клиента.\r\nНеобходимо обновить приложение клиента")
		{
			return false;
		}
		if (DoAuthorization(GPS_SERVER_VERSION_1_11))
		{
			return true;
		}
		if (LastError.Message != "Версия сервера отличается от версии клиента.\r\nНеобходимо обновить приложение клиента")
		{
			return false;
		}
		if (DoAuthorization(GPS_SERVER_VERSION_1_10))
		{
			return true;
		}
		return false;
		#endregion
	}

	protected override bool OnClose()
	{
		#region CODE
		// Detaches the receive handler that a successful DoAuthorization left attached, so later
		// bytes no longer reach the parser.
		Channel.DataReceived -= EventDataReceived;

		return true;
		#endregion
	}

	protected override bool OnSend(Byte[] buffer)
	{
		#region CODE
		// Bytes go to the channel exactly as given, with no framing added here.
		bool sendOk = Channel.SendBytes(buffer);
		return sendOk;
		#endregion
	}

	#region


	/// <summary>
	/// On failure it returns false with LastError set. Every failure after the handler is attached
	/// detaches it again, and only success leaves it attached, so the repeated attempts in OnOpen
	/// never stack subscriptions.
	/// </summary>
	private bool DoAuthorization(uint serverVersion)
	{
		#region CODE
		if (Channel == null)
		{
			LastError = new ModuleError(ModuleErrorCode.Exception, "Канал не открыт");
			return false;
		}
		_pcnVersion = serverVersion;
		// Cleared on every attempt; only OnOpen sets it back after a fallback success.
		_isBeforeVersionDecrease = false;

		// Versions not listed, such as one parsed from a mismatch message, fall to the default and
		// are encoded only in non-Sibir mode.
		switch (_pcnVersion)
		{
		case PCN_SERVER_VERSION_4_8:
			IsEncrypted = true;
			break;
		case GPS_SERVER_VERSION_1_10:
		case GPS_SERVER_VERSION_1_11:
		case GPS_SERVER_VERSION_1_12:
		case GPS_SERVER_VERSION_2_0:
		case GPS_SERVER_VERSION_2_1:
		case GPS_SERVER_VERSION_2_2:
		case PCN_SERVER_VERSION_4_6:
		case PCN_SERVER_VERSION_4_7:
			IsEncrypted = false;
			break;
		default:
			if (_isSibir)
			{
				IsEncrypted = false;
			}
			else
			{
				IsEncrypted = true;
			}
			break;
		}
		Channel.DataReceived += EventDataReceived;
		int typeOfRequest;

		string authRequest;
		// The request is four CRLF-separated text fields: name, password, client type and packed
		// version in decimal. For 4.8 in non-Sibir mode it reads "name\r\npass\r\n6\r\n262152",
		// where 6 is MS_CLIENT_TYP_ANONYMOUS.
		authRequest = AuthName;
		authRequest += "\r\n";
		authRequest += AuthPass;
		authRequest += "\r\n";
		if (_isSibir)
		{
			authRequest += ((int)0).ToString();
		}
		else
		{
			authRequest += ((int)MsClientType.MS_CLIENT_TYP_ANONYMOUS).ToString();
		}
		authRequest += "\r\n";
		authRequest += serverVersion.ToString();

		if (!_isSibir)
		{
			typeOfRequest = 1;
		}
		else
		{
			typeOfRequest = 1;
		}

		// Encoding.Default makes the byte form of the name and password depend on the system code
		// page.
		byte[] rawPacket, byteAuth = Encoding.Default.GetBytes(authRequest);
		if (FormOutPacket(typeOfRequest, byteAuth, out rawPacket) < 1)
		{
			Channel.DataReceived -= EventDataReceived;
			return false;
		}
		// The receive gate opens only after FormOutPacket has cleared the old answer, and closes
		// once the answer is taken or the 5-second wait ends.
		_mjgsDataWelcome = true;
		if (!Channel.SendBytes(rawPacket))
		{
			LastError = Channel.LastError;
			Channel.DataReceived -= EventDataReceived;
			return false;
		}
		// Only an answer echoing request type 1 is accepted; the command and sub-packet checks are
		// off.
		var inPacket = ParseInPacket(typeOfRequest, 0, 0, 5000);
		_mjgsDataWelcome = false;

		if (inPacket == null)
		{
			Channel.DataReceived -= EventDataReceived;
			return false;
		}
		_pcnFlags = 0;
		// A 4-byte answer holds only the ID, and the version string is rebuilt from the packed
		// number, so 262152 becomes "4.8".
		if (inPacket._pData.Length == sizeof(uint))
		{
			_pcnID = Mem.GetByte32(inPacket._pData, 0);
			_pcnVersionString = (_pcnVersion >> 16).ToString() + "." + (_pcnVersion & 0xFFFF).ToString();
		}
		else if (inPacket._pData.Length > 8 && inPacket._pData.Length < 256)
		{// Новый способ получения информации о флагах недоступности и версии сервера
			// A longer answer holds the ID, then a flags word for non-Sibir 4.9 and later, then a
			// string length and the string. offset counts the bytes before the string, so a
			// 10-byte version string from a 4.9 server needs exactly 4+4+4+10 = 22 bytes.
			int index = 0, offset = 8;
			_pcnID = Mem.GetByte32(inPacket._pData, index);
			index += sizeof(uint);
			if (!_isSibir && serverVersion >= PCN_SERVER_VERSION_4_9)
			{
				_pcnFlags = Mem.GetByte32(inPacket._pData, index);
				index += sizeof(uint);
				offset = 12;
				// A server whose flags carry MS_SRV_INFO_BROKEN is refused.
				if ((_pcnFlags & (uint)MsSrvInfo.MS_SRV_INFO_BROKEN) != 0)
				{
					Channel.DataReceived -= EventDataReceived;
					LastError = new ModuleError(ModuleErrorCode.Exception, "Сервер является Пожарным, подключение не возможно.");
					return false;
				}
			}
			uint verStringLen = Mem.GetByte32(inPacket._pData, index);
			index += sizeof(uint);
			if (inPacket._pData.Length != (int)verStringLen + offset)
			{
				Channel.DataReceived -= EventDataReceived;
				LastError = new ModuleError(ModuleErrorCode.Exception, "Длина версии сервера в ответе авторизации имеет ошибочное значение");
				return false;
			}
			// The version text is cut out by its stated length, and the TrimStart extension
			// removes its "version=" prefix before it is stored.
			string pcnVersionStr = Conv.BufferToString(Mem.Clone(inPacket._pData, index, (int)verStringLen), null).TrimStart("version=");
			if (pcnVersionStr == null)
			{
				Channel.DataReceived -= EventDataReceived;
				LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка преобразования версии сервера в ответе авторизации, код 1");
				return false;
			}
			_pcnVersionString = pcnVersionStr;
		}
		else
		{
			Channel.DataReceived -= EventDataReceived;
			LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка длины ответа на команду авторизации");
			return false;
		}
		return true;
		#endregion
	}

	public int FormOutPacket(int typeOfRequest, byte[] dataIn, out byte[] dataOut)
	{
		#region CODE
		// Drops any collected answer and resets the event before sending, so an answer left over
		// from an earlier exchange is not taken as the reply to this one.
		lock (_packetInCollectedLocker)
		{
			_packetInCollected = null;
		}
		_mjgsRawReadDoneEvent.Reset();

		MjgsPacket mjgsPacket = new MjgsPacket();

		// dataInLen is the body length after the 4-byte request type. With no data it is 4;
		// otherwise it is the type plus a 4-byte length prefix plus the data, so 10 data bytes
		// give 18. Requests 135 (non-Sibir) and 119 (Sibir) carry no prefix, giving 14.
		int dataInLen = 4;
		int typeDataInLen = 0;

		if (dataIn != null)
		{
			typeDataInLen = dataIn.Length;
			dataInLen = sizeof(uint) + sizeof(uint) + dataIn.Length;
			if (!_isSibir)
			{
				if (typeOfRequest == 135)
				{// MJGS_MS_HANDLE_SYNC_TIME_REQUEST
					dataInLen = sizeof(int) + dataIn.Length;
				}
			}
			else
			{
				if (typeOfRequest == 119)
				{// MJGS_GPS_HANDLE_DATE_TIME_REQUEST
					dataInLen = sizeof(int) + dataIn.Length;
				}
			}
		}
		// Every outgoing packet is a single fragment (count 1, number 0) whose total size equals
		// its data size.
		mjgsPacket._packetSignature = (int)MJGS_SIGNATURE;
		mjgsPacket._packetType = (int)LanPacketType.LAN_PACKET_TYPE_REQUEST;
		mjgsPacket._totalDataSize = dataInLen;
		mjgsPacket._dataSize = dataInLen;
		mjgsPacket._info = 0;
		mjgsPacket._count = 1;
		mjgsPacket._number = 0;

		List<byte> bufOut = new List<byte>();
		bufOut.AddRange(BitConverter.GetBytes(typeOfRequest));

		// The key is passed by ref, so each packet starts from a fresh copy of MJGS_KEY.
		uint encKey = MJGS_KEY;

		if (dataIn != null)
		{
			List<byte> tempBufOut = new List<byte>();
			if (!_isSibir)
			{
				if (typeOfRequest != 135)
				{// MJGS_MS_HANDLE_SYNC_TIME_REQUEST
					tempBufOut.AddRange(BitConverter.GetBytes(typeDataInLen));
				}
				tempBufOut.AddRange(dataIn);
			}
			else
			{// gps
				if (typeOfRequest != 119)
				{// MJGS_GPS_HANDLE_DATE_TIME_REQUEST
					tempBufOut.AddRange(BitConverter.GetBytes(typeDataInLen));
				}
				tempBufOut.AddRange(dataIn);
			}
			// Only the part after the request type is encoded; the type itself stays plain.
			if (IsEncrypted)
			{
				bufOut.AddRange(SKey.Encode(tempBufOut.ToArray(), ref encKey));
			}
			else
			{
				bufOut.AddRange(tempBufOut.ToArray());
			}
		}

		mjgsPacket._pData = bufOut.ToArray();
		// The body must come out exactly dataInLen bytes long. Otherwise the method returns 0 with
		// LastError set and dataOut null, and callers treat any result below 1 as failure.
		int check = mjgsPacket._pData.Length;
		if (check != dataInLen)
		{
			LastError = new ModuleError(ModuleErrorCode.Exception, "неправильная длина при формировании пакета");
			Program.TraceMod(DebugLevel.Error, "MJGS", "Ошибка FormOutPacket - неправильная длина!");
			dataOut = null;
			return 0;
		}

		dataOut = mjgsPacket.ToBytes();
		return dataOut.Length;
		#endregion
	}


	/// <summary>
	/// Waits until EventDataReceived signals a complete answer, then checks it. Answers that are
	/// too short, echo a different request type, carry a different command number, or are too long
	/// for an Mftp reply are logged and skipped, and the loop waits for the next one.
	/// </summary>
	public MjgsPacket ParseInPacket(int requestCheckSame, int cmdCheckSame, int subPacket, int timeOut = 17000)
	{
		#region CODE
		DateTime timeStart = DateTime.Now;
		int spentMs = 0;
		MjgsPacket newPacket = null;
		List<byte> bufIn = null;
		while (true)
		{
			int resWait;
			// When no time remains, the wait still gets 100 ms.
			int toWaitMs = (timeOut - spentMs) > 0 ? (timeOut - spentMs) : 100;
			if (EventInterrupt != null)
			{
				resWait = WaitHandle.WaitAny(new WaitHandle[]
					{
						_mjgsRawReadDoneEvent,
						EventInterrupt
					},
					toWaitMs
					);
			}
			else
			{
				resWait = WaitHandle.WaitAny(
					new WaitHandle[]
					{
						_mjgsRawReadDoneEvent,
					},
					toWaitMs
					);
			}
			// WaitAny returns the index of the signalled handle or WaitHandle.WaitTimeout. Any
			// result other than the data event is either the interrupt, reported as Interrupted,
			// or a timeout, reported with the elapsed milliseconds.
			if (resWait != (int)WaitHandles.EVENT)
			{
				if (resWait == (int)WaitHandles.INTERRUPT)
				{
					LastError = new ModuleError(ModuleErrorCode.Exception, Attributes.ToText(ProtoError.Interrupted));
					return null;
				}
				TimeSpan timeSpan = DateTime.Now - timeStart;
				spentMs = (int)timeSpan.TotalMilliseconds;
				LastError = new ModuleError(ModuleErrorCode.Exception, "пакет не принят, прошло " + spentMs + " мс.");
				return null;
			}
			newPacket = null;
			bufIn = new List<byte>();
			// Takes the reassembled answer under the lock and empties the shared slot, so the
			// receive handler starts the next answer fresh.
			lock (_packetInCollectedLocker)
			{
				newPacket = _packetInCollected;
				_packetInCollected = null;
			}
			if (newPacket == null)
			{
				LastError = new ModuleError(ModuleErrorCode.Exception, "нет данных в пакете");
				return null;
			}
			if (newPacket._pData == null || newPacket._pData.Length < 2 * sizeof(int))
			{
				Program.TraceMod(DebugLevel.Error, "MJGS", "Ошибка ParseInPacket - неожиданная длина ответа - " + (newPacket._pData == null ? 0 : newPacket._pData.Length));
				continue;
			}
			bufIn.AddRange(newPacket._pData);
			// The body begins with the echoed request type and an error code, 4 bytes each; both
			// are removed before the payload is used.
			int typeCmd = BitConverter.ToInt32(bufIn.ToArray(), 0);
			int errCode = BitConverter.ToInt32(bufIn.ToArray(), 4);
			bufIn.RemoveRange(0, 2 * sizeof(int));
			if (typeCmd != requestCheckSame)
			{
				Program.TraceMod(DebugLevel.Error, "MJGS", "Ошибка ParseInPacket - неожиданный тип запроса - " + typeCmd + ", вместо " + requestCheckSame + " !");
				continue;
			}
			// On a nonzero code, the 4 bytes after the header are skipped and the rest is read as
			// error text. That text becomes LastError.Message, which OnOpen matches against fixed
			// strings.
			if (errCode != 0)
			{
				string errStr = "неопределенная ошибка (пустая строка)";
				if (bufIn.Count > sizeof(int))
				{
					errStr = Encoding.Default.GetString(bufIn.ToArray(), sizeof(int), (bufIn.Count - sizeof(int)));
				}
				LastError = new ModuleError(ModuleErrorCode.Exception, errStr);
				return null;
			}
			// An answer with nothing after the header leaves the loop and is returned with an
			// empty _pData.
			if (bufIn.Count <= 0)
				break;
			if (IsEncrypted)
			{
				#region
				uint encKey = MJGS_KEY;
				// Because of the ushort cast, the split branch runs only for payloads longer than
				// 65535 bytes. For 70000 bytes, normalPart is 4464: those bytes are decoded and
				// the remaining 65536 are appended as they are in _pDataPartiallyDecrypted.
				// Otherwise that field is empty, and _pData is fully decoded with a fresh key.
				ushort normalPart = (ushort)bufIn.Count;
				if (normalPart > 0 && bufIn.Count > normalPart)
				{
					byte[] normalBuf, encryptedBuf, concatenatedBuf, decryptedNormalBuf;
					byte[] newPacketBufIn = bufIn.ToArray();
					normalBuf = Mem.Clone(newPacketBufIn, 0, normalPart);
					encryptedBuf = Mem.Clone(newPacketBufIn, normalPart, bufIn.Count - normalPart);
					decryptedNormalBuf = SKey.Decode(normalBuf, ref encKey);
					concatenatedBuf = Mem.Concat(decryptedNormalBuf, encryptedBuf);
					newPacket._pDataPartiallyDecrypted = concatenatedBuf;
				}
				else
				{
					newPacket._pDataPartiallyDecrypted = new byte[0];
				}
				encKey = MJGS_KEY;
				newPacket._pData = SKey.Decode(bufIn.ToArray(), ref encKey);
				#endregion
			}
			else
			{
				newPacket._pData = bufIn.ToArray();
			}
			// For Command sub-packets, byte 1 of the payload must match the command number sent; a
			// zero cmdCheckSame turns the check off.
			if (subPacket == (int)MsrvSubpacket.Command && cmdCheckSame != 0 && newPacket._pData.Length > 1 && cmdCheckSame != newPacket._pData[1])
			{
				Program.TraceMod(DebugLevel.Error, "MJGS", "Ошибка ParseInPacket - неожиданный тип команды - " + newPacket._pData[1] + ", вместо " + cmdCheckSame + " !");
				continue;
			}
			// Mftp answers longer than 5 bytes are logged and skipped.
			if ((subPacket == (int)MsrvSubpacket.Mftp) && newPacket._pData.Length > 5)
			{
				Program.TraceMod(DebugLevel.Error, "MJGS", "Ошибка ParseInPacket - неожиданная длина ответа MFTP - " + newPacket._pData.Length);
				continue;
			}
			return newPacket;
		}
		// Reached only through the break on an empty payload.
		newPacket._pData = bufIn.ToArray();
		return newPacket;
		#endregion
	}

	void EventDataReceived(object sender, Byte[] buffer)
	{
		#region CODE
		// Bytes that arrive while no exchange is waiting are dropped without touching the parser
		// state.
		if (!_mjgsDataWelcome)
		{
			return;
		}
		// Byte-at-a-time state machine: stages 0-3 match the signature M, J, G, S, stages 4-9 each
		// collect one 4-byte header field, and stage 10 collects _dataSize payload bytes. Each
		// byte is stored before the switch, so _countIn > 3 means four bytes are ready.
		for (int count = 0; count < buffer.Length; count++)
		{
			byte b = buffer[count];
			_bufIn[_countIn++] = b;
			switch (_parserStage)
			{
			case 0:// проверяем сигнатуру
				if (b == 'M')//M J G S 
				{
					_parserStage = 1;
				}
				else
				{
					_countIn = 0;
				}
				break;
			case 1:// проверяем сигнатуру
				if (b == 'J')
				{
					_parserStage = 2;
				}
				else
				{
					_parserStage = 0;
					_countIn = 0;
				}
				break;
			case 2:// проверяем сигнатуру
				if (b == 'G')
				{
					_parserStage = 3;
				}
				else
				{
					_parserStage = 0;
					_countIn = 0;
				}
				break;
			case 3:// проверяем сигнатуру
				if (b == 'S')
				{
					_parserStage = 4;
					// The signature bytes are discarded, so each header field is read from index
					// 0.
					_countIn = 0;
				}
				else
				{
					_parserStage = 0;
					_countIn = 0;
				}
				break;
			case 4:// проверяем тип пакета
				if (_countIn > 3)
				{
					_packetIn = new MjgsPacket();
					_packetIn._packetType = Mem.GetSByte32(_bufIn, 0);
					_parserStage = 5;
					_countIn = 0;
					// Only answer packets go on; any other type sends the parser back to signature
					// search.
					if (_packetIn._packetType != (int)LanPacketType.LAN_PACKET_TYPE_ANSWER)
					{
						_parserStage = 0;
					}
				}
				break;
			case 5:// проверяем размер пакета
				if (_countIn > 3)
				{
					_packetIn._totalDataSize = Mem.GetSByte32(_bufIn, 0);
					_parserStage = 6;
					_countIn = 0;
				}
				break;
			case 6:// проверяем размер данных в пакете
				if (_countIn > 3)
				{
					_packetIn._dataSize = Mem.GetSByte32(_bufIn, 0);
					_parserStage = 7;
					_countIn = 0;
					// A data size outside 0..MJGS_BUF_SIZE drops the frame, which keeps stage 10
					// inside _bufIn.
					if (_packetIn._dataSize < 0 || _packetIn._dataSize > MJGS_BUF_SIZE)
					{
						Program.TraceMod(DebugLevel.Error, "MJGS", "Ошибка размера данных в пакете MJGS - " + _packetIn._dataSize);
						_parserStage = 0;
					}
				}
				break;
			case 7:// проверяем информацию
				if (_countIn > 3)
				{
					_packetIn._info = Mem.GetSByte32(_bufIn, 0);
					_parserStage = 8;
					_countIn = 0;
				}
				break;
			case 8:// проверяем количество частей этого пакета
				if (_countIn > 3)
				{
					_packetIn._count = Mem.GetSByte32(_bufIn, 0);
					_parserStage = 9;
					_countIn = 0;
				}
				break;
			case 9:// проверяем номер части пакета
				if (_countIn > 3)
				{
					_packetIn._number = Mem.GetSByte32(_bufIn, 0);
					_parserStage = 10;
					_countIn = 0;
				}
				break;
			case 10:// проверяем данные в пакете
				if (_countIn >= _packetIn._dataSize)
				{
					_packetIn._pData = Mem.Clone(_bufIn, 0, _packetIn._dataSize);
					// очищаем парсер после получения полного пакета
					ResetProto();
					bool packetDataOverwitten = false;
					bool isPackedFull = false;
					lock (_packetInCollectedLocker)
					{
						// Fragment 0 starts a new reassembly and replaces any answer ParseInPacket
						// has not taken yet, which is logged. A later fragment joins only if its
						// type and total size match and its number is exactly one more than the
						// last joined one, so repeats and gaps are not joined. Example: a total of
						// 10000 sent as fragment 0 (6000 bytes) and fragment 1 (4000 bytes) with
						// count 2 ends at number 1 and size 10000, and the event is set.
						if (_packetIn._number == 0)
						{
							if (_packetInCollected != null)
							{
								packetDataOverwitten = true;
							}
							_packetInCollected = _packetIn;
						}
						if (_packetInCollected != null &&
							_packetInCollected._packetType == _packetIn._packetType &&
							_packetInCollected._totalDataSize == _packetIn._totalDataSize
							)
						{
							if ((_packetInCollected._number + 1) == _packetIn._number)
							{
								_packetInCollected._pData = Mem.Concat(_packetInCollected._pData, _packetIn._pData);
								_packetInCollected._number += 1;
								_packetInCollected._dataSize += _packetIn._dataSize;
							}
							// A single-fragment answer completes at once when its data size equals
							// its total size.
							if ((_packetInCollected._count == (_packetInCollected._number + 1)) &&
								_packetInCollected._dataSize == _packetInCollected._totalDataSize
								)
							{
								isPackedFull = true;
							}
						}
					}
					if (packetDataOverwitten)
					{
						Program.TraceMod(DebugLevel.Error, "MJGS", "Принятый пакет данных был перезаписан!");
					}
					if (isPackedFull)
					{
						_mjgsRawReadDoneEvent.Set();
					}
				}
				break;
			default:
				break;
			}
			// Guards the buffer index; a frame of exactly MJGS_BUF_SIZE data bytes completes in
			// stage 10 first and resets _countIn there.
			if (_countIn >= MJGS_BUF_SIZE)
			{
				Program.TraceMod(DebugLevel.Error, "MJGS", "Ошибка переполнения входного буфера MJGS!");
				ResetProto();
			}
		}
		#endregion
	}

	/// <summary>
	/// Returns the parser to signature search without touching _packetInCollected, so an answer
	/// already reassembled is kept.
	/// </summary>
	void ResetProto()
	{
		#region CODE
		_parserStage = 0;
		_countIn = 0;
		#endregion
	}

	/// <summary>
	/// One locked exchange with the default 17-second wait. A null cmdData is sent as an empty
	/// array, which still carries the 4-byte length prefix unless the request type is one of the
	/// prefix-less ones.
	/// </summary>
	public MjgsPacket MjgsSendPacketGetAnswer(int typeOfRequest, byte[] cmdData, int cmdCheckSame, int subPacket)
	{
		#region CODE
		lock (_ioLocker)
		{
			List<byte> data = new List<byte>();
			if (cmdData != null)
			{
				data.AddRange(cmdData);
			}

			byte[] request;
			if (FormOutPacket(typeOfRequest, data.ToArray(), out request) < 1)
			{
				return null;
			}
			_mjgsDataWelcome = true;
			if (!Channel.SendBytes(request))
			{
				LastError = Channel.LastError;
				return null;
			}
			MjgsPacket inPacket = ParseInPacket(typeOfRequest, cmdCheckSame, subPacket);
			_mjgsDataWelcome = false;

			if (inPacket == null)
			{
				return null;
			}
			return inPacket;
		}
		#endregion
	}

	public override byte[] SendPacketGetAnswer(MsrvSubpacket subPacket, byte cmdAdr, int cmdNumber, byte[] cmdData, int timeoutMsOverride = 0)
	{
		#region CODE
		// MjgsSendPacketGetAnswer takes _ioLocker again. Monitor locks are re-entrant, so the
		// nested lock on the same thread does not block.
		lock (_ioLocker)
		{
			if (DestinationSerial == 0)
			{
				LastError = new ModuleError(ModuleErrorCode.Exception, "активное устройство не выбрано");
				Program.TraceMod(DebugLevel.Error, "MJGS", "Ошибка, активное устройство не выбрано");
				return null;
			}
			// Payload layout: destination serial (4 bytes), sub-packet code (4), an extra int of
			// -1 for non-Sibir servers from 4.9 on, then the address and command bytes for
			// Command, then cmdData.
			List<byte> data = new List<byte>();
			data.AddRange(BitConverter.GetBytes(DestinationSerial));
			data.AddRange(BitConverter.GetBytes((int)subPacket));
			int magikZz = -1;
			if (!_isSibir && PcnVersion >= PCN_SERVER_VERSION_4_9)
			{
				data.AddRange(BitConverter.GetBytes(magikZz));
			}
			int cmd = 0;
			if (subPacket == MsrvSubpacket.Command)
			{
				data.Add(cmdAdr);
				data.Add((byte)cmdNumber);
				cmd = cmdNumber;
			}
			if (cmdData != null)
			{
				data.AddRange(cmdData);
			}

			MjgsPacket inPacket;
			if (!_isSibir)
			{
				inPacket = MjgsSendPacketGetAnswer(
					(int)MjgsMsPktReqType.MJGS_MS_HANDLE_PKT_REQUEST,
					data.ToArray(),
					cmd,
					(int)subPacket);
			}
			else
			{
				inPacket = MjgsSendPacketGetAnswer(
					(int)MjgsGpsPktReqType.MJGS_GPS_HANDLE_PKT_REQUEST,
					data.ToArray(),
					cmd,
					(int)subPacket);
			}
			if (inPacket == null)
			{
				return null;
			}
			// Every reply must be at least 3 bytes long, whatever the sub-packet type.
			if (inPacket._pData.Length < 3)
			{
				LastError = new ModuleError(ModuleErrorCode.Exception, "ошибка длины принятого пакета");
				Program.TraceMod(DebugLevel.Error, "MJGS", "Ошибка длины пакета. Должна быть не менее трех байт, по факту " + inPacket._pData.Length);
				return null;
			}
			if (subPacket == MsrvSubpacket.Command && inPacket._pData.Length >= 3)
			{
				// A Command reply echoes the address and command in bytes 0 and 1 and carries a
				// result code in byte 2. A non-success code becomes LastError through
				// MsrvCommand.GetText, and a wrong echo is reported as WrongParam.
				if (inPacket._pData[0] == cmdAdr && inPacket._pData[1] == (byte)cmdNumber)
				{
					if (inPacket._pData[2] != (byte)MsrvCommandResult.RESULT_SUCCESS)
					{
						LastError = new ModuleError(ModuleErrorCode.Exception, MsrvCommand.GetText((MsrvCommandResult)inPacket._pData[2]));
						return null;
					}
					else
					{
						return inPacket._pData;
					}
				}
				else
				{
					LastError = new ModuleError(ModuleErrorCode.Exception, Attributes.ToText(ProtoError.WrongParam));
					return null;
				}
			}
			// Other sub-packets are returned with no check beyond their length.
			return inPacket._pData;
		}
		#endregion
	}

	#endregion

	/// <summary>
	/// Holds the header field or payload being collected; _countIn is the write index into it.
	/// </summary>
	private Byte[] _bufIn;

	/// <summary>
	/// Copied into a local before each SKey call because it is passed by ref.
	/// </summary>
	private const uint MJGS_KEY = 0x1928374;
	/// <summary>
	/// 'M' sits in the lowest byte, which matches the M, J, G, S order the receive parser expects
	/// when the value is written little-endian.
	/// </summary>
	private const uint MJGS_SIGNATURE = ('S' << 24) | ('G' << 16) | ('J' << 8) | 'M';

	/// <summary>
	/// Major sits in the upper 16 bits and minor in the lower, so comparisons such as &gt;=
	/// PCN_SERVER_VERSION_4_9 order by major, then minor.
	/// </summary>
	public const uint PCN_SERVER_VERSION_4_6 = (4 << 16) | 6;
	public const uint PCN_SERVER_VERSION_4_7 = (4 << 16) | 7;
	public const uint PCN_SERVER_VERSION_4_8 = (4 << 16) | 8;
	public const uint PCN_SERVER_VERSION_4_9 = (4 << 16) | 9;

	public const uint GPS_SERVER_VERSION_1_10 = (1 << 16) | 10;
	public const uint GPS_SERVER_VERSION_1_11 = (1 << 16) | 11;
	public const uint GPS_SERVER_VERSION_1_12 = (1 << 16) | 12;
	public const uint GPS_SERVER_VERSION_2_0 = (2 << 16) | 0;
	public const uint GPS_SERVER_VERSION_2_1 = (2 << 16) | 1;
	public const uint GPS_SERVER_VERSION_2_2 = (2 << 16) | 2;

	/// <summary>
	/// Caps both the receive buffer and the data size accepted for one fragment.
	/// </summary>
	public const int MJGS_BUF_SIZE = 8192;

	private LinkBase _channel = null;
	private uint _pcnID;
	private uint _pcnFlags;

	private uint _destinationSerial;

	private object _ioLocker;
	private System.Threading.AutoResetEvent _mjgsRawReadDoneEvent;
	/// <summary>
	/// Receive gate, set before each request is sent and cleared after its answer is parsed.
	/// </summary>
	private bool _mjgsDataWelcome;

	private string _authName;
	private string _authPass;
	private bool _isEncrypted;
	private uint _pcnVersion;
	private bool _isBeforeVersionDecrease;
	private string _pcnVersionString;

	/// <summary>
	/// Parser stage 0..10; after construction it is changed only by EventDataReceived and
	/// ResetProto.
	/// </summary>
	int _parserStage;
	private int _countIn;
	private MjgsPacket _packetIn;
	/// <summary>
	/// Shared between the receive handler and the waiting thread; after construction, every access
	/// is under _packetInCollectedLocker.
	/// </summary>
	private MjgsPacket _packetInCollected;
	private object _packetInCollectedLocker;
	private bool _isSibir;

	/// <summary>
	/// REQUEST (2) marks outgoing packets, and the parser accepts only ANSWER (3).
	/// </summary>
	enum LanPacketType
	{
		LAN_PACKET_TYPE_UNDEFINE,
		LAN_PACKET_TYPE_KEEPALIVE,
		LAN_PACKET_TYPE_REQUEST,
		LAN_PACKET_TYPE_ANSWER,
		LAN_PACKET_TYPE_MAX,
	};
	enum LanServerResult
	{
		LAN_SERVER_RESULT_SUCCESS,
		LAN_SERVER_RESULT_ERROR,
		LAN_SERVER_RESULT_MAX,
	};
	/// <summary>
	/// Numbering starts at -1, so MS_CLIENT_TYP_ANONYMOUS is 6, the value sent in non-Sibir
	/// authorization.
	/// </summary>
	enum MsClientType
	{
		MS_CLIENT_TYP_ANY = -1,
		MS_CLIENT_TYP_ADMIN,
		MS_CLIENT_TYP_MONITOR,
		MS_CLIENT_TYP_BRIDGE,
		MS_CLIENT_TYP_EX_SERVER,
		MS_CLIENT_TYP_SERVICE,
		MS_CLIENT_TYP_NOTIFY,
		MS_CLIENT_TYP_ANONYMOUS,
		MS_CLIENT_TYP_CID,
		MS_CLIENT_TYP_STRELEC,
		MS_CLIENT_TYP_CONFIGURATOR,
	};
}
}
