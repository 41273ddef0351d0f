// Stand-in for a Mirevel panel: the panel is a device, not rebuilt. It answers the program's Msrv
// link on 127.0.0.1 with the program's own packet, CRC and key classes, from the state it keeps in
// memory and from what it was sent.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SolteRex;


namespace MirevelDevice
{
	/// <summary>
	/// A panel of one type and serial on a TCP port. It takes the authorisation and the time
	/// synchronisation as ProtoMsrv.OnOpen sends them, and the commands of MirevelDeviceConnect:
	/// version, remote restart, guard and relays. Each connection is served by a thread of its own.
	/// </summary>
	public partial class MirevelDeviceStub
	{
		public const int PORT_DEFAULT = 6101;			// ChannelTcp default
		public const string PASS_DEFAULT = "11111";		// MirevelDeviceConnect default
		public const int RAZDEL_COUNT = 8;
		public const int RELE_COUNT = 8;
		public const int FLASH_SIZE = 0x10000;			// the largest firmware image it takes

		private readonly object _lock = new object();
		private readonly List<Session> _sessions = new List<Session>();
		private TcpListener _listener;
		private Thread _acceptThread;

		private TimeSpan _clockOffset;


		public MirevelDeviceTyp Typ { get; private set; }

		public uint Serial { get; private set; }

		/// <summary>
		/// What the panel answers to a version read.
		/// </summary>
		public MirevelDeviceVersion Version { get; private set; }

		public string Pass { get; private set; }

		public int Port { get; private set; }

		public bool[] Guard { get; private set; }

		public bool[] Rele { get; private set; }

		public int RestartCount { get; private set; }

		/// <summary>
		/// The panel's clock: set by every time synchronisation.
		/// </summary>
		public DateTime Now
		{
			get { lock (_lock) { return DateTime.Now + _clockOffset; } }
		}

		/// <summary>
		/// The next command answer leaves only in part, then the panel drops the line.
		/// </summary>
		public bool BreakOffNextAnswer { get; set; }


		public MirevelDeviceStub(MirevelDeviceTyp typ, uint serial, MirevelDeviceVersion version = null, string pass = PASS_DEFAULT)
		{
			Typ = typ;
			Serial = serial;
			Version = version ?? new MirevelDeviceVersion(1, 0, 0, 0, 0, 0, 0);
			Version.Typ = typ;
			Version.Serial = serial;
			Pass = pass;

			Guard = new bool[RAZDEL_COUNT];
			Rele = new bool[RELE_COUNT];
		}


		/// <summary>
		/// Listens on 127.0.0.1; port 0 takes a free one (see Port).
		/// </summary>
		public void Start(int port = PORT_DEFAULT)
		{
			_listener = new TcpListener(IPAddress.Loopback, port);
			_listener.Start();
			Port = ((IPEndPoint)_listener.LocalEndpoint).Port;

			_acceptThread = new Thread(AcceptLoop);
			_acceptThread.IsBackground = true;
			_acceptThread.Start();
		}


		public void Stop()
		{
			if (_listener != null)
			{
				_listener.Stop();
				_acceptThread.Join(1000);
				_listener = null;
			}

			Session[] sessions;
			lock (_lock)
			{
				sessions = _sessions.ToArray();
			}

			foreach (Session session in sessions)
			{
				session.Link.Close();
				session.Thread.Join(1000);
			}
		}


		/// <summary>
		/// Sets the panel's clock, as a panel that has drifted or lost its time.
		/// </summary>
		public void SetClock(DateTime time)
		{
			lock (_lock)
			{
				_clockOffset = time - DateTime.Now;
			}
		}


		private void AcceptLoop()
		{
			try
			{
				for (; ; )
				{
					StartSession(_listener.AcceptSocket());
				}
			}
			catch (SocketException)
			{
				// Stop
			}
			catch (ObjectDisposedException)
			{
				// Stop
			}
		}


		/// <summary>
		/// Takes the packets out of the byte stream as ProtoMsrv.Receive does: the signature
		/// "MSRV", then the length (which counts itself) and the rest of the packet.
		/// </summary>
		private void Serve(Session session)
		{
			List<byte> stream = new List<byte>();
			byte[] buffer = new byte[ProtoMsrv.MSRV_BUF_SIZE];

			try
			{
				int n;
				while (session.Link.State == LinkState.Opened && (n = session.Link.Socket.Receive(buffer)) > 0)
				{
					for (int i = 0; i < n; i++)
					{
						stream.Add(buffer[i]);
					}

					byte[] packet;
					while ((packet = TakePacket(stream)) != null)
					{
						OnPacket(session, packet);
					}

					if (session.IsRestart)
					{
						break;
					}
				}
			}
			catch (SocketException)
			{
			}
			catch (ObjectDisposedException)
			{
			}

			session.Link.Close();

			lock (_lock)
			{
				_sessions.Remove(session);
			}
		}


		private static byte[] TakePacket(List<byte> stream)
		{
			for (; ; )
			{
				int sign = IndexOfSign(stream);
				if (sign < 0)
				{
					// Keep a possible start of the signature
					stream.RemoveRange(0, Math.Max(0, stream.Count - (ProtoMsrv.MSRV_SIGN_LEN - 1)));
					return null;
				}

				stream.RemoveRange(0, sign);
				if (stream.Count < ProtoMsrv.MSRV_SIGN_LEN + 2)
				{
					return null;
				}

				int len = stream[ProtoMsrv.MSRV_SIGN_LEN] | (stream[ProtoMsrv.MSRV_SIGN_LEN + 1] << 8);
				if (len < ProtoMsrv.MSRV_HLEN + 5 || len > ProtoMsrv.MSRV_BUF_SIZE)
				{
					// Not a packet: look for the next signature
					stream.RemoveAt(0);
					continue;
				}

				if (stream.Count < ProtoMsrv.MSRV_SIGN_LEN + len)
				{
					return null;
				}

				byte[] packet = stream.GetRange(ProtoMsrv.MSRV_SIGN_LEN, len).ToArray();
				stream.RemoveRange(0, ProtoMsrv.MSRV_SIGN_LEN + len);
				return packet;
			}
		}


		private static int IndexOfSign(List<byte> stream)
		{
			for (int i = 0; i + ProtoMsrv.MSRV_SIGN_LEN <= stream.Count; i++)
			{
				bool found = true;
				for (int j = 0; j < ProtoMsrv.MSRV_SIGN_LEN; j++)
				{
					if (stream[i + j] != (byte)ProtoMsrv.MSRV_SIGN[j])
					{
						found = false;
						break;
					}
				}

				if (found)
				{
					return i;
				}
			}

			return -1;
		}


		/// <summary>
		/// Decodes as ProtoMsrv.OnPacket does: with the session key, else with the password key,
		/// which only an authorisation may use. A packet that fails both is ignored.
		/// </summary>
		private void OnPacket(Session session, byte[] buffer)
		{
			MsrvPacket packet = new MsrvPacket();

			if (session.IsAuth == false || session.Proto.CheckPacket(buffer, session.Key, ref packet) != ProtoError.Ok)
			{
				// The key of SendAuthReq: the password, and for versions after 1.1 the panel's id
				uint key2;
				if ((MsrvVersion)buffer[2] == MsrvVersion.Ver_11)
				{
					key2 = session.Proto.GetKey2(Pass, 0);
				}
				else
				{
					key2 = session.Proto.GetKey2(Pass, Serial);
				}

				if (session.Proto.CheckPacket(buffer, key2, ref packet) != ProtoError.Ok || packet.Sp != MsrvSubpacket.Auth)
				{
					return;
				}
			}

			if (packet.Typ != MsrvTyp.Req)
			{
				return;
			}

			byte[] answer;
			switch (packet.Sp)
			{
			case MsrvSubpacket.Auth:
				if (packet.Data.Length < 4)
				{
					return;
				}

				// The session key comes with the request; the answer is sealed with it
				session.Key = Mem.GetByte32(packet.Data, 0, Endianess.Little);
				session.IsAuth = true;
				answer = new byte[4];
				Mem.PutByte32(answer, 0, Rand.Get(), Endianess.Little);
				break;

			case MsrvSubpacket.Sync:
				if (packet.Data.Length < 4)
				{
					return;
				}

				SetClock(Mem.GetByte32(packet.Data, 0, Endianess.Little));
				answer = new byte[4];
				Mem.PutByte32(answer, 0, TimePacked.FromDateTime(Now).Data32, Endianess.Little);
				break;

			case MsrvSubpacket.Test:
				answer = null;
				break;

			case MsrvSubpacket.Mftp:
				answer = OnMftp(packet.Data);
				break;

			case MsrvSubpacket.Command:
				answer = OnCommand(session, packet.Data);
				if (answer == null)
				{
					return;
				}

				if (BreakOffNextAnswer)
				{
					BreakOffNextAnswer = false;
					session.Link.BreakOff = true;
				}
				break;

			default:
				return;
			}

			session.Proto.SendPacket(packet.Ver, MsrvTyp.Ack, packet.SourceId, Serial, session.Key, packet.Sp, answer);
		}


		private void SetClock(uint time32)
		{
			try
			{
				SetClock(TimePacked.ToDateTime(time32));
			}
			catch (ArgumentOutOfRangeException)
			{
				// Not a date: the clock stays
			}
		}


		/// <summary>
		/// A command is [address, code, data] or, to a numbered device with a code above 127,
		/// [address, 127, code, data]; the answer repeats the head and adds the result, then the
		/// answer's data when the result is Ok. The panel itself is address 0.
		/// </summary>
		private byte[] OnCommand(Session session, byte[] data)
		{
			if (data.Length < 2)
			{
				return null;
			}

			int adr = data[0];
			int code = data[1];
			int index = 2;
			bool numbered = false;
			if (adr > 0 && code == 127 && data.Length > 2)
			{
				code = data[2];
				index = 3;
				numbered = true;
			}

			byte[] request = Mem.Clone(data, index, data.Length - index);
			byte[] answer = null;
			MsrvCommandResult result;
			if (adr != 0)
			{
				result = MsrvCommandResult.DestAdrWrong;
			}
			else
			{
				lock (_lock)
				{
					result = Execute(session, (MsrvCommandCode)code, request, ref answer);
					if (result == MsrvCommandResult.Ok)
					{
						LogCommand((MsrvCommandCode)code, request);
					}
				}
			}

			ByteList list = new ByteList();
			list.AddByte8(adr);
			if (numbered)
			{
				list.AddByte8(127);
			}
			list.AddByte8(code);
			if (code == (int)MsrvCommandCode.MSRV_SERVICE && request.Length > 0)
			{
				// A service answer repeats the service code before the result
				list.AddByte8(request[0]);
			}
			list.AddByte8((byte)result);
			if (result == MsrvCommandResult.Ok && answer != null)
			{
				list.AddBuffer(answer);
			}

			return list.Buffer;
		}


		private MsrvCommandResult Execute(Session session, MsrvCommandCode code, byte[] request, ref byte[] answer)
		{
			MsrvCommandResult result;

			switch (code)
			{
			case MsrvCommandCode.MSRV_READ_DEVICE:
				result = CheckSize(request, 1);
				if (result != MsrvCommandResult.Ok)
				{
					return result;
				}

				if (request[0] != (byte)MsrvReadTarget.Main)
				{
					return MsrvCommandResult.UnknowParam;
				}

				answer = VersionToBuffer();
				return MsrvCommandResult.Ok;

			case MsrvCommandCode.MSRV_REMOTE_RESTART:
				result = CheckSize(request, 4);
				if (result == MsrvCommandResult.Ok)
				{
					// The panel answers, then restarts: the line drops
					RestartCount++;
					session.IsRestart = true;
				}
				return result;

			case MsrvCommandCode.MSRV_GUARD_ON:
			case MsrvCommandCode.MSRV_GUARD_OFF:
				result = CheckSize(request, 1);
				if (result != MsrvCommandResult.Ok)
				{
					return result;
				}

				if (request[0] >= RAZDEL_COUNT)
				{
					return MsrvCommandResult.RazdelNotPresent;
				}

				Guard[request[0]] = code == MsrvCommandCode.MSRV_GUARD_ON;
				return MsrvCommandResult.Ok;

			case MsrvCommandCode.MSRV_RELE_ACTIVATION:
			case MsrvCommandCode.MSRV_RELE_DEACTIVATION:
				result = CheckSize(request, 1);
				if (result != MsrvCommandResult.Ok)
				{
					return result;
				}

				if (request[0] >= RELE_COUNT)
				{
					return MsrvCommandResult.ReleWrongNum;
				}

				Rele[request[0]] = code == MsrvCommandCode.MSRV_RELE_ACTIVATION;
				return MsrvCommandResult.Ok;

			case MsrvCommandCode.MSRV_CMD_DIAG:
				return Diag(request, ref answer);

			case MsrvCommandCode.MSRV_SERVICE:
				return Service(request, ref answer);

			case MsrvCommandCode.MSRV_SEARCH_DS1820:
				return SearchDs1820(request, ref answer);

			case MsrvCommandCode.MSRV_MANAGE_RSENSORS:
				return ManageRadioSensors(request, ref answer);

			case MsrvCommandCode.MSRV_BANK_RECORD_READ_ADDR:
				return BankReadAddr(request, ref answer);

			case MsrvCommandCode.MSRV_BANK_RECORD_READ_DATA:
				return BankReadData(request, ref answer);

			case MsrvCommandCode.MSRV_BANK_RECORD_ERASE:
				return BankErase(request);

			default:
				return ExecuteConfig(code, request, ref answer);
			}
		}


		private static MsrvCommandResult CheckSize(byte[] request, int size)
		{
			if (request.Length < size)
			{
				return MsrvCommandResult.DataSmaller;
			}

			if (request.Length > size)
			{
				return MsrvCommandResult.DataLarger;
			}

			return MsrvCommandResult.Ok;
		}


		/// <summary>
		/// The layout MirevelDeviceVersion.FromBuffer reads, with the reserve that makes it the
		/// Version block (DeviceBlockVersion takes 64 bytes); a type code beyond one byte goes back
		/// to the revision byte that FromBuffer folds into it.
		/// </summary>
		private byte[] VersionToBuffer()
		{
			int typ = (int)Version.Typ;
			byte hwRev = (byte)(typ >> 16) != 0 ? (byte)(typ >> 16) : Version.HwRev;
			byte swRev = (byte)(typ >> 24) != 0 ? (byte)(typ >> 24) : Version.SwRev;

			ByteList list = new ByteList();
			list.AddByte32(Version.Serial, Endianess.Little);
			list.AddByte8((byte)typ);
			list.AddByte8(Version.Hi);
			list.AddByte8(Version.Lo);
			list.AddByte8(Version.Lit);
			list.AddByte8(Version.Base);
			list.AddByte8(hwRev);
			list.AddByte8(swRev);
			list.AddByte8(Version.ProcRev);
			list.AddBuffer(new byte[DeviceBlockBaseTable.GetSize(DeviceBlockBaseTyp.Version) - list.Buffer.Length]);
			return list.Buffer;
		}


		private class Session
		{
			public PanelLink Link;
			public ProtoMsrv Proto;
			public Thread Thread;
			public uint Key;
			public bool IsAuth;
			public bool IsRestart;
		}


		/// <summary>
		/// The panel's end of the line, under the ProtoMsrv that builds its answers.
		/// </summary>
		private class PanelLink : LinkBase
		{
			public Socket Socket { get; private set; }

			/// <summary>
			/// The next send leaves only in part, then the line drops.
			/// </summary>
			public bool BreakOff { get; set; }


			public PanelLink(Socket socket) : base(ModuleTyp.ChannelTcp, "Panel")
			{
				Socket = socket;
			}


			protected override bool OnOpen()
			{
				return true;
			}


			protected override bool OnClose()
			{
				try
				{
					Socket.Shutdown(SocketShutdown.Both);
				}
				catch (SocketException)
				{
				}
				catch (ObjectDisposedException)
				{
				}

				Socket.Close();
				return true;
			}


			protected override bool OnSend(byte[] buffer)
			{
				try
				{
					if (BreakOff)
					{
						Socket.Send(buffer, buffer.Length / 2, SocketFlags.None);
						Close();
						return false;
					}

					Socket.Send(buffer);
					return true;
				}
				catch (SocketException)
				{
					return false;
				}
				catch (ObjectDisposedException)
				{
					return false;
				}
			}
		}
	}
}
