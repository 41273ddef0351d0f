using System.Text;
using System.Threading;


namespace SolteRex
{
	/// <summary>
	/// Base of the channels (TCP, USB, serial, modem) and of the protocols over them: open, close
	/// and send through the abstract OnOpen/OnClose/OnSend, received bytes raised as
	/// DataReceived.
	/// </summary>
	public abstract class LinkBase : ModuleBase
	{
		/// <summary>
		/// Byte positions in the data of a command answer: address, command, result, then the
		/// answer's own data.
		/// </summary>
		public enum Answer
		{
			Adr = 0,
			CmdAux = 1,
			Result = 2,
			DataBegin = 3
		}

		/// <summary>
		/// Byte positions in the data of a command.
		/// </summary>
		public enum Command
		{
			Adr = 0,
			CmdAux = 1
		}

		/// <summary>
		/// The data of a time answer is longer than Max bytes.
		/// </summary>
		public enum CmdTime
		{
			Max = 5
		}


		public event ModuleDataReceivedEventHandler DataReceived;


		public LinkState State { get; protected set; }

		public string LinkName { get; set; }

		/// <summary>
		/// Set by the caller to break off an open or a wait (the thread's stop event).
		/// </summary>
		public ManualResetEvent EventInterrupt { get; set; }

		/// <summary>
		/// Suppresses the byte dumps of the traffic in the log.
		/// </summary>
		public bool IsDumpSupressed { get; set; }

		/// <summary>
		/// The link is the answering side (a panel), not the program.
		/// </summary>
		public bool Server { get; set; }


		protected LinkBase(ModuleTyp modTyp, string modName) : base(modTyp, modName)
		{
			State = LinkState.Closed;
			LinkName = modName;
		}


		protected abstract bool OnOpen();

		protected abstract bool OnClose();

		protected abstract bool OnSend(byte[] buffer);


		/// <summary>
		/// An open link stays open and gives true.
		/// </summary>
		public bool Open()
		{
			if (State == LinkState.Opened)
			{
				return true;
			}

			State = LinkState.Opening;

			if (OnOpen())
			{
				State = LinkState.Opened;
				return true;
			}

			State = LinkState.Closed;
			return false;
		}


		public bool Close()
		{
			if (State == LinkState.Closed)
			{
				return true;
			}

			State = LinkState.Closing;
			bool result = OnClose();
			State = LinkState.Closed;
			return result;
		}


		public bool SendBytes(byte[] buffer)
		{
			if (buffer == null)
			{
				LastError = new ModuleError(ModuleErrorCode.BufferIsNull);
				return false;
			}

			if (State == LinkState.Closed)
			{
				LastError = new ModuleError(ModuleErrorCode.SendToClosed);
				trace_ERROR(LastError.Message);
				return false;
			}

			return OnSend(buffer);
		}


		/// <summary>
		/// The text in the default code page (AT commands to a modem).
		/// </summary>
		public bool SendString(string text)
		{
			return SendBytes(Encoding.Default.GetBytes(text));
		}


		/// <summary>
		/// Sends a subpacket and waits for its answer; the protocols override it. A link that
		/// carries no packets has none.
		/// </summary>
		public virtual byte[] SendPacketGetAnswer(MsrvSubpacket subPacket, byte cmdAdr, int cmdNumber, byte[] cmdData, int timeoutMsOverride = 0)
		{
			LastError = new ModuleError(ModuleErrorCode.WrongParam, "Канал " + LinkName + " не передает пакеты");
			return null;
		}


		protected void RaiseDataReceived(byte[] buffer)
		{
			DataReceived?.Invoke(this, buffer);
		}


		/// <summary>
		/// The link's own receiver, called with received bytes before DataReceived is raised.
		/// </summary>
		protected virtual void NotifyReceived(byte[] buffer)
		{
		}


		protected void NotifyOpen(string text)
		{
			trace_NOTIFY(text);
		}


		protected void NotifyClose(string text)
		{
			trace_NOTIFY(text);
		}


		protected void NotifyError(string text)
		{
			trace_ERROR(text);
		}
	}
}
