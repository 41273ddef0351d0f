/*
 * Runs a request-answer protocol over another LinkBase channel. OnOpen settles on a server version
 * by making repeated authorization attempts; after that, SendPacketGetAnswer and
 * MjgsSendPacketGetAnswer wrap each request in a packet, send it through Channel and block until a
 * reply arrives. FormOutPacket builds outgoing packets and also clears any answer already
 * collected and resets the completion event, so it must run before the bytes are sent. Incoming
 * bytes reach EventDataReceived through the channel's DataReceived event, where a byte-by-byte
 * state machine frames each packet, reassembles numbered fragments into _packetInCollected and
 * signals _mjgsRawReadDoneEvent. ParseInPacket waits on that event, takes the collected packet
 * under its lock, checks its header words and decodes it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Data;
using System.Runtime;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using System.IO.Ports;
using Newtonsoft.Json;

namespace SolteRex
{
	/// <summary>
	/// Instances wrap a LinkBase given through Channel; the constructor leaves Channel null, so it
	/// has to be set before opening, or DoAuthorization fails with its channel-not-open error.
	/// </summary>
	public class ProtoMjgs : LinkBase
	{
		#region Private

		/// <summary>
		/// Starting key for SKey.Encode and SKey.Decode, which take it by reference; each packet
		/// starts from a fresh local copy, so no key state carries over between packets.
		/// </summary>
		private const UInt32  MJGS_KEY			= 26379124;
		/// <summary>
		/// Written into the signature field of every packet built by FormOutPacket.
		/// </summary>
		private const UInt32  MJGS_SIGNATURE	= 1397181005;

		/// <summary>
		/// FormOutPacket writes type 2, the REQUEST value here, and EventDataReceived keeps only
		/// packets of type 3, the ANSWER value.
		/// </summary>
		private enum LanPacketType : int {
			LAN_PACKET_TYPE_UNDEFINE						= 0,
			LAN_PACKET_TYPE_KEEPALIVE						= 1,
			LAN_PACKET_TYPE_REQUEST							= 2,
			LAN_PACKET_TYPE_ANSWER							= 3,
			LAN_PACKET_TYPE_MAX								= 4
		}		

		private enum LanServerResult : int {
			LAN_SERVER_RESULT_SUCCESS						= 0,
			LAN_SERVER_RESULT_ERROR							= 1,
			LAN_SERVER_RESULT_MAX							= 2
		}

		/// <summary>
		/// The authorization text sends the client type as a literal 6 or 0, which equal
		/// MS_CLIENT_TYP_ANONYMOUS and MS_CLIENT_TYP_ADMIN here.
		/// </summary>
		private enum MsClientType : int {
			MS_CLIENT_TYP_ANY								= -1,
			MS_CLIENT_TYP_ADMIN								= 0,
			MS_CLIENT_TYP_MONITOR							= 1,
			MS_CLIENT_TYP_BRIDGE							= 2,
			MS_CLIENT_TYP_EX_SERVER							= 3,
			MS_CLIENT_TYP_SERVICE							= 4,
			MS_CLIENT_TYP_NOTIFY							= 5,
			MS_CLIENT_TYP_ANONYMOUS							= 6,
			MS_CLIENT_TYP_CID								= 7,
			MS_CLIENT_TYP_STRELEC							= 8,
			MS_CLIENT_TYP_CONFIGURATOR						= 9
		}

		/// <summary>
		/// Versions pack the major number into the upper 16 bits and the minor into the lower 16.
		/// OnOpen builds this layout from a "major.minor" string and DoAuthorization formats it
		/// back; for example, 4.8 is (4 &lt;&lt; 16) | 8 = 262152.
		/// </summary>
		public const UInt32 PCN_SERVER_VERSION_4_6												= 262150;
		public const UInt32 PCN_SERVER_VERSION_4_7												= 262151;
		public const UInt32 PCN_SERVER_VERSION_4_8												= 262152;
		public const UInt32 PCN_SERVER_VERSION_4_9												= 262153;

		/// <summary>
		/// GPS versions use the same packing: 2.0 is 2 &lt;&lt; 16 = 131072 and 1.10 is 65536 + 10
		/// = 65546. OnOpen tries them only when _isSibir is set.
		/// </summary>
		public const UInt32 GPS_SERVER_VERSION_1_10												= 65546;
		public const UInt32 GPS_SERVER_VERSION_1_11												= 65547;
		public const UInt32 GPS_SERVER_VERSION_1_12												= 65548;
		public const UInt32 GPS_SERVER_VERSION_2_0												= 131072;
		public const UInt32 GPS_SERVER_VERSION_2_1												= 131073;
		public const UInt32 GPS_SERVER_VERSION_2_2												= 131074;

		/// <summary>
		/// Fixed at construction. It selects the GPS version chain, client type 0 instead of 6,
		/// unencoded payloads for unlisted versions, no flags word, and the RequestToSendedCheckSi
		/// request type.
		/// </summary>
		private bool		_isSibir;

		#endregion
		#region External

		/// <summary>
		/// Size of _bufIn. A fragment whose declared data size is larger is dropped, and the parser
		/// resets whenever its byte count reaches this size.
		/// </summary>
		public const int MJGS_BUF_SIZE															= 8192;

		/// <summary>
		/// Underlying transport: outgoing packets go through its SendBytes, and replies come back
		/// through its DataReceived event.
		/// </summary>
		LinkBase			_channel			= null;

		public LinkBase Channel {
			get { return _channel; }
			set { _channel = value; }
		}

		private uint		_pcnID				= 0;
		/// <summary>
		/// Read from the authorization answer only for PCN servers of version 4.9 and later; if bit
		/// 0x2 is set, DoAuthorization refuses the connection.
		/// </summary>
		private uint		_pcnFlags			= 0;
		/// <summary>
		/// Serial of the device addressed by SendPacketGetAnswer; zero means no device is selected,
		/// and that method then fails before sending anything.
		/// </summary>
		private uint		_destinationSerial	= 0;

		public uint DestinationSerial {
			get { return _destinationSerial; }
			set { _destinationSerial = value; }
		}

		/// <summary>
		/// Held for a whole send-and-wait exchange so that only one request is outstanding, because
		/// all exchanges share one collected-answer slot and one completion event.
		/// </summary>
		private object		_ioLocker;

		/// <summary>
		/// Set by EventDataReceived once every fragment of an answer is collected; FormOutPacket
		/// resets it before each send, and ParseInPacket waits on it.
		/// </summary>
		private AutoResetEvent	_mjgsRawReadDoneEvent;
		/// <summary>
		/// While false, EventDataReceived discards incoming bytes. It is set just before a request
		/// is sent so that a fast reply is not lost, and cleared after the wait.
		/// </summary>
		bool				_mjgsDataWelcome;

		private	string		_authName;
		private string		_authPass;
		private bool		_isEncrypted;

		/// <summary>
		/// Version number sent in the last authorization attempt, packed as major &lt;&lt; 16 |
		/// minor. It also decides the encoding and whether a flags word is read and sent.
		/// </summary>
		private uint		_pcnVersion;

		/// <summary>
		/// Set only when the Sibir branch of OnOpen succeeds with one of its fallback versions
		/// after a mismatch message gave no readable server version; DoAuthorization clears it at
		/// the start of every attempt.
		/// </summary>
		private bool		_isBeforeVersionDecrease;

		public string AuthName {
			get { return _authName; }
			set { _authName = value; }
		}

		public string AuthPass {
			get { return _authPass; }
			set { _authPass = value; }
		}

		public bool IsEncrypted {
			get { return _isEncrypted; }
			set { _isEncrypted = value; }
		}

		public uint PcnVersion {
			get { return _pcnVersion; }
		}

		public bool IsBeforeVersionDecrease {
			get { return _isBeforeVersionDecrease; }
		}


		/// <summary>
		/// Text form of the negotiated version. It comes from the authorization answer, is rebuilt
		/// from _pcnVersion, or is parsed from a mismatch error in OnOpen.
		/// </summary>
		private string		_pcnVersionString;
		public string PcnVersionString {
			get { return _pcnVersionString; }
		}
		public uint PcnId {
			get { return _pcnID; }
		}

		#endregion
		#region Life time

		/// <summary>
		/// The parser buffer and the collected-answer lock are created before ResetProto, which
		/// only clears the stage and count. IsEncrypted starts as true, but every DoAuthorization
		/// call sets it again from the version.
		/// </summary>
		public ProtoMjgs(bool isSibir) : base(ModuleTyp.ProtoMjgs, "Mjgs")
		{
			_isSibir			= isSibir;
			Channel				= null;
			_bufIn				= new Byte[MJGS_BUF_SIZE];
			_packetIn			= null;
			_packetInCollectedLocker = new object();
			_packetInCollected  = null;
			ResetProto();

			DestinationSerial	= 0;

			AuthName			= "";
			AuthPass			= "";
			IsEncrypted			= true;

			_pcnID				= 0;
			_pcnFlags			= 0;

			_ioLocker			= new object();

			_mjgsRawReadDoneEvent	= new AutoResetEvent(false);
			_mjgsDataWelcome	= false;

			_pcnVersionString	= "";

			_isBeforeVersionDecrease			= false;
		}

		#endregion
		#region Base methods

		/// <summary>
		/// Tries authorization with a preferred version and, depending on the error text the server
		/// returned, retries with other versions; the first success wins. Each failed
		/// DoAuthorization replaces LastError, so every branch reads the message from the attempt
		/// just made.
		/// </summary>
		protected override bool OnOpen()
		{
			// Discards any half-parsed bytes from an earlier session so that the first reply is
			// framed from its start.
			ResetProto();

			if(!_isSibir)
			{
				if(DoAuthorization(PCN_SERVER_VERSION_4_8))
				{
					return true;
				}
				else
				{
					// A message starting with the server-client version mismatch text carries the
					// server version between "(сервер: " and ", клиент:". That version is parsed
					// and sent back, so the second attempt uses the server's own number.
					if(LastError.Message.IndexOf("Версия сервера отличается от версии клиента")==0)
					{
						int executeAllTestsCnt = 0;
						string nom = ExtensionString.GetBetween(LastError.Message, "(сервер: ", ", клиент:", ref executeAllTestsCnt);
						if(nom!=null)
						{
							string[] numParts = nom.SplitEx(".");
							if(numParts.Length!=2)
							{
								LastError  = new ModuleError(ModuleErrorCode.Exception, "Ошибка получения версии сервера, код 1");
								return false;
							}
							_pcnVersionString = nom;
							// Packs the parsed parts the same way as the constants: "4.9" gives (4
							// << 16) | 9 = 262153. DoAuthorization falls to its default case for
							// this value, so the PCN payload is encoded and the flags word is
							// read.
							UInt32 num = (numParts[0].ToUInt32Ex(10)<<16) | numParts[1].ToUInt16Ex();
							if(DoAuthorization(num))
								return true;
							else
								return false;
						}
						else
						{
							LastError  = new ModuleError(ModuleErrorCode.Exception, "Ошибка получения версии сервера, код 2");
							return false;
						}
					}
					else
					{
						// Any other failure ends here except the invalid-request-format message,
						// which leads to a 4.7 attempt and then, only on the exact
						// update-the-client message, to a 4.6 attempt.
						if(LastError.Message!="Неверный формат запроса")
							return false;

						if(DoAuthorization(PCN_SERVER_VERSION_4_7))
						{
							return true;
						}
						else
						{
							if(LastError.Message!="Версия сервера отличается от версии клиента.\r\nНеобходимо обновить приложение клиента")
								return false;

							if(DoAuthorization(PCN_SERVER_VERSION_4_6))
							{
								return true;
							}
							else
							{
								return false;
							}
						}
					}
				}
			}
			else
			{
				// The Sibir chain follows the same pattern as the PCN one, starting from GPS 2.2.
				if(DoAuthorization(GPS_SERVER_VERSION_2_2))
				{
					return true;
				}
				else
				{
					if(LastError.Message.IndexOf("Версия сервера отличается от версии клиента") == 0)
					{
						int executeAllTestsCnt = 0;
						string nom = ExtensionString.GetBetween(LastError.Message, "(сервер: ", ", клиент:", ref executeAllTestsCnt);
						if (nom != null)
						{
							string[] numParts = nom.SplitEx(".");
							if (numParts.Length != 2)
							{
								LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка получения версии сервера, код 1");
								return false;
							}
							_pcnVersionString = nom;
							UInt32 num = (numParts[0].ToUInt32Ex(10) << 16) | numParts[1].ToUInt16Ex();
							if (DoAuthorization(num))
								return true;
							else
								return false;
						}
						else
						{
							// When the message has the mismatch prefix but no readable server
							// version, 2.0, 2.1 and 2.2 are tried in turn. The flag is set after
							// DoAuthorization returns, because each call clears it.
							if(DoAuthorization(GPS_SERVER_VERSION_2_0))
							{
								_isBeforeVersionDecrease = true;
								return true;
							}
							if(DoAuthorization(GPS_SERVER_VERSION_2_1))
							{
								_isBeforeVersionDecrease = true;
								return true;
							}
							if(DoAuthorization(GPS_SERVER_VERSION_2_2))
							{
								_isBeforeVersionDecrease = true;
								return true;
							}
							
							LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка получения версии сервера, код 2");
							return false;
						}
					}
					else
					{
						// The step-down from 2.1 to 1.10 continues only while each failure carries
						// exactly the update-the-client message; any other error stops the chain
						// with that attempt's LastError.
						if(LastError.Message!="Версия сервера отличается от версии клиента.\r\nНеобходимо обновить приложение клиента")
							return false;

						if (DoAuthorization(GPS_SERVER_VERSION_2_1))
						{
							return true;
						}
						else
						{
							if(LastError.Message!="Версия сервера отличается от версии клиента.\r\nНеобходимо обновить приложение клиента")
								return false;

							if(DoAuthorization(GPS_SERVER_VERSION_2_0))
							{
								return true;
							}
							else
							{
								if(LastError.Message!="Версия сервера отличается от версии клиента.\r\nНеобходимо обновить приложение клиента")
									return false;

								if(DoAuthorization(GPS_SERVER_VERSION_1_12))
								{
									return true;
								}
								else
								{
									if(LastError.Message!="Версия сервера отличается от версии клиента.\r\nНеобходимо обновить приложение клиента")
										return false;

									if(DoAuthorization(GPS_SERVER_VERSION_1_11))
									{
										return true;
									}
									else
									{
										if(LastError.Message!="Версия сервера отличается от версии клиента.\r\nНеобходимо обновить приложение клиента")
											return false;

										if(DoAuthorization(GPS_SERVER_VERSION_1_10))
										{
											return true;
										}
										else
										{
											return false;
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Removes the subscription that a successful DoAuthorization left in place; failed
		/// attempts have already removed theirs.
		/// </summary>
		protected override bool OnClose()
		{
			Channel.DataReceived -= EventDataReceived;
			return true;
		}

		/// <summary>
		/// Sends raw bytes straight to the channel, without adding the packet header.
		/// </summary>
		protected override bool OnSend(Byte[] buffer)
		{
			return Channel.SendBytes(buffer);
		}

		#endregion
		#region Authorization

		/// <summary>
		/// Sends one authorization request for the given version and reads the answer. On success
		/// the DataReceived handler stays subscribed for later exchanges; every failure after
		/// subscribing removes it again, so repeated attempts from OnOpen never stack handlers.
		/// </summary>
		bool DoAuthorization(UInt32 serverVersion)
		{
			if(Channel==null)
			{
				LastError	= new ModuleError(ModuleErrorCode.Exception, "Канал не открыт");
				return false;
			}

			_pcnVersion		= serverVersion;
			_isBeforeVersionDecrease = false;

			// Among the listed versions, only PCN 4.8 is encoded. Any other number, such as one
			// parsed from a mismatch message, is encoded for PCN and left plain for Sibir.
			switch(_pcnVersion)
			{
				case PCN_SERVER_VERSION_4_8:
				{
					IsEncrypted	= true;
					break;
				}

				case GPS_SERVER_VERSION_1_10:
				case GPS_SERVER_VERSION_1_11:
				case GPS_SERVER_VERSION_1_12:
				case GPS_SERVER_VERSION_2_0:
				case GPS_SERVER_VERSION_2_1:
				case GPS_SERVER_VERSION_2_2:
				case PCN_SERVER_VERSION_4_6:
				case PCN_SERVER_VERSION_4_7:
				{
					IsEncrypted	= false;
					break;
				}

				default:
				{
					if(_isSibir)
					{
						IsEncrypted	= false;
					}
					else
					{
						IsEncrypted	= true;
					}
					break;
				}
			}

			Channel.DataReceived += EventDataReceived;

			// 5000 к возможному таймауту авторизации на сервере ~2500 мс
			int			checkValue;
			// The authorization text has four lines: name, password, client type and the decimal
			// version. For example, name "a" and password "b" at 4.8 give "a\r\nb\r\n6\r\n262152",
			// which is 15 bytes of ASCII text.
			string		s = AuthName + "\r\n" + AuthPass;
			if(!_isSibir)
			{
				s += "\r\n" + 6.ToString();
				// Both modes use request type 1, and ParseInPacket expects the answer's first word
				// to echo it.
				checkValue = 0x00000001;
			}
			else
			{
				s += "\r\n" + 0.ToString();
				checkValue = 0x00000001;
			}
			s += "\r\n" + serverVersion.ToString();
									
			byte[] buf = Encoding.Default.GetBytes(s);
			byte[] packet;
			if(FormOutPacket(checkValue, buf, out packet)<1)
			{
				Channel.DataReceived -= EventDataReceived;
				return false;
			}

			// Opens the receive gate before sending so that an immediate reply is parsed.
			_mjgsDataWelcome = true;
			
			if(!Channel.SendBytes(packet))
			{
				LastError = Channel.LastError;
				Channel.DataReceived -= EventDataReceived;
				return false;
			}

			// Waits up to 5000 ms. A null result leaves LastError as set by ParseInPacket,
			// including any error text the server returned.
			MjgsPacket answer = ParseInPacket(checkValue, 0, 0, 5000);
			
			_mjgsDataWelcome = false;

			if(answer==null)
			{
				Channel.DataReceived -= EventDataReceived;
				return false;
			}
			else
			{
				_pcnFlags = 0;
				// A 4-byte answer holds only the server ID, so the version string is rebuilt from
				// the version sent: 262152 >> 16 = 4 and 262152 & 0xFFFF = 8 give "4.8".
				if(answer._pData.Length==4)
				{
					_pcnID				= answer._pData.GetByte32(0, Endianess.Little);
					_pcnVersionString	= (_pcnVersion >> 16) + "." + (_pcnVersion & 0xFFFF);
				}
				else if(answer._pData.Length>8 && answer._pData.Length<0x100)
				{
					// Longer answers (9 to 255 bytes) hold the ID, then a flags word for PCN 4.9
					// and later, then a string length and the string itself. remainLen counts the
					// fixed words, either 8 or 12 bytes.
					int idx			= 0;
					int remainLen	= 8;

					_pcnID			= answer._pData.GetByte32(idx, Endianess.Little);
					idx				+= 4;

					if(!_isSibir)
					{
						if( serverVersion >= PCN_SERVER_VERSION_4_9 )
						{
							_pcnFlags = answer._pData.GetByte32(idx, Endianess.Little);
							idx	+= 4;
							remainLen = 12;

							if((_pcnFlags & 0x2) != 0)
							{
								Channel.DataReceived -= EventDataReceived;
								LastError = new ModuleError(ModuleErrorCode.Exception, "Сервер является Пожарным, подключение не возможно.");
								return false;
							}
						}
					}

					UInt32	versionStringLen = answer._pData.GetByte32(idx, Endianess.Little);
					idx						+= 4;

					// The declared string length plus the fixed words must equal the whole answer;
					// for example, a 19-byte answer without flags needs a length word of 11.
					if(answer._pData.Length!=(versionStringLen + remainLen))
					{
						Channel.DataReceived -= EventDataReceived;
						LastError = new ModuleError(ModuleErrorCode.Exception, "Длина версии сервера в ответе авторизации имеет ошибочное значение");
						return false;
					}

					// The bytes after the length word are turned into text and passed through
					// TrimStart("version="); a null result counts as a failed conversion.
					string num = Conv.BufferToString(answer._pData.Clone(idx, (Int32) versionStringLen)).TrimStart("version=");
					if(num==null)
					{
						Channel.DataReceived -= EventDataReceived;
						LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка преобразования версии сервера в ответе авторизации, код 1");
						return false;
					}
					_pcnVersionString	= num;
				}
				else
				{
					Channel.DataReceived -= EventDataReceived;
					LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка длины ответа на команду авторизации");
					return false;
				}
			}

			return true;
		}

		#endregion
		#region Parser

		/// <summary>
		/// Holds the bytes of the field currently being read. Each header stage refills it from
		/// index 0, and in the data stage it holds the fragment body.
		/// </summary>
		private	Byte[]		_bufIn;
		int					_countIn;
		/// <summary>
		/// Stages 0 to 3 match the bytes M, J, G and S, stages 4 to 9 read six 4-byte header words,
		/// and stage 10 reads the body.
		/// </summary>
		int					_parserStage;
		MjgsPacket			_packetIn;
		/// <summary>
		/// Answer being reassembled from fragments. The receive handler writes it and ParseInPacket
		/// takes it, both under _packetInCollectedLocker.
		/// </summary>
		MjgsPacket			_packetInCollected;
		object				_packetInCollectedLocker;

		/// <summary>
		/// Builds a single-fragment request whose payload is the 4-byte request type, followed
		/// (when dataIn is not null) by an optional 4-byte length and the data; the part after the
		/// type word is encoded when IsEncrypted. Returns the packet length, or 0 with dataOut null
		/// when the payload size differs from the precomputed one.
		/// </summary>
		public int FormOutPacket(int typeOfRequest, Byte[] dataIn, out Byte[] dataOut)
		{
			// Clearing the slot and the event here, before the caller sends, keeps an answer
			// collected before this request from being taken as its reply.
			lock(_packetInCollectedLocker)
			{
				_packetInCollected	= null;
			}

			_mjgsRawReadDoneEvent.Reset();
			
			MjgsPacket packetOut	= new MjgsPacket();
			// Without data the payload is just the 4-byte type word. With data it is 8 + length,
			// except for RequestToSendedCheck (or RequestToSendedCheckSi when _isSibir), which
			// sends no length word and needs 4 + length; 10 data bytes give 18, or 14 for that
			// type.
			int sizeExtra			= 4;
			int sizeExtraNoLen		= 0;
			if(dataIn!=null)
			{
				sizeExtraNoLen		= dataIn.Length;
				sizeExtra			= 8 + dataIn.Length;

				if(!_isSibir)
				{
					if(typeOfRequest == (int) MsrvCheckResult.RequestToSendedCheck)
					{
						sizeExtra	= 4 + dataIn.Length;
					}
				}
				else
				{
					if(typeOfRequest == (int) MsrvCheckResult.RequestToSendedCheckSi)
					{
						sizeExtra	= 4 + dataIn.Length;
					}
				}

			}
			packetOut._packetSignature	= (int) MJGS_SIGNATURE;
			// Total size and fragment size are equal because a request is always built as fragment
			// 0 of a count of 1.
			packetOut._packetType		= 2;
			packetOut._totalDataSize	= sizeExtra;
			packetOut._dataSize			= sizeExtra;
			packetOut._info				= 0;
			packetOut._count			= 1;
			packetOut._number			= 0;

			List<byte> packetData		= new List<byte>();
			packetData.AddRange(BitConverter.GetBytes(typeOfRequest));

			UInt32 key					= MJGS_KEY;

			// закодируем данные
			if(dataIn!=null)
			{
				List<byte> packetDataRaw	= new List<byte>();

				if(!_isSibir)
				{
					if(typeOfRequest != (int) MsrvCheckResult.RequestToSendedCheck)
					{
						packetDataRaw.AddRange(BitConverter.GetBytes(sizeExtraNoLen));
					}

					packetDataRaw.AddRange(dataIn);
				}
				else
				{
					if(typeOfRequest != (int) MsrvCheckResult.RequestToSendedCheckSi)
					{
						packetDataRaw.AddRange(BitConverter.GetBytes(sizeExtraNoLen));
					}

					packetDataRaw.AddRange(dataIn);
				}

				// Only the length word and the data are encoded; the type word stays readable.
				if(IsEncrypted)
					packetData.AddRange(SKey.Encode(packetDataRaw.ToArray(), ref key));
				else
					packetData.AddRange(packetDataRaw.ToArray());

			}

			packetOut._pData			= packetData.ToArray();
			
			// Rejects an encoded result whose length differs from its input, because the header
			// size fields were already set from sizeExtra.
			if(packetOut._pData.Length != sizeExtra)
			{
				LastError	= new ModuleError(ModuleErrorCode.Exception, "неправильная длина при формировании пакета");
				SLibX.TraceMod(DebugLevel.Error, "MJGS", "Ошибка FormOutPacket - неправильная длина!");
				dataOut	= null;
				return 0;
			}

			dataOut		= packetOut.ToBytes();

			return dataOut.Length;
		}

		/// <summary>
		/// Waits for a reassembled answer, checks that its first word echoes requestCheckSame and
		/// its second word is 0, strips those 8 bytes and decodes the rest. Answers with another
		/// first word, a mismatching command byte or an oversized Sync reply are traced and the
		/// wait starts again; interruption, timeout, a missing packet or a nonzero result word
		/// return null with LastError set.
		/// </summary>
		public MjgsPacket	ParseInPacket(int requestCheckSame, int cmdCheckSame, int subPacket, int timeOut = 17*1000)
		{
			TimeSpan	dt;
			DateTime	t1			= DateTime.Now;
			int			dtMs		= 0;
			MjgsPacket	answer		= null;

			while(true)
			{
				int		i			= 0;
				// dtMs is assigned only on the timeout path just before returning, so every wait
				// in the loop uses the full timeOut.
				int		t			= timeOut - dtMs > 0 ? timeOut - dtMs : 100;

				if(EventInterrupt!=null)
				{
					// Index 0 means an answer is complete and 1 means EventInterrupt fired; any
					// other value is WaitHandle.WaitTimeout.
					i = WaitHandle.WaitAny(new WaitHandle[] { _mjgsRawReadDoneEvent, EventInterrupt }, t);
				}
				else
				{
					i = WaitHandle.WaitAny(new WaitHandle[] { _mjgsRawReadDoneEvent }, t);
				}
		
				if(i!=0)
				{
					if(i == 1)
					{
						LastError = new ModuleError(ModuleErrorCode.Exception, ProtoError.Interrupted.ToText());
						return null;
					}
					
					dt			= DateTime.Now - t1;
					dtMs		= (int) dt.TotalMilliseconds;
					LastError	= new ModuleError(ModuleErrorCode.Exception, "пакет не принят, прошло " + dtMs.ToString() + " мс.");
					return null;
				}

				answer						= null;
				List<byte> 			arrayBytes	= new List<byte>();
				
				// Taking and clearing the slot under the lock means each collected answer is
				// consumed only once.
				lock(_packetInCollectedLocker)
				{
					answer					= _packetInCollected;
					_packetInCollected		= null;
				}
				
				if(answer==null)
				{
					LastError	= new ModuleError(ModuleErrorCode.Exception, "нет данных в пакете");
					return null;
				}
				
				arrayBytes.AddRange(answer._pData);

				// Payload layout: word 0 echoes the request type and word 1 is the result, where 0
				// means success.
				int checkValue				= BitConverter.ToInt32(arrayBytes.ToArray(), 0);
				int typeOfAnswer			= BitConverter.ToInt32(arrayBytes.ToArray(), 4);
				arrayBytes.RemoveRange(0, 8);

				// There is no break on this path, so the loop waits again; a reply to a different
				// request is skipped rather than returned.
				if(checkValue != requestCheckSame)
				{
					// игнорировать проверку
					SLibX.TraceMod(DebugLevel.Error, "MJGS", "Ошибка ParseInPacket - неожиданный тип запроса - " + checkValue.ToString() + ", вместо " + requestCheckSame.ToString() + " !");
				}
				else
				{
					if(typeOfAnswer != 0)
					{
						// The error text is the bytes after one further 4-byte word; with 4 or
						// fewer bytes left, the fixed placeholder message is used.
						string s  = "неопределенная ошибка (пустая строка)";
						if(arrayBytes.Count>sizeof(int))
						{
							s = Encoding.Default.GetString(arrayBytes.ToArray(), sizeof(int), arrayBytes.Count - sizeof(int));
						}
						LastError = new ModuleError(ModuleErrorCode.Exception, s);
						return null;
					}
					else
					{
						if(arrayBytes.Count>0)
						{
							if(IsEncrypted)
							{
								UInt32		decodeMask = MJGS_KEY;
								// afterDwordLen is the remaining count cut to 16 bits. The split
								// into a decoded head and a raw tail therefore happens only when
								// more than 65535 bytes remain and the cut value is not 0;
								// otherwise _pDataPartiallyDecrypted is empty.
								UInt16		afterDwordLen = (UInt16) arrayBytes.Count;

								if(afterDwordLen > 0 && arrayBytes.Count > afterDwordLen)
								{
									var	arrayToDecode		= arrayBytes.ToArray();
									var decodeableBytes		= arrayToDecode.Clone(0, (int) afterDwordLen);
									var undecodeableBytes	= arrayToDecode.Clone((int) afterDwordLen, arrayBytes.Count - (int) afterDwordLen);
									byte[] decodedBytes		= SKey.Decode(decodeableBytes, ref decodeMask);

									answer._pDataPartiallyDecrypted = Mem.Concat(decodedBytes, undecodeableBytes);
								}
								else
								{
									answer._pDataPartiallyDecrypted = new byte[0];
								}

								// The key is reset because Decode advanced it during the partial
								// decode; the whole payload is then decoded again from the start.
								decodeMask			= MJGS_KEY;
								answer._pData		= SKey.Decode(arrayBytes.ToArray(), ref decodeMask);
							}
							else
							{
								answer._pData			= arrayBytes.ToArray();
							}

							// For Command answers, the byte at CmdAux must equal the requested
							// command number when one was given. A mismatch, or a Sync answer
							// longer than CmdTime.Max, is treated as stray and the wait repeats.
							if(subPacket==(int) MsrvSubpacket.Command && cmdCheckSame!=0 && answer._pData.Length > (int) LinkBase.Command.CmdAux && cmdCheckSame != answer._pData[(int) LinkBase.Command.CmdAux])
							{
								SLibX.TraceMod(DebugLevel.Error, "MJGS", "Ошибка ParseInPacket - неожиданный тип команды - " + answer._pData[(int) LinkBase.Command.CmdAux].ToString() + ", вместо " + cmdCheckSame.ToString() + " !");
								continue;
							}
							else if(subPacket==(int) MsrvSubpacket.Sync && answer._pData.Length > (int) LinkBase.CmdTime.Max)
							{
								SLibX.TraceMod(DebugLevel.Error, "MJGS", "Ошибка ParseInPacket - неожиданная длина ответа MFTP - " + answer._pData.Length.ToString());
								continue;
							}
						}
						else
						{
							answer._pData			= arrayBytes.ToArray();
						}
					}

					break;
				}
			}

			return answer;
		}

		/// <summary>
		/// Runs on the channel's receive path. Its progress lives in fields, so a packet may arrive
		/// split across any number of calls.
		/// </summary>
		private void EventDataReceived(object sender, Byte[] buffer)
		{
			if(!_mjgsDataWelcome)
				return;

			for(int i = 0; i < buffer.Length; i++)
			{
				Byte b						= buffer[i];
				_bufIn[_countIn++]			= b;

				switch(_parserStage)
				{
				case 0:
					// Any byte that breaks the M, J, G, S sequence sends the parser back to stage
					// 0 and empties the buffer.
					if(b == (Byte) 'M')
						_parserStage = 1;
					else
						_countIn = 0;
					break;
				case 1:
					if(b == (Byte) 'J')
						_parserStage = 2;
					else
					{
						_parserStage = 0;
						_countIn = 0;
					}
					break;
				case 2:
					if(b == (Byte) 'G')
						_parserStage = 3;
					else
					{
						_parserStage = 0;
						_countIn = 0;
					}
					break;
				case 3:
					if(b == (Byte) 'S')
					{
						// _countIn is cleared so that the first header word is read into _bufIn
						// from index 0.
						_parserStage = 4;
						_countIn = 0;
					}
					else
					{
						_parserStage = 0;
						_countIn = 0;
					}
					break;
				case 4:
					// Each header stage collects four bytes, reads them as a signed 32-bit value
					// from _bufIn[0], and clears the count for the next field.
					if(_countIn > 3)
					{
						_packetIn				= new MjgsPacket();
						_packetIn._packetType	= _bufIn.GetSByte32(0);
						_parserStage			= 5;
						_countIn				= 0;
						// Only type 3 continues; the bytes of any other packet are scanned again
						// for a signature.
						if(_packetIn._packetType != 3)
							_parserStage			= 0;
					}
					break;
				case 5:
					if(_countIn > 3)
					{
						_packetIn._totalDataSize	= _bufIn.GetSByte32(0);
						_parserStage			= 6;
						_countIn				= 0;
					}
					break;
				case 6:
					if(_countIn > 3)
					{
						_packetIn._dataSize	= _bufIn.GetSByte32(0);
						_parserStage			= 7;
						_countIn				= 0;
						// A negative body size, or one larger than the buffer, abandons the
						// packet, because the body must fit in _bufIn.
						if(_packetIn._dataSize < 0 || _packetIn._dataSize > MJGS_BUF_SIZE)
						{
							SLibX.TraceMod(DebugLevel.Error, "MJGS", "Ошибка длины данных пакета MJGS - " + _packetIn._dataSize.ToString());
							ResetProto();
						}
					}
					break;
				case 7:
					if(_countIn > 3)
					{
						_packetIn._info			= _bufIn.GetSByte32(0);
						_parserStage			= 8;
						_countIn				= 0;
					}
					break;
				case 8:
					if(_countIn > 3)
					{
						_packetIn._count		= _bufIn.GetSByte32(0);
						_parserStage			= 9;
						_countIn				= 0;
					}
					break;
				case 9:
					if(_countIn > 3)
					{
						_packetIn._number		= _bufIn.GetSByte32(0);
						_parserStage			= 10;
						_countIn				= 0;
					}
					break;
				case 10:
					if(_countIn >= _packetIn._dataSize)
					{
						_packetIn._pData		= _bufIn.Clone(0, _packetIn._dataSize);
						ResetProto();
						bool	showError			= false;
						bool	setSignalled		= false;

						lock(_packetInCollectedLocker)
						{
							// Fragment 0 starts a new collected answer and replaces one not yet
							// taken, which is traced as overwritten. Later fragments are appended
							// only when their type and total size match and their number is the
							// next one; fragment 0 compares against itself and is not appended
							// twice.
							if(_packetIn._number == 0)
							{
								if(_packetInCollected != null)
								{
									showError		= true;
								}

								_packetInCollected	= _packetIn;
							}
							
							if(_packetInCollected != null && _packetInCollected._packetType == _packetIn._packetType && _packetInCollected._totalDataSize == _packetIn._totalDataSize)
							{
								if(_packetInCollected._number + 1 == _packetIn._number)
								{
									_packetInCollected._pData			= Mem.Concat(_packetInCollected._pData, _packetIn._pData);
									_packetInCollected._number			+= 1;
									_packetInCollected._dataSize		+= _packetIn._dataSize;
								}

								// Completion needs count fragments and data equal to the total.
								// For example, a total of 10 sent as fragments of 6 and 4 signals
								// after fragment 1, when number is 1 and the data size is 10; a
								// single fragment with count 1 signals at once.
								if(_packetInCollected._count == _packetInCollected._number + 1 && _packetInCollected._dataSize == _packetInCollected._totalDataSize)
								{
									setSignalled		= true;
								}

							}
						}

						if(showError)
						{
							SLibX.TraceMod(DebugLevel.Error, "MJGS", "Принятый пакет данных был перезаписан!");
						}

						// Set after the lock is released; ParseInPacket then takes the packet
						// under the same lock.
						if(setSignalled)
						{
							_mjgsRawReadDoneEvent.Set();
						}

					}
					break;
				}

				// Protects _bufIn: reaching MJGS_BUF_SIZE bytes in any stage drops the partial
				// packet.
				if(_countIn >= MJGS_BUF_SIZE)
				{
					SLibX.TraceMod(DebugLevel.Error, "MJGS", "Ошибка переполнения входного буфера MJGS!");
					ResetProto();
				}
			}
		}

		/// <summary>
		/// Clears only the framing progress; the current fragment and any collected answer are left
		/// as they are.
		/// </summary>
		private void ResetProto()
		{
			_parserStage = 0;
			_countIn = 0;
		}

		#endregion
		#region Higher level methods

		/// <summary>
		/// Sends one request of the given type with cmdData as its body and waits with the default
		/// 17-second timeout. It returns null with LastError set on a build, send or answer
		/// failure. The lock is reentrant, so SendPacketGetAnswer can call this while already
		/// holding _ioLocker.
		/// </summary>
		public MjgsPacket MjgsSendPacketGetAnswer(int typeOfRequest, byte[] cmdData, int cmdCheckSame, int subPacket)
		{
			lock(_ioLocker)
			{
				List<byte> dataIn		= new List<byte>();
				if(cmdData!=null)
				{
					dataIn.AddRange(cmdData);
				}

				byte[]	dataOut;
				if(FormOutPacket(typeOfRequest, dataIn.ToArray(), out dataOut)<1)
				{
					return null;
				}

				_mjgsDataWelcome = true;

				if(!Channel.SendBytes(dataOut))
				{
					LastError			= Channel.LastError;
					return null;
				}

				MjgsPacket answer			= ParseInPacket(typeOfRequest, cmdCheckSame, subPacket);
				_mjgsDataWelcome = false;

				if(answer==null)
				{
					return null;
				}

				return answer;
			}
		}

		/// <summary>
		/// Wraps a device request for DestinationSerial. The payload is the serial, the subpacket
		/// kind, a flags word for PCN 4.9 and later, then for Command the address and command
		/// number bytes, then cmdData. For Command, the answer must echo the address and command
		/// bytes and carry an Ok result byte; other kinds return the payload after a minimum-length
		/// check.
		/// </summary>
		public override byte[] SendPacketGetAnswer(MsrvSubpacket subPacket, byte cmdAdr, int cmdNumber, byte[] cmdData, int timeoutMsOverride = 0)
		{
			lock(_ioLocker)
			{
				if(DestinationSerial == 0)
				{
					LastError			= new ModuleError(ModuleErrorCode.Exception, "активное устройство не выбрано");
					SLibX.TraceMod(DebugLevel.Error, "MJGS", "Ошибка, активное устройство не выбрано");
					return null;
				}

				List<byte> dataIn		= new List<byte>();
				dataIn.AddRange(BitConverter.GetBytes(DestinationSerial));
				dataIn.AddRange(BitConverter.GetBytes((int) subPacket));

				// -1 sets every bit of the 32-bit flags word.
				int			pcnFlags	= -1;

				if(!_isSibir)
				{
					if(PcnVersion >= PCN_SERVER_VERSION_4_9)
					{
						dataIn.AddRange(BitConverter.GetBytes(pcnFlags));
					}

				}

				// Zero disables the command-byte check in ParseInPacket, so only Command requests
				// have their echoed command number checked while waiting.
				int			cmdNumberCheck = 0;

				if(subPacket == MsrvSubpacket.Command)
				{
					dataIn.Add(cmdAdr);
					dataIn.Add((byte) cmdNumber);
					cmdNumberCheck		= cmdNumber;
				}

				if(cmdData!=null)
				{
					dataIn.AddRange(cmdData);
				}

				MjgsPacket answer		= null;

				// The request-to-device types send no length word in FormOutPacket, so the device
				// payload follows the type word directly.
				if(!_isSibir)
				{
					answer				= MjgsSendPacketGetAnswer((int) MsrvCheckResult.RequestToSendedCheck, dataIn.ToArray(), cmdNumberCheck, (int) subPacket);
				}
				else
				{
					answer				= MjgsSendPacketGetAnswer((int) MsrvCheckResult.RequestToSendedCheckSi, dataIn.ToArray(), cmdNumberCheck, (int) subPacket);
				}

				if(answer!=null)
				{
					if(answer._pData.Length < (int) LinkBase.Answer.DataBegin)
					{
						LastError			= new ModuleError(ModuleErrorCode.Exception, "ошибка длины принятого пакета");
						SLibX.TraceMod(DebugLevel.Error, "MJGS", "Ошибка длины пакета. Должна быть не менее трех байт, по факту " + answer._pData.Length.ToString());
						return null;
					}
				}
				else
					return null;

				if(subPacket == MsrvSubpacket.Command && answer._pData.Length >= (int) LinkBase.Answer.DataBegin)
				{
					if(answer._pData[(int) LinkBase.Answer.Adr] != cmdAdr || answer._pData[(int) LinkBase.Answer.CmdAux] !=  (byte) cmdNumber)
					{
						LastError			= new ModuleError(ModuleErrorCode.Exception, ProtoError.WrongParam.ToText());
						return null;
					}
					else
					{
						// A result byte other than Ok is turned into LastError through the
						// result's text form.
						if(answer._pData[(int) LinkBase.Answer.Result] !=  (byte) MsrvCommandResult.Ok)
						{
							LastError		= new ModuleError(ModuleErrorCode.Exception, ((MsrvCommandResult) answer._pData[(int) LinkBase.Answer.Result]).ToText());
							return null;
						}
						else
						{
							return answer._pData;
						}
						
					}
				}

				return answer._pData;
			}
		}

		#endregion
	}
}
