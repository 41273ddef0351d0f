/*
 * Implements the MSRV packet link over another LinkBase channel. Outgoing payloads are framed with
 * a length, version, type, IDs, a packet number and two CRC16 checksums, encrypted in up to two
 * layers and prefixed with the MSRV signature. Incoming bytes from the channel's DataReceived
 * event are assembled by a byte state machine in Receive, then checked and decrypted in
 * CheckPacket. Opening subscribes to the channel, runs an AUTH exchange that installs a fresh
 * random session key, then a SYNC exchange. Requests follow a fixed pairing: SendPacket records
 * the outstanding subpacket and clears the single reply slot, OnPacket fills that slot with the
 * matching ACK and signals an event, and WaitPacket blocks on that event. Async packets go to a
 * queue instead.
 */
using System;
using System.Threading;
using System.Net.Sockets;
using System.Collections.Generic;

namespace SolteRex
{
    /// <summary>
    /// Реализует проткол MSRV.
    /// </summary>
    public class ProtoMsrv : LinkBase
    {
        /// <summary>
        /// Сигнатура начала пакета.
        /// </summary>
        public const string MSRV_SIGN = "MSRV";
        /// <summary>
        /// Сигнатура начала пакета для SMS-подсистемы.
        /// </summary>
        public const string MSRV_SIGN_SMS = "MSRS";
        /// <summary>
        /// Пароль по умолчанию.
        /// </summary>
        public const string MSRV_PASS_DEFAULT = "11111   ";
        /// <summary>
        /// Длина сигнатуры начала пакета.
        /// </summary>
        public const int MSRV_SIGN_LEN = 4;
        /// <summary>
        /// Длина заголовка пакета.
        /// </summary>
        public const int MSRV_HLEN = 14;
        /// <summary>
        /// Приватный ключ для аутентификации.
        /// </summary>
        public const int MSRV_KEY_1 = 1403142540;
        /// <summary>
        /// Длина абсолютно минимального пакета (без заголовка и полезных данных).
        /// </summary>
        public const int MSRV_TLEN = MSRV_HLEN + 5 + 4;
        /// <summary>
        /// Размер входного буфера.
        /// </summary>
        public const int MSRV_BUF_SIZE = 8192;
        /// <summary>
        /// Попытки аутентификации.
        /// </summary>
        public const int MSRV_MAX_TRY_AUTH = 3;
        /// <summary>
        /// Попытки синхронизации.
        /// </summary>
        public const int MSRV_MAX_TRY_SYNC = 3;
        /// <summary>
        /// Попытки передачи конфигурации.
        /// </summary>
        public const int MSRV_MAX_TRY_CFG = 1;
        /// <summary>
        /// Таймаут по умолчанию, мсек.
        /// </summary>
        public const int MSRV_DEFAULT_TIME_OUT = 7000;
        /// <summary>
        /// Таймаут ожидания данных, мсек.
        /// </summary>
        public const int MSRV_DATA_TIME_OUT = 7000;
        /// <summary>
        /// Таймаут USB канала ожидания данных, мсек.
        /// </summary>
        public const int MSRV_USB_TIME_OUT = 3000;
        /// <summary>
        /// Таймаут RS232 канала ожидания данных, мсек.
        /// </summary>
        public const int MSRV_RS232_TIME_OUT = MSRV_DATA_TIME_OUT+1;
        /// <summary>
        /// Таймаут USB канала ожидания при аутентификации, мсек.
        /// </summary>
        public const int MSRV_USB_TIME_OUT_AUTH = 1000;
        /// <summary>
        /// Таймаут RS232 канала ожидания при аутентификации, мсек.
        /// </summary>
        public const int MSRV_RS232_TIME_OUT_AUTH = 1000;
        /// <summary>
        /// Адрес хоста.
        /// </summary>
        public const int MSRV_HOST_ADDR = 0;

        /// <summary>
        /// Канал связи.
        /// </summary>
        private LinkBase _channel;
        /// <summary>
        /// Таймаут ожидания.
        /// </summary>
        private int _timeOut;
        /// <summary>
        /// Стадия парсинга.
        /// </summary>
        private int _parserStage;
        /// <summary>
        /// Входной буфер.
        /// </summary>
        private byte[] _bufIn;
        /// <summary>
        /// Количество принятых данных.
        /// </summary>
        private int _countIn;
        /// <summary>
        /// Ожидаемое колчиество данных.
        /// </summary>
        private int _countExpect;
        /// <summary>
        /// Событие приема пакета.
        /// </summary>
        private AutoResetEvent _eventRead;
        /// <summary>
        /// Принимаемый пакет.
        /// </summary>
        private MsrvPacket _readPacket;
        /// <summary>
        /// Очередь асинхронных пакетов.
        /// </summary>
        private Queue _readPacketAsync;
        /// <summary>
        /// Субпакет отправленного запроса.
        /// </summary>
        private MsrvSubpacket _sendSubpacket;

        /// <summary>
        /// Версия MSRV протокола.
        /// </summary>
        private MsrvVersion _version;
        /// <summary>
        /// Бэкап версия MSRV протокола.
        /// </summary>
        private MsrvVersion _versionBackup;
        /// <summary>
        /// Ключ.
        /// </summary>
        private uint _key;
        /// <summary>
        /// Локальное ID.
        /// </summary>
        private uint _localId;
        /// <summary>
        /// Удаленное ID.
        /// </summary>
        private uint _remoteId;
        /// <summary>
        /// Удаленное ID, полученное из пакетов.
        /// </summary>
        private uint _remoteIdReal;
        /// <summary>
        /// Пароль.
        /// </summary>
        private string _pass;
        /// <summary>
        /// When true, the session-key layer is skipped on both send and receive and only the
        /// fixed-key layer from byte 4 onward is applied; UnencryptedOpen sets it, and OnOpen and
        /// UnencryptedClose clear it.
        /// </summary>
        private bool _isUnencrypted;

        /// <summary>
        /// Канал связи.
        /// </summary>
        public LinkBase Channel
        {
            get { return _channel; }
            set
            {
                // The timeout is chosen from the new channel's module type, so assigning Channel
                // overrides any earlier TimeOut; a null value throws on the next line.
                _channel = value;
                if (_channel.ModTyp == ModuleTyp.ChannelUsb)
                    TimeOut = MSRV_USB_TIME_OUT;
                else if (_channel.ModTyp == ModuleTyp.ChannelModem)
                    TimeOut = MSRV_DATA_TIME_OUT;
                else
                    TimeOut = MSRV_DEFAULT_TIME_OUT;
            }
        }
        /// <summary>
        /// Версия протокола.
        /// </summary>
        public MsrvVersion Version { get { return _version; } set { _version = value; } }
        /// <summary>
        /// Локальный ID.
        /// </summary>
        public uint LocalId { get { return _localId; } set { _localId = value; } }
        /// <summary>
        /// Удаленный ID.
        /// </summary>
        public uint RemoteId { get { return _remoteId; } set { _remoteId = value; } }
        /// <summary>
        /// Удаленный ID, полученный из пакетов.
        /// </summary>
        public uint RemoteIdReal { get { return _remoteIdReal; } set { _remoteIdReal = value; } }
        /// <summary>
        /// Пароль.
        /// </summary>
        public string Pass { get { return _pass; } set { _pass = value; } }
        /// <summary>
        /// Таймаут ожидания.
        /// </summary>
        public int TimeOut { get { return _timeOut; } set { _timeOut = value; } }
        /// <summary>
        /// Очередь асинхронных пакетов.
        /// </summary>
        public Queue ReadPacketAsync { get { return _readPacketAsync; } set { _readPacketAsync = value; } }
        /// <summary>
        /// Текущий ключ.
        /// </summary>
        public uint Key { get { return _key; } }
        /// <summary>
        /// Set when a TEST_REQ arrives from the peer; apart from the constructor, this class never
        /// sets it back to false.
        /// </summary>
        public bool IsReplyPing { get; set; }

        /// <summary>
        /// Конструктор.
        /// </summary>
        public ProtoMsrv()
            : base(ModuleTyp.ProtoMsrv, "Msrv")
        {
            _channel = null;
            // Fixed receive buffer; Receive resets the parser rather than growing it, so a frame
            // can be at most MSRV_BUF_SIZE bytes.
            _bufIn = new byte[MSRV_BUF_SIZE];

            // Puts the parser in its signature-search state with an empty buffer.
            ResetProto();

            // Auto-reset, so each Set releases one WaitPacket and the event then clears itself.
            _eventRead = new AutoResetEvent(false);
            _version = MsrvVersion.Ver_11;
            _versionBackup = MsrvVersion.Ver_11;
            // A random key exists even before AUTH, but SendAuthReq replaces it with a new session
            // key.
            _key = Rand.Get();
            _localId = 0;
            _remoteId = 0;
            _remoteIdReal = 0;
            _pass = MSRV_PASS_DEFAULT;

            _readPacketAsync = new Queue();
            _readPacket = null;

            _isUnencrypted = false;

            IsReplyPing = false;
        }

        protected override bool OnOpen()
        {
            // Cleared so that a link opened after UnencryptedOpen uses the session-key layer
            // again.
            _isUnencrypted = false;

            ResetProto();
            // The handler must be attached before Auth, because incoming channel data reaches the
            // parser, and so the AUTH reply, only through it.
            _channel.DataReceived += EventDataReceived;

            // Each exchange gets one retry: authentication is tried at most twice, and SYNC runs
            // only after authentication succeeded, again at most twice.
            ProtoError e = Auth();
            if (e != ProtoError.Ok)
                e = Auth();

            if (e == ProtoError.Ok)
            {
                e = TimeSynchro();
                if (e != ProtoError.Ok)
                    e = TimeSynchro();
                if (e == ProtoError.Ok)
                    return true;
            }

            // On failure the handler is removed, so a failed open leaves no subscription behind.
            _channel.DataReceived -= EventDataReceived;
            return false;
        }

        protected override bool OnClose()
        {
            _channel.DataReceived -= EventDataReceived;
            return true;
        }

        protected override bool OnSend(byte[] buffer)
        {
            // Sends the finished frame as is; SendPacket has already applied encryption and the
            // signature.
            return _channel.SendBytes(buffer);
        }

        /// <summary>
        /// Переводит в состояние "без шифрования" - (для конфигуляции пульта без шифрования)
        /// </summary>
        public void UnencryptedOpen()
        {
            // Prepares the receive side like OnOpen but with no AUTH or SYNC; it must be paired
            // with UnencryptedClose, which restores the version saved here.
            ResetProto();
            _channel.DataReceived += EventDataReceived;
            _versionBackup = Version;
            // Version 1.2 is forced for the unencrypted exchange, and the previous version is kept
            // in _versionBackup.
            Version = MsrvVersion.Ver_12;
            _isUnencrypted = true;
        }

        /// <summary>
        /// Закрывает "без шифрования" - (для конфигуляции пульта без шифрования)
        /// </summary>
        public void UnencryptedClose()
        {
            _channel.DataReceived -= EventDataReceived;
            // Restores the version saved by the latest UnencryptedOpen; only one saved value
            // exists.
            Version = _versionBackup;
            _isUnencrypted = false;
        }

        private void ResetProto()
        {
            // Stage 0 is the signature search; clearing the counts drops any partly received
            // frame.
            _parserStage = 0;
            _countIn = 0;
            _countExpect = 0;
        }

        /// <summary>
        /// Шифрует пакет.
        /// </summary>
        /// <param name="buffer">Пакет.</param>
        /// <param name="index">Смещение.</param>
        /// <param name="size">Размер.</param>
        /// <param name="key">Ключ.</param>
        /// <returns>Зашифрованный пакет.</returns>
        public static byte[] Encode(byte[] buffer, int index, int size, uint key)
        {
            // The key is passed by value and only this local copy goes to SKey by ref, so nothing
            // SKey does to it reaches the caller.
            return SKey.Encode(buffer, index, size, ref key);
        }

        /// <summary>
        /// Расшифрует пакет.
        /// </summary>
        /// <param name="buffer">Пакет.</param>
        /// <param name="index">Смещение.</param>
        /// <param name="size">Размер.</param>
        /// <param name="key">Ключ.</param>
        /// <returns>Расшифрованный пакет.</returns>
        public static byte[] Decode(byte[] buffer, int index, int size, uint key)
        {
            // As in Encode, the caller's key value is left unchanged.
            return SKey.Decode(buffer, index, size, ref key);
        }

        /// <summary>
        /// Возвращает приватный ключ для аутентификации.
        /// </summary>
        /// <returns>Приватный ключ для аутентификации.</returns>
        public static uint GetKey1()
        {
            // The fixed key for the outer layer, which covers bytes 4 to the end of every frame
            // and is applied after any session-key layer.
            return MSRV_KEY_1;
        }

        /// <summary>
        /// Генерирует открытый ключ для аутентификации.
        /// </summary>
        /// <param name="pass">Пароль.</param>
        /// <param name="id">ID.</param>
        /// <returns>Публичный ключ для аутентификации.</returns>
        public uint GetKey2(string pass, uint id)
        {
            // The password is forced to exactly eight characters, truncated or padded with spaces,
            // and each character is cast to a byte, which keeps only its low eight bits.
            byte[] buffer = new byte[8] { 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20 };

            if (pass.Length > 8)
                pass = pass.Substring(0, 8);
            else if (pass.Length < 8)
                pass = pass.PadRight(8, ' ');

            for (int i = 0; i < pass.Length; i++)
                buffer[i] = (byte)pass[i];

            // Worked example: pass AB becomes AB plus six spaces, bytes 41 42 20 20 20 20 20 20,
            // so p0 = 0x20204241, p1 = 0x20202020 and p0 ^ p1 = 0x00006261, which is then XORed
            // with id.
            uint p0 = Mem.GetByte32(buffer, 0, Endianess.Little);
            uint p1 = Mem.GetByte32(buffer, 4, Endianess.Little);
            // Callers pass id 0 for protocol 1.1 and a station ID otherwise, so both ends must mix
            // in the same ID to get the same key.
            uint key = p0 ^ p1 ^ id;
            return key;
        }

        /// <summary>
        /// Генерирует ключ для сессии.
        /// </summary>
        /// <returns>Ключ для сессии.</returns>
        public static uint GetKey3()
        {
            // A fresh random session key, which SendAuthReq sends to the peer inside the AUTH
            // payload.
            uint key = Rand.Get();
            return key;
        }

        /// <summary>
        /// Добавляет сигнатуру в пакет.
        /// </summary>
        /// <param name="sign">Сигнатура.</param>
        /// <param name="buffer">Пакет.</param>
        /// <returns>Готовый к отправке пакет с сигнатурой.</returns>
        public static byte[] AddSign(string sign, byte[] buffer)
        {
            // Each signature character becomes one byte in front of the frame; an empty signature
            // returns the same array unchanged, and a null one throws at sign.Length.
            if (sign != string.Empty)
            {
                byte[] b = new byte[buffer.Length + sign.Length];
                for (int i = 0; i < sign.Length; i++)
                    b[i] = (byte)sign[i];
                Array.Copy(buffer, 0, b, sign.Length, buffer.Length);
                return b;
            }
            else
                return buffer;
        }

        /// <summary>
        /// Проверяет корректность и дешифрует и проверяет пакет.
        /// </summary>
        /// <param name="buffer">Исходный пакет.</param>
        /// <param name="key">Ключ.</param>
        /// <param name="packet">Итоговый пакет.</param>
        /// <returns>Код ошибки.</returns>
        public ProtoError CheckPacket(byte[] buffer, uint key, ref MsrvPacket packet)
        {
            // buffer is the frame without its MSRV signature, as Receive delivers it.
            if (buffer == null || buffer.Length < 2)
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, ProtoError.LenWrong.ToText());
                return ProtoError.LenWrong;
            }

            // Проверка длины пакета.
            int len = Mem.GetByte16(buffer, 0, Endianess.Little);
            // The little-endian length in bytes 0-1 must equal the array length, and 19 bytes is
            // the smallest legal frame: the 14-byte header, subpacket byte, empty payload and
            // 2-byte body CRC.
            if (buffer.Length != len || buffer.Length < 19)
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, ProtoError.LenWrong.ToText());
                return ProtoError.LenWrong;
            }

            // Version and type are sent in clear, so they are read before any decoding, and they
            // stay set on packet even when a later check fails.
            packet.Ver = (MsrvVersion)buffer[2];
            packet.Typ = (MsrvTyp)buffer[3];

            // Removes the outer fixed-key layer from offset 4 to the end, undoing the last
            // encryption step of SendPacket.
            buffer = ProtoMsrv.Decode(buffer, 4, buffer.Length - 4, MSRV_KEY_1);

            // Проверка контрольной суммы заголовка.
            if (!CRC16.Check(buffer, 4, 8, false))
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, ProtoError.CrcHeader.ToText());
                return ProtoError.CrcHeader;
            }
            // The IDs are read only after the header CRC over bytes 4-11, stored at 12-13, has
            // matched; OnPacket uses SourceId to derive the AUTH key on its retry.
            packet.DestId = Mem.GetByte32(buffer, 4, Endianess.Little);
            packet.SourceId = Mem.GetByte32(buffer, 8, Endianess.Little);

            // The inner layer runs from offset 14 to the end, covering the packet number,
            // subpacket, payload and body CRC.
            if (!_isUnencrypted)
                buffer = ProtoMsrv.Decode(buffer, ProtoMsrv.MSRV_HLEN, buffer.Length - ProtoMsrv.MSRV_HLEN, key);

            // Проверка контрольной суммы полезных данных.
            if (!CRC16.Check(buffer, MSRV_HLEN, buffer.Length - MSRV_HLEN - 2, false))
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, ProtoError.CrcBody.ToText());
                return ProtoError.CrcBody;
            }

            // Byte 16 is the subpacket, and the payload is everything from offset 17 up to the two
            // trailing CRC bytes; for example a 21-byte frame yields a 2-byte payload.
            packet.Sp = (MsrvSubpacket)buffer[16];
            packet.Data = Mem.Clone(buffer, 17, buffer.Length - 19);

            return ProtoError.Ok;
        }

        /// <summary>
        /// Обработчик входящих данных.
        /// </summary>
        /// <param name="sender">Отправитель.</param>
        /// <param name="buffer">Буфер.</param>
        private void EventDataReceived(object sender, byte[] buffer)
        {
            // Runs on whichever thread the channel raises DataReceived from, and all parser state
            // lives in fields shared with Receive.
            Receive(buffer);
        }

        /// <summary>
        /// Принимает данные.
        /// </summary>
        /// <param name="buffer">Буфер.</param>
        public void Receive(byte[] buffer)
        {
            // Parser state persists across calls, so a frame split over several chunks is
            // assembled here, and several frames in one chunk are each delivered.
            for (int i = 0; i < buffer.Length; i++)
            {
                byte b = buffer[i];
                // Every byte is stored before the stage logic runs; the check at the end of the
                // loop resets the count before it can reach the buffer size.
                _bufIn[_countIn++] = b;

                switch (_parserStage)
                {
                    case 0:         // Ждем первый байт сигнатуры.
                        // A mismatch at any signature stage discards what was collected and
                        // restarts the search with the next byte.
                        if (b == 'M')
                            _parserStage = 1;
                        else _countIn = 0;
                        break;

                    case 1:         // Ждем второй байт сигнатуры.
                        if (b == 'S')
                            _parserStage = 2;
                        else
                        {
                            _parserStage = 0;
                            _countIn = 0;
                        }
                        break;

                    case 2:         // Ждем третий байт сигнатуры.
                        if (b == 'R')
                            _parserStage = 3;
                        else
                        {
                            _parserStage = 0;
                            _countIn = 0;
                        }
                        break;

                    case 3:         // Ждем четвертый байт сигнатуры.
                        if (b == 'V')
                        {
                            _parserStage = 4;
                            // The count is reset after the full signature, so the buffer holds the
                            // frame from its length field on, which is the layout CheckPacket
                            // expects.
                            _countIn = 0;
                        }
                        else
                        {
                            _parserStage = 0;
                            _countIn = 0;
                        }
                        break;

                    case 4:         // Ждем Length.
                        // Acts once both length bytes are in; a length below 19 or above the
                        // buffer size is treated as noise and the search restarts.
                        if (_countIn > 1)
                        {
                            _countExpect = Mem.GetByte16(_bufIn, 0, Endianess.Little);
                            if (_countExpect < ProtoMsrv.MSRV_HLEN + 5 || _countExpect > ProtoMsrv.MSRV_BUF_SIZE)
                                ResetProto();
                            else
                                _parserStage = 5;
                        }
                        break;

                    case 5:         // Счиатем входящий пакет.
                        // Example: a length field of 21 makes this stage fire once the 21st byte,
                        // counted from the length field, has been stored.
                        if (_countIn >= _countExpect)
                        {
                            // A copy is handed on, so _bufIn can be reused for the next frame.
                            byte[] buf = Mem.Clone(_bufIn, 0, _countExpect);
                            OnPacket(buf);

                            ResetProto();
                        }
                        break;
                }

                // Keeps _countIn inside the fixed buffer.
                if (_countIn >= ProtoMsrv.MSRV_BUF_SIZE)
                    ResetProto();
            }
        }

        /// <summary>
        /// Обработчик входящего Msrv пакета.
        /// </summary>
        /// <param name="buffer">Буфер.</param>
        private void OnPacket(byte[] buffer)
        {
            MsrvPacket packet = new MsrvPacket();
            uint key2;

            // The session key is tried first. If that fails, the password-derived AUTH key is
            // tried, using ID 0 when the incoming frame is version 1.1 and the sender's ID
            // otherwise.
            ProtoError e = CheckPacket(buffer, _key, ref packet);
            if (e != ProtoError.Ok)
            {
                if (packet.Ver == MsrvVersion.Ver_11)
                    key2 = GetKey2(_pass, 0);
                else
                    key2 = GetKey2(_pass, packet.SourceId);

                e = CheckPacket(buffer, key2, ref packet);

                if (e != ProtoError.Ok)
                    return;

                // A frame that decodes only with the AUTH key is accepted solely when it is an
                // AUTH subpacket; any other such frame is dropped without logging.
                if (packet.Sp != MsrvSubpacket.Auth)
                    return;
            }

            if (!IsDumpSupressed)
            {
                trace_DUMP(DebugLevel.In, string.Format("Принят {0}_{1}, SourceId={2}, DestId={3}, MSRVVer={4}",
                    GetMsrvSubpacketString(packet.Sp),
                    GetMsrvTypString(packet.Typ),
                    packet.SourceId,
                    packet.DestId,
                    GetMsrvVersionString(packet.Ver)), packet.Data);
            }

            bool isHandled = false;
            switch (packet.Typ)
            {
                case MsrvTyp.Async:
                    // Async packets are queued for the caller and never satisfy a pending
                    // WaitPacket.
                    ReadPacketAsync.Add(packet);
                    break;

                case MsrvTyp.Req:
                    // Incoming requests are not answered here: a TEST_REQ only sets IsReplyPing,
                    // and other requests are dropped after the dump.
                    if (packet.Sp == MsrvSubpacket.Test)
                        IsReplyPing = true;
                    break;

                case MsrvTyp.Ack:
                    // An ACK counts only if it matches the subpacket of the request still
                    // outstanding; the marker is then cleared, so a duplicate ACK is reported as
                    // unsolicited.
                    if (packet.Sp == _sendSubpacket && _sendSubpacket != MsrvSubpacket.Unknow)
                    {
                        _sendSubpacket = MsrvSubpacket.Unknow;
                        isHandled = true;
                    }
                    else
                        trace_WARN("Незапрашиваемый ответ");
                    break;
            }

            if (isHandled)
            {
                // The slot holds one reply, which SendPacket empties; a second matching packet
                // arriving before that is logged and dropped.
                if (_readPacket == null)
                {
                    _readPacket = packet;
                    // Releases the thread blocked in WaitPacket.
                    _eventRead.Set();
                }
                else
                    trace_ERROR("Произошла коллизия входящих MSRV пакетов, пакет пропущен");
            }
        }

        /// <summary>
        /// Used only for log text; an unknown value is shown with its number, as in the two helpers
        /// below.
        /// </summary>
        private string GetMsrvTypString(MsrvTyp msrvTyp)
        {
            switch (msrvTyp)
            {
                case MsrvTyp.Req: return "REQ";
                case MsrvTyp.Ack: return "ACK";
                case MsrvTyp.Async: return "ASYNC";
                default: return string.Format("Неизвестный MSRV тип={0}", msrvTyp);
            }
        }

        private string GetMsrvSubpacketString(MsrvSubpacket msrvSubpacket)
        {
            switch (msrvSubpacket)
            {
                case MsrvSubpacket.Test: return "TEST";
                case MsrvSubpacket.Auth: return "AUTH";
                case MsrvSubpacket.Config: return "CFG";
                case MsrvSubpacket.Diag: return "DIAG";
                case MsrvSubpacket.Service: return "SERVICE";
                case MsrvSubpacket.Record: return "RECORD";
                case MsrvSubpacket.Gps: return "GPS";
                case MsrvSubpacket.Event: return "EVENT";
                case MsrvSubpacket.Command: return "CMD";
                case MsrvSubpacket.Mftp: return "MFTP";
                case MsrvSubpacket.Info: return "INFO";
                case MsrvSubpacket.Sync: return "SYNC";
                case MsrvSubpacket.Rmi: return "RMI";
                case MsrvSubpacket.PostgreSql: return "POSTGRE";
                case MsrvSubpacket.Close: return "CLOSE";
                default: return string.Format("Неизвестный MSRV субпакет={0}", msrvSubpacket);
            }
        }

        private string GetMsrvVersionString(MsrvVersion msrvVersion)
        {
            switch (msrvVersion)
            {
                case MsrvVersion.Ver_10: return "1.0";
                case MsrvVersion.Ver_11: return "1.1";
                case MsrvVersion.Ver_12: return "1.2";
                case MsrvVersion.Ver_20: return "2.0";
                default: return string.Format("Неизвестная MSRV версия={0}", msrvVersion);
            }
        }

        /// <summary>
        /// Формирует и отправляет пакет.
        /// </summary>
        /// <param name="version">Версия протокола.</param>
        /// <param name="typ">Тип пакета.</param>
        /// <param name="destId">Адрес получателя.</param>
        /// <param name="sourceId">Адрес отправителя.</param>
        /// <param name="key">Ключ шифрования.</param>
        /// <param name="sp">Тип подпакета.</param>
        /// <param name="buffer">Буфер полезных данных.</param>
        /// <returns>Результат отправки.</returns>
        public bool SendPacket(MsrvVersion version, MsrvTyp typ, uint destId, uint sourceId, uint key, MsrvSubpacket sp, byte[] buffer)
        {
            // Frame layout before encryption: bytes 0-1 total length, 2 version, 3 type, 4-7
            // destination ID, 8-11 source ID, 12-13 header CRC, 14-15 packet number, 16 subpacket,
            // then the payload and a two-byte body CRC. A null buffer sends an empty payload.
            int len;
            byte[] data;
            if (buffer != null)
            {
                len = buffer.Length;
                data = new byte[buffer.Length + ProtoMsrv.MSRV_HLEN + 5];
            }
            else
            {
                len = 0;
                data = new byte[ProtoMsrv.MSRV_HLEN + 5];
            }

            // The length counts the frame without its signature, payload plus 19, so 2 payload
            // bytes give 21; Receive accepts at most MSRV_BUF_SIZE here.
            Mem.PutByte16(data, 0, (ushort)(len + ProtoMsrv.MSRV_HLEN + 5), Endianess.Little); // Длина
            Mem.PutByte8(data, 2, (byte)version); // Версия
            Mem.PutByte8(data, 3, (byte)typ); // Тип
            Mem.PutByte32(data, 4, destId, Endianess.Little); // Идентификатор получателя
            Mem.PutByte32(data, 8, sourceId, Endianess.Little); // Идентификатор отправителя
            // The header CRC covers bytes 4-11, the two IDs.
            Mem.PutByte16(data, 12, CRC16.Get(data, 4, 8), Endianess.Little); // Контрольная сумма заголовка
            // The packet number is random, and CheckPacket inspects it only as part of the body
            // CRC.
            Mem.PutByte16(data, ProtoMsrv.MSRV_HLEN, (ushort)Rand.Get(), Endianess.Little); // Номер пакета
            Mem.PutByte8(data, 16, (byte)sp); // Тип подпакета
            Mem.Copy(data, 17, buffer); // Полезные данные

            // Контрольная сумма полезных данных от подпакета включительно.
            CRC16.Check(data, MSRV_HLEN, len + 3, true);

            // The body CRC above covers len + 3 bytes from offset 14 (packet number, subpacket,
            // payload), the same range CheckPacket verifies; out1 keeps an unencrypted copy for
            // the log dump.
            byte[] out1 = new byte[data.Length]; Mem.Copy(out1, 0, data);

            // Order matters: the session-key layer from offset 14 is applied first and the
            // fixed-key layer from offset 4 second, the reverse of CheckPacket. Bytes 0-3 stay
            // clear so the receiver can read length, version and type.
            if (!_isUnencrypted)
                data = ProtoMsrv.Encode(data, MSRV_HLEN, len + 5, key); // Зашифрованный пакет.

            data = ProtoMsrv.Encode(data, 4, len + 5 + MSRV_HLEN - 4, MSRV_KEY_1); // Зашифрованный пакет.
            // The signature goes on last and is not encrypted; Receive strips it before the frame
            // is checked.
            data = ProtoMsrv.AddSign(MSRV_SIGN, data);                      // Добавляем сигнатуру.

            if (!IsDumpSupressed)
            {
                trace_DUMP(DebugLevel.Out, string.Format("Отправлен {0}_{1}, SourceId={2}, DestId={3}, MSRVVer={4}",
                    GetMsrvSubpacketString(sp),
                    GetMsrvTypString(typ),
                    sourceId,
                    destId,
                    GetMsrvVersionString(version)), out1);
            }

            // Only requests set the outstanding subpacket, so an ACK sent by this side waits for
            // nothing.
            if (typ == MsrvTyp.Req)
                _sendSubpacket = sp;

            // Clearing the slot and resetting the event before sending stops a stale reply or
            // signal from an earlier exchange from satisfying the next WaitPacket.
            _readPacket = null;
            _eventRead.Reset();

            return OnSend(data);
        }

        /// <summary>
        /// Формирует и отправляет пакет по умолчанию.
        /// </summary>
        /// <param name="typ">Тип пакета.</param>
        /// <param name="key">Ключ шифрования.</param>
        /// <param name="sp">Тип подпакета.</param>
        /// <param name="data">Полезные данные.</param>
        /// <returns>Результат отправки.</returns>
        public bool SendPacket(MsrvTyp typ, uint key, MsrvSubpacket sp, byte[] data)
        {
            // Uses the current version and addresses the frame from LocalId to RemoteId.
            return SendPacket(_version, typ, _remoteId, _localId, key, sp, data);
        }

        /// <summary>
        /// Отправляет AUTH_REQ.
        /// </summary>
        /// <returns>Результат отправки.</returns>
        public bool SendAuthReq()
        {
            trace_NOTIFY("Передача AUTH_REQ");

            // A fresh session key goes into the payload, while the frame itself is encrypted with
            // the password-derived key, since the peer does not yet hold the session key.
            uint key3 = GetKey3();
            uint key2;
            // The ID mixed into the AUTH key is this side's own ID when acting as server and the
            // peer's ID otherwise, or 0 for protocol 1.1, so both ends use the same station ID.
            if (Server)
            {
                if (_version == MsrvVersion.Ver_11)
                    key2 = GetKey2(_pass, 0);
                else
                    key2 = GetKey2(_pass, _localId);
            }
            else
            {
                if (_version == MsrvVersion.Ver_11)
                    key2 = GetKey2(_pass, 0);
                else
                    key2 = GetKey2(_pass, _remoteId);
            }

            byte[] b = new byte[4];
            Mem.PutByte32(b, 0, key3, Endianess.Little);

            // _key switches to the new session key before sending, so the reply and every later
            // frame are decoded with it first.
            _key = key3;
            return SendPacket(MsrvTyp.Req, key2, MsrvSubpacket.Auth, b);
        }

        /// <summary>
        /// Отправляет AUTH_ACK.
        /// </summary>
        public void SendAuthAck()
        {
            trace_NOTIFY("Передача AUTH_ACK");

            byte[] b = new byte[4];
            // The AUTH_ACK payload is four random bytes, sent under the current session key.
            Mem.PutByte32(b, 0, Rand.Get(), Endianess.Little);
            SendPacket(MsrvTyp.Ack, _key, MsrvSubpacket.Auth, b);
        }

        /// <summary>
        /// Отправляет SYNC_REQ.
        /// </summary>
        public bool SendSyncReq()
        {
            trace_NOTIFY("Передача SYNC_REQ");

            // SYNC carries the local current time as a packed 32-bit little-endian value.
            TimePacked tp = TimePacked.Now();
            byte[] b = new byte[4];
            Mem.PutByte32(b, 0, tp.Data32, Endianess.Little);

            return SendPacket(MsrvTyp.Req, _key, MsrvSubpacket.Sync, b);
        }

        /// <summary>
        /// Отправляет SYNC_ACK.
        /// </summary>
        public void SendSyncAck()
        {
            trace_NOTIFY("Передача SYNC_ACK");

            TimePacked tp = TimePacked.Now();
            byte[] b = new byte[4];
            Mem.PutByte32(b, 0, tp.Data32, Endianess.Little);

            SendPacket(MsrvTyp.Ack, _key, MsrvSubpacket.Sync, b);
        }

        /// <summary>
        /// Отправляет CFG_REQ.
        /// </summary>
        public void SendCfgReq()
        {
            trace_NOTIFY("Передача CFG_REQ");

            // CFG_REQ carries four zero bytes.
            byte[] b = new byte[4];
            b[0] = 0;
            b[1] = 0;
            b[2] = 0;
            b[3] = 0;

            SendPacket(MsrvTyp.Req, _key, MsrvSubpacket.Config, b);
        }

        /// <summary>
        /// Отправляет CFG_ACK.
        /// </summary>
        public void SendCfgAck()
        {
            trace_NOTIFY("Передача CFG_ACK");

            // CFG_ACK carries no payload.
            SendPacket(MsrvTyp.Ack, _key, MsrvSubpacket.Config, null);
        }

        /// <summary>
        /// Отправляет TEST_REQ.
        /// </summary>
        public void SendTestReq()
        {
            trace_NOTIFY("Передача TEST_REQ");

            SendPacket(MsrvTyp.Req, _key, MsrvSubpacket.Test, null);
        }

        /// <summary>
        /// Отправляет TEST_ACK.
        /// </summary>
        public void SendTestAck()
        {
            trace_NOTIFY("Передача TEST_ACK");

            SendPacket(MsrvTyp.Ack, _key, MsrvSubpacket.Test, null);
        }

        /// <summary>
        /// Отправляет RECORD_REQ.
        /// </summary>
        public void SendRecordReq(byte[] data)
        {
            trace_NOTIFY("Передача RECORD_REQ");

            SendPacket(MsrvTyp.Req, _key, MsrvSubpacket.Record, data);
        }

        /// <summary>
        /// Отправляет RECORD_ACK.
        /// </summary>
        public void SendRecordAck(byte[] data)
        {
            trace_NOTIFY("Передача RECORD_ACK");

            SendPacket(MsrvTyp.Ack, _key, MsrvSubpacket.Record, data);
        }

        /// <summary>
        /// Отправляет CMD_REQ.
        /// </summary>
        public void SendCommandReq(byte adr, byte cmd, byte[] data)
        {
            trace_NOTIFY("Передача CMD_REQ");

            // The payload is the address byte, the command byte, then the optional data.
            byte[] buffer = null;
            if (data != null)
            {
                buffer = new byte[data.Length + 2];
                buffer[0] = adr;
                buffer[1] = cmd;

                Mem.Copy(buffer, 2, data);
            }
            else
            {
                buffer = new byte[2];
                buffer[0] = adr;
                buffer[1] = cmd;
            }

            SendPacket(MsrvTyp.Req, _key, MsrvSubpacket.Command, buffer);
        }

        /// <summary>
        /// Отправляет CMD_ACK.
        /// </summary>
        public void SendCommandAck(byte[] data)
        {
            trace_NOTIFY("Передача CMD_ACK");

            SendPacket(MsrvTyp.Ack, _key, MsrvSubpacket.Command, data);
        }

        /// <summary>
        /// Отправляет MFTP_REQ.
        /// </summary>
        public void SendMftpReq(byte[] data)
        {
            trace_NOTIFY("Передача MFTP_REQ");

            SendPacket(MsrvTyp.Req, _key, MsrvSubpacket.Mftp, data);
        }

        /// <summary>
        /// Отправляет MFTP_ACK.
        /// </summary>
        public void SendMftpAck(byte[] data)
        {
            trace_NOTIFY("Передача MFTP_ACK");

            SendPacket(MsrvTyp.Ack, _key, MsrvSubpacket.Mftp, data);
        }

        /// <summary>
        /// Ожидает прихода пакета заданного типа в течение указанного времени.
        /// </summary>
        /// <param name="timeout">Таймаут.</param>
        /// <returns>Пакет.</returns>
        public MsrvPacket WaitPacket(int timeout)
        {
            MsrvPacket packet = null;
            int index = 0;

            // The interrupt handle is waited on only when LinkBase provides one; WaitAny returns 0
            // for a reply, 1 for the interrupt and WaitHandle.WaitTimeout otherwise.
            if (EventInterrupt != null)
                index = WaitHandle.WaitAny(new WaitHandle[] { _eventRead, EventInterrupt }, timeout);
            else
                index = WaitHandle.WaitAny(new WaitHandle[] { _eventRead }, timeout);

            switch (index)
            {
                case 0:
                    // LastError is overwritten on every outcome, including success.
                    LastError = new ModuleError(ModuleErrorCode.Exception, ProtoError.Ok.ToText());
                    // The slot is returned without being cleared; the next SendPacket clears it.
                    packet = _readPacket;
                    break;

                case 1:
                    LastError = new ModuleError(ModuleErrorCode.Exception, ProtoError.Interrupted.ToText());
                    packet = null;
                    break;

                default:
                    LastError = new ModuleError(ModuleErrorCode.Exception, ProtoError.Timeout.ToText());
                    break;
            }

            // The outstanding request is dropped in every case, so an ACK that arrives after a
            // timeout is logged as unsolicited and ignored.
            _sendSubpacket = MsrvSubpacket.Unknow;

            return packet;
        }

        /// <summary>
        /// Проводит аутентификацию.
        /// </summary>
        /// <returns>Код ошибки.</returns>
        public ProtoError Auth()
        {
            // A failed send is reported as Timeout.
            if (!SendAuthReq())
                return ProtoError.Timeout;

            // USB and RS232 timeouts are replaced by a shorter AUTH wait: a TimeOut of 3000 or
            // 7001 ms gives 1000 ms, and any other value is used unchanged.
            int to = (TimeOut == MSRV_USB_TIME_OUT) ? MSRV_USB_TIME_OUT_AUTH : (TimeOut == MSRV_RS232_TIME_OUT) ? MSRV_RS232_TIME_OUT_AUTH : TimeOut;
            MsrvPacket packet = WaitPacket(to);
            if (packet != null)
            {
                // The reply's sender ID is kept as the peer's actual ID, which may differ from the
                // configured RemoteId.
                _remoteIdReal = packet.SourceId;
                if (packet.DestId == 0)
                    packet.DestId = packet.SourceId;
                return ProtoError.Ok;
            }
            else
                return ProtoError.Timeout;
        }

        /// <summary>
        /// Проводит синхронизацию.
        /// </summary>
        /// <returns>Код ошибки.</returns>
        public ProtoError TimeSynchro()
        {
            // Protocol 1.0 skips SYNC and counts as synchronised.
            if (_version == MsrvVersion.Ver_10)
                return ProtoError.Ok;

            if (!SendSyncReq())
                return ProtoError.CmdError;

            MsrvPacket packet = WaitPacket(_timeOut);
            if (packet != null)
                return ProtoError.Ok;
            else
                return ProtoError.Timeout;
        }

        /// <summary>
        /// Передает запрос TEST_REQ и ожидает ответа TEST_ACK.
        /// </summary>
        /// <returns>Код ошибки.</returns>
        public ProtoError Test()
        {
            // The send result is not returned, so a failed send shows up as Timeout after the
            // wait.
            SendTestReq();
            MsrvPacket packet = WaitPacket(_timeOut);
            if (packet != null)
                return ProtoError.Ok;
            else
                return ProtoError.Timeout;
        }

        #region Служебные функции и методы обращения к серверу

        /// <summary>
        /// Sends one request and returns the reply payload, or null with LastError set; for command
        /// subpackets the reply must echo the address and command and carry an OK result.
        /// </summary>
        public override byte[] SendPacketGetAnswer(MsrvSubpacket subPacket, byte cmdAdr, int cmdNumber, byte[] cmdData, int timeoutMsOverride = 0)
        {
            // In unencrypted mode every request goes out as the Unencrypted subpacket, which is
            // then framed like a command.
            if (_isUnencrypted)
                subPacket = MsrvSubpacket.Unencrypted;

            List<byte> buffer = new List<byte>();

            if (subPacket == MsrvSubpacket.Command || subPacket == MsrvSubpacket.Unencrypted)
            {
                // Numbers above 127 sent to a nonzero address use an escape of address, 127,
                // number, so address 3 with command 200 gives 03 7F C8. Otherwise the address is
                // followed by the number cast to a byte, for example 03 05.
                if (cmdAdr > 0 && cmdNumber > 127)
                {
                    buffer.Add(cmdAdr);
                    buffer.Add(127);
                    buffer.Add((byte)cmdNumber);
                }
                else
                {
                    buffer.Add(cmdAdr);
                    buffer.Add((byte)cmdNumber);
                }
            }

            if (cmdData != null)
                buffer.AddRange(cmdData);

            if (SendPacket(MsrvTyp.Req, _key, subPacket, buffer.ToArray()) == false)
            {
                // A send failure takes the channel's error rather than a protocol error.
                LastError = _channel.LastError;
                return null;
            }

            // Zero means use the link's TimeOut.
            int to = timeoutMsOverride;
            if (to == 0)
                to = TimeOut;

            MsrvPacket ack = WaitPacket(to);
            if (ack != null)
            {
                if (subPacket == MsrvSubpacket.Command || subPacket == MsrvSubpacket.Unencrypted)
                {
                    // Command 80 replies echo the address, the command and the first request data
                    // byte before the result, so cmdData must hold at least one byte here.
                    if (cmdNumber == 80)
                    {
                        if (ack.Data.Length >= 4)
                        {
                            if (ack.Data[0] == cmdAdr && ack.Data[1] == (byte)cmdNumber && ack.Data[2] == cmdData[0])
                            {
                                if (ack.Data[3] != (byte)MsrvCommandResult.OK)
                                {
                                    LastError = new ModuleError(ModuleErrorCode.Exception, MsrvCommand.GetText((MsrvCommandResult)ack.Data[3]));
                                    return null;
                                }

                                return ack.Data;
                            }
                            else
                            {
                                LastError = new ModuleError(ModuleErrorCode.Exception, ProtoError.WrongParam.ToText());
                                return null;
                            }
                        }
                        else if (ack.Data.Length == 3)
                        {
                            // A three-byte reply that echoes the address and command is always
                            // treated as a failure, with its third byte selecting the error text.
                            if (ack.Data[0] == cmdAdr && ack.Data[1] == (byte)cmdNumber)
                            {
                                LastError = new ModuleError(ModuleErrorCode.Exception, MsrvCommand.GetText((MsrvCommandResult)ack.Data[2]));
                                return null;
                            }
                            else
                            {
                                LastError = new ModuleError(ModuleErrorCode.Exception, "ошибка длины принятого пакета");
                                return null;
                            }
                        }
                        else
                        {
                            LastError = new ModuleError(ModuleErrorCode.Exception, "ошибка длины принятого пакета");
                            return null;
                        }
                    }
                    else
                    {
                        // Other commands need at least the address, command and result bytes.
                        if (ack.Data.Length >= 3)
                        {
                            // In an escaped reply (nonzero address, 127 in byte 1) the 127 is
                            // removed, so 03 7F C8 00 becomes 03 C8 00 and the checks below see
                            // the plain layout. This happens even when the request was not
                            // escaped.
                            if (cmdAdr > 0 && ack.Data[0] == cmdAdr && ack.Data[1] == 127)
                            {
                                List<byte> newData = new List<byte>();
                                for (int i = 0; i < ack.Data.Length; i++)
                                {
                                    if (i != 1)
                                        newData.Add(ack.Data[i]);
                                }

                                ack.Data = newData.ToArray();
                            }

                            // The removal can leave only two bytes, so the length is checked
                            // again.
                            if (ack.Data.Length < 3)
                            {
                                LastError = new ModuleError(ModuleErrorCode.Exception, "ошибка длины принятого пакета");
                                return null;
                            }

                            // Comparing against the command cast to a byte matches the single
                            // number byte sent in either form.
                            if (ack.Data[0] == cmdAdr && ack.Data[1] == (byte)cmdNumber)
                            {
                                if (ack.Data[2] != (byte)MsrvCommandResult.OK)
                                {
                                    LastError = new ModuleError(ModuleErrorCode.Exception, MsrvCommand.GetText((MsrvCommandResult)ack.Data[2]));
                                    return null;
                                }

                                // The returned data still begins with the echoed address, command
                                // and result byte.
                                return ack.Data;
                            }
                            else
                            {
                                LastError = new ModuleError(ModuleErrorCode.Exception, ProtoError.WrongParam.ToText());
                                return null;
                            }
                        }
                        else
                        {
                            LastError = new ModuleError(ModuleErrorCode.Exception, "ошибка длины принятого пакета");
                            return null;
                        }
                    }
                }
                else
                {
                    // Replies to other subpackets are returned whole, without inspection.
                    return ack.Data;
                }
            }

            // Reached on timeout or interrupt, with LastError already set by WaitPacket.
            return null;
        }

        #endregion
    }
}
