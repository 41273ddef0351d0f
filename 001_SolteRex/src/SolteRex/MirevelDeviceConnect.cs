/*
 * Wraps one device link. Each constructor pairs a transport channel (TCP, USB, serial, a modem
 * over serial, an accepted socket, or none when the protocol is loaded from a library) with a
 * protocol object that frames the packets. Connect opens the channel and then the protocol under a
 * lock, and for most protocols it reads the device version to check the expected type and serial
 * before marking the link connected. Device operations build a command object and pass it to
 * SendCommandGetAnswer, which sends it through the protocol, parses the result byte and payload,
 * and refreshes MsPingStart. Partial config and diagnostic transfers keep their command in a field
 * between calls, so chunks must start at 0 and keep the same address and block. Links built on an
 * accepted socket stay open on an ordinary disconnect.
 */
using System;

namespace SolteRex
{
	public class MirevelDeviceConnect : ModuleBase
	{
		/// <summary>
		/// Transport under the protocol. It is null for the library-based constructor, which is why
		/// Connect and CloseChannel check for null before using it.
		/// </summary>
		private LinkBase _channel;

		/// <summary>
		/// Protocol that owns framing over _channel. Every send goes through it, and its LastError
		/// is copied into this module's LastError after a failed call.
		/// </summary>
		private LinkBase _prot;

		/// <summary>
		/// Serializes Connect and Disconnect only. SendCommandGetAnswer and the other operations do
		/// not take this lock.
		/// </summary>
		private object _connectLocker;

		/// <summary>
		/// Exposed through Lock so callers can coordinate their own use of the connection. It is
		/// separate from _connectLocker.
		/// </summary>
		private object _lock;

		private MirevelDeviceVersion _version;

		private bool _isConnected;

		private string _linkPass;

		/// <summary>
		/// Expected device type. A value of 0 makes ConnectCompareTypSerial skip the type check.
		/// Connect overwrites it on every call.
		/// </summary>
		private MirevelDeviceTyp _expectedTyp;

		/// <summary>
		/// Expected serial number. A value of 0 skips the serial check, and for the Mjgs and MscLib
		/// protocols it also skips reading the version at all.
		/// </summary>
		private uint _expectedSerial;

		/// <summary>
		/// Write command kept between partial WriteConfig calls, created when the chunk index is 0
		/// and reused for later chunks.
		/// </summary>
		private MsrvCmdWriteConfig _cmdBlockWrite;

		private MsrvCmdReadConfig _cmdBlockRead;

		private MsrvCommandDiag _cmdDiag;

		public LinkBase Channel
		{
			get
			{
				return _channel;
			}
		}

		public LinkBase Prot
		{
			get
			{
				return _prot;
			}
			set
			{
				_prot = value;
			}
		}

		public MirevelDeviceVersion Version
		{
			get
			{
				return _version;
			}
			set
			{
				_version = value;
			}
		}

		public bool IsConnected
		{
			get
			{
				return _isConnected;
			}
		}

		/// <summary>
		/// The setter also pushes the password into a ProtoMsrv protocol so later opens use it. For
		/// other protocols, only the stored field changes.
		/// </summary>
		public string LinkPass
		{
			get
			{
				return _linkPass;
			}
			set
			{
				_linkPass = value;
				ProtoMsrv protoMsrv = _prot as ProtoMsrv;
				if (protoMsrv != null)
				{
					protoMsrv.Pass = _linkPass;
				}
			}
		}

		/// <summary>
		/// Set by the constructor. Rs485 makes version and calibration reads use address 1. Usb
		/// adds a 50 ms pause before every command.
		/// </summary>
		public DeviceConnectTyp ConnectTyp { get; set; }

		public object Lock
		{
			get
			{
				return _lock;
			}
		}

		public bool IsLocked { get; set; }

		public DateTime TimeOfCreation { get; set; }

		/// <summary>
		/// Environment.TickCount at creation, refreshed after every answered command, so idle time
		/// is Environment.TickCount minus this value.
		/// </summary>
		public int MsPingStart { get; set; }

		public uint FreqRadioCalib { get; set; }

		public uint FreqRadioCalib2 { get; set; }

		/// <summary>
		/// Base state shared by every other constructor, which chains here and then installs its
		/// own channel and protocol.
		/// </summary>
		public MirevelDeviceConnect()
			: base(ModuleTyp.DeviceConnect, "DevConn")
		{
			_isConnected = false;
			_connectLocker = new object();
			_lock = new object();
			IsLocked = false;
			_version = new MirevelDeviceVersion();
			_linkPass = "11111";
			_expectedTyp = MirevelDeviceTyp.Unknow;
			_expectedSerial = 0u;
			ConnectTyp = DeviceConnectTyp.Unknow;
			TimeOfCreation = DateTime.Now;
			MsPingStart = Environment.TickCount;
			FreqRadioCalib = 0u;
			FreqRadioCalib2 = 0u;
		}

		/// <summary>
		/// Server link over TCP with ProtoMjgs. isSibir selects the PcnDrive or Pcn connect type
		/// and is also handed to the protocol. The destination serial is set later in Connect.
		/// </summary>
		public MirevelDeviceConnect(bool isSibir, string pcnAddr, int pcnPort, string pcnUser, string pcnPass)
			: this()
		{
			if (!isSibir)
			{
				ConnectTyp = DeviceConnectTyp.Pcn;
			}
			else
			{
				ConnectTyp = DeviceConnectTyp.PcnDrive;
			}
			ChannelTcp channelTcp = new ChannelTcp();
			channelTcp.IP = pcnAddr;
			channelTcp.Port = pcnPort;
			_channel = channelTcp;
			ProtoMjgs protoMjgs = new ProtoMjgs(isSibir);
			protoMjgs.Channel = channelTcp;
			protoMjgs.AuthName = pcnUser;
			protoMjgs.AuthPass = pcnPass;
			_prot = protoMjgs;
		}

		/// <summary>
		/// The library-based protocol handles its own transport, so _channel stays null and Connect
		/// opens only the protocol. The port is cast to ushort, so 70000 would become 4464.
		/// </summary>
		public MirevelDeviceConnect(bool isSibir, string pcnAddr, int pcnPort, string pcnUser, string pcnPass, string dllPath)
			: this()
		{
			if (!isSibir)
			{
				ConnectTyp = DeviceConnectTyp.Pcn;
			}
			else
			{
				ConnectTyp = DeviceConnectTyp.PcnDrive;
			}
			_channel = null;
			ProtoMscLib protoMscLib = new ProtoMscLib(isSibir);
			protoMscLib.AuthIp = pcnAddr;
			protoMscLib.AuthPort = (ushort)pcnPort;
			protoMscLib.AuthName = pcnUser;
			protoMscLib.AuthPass = pcnPass;
			protoMscLib.DllPath = dllPath;
			_prot = protoMscLib;
		}

		/// <summary>
		/// USB link using MSRV version 11. The expected serial becomes the protocol's RemoteId, so
		/// Connect checks the type and serial by reading the version.
		/// </summary>
		public MirevelDeviceConnect(string usbName, string linkPass, MirevelDeviceTyp expectedTyp = MirevelDeviceTyp.Unknow, uint expectedSerial = 0u)
			: this()
		{
			ConnectTyp = DeviceConnectTyp.Usb;
			_expectedTyp = expectedTyp;
			_expectedSerial = expectedSerial;
			_linkPass = linkPass;
			ChannelUsb channelUsb = new ChannelUsb();
			channelUsb.LinkName = usbName;
			_channel = channelUsb;
			ProtoMsrv protoMsrv = new ProtoMsrv();
			protoMsrv.Channel = channelUsb;
			protoMsrv.Pass = linkPass;
			protoMsrv.RemoteId = expectedSerial;
			protoMsrv.Version = MsrvVersion.Ver_11;
			_prot = protoMsrv;
		}

		/// <summary>
		/// RS-232 link using MSRV version 10. Connect accepts this version as soon as the protocol
		/// opens, without reading the device version.
		/// </summary>
		public MirevelDeviceConnect(string rsName, int rsBaudrate, string linkPass, MirevelDeviceTyp expectedTyp = MirevelDeviceTyp.Unknow, uint expectedSerial = 0u)
			: this()
		{
			ConnectTyp = DeviceConnectTyp.Rs232;
			_expectedTyp = expectedTyp;
			_expectedSerial = expectedSerial;
			_linkPass = linkPass;
			ChannelSerial channelSerial = new ChannelSerial();
			channelSerial.PortName = rsName;
			channelSerial.Baudrate = rsBaudrate;
			_channel = channelSerial;
			ProtoMsrv protoMsrv = new ProtoMsrv();
			protoMsrv.Channel = channelSerial;
			protoMsrv.Pass = linkPass;
			protoMsrv.RemoteId = expectedSerial;
			protoMsrv.Version = MsrvVersion.Ver_10;
			_prot = protoMsrv;
		}

		public MirevelDeviceConnect(string rsName, int rsBaudrate, MirevelDeviceTyp expectedTyp)
			: this()
		{
		}

		/// <summary>
		/// Plain serial link with XMODEM and no password. Connect treats it as connected once the
		/// port and protocol open.
		/// </summary>
		public MirevelDeviceConnect(string rsName, int rsBaudrate)
			: this()
		{
			ConnectTyp = DeviceConnectTyp.Rs232;
			_expectedTyp = MirevelDeviceTyp.Unknow;
			_expectedSerial = 0u;
			_linkPass = "";
			ChannelSerial channelSerial = new ChannelSerial();
			channelSerial.PortName = rsName;
			channelSerial.Baudrate = rsBaudrate;
			_channel = channelSerial;
			ProtoXmodem protoXmodem = new ProtoXmodem();
			protoXmodem.Channel = channelSerial;
			_prot = protoXmodem;
		}

		/// <summary>
		/// A modem channel is layered on the serial port. ProtoMsrv talks to the modem channel,
		/// which uses the serial channel underneath and dials the telephone number with the init
		/// string.
		/// </summary>
		public MirevelDeviceConnect(string rsName, int rsBaudrate, string telephone, string initString, string linkPass, MirevelDeviceTyp expectedTyp = MirevelDeviceTyp.Unknow, uint expectedSerial = 0u)
			: this()
		{
			ConnectTyp = DeviceConnectTyp.Data;
			_expectedTyp = expectedTyp;
			_expectedSerial = expectedSerial;
			_linkPass = linkPass;
			ChannelSerial channelSerial = new ChannelSerial();
			channelSerial.PortName = rsName;
			channelSerial.Baudrate = rsBaudrate;
			ChannelModem channelModem = new ChannelModem();
			channelModem.Channel = channelSerial;
			channelModem.Telephone = telephone;
			channelModem.InitString = initString;
			_channel = channelModem;
			ProtoMsrv protoMsrv = new ProtoMsrv();
			protoMsrv.Channel = channelModem;
			protoMsrv.Pass = linkPass;
			protoMsrv.RemoteId = expectedSerial;
			protoMsrv.Version = MsrvVersion.Ver_11;
			_prot = protoMsrv;
		}

		/// <summary>
		/// Wraps a socket that has already been accepted. IsGprsIncoming becomes true, so
		/// Disconnect and failed connects leave the socket and protocol open unless isAnyway is
		/// passed.
		/// </summary>
		public MirevelDeviceConnect(System.Net.Sockets.Socket acceptedSocket, string linkPass, MirevelDeviceTyp expectedTyp = MirevelDeviceTyp.Unknow, uint expectedSerial = 0u)
			: this()
		{
			ConnectTyp = DeviceConnectTyp.GprsIncoming;
			_expectedTyp = expectedTyp;
			_expectedSerial = expectedSerial;
			_linkPass = linkPass;
			ChannelTcp channelTcp = new ChannelTcp();
			channelTcp.SocketAccepted = acceptedSocket;
			_channel = channelTcp;
			ProtoMsrv protoMsrv = new ProtoMsrv();
			protoMsrv.Channel = channelTcp;
			protoMsrv.Pass = linkPass;
			protoMsrv.RemoteId = expectedSerial;
			protoMsrv.Version = MsrvVersion.Ver_11;
			_prot = protoMsrv;
		}

		/// <summary>
		/// The port arrives as text and is converted with ToIntEx before being stored on the TCP
		/// channel.
		/// </summary>
		public MirevelDeviceConnect(string tcpAddr, string tcpPort, string linkPass, MirevelDeviceTyp expectedTyp = MirevelDeviceTyp.Unknow, uint expectedSerial = 0u)
			: this()
		{
			ConnectTyp = DeviceConnectTyp.Tcp;
			_expectedTyp = expectedTyp;
			_expectedSerial = expectedSerial;
			_linkPass = linkPass;
			ChannelTcp channelTcp = new ChannelTcp();
			channelTcp.IP = tcpAddr;
			channelTcp.Port = tcpPort.ToIntEx(10);
			_channel = channelTcp;
			ProtoMsrv protoMsrv = new ProtoMsrv();
			protoMsrv.Channel = channelTcp;
			protoMsrv.Pass = linkPass;
			protoMsrv.RemoteId = expectedSerial;
			protoMsrv.Version = MsrvVersion.Ver_11;
			_prot = protoMsrv;
		}

		/// <summary>
		/// Opens the channel if there is one, then the protocol, then verifies the device. Any
		/// failure after the channel opens closes what was opened and leaves IsConnected false. The
		/// interrupt event is attached to both objects before opening, so it is in place during the
		/// opens.
		/// </summary>
		public bool Connect(MirevelDeviceTyp expectedTyp, uint expectedSerial, System.Threading.ManualResetEvent eventInterrupt)
		{
			lock (_connectLocker)
			{
				Prot.EventInterrupt = eventInterrupt;
				if (_channel != null)
				{
					_channel.EventInterrupt = eventInterrupt;
					// If the channel fails, the method returns before the protocol is touched and
					// reports the channel's error.
					if (!_channel.Open())
					{
						LastError = _channel.LastError;
						_isConnected = false;
						return false;
					}
				}
				if (_prot.Open())
				{
					// The expectations are stored before ConnectCompareTypSerial runs, because
					// that method reads these fields rather than its arguments.
					_expectedTyp = expectedTyp;
					_expectedSerial = expectedSerial;
					ProtoMjgs protoMjgs = _prot as ProtoMjgs;
					ProtoMscLib protoMscLib = _prot as ProtoMscLib;
					if (protoMjgs != null)
					{
						// Routes packets to the requested serial. When the serial is 0, the link
						// is accepted without a version read.
						protoMjgs.DestinationSerial = expectedSerial;
						if (expectedSerial == 0 || ConnectCompareTypSerial())
						{
							_isConnected = true;
							return true;
						}
					}
					else if (protoMscLib != null)
					{
						protoMscLib.DestinationSerial = expectedSerial;
						if (expectedSerial == 0 || ConnectCompareTypSerial())
						{
							_isConnected = true;
							return true;
						}
					}
					else
					{
						// XMODEM, MSRV version 10 and HTTP are accepted without verification.
						// Every other protocol must pass the version check.
						ProtoXmodem protoXmodem = _prot as ProtoXmodem;
						if (protoXmodem != null)
						{
							_isConnected = true;
							return true;
						}
						ProtoMsrv protoMsrv = _prot as ProtoMsrv;
						if (protoMsrv != null && protoMsrv.Version == MsrvVersion.Ver_10)
						{
							_isConnected = true;
							return true;
						}
						if (_prot is ProtoHttp)
						{
							_isConnected = true;
							return true;
						}
						if (ConnectCompareTypSerial())
						{
							_isConnected = true;
							return true;
						}
					}
					// Verification failed. The protocol and then the channel are closed, except on
					// accepted sockets, where both closes are skipped.
					CloseProto();
				}
				else
				{
					LastError = _prot.LastError;
				}
				CloseChannel();
				_isConnected = false;
				return false;
			}
		}

		/// <summary>
		/// Always returns true. It does nothing when not connected unless isAnyway is set, which
		/// also forces closing accepted-socket links.
		/// </summary>
		public bool Disconnect(bool isAnyway = false)
		{
			lock (_connectLocker)
			{
				if (_isConnected || isAnyway)
				{
					CloseProto(isAnyway);
					CloseChannel(isAnyway);
					_isConnected = false;
				}
			}
			return true;
		}

		/// <summary>
		/// Closes the transport unless it is an accepted socket. isAnyway overrides that exception.
		/// </summary>
		private void CloseChannel(bool isAnyway = false)
		{
			if (_channel != null && (!IsGprsIncoming() || isAnyway))
			{
				_channel.Close();
			}
		}

		private void CloseProto(bool isAnyway = false)
		{
			if ((_prot != null && !IsGprsIncoming()) || isAnyway)
			{
				_prot.Close();
			}
		}

		/// <summary>
		/// Compares against the expectations from the last Connect or constructor and only
		/// disconnects; it never reconnects.
		/// </summary>
		public void DisconnectIfNotSameTypSerial(MirevelDeviceTyp expectedTyp, uint expectedSerial)
		{
			if (expectedTyp != _expectedTyp || expectedSerial != _expectedSerial)
			{
				Disconnect();
			}
		}

		/// <summary>
		/// Probes the device with a version read. A missing answer leaves the protocol error in
		/// LastError and drops the link.
		/// </summary>
		public void DisconnectIfNotResponding()
		{
			MirevelDeviceVersion mirevelDeviceVersion = ReadVersion();
			if (mirevelDeviceVersion != null)
			{
				return;
			}
			Disconnect();
		}

		/// <summary>
		/// Reads the version (address 1 on RS-485), retrying once, and stores it in _version even
		/// if the checks then fail. For MSRV the serial used is RemoteIdReal, not the serial in the
		/// version block. Example: expected 1234, version serial 1234, RemoteIdReal 5678 gives a
		/// mismatch reporting S/N 5678.
		/// </summary>
		private bool ConnectCompareTypSerial()
		{
			int addr = 0;
			if (ConnectTyp == DeviceConnectTyp.Rs485)
			{
				addr = 1;
			}
			MirevelDeviceVersion mirevelDeviceVersion = ReadVersion(addr);
			if (mirevelDeviceVersion == null)
			{
				mirevelDeviceVersion = ReadVersion(addr);
			}
			if (mirevelDeviceVersion != null)
			{
				_version = mirevelDeviceVersion;
				string desc = MirevelDevices.GetDesc(mirevelDeviceVersion.Typ);
				string text = mirevelDeviceVersion.Serial.ToString();
				ProtoMsrv protoMsrv = _prot as ProtoMsrv;
				if (protoMsrv != null)
				{
					text = protoMsrv.RemoteIdReal.ToString();
				}
				if (_expectedTyp != 0 && _expectedTyp != mirevelDeviceVersion.Typ)
				{
					LastError = new ModuleError(ModuleErrorCode.Exception, "Тип несовпадает, подключен " + desc + ", S/N " + text);
					return false;
				}
				uint num = mirevelDeviceVersion.Serial;
				if (protoMsrv != null)
				{
					num = protoMsrv.RemoteIdReal;
				}
				if (_expectedSerial != 0 && _expectedSerial != num)
				{
					LastError = new ModuleError(ModuleErrorCode.Exception, "Серийный номер не совпадает, подключен " + desc + ", S/N " + text);
					return false;
				}
				return true;
			}
			LastError = _prot.LastError;
			return false;
		}

		/// <summary>
		/// Reads the whole calibration block in one go (partialBlock -1) and copies its two crystal
		/// frequencies into FreqRadioCalib and FreqRadioCalib2.
		/// </summary>
		public bool ReadCalibData()
		{
			int addr = 0;
			if (ConnectTyp == DeviceConnectTyp.Rs485)
			{
				addr = 1;
			}
			DeviceBlockCalibr deviceBlockCalibr = new DeviceBlockCalibr();
			DeviceBlockBase blockBase = deviceBlockCalibr;
			if (ReadConfig(addr, ref blockBase, -1))
			{
				FreqRadioCalib = deviceBlockCalibr.FreqXtalRadio;
				FreqRadioCalib2 = deviceBlockCalibr.FreqXtalRadio2;
				return true;
			}
			LastError = _prot.LastError;
			return false;
		}

		/// <summary>
		/// Opens its own channel and protocol session just to read the version, then closes both.
		/// It takes no lock and does not change IsConnected.
		/// </summary>
		public bool EncryptedVersion()
		{
			if (_channel.Open())
			{
				if (_prot.Open())
				{
					MirevelDeviceVersion mirevelDeviceVersion = ReadVersion();
					if (mirevelDeviceVersion != null)
					{
						_version = mirevelDeviceVersion;
						CloseProto();
						CloseChannel();
						return true;
					}
					CloseProto();
				}
				else
				{
					LastError = _prot.LastError;
				}
				CloseChannel();
			}
			else
			{
				LastError = _channel.LastError;
			}
			return false;
		}

		/// <summary>
		/// Needs a USB channel and the MSRV protocol. It opens the protocol with UnencryptedOpen
		/// instead of Open and closes the channel directly instead of through CloseChannel.
		/// </summary>
		public bool UnencryptedVersion()
		{
			ChannelUsb channelUsb = _channel as ChannelUsb;
			if (channelUsb == null)
			{
				LastError = new ModuleError(ModuleErrorCode.Exception, "Тип канала не совпадает, должен быть USB");
				return false;
			}
			ProtoMsrv protoMsrv = _prot as ProtoMsrv;
			if (protoMsrv == null)
			{
				LastError = new ModuleError(ModuleErrorCode.Exception, "Тип протокола не совпадает, должен быть MSRV");
				return false;
			}
			if (_channel.Open())
			{
				protoMsrv.UnencryptedOpen();
				MirevelDeviceVersion mirevelDeviceVersion = null;
				MsrvCmdReadVersion msrvCmdReadVersion = new MsrvCmdReadVersion();
				// A command that fails here leaves the protocol's error in LastError, and the
				// method returns false after closing.
				if (SendCommandGetAnswer(msrvCmdReadVersion))
				{
					mirevelDeviceVersion = msrvCmdReadVersion.Version;
				}
				if (mirevelDeviceVersion != null)
				{
					_version = mirevelDeviceVersion;
					protoMsrv.UnencryptedClose();
					_channel.Close();
					return true;
				}
				protoMsrv.UnencryptedClose();
				_channel.Close();
			}
			else
			{
				LastError = _channel.LastError;
			}
			return false;
		}

		/// <summary>
		/// Same USB and MSRV preconditions and unencrypted session as UnencryptedVersion. It
		/// returns whether the factory command got an answer.
		/// </summary>
		public bool UnencryptedFactory()
		{
			ChannelUsb channelUsb = _channel as ChannelUsb;
			if (channelUsb == null)
			{
				LastError = new ModuleError(ModuleErrorCode.Exception, "Тип канала не совпадает, должен быть USB");
				return false;
			}
			ProtoMsrv protoMsrv = _prot as ProtoMsrv;
			if (protoMsrv == null)
			{
				LastError = new ModuleError(ModuleErrorCode.Exception, "Тип протокола не совпадает, должен быть MSRV");
				return false;
			}
			if (_channel.Open())
			{
				protoMsrv.UnencryptedOpen();
				MsrvCmdUnencryptedFactory command = new MsrvCmdUnencryptedFactory();
				bool result = SendCommandGetAnswer(command);
				protoMsrv.UnencryptedClose();
				_channel.Close();
				return result;
			}
			LastError = _channel.LastError;
			return false;
		}

		/// <summary>
		/// True means an answer arrived, not that the device accepted the command; callers read
		/// command.Result for that. The result byte is at index 2, or 3 for the service code, and
		/// the payload starts at index 3, so a 10-byte answer gives 7 data bytes.
		/// </summary>
		public bool SendCommandGetAnswer(MsrvCommand command, int timeoutMsOverride = 0)
		{
			if (ConnectTyp == DeviceConnectTyp.Usb)
			{
				System.Threading.Thread.Sleep(50);
			}
			command.FillSend();
			byte[] array = _prot.SendPacketGetAnswer(MsrvSubpacket.Command, (byte)command.Addr, (int)command.Code, command.Data, timeoutMsOverride);
			if (array != null)
			{
				if (command.Code == MsrvCommandCode.MSRV_SERVICE)
				{
					command.Result = (MsrvCommandResult)array[3];
				}
				else
				{
					command.Result = (MsrvCommandResult)array[2];
				}
				// Data must be replaced before FillAnswer, which parses the command's reply fields
				// from it.
				command.Data = Mem.Clone(array, 3, array.Length - 3);
				command.FillAnswer();
				MsPingStart = Environment.TickCount;
				return true;
			}
			LastError = _prot.LastError;
			return false;
		}

		/// <summary>
		/// Decided by whether the TCP channel holds an accepted socket, not by ConnectTyp.
		/// </summary>
		public bool IsGprsIncoming()
		{
			ChannelTcp channelTcp = _channel as ChannelTcp;
			if (channelTcp != null && channelTcp.SocketAccepted != null)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns null when no answer came back, with the protocol error left in LastError.
		/// </summary>
		public MirevelDeviceVersion ReadVersion(int addr = 0)
		{
			MsrvCmdReadVersion msrvCmdReadVersion = new MsrvCmdReadVersion();
			msrvCmdReadVersion.Addr = addr;
			if (SendCommandGetAnswer(msrvCmdReadVersion))
			{
				return msrvCmdReadVersion.Version;
			}
			return null;
		}

		public DallasRomId[] SearchTemperatureSensors()
		{
			MsrvCmdSearchDs1820 msrvCmdSearchDs = new MsrvCmdSearchDs1820();
			if (SendCommandGetAnswer(msrvCmdSearchDs))
			{
				return msrvCmdSearchDs.DsId;
			}
			return null;
		}

		public DeviceBlockTalraliaSensor SearchTalraliaSensor(int addr, byte addrPhy, byte addrLog, ushort timeLink, bool startSearch)
		{
			MsrvCmdSearchTalralia msrvCmdSearchTalralia = new MsrvCmdSearchTalralia(addr, addrPhy, addrLog, timeLink, startSearch);
			if (SendCommandGetAnswer(msrvCmdSearchTalralia))
			{
				return msrvCmdSearchTalralia.TalraliaFound;
			}
			return null;
		}

		public DranorixRouteState RouteTalraliaSensor(int addr, byte addrPhySensor, byte addrPhyRouter, byte isAdd, bool startRoute)
		{
			MsrvCmdRouteTalralia msrvCmdRouteTalralia = new MsrvCmdRouteTalralia(addr, addrPhySensor, addrPhyRouter, isAdd, startRoute);
			if (SendCommandGetAnswer(msrvCmdRouteTalralia))
			{
				return msrvCmdRouteTalralia.RouteState;
			}
			return DranorixRouteState.Unknow;
		}

		/// <summary>
		/// uint.MaxValue marks failure, so callers must test for it rather than for 0.
		/// </summary>
		public uint ReadMemSize(MirevelMemType memTyp)
		{
			MsrvCmdReadMem msrvCmdReadMem = new MsrvCmdReadMem(memTyp, MsrvCmdReadMem.ADDR_GET_MEM_INFO, 0);
			if (SendCommandGetAnswer(msrvCmdReadMem))
			{
				return msrvCmdReadMem.MemSize;
			}
			return uint.MaxValue;
		}

		public byte[] ReadMem(MirevelMemType memTyp, uint addr, ushort size)
		{
			MsrvCmdReadMem msrvCmdReadMem = new MsrvCmdReadMem(memTyp, addr, size);
			if (SendCommandGetAnswer(msrvCmdReadMem))
			{
				return msrvCmdReadMem.Data;
			}
			return null;
		}

		public bool WriteMem(MirevelMemType memTyp, uint addr, byte[] buffer)
		{
			MsrvCmdWriteMem command = new MsrvCmdWriteMem(memTyp, addr, buffer);
			return SendCommandGetAnswer(command);
		}

		/// <summary>
		/// Set and clear are separate device commands chosen by state.
		/// </summary>
		public bool SetRele(int globalIndex, bool state)
		{
			if (state)
			{
				MsrvCmdReleSet command = new MsrvCmdReleSet(globalIndex);
				return SendCommandGetAnswer(command);
			}
			MsrvCmdReleClear command2 = new MsrvCmdReleClear(globalIndex);
			return SendCommandGetAnswer(command2);
		}

		public bool KeysSecretWrite(int addr, byte stage, byte[] keysSecret8Bytes)
		{
			MsrvCmdWriteTokenSecret command = new MsrvCmdWriteTokenSecret(addr, stage, keysSecret8Bytes);
			return SendCommandGetAnswer(command);
		}

		/// <summary>
		/// Only a mode of 1 arms the partition; any other value disarms it.
		/// </summary>
		public bool SetGuard(int razdel, int mode)
		{
			if (mode == 1)
			{
				return SendCommandGetAnswer(new MsrvCmdGuardOn(razdel));
			}
			return SendCommandGetAnswer(new MsrvCmdGuardOff(razdel));
		}

		public bool SetPowerCharge(bool enable)
		{
			MsrvPowerChargeBat command = new MsrvPowerChargeBat(enable);
			return SendCommandGetAnswer(command);
		}

		public bool RemoteRestart()
		{
			MsrvCmdRemoteRestart command = new MsrvCmdRemoteRestart();
			return SendCommandGetAnswer(command);
		}

		public bool GetSibAnalogIn(int idChannel, ref float valueIn, ref float valueReal)
		{
			MsrvCmdReadSibAnalogIn msrvCmdReadSibAnalogIn = new MsrvCmdReadSibAnalogIn(idChannel);
			if (SendCommandGetAnswer(msrvCmdReadSibAnalogIn))
			{
				valueIn = msrvCmdReadSibAnalogIn.VoltageIn;
				valueReal = msrvCmdReadSibAnalogIn.VoltageReal;
				return true;
			}
			return false;
		}

		public bool GetSibAnalogIn2(int idGroup, int idChannel, ref float valueIn)
		{
			MsrvCmdReadSibAnalogIn2 msrvCmdReadSibAnalogIn = new MsrvCmdReadSibAnalogIn2(idGroup, idChannel);
			if (SendCommandGetAnswer(msrvCmdReadSibAnalogIn))
			{
				valueIn = msrvCmdReadSibAnalogIn.VoltageIn;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Uses a 7000 ms timeout. deep is cast to ushort, so values above 65535 wrap around.
		/// </summary>
		public bool BankReadAddr(int rs485Adr, MsrvBankTyp bank, int deep, ref uint addr, ref int total)
		{
			MsrvCmdBankReadAddr msrvCmdBankReadAddr = new MsrvCmdBankReadAddr(rs485Adr, bank, (ushort)deep);
			if (SendCommandGetAnswer(msrvCmdBankReadAddr, 7000))
			{
				addr = msrvCmdBankReadAddr.AddrRecord;
				total = msrvCmdBankReadAddr.Total;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns the payload. addrNext is the address for the following read, and sizeActual is
		/// the size the device reported.
		/// </summary>
		public byte[] BankReadData(int rs485Adr, MsrvBankTyp bank, uint addr, int size, ref uint addrNext, ref ushort sizeActual)
		{
			MsrvCmdBankReadData msrvCmdBankReadData = new MsrvCmdBankReadData(rs485Adr, bank, addr, (ushort)size);
			if (SendCommandGetAnswer(msrvCmdBankReadData))
			{
				byte[] data = msrvCmdBankReadData.Data;
				addrNext = msrvCmdBankReadData.AddrRecord;
				sizeActual = msrvCmdBankReadData.Size;
				return data;
			}
			return null;
		}

		public bool BankErase(int rs485Adr, MsrvBankTyp bank)
		{
			MsrvCmdBankErase command = new MsrvCmdBankErase(rs485Adr, bank);
			return SendCommandGetAnswer(command);
		}

		/// <summary>
		/// Reports the first, last and delivered record ids of the bank in one request.
		/// </summary>
		public bool BankGetAll(MsrvBankTyp bank, ref uint idFirst, ref uint idLast, ref uint idDeliv)
		{
			MsrvCmdBankWork msrvCmdBankWork = new MsrvCmdBankWork(bank, MsrvBankOper.GetAll, 0u);
			if (SendCommandGetAnswer(msrvCmdBankWork))
			{
				idFirst = msrvCmdBankWork.IdFirst;
				idLast = msrvCmdBankWork.IdLast;
				idDeliv = msrvCmdBankWork.IdDeliv;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Sets the starting record id on the command after construction, then returns the record
		/// bytes, or null on failure.
		/// </summary>
		public byte[] BankRecordFrom(MsrvBankTyp bank, uint idRecFrom)
		{
			MsrvCmdBankWork msrvCmdBankWork = new MsrvCmdBankWork(bank, MsrvBankOper.GetRecordFrom, 0u);
			msrvCmdBankWork.IdRecordFrom = idRecFrom;
			if (SendCommandGetAnswer(msrvCmdBankWork))
			{
				return msrvCmdBankWork.Data;
			}
			return null;
		}

		public bool BankSetDeliv(MsrvBankTyp bank, uint idRec)
		{
			MsrvCmdBankWork command = new MsrvCmdBankWork(bank, MsrvBankOper.SetDeliv, idRec);
			return SendCommandGetAnswer(command);
		}

		/// <summary>
		/// The value is read back from the same block object that was passed into the command,
		/// which the answer fills in.
		/// </summary>
		public bool DiagGetChannel(int idChannel, ref float value)
		{
			MirevelDiagBlockGetChannel mirevelDiagBlockGetChannel = new MirevelDiagBlockGetChannel(idChannel);
			MsrvCommandDiag msrvCommandDiag = new MsrvCommandDiag(0, mirevelDiagBlockGetChannel);
			if (SendCommandGetAnswer(msrvCommandDiag))
			{
				value = mirevelDiagBlockGetChannel.Value;
				return true;
			}
			return false;
		}

		public bool DiagSetChannel(int idChannel, float value)
		{
			MirevelDiagBlockSetChannel mirevelDiagBlockSetChannel = new MirevelDiagBlockSetChannel(idChannel, value);
			MsrvCommandDiag msrvCommandDiag = new MsrvCommandDiag(0, mirevelDiagBlockSetChannel);
			if (SendCommandGetAnswer(msrvCommandDiag))
			{
				return true;
			}
			return false;
		}

		public byte[] DiagReadChannel(int idChannel, int size)
		{
			MirevelDiagBlockReadChannel mirevelDiagBlockReadChannel = new MirevelDiagBlockReadChannel(idChannel, size);
			MsrvCommandDiag msrvCommandDiag = new MsrvCommandDiag(0, mirevelDiagBlockReadChannel);
			if (SendCommandGetAnswer(msrvCommandDiag))
			{
				return mirevelDiagBlockReadChannel.Data;
			}
			return null;
		}

		public bool DiagWriteChannel(int idChannel, byte[] data)
		{
			MirevelDiagBlockWriteChannel mirevelDiagBlockWriteChannel = new MirevelDiagBlockWriteChannel(idChannel, data);
			MsrvCommandDiag command = new MsrvCommandDiag(0, mirevelDiagBlockWriteChannel);
			return SendCommandGetAnswer(command);
		}

		/// <summary>
		/// The two listed device types use a service command at address 1 to start the indication.
		/// All others get a diagnostic test block at address 0.
		/// </summary>
		public bool DiagSetInd()
		{
			if (Version.Typ == MirevelDeviceTyp.SKP_12_01 || Version.Typ == MirevelDeviceTyp.SKP_08_03)
			{
				MirevelServiceBlockStartInd block = new MirevelServiceBlockStartInd();
				MirevelServiceBlockBase blockBase = block;
				MsrvCommandService command = new MsrvCommandService(1, blockBase);
				return SendCommandGetAnswer(command);
			}
			bool result = false;
			MirevelDiagBlockTestInd mirevelDiagBlockTestInd = new MirevelDiagBlockTestInd();
			MsrvCommandDiag command2 = new MsrvCommandDiag(0, mirevelDiagBlockTestInd);
			result = SendCommandGetAnswer(command2);
			return result;
		}

		/// <summary>
		/// A negative partialBlock sends a fresh command. Chunk 0 creates the stored command, and
		/// later chunks must use the same address and the same block instance (reference equality)
		/// or fail with a sequence error. Example: 0, 1, 2 with one block succeeds, but a new block
		/// at chunk 1 fails.
		/// </summary>
		public bool ReadDiag(int addr, ref MirevelDiagBlockBase blockBase, int partialBlock)
		{
			MsrvCommandDiag msrvCommandDiag = null;
			if (partialBlock >= 0)
			{
				if (partialBlock == 0)
				{
					_cmdDiag = new MsrvCommandDiag(addr, blockBase);
				}
				else if (_cmdDiag.Addr != addr || _cmdDiag.DiagBase != blockBase)
				{
					LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка последовательности кусочного чтения блока диагностики");
					return false;
				}
				msrvCommandDiag = _cmdDiag;
				msrvCommandDiag.DiagBase.DiagPartialBlock = partialBlock;
			}
			else
			{
				msrvCommandDiag = new MsrvCommandDiag(addr, blockBase);
			}
			// Non-zero addresses get a 16000 ms timeout; address 0 uses the protocol's own
			// timeout.
			if (addr != 0)
			{
				return SendCommandGetAnswer(msrvCommandDiag, 16000);
			}
			return SendCommandGetAnswer(msrvCommandDiag);
		}

		public bool DiagKtsVibroTest(uint vibroPower)
		{
			MirevelDiagBlockKtsVibroTest mirevelDiagBlockKtsVibroTest = new MirevelDiagBlockKtsVibroTest(vibroPower);
			MsrvCommandDiag command = new MsrvCommandDiag(0, mirevelDiagBlockKtsVibroTest);
			return SendCommandGetAnswer(command);
		}

		public bool DiagBeeperTest()
		{
			MirevelDiagBlockBeeperTest mirevelDiagBlockBeeperTest = new MirevelDiagBlockBeeperTest();
			MsrvCommandDiag command = new MsrvCommandDiag(0, mirevelDiagBlockBeeperTest);
			return SendCommandGetAnswer(command);
		}

		public bool DiagRs232Test()
		{
			MirevelDiagBlockRs232Test mirevelDiagBlockRs232Test = new MirevelDiagBlockRs232Test();
			MsrvCommandDiag command = new MsrvCommandDiag(0, mirevelDiagBlockRs232Test);
			return SendCommandGetAnswer(command);
		}

		public bool ReadService(int addr, ref MirevelServiceBlockBase blockBase, int timeoutMsOverride = 0)
		{
			MsrvCommandService command = new MsrvCommandService(addr, blockBase);
			return SendCommandGetAnswer(command, timeoutMsOverride);
		}

		/// <summary>
		/// Follows the same chunk rules as ReadDiag, using _cmdBlockWrite and the block's
		/// PartialBlock.
		/// </summary>
		public bool WriteConfig(int addr, DeviceBlockBase blockBase, int partialBlock)
		{
			MsrvCmdWriteConfig msrvCmdWriteConfig = null;
			if (partialBlock >= 0)
			{
				if (partialBlock == 0)
				{
					_cmdBlockWrite = new MsrvCmdWriteConfig(addr, blockBase);
				}
				else if (_cmdBlockWrite.Addr != addr || _cmdBlockWrite.BlockBase != blockBase)
				{
					LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка последовательности кусочной записи блока конфигурации");
					return false;
				}
				msrvCmdWriteConfig = _cmdBlockWrite;
				msrvCmdWriteConfig.BlockBase.PartialBlock = partialBlock;
			}
			else
			{
				msrvCmdWriteConfig = new MsrvCmdWriteConfig(addr, blockBase);
			}
			if (addr != 0)
			{
				return SendCommandGetAnswer(msrvCmdWriteConfig, 16000);
			}
			return SendCommandGetAnswer(msrvCmdWriteConfig);
		}

		/// <summary>
		/// Follows the same chunk rules as ReadDiag, using _cmdBlockRead. A negative chunk reads
		/// the whole block in one command.
		/// </summary>
		public bool ReadConfig(int addr, ref DeviceBlockBase blockBase, int partialBlock)
		{
			MsrvCmdReadConfig msrvCmdReadConfig = null;
			if (partialBlock >= 0)
			{
				if (partialBlock == 0)
				{
					_cmdBlockRead = new MsrvCmdReadConfig(addr, blockBase);
				}
				else if (_cmdBlockRead.Addr != addr || _cmdBlockRead.BlockBase != blockBase)
				{
					LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка последовательности кусочного чтения блока конфигурации");
					return false;
				}
				msrvCmdReadConfig = _cmdBlockRead;
				msrvCmdReadConfig.BlockBase.PartialBlock = partialBlock;
			}
			else
			{
				msrvCmdReadConfig = new MsrvCmdReadConfig(addr, blockBase);
			}
			if (addr != 0)
			{
				return SendCommandGetAnswer(msrvCmdReadConfig, 16000);
			}
			return SendCommandGetAnswer(msrvCmdReadConfig);
		}

		/// <summary>
		/// Sends raw data as a Mftp subpacket with address and code 0 whatever addr is; addr only
		/// chooses the 16000 ms timeout. Returns the raw answer, or null with LastError set.
		/// </summary>
		public byte[] WriteSbinPacket(int addr, byte[] data)
		{
			int timeoutMsOverride = 0;
			if (addr != 0)
			{
				timeoutMsOverride = 16000;
			}
			byte[] array = _prot.SendPacketGetAnswer(MsrvSubpacket.Mftp, 0, 0, data, timeoutMsOverride);
			if (array == null)
			{
				LastError = _prot.LastError;
			}
			return array;
		}

		public bool InterfaceOpen(MirevelInterfaceType iFace, byte interfaceId, byte dataBits, MirevelSerialParity parity, MirevelSerialStopbits stopBits, uint speed, ushort ifaceTimeout)
		{
			MsrvCmdInterfaceOpen command = new MsrvCmdInterfaceOpen(iFace, interfaceId, dataBits, parity, stopBits, speed, ifaceTimeout);
			return SendCommandGetAnswer(command);
		}

		public bool InterfaceConfig(MirevelInterfaceType iFace, byte interfaceId, byte dataBits, MirevelSerialParity parity, MirevelSerialStopbits stopBits, uint speed, ushort ifaceTimeout)
		{
			MsrvCmdInterfaceOpen command = new MsrvCmdInterfaceOpen(iFace, interfaceId, dataBits, parity, stopBits, speed, ifaceTimeout);
			return SendCommandGetAnswer(command);
		}

		public bool InterfaceClose(MirevelInterfaceType iFace, byte interfaceId)
		{
			MsrvCmdInterfaceClose command = new MsrvCmdInterfaceClose(iFace, interfaceId);
			return SendCommandGetAnswer(command);
		}

		public bool InterfaceSend(MirevelInterfaceType iFace, byte interfaceId, byte[] buffer)
		{
			MsrvCmdInterfaceSend command = new MsrvCmdInterfaceSend(iFace, interfaceId, buffer);
			return SendCommandGetAnswer(command);
		}

		/// <summary>
		/// Empties the MSRV async packet queue so later reads do not return stale packets. Returns
		/// false for other protocols.
		/// </summary>
		public bool InterfaceReadAsyncInit()
		{
			ProtoMsrv protoMsrv = _prot as ProtoMsrv;
			if (protoMsrv != null)
			{
				protoMsrv.ReadPacketAsync.Clean();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Polls the async queue every 20 ms until a packet arrives or msTimeout passes. A 100 ms
		/// timeout allows about five polls. Protocols other than MSRV just sleep for the full
		/// timeout and return null.
		/// </summary>
		public byte[] InterfaceReadAsync(int msTimeout)
		{
			ProtoMsrv readProto = _prot as ProtoMsrv;
			if (readProto == null)
			{
				System.Threading.Thread.Sleep(msTimeout);
				return null;
			}
			int tickCount = Environment.TickCount;
			object obj = readProto.ReadPacketAsync.Get();
			while (obj == null)
			{
				System.Threading.Thread.Sleep(20);
				// Subtracting TickCount values still gives the elapsed time when the counter wraps
				// past int.MaxValue.
				if (Environment.TickCount - tickCount > msTimeout)
				{
					return null;
				}
				obj = readProto.ReadPacketAsync.Get();
			}
			MsrvPacket msrvPacket = (MsrvPacket)obj;
			return msrvPacket.Data;
		}

		/// <summary>
		/// On failure atReply is set to an empty string, and LastError holds the protocol error.
		/// </summary>
		public bool ModemExecAt(string atCmd, out string atReply)
		{
			MsrvCmdExecAt msrvCmdExecAt = new MsrvCmdExecAt(atCmd);
			if (SendCommandGetAnswer(msrvCmdExecAt))
			{
				atReply = msrvCmdExecAt.AtReply;
				return true;
			}
			atReply = "";
			return false;
		}
	}
}
