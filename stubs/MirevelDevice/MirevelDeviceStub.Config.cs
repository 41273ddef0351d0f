// Stand-in for a Mirevel panel: the panel is a device, not rebuilt. This part keeps the panel's
// configuration blocks in memory and calls in to a program that waits for panels (GPRS).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using SolteRex;


namespace MirevelDevice
{
	public partial class MirevelDeviceStub
	{
		// The head of a block part or of a numbered block (MsrvCmdReadConfig, MsrvCmdWriteConfig):
		// AB CD EF, then mode 1 [offset LE16, size LE16], 2 [offset LE16, size LE16, sub-code]
		// or 3 [sub-code]
		private static readonly byte[] PART_SIGN = { 0xAB, 0xCD, 0xEF };
		private const int PART_HEAD_SIZE = 8;
		private const int PART_HEAD_SUB_SIZE = 9;
		private const int NUMBERED_HEAD_SIZE = 5;

		// Blocks whose length follows their content (DeviceBlockBase.ToBuffer does not pad them):
		// up to Size
		private static readonly DeviceBlockBaseTyp[] VARIABLE_LENGTH = { DeviceBlockBaseTyp.Rs485, DeviceBlockBaseTyp.Outputs2, DeviceBlockBaseTyp.Outputs2Remote };

		private readonly Dictionary<DeviceBlockBaseTyp, byte[]> _blocks = new Dictionary<DeviceBlockBaseTyp, byte[]>();
		private Dictionary<int, DeviceBlockBaseTyp> _blockReads;
		private Dictionary<int, DeviceBlockBaseTyp> _blockWrites;


		/// <summary>
		/// The bytes the panel holds in a configuration block.
		/// </summary>
		public byte[] GetBlock(DeviceBlockBaseTyp typ)
		{
			lock (_lock)
			{
				return Mem.Clone(BlockBytes(typ));
			}
		}


		/// <summary>
		/// Calls in to host:port as a panel over GPRS does, then answers Msrv on that line as on
		/// an accepted one.
		/// </summary>
		public void ConnectTo(string host, int port)
		{
			Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			socket.Connect(host, port);
			StartSession(socket);
		}


		private void StartSession(Socket socket)
		{
			Session session = new Session();
			session.Link = new PanelLink(socket);
			session.Link.Open();
			session.Proto = new ProtoMsrv();
			session.Proto.Channel = session.Link;
			session.Proto.Server = true;
			session.Proto.LocalId = Serial;
			session.Proto.Pass = Pass;
			session.Proto.IsDumpSupressed = true;
			session.Thread = new Thread(() => Serve(session));
			session.Thread.IsBackground = true;

			lock (_lock)
			{
				_sessions.Add(session);
			}

			session.Thread.Start();
		}


		/// <summary>
		/// The read and write commands of the blocks Device.xml gives the panel's type, with their
		/// codes from Base.xml; any other code is unknown to the panel.
		/// </summary>
		private MsrvCommandResult ExecuteConfig(MsrvCommandCode code, byte[] request, ref byte[] answer)
		{
			int offset = -1;
			int size = 0;
			int sub = 0;
			int index = 0;
			if (request.Length > PART_SIGN.Length && request.Take(PART_SIGN.Length).SequenceEqual(PART_SIGN))
			{
				byte mode = request[PART_SIGN.Length];
				index = mode == 1 ? PART_HEAD_SIZE : mode == 2 ? PART_HEAD_SUB_SIZE : mode == 3 ? NUMBERED_HEAD_SIZE : 0;
				if (index == 0)
				{
					return MsrvCommandResult.UnknowParam;
				}

				if (request.Length < index)
				{
					return MsrvCommandResult.DataSmaller;
				}

				if (mode != 3)
				{
					offset = Mem.GetByte16(request, 4, Endianess.Little);
					size = Mem.GetByte16(request, 6, Endianess.Little);
				}

				if (mode != 1)
				{
					sub = request[index - 1];
				}
			}

			if (_blockReads == null)
			{
				MapBlocks();
			}

			// A numbered code goes out as its base code with the sub-code (SendCommandGetAnswer,
			// MsrvCmdReadConfig): 1157 as 157 with 1, 2157 as 157 with 2
			int numbered = (int)code + 1000 * sub;
			DeviceBlockBaseTyp typ;
			byte[] data = Mem.Clone(request, index, request.Length - index);
			if (_blockReads.TryGetValue(numbered, out typ))
			{
				return ReadBlock(typ, data, offset, size, ref answer);
			}

			if (_blockWrites.TryGetValue(numbered, out typ))
			{
				return WriteBlock(typ, data, offset, size);
			}

			return MsrvCommandResult.CmdUnknow;
		}


		private void MapBlocks()
		{
			_blockReads = new Dictionary<int, DeviceBlockBaseTyp>();
			_blockWrites = new Dictionary<int, DeviceBlockBaseTyp>();
			foreach (DeviceBlockBaseTyp typ in MirevelDeviceModelConst.GetBaseBlocks(Typ))
			{
				MsrvCommandCode read = DeviceBlockBaseTable.GetCommandCode(typ, false);
				MsrvCommandCode write = DeviceBlockBaseTable.GetCommandCode(typ, true);
				if (read != MsrvCommandCode.Null)
				{
					_blockReads[(int)read] = typ;
				}

				if (write != MsrvCommandCode.Null)
				{
					_blockWrites[(int)write] = typ;
				}
			}
		}


		/// <summary>
		/// The whole block, or the part at offset: no more than the block holds from there.
		/// </summary>
		private MsrvCommandResult ReadBlock(DeviceBlockBaseTyp typ, byte[] data, int offset, int size, ref byte[] answer)
		{
			if (data.Length > 0)
			{
				return MsrvCommandResult.DataLarger;
			}

			byte[] bytes = BlockBytes(typ);
			if (offset < 0)
			{
				answer = Mem.Clone(bytes);
				return MsrvCommandResult.Ok;
			}

			if (size == 0 || offset >= bytes.Length)
			{
				return MsrvCommandResult.DataWrong;
			}

			answer = Mem.Clone(bytes, offset, Math.Min(size, bytes.Length - offset));
			return MsrvCommandResult.Ok;
		}


		/// <summary>
		/// The whole block of its Size (of up to Size for a block whose length follows its
		/// content), or a part at offset within Size. A part goes into the bytes the block holds;
		/// in a block of variable length it ends the block.
		/// </summary>
		private MsrvCommandResult WriteBlock(DeviceBlockBaseTyp typ, byte[] data, int offset, int size)
		{
			int blockSize = DeviceBlockBaseTable.GetSize(typ);
			bool isVariable = VARIABLE_LENGTH.Contains(typ);

			if (offset < 0)
			{
				if (data.Length > blockSize)
				{
					return MsrvCommandResult.DataLarger;
				}

				if (data.Length < blockSize && (isVariable == false || data.Length == 0))
				{
					return MsrvCommandResult.DataSmaller;
				}

				_blocks[typ] = data;
				return MsrvCommandResult.Ok;
			}

			if (data.Length != size)
			{
				return data.Length < size ? MsrvCommandResult.DataSmaller : MsrvCommandResult.DataLarger;
			}

			byte[] bytes = BlockBytes(typ);
			if (size == 0 || offset > bytes.Length || offset + size > blockSize)
			{
				return MsrvCommandResult.DataWrong;
			}

			int length = isVariable ? offset + size : Math.Max(bytes.Length, offset + size);
			byte[] block = new byte[length];
			Mem.Copy(block, 0, bytes, 0, Math.Min(bytes.Length, length));
			Mem.Copy(block, offset, data, 0, size);
			_blocks[typ] = block;
			return MsrvCommandResult.Ok;
		}


		/// <summary>
		/// A block never written reads as the factory configuration the program builds for a new
		/// panel of this type (MirevelDeviceConfig.CreateBlock: SetTypDevice, Factory, then
		/// ToBuffer). A block the panel only reports (no write command: OnRead gives no bytes)
		/// and a block class that cannot load here (WPF-typed fields under Mono) read as zeros of
		/// the block's Size.
		/// </summary>
		private byte[] BlockBytes(DeviceBlockBaseTyp typ)
		{
			byte[] bytes;
			if (_blocks.TryGetValue(typ, out bytes))
			{
				return bytes;
			}

			bytes = null;
			if (DeviceBlockBaseTable.GetCommandCode(typ, true) != MsrvCommandCode.Null)
			{
				try
				{
					Type type = typeof(DeviceBlockBase).Assembly.GetType("SolteRex.DeviceBlock" + typ, true);
					DeviceBlockBase block = (DeviceBlockBase)Activator.CreateInstance(type);
					block.SetTypDevice(Typ);
					block.Factory();
					bytes = block.ToBuffer();
				}
				catch (Exception exc) when (IsNotLoadable(exc))
				{
				}
			}

			bytes = bytes ?? new byte[DeviceBlockBaseTable.GetSize(typ)];
			_blocks[typ] = bytes;
			return bytes;
		}


		private static bool IsNotLoadable(Exception exc)
		{
			for (; exc != null; exc = exc.InnerException)
			{
				if (exc is TypeLoadException || exc is System.IO.FileNotFoundException)
				{
					return true;
				}
			}

			return false;
		}
	}
}
