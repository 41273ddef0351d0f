// Stand-in for a Mirevel panel: the panel is a device, not rebuilt. This part answers the
// diagnostic and service reads from the panel's state (zones, power, outputs, temperature, tamper,
// modem, radio sensors, a touched key) and the searches for 1-Wire and radio sensors from the
// sensors it holds. Layouts are those the MirevelDiagBlock* and MirevelServiceBlock* decoders read.
using System;
using System.Collections.Generic;
using System.Text;
using SolteRex;


namespace MirevelDevice
{
	public partial class MirevelDeviceStub
	{
		public const int SHL_COUNT_MAX = 16;			// MirevelDiagBlockShls
		public const int DS18_COUNT = 8;				// MsrvCmdSearchDs1820, MirevelDiagBlockExDs18
		public const int RAZDEL_STATE_COUNT = 16;		// MirevelDiagBlockRcd

		private const int KEY_SIZE = 8;
		private const int MODEM_PHONE_SIZE = 16;
		private const int MODEM_VER_SIZE = 64;
		private const int MODEM_ID_SIZE = 16;
		private const int SIM_NUMBER_SIZE = 8;
		private const int RADIO_RECORD_SIZE = 16;
		private const int RADIO_SEARCH_SIZE = 1 + RADIO_RECORD_SIZE + 1;	// mode, sensor, time limit
		private const byte RADIO_SEARCH_START = 2;
		private const byte RADIO_SEARCH_CONTINUE = 3;

		// Panels whose radio diagnostics hold 64 detectors and two noise bytes (Stemax_TR_Astra: 66)
		private static readonly MirevelDeviceTyp[] Radio64 =
		{
			MirevelDeviceTyp.STEMAX_SX410, MirevelDeviceTyp.Mirag_S4, MirevelDeviceTyp.LiviSmartHub,
			MirevelDeviceTyp.LiviSmartHub4G, MirevelDeviceTyp.STEMAX_RX410, MirevelDeviceTyp.STEMAX_SX810,
			MirevelDeviceTyp.STEMAX_SX812, MirevelDeviceTyp.STEMAX_SX820, MirevelDeviceTyp.STEMAX_MX810,
			MirevelDeviceTyp.STEMAX_ESP, MirevelDeviceTyp.Mirag_M8_04, MirevelDeviceTyp.STEMAX_MX820,
			MirevelDeviceTyp.STEMAX_MX840, MirevelDeviceTyp.Mirag_A4_04, MirevelDeviceTyp.Mirag_A8_04,
			MirevelDeviceTyp.Mirag_A8_05
		};

		private ShlState[] _shls;
		private DallasRomId _touchKey;
		private bool _isNewKey;
		private bool _isDsSearch;
		private bool _isRadioSearch;


		/// <summary>
		/// One zone (loop) of the panel.
		/// </summary>
		public class ShlState
		{
			public DiagShlZone Zone { get; set; } = DiagShlZone.Norm;

			public DiagShlState State { get; set; } = DiagShlState.Norm;

			public float U { get; set; } = 9.5f;

			/// <summary>
			/// The partition whose guard the zone follows.
			/// </summary>
			public int Razdel { get; set; }
		}


		/// <summary>
		/// A 1-Wire temperature sensor on the panel's bus.
		/// </summary>
		public class TempSensor
		{
			public DallasRomId Rom { get; set; }

			public float Value { get; set; }
		}


		/// <summary>
		/// A radio detector in range: unbound until a search binds it to the addresses asked for.
		/// </summary>
		public class RadioSensor
		{
			public byte Clver { get; set; }

			public byte Info { get; set; }

			public ushort Secret { get; set; }

			public ushort Sign { get; set; }

			public bool IsBound { get; set; }

			public byte AdrPhy { get; set; }

			public byte AdrLog { get; set; }

			public ushort TimeLink { get; set; }

			public sbyte Rssi { get; set; } = -60;

			public byte Lqi { get; set; } = 100;
		}


		/// <summary>
		/// The panel's zones, as many as Device.xml gives its type (at most 16).
		/// </summary>
		public ShlState[] Shls
		{
			get
			{
				lock (_lock)
				{
					if (_shls == null)
					{
						_shls = new ShlState[Math.Min(TableCount(() => MirevelDeviceModelConst.GetShlsCount(Typ)), SHL_COUNT_MAX)];
						for (int i = 0; i < _shls.Length; i++)
						{
							_shls[i] = new ShlState();
						}
					}
					return _shls;
				}
			}
		}

		/// <summary>
		/// Voltage of the main supply; 0 when it is absent.
		/// </summary>
		public float PowerU { get; set; } = 13.2f;

		/// <summary>
		/// Voltage of the battery; 0 when it is absent, below BATTERY_LOW it is discharged.
		/// </summary>
		public float BatteryU { get; set; } = 12.6f;

		public const float BATTERY_LOW = 11.0f;

		public float Temperature { get; set; } = 24.5f;

		public bool IsTamperOpen { get; set; }

		public byte ModemCsq { get; set; } = 21;

		public string Imei { get; set; } = "";

		public float Balance { get; set; }

		public List<TempSensor> TempSensors { get; } = new List<TempSensor>();

		public List<RadioSensor> RadioSensors { get; } = new List<RadioSensor>();


		/// <summary>
		/// A key touches the reader: the next key read (diagnostic Touch, service GetTm, GetTm2)
		/// gives it as new.
		/// </summary>
		public void TouchKey(DallasRomId key)
		{
			lock (_lock)
			{
				_touchKey = new DallasRomId(Mem.Clone(key.Buffer));
				_isNewKey = true;
			}
		}


		private static int TableCount(Func<int> count)
		{
			try
			{
				return count();
			}
			catch (Exception)
			{
				// A type that Device.xml lacks has none
				return 0;
			}
		}


		/// <summary>
		/// [diagnostic code, request data]; the answer is [code, block].
		/// </summary>
		private MsrvCommandResult Diag(byte[] request, ref byte[] answer)
		{
			if (request.Length < 1)
			{
				return MsrvCommandResult.DataSmaller;
			}

			MsrvCommandDiagCode code = (MsrvCommandDiagCode)request[0];
			MsrvCommandResult result = CheckSize(request, 1);
			if (result != MsrvCommandResult.Ok)
			{
				return result;
			}

			ByteList list = new ByteList();
			list.AddByte8((byte)code);
			switch (code)
			{
			case MsrvCommandDiagCode.Tamper: DiagTamper(list); break;
			case MsrvCommandDiagCode.Rcd: DiagRcd(list); break;
			case MsrvCommandDiagCode.Power: DiagPower(list); break;
			case MsrvCommandDiagCode.Shl: DiagShls(list); break;
			case MsrvCommandDiagCode.Modem_1: DiagModem(list); break;
			case MsrvCommandDiagCode.Balance: DiagBalance(list); break;
			case MsrvCommandDiagCode.Output: DiagOutputs(list); break;
			case MsrvCommandDiagCode.Temp: DiagTemp(list); break;
			case MsrvCommandDiagCode.ExDs18: DiagExDs18(list); break;
			case MsrvCommandDiagCode.Talralia: DiagRadio(list); break;
			case MsrvCommandDiagCode.Touch: DiagTouch(list); break;
			default: return MsrvCommandResult.UnknowDiagOperation;
			}

			answer = list.Buffer;
			return MsrvCommandResult.Ok;
		}


		/// <summary>
		/// Time LE16, zone, state, event.
		/// </summary>
		private void DiagTamper(ByteList list)
		{
			DiagTamperState state = IsTamperOpen ? DiagTamperState.Fault : DiagTamperState.Ok;
			list.AddByte16(0, Endianess.Little);
			list.AddByte8((byte)state);
			list.AddByte8((byte)state);
			list.AddByte8(0);
		}


		/// <summary>
		/// Mode, tasks and counters (17 bytes), 12 reserved, then the mode of 16 partitions.
		/// </summary>
		private void DiagRcd(ByteList list)
		{
			list.AddByte8((byte)(Array.IndexOf(Guard, true) >= 0 ? DiagModeRcd.On : DiagModeRcd.Off));
			list.AddBuffer(new byte[17 + 12]);
			for (int i = 0; i < RAZDEL_STATE_COUNT; i++)
			{
				list.AddByte8((byte)(i < Guard.Length && Guard[i] ? DiagModeRcd.On : DiagModeRcd.Off));
			}
		}


		/// <summary>
		/// State, previous state, then the sources main, battery, second battery, reserve supply
		/// and control: ADC LE16, voltage (float), counter LE16, zone, state.
		/// </summary>
		private void DiagPower(ByteList list)
		{
			DiagPowerZone battery = BatteryU <= 0 ? DiagPowerZone.Unknow : BatteryU < BATTERY_LOW ? DiagPowerZone.Discharge : DiagPowerZone.Norm;

			list.AddByte8(0);
			list.AddByte8(0);
			AddPowerSource(list, PowerU, PowerU > 0 ? DiagPowerZone.Norm : DiagPowerZone.Unknow);
			AddPowerSource(list, BatteryU, battery);
			AddPowerSource(list, 0, DiagPowerZone.Unknow);
			AddPowerSource(list, 0, DiagPowerZone.Unknow);
			AddPowerSource(list, 0, DiagPowerZone.Unknow);
		}


		private static void AddPowerSource(ByteList list, float u, DiagPowerZone zone)
		{
			list.AddByte16(0, Endianess.Little);
			list.AddBuffer(BitConverter.GetBytes(u));
			list.AddByte16(0, Endianess.Little);
			list.AddByte8((byte)zone);
			list.AddByte8((byte)zone);
		}


		/// <summary>
		/// Count, supply voltage (float), power mode, task, time LE16, pause; then per zone ADC
		/// LE16, voltage (float), zone, state, mode, three timers LE16.
		/// </summary>
		private void DiagShls(ByteList list)
		{
			ShlState[] shls = Shls;

			list.AddByte8(shls.Length);
			list.AddBuffer(BitConverter.GetBytes(PowerU));
			list.AddByte8(0);
			list.AddByte8(0);
			list.AddByte16(0, Endianess.Little);
			list.AddByte8(0);
			foreach (ShlState shl in shls)
			{
				bool guard = shl.Razdel >= 0 && shl.Razdel < Guard.Length && Guard[shl.Razdel];

				list.AddByte16(0, Endianess.Little);
				list.AddBuffer(BitConverter.GetBytes(shl.U));
				list.AddByte8((byte)shl.Zone);
				list.AddByte8((byte)shl.State);
				list.AddByte8((byte)(guard ? DiagShlMode.On : DiagShlMode.Not_def));
				list.AddByte16(0, Endianess.Little);
				list.AddByte16(0, Endianess.Little);
				list.AddByte16(0, Endianess.Little);
			}
		}


		/// <summary>
		/// 15 state bytes, call error LE16, the phones, modem version, IMSIs and IMEI as text of
		/// fixed width, the registration.
		/// </summary>
		private void DiagModem(ByteList list)
		{
			list.AddByte8((byte)DiagModemState.Ready);
			list.AddBuffer(new byte[12]);
			list.AddByte8(ModemCsq);
			list.AddByte8(0);
			list.AddByte16(0, Endianess.Little);
			list.AddBuffer(new byte[MODEM_PHONE_SIZE * 2]);
			list.AddBuffer(Text("Stand-in modem", MODEM_VER_SIZE));
			list.AddBuffer(new byte[MODEM_ID_SIZE * 2]);
			list.AddBuffer(Text(Imei, MODEM_ID_SIZE));
			list.AddByte8(0);
		}


		private static byte[] Text(string text, int size)
		{
			byte[] buffer = new byte[size];
			byte[] bytes = Encoding.ASCII.GetBytes(text);
			Array.Copy(bytes, buffer, Math.Min(bytes.Length, size - 1));
			return buffer;
		}


		/// <summary>
		/// Per SIM: detected, balance and its minimum (floats); then the two own numbers as packed
		/// digits. Only SIM 1 is fitted and its number is unknown.
		/// </summary>
		private void DiagBalance(ByteList list)
		{
			list.AddByte8(1);
			list.AddBuffer(BitConverter.GetBytes(Balance));
			list.AddBuffer(BitConverter.GetBytes(0f));
			list.AddByte8(0);
			list.AddBuffer(BitConverter.GetBytes(0f));
			list.AddBuffer(BitConverter.GetBytes(0f));
			list.AddBuffer(Mem.Set(SIM_NUMBER_SIZE * 2, 0xFF));
		}


		/// <summary>
		/// Count (the outputs Device.xml gives the type), then per output state, tactic, info.
		/// The outputs are the relays.
		/// </summary>
		private void DiagOutputs(ByteList list)
		{
			int count = Math.Min(TableCount(() => MirevelDeviceModelConst.GetOutputsCount(Typ)), RELE_COUNT);

			list.AddByte8(count);
			for (int i = 0; i < count; i++)
			{
				list.AddByte8(Rele[i] ? 1 : 0);
				list.AddByte8(0);
				list.AddByte8(0);
			}
		}


		/// <summary>
		/// Present, value (float).
		/// </summary>
		private void DiagTemp(ByteList list)
		{
			list.AddByte8(1);
			list.AddBuffer(BitConverter.GetBytes(Temperature));
		}


		/// <summary>
		/// Index LE32, step LE32, then 8 sensors: ROM id, temperature (float), present, 3
		/// reserved.
		/// </summary>
		private void DiagExDs18(ByteList list)
		{
			list.AddByte32(0, Endianess.Little);
			list.AddByte32(0, Endianess.Little);
			for (int i = 0; i < DS18_COUNT; i++)
			{
				TempSensor sensor = i < TempSensors.Count ? TempSensors[i] : null;
				list.AddBuffer(sensor != null ? sensor.Rom.Buffer : new byte[KEY_SIZE]);
				list.AddBuffer(BitConverter.GetBytes(sensor != null ? sensor.Value : 0f));
				list.AddByte8(sensor != null ? 1 : 0);
				list.AddBuffer(new byte[3]);
			}
		}


		/// <summary>
		/// Count of bound detectors, then 32 records (64 or 66 and two noise bytes for the types
		/// that have them): addresses, RSSI, LQI, time LE16, state, zone, state, mode, three timers.
		/// </summary>
		private void DiagRadio(ByteList list)
		{
			List<RadioSensor> bound = RadioSensors.FindAll(sensor => sensor.IsBound);
			int records = Typ == MirevelDeviceTyp.Stemax_TR_Astra ? 66 : Array.IndexOf(Radio64, Typ) >= 0 ? 64 : 32;

			list.AddByte8(bound.Count);
			for (int i = 0; i < records; i++)
			{
				if (i >= bound.Count)
				{
					list.AddBuffer(new byte[RADIO_RECORD_SIZE]);
					continue;
				}

				RadioSensor sensor = bound[i];
				list.AddByte8(sensor.AdrPhy);
				list.AddByte8(sensor.AdrLog);
				list.AddByte8((byte)sensor.Rssi);
				list.AddByte8(sensor.Lqi);
				list.AddByte16(1, Endianess.Little);
				list.AddByte8(0);
				list.AddByte8((byte)DiagShlZone.Norm);
				list.AddByte8((byte)DiagShlState.Norm);
				list.AddByte8(0);
				list.AddBuffer(new byte[6]);
			}

			if (records > 32)
			{
				list.AddByte8(0xFF);
				list.AddByte8(0xFF);
			}
		}


		/// <summary>
		/// Block time LE16, period LE16, mode, new-key flag, the key; a key is new once.
		/// </summary>
		private void DiagTouch(ByteList list)
		{
			list.AddByte16(0, Endianess.Little);
			list.AddByte16(0, Endianess.Little);
			list.AddByte8((byte)DiagModeTouch.Single);
			list.AddByte8(_isNewKey ? 1 : 0);
			list.AddBuffer(_touchKey != null ? _touchKey.Buffer : new byte[KEY_SIZE]);
			_isNewKey = false;
		}


		/// <summary>
		/// [service code, request data]; the answer data: the key touched since the last read, or
		/// eight 0xFF when there is none.
		/// </summary>
		private MsrvCommandResult Service(byte[] request, ref byte[] answer)
		{
			if (request.Length < 1)
			{
				return MsrvCommandResult.DataSmaller;
			}

			switch ((MsrvCommandServiceCode)request[0])
			{
			case MsrvCommandServiceCode.GetTm:
			case MsrvCommandServiceCode.GetTm2:
				MsrvCommandResult result = CheckSize(request, 1);
				if (result != MsrvCommandResult.Ok)
				{
					return result;
				}

				answer = _isNewKey ? Mem.Clone(_touchKey.Buffer) : Mem.Set(KEY_SIZE, 0xFF);
				_isNewKey = false;
				return MsrvCommandResult.Ok;

			default:
				return MsrvCommandResult.UnknowDiagOperation;
			}
		}


		/// <summary>
		/// No data. The first request starts the search and is still running; the next one
		/// answers 8 ROM ids, zero where there is no sensor.
		/// </summary>
		private MsrvCommandResult SearchDs1820(byte[] request, ref byte[] answer)
		{
			MsrvCommandResult result = CheckSize(request, 0);
			if (result != MsrvCommandResult.Ok)
			{
				return result;
			}

			if (_isDsSearch == false)
			{
				_isDsSearch = true;
				return MsrvCommandResult.CmdExecute;
			}

			_isDsSearch = false;
			ByteList list = new ByteList();
			for (int i = 0; i < DS18_COUNT; i++)
			{
				list.AddBuffer(i < TempSensors.Count ? TempSensors[i].Rom.Buffer : new byte[KEY_SIZE]);
			}

			answer = list.Buffer;
			return MsrvCommandResult.Ok;
		}


		/// <summary>
		/// [mode, sensor record, time limit]: mode 2 starts a search, 3 asks for its result. The
		/// first unbound detector in range is bound to the physical and logical address and time
		/// slot of the request and answered as a sensor record; till then the search runs.
		/// </summary>
		private MsrvCommandResult ManageRadioSensors(byte[] request, ref byte[] answer)
		{
			MsrvCommandResult result = CheckSize(request, RADIO_SEARCH_SIZE);
			if (result != MsrvCommandResult.Ok)
			{
				return result;
			}

			ByteList asked = new ByteList(request);
			byte mode = asked.GetByte8();
			byte adrPhy = asked.GetByte8();
			byte adrLog = asked.GetByte8();
			asked.GetBuffer(11);
			ushort timeLink = asked.GetByte16(Endianess.Little);

			if (mode == RADIO_SEARCH_START)
			{
				_isRadioSearch = true;
				return MsrvCommandResult.CmdExecute;
			}

			if (mode != RADIO_SEARCH_CONTINUE)
			{
				return MsrvCommandResult.UnknowParam;
			}

			if (_isRadioSearch == false)
			{
				return MsrvCommandResult.Error;
			}

			RadioSensor sensor = RadioSensors.Find(s => s.IsBound == false);
			if (sensor == null)
			{
				return MsrvCommandResult.CmdExecute;
			}

			_isRadioSearch = false;
			sensor.IsBound = true;
			sensor.AdrPhy = adrPhy;
			sensor.AdrLog = adrLog;
			sensor.TimeLink = timeLink;

			ByteList list = new ByteList();
			list.AddByte8(sensor.AdrPhy);
			list.AddByte8(sensor.AdrLog);
			list.AddByte8(0);
			list.AddByte8(sensor.Clver);
			list.AddByte8(sensor.Info);
			list.AddByte8(0);
			list.AddByte16(sensor.Secret, Endianess.Little);
			list.AddByte16(sensor.Sign, Endianess.Little);
			list.AddByte16(0, Endianess.Little);
			list.AddByte8(0);
			list.AddByte16(sensor.TimeLink, Endianess.Little);
			list.AddByte8(0);

			answer = list.Buffer;
			return MsrvCommandResult.Ok;
		}
	}
}
