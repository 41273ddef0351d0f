using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace SolteRex
{
    /// <summary>
    /// Канал модема GSM. Строит подключение, выдает AT-комманды. 
    /// При переходе в режим данных последовательно передает и принимает трафик в открытом канале.
    /// При закрытии канала выводит из режима данных, разрывает соединение и закрывает канал.
    /// Порт модема задается свойством Channel и должен быть последовательным каналом ChannelSerial.
    /// </summary>
    public class ChannelModem : LinkBase
    {
        /// <summary>
        /// Строка инициализации соединения.
        /// </summary>
        public const string GSM_INIT_STRING = "ATV1Q0E0&D2S0=0;+FCLASS=0;+CSNS=4;+IFC=0,0;+CBST=7,0,1;+CMEE=0;+CSMS=1;+CMGF=0;+CLIP=1;+CNMI=2,0,0,0,0;+CREG=1;+WAIP=1;+CRC=1;+WIND=0;+WRST=0";

        /// <summary>
        /// Строка инициализации соединения.
        /// </summary>
        public const string GSM_INIT_STRING_CINTERION = "AT+CMEE=0;AT+CREG=1;AT+CRC=1;AT+CUSD=1;AT+CLIP=1";

        #region Свойства
        /// <summary>
        /// Порт модема
        /// </summary>
        private LinkBase _channel;
        public LinkBase Channel
        {
            get { return _channel; }
            set { _channel = value; }
        }

        /// <summary>
        /// Номер телефона
        /// </summary>
        private string _telephone;
        public string Telephone
        {
            get { return _telephone; }
            set { _telephone = value; }
        }

        /// <summary>
        /// Начальная строка модема
        /// </summary>
        private string _initString;
        public string InitString
        {
            get { return _initString; }
            set { _initString = value; }
        }
        #endregion

        #region Data
        private byte[] _evData;
        private object _evDataLock;
        #endregion

        public ChannelModem()
            : base(ModuleTyp.ChannelModem, "MODEM")
        {
            _channel = null;
            Telephone = "";
            InitString = "";
            _evData = null;
            _evDataLock = new object();
        }

        /// <summary>
        /// Открыть канал связи
        /// </summary>
        protected override bool OnOpen()
        {
            // Открыть порт модема
            if (!_channel.Open())
            {
                LastError = _channel.LastError;
                return false;
            }

            #region Модем
            // Получить последовательный канал
            ChannelSerial serial = (_channel as ChannelSerial);
            // The port is opened before its type is checked, so a wrong type must close it again.
            if (serial == null)
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка типа канала, не COM порт");
                trace_ERROR(LastError.Message);
                _channel.Close();
                return false;
            }

            // Подавить отладочный вывод канала
            serial.IsDumpSupressed = true;

            // Контроль соединения
            serial.SerialPort.RtsEnable = true;

            // Проверить ответ модема
            string modemReply = "";
            // A bare "at" with a 1 s wait checks that the modem answers at all before the longer
            // init string is sent.
            if (!ModemTalk("at", ref modemReply, 1, "ok"))
            {
                _channel.Close();
                return false;
            }

            if (!modemReply.ToLower().Contains("ok"))
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка команды 'at', ответ: " + modemReply);
                trace_ERROR(LastError.Message);
                _channel.Close();
                return false;
            }

            // Строка инициализации
            if (InitString == "")
            {
                modemReply = "";
                // With the built-in init string, any non-empty reply lets opening continue even
                // without "ok". A custom InitString must also answer "ok".
                if (!ModemTalk(GSM_INIT_STRING, ref modemReply, 2, "ok") && modemReply == "")
                {
                    _channel.Close();
                    return false;
                }
            }
            else
            {
                modemReply = "";
                if (!ModemTalk(InitString, ref modemReply, 2, "ok") && modemReply == "")
                {
                    _channel.Close();
                    return false;
                }
                if (!modemReply.ToLower().Contains("ok"))
                {
                    LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка команды '" + InitString + "', ответ: " + modemReply);
                    trace_ERROR(LastError.Message);
                    _channel.Close();
                    return false;
                }
            }

            // Не указан обязательный номер телефона
            if (Telephone == "")
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, "Не указан номер телефона основной сети");
                trace_ERROR(LastError.Message);
                _channel.Close();
                return false;
            }

            // Перевести модем в режим data соединения
            serial.SerialPort.DtrEnable = true;
            // Dialling waits up to 120 s and accepts the first complete line. Whether it connected
            // is judged below by "connect".
            if (!ModemTalk("atd" + Telephone, ref modemReply, 120, null))
            {
                // Сохранить код ошибки
                ModuleError lastError = LastError;

                // OnClose runs ModemTalk for ath0, which may overwrite LastError. The dial error
                // is saved around it so that it is the one reported.
                OnClose();

                // Востановить код ошибки
                LastError = lastError;
                return false;
            }
            if (!modemReply.ToLower().Contains("connect"))
            {
                // Here OnClose runs first and LastError is set afterwards, so the connect error is
                // not overwritten.
                OnClose();
                LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка подключения, номер '" + Telephone + "': " + modemReply);
                trace_ERROR(LastError.Message);
                return false;
            }
            // Traffic is forwarded to the host only after CONNECT. Before that, replies are
            // collected by the command-mode handler.
            _channel.DataReceived += new ModuleDataReceivedEventHandler(EventDataReceivedInDataMode);
            #endregion

            return true;
        }

        /// <summary>
        /// Закрыть канал связи
        /// </summary>
        protected override bool OnClose()
        {
            string modemReply = null;
            ChannelSerial serial = (_channel as ChannelSerial);

            // Отключить подключение на событие канала
            _channel.DataReceived -= new ModuleDataReceivedEventHandler(EventDataReceivedInDataMode);

            // The data-mode handler is detached first, so the escape reply and the ath0 reply are
            // not passed on as data. The pause before "+++" leaves the line silent, which an
            // escape sequence needs.
            Thread.Sleep(1500);

            // Попытка перевести модем в командный режим
            _channel.SendString("+++");
            // A second pause of silence after "+++" completes the escape sequence before the modem
            // takes commands again.
            Thread.Sleep(1500);

            #region Разрыв соединения
            if (serial != null)
            {
                // Lowering DTR is a second way to end the call besides ath0. The default init
                // string sets &D2 for this.
                serial.SerialPort.DtrEnable = false;
            }
            Thread.Sleep(200);

            // Повторить, если ответ не содержит ok
            if (ModemTalk("ath0", ref modemReply, 1, "ok") && (!modemReply.ToLower().Contains("ok")))
            {
                trace_ERROR("Ошибка разрыва соединения: " + modemReply);
                ModemTalk("ath0", ref modemReply, 1, "ok");
            }
            if (serial != null)
            {
                // DTR is raised again so the port is in its usual state for the next open.
                serial.SerialPort.DtrEnable = true;
            }
            #endregion

            // Закрыть порт модема
            _channel.Close();
            return true;
        }

        /// <summary>
        /// Передать пакет сообщения
        /// </summary>
        protected override bool OnSend(byte[] buffer)
        {
            return _channel.SendBytes(buffer);
        }

        #region ModemTalk
        /// <summary>
        /// Передать команду и дождаться ответа в течении timeout секунд
        /// </summary>
        private bool ModemTalk(string cmd, ref string modemReply, int secTimeout, string expectedSubStr)
        {
            // Cleared before the command is sent, so only bytes that arrive for this command are
            // collected. The handler is attached before sending so that a quick reply is not lost.
            _evData = null;
            _channel.DataReceived += new ModuleDataReceivedEventHandler(EventDataReceivedInCommandMode);

            // Направить строку в порт модема, если передача
            if (cmd != "")
            {
                trace_NOTIFY("Команда '" + cmd + "'");
                if (!_channel.SendString(cmd + "\r"))
                {
                    LastError = _channel.LastError;
                    // The command-mode handler is detached on every exit path. If it stayed
                    // attached, later traffic would keep building up in _evData.
                    _channel.DataReceived -= new ModuleDataReceivedEventHandler(EventDataReceivedInCommandMode);
                    return false;
                }
            }

            // Ожидать появления ответа в течение secTimeout секунд
            trace_NOTIFY("Ожидание ответа модема " + secTimeout.ToString() + " секунды...");
            // The wait runs in 100 ms ticks, so secTimeout × 10 ticks. For example, 1 s gives 10
            // ticks and the 120 s dial gives 1200 ticks.
            for (int i = 0; i < secTimeout * 10; i++)
            {
                Thread.Sleep(100);
                lock (_evDataLock)
                {
                    string rpl = ModemReply();
                    if (rpl.Length > 0)
                    {
                        // With no expected text, any complete line ends the wait. After a dial,
                        // that is whatever the modem answers first, for example CONNECT or a
                        // failure line.
                        if (expectedSubStr == null) // переход в канал передачи данных, общение выключено
                        {
                            // Setting i to the limit ends the loop after this pass. The interrupt
                            // check below still runs once more. The wait releases the lock, so the
                            // rest of the reply can still be appended while it lasts.
                            i = secTimeout * 10;
                            Monitor.Wait(_evDataLock, 50);
                        }
                        else if (rpl.ToLower().Contains(expectedSubStr.ToLower()))
                        {
                            i = secTimeout * 10;
                            Monitor.Wait(_evDataLock, 50);
                        }
                    }
                }
                if (EventInterrupt != null)
                {
                    if (EventInterrupt.WaitOne(0))
                    {
                        LastError = new ModuleError(ModuleErrorCode.Exception, "Операция отменена пользователем");
                        trace_NOTIFY(LastError.Message);
                        _channel.DataReceived -= new ModuleDataReceivedEventHandler(EventDataReceivedInCommandMode);
                        return false;
                    }
                }
            }
            // The reply is read again after the loop. Bytes that arrived during the final sleep
            // are then included.
            lock (_evDataLock)
            {
                modemReply = ModemReply();
            }

            // A delegate created anew compares equal to the attached one (same target and method),
            // so this removal detaches it.
            _channel.DataReceived -= new ModuleDataReceivedEventHandler(EventDataReceivedInCommandMode);

            // Обнаружить отсутствие реакции модема
            if (modemReply == "")
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, "Нет ответа от модема");
                trace_ERROR(LastError.Message);
                return false;
            }

            // Обнаружить отсутствие ожидаемой реакции модема
            if (expectedSubStr != null)
            {
                // On a mismatch the method returns false but leaves the text in modemReply and
                // does not change LastError. OnOpen relies on that reply text for its init-string
                // checks.
                if (!modemReply.ToLower().Contains(expectedSubStr.ToLower()))
                {
                    trace_ERROR("Ответ '" + modemReply + "' не содержит: '" + expectedSubStr + "'");
                    return false;
                }
            }

            // Ответ модема
            trace_NOTIFY("Ответ '" + modemReply + "'");
            return true;
        }
        #endregion

        #region Modem reply
        /// <summary>
        /// Очищенный данные ответа модема после команды
        /// </summary>
        private string ModemReply()
        {
            // An empty string is returned until at least one CR or LF has arrived, so a
            // half-received line does not count as a reply.
            if (_evData != null)
            {
                List<byte> evClean = new List<byte>();
                bool isCrLfOk = false;
                for (int i = 0; i < _evData.Length; i++)
                {
                    // CR becomes a space and LF is dropped. For example, the bytes CR LF 'O' 'K'
                    // CR LF give " OK ", which still matches "ok" by Contains.
                    if (_evData[i] == 0x0D)
                    {
                        evClean.Add(0x20); // Заменить <CR> пробелом <SP>
                        isCrLfOk = true;
                    }
                    else if (_evData[i] == 0x0A) // <CR><LF> нашелся конец ответа модема
                    {
                        isCrLfOk = true;
                    }
                    else
                    {
                        evClean.Add(_evData[i]);
                    }
                }
                // Возвратить пустая строку, если нет <CR><LF>
                if (isCrLfOk)
                {
                    return Conv.BufferToString(evClean.ToArray());
                }
            }
            return "";
        }
        #endregion

        #region EventDataReceived
        void EventDataReceivedInCommandMode(Object sender, byte[] buffer)
        {
            lock (_evDataLock)
            {
                int evLen = 0;
                if (_evData != null && _evData.Length > 0)
                {
                    evLen = _evData.Length;
                }
                // The buffer only grows while in command mode. For example, chunks of 3 and 4
                // bytes end up as one 7-byte array, in arrival order.
                byte[] evTotal = new byte[evLen + buffer.Length];
                if (evLen > 0)
                {
                    Mem.Copy(evTotal, 0, _evData, 0, _evData.Length);
                }
                Mem.Copy(evTotal, evLen, buffer, 0, buffer.Length);
                _evData = evTotal;
            }
        }

        void EventDataReceivedInDataMode(Object sender, byte[] buffer)
        {
            RaiseDataReceived(buffer);
        }
        #endregion
    }
}
