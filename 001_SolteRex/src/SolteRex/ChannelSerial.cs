/*
 * Opens a serial port with the set name and speed and fixed 8-N-1 framing, and hands every block
 * of bytes the port receives to RaiseDataReceived. OnOpen, OnClose and OnSend override hooks of
 * LinkBase. Each failure is stored in LastError as a ModuleError and traced, and the hook returns
 * false instead of throwing. PortName and Baudrate are copied to the port only in OnOpen, so
 * changing them while the port is open takes effect on the next open.
 */
using System;
using System.IO.Ports;


namespace SolteRex
{
	/// <summary>
	/// A COM port (RS-232, RS-485, or the port of a GSM modem): 8 data bits, no parity, one stop
	/// bit. Received bytes are raised as DataReceived.
	/// </summary>
	public class ChannelSerial : LinkBase
	{
		/// <summary>
		/// One port object serves the channel for its whole life, and its DataReceived handler is
		/// attached once here, so the port can be closed and reopened without subscribing again.
		/// </summary>
		private readonly SerialPort _serialPort;


		public string PortName { get; set; }

		public int Baudrate { get; set; }

		/// <summary>
		/// The port itself, for its control lines (RTS drives the RS-485 transmitter, DTR the
		/// modem).
		/// </summary>
		public SerialPort SerialPort
		{
			get { return _serialPort; }
		}


		/// <summary>
		/// Until they are set, the port is COM1 at 9600 baud.
		/// </summary>
		public ChannelSerial() : base(ModuleTyp.ChannelSerial, "COM")
		{
			_serialPort = new SerialPort();
			_serialPort.DataReceived += SerialPort_DataReceived;
			PortName = "COM1";
			Baudrate = 9600;
		}


		protected override bool OnOpen()
		{
			// The specific exceptions must be caught before Exception, or they would never get
			// their own error codes. LinkName is set only after a successful Open.
			try
			{
				_serialPort.PortName = PortName;
				_serialPort.BaudRate = Baudrate;
				_serialPort.DataBits = 8;
				_serialPort.Parity = Parity.None;
				_serialPort.StopBits = StopBits.One;
				_serialPort.Open();
				LinkName = PortName;
				return true;
			}
			catch (UnauthorizedAccessException)
			{
				LastError = new ModuleError(ModuleErrorCode.AccessDenied);
			}
			catch (ArgumentException)
			{
				LastError = new ModuleError(ModuleErrorCode.WrongPortName);
			}
			catch (Exception exc)
			{
				LastError = new ModuleError(ModuleErrorCode.PortNotPresent, "Порт " + PortName + " не открыт: " + exc.Message);
			}

			// Every catch above reaches this line with LastError already set.
			trace_ERROR(LastError.Message);
			return false;
		}


		protected override bool OnClose()
		{
			try
			{
				_serialPort.Close();
				return true;
			}
			catch (Exception exc)
			{
				LastError = new ModuleError(ModuleErrorCode.Exception, exc.Message);
				trace_ERROR("Ошибка закрытия порта " + PortName + ": " + exc.Message);
				return false;
			}
		}


		/// <summary>
		/// A write that throws, for example because the port is closed, becomes a SendError and
		/// returns false.
		/// </summary>
		protected override bool OnSend(byte[] buffer)
		{
			try
			{
				_serialPort.Write(buffer, 0, buffer.Length);

				if (!IsDumpSupressed)
				{
					trace_DUMP(DebugLevel.Out, "Передано в " + PortName, buffer);
				}

				return true;
			}
			catch (Exception exc)
			{
				LastError = new ModuleError(ModuleErrorCode.SendError, exc.Message);
				trace_ERROR("Ошибка передачи в " + PortName + ": " + exc.Message);
				return false;
			}
		}


		/// <summary>
		/// SerialPort raises this event on a thread of its own. Errors are only traced here, and no
		/// DataReceived is raised for them.
		/// </summary>
		private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
		{
			try
			{
				int count = _serialPort.BytesToRead;

				// When the event finds nothing waiting, it returns without raising an empty block.
				if (count <= 0)
				{
					return;
				}

				var buffer = new byte[count];
				count = _serialPort.Read(buffer, 0, count);
				// Read may return fewer bytes than BytesToRead reported. If 12 were reported and
				// 10 read, the buffer is cut to 10, so listeners get only bytes that were actually
				// read.
				Array.Resize(ref buffer, count);

				if (!IsDumpSupressed)
				{
					trace_DUMP(DebugLevel.In, "Принято из " + PortName, buffer);
				}

				RaiseDataReceived(buffer);
			}
			catch (Exception exc)
			{
				trace_ERROR("Ошибка чтения из " + PortName + ": " + exc.Message);
			}
		}
	}
}
