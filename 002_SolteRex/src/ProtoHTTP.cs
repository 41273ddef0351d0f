/********************************************************************************
 * 
 *  FileName: ProtoHTTP.cs
 *
 ********************************************************************************
 * 
 *  Описание:
 *      Ответственный клас за работу с HTTP подключением
 *      
 *******************************************************************************/

using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace SolteRex
{

    /// <summary>
    /// Обьект пакет для прооколов через HTTP
    /// </summary>
    public class HttpPacket
    {
        /// <summary>
        /// Filled by ParseBody with one HttpObject per non-empty body line, in arrival order; Get
        /// returns the first one with a matching name.
        /// </summary>
        public List<HttpObject> Objects = new List<HttpObject>();
        /// <summary>
        /// Body length in characters taken from the header; it is reset to 0 at the start of each
        /// Parse.
        /// </summary>
        public int ContentLength;

        /// <summary>
        /// Распознать буффер и загрузить в пакет
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="Count"></param>
        /// <param name="PacketLength"></param>
        public bool Parse(byte[] buffer, int Count, ref int PacketLength)
        {
            // Проверим пакет, полностью ли он в буфере
            string txt = Encoding.ASCII.GetString(buffer, 0, Count);
            // Both outputs are cleared first, so on any false return PacketLength is 0 and the
            // caller consumes nothing.
            PacketLength = 0;
            ContentLength = 0;
            if (txt == null) return false;
            // Найдем конец заголовка
            int pos = txt.IndexOf("\r\n\r\n");
            // Without the blank line the header is incomplete, so false here means "wait for more
            // data" rather than a parse error.
            if (pos == -1) return false;

            // Parse returns false for an invalid header as well as for an incomplete packet, so
            // Receive cannot tell the two apart and keeps the bytes buffered.
            if (!ParseHeader(txt.Substring(0, pos))) return false;
            // Существует ли длинна в пакете. Если размер заголовка по факту меньше, то выходим с false.
            if (txt.Length - pos - 4 < ContentLength)
                return false;

            // The body is cut to exactly ContentLength characters, so any bytes after it stay in
            // the caller's buffer for the next packet.
            if (!ParseBody(txt.Substring(pos + 4, ContentLength)))
                return false;

            // Worked example: header text of 30 characters gives pos = 30, and with Content-Length
            // 10 the packet takes 30 + 4 + 10 = 44 bytes. Because ASCII decoding yields one
            // character per byte, this character count can be used as a byte count.
            PacketLength = pos + 4 + ContentLength;
            return true;
        }

        /// <summary>
        /// Сохранить в текстовых буффер
        /// </summary>
        public override string ToString()
        {
            string temp = "";
            {
                // Every serialized packet is a 200 OK response, and its Date header is a fixed
                // text rather than the current time.
                temp = "HTTP/1.1 200 OK\r\n" + "Date: Thu, 04 Dec 2014 04:34:59 GMT\r\n";
            }

            string temp2 = "";
            foreach (HttpObject o in Objects)
            {
                temp2 += o.ToString();
            }
            // The length counts characters of the joined objects. For example, two objects
            // rendering 12 characters each give Content-Length: 24, which matches the byte count
            // once PreparePacket encodes the text as ASCII.
            temp += "Content-Length: " + temp2.Length.ToString() + "\r\n";
            temp += "Content-Type: text/plain; charset=Windows-1251\r\n\r\n";
            temp += temp2;

            return temp;
        }

        // Распознать тела пакета
        private bool ParseBody(string Body)
        {
            // В строка могут находится несколько пакетов, разделенных \r\n
            string[] list = Body.Split(new string[] { "\r\n" }, System.StringSplitOptions.None);

            // Previous objects are dropped, so an HttpPacket reflects only its last parsed body.
            Objects.Clear();
            foreach (string txt in list)
            {
                // Empty pieces appear for a trailing CRLF or blank lines and are skipped, not
                // treated as errors.
                if (txt == "") continue;
                HttpObject obj = new HttpObject();
                // распарсить и перевести в формат
                if (!obj.FromString(txt)) return false;

                Objects.Add(obj);
            }

            return true;
        }

        // Распознать заголовок
        private bool ParseHeader(string Header)
        {
            // В строка могут находится несколько пакетов, разделенных \r\n
            string[] list = Header.Split(new string[] { "\r\n" }, System.StringSplitOptions.None);
            // When no Content-Length line is present the length stays 0 and the packet is taken as
            // header-only.
            ContentLength = 0;
            try
            {
                foreach (string txt in list)
                {
                    string[] words = txt.Split(new char[] { ':' });
                    // A line splits into exactly two parts only when it has a single colon, so
                    // lines with more colons are ignored. The name comparison is case-sensitive
                    // and must have no surrounding spaces.
                    if (words.Length == 2)
                    {
                        if (words[0] == "Content-Length")
                        {
                            // A value that is not an integer throws, and the catch below turns
                            // that into a false return.
                            ContentLength = int.Parse(words[1].Trim());
                            if (ContentLength < 0)
                            {
                                ContentLength = 0;
                                return false;
                            }
                        }
                    }
                }
            }
            catch
            {
                return false;
            }
           

            return true;
        }
 
        /// <summary>
        /// Извлечения обьекта заданого типа
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        public HttpObject Get(string Name)
        {
            foreach (HttpObject o in Objects)
            {
                if (o.Name == Name) return o;
            }
            return null;
        }
    }

    /// <summary>
    /// Sits between a lower link (Channel) and callers: it collects incoming bytes into complete
    /// HttpPackets, records device data from them, and hands each packet to one waiting call.
    /// Channel must be assigned before Open, because OnOpen subscribes to it.
    /// </summary>
    public class ProtoHttp : LinkBase
    {
        private LinkBase _channel;
        private int _timeOut;
        /// <summary>
        /// Accumulates received bytes that do not yet form a whole packet. Unconsumed data always
        /// begins at index 0.
        /// </summary>
        private byte[] _bufIn = null;
        /// <summary>
        /// Number of valid bytes in _bufIn. Receive keeps it no larger than the buffer length.
        /// </summary>
        private int _countIn = 0;
        private AutoResetEvent _eventRead;
        /// <summary>
        /// Most recently parsed packet. A later packet overwrites it if no waiter has taken the
        /// earlier one.
        /// </summary>
        HttpPacket _readPacket = null;

        public LinkBase Channel
        {
            get { return _channel; }
            set { _channel = value; }
        }
        public int TimeOut
        {
            get { return _timeOut; }
            set { _timeOut = value; }
        }


        /// <summary>
        /// Updated by Receive whenever a packet carries a DEVICE object; otherwise earlier values
        /// remain.
        /// </summary>
        public HttpDeviceInfo DeviceInfo = new HttpDeviceInfo();
        /// <summary>
        /// Replaced on every packet: it becomes an HttpDeviceWFWAction when an SBIN object is
        /// present, and a blank HttpDeviceAction otherwise.
        /// </summary>
        public HttpDeviceAction DeviceAction = new HttpDeviceAction();

        public ProtoHttp()
            : base(ModuleTyp.ProtoHTTP, "HTTP")
        {
            _channel = null;
            _bufIn = new byte[65535];
            ResetProto();
            _eventRead = new AutoResetEvent(false);
            TimeOut = 3000;
            _readPacket = null;
        }
        protected override bool OnOpen()
        {
            ResetProto();
            // The handler is attached before waiting, so the device's first packet reaches Receive
            // and signals WaitInfo.
            _channel.DataReceived += new ModuleDataReceivedEventHandler(EventDataReceived);
            if (WaitInfo())
            {
                return true;
            }
            // Removing with a new delegate instance works because delegates with the same target
            // and method compare equal.
            _channel.DataReceived -= new ModuleDataReceivedEventHandler(EventDataReceived);

            return false;
        }
        protected override bool OnClose()
        {
            _channel.DataReceived -= new ModuleDataReceivedEventHandler(EventDataReceived);
            return true;
        }
        protected override bool OnSend(byte[] buffer)
        {
            return _channel.SendBytes(buffer);
        }

        private void EventDataReceived(object sender, byte[] buffer)
        {
            Receive(buffer);
        }

        /// <summary>
        /// Функция приема информации и преобразования в формат устройства
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public void Receive(byte[] buffer)
        {
            // Each packet is parsed into an HttpPacket of its own, so the one OnPacket hands the
            // waiter is not overwritten by the next loop pass.
            HttpPacket packet = new HttpPacket();
            if (buffer == null) return;
            // Если данные не помещаются в буфер, незавершенный пакет отбрасываем
            if (_countIn + buffer.Length > _bufIn.Length)
            {
                ResetProto();
                // Example: with 65000 bytes pending and a 1000-byte chunk, the pending data is
                // discarded and the chunk is stored from index 0. A chunk larger than the whole
                // buffer is dropped entirely.
                if (buffer.Length > _bufIn.Length) return;
            }
            // Полученные данные добавляем в буфер
            System.Array.Copy(buffer, 0, _bufIn, _countIn, buffer.Length);
            _countIn += buffer.Length;

            int PacketSize = 0;
            // The loop handles several packets arriving in one chunk. It stops when the remaining
            // bytes do not yet form a complete packet.
            while (packet.Parse(_bufIn, _countIn, ref PacketSize))
            {
                // очищаем буфер
                // This comes before the fields are read, so a packet whose fields throw below is
                // not parsed again.
                System.Array.Copy(_bufIn, PacketSize, _bufIn, 0, _countIn - PacketSize);
                _countIn -= PacketSize;

                // Запоминаем параметры устройства
                HttpObject DeviceObj = packet.Get("DEVICE");
                if (DeviceObj != null)
                {
                    DeviceInfo.Type = int.Parse(DeviceObj.GetAttribyte("typ").Value);
                    DeviceInfo.Serial = int.Parse(DeviceObj.GetAttribyte("serial").Value);
                    DeviceInfo.Version = DeviceObj.GetAttribyte("ver").Value;
                }

                HttpObject obj = packet.Get("SBIN");
                if (obj != null)
                {
                    // Запоним действиее
                    HttpObject action = packet.Get("ACTION");

                    // A new object is created for each packet, so a reference a caller took
                    // earlier is not changed by later packets.
                    DeviceAction = new HttpDeviceWFWAction();
                    DeviceAction.Code = action.GetAttribyte("code").Value;
                    DeviceAction.Bank = action.GetAttribyte("bank").Value;

                    HttpDeviceWFWAction obj2 = (HttpDeviceWFWAction)DeviceAction;
                    obj2.Result = int.Parse(obj.GetAttribyte("res").Value);
                    // Packet number and size are read only when res is 0; for other results they
                    // stay at 0.
                    if (obj2.Result == 0)
                    {
                        obj2.PacketNumber = int.Parse(obj.GetAttribyte("packet").Value);
                        obj2.PacketSize = int.Parse(obj.GetAttribyte("size").Value);
                    }
                }
                else
                {
                    DeviceAction = new HttpDeviceAction(); 
                }

                // Signals the packet only after DeviceInfo and DeviceAction are updated, so a
                // released waiter sees values that match it.
                OnPacket(packet);
                packet = new HttpPacket();
            }

        }
        private void ResetProto()
        {
            _countIn = 0;
        }


        private void OnPacket(HttpPacket packet)
        {
            // The packet is stored before the event is set, so a waiter released by the
            // AutoResetEvent reads this packet.
            _readPacket = packet;
            _eventRead.Set();
        }


        public HttpPacket WaitPacket(int timeout)
        {
            HttpPacket str = null;
            int waitcode;

            // Index 0 of the wait array is the read event and index 1 the interrupt, so waitcode 1
            // can occur only when EventInterrupt exists; any other value is WaitTimeout.
            if (EventInterrupt != null)
            {
                waitcode = WaitHandle.WaitAny(new WaitHandle[] { _eventRead, EventInterrupt }, timeout);
            }
            else
            {
                waitcode = WaitHandle.WaitAny(new WaitHandle[] { _eventRead }, timeout);
            }

            // LastError is replaced on every outcome, with the Ok text on success, and the packet
            // is returned only for index 0.
            if (waitcode == 0)
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, ProtoError.Ok.ToText());
                str = _readPacket;
            }
            else if (waitcode == 1)
                LastError = new ModuleError(ModuleErrorCode.Exception, ProtoError.Interrupted.ToText());
            else
                LastError = new ModuleError(ModuleErrorCode.Exception, ProtoError.Timeout.ToText());

            return str;
        }
        public bool WaitInfo()
        {
            trace_NOTIFY("Синхронизация с устройством (HTTP)");
            // The content of the packet is not checked here; any packet within 1000 ms counts as
            // synchronization, and Receive fills DeviceInfo from it.
            _readPacket = null;
            if (WaitPacket(1000) == null)
            {
                return false;
            }
            return true;
        }

        public HttpPacket SendPacketGetAnswer(HttpPacket Packet, int timeoutMsOverride = 0)
        {
            var pkt = PreparePacket(Packet);

            // Clearing the stored packet and the event before sending ensures that an earlier
            // unclaimed packet is not returned as this request's answer.
            _readPacket = null;
            _eventRead.Reset();
            if (!OnSend(pkt))
            {
                LastError = _channel.LastError;
                return null;
            }

            // The wait uses the TimeOut property (3000 ms by default), and the result is null on
            // timeout or interrupt, with LastError set by WaitPacket.
            HttpPacket Recv = WaitPacket(TimeOut);

            if (Recv == null)
            {
                return null;
            }
            return Recv;
        }


        public byte[] PreparePacket(HttpPacket buffer)
        {
            if (buffer == null) return null;
            string temp = buffer.ToString();
            // Encoding.ASCII replaces characters outside ASCII with '?', so non-ASCII object text
            // does not survive the conversion.
            return Encoding.ASCII.GetBytes(temp);
        }



    }
}
