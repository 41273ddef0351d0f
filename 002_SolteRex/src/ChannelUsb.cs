using System;
using System.IO;
using System.Threading;

namespace SolteRex
{
    /// <summary>
    /// Аргумент события УСБ
    /// </summary>
    public class ChannelUsbEventArgs : EventArgs
    {
        /// <summary>
        /// Тип трафика
        /// </summary>
        public MirevelUsbTraffic Traffic { get; set; }

        /// <summary>
        /// Данные пакета
        /// </summary>
        public byte[] Buffer { get; set; }

        public ChannelUsbEventArgs(MirevelUsbTraffic traffic, byte[] buffer)
        {
            Traffic = traffic;
            Buffer = buffer;
        }
    }
    /// <summary>
    /// Канал USB, передает и принимает байтный трафик датчиков диагностики через драйвер.
    /// При закрытии закрывает порт драйвера и закрывает канал.
    /// </summary>
    public class ChannelUsb : LinkBase
    {
        /// <summary>
        /// One driver read may return up to 4096 bytes, but only results of exactly 64 bytes are
        /// processed as packets.
        /// </summary>
        private const int DRIVER_BUF_SIZE = 4096;
        private const int DRIVER_PACKET_SIZE = 64;

        private IntPtr _ioHandle;
        private Thread _readThread;
        private bool _readThreadRun;
        private AutoResetEvent _readDoneEvent;
        private AutoResetEvent _writeDoneEvent;
        private IOCompletionCallback _readCallback;

        private MirevelUsbTraffic _traffic;
        /// <summary>
        /// Тип трафика
        /// </summary>
        public MirevelUsbTraffic Traffic
        {
            get { return _traffic; }
            set { _traffic = value; }
        }

        /// <summary>
        /// Событие приема байтов
        /// </summary>
        public event ChannelUsbReceivedEventHandler UsbReceived;

        public ChannelUsb()
            : base(ModuleTyp.ChannelUsb, "USB")
        {
            _readDoneEvent = new AutoResetEvent(false);
            _writeDoneEvent = new AutoResetEvent(false);
            _traffic = MirevelUsbTraffic.Bin;
            UsbReceived = null;
        }

        #region RaiseUsbReceived
        /// <summary>
        /// Выброс события UsbReceived
        /// </summary>
        protected virtual void RaiseUsbReceived(MirevelUsbTraffic traffic, byte[] buffer)
        {
            // Копируем во временную переменную для избежания исключений при обращении к null
            ChannelUsbReceivedEventHandler temp = UsbReceived;
            if (temp != null)
                temp(this, new ChannelUsbEventArgs(traffic, buffer));
        }
        #endregion

        #region OnPacket
        /// <summary>
        /// Принят пакет от драйвера. Это может быть любой пакет. 
        /// В соовтетствии с трафиком поле Traffic, вызвать соответствующее событие.
        /// </summary>
        private void OnPacket(byte[] packet)
        {
            // The frame layout is: byte 0 = data length + 2, byte 1 = traffic type, data from byte
            // 2. For example, byte 0 = 12 carries 10 data bytes.
            if (packet.Length == DRIVER_PACKET_SIZE)
            {
                // Длина пакета
                int dataLength = packet[0] - 2;

                // Пакет верен в диапазоне полного 64 байтного пакета
                if ((dataLength > 0) && (dataLength <= 62))
                {
                    // Тип трафика
                    MirevelUsbTraffic traffic = (MirevelUsbTraffic)packet[1];

                    // Данные пакета
                    byte[] data = new byte[dataLength];
                    // Only 1..62 data bytes are accepted, so byte 0 must be 3..64. Any other value
                    // drops the frame. Bin and Text frames also go to DataReceived, while other
                    // traffic types go only to UsbReceived.
                    Array.Copy(packet, 2, data, 0, dataLength);

                    // Вызов события принятого пакета
                    RaiseUsbReceived(traffic, data);

                    // Вызов события принятого байта
                    if (traffic == MirevelUsbTraffic.Bin)
                        RaiseDataReceived(data);

                    // Вызов события принятого байта
                    if (traffic == MirevelUsbTraffic.Text)
                        RaiseDataReceived(data);
                }
            }
        }
        #endregion

        #region ReadThreadProc
        /// <summary>
        /// Процедура потока чтения канала.
        /// </summary>
        private unsafe void ReadThreadProc()
        {
            // The read buffer is reused for every read and cleared before each one.
            byte[] ReadBuffer = new byte[DRIVER_BUF_SIZE];
            ManualResetEvent doneEvent = new ManualResetEvent(false);

            // The callback is kept in a field so the delegate stays referenced while the native
            // read is pending.
            _readCallback = ReadFinished;

            while (_readThreadRun)
            {
                if (_ioHandle == IntPtr.Zero)
                {
                    // Порт устройства закрыт
                    break;
                }

                Array.Clear(ReadBuffer, 0, ReadBuffer.Length);
                fixed (byte* bptr = ReadBuffer)
                {
                    uint readed;

                    System.Threading.Overlapped StartOverlaped =
                    new Overlapped(0, 0, doneEvent.SafeWaitHandle.DangerousGetHandle(), null);
                    // Pack pins ReadBuffer for the native read. Each Pack is matched by
                    // Overlapped.Free on every path out of this block.
                    NativeOverlapped* intOverlapped =
                       StartOverlaped.Pack(_readCallback, ReadBuffer);

                    if (WinApi.ReadFileEx(_ioHandle, bptr, ReadBuffer.Length, intOverlapped, _readCallback) == 0)
                    {
                        trace_ERROR("Прерван прием, код " + WinApi.GetLastError().ToString());
                        System.Threading.Overlapped.Free(intOverlapped);
                        _readThreadRun = false;
                        break;
                    }

                    // ожидание конца ввода
                    _readDoneEvent.WaitOne();

                    // _readDoneEvent is set either by ReadFinished or by OnClose. The run flag
                    // tells the two apart, and OnClose clears it before setting the event.
                    if (!_readThreadRun)
                    {
                        WinApi.CancelIo(_ioHandle);
                        // The cancelled read must complete before its overlapped is released.
                        // While it is pending, ReadFinished has not run yet and will set the event.
                        if (intOverlapped->InternalLow == (IntPtr)0x103)
                            _readDoneEvent.WaitOne();
                        System.Threading.Overlapped.Free(intOverlapped);
                        break;
                    }

                    uint ret = WinApi.GetOverlappedResult(_ioHandle, intOverlapped, &readed, 1);
                    // The error code is read straight after the call, before other calls can
                    // change it.
                    int error = WinApi.GetLastError();
                    if (ret == 1) // прочитали пакет
                    {
                        // пустые ридления отсекаем
                        if (readed > 0)
                        {
                            // копируем прочитанные данные
                            byte[] packet = new byte[readed];
                            // Only the bytes actually read are copied, so the 64-byte length check
                            // in OnPacket applies to the real transfer size.
                            Array.Copy((Array)ReadBuffer, (Array)packet, (long)readed);
                            // Вызов обработки принятого пакета
                            OnPacket(packet);
                        }
                    }
                    else  // какайто ошибка, прекращаем читать
                    {
                        trace_ERROR("Прерван прием, код " + error.ToString());
                        // A failed read ends the thread, which then closes the device and reports
                        // the link as closed.
                        _readThreadRun = false;
                    }
                    System.Threading.Overlapped.Free(intOverlapped);
                }
            }
            // The thread closes the device itself when it exits. OnClose closes the handle only if
            // it is still open.
            if (_ioHandle != IntPtr.Zero)
            {
                Hardware.CloseDevice(_ioHandle);
                _ioHandle = IntPtr.Zero;
            }
            State = LinkState.Closed;
            NotifyClose(String.Format("Закрыт {0}", LinkName));
        }

        private unsafe void ReadFinished(uint errorCode, uint bytesTransferred, System.Threading.NativeOverlapped* overlapped)
        {
            _readDoneEvent.Set();
        }

        private unsafe void WriteFinished(uint errorCode, uint bytesTransferred, System.Threading.NativeOverlapped* overlapped)
        {
            _writeDoneEvent.Set();
        }

        /// <summary>
        /// Передать пакет драйверу. Разбить пакет на фреймы размером 62 байта, для каждого фрейма
        /// сформировать фрейм 64 байт с заголовком аналогичным заголовку пакета для 64 байтного 
        /// входного потока и передать.
        /// </summary>
        private bool SendPacket(MirevelUsbTraffic traffic, byte[] buffer)
        {
            // Data is split into 62-byte chunks, each sent as a full 64-byte frame. For example,
            // 150 bytes become frames with byte 0 = 64, 64, 28. An empty buffer sends nothing and
            // returns true.
            byte[] outBuffer = new byte[DRIVER_PACKET_SIZE];

            // Общая длина пакета
            int len = buffer.Length;

            // Позиция начала блока копируемого из источника
            int startPos = 0;

            // Длина блока копируемого из источника
            int blockLength = 0;

            // Выдавать цикл пока есть данные для вывода
            while (len > 0)
            {
                // Очистить буфер вывода
                Array.Clear(outBuffer, 0, outBuffer.Length);

                // Вычислить длину куска
                blockLength = Math.Min(62, len);

                // Указать в пакете длину пакета
                outBuffer[0] = (byte)(blockLength + 2);

                // Указать тип трафика
                outBuffer[1] = (byte)traffic;

                // Скопировать соотвествующий кусок в выводной буфер
                Array.Copy(buffer, startPos, outBuffer, 2, blockLength);

                // Вывести кусок
                if (!SendRawBuffer(outBuffer))
                {
                    // Frames sent before the failing one have already gone to the driver.
                    return false;
                }

                // Передвинуться по входному буферу
                startPos += blockLength;

                // Уменьшить оставшуюся длину
                len -= blockLength;
            }

            // Every frame is 64 bytes, with the unused tail zeroed by Array.Clear.
            return true;
        }

        /// <summary>
        /// Передать буфер драйверу. Это может быть пакет Write для передачи данных в порт устройства
        /// Необходимо дождаться окончания операции Write
        /// </summary>
        private unsafe bool SendRawBuffer(byte[] buffer)
        {
            ManualResetEvent doneEvent = new ManualResetEvent(false);
            IOCompletionCallback writeCallback = WriteFinished;
            if (_ioHandle != IntPtr.Zero)
            {
                try  //  записываем пакет в драйвер устройства
                {
                    fixed (byte* bptr = buffer)
                    {
                        System.Threading.Overlapped StartWriteOverlaped =
                        new Overlapped(0, 0, doneEvent.SafeWaitHandle.DangerousGetHandle(), null);

                        NativeOverlapped* intOverlapped =
                           StartWriteOverlaped.Pack(writeCallback, buffer);

                        WinApi.Check(WinApi.WriteFileEx(_ioHandle, bptr, buffer.Length, intOverlapped, writeCallback));

                        bool bok = false;
                        // The write waits up to 5 s for WriteFinished. On timeout the pending I/O
                        // is cancelled and SendError is recorded.
                        if (!_writeDoneEvent.WaitOne(5000))
                        {
                            WinApi.CancelIo(_ioHandle);
                            // Wait for the cancelled write to complete; this also consumes its signal.
                            _writeDoneEvent.WaitOne();
                            LastError = new ModuleError(ModuleErrorCode.SendError,
                                "Таймаут выполнения записи в файл устройства USB");
                        }
                        else bok = true;

                        // Pack pinned the buffer, so Free is called on both the success and the
                        // timeout path.
                        Overlapped.Free(intOverlapped);

                        if (bok) return true;
                    }
                }
                catch (IOException exc)
                {
                    LastError = new ModuleError(ModuleErrorCode.SendError, exc.Message);
                }
                catch (Exception exc)
                {
                    LastError = new ModuleError(ModuleErrorCode.SendError, exc.Message);
                }
            }
            else
            {
                LastError = new ModuleError(ModuleErrorCode.SendError, "Передача в закрытый порт устройства USB");
            }
            // Every failure path reaches this point, so each failed write is reported through
            // NotifyError.
            NotifyError(String.Format("Ошибка передачи {0}: {1}", LinkName, LastError.Message));

            return false;
        }
        #endregion

        /// <summary>
        /// Открыть канал связи с драйвером
        /// </summary>
        protected override bool OnOpen()
        {
            try
            {
                // The device is opened by LinkName. Open errors are mapped to AccessDenied,
                // WrongPortName or Exception below.
                _ioHandle = Hardware.OpenDevice(LinkName);
                _readThread = new Thread(ReadThreadProc);
                _readThread.Name = LinkName;
                // As a background thread, the reader does not keep the process alive.
                _readThread.IsBackground = true;
                // The run flag is set before Start. Otherwise the thread could see it false and
                // exit at once.
                _readThreadRun = true;
                _readThread.Start();
                NotifyOpen(String.Format("Открыт {0}", LinkName));
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                LastError = new ModuleError(ModuleErrorCode.AccessDenied);
            }
            catch (FileNotFoundException)
            {
                LastError = new ModuleError(ModuleErrorCode.WrongPortName);
            }
            catch (Exception exc)
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, exc.Message);
            }
            NotifyError(String.Format("Ошибка открытия {0}: {1}", LinkName, LastError.Message));
            return false;
        }

        /// <summary>
        /// Закрыть канал связи
        /// </summary>
        protected override bool OnClose()
        {
            bool res = true;

            // поток не создавался
            if (_readThread == null)
            {
                NotifyError("Ошибка закрытия канала, поток не запущен!");
                return false;
            }

            // Закрыть
            int tick = System.Environment.TickCount;
            // The flag is cleared before the event is set, so the woken thread sees the stop
            // request and cancels its read.
            _readThreadRun = false;
            _readDoneEvent.Set();

            // The reader gets 3 s to stop before it is aborted. The elapsed time is taken from
            // TickCount.
            if (!_readThread.Join(3000))
            {
                int exitTicks = System.Environment.TickCount - tick;
                NotifyError("Остановка потока канала " + LinkName + " не завершена за " + exitTicks.ToString() + " мс! Прерывание потока...");
                _readThread.Abort();
                res = false;
            }
            // The thread is dropped even after Abort, so a second OnClose reports that no thread
            // is running.
            _readThread = null;

            if (_ioHandle != IntPtr.Zero)
            {
                // Отменить ввод-вывод
                try
                {
                    WinApi.CancelIo(_ioHandle);
                }
                catch (Exception exc)
                {
                    NotifyError("Ошибка остановки ввода вывода канала " + LinkName + ": " + exc.Message);
                    res = false;
                }

                // Закрыть
                try
                {
                    Hardware.CloseDevice(_ioHandle);
                    _ioHandle = IntPtr.Zero;
                }
                catch (Exception exc)
                {
                    NotifyError("Ошибка закрытия канала " + LinkName + ": " + exc.Message);
                    res = false;
                }
            }
            return res;
        }

        /// <summary>
        /// Передать пакет в драйвер
        /// </summary>
        protected override bool OnSend(byte[] buffer)
        {
            return SendPacket(Traffic, buffer);
        }
    }
}
