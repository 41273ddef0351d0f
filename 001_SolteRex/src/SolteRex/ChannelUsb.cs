/*
 * Runs a USB link over a device handle using overlapped Win32 reads and writes with completion
 * callbacks. OnOpen opens the device and starts a background thread that repeatedly issues
 * ReadFileEx and waits on _readDoneEvent, which ReadFinished or OnClose sets. Each completed read
 * is checked by OnPacket, which strips a two-byte header and raises UsbReceived and, for some
 * traffic types, DataReceived. Outgoing data goes from OnSend through SendPacket, which cuts it
 * into 64-byte reports, to SendRawBuffer, which writes one report at a time and waits for
 * WriteFinished. OnClose clears the run flag, wakes and joins the thread, then cancels I/O and
 * closes the handle.
 */
using System;
using System.IO;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace SolteRex
{
    // ------------------------------------------------------------------------
    public class ChannelUsbEventArgs : EventArgs
    {
        /// <summary>
        /// Traffic is the type byte read from byte 1 of a received packet. Buffer holds only the
        /// payload, without the two header bytes.
        /// </summary>
        public MirevelUsbTraffic Traffic { get; set; }
        public byte[] Buffer { get; set; }

        public ChannelUsbEventArgs(MirevelUsbTraffic traffic, byte[] buffer)
        {
            this.Traffic = traffic;
            this.Buffer = buffer;
        }
    }
    // ------------------------------------------------------------------------
    public class ChannelUsb : LinkBase
    {
        /// <summary>
        /// Size of the single read buffer passed to each ReadFileEx call. Only the bytes actually
        /// transferred are copied out before parsing.
        /// </summary>
        private const int DRIVER_BUF_SIZE = 4096; // Размер драйвера приема. Не меняется
	    /// <summary>
	    /// OnPacket drops any read whose length is not exactly this size. SendPacket writes reports
	    /// of exactly this size: 2 header bytes plus up to 62 payload bytes.
	    /// </summary>
	    private const int DRIVER_PACKET_SIZE = 64; // Размер пакета драйвера приема-передачи. Не меняется

        /// <summary>
        /// Zero means no device is open. The read loop exits on zero, and SendRawBuffer refuses to
        /// write. Both ReadThreadProc and OnClose reset it to zero after closing the device.
        /// </summary>
        private IntPtr _ioHandle;

        private Thread _readThread;
        /// <summary>
        /// Cleared by OnClose to request a stop, or by the read thread itself on a read error. It
        /// is checked at the top of each loop pass and again after each wake-up.
        /// </summary>
        private bool _readThreadRun;
        
        /// <summary>
        /// Set by ReadFinished when a read completes and by OnClose to wake the thread. Because it
        /// is auto-reset, each Set releases a single WaitOne.
        /// </summary>
        private AutoResetEvent _readDoneEvent;
        /// <summary>
        /// Set by WriteFinished when a write completes. SendRawBuffer waits on it with a timeout.
        /// </summary>
        private AutoResetEvent _writeDoneEvent;

        private MirevelUsbTraffic _traffic;

        /// <summary>
        /// Holds the read completion delegate in a field, so the delegate stays referenced while
        /// native reads that may call it are outstanding.
        /// </summary>
        private IOCompletionCallback _readCallback;

        // ---------------------------------------------------------------------
        public MirevelUsbTraffic Traffic
        {
            // Type byte written into every outgoing report by OnSend. The constructor sets it to
            // Bin.
            get { return _traffic; }
            set { _traffic = value; }
        }

        // ---------------------------------------------------------------------
        public event ChannelUsbReceivedEventHandler UsbReceived;

        // ---------------------------------------------------------------------
        public ChannelUsb()
            : base(ModuleTyp.ChannelUsb, "USB")
        {
            // Both events start unsignaled, so the first WaitOne blocks until an I/O completion or
            // OnClose sets it.
            _readDoneEvent = new AutoResetEvent(false);
            _writeDoneEvent = new AutoResetEvent(false);

            _traffic = MirevelUsbTraffic.Bin;


            UsbReceived = null;
        }

        // ---------------------------------------------------------------------
        protected virtual void RaiseUsbReceived(MirevelUsbTraffic traffic, byte[] buffer)
        {
            // With no subscribers the packet is not reported through UsbReceived. DataReceived is
            // still raised below for Bin and Debug.
            if (UsbReceived != null)
            {
                UsbReceived(this, new ChannelUsbEventArgs(traffic, buffer));
            }
        }

        // ---------------------------------------------------------------------
        private void OnPacket(byte[] packet)
        {
            // Packet layout: byte 0 is the payload length plus 2, byte 1 is the traffic type, and
            // bytes 2 onward are the payload. Example: packet[0] = 12 gives size 10, so bytes
            // 2..11 are copied out.
            if (packet.Length == DRIVER_PACKET_SIZE)
            {
                int size = packet[0] - 2;
                // A length byte of 0, 1 or 2 gives a size of zero or less. A length byte above 64
                // gives a size over 62. Either packet is dropped without any event.
                if ((size > 0) && (size <= 62))
                {
                    MirevelUsbTraffic traffic = (MirevelUsbTraffic)packet[1];
                    byte[] buffer = new byte[size];
                    
                    Array.Copy(packet, 2, buffer, 0, size);

                    // UsbReceived fires for every accepted packet, whatever its type. DataReceived
                    // fires only for Bin and Debug traffic, so other types reach UsbReceived
                    // subscribers only.
                    RaiseUsbReceived(traffic, buffer);

                    if (traffic == MirevelUsbTraffic.Bin)
                    {
                        RaiseDataReceived(buffer);
                    }

                    if (traffic == MirevelUsbTraffic.Debug)
                    {
                        RaiseDataReceived(buffer);
                    }
                    
                }
                
            }
        }

        // ---------------------------------------------------------------------
        private unsafe void ReadThreadProc()
        {
            // One buffer is reused for every read. It is cleared and re-pinned at the start of
            // each pass.
            byte[] buffer = new byte[DRIVER_BUF_SIZE];

            ManualResetEvent readDoneEvent = new ManualResetEvent(false);
            _readCallback = ReadFinished;

            while (_readThreadRun)
            {
                // If the handle was closed elsewhere, the loop exits into the shared close path
                // below.
                if (_ioHandle == (IntPtr)0)
                {
                    break;
                }

                Array.Clear(buffer, 0, buffer.Length);

                uint bytesTransferred = 0;
                uint result = 0;

                // fixed pins the buffer for the raw pointer given to ReadFileEx. Pack also
                // receives the buffer, so it stays pinned until Overlapped.Free.
                fixed (byte* lpBuffer = buffer)
                {
                    
                    Overlapped o = new Overlapped(0, 0, readDoneEvent.SafeWaitHandle.DangerousGetHandle(), null);
                    NativeOverlapped* pOverlapped = o.Pack(_readCallback, buffer);

                    uint readOk = WinApi.ReadFileEx(_ioHandle, lpBuffer, buffer.Length, pOverlapped, _readCallback);
                    // If the read cannot even be queued, no I/O is pending. The overlapped can
                    // then be freed at once, and the thread stops.
                    if (readOk == 0)
                    {
                        trace_ERROR("Прерван прием, код " + WinApi.GetLastError().ToString());
                        Overlapped.Free(pOverlapped);
                        _readThreadRun = false;
                        break;
                    }

                    // Blocks until ReadFinished reports completion or OnClose wakes the thread to
                    // stop.
                    _readDoneEvent.WaitOne();
                    

                    if (!_readThreadRun)
                    {
                        // On a stop request, the pending read is cancelled. The loop keeps waiting
                        // while InternalLow still shows the pending status, so Overlapped.Free
                        // does not release memory the driver may still write to.
                        WinApi.CancelIo(_ioHandle);
                        while (pOverlapped->InternalLow == (IntPtr)0x103) // STATUS_PENDING
                        {
                            _readDoneEvent.WaitOne();
                        }
                        Overlapped.Free(pOverlapped);
                        
                        break;
                    }

                    // The last argument 1 asks the call to wait for completion. A result of 1
                    // means success, and bytesTransferred then holds the read length.
                    result = WinApi.GetOverlappedResult(_ioHandle, pOverlapped, out bytesTransferred, 1);
                    // The error code is captured immediately so that the trace call below cannot
                    // change it.
                    int error = WinApi.GetLastError();

                    if (result == 1) // OK
                    {
                        if (bytesTransferred > 0)
                        {
                            // Only the transferred bytes are copied, so OnPacket's length test
                            // sees the real read size. Example: a 64-byte read yields a 64-byte
                            // packet that is accepted.
                            byte[] packet = new byte[bytesTransferred];

                            Array.Copy(buffer, packet, bytesTransferred);
                            OnPacket(packet);
                        }
                    }
                    else
                    {
                        trace_ERROR("Прерван прием, код " + error.ToString());
                        _readThreadRun = false;
                    }

                    Overlapped.Free(pOverlapped);

                } //fixed

            } // while

            // Reached on a normal stop and on a read error alike. The device is closed here if it
            // is still open, then the state becomes Closed and the close is reported.
            if (_ioHandle != (IntPtr)0)
            {
                SolteRex.Hardware.CloseDevice(_ioHandle);
                _ioHandle = (IntPtr)0;
            }

            State = LinkState.Closed;
            NotifyClose(string.Format("Закрыт {0}", this.LinkName));
        }

        // ---------------------------------------------------------------------
        private unsafe void ReadFinished(uint errorCode, uint bytesTransferred, NativeOverlapped* overlapped)
        {
            // The error code and byte count are ignored here. The read loop obtains them
            // afterwards from GetOverlappedResult.
            _readDoneEvent.Set();
        }

        // ---------------------------------------------------------------------
        private unsafe void WriteFinished(uint errorCode, uint bytesTransferred, NativeOverlapped* overlapped)
        {
            _writeDoneEvent.Set();
        }

        // ---------------------------------------------------------------------
        private bool SendPacket(MirevelUsbTraffic traffic, byte[] buffer)
        {
            // Splits data into 62-byte payload chunks. Example: 150 bytes are sent as chunks of
            // 62, 62 and 26, with length bytes 64, 64 and 28. Unused report bytes stay zero
            // because the report is cleared before each chunk.
            byte[] report = new byte[DRIVER_PACKET_SIZE];

            int dataSize = buffer.Length;
            int index = 0;

            // An empty buffer skips the loop and returns true without writing anything.
            while (dataSize > 0)
            {
                Array.Clear(report, 0, report.Length);

                int packetSize = Math.Min(62, dataSize);

                report[0] = (byte)(packetSize + 2);
                report[1] = (byte)traffic;

                Array.Copy(buffer, index, report, 2, packetSize);

                bool sendOk = SendRawBuffer(report);
                // Stops at the first failed chunk and returns false. Chunks sent before it have
                // already been written.
                if (!sendOk)
                {
                    return false;
                }

                index += packetSize;
                dataSize -= packetSize;

            } // while

            return true;
        }

        // ---------------------------------------------------------------------
        private unsafe bool SendRawBuffer(byte[] buffer)
        {
            // Writes exactly one report with WriteFileEx and waits for WriteFinished. On any
            // failure it sets LastError, reports it through NotifyError, and returns false.
            ManualResetEvent writeDoneEvent = new ManualResetEvent(false);
            IOCompletionCallback callback = WriteFinished;

            if (_ioHandle != (IntPtr)0)
            {
                try
                {
                    fixed (byte* lpBuffer = buffer)
                    {
                        Overlapped asyncResult = new Overlapped(0, 0, writeDoneEvent.SafeWaitHandle.DangerousGetHandle(), null);
                        NativeOverlapped* pOverlapped = asyncResult.Pack(callback, buffer);

                        uint sendOk = WinApi.WriteFileEx(_ioHandle, lpBuffer, buffer.Length, pOverlapped, callback);
                        WinApi.Check(sendOk);

                        bool done = false;
                        // Waits up to 5000 ms. On timeout the write is cancelled, and the code
                        // then waits without limit for the completion, so that Overlapped.Free
                        // below runs only after the driver has finished with the buffer.
                        if (!_writeDoneEvent.WaitOne(5000))
                        {
                            WinApi.CancelIo(_ioHandle);
                            _writeDoneEvent.WaitOne();
                            LastError = new ModuleError(ModuleErrorCode.SendError, "Таймаут выполнения записи в файл устройства USB");
                        }
                        else
                        {
                            done = true;
                        }

                        Overlapped.Free(pOverlapped);

                        // Only a completed write returns true. The timeout case falls through to
                        // the common error report.
                        if (done)
                        {
                            return true;
                        }
                    }
                }
                catch (IOException ioe)
                {
                    LastError = new ModuleError(ModuleErrorCode.SendError, ioe.Message);
                }
                catch (Exception e)
                {
                    LastError = new ModuleError(ModuleErrorCode.SendError, e.Message);
                }
            }
            else
            {
                LastError = new ModuleError(ModuleErrorCode.SendError, "Передача в закрытый порт устройства USB");
            }

            // Every failure path in this method ends here, with the message taken from LastError.
            NotifyError(string.Format("Ошибка передачи {0}: {1}", this.LinkName, LastError.Message));
            return false;

        }
        // ---------------------------------------------------------------------
        protected override bool OnOpen()
        {
            try
            {
                // If opening throws, no thread is started. The exception type is mapped to an
                // error code below.
                _ioHandle = Hardware.OpenDevice(LinkName);

                _readThread = new Thread(ReadThreadProc);
                _readThread.Name = LinkName;
                // As a background thread, the reader does not keep the process alive on exit.
                _readThread.IsBackground = true;

                // The flag is set before Start, so the thread's first loop check passes.
                _readThreadRun = true;
                _readThread.Start();

                this.NotifyOpen(string.Format("Открыт {0}", this.LinkName));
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
            catch (Exception e)
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, e.Message);
            }

            NotifyError(string.Format("Ошибка открытия {0}: {1}", this.LinkName, LastError.Message));
            return false;
        }

        // ---------------------------------------------------------------------
        protected override bool OnClose()
        {
            bool result = true;

            // Closing a channel whose reader thread was never started is reported as an error and
            // returns false.
            if (_readThread == null)
            {
                this.NotifyError("Ошибка закрытия канала, поток не запущен!");
                return false;
            }

            int start = Environment.TickCount;

            // The flag is cleared before the event is set, so the woken read thread sees the stop
            // request and cancels its pending read.
            _readThreadRun = false;

            _readDoneEvent.Set();

            // Waits up to 3000 ms for the reader to finish. Otherwise the thread is aborted, and
            // the method returns false.
            if (_readThread.Join(3000))
            {
                int stop = Environment.TickCount;
            }
            else
            {
                int stop = Environment.TickCount - start;
                this.NotifyError("Остановка потока канала " + this.LinkName + " не завершена за " + stop.ToString() + " мс! Прерывание потока...");
                _readThread.Abort();
                result = false;
            }

            _readThread = null;

            // The handle may already be zero if the read thread closed it on its way out.
            if (_ioHandle != (IntPtr)0)
            {
                try
                {
                    WinApi.CancelIo(_ioHandle);
                }
                catch (Exception e1)
                {
                    this.NotifyError("Ошибка остановки ввода вывода канала " + this.LinkName + ": " + e1.Message);
                    result = false;
                }

                try
                {
                    SolteRex.Hardware.CloseDevice(_ioHandle);
                    _ioHandle = (IntPtr)0;
                }
                catch (Exception e2)
                {
                    this.NotifyError("Ошибка закрытия канала " + this.LinkName + ": " + e2.Message);
                    result = false;
                }

            }

            return result;
        }


        // ---------------------------------------------------------------------
        protected override bool OnSend(byte[] buffer)
        {
            
            // Outgoing data always carries the current Traffic value as its type byte.
            return SendPacket(Traffic, buffer);
        } 

    }
}
