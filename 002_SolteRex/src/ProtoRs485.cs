/*
 * Runs a request-and-reply exchange over an RS-485 serial channel. SendPacket frames a command as
 * an address byte, a zero byte, a 16-bit random value, a length byte, the payload and a CRC8, and
 * raises RTS on the serial port while sending. Incoming bytes arrive through the channel's
 * DataReceived event into Receive, a byte-at-a-time state machine that cuts frames out of the
 * stream. OnPacket validates each frame with CheckPacket and keeps it only if it answers the
 * address and command recorded in _sentAdr and _sentCommand. The accepted packet is handed to
 * WaitPacket through _eventRead, and SendPacketGetAnswer ties these steps together and checks the
 * reply status.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace SolteRex
{
    /// <summary>
    /// Протокол RS-485
    /// </summary>
    public class ProtoRs485 : LinkBase
    {
        /// <summary>
        /// Receive buffer size. A frame is at most 260 bytes (a length byte of 255 plus 5), and
        /// Receive resets the parser if the count ever reaches this size.
        /// </summary>
        public const int RS485_BUF_SIZE = 1024;
        /// <summary>
        /// Default reply wait in milliseconds, used by SendPacketGetAnswer when no override is
        /// given.
        /// </summary>
        public const int RS485_TIME_OUT = 3000;
        /// <summary>
        /// A gap longer than this many milliseconds between two received bytes makes Receive drop
        /// any partial frame and start over.
        /// </summary>
        public const int RS485_INTERBYTE_MS_MAX = 300;

        #region Переменные
        /// <summary>
        /// Таймаут между байтами
        /// </summary>
        int _msInterbyte;

        /// <summary>
        /// Канал для обмена данными
        /// </summary>
        LinkBase _channel;

        /// <summary>
        /// Таймаут
        /// </summary>
        int _timeOut;

        /// <summary>
        /// Состояние конечного автомата принимаемого пакета
        /// </summary>
        int _parserStage;

        /// <summary>
        /// Входящий буфер
        /// </summary>
        byte[] _bufIn;

        /// <summary>
        /// Количество данных в буфере
        /// </summary>
        int _countIn;

        /// <summary>
        /// Количество ожидаемых данных от устройства
        /// </summary>
        int _countExpect;

        /// <summary>
        /// По это событию определяется прием пакета от устройства
        /// </summary>
        AutoResetEvent _eventRead;

        /// <summary>
        /// Пакет, отформатированный в стандарт MSRV
        /// </summary>
        MsrvPacket _readPacket;

        /// <summary>
        /// Принятые пакеты
        /// </summary>
        Queue _readPacketAsync;

        /// <summary>
        /// Address of the outstanding request. OnPacket compares the reply's address byte with it.
        /// </summary>
        byte _sentAdr;

        /// <summary>
        /// Command byte of the outstanding request, or zero when none is outstanding. OnPacket
        /// rejects every reply while it is zero, and otherwise expects the reply's command byte to
        /// be this value with bit 7 set.
        /// </summary>
        byte _sentCommand;
        #endregion

        #region Свойства
        public LinkBase Channel
        {
            get { return _channel; }
            set { _channel = value; }
        }

        public byte SentAdr
        {
            get { return _sentAdr; }
            set { _sentAdr = value; }
        }

        public int TimeOut
        {
            get { return _timeOut; }
            set { _timeOut = value; }
        }

        public Queue ReadPacketAsync
        {
            get { return _readPacketAsync; }
            set { _readPacketAsync = value; }
        }
        #endregion

        #region Создание, иниализация, деинициализация
        public ProtoRs485() : base(ModuleTyp.ProtoRs485, "Rs485")
        {
            _timeOut = RS485_TIME_OUT;
            // Channel must be assigned before Open, because OnOpen subscribes to its DataReceived
            // event.
            _channel = null;

            _bufIn = new byte[RS485_BUF_SIZE];

            ResetProto();

            // Holds the tick count of the last received byte, which Receive compares against
            // RS485_INTERBYTE_MS_MAX.
            _msInterbyte = Environment.TickCount;
            _eventRead = new AutoResetEvent(false);
            _readPacketAsync = new Queue();
            _readPacket = null;
        }

        protected override bool OnOpen()
        {
            // Clearing the parser first keeps bytes left over from an earlier session from joining
            // the first new frame.
            ResetProto();

            _channel.DataReceived += new ModuleDataReceivedEventHandler(EventDataReceived);

            return true;
        }

        protected override bool OnClose()
        {
            // Removing a newly created delegate works because delegates compare equal by target
            // and method. This detaches the handler added in OnOpen.
            _channel.DataReceived -= new ModuleDataReceivedEventHandler(EventDataReceived);

            return true;
        }

        protected override bool OnSend(byte[] buffer)
        {
            return _channel.SendBytes(buffer);
        }
        #endregion

        #region Основные функции
        /// <summary>
        /// Сброс переменных парсера в начальное состояние
        /// </summary>
        void ResetProto()
        {
            _parserStage = 0;
            _countIn = 0;
            _countExpect = 0;
        }

        /// <summary>
        /// Выполняет преобразование массива байт в формат описания пакета SipAt
        /// </summary>
        /// <param name="buffer">Массив байт</param>
        /// <param name="packet">Квитанция</param>
        public ProtoError CheckPacket(byte[] buffer, ref MsrvPacket packet)
        {
            // Seven bytes is the smallest frame: five header bytes, one payload byte and the CRC,
            // which matches a length byte of 2.
            if (buffer == null || buffer.Length < 7) //если длина сообщения меньше минимальной
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, ProtoError.LenWrong.ToText());
                return ProtoError.LenWrong;
            }

            int len = Mem.GetByte8(buffer, 4);

            // The length byte counts the payload plus one, so a frame needs len + 5 bytes. A len
            // of 0 or 1 is rejected, as it is in Receive.
            if (len <= 1 || buffer.Length < len + 5) //несоответствие длины пакета и данных дополнительных сервисов
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, ProtoError.LenWrong.ToText());
                return ProtoError.LenWrong;
            }

            // Ver and Typ are set before the CRC check, so the packet is partly filled even when
            // CrcBody is returned.
            packet.Ver = MsrvVersion.Ver_10;
            packet.Typ = MsrvTyp.Ack;

            // CRC8 covers bytes 0 to len + 3 and is compared with the byte right after them.
            if (CRC8.Get(buffer, 0, len + 4) != buffer[len + 4])
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, ProtoError.CrcBody.ToText());
                return ProtoError.CrcBody;
            }

            packet.DestId = 0;
            packet.SourceId = 0;
            packet.Sp = MsrvSubpacket.Command;
            // Data becomes the address byte at offset 1 followed by the len - 1 payload bytes. For
            // example, the frame 00 03 r r 03 90 00 crc gives Data 03 90 00.
            packet.Data = Mem.Concat(Mem.Clone(buffer, 1, 1), Mem.Clone(buffer, 5, len - 1));

            return ProtoError.Ok;
        }                

        /// <summary>
        /// Обрабатывает входящие данные
        /// </summary>
        /// <param name="buffer">Входящие данные</param>
        void EventDataReceived(object sender, byte[] buffer)
        {
            Receive(buffer);
        }

        /// <summary>
        /// Выполняет основную работу по разбору входящего от устройства ответа
        /// </summary>
        /// <param name="buffer">Входящие данные</param>
        public void Receive(byte[] buffer)
        {
            for (int i = 0; i < buffer.Length; ++i)
            {
                // Checked before each byte is stored, so after a long gap the new byte is treated
                // as a possible frame start.
                if (Environment.TickCount - _msInterbyte > RS485_INTERBYTE_MS_MAX)
                {
                    ResetProto();
                }
                _msInterbyte = Environment.TickCount;

                byte buf = buffer[i];
                // Every byte is stored first. Stages that reject it set _countIn back to 0, which
                // discards it.
                _bufIn[_countIn++] = buf;

                switch (_parserStage)
                {
                    // Stage 0 waits for a zero start byte.
                    case 0:
                        if (buf == 0)
                            _parserStage++;
                        else
                            _countIn = 0;
                        break;
                    case 1:
                        // Stage 1 needs a nonzero address byte. A zero here resets to stage 0 and
                        // is itself discarded rather than taken as a new start byte.
                        if (buf > 0)
                            _parserStage++;
                        else
                        {
                            _parserStage = 0;
                            _countIn = 0;
                        }
                        break;
                    // Stages 2 and 3 take the bytes at offsets 2 and 3 without checking them.
                    case 2:
                        //LSB 
                        _parserStage++;
                        break;
                    case 3:
                        //MSB
                        _parserStage++;
                        break;
                    case 4:
                        if (buf > 1)
                        {
                            // Whole frame length. For example, a length byte of 3 gives 8 bytes,
                            // offsets 0 to 7, including the CRC.
                            _countExpect = buf + 5;
                            _parserStage++;
                        }
                        else
                        {
                            _parserStage = 0;
                            _countIn = 0;
                        }
                        break;
                    case 5:
                        // Fires when the byte at offset _countExpect - 1 arrives. The frame is
                        // copied out because the next frame reuses _bufIn from offset 0.
                        if (_countIn >= _countExpect)
                        {
                            byte[] buffer_in = Mem.Clone(_bufIn, 0, _countExpect);
                            OnPacket(buffer_in);
                            ResetProto();
                        }
                        break;
                }

                // Guard that keeps _countIn inside _bufIn.
                if (_countIn >= RS485_BUF_SIZE)
                {
                    ResetProto();
                }
            }                        
        }

        void OnPacket(byte[] buffer)
        {
            MsrvPacket packet = new MsrvPacket();

            // Frames that fail the length or CRC checks are dropped without reaching the waiter.
            if (CheckPacket(buffer, ref packet) != ProtoError.Ok)
            {
                return;
            }

            if (!IsDumpSupressed)
            {
                trace_DUMP(DebugLevel.In, string.Format("Принят cmdAdr={0}, cmdNumber={1}", packet.Data[0], packet.Data[1]), packet.Data);
            }            

            bool acceptPacket = false;            

            // A reply is accepted only for the outstanding request. For example, after a request
            // to address 3 with command 0x10, Data must start 03 90. Clearing the fields
            // afterwards lets only one reply through per request.
            if (packet.Data[0] == _sentAdr && packet.Data[1] == (_sentCommand | 0x80) && _sentCommand != 0)
            {
                // Bit 7 marks a reply. Masking it leaves Data[1] equal to the command that was
                // sent.
                packet.Data[1] &= 0x7f;                
                _sentAdr = 0;
                _sentCommand = 0;
                acceptPacket = true;
            }
            else
            {
                trace_WARN("Незапрашиваемый пакет");
            }

            if (acceptPacket)
            {                
                // A packet already waiting is kept and the new one is dropped. SendPacket clears
                // _readPacket before each request.
                if (_readPacket == null)
                {                    
                    _readPacket = packet;                    
                    _eventRead.Set();
                }
                else
                {
                    trace_ERROR("Произошла коллизия входящих RS-485 пакетов, пакет пропущен");
                }
            }
        }

        /// <summary>
        /// Выполняет преобразование массива байт в формат SipAt и отправляет его устройству
        /// </summary>
        /// <param name="version">Версия пользовательских данных</param>
        /// <param name="typ">Тип пакета</param>
        /// <param name="destId">Идентификатор назначения</param>
        /// <param name="sourceId">Идентификатор отправителя</param>
        /// <param name="key">Идентсификатор отправки</param>
        /// <param name="sp">Подпакет для отправки</param>
        /// <param name="buffer">Массив байт, который используется в качестве пользовательских данных</param>
        public bool SendPacket(MsrvVersion version, MsrvTyp typ, UInt32 destId, UInt32 sourceId, UInt32 key, MsrvSubpacket sp, byte[] buffer)
        {
            int size; //требуемый размер буфера для пакета
            byte[] sendBuf;

            // Only command subpackets holding an address plus at least one more byte are framed.
            // Anything else returns false without sending.
            if (buffer != null  && buffer.Length > 1 && sp == MsrvSubpacket.Command)
            {
                size = buffer.Length;
                sendBuf = new byte[size + 5];
            }
            else
            {                
                return false;
            }

            // Frame layout: buffer[0] at offset 0, zero at 1, a 16-bit random value at 2 and 3,
            // the length at 4, buffer[1..] from offset 5, and the CRC at the end. For example, {3,
            // 0x10, 0xAA} gives 03 00 r r 03 10 AA crc.
            Mem.PutByte8(sendBuf, 0, buffer[0]);
            Mem.PutByte8(sendBuf, 1, 0);
            Mem.PutByte16(sendBuf, 2, (ushort)Rand.Get(), Endianess.Little);
            // The length byte equals the buffer length, that is, the payload plus one. The buffer
            // must be at most 255 bytes for this byte to describe the frame.
            Mem.PutByte8(sendBuf, 4, (byte)size);
            Mem.Copy(sendBuf, 5, Mem.Clone(buffer, 1, size - 1));

            // CRC8 over every byte before it, the same span that CheckPacket verifies.
            Mem.PutByte8(sendBuf, size+4, CRC8.Get(sendBuf, 0, size + 4));

            if (!IsDumpSupressed)
            {
                trace_DUMP(DebugLevel.Out, string.Format("Отправлен cmdAdr={0}, cmdNumber={1}", sendBuf[0], sendBuf[5]), sendBuf);
            }

            // Cleared before sending so that a stale reply cannot satisfy the next WaitPacket, and
            // a fast reply is not lost to a later reset.
            _readPacket = null;
            _eventRead.Reset();

            ((_channel as ChannelSerial)).SerialPort.RtsEnable = true;

            // RTS is raised just before OnSend and dropped 20 ms after it returns. _channel must
            // be a ChannelSerial; otherwise the as-cast gives null and the SerialPort access
            // throws.
            bool send = OnSend(sendBuf);   
            Thread.Sleep(20);
            ((_channel as ChannelSerial)).SerialPort.RtsEnable = false;
                            
            return send;
        }

        /// <summary>
        /// Shorthand with version Ver_10 and zero identifiers.
        /// </summary>
        public bool SendPacket(MsrvTyp typ, UInt32 key, MsrvSubpacket sp, byte[] data)
        {
            return SendPacket(MsrvVersion.Ver_10, typ, 0, 0, key, sp, data);
        }

        /// <summary>
        /// Sends address, command and optional data without waiting, and ignores the send result.
        /// It does not set _sentCommand, so OnPacket accepts no reply to it while _sentCommand is
        /// zero.
        /// </summary>
        public void SendCommandReq(byte adr, byte cmd, byte[] data)
        {
            trace_NOTIFY("Передача CMD_REQ");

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
            SendPacket(MsrvTyp.Req, 0, MsrvSubpacket.Command, buffer);
        }

        public void SendCommandAck(byte[] data)
        {
            trace_NOTIFY("Передача CMD_ACK");
            // data must start with the address and hold at least one more byte; otherwise
            // SendPacket returns false, which is ignored here.
            SendPacket(MsrvTyp.Ack, 0, MsrvSubpacket.Command, data);
        }

        /// <summary>
        /// Blocks until OnPacket signals _eventRead, EventInterrupt is signalled, or timeout
        /// milliseconds pass. It returns null in the last two cases.
        /// </summary>
        public MsrvPacket WaitPacket(Int32 timeout)
        {
            MsrvPacket packet = null;

            int result;
            if (EventInterrupt != null)
                result = WaitHandle.WaitAny(new WaitHandle[] { _eventRead, EventInterrupt}, timeout);
            else
                result = WaitHandle.WaitAny(new WaitHandle[] { _eventRead }, timeout);

            // WaitAny returns the index of the signalled handle: 0 for _eventRead and 1 for
            // EventInterrupt. Any other value is taken as a timeout. LastError is set in every
            // case, including to the Ok text on success.
            if (result == 0)
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, ProtoError.Ok.ToText());
                packet = _readPacket;
            }
            else if (result == 1)
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, ProtoError.Interrupted.ToText());
            }
            else
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, ProtoError.Timeout.ToText());
            }                                             

            // Clearing the outstanding request makes OnPacket treat a late reply as unsolicited.
            _sentAdr = 0;
            _sentCommand = 0;

            return packet;
        }

        /// <summary>
        /// Sends a command and waits for the matching reply. It returns the reply's Data, with the
        /// address at index 0, the command at 1 and the status after them, or null with LastError
        /// set.
        /// </summary>
        public override byte[] SendPacketGetAnswer(MsrvSubpacket subPacket, byte cmdAdr, Int32 cmdNumber, byte[] cmdData, Int32 timeoutMsOverride = 0)
        {
            List<byte> data = new List<byte>();

            if (subPacket == MsrvSubpacket.Command)
            {
                // pdu number
                _sentAdr = cmdAdr;
                // pdu data

                if (cmdAdr > 0 && cmdNumber > 127)
                {
                    data.Add(cmdAdr);
                    data.Add(0x7F);
                    data.Add((byte)cmdNumber);

                    _sentCommand = 0x7F;
                }
                else
                {
                    data.Add(cmdAdr);
                    data.Add((byte)cmdNumber);

                    _sentCommand = (byte)cmdNumber;
                }

                
            }
            else
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, "Тип субпакета не поддерживается по RS-485");
                return null;
            }

            if(cmdData != null)
                data.AddRange(cmdData);  

            // send request
            if (!SendPacket(MsrvTyp.Req, 0, subPacket, data.ToArray()))
            {
                LastError = _channel.LastError;
                return null;
            }

            // Zero means use TimeOut, which is 3000 ms unless changed.
            Int32 timeout = timeoutMsOverride;
            if (timeout == 0)
                timeout = this.TimeOut;

            // wait answer
            MsrvPacket packet = WaitPacket(timeout);

            // check answer
            if (packet != null)
            {
                // check pdu number and status in pdu data (!!! команда 80 обрабатывается в первую очередь за дублированием адреса)
                if (subPacket == MsrvSubpacket.Command || subPacket == MsrvSubpacket.Unencrypted)
                {
                    // Command 0x50 replies carry an extra echo byte: Data[2] must equal cmdData[0]
                    // and the status is at Data[3]. cmdData must therefore hold at least one byte
                    // here.
                    if (cmdNumber == 0x50)
                    {
                        if (packet.Data.Length >= 4)
                        {
                            if (packet.Data[0] == cmdAdr && packet.Data[1] == (byte)cmdNumber && packet.Data[2] == cmdData[0])
                            {
                                if (packet.Data[3] != (byte)0)
                                {
                                    LastError = new ModuleError(ModuleErrorCode.Exception, MsrvCommand.GetText((MsrvCommandResult)packet.Data[3])); 
                                    return null;
                                }
                                
                                return packet.Data;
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
                    else
                    {                        
                        if (packet.Data.Length >= 3)
                        {
                            // Escaped reply: dropping index 1 turns, for example, 02 7F C8 00 into
                            // 02 C8 00, so the checks below see the real command 200 and its
                            // status.
                            if (cmdAdr > 0 && packet.Data[0] == cmdAdr && packet.Data[1] == (byte)0x7F)
                            {
                                //прозрачный транспортных пакет                                
                                List<byte> packetDataWithoutTrans = new List<byte>();
                                for (int i = 0; i < packet.Data.Length; i++)
                                {
                                    if (i == 1)
                                        continue;

                                    packetDataWithoutTrans.Add(packet.Data[i]);
                                }

                                packet.Data = packetDataWithoutTrans.ToArray();                                
                            }

                            // Dropping the escape byte can leave fewer than three bytes, so the
                            // length is checked again.
                            if (packet.Data.Length < 3)
                            {
                                LastError = new ModuleError(ModuleErrorCode.Exception, "ошибка длины принятого пакета");
                                return null;
                            }

                            if (packet.Data[0] == cmdAdr && packet.Data[1] == (byte)cmdNumber)
                            {
                                // A nonzero status is turned into its MsrvCommand text, and the
                                // call fails.
                                if (packet.Data[2] != (byte)0)
                                {
                                    LastError = new ModuleError(ModuleErrorCode.Exception, MsrvCommand.GetText((MsrvCommandResult)packet.Data[2]));
                                    return null;
                                }
                                
                                return packet.Data;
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
                    return packet.Data; //пропускаем дальнейшую обработку
                }                                
            }
            else
            {                
                return null;
            }
        }
        #endregion
    }
}
