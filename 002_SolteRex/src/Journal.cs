/*
 * Reads an event journal from one memory bank of a device in chunks, decodes each packed binary
 * record into a JournalLogEvent, keeps every decoded record in List and, when a file is open,
 * writes each as one text line. JournalWriterOpen recreates the output file and resets the read
 * position. JournalLoad then asks the device for the start address and event count when starting
 * from index 0, and calls ThrGetJrEvent repeatedly, following the next address the device returns,
 * until an empty chunk, the expected count, an error or a stop of the owning thread. Progress,
 * messages and final results go to that thread as JournalStatus callbacks. Device failures end up
 * in JournalError as the device's last error message.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
namespace SolteRex
{
    /// <summary>
    /// One decoded journal record, kept as display-ready strings; Counter is filled by JournalLoad,
    /// and the other fields are filled by ThrGetJrEvent.
    /// </summary>
    public class JournalLogEvent
    {
        public string Time { get; set; }
        public string Type { get; set; }
        public string Text { get; set; }
        /// <summary>
        /// Empty except for SysBit and StTmC records, which carry an extra GPS block that
        /// ThrGpsDataParse formats into this field.
        /// </summary>
        public string Gps { get; set; }
        /// <summary>
        /// Session-wide sequence number such as "[0043] ", continuing across chunks of one
        /// JournalLoad session.
        /// </summary>
        public string Counter { get; set; }
        /// <summary>
        /// Decides whether Counter is written before the line in the file; the parser sets it true
        /// by default and false for GPS and telemetry records.
        /// </summary>
        public bool PrependCounter { get; set; }
    }
    /// <summary>
    /// Callback payload for the owning thread. Progress is a percentage while a count is known, a
    /// wrapping 0..100 spinner value for Siberia devices, 0 when clearing starts, 100 on success,
    /// and -1 for plain messages, errors and the closing notice.
    /// </summary>
    public class JournalStatus
    {
        /// <summary>
        /// JournalLoad and JrCloseProgress send -1 here for messages that carry no progress value.
        /// </summary>
        public double Progress;
        public string Message;
        public JournalStatus(double progress, string message)
        {
            Progress = progress; Message = message;
        }
    }
    public class Journal
    {
        /// <summary>
        /// Used for the IsRun stop check before each chunk and for every RaiseCallbackAsync status
        /// report.
        /// </summary>
        ModuleThreadBase _thread;
        /// <summary>
        /// The constructor leaves this null, so Device must be set before JournalLoad or
        /// JournalClear, which call it without a null check.
        /// </summary>
        MirevelDeviceConnect _device;
        /// <summary>
        /// Grows with each chunk read by JournalLoad and is emptied only by ThrResetJournalLoad.
        /// </summary>
        List<JournalLogEvent> _jrEventsList = new List<JournalLogEvent>();
        /// <summary>
        /// Пучковый массив событий журнала
        /// </summary>
        public List<JournalLogEvent> List { get { return _jrEventsList; } }
        /// <summary>
        /// Файл для записи журнала
        /// </summary>
        public string JournalFile { get { return _jrFile; } set { _jrFile = value; } }
        /// <summary>
        /// Максимальное количество событий для чтения из журнала (0...65535)
        /// </summary>
        public int JournalMaxEvents { get { return _jrEventMax; } set { _jrEventMax = value; } }
        /// <summary>
        /// Банк данных для журнала
        /// </summary>
        public int JournalBank { get { return _jrBank; } set { _jrBank = value; } }
        /// <summary>
        /// Устройство
        /// </summary>
        public MirevelDeviceConnect Device { get { return _device; } set { _device = value; } }
        /// <summary>
        /// Последняя ошибка операций с журналом
        /// </summary>
        public string JournalError { get { return _jrError; } }
        /// <summary>
        /// With an empty name JournalWriterOpen opens no file, and records are only kept in memory.
        /// </summary>
        string _jrFile;
        /// <summary>
        /// An empty string means no error; ThrGetJrEventAddress clears it before each address
        /// query, and JournalLoad tests it right after.
        /// </summary>
        string _jrError;
        StreamWriter _jrWriter;
        /// <summary>
        /// Number of events already read in the current session; it persists between JournalLoad
        /// calls, and 0 makes the next call query a fresh start address and count.
        /// </summary>
        int _jrEventProceedFrom;
        /// <summary>
        /// Upper bound on events, passed to the device address query and used to clamp the reported
        /// count.
        /// </summary>
        int _jrEventMax;
        /// <summary>
        /// Expected number of events as reported by the device, clamped to _jrEventMax; for Siberia
        /// devices it is replaced by the number actually read.
        /// </summary>
        int _jrEventFact;
        int _jrBank;
        /// <summary>
        /// Device address of the next chunk to read, advanced after each fully processed chunk.
        /// </summary>
        UInt32 _jrEventAddress;
        /// <summary>
        /// Reset on every JournalLoad call and used only for the remaining-time estimate.
        /// </summary>
        DateTime _timeBegin;
        MirevelDeviceTyp _devTyp;
        /// <summary>
        /// Passed to every device call; a value above 0 also shrinks the chunk size in
        /// ThrGetJrEvent.
        /// </summary>
        int _rs485Adr;
        /// <summary>
        /// Конструктор
        /// </summary>
        public Journal(int rs485Adr, ModuleThreadBase thread, MirevelDeviceTyp devTyp)
        {
            _thread = thread;
            _device = null;
            _jrFile = "";
            _jrError = "";
            _jrWriter = null;
            _jrEventProceedFrom = 0;
            _jrEventMax = 0xFFFF; // 65535
            _jrEventFact = 0;
            _jrBank = 1;
            _jrEventAddress = 0;
            _devTyp = devTyp;
            _rs485Adr = rs485Adr;
        }
        /// <summary>
        /// Открыть файл журнала на запись, c предварительным удалением
        /// </summary>
        /// <returns></returns>
        public bool JournalWriterOpen()
        {
            // Only acts when no writer is open, so a second call keeps the current file and the
            // current read position.
            if (_jrWriter == null)
            {
                // With no file name only the reset below runs, and JournalLoad still fills List.
                if (_jrFile.Length > 0)
                {
                    // A failure here, for example a locked file, reports a -1 status and returns
                    // false before the read position is reset.
                    try { File.Delete(_jrFile); }
                    catch (Exception ex)
                    {
                        SLibX.TraceMod(DebugLevel.Notify, "Journal", "Ошибка удаления файла событий: " + ex.Message);
                        _thread.RaiseCallbackAsync(new JournalStatus(-1, "Ошибка удаления файла событий: " + ex.Message));
                        return false;
                    }
                    // append=false with the system default encoding; creation errors are reported
                    // the same way as delete errors.
                    try { _jrWriter = new StreamWriter(_jrFile, false, Encoding.Default); }
                    catch (Exception ex)
                    {
                        SLibX.TraceMod(DebugLevel.Notify, "Journal", "Ошибка создания файла событий: " + ex.Message);
                        _thread.RaiseCallbackAsync(new JournalStatus(-1, "Ошибка создания файла событий: " + ex.Message));
                        return false;
                    }
                    // Each line reaches the file as soon as it is written, so lines written before
                    // a stop or failure stay in the file.
                    _jrWriter.AutoFlush = true;
                }
                // Makes the next JournalLoad start from index 0 and query the device for the start
                // address again.
                ThrResetJournalLoad();
            }
            return true;
        }
        /// <summary>
        /// Закрыть файл журнала
        /// </summary>
        public void JournalWriterClose()
        {
            // With no open writer nothing happens, so repeated calls are harmless.
            if (_jrWriter != null)
            {
                _jrWriter.Close();
                _jrWriter = null;
            }
        }
        //--------------------------------------------------------
        private void JrCloseProgress(string strParam = "", bool bSuccess = false)
        {
            SLibX.TraceMod(DebugLevel.Notify, "Journal", "Завершение загрузки событий с результатом: " + strParam);
            if (bSuccess) { _thread.RaiseCallbackAsync(new JournalStatus(100, strParam)); _thread.RaiseCallbackAsync(new JournalStatus(-1, "")); }
            else _thread.RaiseCallbackAsync(new JournalStatus(-1, strParam));
        }
        /// <summary>
        /// Загрузка журнала событий в буфер и запись в файл
        /// </summary>
        /// <returns>true, если успешно</returns>
        public bool JournalLoad()
        {
            // Each call measures its own elapsed time, so a resumed session estimates from the
            // events read in this call only.
            _timeBegin = DateTime.Now;
            // If a previous session already reached the cap, the state is reset and reading starts
            // over from the beginning.
            if (_jrEventProceedFrom >= _jrEventMax)
            {
                SLibX.TraceMod(DebugLevel.Error, "Journal", "JournalLoad - неправильное значение стартового индекса! " + _jrEventProceedFrom + " >= " + _jrEventMax);
                ThrResetJournalLoad();
            }
            // startIndex advances with each chunk, while beginIndex stays fixed so the estimate
            // knows how many events this call has read.
            int startIndex = _jrEventProceedFrom;
            int beginIndex = _jrEventProceedFrom;//для оценки прошедшего времени
            List<JournalLogEvent> log = null;
            // Only a fresh session asks the device where the journal starts and how many events it
            // holds.
            if (_jrEventProceedFrom == 0)
            {
                // The device fills _jrEventFact through the ref argument; failure is detected
                // through _jrError, not through the returned address.
                _jrEventAddress = ThrGetJrEventAddress(_jrEventMax, ref _jrEventFact);
                if (_jrError != "") { JrCloseProgress(_jrError); return false; }
                if (_jrEventFact > _jrEventMax) _jrEventFact = _jrEventMax;
                if (!MirevelDevices.IsSiberia(_devTyp))
                {
                    // On bank 0, when the reported count is above 0 and below the cap, one event
                    // is subtracted: a report of 10 with the default cap gives 9 expected events.
                    if (_jrEventFact > 0 && _jrEventMax > _jrEventFact && _jrBank == 0) _jrEventFact--;
                    // An empty journal is reported as a successful load with a message, and no
                    // data is read.
                    if (_jrEventFact == 0) { JrCloseProgress("Нет событий - список пуст!", true); return true; }
                }
            }
            // Starts at the current address; ThrGetJrEvent overwrites it with the device's next
            // address on every non-null return.
            UInt32 nextAddress = _jrEventAddress;
            double spinCounter = 0;
            while (true)
            {
                // Checked before each chunk, so a stop takes effect between chunks and keeps the
                // events already added.
                if (!_thread.IsRun) { JrCloseProgress("Отмена операции пользователем."); return false; }
                // Any exception while decoding, such as reading past the buffer on a truncated
                // record, becomes a format error that asks for the journal to be cleared.
                try { log = ThrGetJrEvent(_jrEventAddress, ref nextAddress); }
                catch { _jrError = "Ошибка формата данных, требуется очистить журнал событий"; SLibX.TraceMod(DebugLevel.Error, "Journal", _jrError); log = null; }
                // Null comes either from a device read error, with _jrError set inside
                // ThrGetJrEvent, or from the exception above.
                if (log == null) { JrCloseProgress(_jrError); return false; }
                _thread.RaiseCallbackAsync(new JournalStatus(-1, "ОК"));
                // An empty chunk means the journal is exhausted; for Siberia devices the expected
                // count becomes the number actually read.
                if (log.Count == 0)//нет больше записей
                {
                    if (MirevelDevices.IsSiberia(_devTyp)) { _jrEventFact = startIndex; break; }
                    break;
                }
                // Restarts at 1 for each chunk but is added to startIndex, so with startIndex 40
                // the third record of the chunk gets "[0043] ".
                int counter = 1;// порядковый номер на всю сессию считывания журнала
                foreach (JournalLogEvent le in log)
                {
                    le.Counter = "[" + (startIndex + counter).ToString("D4") + "] ";//порядковый номер на всю сессию считывания журнала
                    //<Запись в файл>
                    try
                    {
                        // Writes "counter time - text" or "time - text"; with no open writer the
                        // line is skipped but the record is still kept.
                        if (le.PrependCounter) { if (_jrWriter != null) _jrWriter.WriteLine(le.Counter + le.Time + " - " + le.Text); }
                        else { if (_jrWriter != null) _jrWriter.WriteLine(le.Time + " - " + le.Text); }
                    }
                    catch { JrCloseProgress("Ошибка записи в файл журнала событий"); return false; }
                    //</Запись в файл>
                    counter++;
                }
                // Address and indexes move only after the whole chunk is written, so a write
                // failure returns false with the position still at this chunk.
                _jrEventAddress = nextAddress;
                startIndex += log.Count;
                _jrEventProceedFrom += log.Count;
                _jrEventsList.AddRange(log);
                //<Расчет оставшегося времени>
                if (!MirevelDevices.IsSiberia(_devTyp))
                {
                    TimeSpan ts = DateTime.Now - _timeBegin;
                    int outs = 0;
                    // Seconds per event so far times the events left: 20 s for startIndex 100 with
                    // beginIndex 0 gives about 0.198 s each, and with 600 expected that is 500
                    // left, about 99 s.
                    try { outs = (int)((ts.TotalSeconds / (startIndex - beginIndex + 1)) * (_jrEventFact - startIndex)); }
                    catch { }
                    // Clamps the estimate when startIndex has passed the expected count.
                    if (outs < 0) outs = 0;
                    // Seconds are added to DateTime tick 0 so Minute and Second can be read; 99 s
                    // shows as 1 min and 40 sec, because Second is shown plus one.
                    System.DateTime ndt = new DateTime(0);    //01.01.0001
                    ndt = ndt.AddSeconds(outs);
                    //</Расчет оставшегося времени>
                    double absProgr = (double)startIndex / (double)_jrEventFact * 100;
                    string str = "Событие " + startIndex + "/" + _jrEventFact + "  осталось " + ndt.Minute + "  мин " + (ndt.Second + 1) + "  сек ";
                    _thread.RaiseCallbackAsync(new JournalStatus(absProgr, str));
                    // Keeps reading until the reported count is reached; an empty chunk ends the
                    // loop earlier.
                    if (startIndex < _jrEventFact) continue;
                    break;
                }
                // Siberia devices get no total from the query, so the count follows the events
                // read and progress is shown as a spinner.
                _jrEventFact = startIndex;
                string str1 = "Событие " + startIndex + "...";
                // The spinner value runs 1..100, then wraps to 0 and climbs again.
                spinCounter++; if (spinCounter > 100) spinCounter = 0; _thread.RaiseCallbackAsync(new JournalStatus(spinCounter, str1));
            }
            // Both exits from the loop end here with a success report carrying the final count.
            JrCloseProgress("Загрузка " + _jrEventFact + " событий успешно завершена!", true);
            return true;
        }
        /// <summary>
        /// Стирание событий и сброс переполнения
        /// </summary>
        /// <returns></returns>
        public bool JournalClear()
        {
            // The starting message depends on the bank: bank 0 says events, bank 1 says logs, any
            // other bank gets a generic text.
            if (_jrBank == 0) _thread.RaiseCallbackAsync(new JournalStatus(0, "Очистка событий..."));
            else if (_jrBank == 1) _thread.RaiseCallbackAsync(new JournalStatus(0, "Очистка логов..."));
            else _thread.RaiseCallbackAsync(new JournalStatus(0, "Очистка..."));
            // The bank number is cast to MsrvBankTyp; on failure the device's last error becomes
            // JournalError and a -1 status.
            if (!_device.BankErase(_rs485Adr, (MsrvBankTyp)_jrBank))
            {
                _jrError = _device.LastError.Message;
                JrCloseProgress(_jrError);
                return false;
            }
            JrCloseProgress("Очистка успешно завершена!", true);
            return true;
        }
        /// <summary>
        /// Clears the read position and the collected list; it does not touch the output file.
        /// </summary>
        private void ThrResetJournalLoad()
        {
            _jrEventProceedFrom = 0;
            _jrEventAddress = 0;
            _jrEventFact = 0;
            _jrEventsList.Clear();
        }
        /// <summary>
        /// Returns the start address of bank _jrBank and, through count, the number of events,
        /// asking for at most num; on failure it returns 0 and sets _jrError.
        /// </summary>
        private UInt32 ThrGetJrEventAddress(int num, ref int count)
        {
            UInt32 Address = 0;
            _jrError = "";
            if (!_device.BankReadAddr(_rs485Adr, (MsrvBankTyp)_jrBank, num, ref Address, ref count))
            {
                _jrError = _device.LastError.Message;
                SLibX.TraceMod(DebugLevel.Error, "Journal", "ThrGetJrEventAddress - " + _jrError);
                return 0;
            }
            return Address;
        }
        /// <summary>
        /// Turns the record into a visible error entry of type Unk with the fixed time 01.01.2000
        /// 00:00:00 and the error as text.
        /// </summary>
        private void JournalLogParseError(ref JournalLogEvent le, string err)
        {
            SLibX.TraceMod(DebugLevel.Error, "Journal", err);
            le.Type = Attributes.ToText(JournalRecordType.Unk);
            le.Time = String.Format("{0:D2}.{1:D2}.{2:D4} {3:D2}:{4:D2}:{5:D2}", 01, 01, 2000, 00, 00, 00);
            le.Text = err;
        }
        /// <summary>
        /// Reads one chunk at Address and decodes its records one after another. It returns null on
        /// a device error. On a bad type, a short header, a bad GPS type or a bad data length it
        /// returns the records decoded so far plus one error record, and still sets nextAddress, so
        /// JournalLoad goes on after this chunk.
        /// </summary>
        private List<JournalLogEvent> ThrGetJrEvent(UInt32 Address, ref UInt32 nextAddress)
        {
            List<JournalLogEvent> list = new List<JournalLogEvent>();
            UInt32 nextAddr = 0;
            UInt16 retBuffflen = 0;
            // Chunk size in bytes: 512, or 220 when an RS-485 address is set.
            int maxReadByteEvents = 512;
            if (_rs485Adr > 0) maxReadByteEvents = 220;
            // retBuffflen receives the number of valid bytes, and the decoding loop is bounded by
            // it rather than by the array length.
            byte[] buff = _device.BankReadData(_rs485Adr, (MsrvBankTyp)_jrBank, Address, maxReadByteEvents, ref nextAddr, ref retBuffflen);
            if (buff == null) { _jrError = _device.LastError.Message; SLibX.TraceMod(DebugLevel.Error, "Journal", "Ошибка 1 ThrGetJrEvent - " + _jrError); return null; }
            // A length of 0 yields an empty list, which JournalLoad treats as the end of the
            // journal.
            int buffLength = (int)retBuffflen;
            int offs = 0;
            while (offs < buffLength)
            {
                JournalLogEvent le = new JournalLogEvent();
                le.Gps = "";
                le.PrependCounter = true;//to the end
                int typ = buff[offs];
                int tp = buff[offs];
                // Type bytes outside 0..12 stop decoding of the rest of this chunk.
                if (tp < 0 || tp >= 13) { JournalLogParseError(ref le, "ОШИБКА ЖУРНАЛА: декодирование типа записи, данные повреждены"); nextAddress = nextAddr; list.Add(le); return list; }
                // Each record needs at least its type byte and four packed time bytes.
                if (offs + 5 > buffLength) { JournalLogParseError(ref le, "ОШИБКА ЖУРНАЛА: длина недостаточна, данные повреждены"); nextAddress = nextAddr; list.Add(le); return list; }
                le.Type = Attributes.ToText((JournalRecordType)tp);
                offs++;
                // The time is packed into four bytes t0..t3 with fields crossing byte edges. Year
                // is t0 bits 0-5 plus 2000; month takes t0 bits 6-7 as low bits and t1 bits 0-1 as
                // high bits. With t0=0x58 and t1 bits 0-1 equal to 2, the year is 24+2000=2024 and
                // the month is 1|8=9.
                int year = (buff[offs] & 0x3F) + 2000;
                int month = ((buff[offs] & 0xC0) >> 6) | ((buff[offs + 1] & 0x03) << 2);
                offs++;
                // Day is t1 bits 2-6; the low bit of the hour is t1 bit 7, and t2 bits 0-3 supply
                // the higher four bits.
                int date = (buff[offs] & 0x7C) >> 2;
                int hour = ((buff[offs] & 0x80) >> 7) | ((buff[offs + 1] & 0x0F) << 1);
                offs++;
                // Minute takes t2 bits 4-7 as low bits and t3 bits 0-1 as high bits; second is t3
                // bits 2-7.
                int min = ((buff[offs] & 0xF0) >> 4) | ((buff[offs + 1] & 0x03) << 4);
                offs++;
                int sec = (buff[offs] & 0xFC) >> 2;
                offs++;
                // Formatted as dd.MM.yyyy HH:mm:ss with zero padding.
                le.Time = String.Format("{0:D2}.{1:D2}.{2:D4} {3:D2}:{4:D2}:{5:D2}", date, month, year, hour, min, sec);
                // Plain GPS records are formatted by ThrGpsDataParse with speed conversion turned
                // on.
                if ((JournalRecordType)typ == JournalRecordType.GpsData || (JournalRecordType)typ == JournalRecordType.GpsDataHeight)//Cooordinates
                {
                    le.PrependCounter = false;
                    le.Text = "Координаты GPS,  (" + ThrGpsDataParse(buff, ref offs, true, (JournalRecordType)typ) + ")";
                }
                else if ((JournalRecordType)typ == JournalRecordType.Sys || (JournalRecordType)typ == JournalRecordType.SysBit)//Event
                {
                    // Sys layout after the time: 4-byte id, section byte, 2-byte message id, 4
                    // bytes that are skipped, address byte, device type byte; multi-byte fields
                    // use the host byte order of BitConverter.
                    UInt32 idSPI = BitConverter.ToUInt32(buff, offs); offs += 4;//ID защищенного канала
                    byte section = buff[offs]; offs++;//Номер раздела
                    UInt16 mesId = BitConverter.ToUInt16(buff, offs); offs += 2;//ID сообщения
                    BitConverter.ToUInt32(buff, offs); offs += 4;
                    byte addr = buff[offs]; offs++;//Адрес устройства
                    byte devType = buff[offs]; offs++;//Тип устройства
                    // SysBit inserts a GPS sub-record of its own type byte, four time bytes and a
                    // GPS block before the event id.
                    if ((JournalRecordType)typ == JournalRecordType.SysBit)//спец запись с GPS дополнительной
                    {
                        // Byte value 6 and the GpsData value both select the block without height;
                        // GpsDataHeight selects the block with height, and anything else ends the
                        // chunk with an error record.
                        int typ1 = buff[offs];
                        JournalRecordType trim1 = JournalRecordType.Unk;
                        if (typ1 == 6) trim1 = JournalRecordType.GpsData;
                        else if ((JournalRecordType)typ1 == JournalRecordType.GpsData) trim1 = JournalRecordType.GpsData; // совместимость с новой версией
                        else if ((JournalRecordType)typ1 == JournalRecordType.GpsDataHeight) trim1 = JournalRecordType.GpsDataHeight;
                        else { JournalLogParseError(ref le, "ОШИБКА ЖУРНАЛА: декодирование типа записи Событие с GPS, данные повреждены"); nextAddress = nextAddr; list.Add(le); return list; }
                        offs++;
                        int year1 = (buff[offs] & 0x3F) + 2000;
                        int month1 = ((buff[offs] & 0xC0) >> 6) | ((buff[offs + 1] & 0x03) << 2);
                        offs++;
                        int date1 = (buff[offs] & 0x7C) >> 2;
                        int hour1 = ((buff[offs] & 0x80) >> 7) | ((buff[offs + 1] & 0x0F) << 1);
                        offs++;
                        int min1 = ((buff[offs] & 0xF0) >> 4) | ((buff[offs + 1] & 0x03) << 4);
                        offs++;
                        int sec1 = (buff[offs] & 0xFC) >> 2;
                        offs++;
                        // Speed conversion is off for attached GPS blocks, except on Sibir_100
                        // devices, which always convert.
                        le.Gps = ThrGpsDataParse(buff, ref offs, false, trim1);
                    }
                    // Event header: 2-byte event id, 1-byte data type, 1-byte data length, then
                    // the data itself.
                    UInt16 eventId = BitConverter.ToUInt16(buff, offs); offs += 2;//ID события
                    UInt16 datatyp = buff[offs]; offs++;//Тип данных
                    int datalen = buff[offs]; offs++;//длина данных события
                    // Data running past the valid bytes of the chunk ends decoding with an error
                    // record.
                    if (datalen < 0 || offs + datalen > buffLength) { JournalLogParseError(ref le, "ОШИБКА ЖУРНАЛА: длина данных события " + datalen + ", данные повреждены"); nextAddress = nextAddr; list.Add(le); return list; }
                    string eventString = "";
                    string eventStringData = "";
                    string eventData = "";
                    // The first table entry with a matching id supplies the event name and the
                    // data label.
                    foreach (JournalIDMessage.JournalIDMessageStruct jmes in JournalIDMessage.Ev)
                    {
                        if (eventId == jmes._nEventID) { eventString = jmes._szMessage; eventStringData = jmes._szDataMessage; break; }
                    }
                    // Fallback name and label for ids missing from the table or with empty text.
                    if (eventString == "") eventString = "Событие: " + eventId;
                    if (eventStringData == "") eventStringData = "Данные";
                    // Data is decoded by the declared type; a type without a case leaves eventData
                    // empty.
                    switch ((JournalIDDataType)datatyp)
                    {
                        case JournalIDDataType.MIRAJ_ID_DATA_TYPE_INT:
                            // Zero-length data leaves eventData empty, and the text then ends with
                            // ", ".
                            if (datalen != 0)
                            {
                                if (datalen == 1)
                                {
                                    // A single reset-reason byte is mapped to text; unlisted codes
                                    // are shown as "неизвестна, код N".
                                    if (eventId == 0x307)//307h = 775 - 'WatchDog'
                                    {
                                        switch (buff[offs])
                                        {
                                            case 0: eventData = "переход по адресу 0"; break;
                                            case 1: eventData = "команда Jtag"; break;
                                            case 2: eventData = "аппаратный watchdog"; break;
                                            case 3: eventData = "понижение питания"; break;
                                            case 4: eventData = "кнопка Сброс"; break;
                                            case 5: eventData = "выключение питания"; break;
                                            case 6: eventData = "ядро"; break;
                                            case 7: eventData = "сброс"; break;
                                            case 8: eventData = "удаленная перезагрузка"; break;
                                            case 9: eventData = "спящий режим"; break;
                                            case 10: eventData = "программный watchdog"; break;
                                            default: eventData = "неизвестна, код " + buff[offs]; break;
                                        }
                                    }
                                    else
                                        eventData = buff[offs].ToString();
                                }
                                else if (datalen == 2)
                                {
                                    // The first byte is shown as a number, and the second byte
                                    // selects the reason: 0 user, 1 restart, 2 update.
                                    if (eventId == 0x381 || eventId == 0x380)//381h = 897 - '"Начало загрузки"', 380h = 896 -'"Начало выполнения"'
                                    {
                                        //type->1byte[0-user,1-restart,2-update]
                                        eventData = buff[offs].ToString();
                                        switch (buff[offs + 1])
                                        {
                                            case 0: eventData += ", Причина: пользователь"; break;
                                            case 1: eventData += ", Причина: рестарт"; break;
                                            case 2: eventData += ", Причина: обновить"; break;
                                            default: eventData += ", Причина: неизвестна"; break;
                                        }
                                    }
                                    else if (eventId == 0x3CE)//974 - "Установка результата обновления"
                                    {
                                        // The second byte is a result code converted to text by
                                        // Sbin.ResultToString.
                                        eventData = buff[offs] + ", Результат: " + Sbin.ResultToString((SbinResult)buff[offs + 1]);
                                    }
                                    else
                                    {
                                        // Any other 2-byte value is shown as an unsigned 16-bit
                                        // number.
                                        eventData = BitConverter.ToUInt16(buff, offs).ToString();
                                    }
                                }
                                else if (datalen == 4)
                                    eventData = BitConverter.ToUInt32(buff, offs).ToString();
                                else if (datalen == 8)
                                    eventData = BitConverter.ToUInt64(buff, offs).ToString();
                                else if (datalen == 5)
                                {
                                    // The five bytes are a value, a result code and a three-part
                                    // version: bytes 1,0,2,3,4 give "1, Результат: ..., Версия ПО:
                                    // 2.3.4".
                                    if (eventId == 0x3CE)//974 - "Установка результата обновления"
                                    {
                                        eventData = buff[offs] + ", Результат: " + Sbin.ResultToString((SbinResult)buff[offs + 1]);
                                        eventData = eventData + ", Версия ПО: " + buff[offs + 2] + "." + buff[offs + 3] + "." + buff[offs + 4];
                                    }
                                    else
                                    {
                                        int c = buff[offs] | (buff[offs + 2] << 8) | (buff[offs + 3] << 16) | (buff[offs + 4] << 24);
                                        eventData = c.ToString();
                                    }
                                }
                                else if (datalen == 6 && eventId == 0x3BB)//955 - "Ошибка работы шлейфа"
                                {
                                    eventData = (buff[offs] | (buff[offs + 2] << 8) | (buff[offs + 3] << 16) | (buff[offs + 4] << 24)).ToString();
                                    // The sixth byte is appended as the loop number.
                                    eventData = eventData + ", Шлейф: " + buff[offs + 5];
                                }
                                else { eventData = "'неправильная длина'"; SLibX.TraceMod(DebugLevel.Error, "Journal", "Ошибка 5 ThrGetJrEvent - неправильная длина данных события MIRAJ_ID_DATA_TYPE_INT! " + datalen); }
                            }
                            break;
                        case JournalIDDataType.MIRAJ_ID_DATA_TYPE_FLOAT:
                            if (datalen != 0)
                            {
                                // A 4-byte float shown with two decimals; the decimal separator
                                // follows the current culture.
                                if (datalen == 4)
                                    eventData = BitConverter.ToSingle(buff, offs).ToString("F2");
                                else if (datalen == 6 && (eventId == 0x101 || eventId == 0x102))//101(257)-Напряжения, 102(258)-Температура
                                    eventData = "Канал " + buff[offs + 5] + " = " + BitConverter.ToSingle(buff, offs).ToString("F2");
                                else { eventData = "'неправильная длина'"; SLibX.TraceMod(DebugLevel.Error, "Journal", "Ошибка 6 ThrGetJrEvent - неправильная длина данных события MIRAJ_ID_DATA_TYPE_FLOAT! " + datalen); }
                            }
                            break;
                        case JournalIDDataType.MIRAJ_ID_DATA_TYPE_STRING:
                            // Text up to the first zero byte; control bytes are shown as dots.
                            eventData = ThrBytesToStr(buff, offs, datalen);
                            break;
                        case JournalIDDataType.MIRAJ_ID_DATA_TYPE_FIXEDPOINT:
                            // Little-endian magnitude in thousandths, with the top bit of the last
                            // byte as the sign: bytes 39 30 give 12345 and "12.345", bytes 39 B0
                            // give "-12.345".
                            if (datalen != 0)
                            {
                                long ll = 0;
                                long multiplier = 1;
                                int offsetFix = 0;
                                byte c1 = 0;
                                for (int i = 0; i < datalen; i++)
                                {
                                    c1 = buff[offs + offsetFix];
                                    // The sign bit of the last byte is masked off before that byte
                                    // is added to the magnitude.
                                    if (i + 1 >= datalen) c1 &= 0x7F;
                                    ll += c1 * multiplier;
                                    multiplier *= 256;
                                    offsetFix++;
                                }
                                long v = ll; if ((buff[offs + datalen - 1] & 0x80) != 0) v = v * -1;
                                // The sign is written apart from the unsigned ll, so magnitudes
                                // under 1000 keep it too: -0.5 prints as "-0.500".
                                eventData = String.Format("{0}{1}.{2,-3:D3}", v < 0 ? "-" : "", ll / 1000, ll % 1000);
                            }
                            break;
                        case JournalIDDataType.MIRAJ_ID_DATA_TYPE_INT_HEXFORMAT:
                            // Little-endian bytes shown as hex and padded to an even digit count:
                            // bytes 0A 01 give 0x10A, printed as "010A".
                            if (datalen != 0)
                            {
                                long sum = 0;
                                long multiplier = 1;
                                int offsetHex = 0;
                                for (int i = 0; i < datalen; i++)
                                {
                                    sum += buff[offs + offsetHex] * multiplier;
                                    multiplier *= 256;
                                    offsetHex++;
                                }
                                eventData = sum.ToString("X");
                                if (eventData.Length % 2 != 0) eventData = eventData.Insert(0, "0");
                            }
                            break;
                        case JournalIDDataType.MIRAJ_ID_DATA_TYPE_RESERV:
                            // Only 8-byte data for the listed ids is decoded; anything else leaves
                            // eventData empty.
                            if (datalen == 8)
                            {
                                if (eventId == 0x317 || eventId == 0x318)//791-'Cтарый телефон',792-'Новый телефон'
                                {
                                    // Packed decimal digits, high nibble first, stopping at the
                                    // first nibble above 9, so unused trailing nibbles end the
                                    // number.
                                    for (int i = 0; i < 8; i++)
                                    {
                                        int j1 = buff[offs + i] >> 4;
                                        int j2 = buff[offs + i] & 0x0F;
                                        if (j1 < 0 || j1 >= 10) break;
                                        eventData = eventData + j1;
                                        if (j2 < 0 || j2 >= 10) break;
                                        eventData = eventData + j2;
                                    }
                                    // Numbers of 11 digits get a leading "+"; 10 digits get "+7",
                                    // so "1234567890" becomes "+71234567890".
                                    if (eventData.Length >= 6)
                                    {
                                        if (eventData.Length == 11)
                                            eventData = eventData.Insert(0, "+");
                                        else if (eventData.Length == 10)
                                            eventData = eventData.Insert(0, "+7");
                                    }
                                }
                                else if (eventId == 0x735)//1845-'Пароль RS485'
                                {
                                    for (int i = 0; i < 8; i++)
                                    {
                                        int j1 = buff[offs + i] >> 4;
                                        int j2 = buff[offs + i] & 0x0F;
                                        if (j1 < 0 || j1 >= 10) break;
                                        eventData = eventData + j1;
                                        if (j2 < 0 || j2 >= 10) break;
                                        eventData = eventData + j2;
                                    }
                                    // Clearing the label makes the text read "name: digits" with
                                    // no data label.
                                    eventStringData = "";
                                }
                            }
                            break;
                        // Decoded the same way as the hex type: little-endian sum, hex digits,
                        // even length.
                        case JournalIDDataType.MIRAJ_ID_DATA_TYPE_STRELEC:
                            if (datalen != 0)
                            {
                                long sum = 0;
                                long multiplier = 1;
                                int offsetHex = 0;
                                for (int i = 0; i < datalen; i++)
                                {
                                    sum += buff[offs + offsetHex] * multiplier;
                                    multiplier *= 256;
                                    offsetHex++;
                                }
                                eventData = sum.ToString("X");
                                if (eventData.Length % 2 != 0) eventData = eventData.Insert(0, "0");
                            }
                            break;
                    }
                    // The offset skips the declared length whatever the case above read, so the
                    // next record starts at the right byte.
                    offs += datalen;
                    // With data the text is "name, label: data"; without data it is "name, ".
                    if (eventData != "")
                    {
                        if (eventStringData != "") eventString = eventString + ", " + eventStringData;
                        eventString = eventString + ": " + eventData;
                    }
                    else
                        eventString = eventString + ", ";
                    // Identifying fields from the event header are appended in brackets for every
                    // Sys and SysBit record.
                    le.Text = eventString + " (Код соб.=" + eventId + ",Раздел=" + section + ",Адрес="
                            + addr + ",Тип устр.=" + devType + ",ID сообщ.=" + mesId + ",ID спи=" + idSPI + ")";
                }
                else if ((JournalRecordType)typ == JournalRecordType.Tm)//Telemetry
                {
                    // Telemetry: channel byte and a 4-byte float, printed with six decimals and
                    // always with a dot.
                    int channel = buff[offs]; offs++;//Канал
                    float tm = BitConverter.ToSingle(buff, offs); offs += 4;//Телеметрия
                    le.PrependCounter = false;
                    le.Text = String.Format("Телеметрия, (Канал={0}, Данные={1})", channel, tm.ToString("F6").Replace(',', '.'));
                }
                else if ((JournalRecordType)typ == JournalRecordType.StTm || (JournalRecordType)typ == JournalRecordType.StTmC)//StatisticTelemetry
                {
                    // Statistic telemetry adds a group byte before the channel; StTmC then carries
                    // a GPS sub-record laid out as in SysBit.
                    int groupId = buff[offs]; offs++;//Группа телеметрии
                    int channel = buff[offs]; offs++;//Канал
                    float tm = BitConverter.ToSingle(buff, offs); offs += 4;//Телеметрия
                    le.PrependCounter = false;
                    le.Text = String.Format("Телеметрия, (Группа={0}, Канал={1}, Данные={2})", groupId, channel, tm.ToString("F6").Replace(',', '.'));
                    if ((JournalRecordType)typ == JournalRecordType.StTmC)
                    {
                        int typ1 = buff[offs];
                        JournalRecordType trim1 = JournalRecordType.Unk;
                        if (typ1 == 6) trim1 = JournalRecordType.GpsData;
                        else if ((JournalRecordType)typ1 == JournalRecordType.GpsData) trim1 = JournalRecordType.GpsData; // совместимость с новой версией
                        else if ((JournalRecordType)typ1 == JournalRecordType.GpsDataHeight) trim1 = JournalRecordType.GpsDataHeight;
                        else { JournalLogParseError(ref le, "ОШИБКА ЖУРНАЛА: декодирование типа записи Телеметрия с GPS, данные повреждены"); nextAddress = nextAddr; list.Add(le); return list; }
                        offs++;
                        int year1 = (buff[offs] & 0x3F) + 2000;
                        int month1 = ((buff[offs] & 0xC0) >> 6) | ((buff[offs + 1] & 0x03) << 2);
                        offs++;
                        int date1 = (buff[offs] & 0x7C) >> 2;
                        int hour1 = ((buff[offs] & 0x80) >> 7) | ((buff[offs + 1] & 0x0F) << 1);
                        offs++;
                        int min1 = ((buff[offs] & 0xF0) >> 4) | ((buff[offs + 1] & 0x03) << 4);
                        offs++;
                        int sec1 = (buff[offs] & 0xFC) >> 2;
                        offs++;
                        le.Gps = ThrGpsDataParse(buff, ref offs, false, trim1);
                    }
                }
                else if ((JournalRecordType)typ == JournalRecordType.Log)//Log
                {
                    // Log record: a length byte followed by that many bytes decoded as
                    // Windows-1251 text.
                    int bytesCount = buff[offs]; offs++;
                    le.Text = System.Text.Encoding.GetEncoding(1251).GetString(buff, offs, bytesCount);
                    offs += bytesCount;
                }
                else { offs++; le.Text = "Неподдерживаемое событие!"; SLibX.TraceMod(DebugLevel.Error, "Journal", "Ошибка 4 ThrGetJrEvent - неподдерживаемое событие!"); }
                list.Add(le);
            }
            // The device's next address is handed back only after the whole chunk decoded cleanly.
            nextAddress = nextAddr;
            return list;
        }
        /// <summary>
        /// Reads a GPS block at offs and moves offs past it: status, 4-byte latitude, hemisphere
        /// char, 4-byte longitude, hemisphere char, 2-byte speed, 2-byte course, satellite byte,
        /// plus a 2-byte signed height for GpsDataHeight (16 or 18 bytes).
        /// </summary>
        private string ThrGpsDataParse(byte[] protoIn, ref int offs, bool isConvertSpeed, JournalRecordType typ)
        {
            byte status = protoIn[offs]; offs += 1;//состояние
            UInt32 latitude = BitConverter.ToUInt32(protoIn, offs); offs += 4;//широта
            char ns = (char)protoIn[offs]; offs += 1;//сев. ширина
            UInt32 longitude = BitConverter.ToUInt32(protoIn, offs); offs += 4;//долгота
            char ew = (char)protoIn[offs]; offs += 1;//вост. долгота
            UInt16 speed = BitConverter.ToUInt16(protoIn, offs); offs += 2;//скорость
            UInt16 cource = BitConverter.ToUInt16(protoIn, offs); offs += 2;//курс
            byte satellites = protoIn[offs]; offs += 1;//спутников
            Int16 height = 0;
            if (typ == JournalRecordType.GpsDataHeight)
            {
                height = BitConverter.ToInt16(protoIn, offs); offs += 2;
            }
            // Coordinates are ddmm.mmmm scaled by 10000 and converted to decimal degrees: 55304500
            // gives 5530.45, so 55 degrees plus 30.45/60, which is 55.5075.
            double Lat = latitude / 10000.0; int Lat_d = (int)(Lat / 100.0); double Lat_m = Lat_d + (Lat - Lat_d * 100.0) / 60.0;
            double Lon = longitude / 10000.0; int Lon_d = (int)(Lon / 100.0); double Lon_m = Lon_d + (Lon - Lon_d * 100.0) / 60.0;
            // Speed is stored in hundredths; the 1.852 factor converts knots to km/h.
            double Spd_k = speed; Spd_k /= 100.0;
            double Crs = cource;
            // Sibir_100 always converts speed and stores course in tenths; other devices convert
            // only when isConvertSpeed is set and store course in hundredths.
            if (_devTyp == MirevelDeviceTyp.Sibir_100)
            {
                Spd_k *= 1.852;
                Crs /= 10.0;
            }
            else
            {
                if (isConvertSpeed) Spd_k *= 1.852;
                Crs /= 100.0;
            }
            // Status bit 0 gives valid or invalid and bit 1 gives moving or parked; numbers get
            // six decimals with a dot separator.
            return String.Format("[F: {0}, {1}] Широта={2}, Долгота={3}, Спутников={4}, Скорость={5}, Курс={6}, Высота={7}", (status & 0x01) != 0 ? "Валидн." : "Невалидн.", (status & 0x02) != 0 ? "Движение" : "Стоянка", Lat_m.ToString("F6").Replace(',', '.'), Lon_m.ToString("F6").Replace(',', '.'), (int)satellites, Spd_k.ToString("F6").Replace(',', '.'), Crs.ToString("F6").Replace(',', '.'), height.ToString());
        }
        /// <summary>
        /// Преобразование байтов в строку
        /// </summary>
        private string ThrBytesToStr(byte[] buff, int fromArr, int lengthArr)
        {
            // Stops at the first zero byte and returns the text before it; bytes 1..31 are
            // replaced with '.' in the caller's buffer itself.
            for (int i = fromArr; i < lengthArr + fromArr; i++)
            {
                if (buff[i] == 0)
                {
                    if (i == fromArr) return "";
                    else return Encoding.Default.GetString(buff, fromArr, i - fromArr);
                }
                else if (buff[i] <= 31) buff[i] = (byte)'.';
            }
            // With no zero byte the full length is decoded.
            return Encoding.Default.GetString(buff, fromArr, lengthArr);
        }
    }
}
