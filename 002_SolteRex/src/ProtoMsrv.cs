using System;
using System.Collections.Generic;
using System.Linq;

namespace SolteRex
{
	/**
	 * @brief Протокол МСРВ
	 */
	public class ProtoMsrv : LinkBase
	{
		/* Constants ------------------------------------------------------ */
		public const string MSRV_SIGN = "MSRV";							///< Сигнатура
		public const string MSRV_SIGN_SMS = "MSRS";						///< Сигнатура для протокола SmsMsrv
		public const string MSRV_PASS_DEFAULT = "11111   ";				///< Пароль по умолчанию
		
		public const int MSRV_SIGN_LEN = 4;								///< Длина поля сигнатуры
		/// <summary>
		/// Header layout: length (2), version, type, DestId (4), SourceId (4), then a CRC of bytes
		/// 4..11 (2).
		/// </summary>
		public const int MSRV_HLEN = 14;								///< Длина заголовка
		public const int MSRV_KEY_1 = 1403142540;						///< Ключ шифрования
		/// <summary>
		/// 14-byte header, 2-byte random word, subpacket byte, 2-byte body CRC and the 4-byte
		/// signature. A 10-byte payload travels as 33 bytes.
		/// </summary>
		public const int MSRV_TLEN = 23;								///< Длина транспортного пакета без нагрузки
		public const int MSRV_BUF_SIZE = 8192;							///< Размер буфера
		public const int MSRV_MAX_TRY_AUTH = 3;							///< Количество попыток аутентификации
		public const int MSRV_MAX_TRY_SYNC = 3;							///< Количество попыток синхронизации
		public const int MSRV_MAX_TRY_CFG = 1;							///< Количество попыток загрузки конфигурации
		
		public const int MSRV_DEFAULT_TIME_OUT = 7000;					///< Таймаут для Ethernet
		public const int MSRV_DATA_TIME_OUT = 7000;						///< Таймаут для передачи данных
		public const int MSRV_USB_TIME_OUT = 3000;						///< Таймаут для маршрутизатора
		/// <summary>
		/// 7001 rather than 7000 keeps this value distinct from MSRV_DEFAULT_TIME_OUT. Auth picks
		/// its shorter timeout by comparing TimeOut against these values.
		/// </summary>
		public const int MSRV_RS232_TIME_OUT = 7001;					///< Таймаут для RS232
		public const int MSRV_USB_TIME_OUT_AUTH = 1000;					///< Таймаут для аутентификации через маршрутизатор
		public const int MSRV_RS232_TIME_OUT_AUTH = 1000;				///< Таймаут для аутентификации через RS232
		public const int MSRV_HOST_ADDR = 0;							///< Адрес хоста

		/* Private -------------------------------------------------------- */
		private LinkBase _channel;			// Канал подключения
		private int _timeOut;				// таймаут ожидания ответа на синхронный пакет
		
		int _parserStage;					// Текущий этап парсера
		byte[] _bufIn;						// Входной буфер
		int _countIn;						// Счетчик байт во входном буфере
		int _countExpect;					// Количество ожидаемых байт во входном буфере для заголовка
		System.Threading.AutoResetEvent _eventRead;

		MsrvPacket _readPacket;			// Считанный пакет
		Queue _readPacketAsync;			// Асинхронные пакеты

		MsrvSubpacket _sendSubpacket;	// Отправленный субпакет
		MsrvVersion _version;			// Версия протокола
		MsrvVersion _versionBackup;		// Бекап версии протокола
		/// <summary>
		/// Session key for the body layer. It starts random in the constructor and is replaced by
		/// each SendAuthReq.
		/// </summary>
		uint _key;						// Сессионный ключ

		uint _localId;					// Идентификатор локальной стороны
		uint _remoteId;					// Идентификатор удалённой стороны
		uint _remoteIdReal;				// Реальный идентификатор удаленной стороны (в сети MSRV)
		string _pass;					// Текущий пароль	  
		
		/// <summary>
		/// When set, bodies are sent and checked without the session-key layer; the MSRV_KEY_1
		/// layer over the header still applies.
		/// </summary>
		bool _isUnencrypted;			// Признак отправки незашифрованных пакетов
		
		/* Properties ----------------------------------------------------- */
		/**
		 * @brief Канал
		 */
		public LinkBase Channel
		{
			get { return (_channel); }
			set 
			{
				// value must not be null; the timeout is chosen from its ModTyp.
				_channel = value;
				
				// Only USB gets the shorter timeout; modem and all other channels use the default.
				if (_channel.ModTyp == ModuleTyp.ChannelUsb)
				{
					TimeOut = MSRV_USB_TIME_OUT;
					return;
				}

				if (_channel.ModTyp == ModuleTyp.ChannelModem)
				{
					TimeOut = MSRV_DEFAULT_TIME_OUT;
					return;
				}
					
				TimeOut = MSRV_DEFAULT_TIME_OUT;
			}
		}

		/**
		 * @brief Версия из MsrvVersion
		 */		
		public MsrvVersion Version
		{
			get { return (_version); }
			set { _version = value; }
		}

		/**
		 * @brief Уникальный идентификатор данной стороны (адрес)
		 */		
		public uint LocalId
		{
			get { return (_localId); }
			set { _localId = value; }
		}
		
		/**
		 * @brief Уникальный идентификатор удалённой стороны (адрес)
		 */		
		public uint RemoteId
		{
			get { return (_remoteId); }
			set { _remoteId = value; }
		}
		
		/**
		 * @brief Реальный идентификатор удаленной стороны
		 */		
		public uint RemoteIdReal
		{
			get { return (_remoteIdReal); }
			set { _remoteIdReal = value; }
		}
		
		/**
		 * @brief Пароль
		 */		
		public string Pass
		{
			get { return (_pass); }
			set { _pass = value; }
		}

		/**
		 * @brief Таймаут ожидания ответа на синхронный пакет
		 */		
		public int TimeOut
		{
			get { return (_timeOut); }
			set { _timeOut = value; }
		}
		
		/**
		 * @brief Очередь асинхронных пакетов
		 */		
		public Queue ReadPacketAsync
		{ 
			get { return (_readPacketAsync); } 
			set  { _readPacketAsync = value; } 
		}
	
		/**
		 * @brief Сессионный ключ
		 */		
		public uint Key
		{
			get { return _key; } 
		}

		/**
		 * @brief Принят запрос TEST
		 */		
		public bool IsReplyPing { get; set; }

		/**
		 * @brief Принят запрос RECORD
		 */		
		public bool IsReplyRecord { get; set; }

		/* Construct && Destruct ------------------------------------------ */
		/**
		 * @brief Конструктор
		 */
		public ProtoMsrv() : base(ModuleTyp.ProtoMsrv, "Msrv")
		{
			_channel = null;
			
			// Выделение памяти под входной буфер
			_bufIn = new byte[MSRV_BUF_SIZE];
			
			// Сброс протокола
			ResetProto();

			// Создание событий
			_eventRead = new System.Threading.AutoResetEvent(false);
			
			// Параметры протокола
			_version = MsrvVersion.Ver_11;
			// UnencryptedClose restores Version from this backup.
			_versionBackup = MsrvVersion.Ver_11;
			_key = Rand.Get();			
			
			_localId = 0;
			_remoteId = 0;
			_remoteIdReal = 0;
			  
			_pass = MSRV_PASS_DEFAULT;
			
			_readPacketAsync = new Queue();
			_readPacket = null;
			
			// Специальные флаги
			_isUnencrypted = false;

			// Флаги мониторинга
			IsReplyPing = false;
			IsReplyRecord = false;
		}

		/* Abstract Metods ------------------------------------------------ */
		/**
		 * @brief Открытие протокола
		 */
		protected override bool OnOpen()
		{
			// Cleared so that opening after UnencryptedOpen goes back to encrypted bodies.
			_isUnencrypted = false;

			// Сброс протокола
			ResetProto();

			// Начать слушать
			_channel.DataReceived += new ModuleDataReceivedEventHandler(EventDataReceived);

			// The handler must be subscribed before Auth because replies arrive through
			// EventDataReceived. Authentication and time sync are each tried twice, and two
			// failures of either make the open fail.
			ProtoError err;
			err = Auth();
			if (err != ProtoError.Ok)
			{
				err = Auth();
			}

			if (err == ProtoError.Ok)
			{
				err = TimeSynchro();
				if (err != ProtoError.Ok)
				{
					err = TimeSynchro();
				}

				if (err == ProtoError.Ok)
				{
					return (true);
				}
			}

			// Ошибка открытия
			LastError = new ModuleError(ModuleErrorCode.Exception, Attributes.ToText(err));
			// Прекратить слушать
			_channel.DataReceived -= new ModuleDataReceivedEventHandler(EventDataReceived);
			// The handler was removed just above, so a later OnOpen does not add it twice. A new
			// delegate removes the old one because delegates compare by target and method.
			return (false);
		}


		/**
		 * @brief Закрытие протокола
		 */
		protected override bool OnClose()
		{
			// Прекратить слушать
			_channel.DataReceived -= new ModuleDataReceivedEventHandler(EventDataReceived);
			return (true);
		}

		/**
		 * @brief Отправка жданных
		 */
		protected override bool OnSend(byte[] buffer)
		{
			// Передача данных
			return (_channel.SendBytes(buffer));
		}
		
		/**
		 * @brief Передача данных в незашифрованном виде
		 */
		public void UnencryptedOpen()
		{
			// Сброс протокола
			ResetProto();
			
			// Начать слушать
			_channel.DataReceived += new ModuleDataReceivedEventHandler(EventDataReceived);	

			// Unencrypted mode always sends Ver_12 until UnencryptedClose restores the saved
			// version. Each call adds a handler, so every call must be paired with
			// UnencryptedClose.
			_versionBackup = Version;
			Version = MsrvVersion.Ver_12;
			_isUnencrypted = true;
		}

		/**
		 * @brief Закрытие незашифрованного соединения
		 */
		public void UnencryptedClose()
		{
			// Прекратить слушать
			_channel.DataReceived -= new ModuleDataReceivedEventHandler(EventDataReceived);	

			Version = _versionBackup;
			_isUnencrypted = false;
		}

		/* Methods -------------------------------------------------------- */
		/**
		 * @brief Сброс протокола
		 */		
		private void ResetProto()
		{
			// Only the counters are reset; old bytes in _bufIn are overwritten by the next packet.
			_parserStage = 0;
			_countIn = 0;
			_countExpect = 0;
		}

		/**
		 * @brief Алгоритм XOR Key1 (11/12)
		 */		
		public static byte[] Encode(byte[] buffer, int index, int size, uint key)
		{
			// key is a by-value copy, so whatever SKey does to it through ref does not reach the
			// caller.
			return (SKey.Encode(buffer, index, size, ref key));
		}

		/**
		 * @brief Обратный алгоритм XOR Key1 (11/12)
		 */		
		public static byte[] Decode(byte[] buffer, int index, int size, uint key)
		{
			return (SKey.Decode(buffer, index, size, ref key));
		}
		
		/**
		 * @brief Первый ключ
		 */		
		public static uint GetKey1()
		{
			return (MSRV_KEY_1);
		}
		
		/**
		 * @brief Второй ключ
		 */		
		public uint GetKey2(string pass, uint id)
		{
			byte[] pbuf = {0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20};
			// The password is cut or space-padded to exactly 8 characters, and only the low byte
			// of each character is used.
			if (pass.Length > 8)
			{
				// Подстановка в 8 байт
				pass = pass.Substring(0, 8);
			}
			else if (pass.Length < 8)
			{
				// Дополнение пробелами
				pass = pass.PadRight(8, ' ');
			}

			for (int i = 0; i < pass.Length; i++)
			{
				pbuf[i] = (byte)pass[i];
			}

			uint p1 = Mem.GetByte32(pbuf, 0, Endianess.Little);		// 0..3
			uint p2 = Mem.GetByte32(pbuf, 4, Endianess.Little);		// 4..7

			// Example: "abc" becomes "abc     ", p1 = 0x20636261, p2 = 0x20202020, and p1 ^ p2 =
			// 0x00434241 before the XOR with id.
			return (p1 ^ p2 ^ id);
		}

		/**
		 * @brief Третий ключ
		 */		
		public static uint GetKey3()
		{
			return (Rand.Get());
		}
		
		/**
		 * @brief Добавление сигнатуры
		 */		
		public static byte[] AddSign(string sign, byte[] buffer)
		{
			// An empty sign returns the same array, not a copy. Each sign character becomes one
			// byte.
			if (sign != string.Empty)
			{
				byte[] added = new byte[buffer.Length + sign.Length];			

				for (int i = 0; i < sign.Length; i++)
				{
					added[i] = (byte)sign[i];
				}

				// Копирование исходных данных
				Array.Copy(buffer, 0, added, sign.Length, buffer.Length);
				return (added);
			}
			else
			{
				return (buffer);
			}
		}
		
		/**
		 * @brief Проверка пакета на корректность
		 */		
		public ProtoError CheckPacket(byte[] buffer, uint key, ref MsrvPacket packet)
		{
			// At least two bytes are needed to read the length field.
			if (buffer == null || buffer.Length < 2)
			{
				LastError = new ModuleError(ModuleErrorCode.Exception, Attributes.ToText(ProtoError.LenWrong));

				return (ProtoError.LenWrong);
			}
			
			int len = (int)Mem.GetByte16(buffer, 0, Endianess.Little);
			// The length field counts the whole packet without the signature and must equal the
			// buffer size. 19 is the size with empty data.
			if (buffer.Length != len || buffer.Length < 19)
			{
				LastError = new ModuleError(ModuleErrorCode.Exception, Attributes.ToText(ProtoError.LenWrong));

				return (ProtoError.LenWrong);
			}

			// Версия и тип - открытые
			packet.Ver = (MsrvVersion)buffer[2];
			// Version and type are read before any CRC check, so they are set even when a later
			// check fails. OnPacket relies on this for Ver.
			packet.Typ = (MsrvTyp)buffer[3];

			// Дешифрование заголовка
			buffer = ProtoMsrv.Decode(buffer, 4, buffer.Length - 4, MSRV_KEY_1);

			// The MSRV_KEY_1 layer over bytes 4..end is removed first, reversing the last
			// encryption step of SendPacket. Only then can the header CRC at 12..13 be checked
			// over bytes 4..11.
			if (CRC16.Check(buffer, 4, 8, false) == false)
			{
				LastError = new ModuleError(ModuleErrorCode.Exception, Attributes.ToText(ProtoError.CrcHeader));

				return (ProtoError.CrcHeader);
			}

			packet.DestId = Mem.GetByte32(buffer, 4, Endianess.Little);
			packet.SourceId = Mem.GetByte32(buffer, 8, Endianess.Little);
			
			// The session-key layer covers bytes 14..end and is undone after the header layer, the
			// reverse of SendPacket.
			if ( _isUnencrypted == false )
			{
				// Дешифрование тела
				buffer = ProtoMsrv.Decode(buffer, MSRV_HLEN, buffer.Length - MSRV_HLEN, key);
			}

			// buffer.Length - 16 is the body from offset 14 without its trailing 2-byte CRC.
			if (CRC16.Check(buffer, MSRV_HLEN, (buffer.Length - 16), false) == false)
			{
				LastError = new ModuleError(ModuleErrorCode.Exception, Attributes.ToText(ProtoError.CrcBody));

				return (ProtoError.CrcBody);
			}

			packet.Sp = (MsrvSubpacket)buffer[16];
			// Copies buffer.Length - 19 bytes from offset 17, between the subpacket byte and the
			// CRC.
			packet.Data = Mem.Clone(buffer, 17, (buffer.Length - 19));

			return (ProtoError.Ok);
		}

		/**
		 * @brief Принят пакет данных
		*/
		private void EventDataReceived(object sender, byte[] buffer)
		{					
			// Выполнить на приемке
			Receive(buffer);
		}

		/**
		 * @brief Парсер потока данных модуля
		 */		
		public void Receive(byte[] buffer)
		{
			// Stages 0..3 match the signature, stage 4 reads the 2-byte length, and stage 5
			// collects the rest. The signature never stays in _bufIn.
			for (int i = 0; i < buffer.Length; i++)
			{
				byte b = buffer[i];
				
				// Записать в буфер
				_bufIn[_countIn++] = b;

				switch (_parserStage)
				{
				case 0://'MSRV'
					if (b == (byte)'M')
						_parserStage = 1;
					else
						_countIn = 0;
					break;

				case 1:
					// A byte that breaks the signature is dropped without being tested again as a
					// new 'M'.
					if (b == (byte)'S')
						_parserStage = 2;
					else
					{
						_parserStage = 0;
						_countIn = 0;
					}
					break;

				case 2:
					if (b == (byte)'R')
						_parserStage = 3;
					else
					{
						_parserStage = 0;
						_countIn = 0;
					}
					break;

				case 3:
					if (b == (byte)'V')
					{
						_parserStage = 4;
						// The counter restarts so _bufIn begins at the length field, the layout
						// CheckPacket expects.
						_countIn = 0;
					}
					else
					{
						_parserStage = 0;
						_countIn = 0;
					}
					break;

				case 4://'Len' 2 байта
					// The length counts its own two bytes, so a packet is complete when _countIn
					// reaches it.
					if (_countIn > 1)
					{
						// Ожидаемое количество байт
						_countExpect = (int)Mem.GetByte16(_bufIn, 0, Endianess.Little);
						_parserStage = 5;
					}
					break;

				case 5://'Data'
					// A declared length below 19 still yields a buffer, which CheckPacket rejects.
					if (_countIn >= _countExpect)
					{
						// Копируем в целевой буфер
						byte[] buf = Mem.Clone(_bufIn, 0, _countExpect);

						// Обработать
						OnPacket(buf);

						// Продолжить
						ResetProto();
					}
					break;
				}
				
				// Проверка переполнения буфера
				if (_countIn >= ProtoMsrv.MSRV_BUF_SIZE)
				{
					// Сбросить парсер
					ResetProto();
				}
			}
		}
		
		/**
		 * @brief Парсер входящих пакетов от парсера Receive
		 */		
		private void OnPacket(byte[] buffer)
		{
			// Проверка пакета
			MsrvPacket packet = new MsrvPacket();
			// The session key is tried first. On failure the password-derived key is tried, and
			// only an AUTH packet is accepted that way.
			if (CheckPacket(buffer, _key, ref packet) != ProtoError.Ok)
			{
				// Неправильно подобран ключ, пробуем повторно другой способ

				uint key2;
				// packet.Ver comes from the failed first attempt. The id choice must match
				// SendAuthReq: 0 for Ver_11, otherwise the sender's id.
				if (packet.Ver == MsrvVersion.Ver_11)
				{
					key2 = GetKey2(_pass, 0);
				}
				else
				{
					key2 = GetKey2(_pass, packet.SourceId);
				}

				if (CheckPacket(buffer, key2, ref packet) != ProtoError.Ok)
				{
					return;
				}

				// Фильтр пакетов на случай если модуль ощибочно отослал авторизацию со старым сессионным ключем
				if (packet.Sp != MsrvSubpacket.Auth)
				{
					return;
				}
			}

			// Вывод в файл
			if (IsDumpSupressed == false)
			{
				trace_DUMP(DebugLevel.In, string.Format("Принят {0}_{1}, SourceId={2}, DestId={3}, MSRVVer={4}", GetMsrvSubpacketString(packet.Sp), GetMsrvTypString(packet.Typ), packet.SourceId, packet.DestId, GetMsrvVersionString(packet.Ver)), packet.Data);
			}

			// wait becomes true only for an ACK that matches the pending request.
			bool wait = false;

			switch (packet.Typ)
			{
			// Async packets are queued without waking WaitPacket.
			case MsrvTyp.Async:
				// Помещение в очередь
				ReadPacketAsync.Add(packet);
				break;

			// Peer requests only raise flags, which nothing in this class clears.
			case MsrvTyp.Req:
				if (packet.Sp == MsrvSubpacket.Test)
				{
					IsReplyPing = true;
				}
				if (packet.Sp == MsrvSubpacket.Record)
				{
					IsReplyRecord = true;
				}
				break;

			// An ACK is accepted once; clearing _sendSubpacket makes any repeat of it unsolicited.
			case MsrvTyp.Ack:
				// Проверка субпакета
				if (packet.Sp == _sendSubpacket && _sendSubpacket != MsrvSubpacket.Unknow)
				{
					// Ждем ответ, поместить в очередь
					_sendSubpacket = MsrvSubpacket.Unknow;
					wait = true;
				}
				else
				{
					// Незапрошенный пакет, отбрасывается
					trace_WARN("Незапрашиваемый ответ");
				}
				break;
			}

			// Only one reply is held. A second reply arriving before the next SendPacket clears
			// _readPacket is dropped.
			if (wait == true)
			{
				// Есть другие непринятые пакеты этого типа
				if (_readPacket == null)
				{
					_readPacket = packet;

					// Отправить сигнал о том что событие завершилось
					_eventRead.Set();
				}
				else
				{
					trace_ERROR("Произошла коллизия входящих MSRV пакетов, пакет пропущен");
				}
			}
		}

		private string GetMsrvTypString(MsrvTyp msrvTyp)
		{
			string res;
			switch (msrvTyp)
			{
			case MsrvTyp.Req:
				res = "REQ";
				break;
			case MsrvTyp.Ack:
				res = "ACK";
				break;
			case MsrvTyp.Async:
				res = "ASYNC";
				break;
			default:
				res = string.Format("Неизвестный MSRV тип={0}", msrvTyp);
				break;
			}
			return res;
		}

		private string GetMsrvSubpacketString(MsrvSubpacket msrvSubpacket)
		{
			string res;
			switch (msrvSubpacket)
			{
			case MsrvSubpacket.Test:
				res = "TEST";
				break;
			case MsrvSubpacket.Auth:
				res = "AUTH";
				break;
			case MsrvSubpacket.Config:
				res = "CFG";
				break;
			case MsrvSubpacket.Diag:
				res = "DIAG";
				break;
			case MsrvSubpacket.Service:
				res = "SERVICE";
				break;
			case MsrvSubpacket.Record:
				res = "RECORD";
				break;
			case MsrvSubpacket.Gps:
				res = "GPS";
				break;
			case MsrvSubpacket.Event:
				res = "EVENT";
				break;
			case MsrvSubpacket.Command:
				res = "CMD";
				break;
			case MsrvSubpacket.Mftp:
				res = "MFTP";
				break;
			case MsrvSubpacket.Info:
				res = "INFO";
				break;
			case MsrvSubpacket.Sync:
				res = "SYNC";
				break;
			case MsrvSubpacket.Rmi:
				res = "RMI";
				break;
			case MsrvSubpacket.PostgreSql:
				res = "POSTGRE";
				break;
			case MsrvSubpacket.Close:
				res = "CLOSE";
				break;
			default:
				res = string.Format("Неизвестный MSRV субпакет={0}", msrvSubpacket);
				break;
			}
			return res;
		}		
		
		private string GetMsrvVersionString(MsrvVersion msrvVersion)
		{
			string res;
			switch (msrvVersion)
			{
			case MsrvVersion.Ver_10:
				res = "1.0";
				break;
			case MsrvVersion.Ver_11:
				res = "1.1";
				break;
			case MsrvVersion.Ver_12:
				res = "1.2";
				break;
			case MsrvVersion.Ver_20:
				res = "2.0";
				break;
			default:
				res = string.Format("Неизвестная MSRV версия={0}", msrvVersion);
				break;
			}
			return res;
		}

		/**
		 * @brief Подготовка и отправка пакета
		 */
		public bool SendPacket(MsrvVersion version, MsrvTyp typ, uint destId, uint sourceId, uint key, MsrvSubpacket sp, byte[] buffer)
		{
			int len;
			byte[] sendBuffer;
			// Total size is data length + 19: header 14, random word 2, subpacket 1, CRC 2. The
			// length field is a ushort, so the total must stay within 65535.
			if (buffer != null)
			{
				len = buffer.Length;
				sendBuffer= new byte[buffer.Length + MSRV_HLEN + 5];
			}
			else
			{
				len = 0;
				sendBuffer = new byte[19];
			}

			// Заголовок
			Mem.PutByte16(sendBuffer, 0 , (ushort)(len + MSRV_HLEN + 5), Endianess.Little);
			Mem.PutByte8(sendBuffer, 2, (byte)version);
			Mem.PutByte8(sendBuffer, 3, (byte)typ);
			Mem.PutByte32(sendBuffer, 4, destId, Endianess.Little);
			Mem.PutByte32(sendBuffer, 8, sourceId, Endianess.Little);
			// The header CRC covers DestId and SourceId, bytes 4..11.
			Mem.PutByte16(sendBuffer, 12, CRC16.Get(sendBuffer, 4, 8), Endianess.Little);

			// Тело
			Mem.PutByte16(sendBuffer, MSRV_HLEN, (ushort)Rand.Get(), Endianess.Little);
			Mem.PutByte8(sendBuffer, 16, (byte)sp);

			// Копируем в отправляемый массив
			Mem.Copy(sendBuffer, 17, buffer);

			// The body CRC spans len + 3 bytes from offset 14: random word, subpacket byte and
			// data. CheckPacket checks the same span.
			CRC16.Check(sendBuffer, MSRV_HLEN, (len + 3), true);

			// Создаем копию перед шифрованием
			byte[] sendTrace = new byte[sendBuffer.Length];
			// The dump receives this copy, taken before encryption.
			Mem.Copy(sendTrace, 0, sendBuffer);

			// The session-key layer is applied first over bytes 14..end (len + 5), then MSRV_KEY_1
			// over 4..end. Bytes 0..3 are never encrypted.
			if (_isUnencrypted == false)
			{
				// Шифрование 
				sendBuffer = ProtoMsrv.Encode(sendBuffer, MSRV_HLEN, (len + 5), key);
			}

			// Шифрование 2
			sendBuffer = ProtoMsrv.Encode(sendBuffer, 4, (len + 5 + ProtoMsrv.MSRV_HLEN - 4), ProtoMsrv.MSRV_KEY_1);

			// Сигнатура
			sendBuffer = ProtoMsrv.AddSign(ProtoMsrv.MSRV_SIGN, sendBuffer);

			// Вывод в файл
			if (IsDumpSupressed == false)
			{
				trace_DUMP(DebugLevel.Out, string.Format("Отправлен {0}_{1}, SourceId={2}, DestId={3}, MSRVVer={4}", GetMsrvSubpacketString(sp), GetMsrvTypString(typ), sourceId, destId, GetMsrvVersionString(version)), sendTrace);
			}

			// Флаги
			if (typ == MsrvTyp.Req)
			{
				// Only requests register an expected reply. Setting it before OnSend lets a reply
				// that arrives during the send be matched.
				_sendSubpacket = sp;
			}

			// Cleared before sending so a stale reply cannot satisfy the next WaitPacket.
			_readPacket = null;
			_eventRead.Reset();

			return (OnSend(sendBuffer));
		}

		/**
		 * @brief Подготовка и отправка пакета
		 */
		public bool SendPacket(MsrvTyp typ, uint key, MsrvSubpacket sp, byte[] data)
		{
			// LocalId goes out as the source and RemoteId as the destination.
			return (SendPacket(_version, typ, _remoteId, _localId, key, sp, data));
		}

		/**
		 * @brief Отправка запроса аутентификации
		 */		
		public bool SendAuthReq()
		{
			trace_NOTIFY("Передача AUTH_REQ");

			// Генерация случайного сессионного ключа
			uint randKey = GetKey3();
			// The AUTH packet is encrypted with the password-derived key, and its body carries the
			// new session key.
			uint authKey;
			// Ver_11 always uses id 0. Otherwise the server mixes in its LocalId and the client
			// its RemoteId.
			if (Server == true)
			{
				// Для сервера
				// Любые варианты проходят аутентификацию

				if (_version == MsrvVersion.Ver_11)
				{
					authKey = GetKey2(_pass, 0);
				}
				else
				{
					authKey = GetKey2(_pass, _localId);
				}
			}
			else
			{
				// Для клиента
				if (_version == MsrvVersion.Ver_11)
				{
					authKey = GetKey2(_pass, 0);
				}
				else
				{
					authKey = GetKey2(_pass, _remoteId);
				}
			}

			// Сборка подпакета
			byte[] data = new byte[4];
			Mem.PutByte32(data, 0, randKey, Endianess.Little);

			// Занесение ключа
			_key = randKey;

			// _key is switched before sending, so replies are first tried with the new session
			// key.
			return (SendPacket(MsrvTyp.Req, authKey, MsrvSubpacket.Auth, data));
		}
		
		/**
		 * @brief Отправка успешного подтверждение аутентификации
		 */		
		public void SendAuthAck()
		{
			trace_NOTIFY("Передача AUTH_ACK");

			// Сборка подпакета
			byte[] data = new byte[4];
			Mem.PutByte32(data, 0, Rand.Get(), Endianess.Little);
			
			SendPacket(MsrvTyp.Ack, _key, MsrvSubpacket.Auth, data);
		}
		
		/**
		 * @brief Отправка запроса синхронизации времени
		 */		
		public bool SendSyncReq()
		{
			trace_NOTIFY("Передача SYNC_REQ");

			TimePacked time = TimePacked.Now();
			
			// Сборка подпакета
			byte[] data = new byte[4];
			Mem.PutByte32(data, 0, time.Data32, Endianess.Little);

			return (SendPacket(MsrvTyp.Req, _key, MsrvSubpacket.Sync, data));
		}
		
		/**
		 * @brief Отправка положительного ответа на синхронизацию
		 */		
		public void SendSyncAck()
		{
			trace_NOTIFY("Передача SYNC_ACK");

			TimePacked time = TimePacked.Now();
			
			// Сборка подпакета
			byte[] data = new byte[4];
			Mem.PutByte32(data, 0, time.Data32, Endianess.Little);
			
			SendPacket(MsrvTyp.Ack, _key, MsrvSubpacket.Sync, data);
		}
		
		/**
		 * @brief Отправка запроса о считывании конфигурации
		 */		
		public void SendCfgReq()
		{
			trace_NOTIFY("Передача CFG_REQ");

			// Сборка подпакета
			byte[] data = new byte[4];
			data[0] = 0;
			data[1] = 0;
			data[2] = 0;
			data[3] = 0;

			SendPacket(MsrvTyp.Req, _key, MsrvSubpacket.Config, data);
		}
		
		/**
		 * @brief Отправка положительного ответа о считывании конфигурации
		 */		
		public void SendCfgAck()
		{
			trace_NOTIFY("Передача CFG_ACK");

			SendPacket(MsrvTyp.Ack, _key, MsrvSubpacket.Config, null);
		}
		
		/**
		 * @brief Отправка запроса Теста - TEST
		 */
		public void SendTestReq()
		{
			trace_NOTIFY("Передача TEST_REQ");
			SendPacket(MsrvTyp.Req, _key, MsrvSubpacket.Test, null);
		}
		
		/**
		 * @brief Отправка ответа на запрос TEST
		 */
		public void SendTestAck()
		{
			trace_NOTIFY("Передача TEST_ACK");
			SendPacket(MsrvTyp.Ack, _key, MsrvSubpacket.Test, null);
		}
		
		/**
		 * @brief Отправка запроса RECORD
		 */
		public void SendRecordReq(byte[] data)
		{
			trace_NOTIFY("Передача RECORD_REQ");
			SendPacket(MsrvTyp.Req, _key, MsrvSubpacket.Record, data);
		}

		/**
		 * @brief Отправка запроса RECORD_ACK
		 */
		public void SendRecordAck(byte[] data)
		{
			trace_NOTIFY("Передача RECORD_ACK");
			SendPacket(MsrvTyp.Ack, _key, MsrvSubpacket.Record, data);
		}

		/**
		 * @brief Отправка запроса команды CMD
		 */
		public void SendCommandReq(byte adr, byte cmd, byte[] data)
		{
			trace_NOTIFY("Передача CMD_REQ");

			// The CMD body is address byte, command byte, then data.
			byte[] sendBuf = null;

			if ( data != null )
			{
				sendBuf = new byte[data.Length + 2];

				sendBuf[0] = adr;
				sendBuf[1] = cmd;
				Mem.Copy(sendBuf, 2, data);
			}
			else
			{
				sendBuf = new byte[2];
				sendBuf[0] = adr;
				sendBuf[1] = cmd;
			}

			SendPacket(MsrvTyp.Req, _key, MsrvSubpacket.Command, sendBuf);
		}

		/**
		 * @brief Отправка ответа CMD
		 */
		public void SendCommandAck(byte[] data)
		{
			trace_NOTIFY("Передача CMD_ACK");
			SendPacket(MsrvTyp.Ack, _key, MsrvSubpacket.Command, data);
		}

		/**
		 * @brief Отправка запроса MFTP
		 */
		public void SendMftpReq(byte[] data)
		{
			trace_NOTIFY("Передача MFTP_REQ");
			SendPacket(MsrvTyp.Req, _key, MsrvSubpacket.Mftp, data);
		}

		/**
		 * @brief Отправка ответа MFTP
		 */
		public void SendMftpAck(byte[] data)
		{
			trace_NOTIFY("Передача MFTP_ACK");
			SendPacket(MsrvTyp.Ack, _key, MsrvSubpacket.Mftp, data);
		}

		/**
		 * @brief Ожидание пакета
		 */		
		public MsrvPacket WaitPacket(int timeout)
		{
			MsrvPacket rxPacket = null;
			// Ждем ответа или прерывания или таймаута
			int n = 0;
			// WaitAny returns the index of the signalled handle, or WaitHandle.WaitTimeout; only
			// index 0 yields a packet.
			if (EventInterrupt != null)
			{
				n = System.Threading.WaitHandle.WaitAny(new System.Threading.WaitHandle[] { _eventRead, EventInterrupt }, timeout);
			}
			else
			{
				n = System.Threading.WaitHandle.WaitAny(new System.Threading.WaitHandle[] { _eventRead }, timeout);
			}

			if (n == 0)
			{
				// Ответ
				LastError = new ModuleError(ModuleErrorCode.Exception, Attributes.ToText(ProtoError.Ok));
				rxPacket = _readPacket;
			}
			else if (n == 1)
			{
				// Прервано
				LastError = new ModuleError(ModuleErrorCode.Exception, Attributes.ToText(ProtoError.Interrupted));
			}
			else
			{
				// Таймаут
				LastError = new ModuleError(ModuleErrorCode.Exception, Attributes.ToText(ProtoError.Timeout));
			}

			// Resetting the expected subpacket makes any late reply count as unsolicited.
			_sendSubpacket = MsrvSubpacket.Unknow;
			return (rxPacket);
		}

		/**
		 * @brief Высокоуровневая отправка аутентификации с ожиданием ответа
		 *
		 * @returns Код ошибки
		*/
		public ProtoError Auth()
		{
			// Отправка запроса аутентификации
			if (SendAuthReq() == false)
			{
				return (ProtoError.WrongSendAuth);
			}

			// Таймаут ожидания
			int timeOut = TimeOut;
			// Only timeouts equal to the USB or RS232 value get the shorter auth timeout; the
			// default of 7000 is kept.
			if (timeOut == MSRV_USB_TIME_OUT) timeOut = MSRV_USB_TIME_OUT_AUTH;
			if (timeOut == MSRV_RS232_TIME_OUT) timeOut = MSRV_RS232_TIME_OUT_AUTH;

			// Ожидаем ответа аутентификации
			MsrvPacket rxPacket = WaitPacket(timeOut);
			// The replying side's SourceId becomes RemoteIdReal.
			if (rxPacket != null)
			{
				// Занесение удаленного адреса
				_remoteIdReal = rxPacket.SourceId;

				// Занесение адреса получателя
				if (rxPacket.DestId == 0)
				{
					rxPacket.DestId = rxPacket.SourceId;
				}

				return (ProtoError.Ok);
			}
			else
			{
				return (ProtoError.Timeout);
			}
		}

		/**
		 * @brief Высокоуровневая синхронизация с ожиданием ответа
		*/
		public ProtoError TimeSynchro()
		{
			// Ver_10 has no time sync, so this always succeeds.
			if (_version == MsrvVersion.Ver_10)
			{
				return (ProtoError.Ok);
			}

			// Отправка запроса синхронизации
			if (SendSyncReq() == false)
			{
				return (ProtoError.CmdError);
			}

			MsrvPacket rxPacket = WaitPacket(TimeOut);
			if (rxPacket != null)
			{
				return (ProtoError.Ok);
			}
			else
			{
				return (ProtoError.Timeout);
			}
		}

		/**
		 * @brief Высокоуровневая периодический тест работоспособности
		 *
		 * @returns Код ошибки
		*/
		public ProtoError Test()
		{
			// Отправка теста
			SendTestReq();

			// The send result is ignored, so a failed send ends as a timeout.
			MsrvPacket rxPacket = WaitPacket(TimeOut);
			if (rxPacket != null)
			{
				return (ProtoError.Ok);
			}
			else
			{
				return (ProtoError.Timeout);
			}
		}

		/**
		 * @brief Отправка и получение
		 */
		public override byte[] SendPacketGetAnswer(MsrvSubpacket subPacket, byte cmdAdr, int cmdNumber, byte[] cmdData, int timeoutMsOverride = 0)
		{
			// Unencrypted mode replaces any requested subpacket and always uses command framing.
			if ( _isUnencrypted )
			{
				subPacket = MsrvSubpacket.Unencrypted;
			}

			// Сборка команды
			List<byte> list = new List<byte>();
			if (subPacket == MsrvSubpacket.Command || subPacket == MsrvSubpacket.Unencrypted)
			{
				// A number above 127 with a nonzero address goes out as address, marker 127,
				// number. With address 0 only the low byte is sent, so 200 goes out as a single
				// byte 200.
				if (cmdAdr > 0 && cmdNumber > 127)
				{
					// Нумерация устройства
					list.Add(cmdAdr);
					list.Add(127);
					list.Add((byte)cmdNumber);
				}
				else
				{
					// Без нумерации устройства
					list.Add(cmdAdr);
					list.Add((byte)cmdNumber);
				}
			}

			if (cmdData != null)
			{
				list.AddRange(cmdData);
			}

			// Отправка запроса конфигурации
			if (SendPacket(MsrvTyp.Req, _key, subPacket, list.ToArray()) == false)
			{
				// Добавить ошибку
				LastError = _channel.LastError;
				return (null);
			}

			// Таймаут ожидания
			int timeOut = timeoutMsOverride;
			// 0 means use TimeOut.
			if (timeoutMsOverride == 0)
			{
				timeOut = TimeOut;
			}

			// Ожидание ответа
			MsrvPacket rxPacket = WaitPacket(timeOut);
			if (rxPacket != null)
			{
				if (subPacket == MsrvSubpacket.Command || subPacket == MsrvSubpacket.Unencrypted)
				{
					// Константная длинна ошибки 3
					if (cmdNumber == 80)
					{
						// Command 80 replies as address, command, an echo of cmdData[0], then the
						// result, so cmdData must hold at least one byte. A 3-byte reply carries
						// an error code in place of the echo.
						if (rxPacket.Data.Length >= 4)
						{
							if (rxPacket.Data[0] == cmdAdr && rxPacket.Data[1] == (byte)cmdNumber && rxPacket.Data[2] == cmdData[0])
							{
								if (rxPacket.Data[3] != (int)MsrvCommandResult.Ok)
								{
									LastError = new ModuleError(ModuleErrorCode.Exception, MsrvCommand.GetText((MsrvCommandResult)rxPacket.Data[3]));
									return null;
								}

								return (rxPacket.Data);
							}
							else
							{
								// Неправильный код адреса или команды или префикс
								LastError = new ModuleError(ModuleErrorCode.Exception, Attributes.ToText(ProtoError.WrongParam));
								return null;
							}
						}
						else if (rxPacket.Data.Length == 3 && rxPacket.Data[0] == cmdAdr && rxPacket.Data[1] == (byte)cmdNumber)
						{
							LastError = new ModuleError(ModuleErrorCode.Exception, MsrvCommand.GetText((MsrvCommandResult)rxPacket.Data[2]));
							return null;
						}
						else
						{
							// Неправильный код адреса или команды или префикс
							LastError = new ModuleError(ModuleErrorCode.Exception, "ошибка длины принятого пакета");
							return null;
						}
					}
					else
					{
						// Минимальная длинна ответа 3
						if (rxPacket.Data.Length >= 3)
						{
							// The marker byte is removed: [5, 127, 200, 0] becomes [5, 200, 0].
							if (cmdAdr > 0 && rxPacket.Data[0] == cmdAdr && rxPacket.Data[1] == 127)
							{
								// Пропуск номера устройства
								List<byte> list2 = new List<byte>();
								for (int i = 0; i < rxPacket.Data.Length; i++)
								{
									if (i != 1)
									{
										list2.Add(rxPacket.Data[i]);
									}
								}
								rxPacket.Data = list2.ToArray();
							}

							// Removing the marker can leave fewer than 3 bytes.
							if (rxPacket.Data.Length < 3)
							{
								LastError = new ModuleError(ModuleErrorCode.Exception, "ошибка длины принятого пакета");
								return null;
							}

							if (rxPacket.Data[0] == cmdAdr && rxPacket.Data[1] == (byte)cmdNumber)
							{
								// Byte 2 is the result; anything other than Ok becomes LastError
								// and a null return.
								if (rxPacket.Data[2] != (int)MsrvCommandResult.Ok)
								{
									LastError = new ModuleError(ModuleErrorCode.Exception, MsrvCommand.GetText((MsrvCommandResult)rxPacket.Data[2]));
									return null;
								}

								return (rxPacket.Data);
							}
							else
							{
								// Неправильный код адреса или команды или префикс
								LastError = new ModuleError(ModuleErrorCode.Exception, Attributes.ToText(ProtoError.WrongParam));
								return null;
							}
						}
						else
						{
							// Неправильный код адреса или команды или префикс
							LastError = new ModuleError(ModuleErrorCode.Exception, "ошибка длины принятого пакета");
							return null;
						}
					}
				}
				else
				{
					// Для других типов пакетов
					return (rxPacket.Data);
				}
			}
			else
			{
				// Ошибка
				return null;
			}
		}

	}
}
