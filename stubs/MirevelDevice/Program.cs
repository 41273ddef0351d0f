// Stand-in for a Mirevel panel: the panel is a device, not rebuilt. This is its command line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using SolteRex;


namespace MirevelDevice
{
	/// <summary>
	/// MirevelDevice.exe [--port 6101] [--typ Mirag_A4_02|54] [--serial 1] [--ver 1.0[.b]] [--pass 11111] [--call host:port]
	/// [--ds ROMID[=t]]... [--radio class:info]... [--key ROMID]
	/// Listens on 127.0.0.1 until Ctrl+C; with --call it also calls in to host:port as over GPRS. ROMID: 16 hex
	/// digits, family first; --ds adds a 1-Wire temperature sensor, --radio a radio detector in range, --key
	/// touches a key to the reader.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = MirevelDeviceStub.PORT_DEFAULT;
			MirevelDeviceTyp typ = MirevelDeviceTyp.Mirag_A4_02;
			uint serial = 1;
			MirevelDeviceVersion version = new MirevelDeviceVersion(1, 0, 0, 0, 0, 0, 0);
			string pass = MirevelDeviceStub.PASS_DEFAULT;
			string callHost = null;
			int callPort = 0;
			List<MirevelDeviceStub.TempSensor> ds = new List<MirevelDeviceStub.TempSensor>();
			List<MirevelDeviceStub.RadioSensor> radio = new List<MirevelDeviceStub.RadioSensor>();
			DallasRomId key = null;

			try
			{
				for (int i = 0; i < args.Length; i++)
				{
					string value = i + 1 < args.Length ? args[i + 1] : "";
					switch (args[i])
					{
					case "--port": port = int.Parse(value); i++; break;
					case "--typ": typ = (MirevelDeviceTyp)Enum.Parse(typeof(MirevelDeviceTyp), value, true); i++; break;
					case "--serial": serial = uint.Parse(value); i++; break;
					case "--ver": version = ParseVersion(value); i++; break;
					case "--pass": pass = value; i++; break;
					case "--call": callHost = value.Split(':')[0]; callPort = int.Parse(value.Split(':')[1]); i++; break;
					case "--ds": ds.Add(ParseTempSensor(value)); i++; break;
					case "--radio": radio.Add(ParseRadioSensor(value)); i++; break;
					case "--key": key = ParseRomId(value); i++; break;
					default: throw new ArgumentException(args[i]);
					}
				}
			}
			catch (Exception exc)
			{
				Console.Error.WriteLine("Неверный аргумент: " + exc.Message);
				Console.Error.WriteLine("MirevelDevice.exe [--port 6101] [--typ Mirag_A4_02|54] [--serial 1] [--ver 1.0[.b]] [--pass 11111] [--call host:port] [--ds ROMID[=t]]... [--radio class:info]... [--key ROMID]");
				return 1;
			}

			SLibX.DelTraceMod = (level, mod, text) => Console.WriteLine("{0} {1}: {2}", level, mod, text);

			MirevelDeviceStub device = new MirevelDeviceStub(typ, serial, version, pass);
			device.TempSensors.AddRange(ds);
			device.RadioSensors.AddRange(radio);
			if (key != null)
			{
				device.TouchKey(key);
			}
			device.Start(port);
			Console.WriteLine("Прибор {0} ({1}), S/N {2}, версия {3}: 127.0.0.1:{4}, Ctrl+C - выход",
				MirevelDevices.GetDesc(typ), typ, serial, version.ToStringCompact(false), device.Port);
			if (callHost != null)
			{
				try
				{
					device.ConnectTo(callHost, callPort);
					Console.WriteLine("Вызов {0}:{1}", callHost, callPort);
				}
				catch (System.Net.Sockets.SocketException exc)
				{
					Console.Error.WriteLine("Нет связи с {0}:{1}: {2}", callHost, callPort, exc.Message);
				}
			}

			ManualResetEvent stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (sender, e) =>
			{
				e.Cancel = true;
				stop.Set();
			};
			stop.WaitOne();

			device.Stop();
			return 0;
		}


		/// <summary>
		/// "hi.lo" or "hi.lo.lit", the letter a number or a lower-case letter (2.5.b).
		/// </summary>
		private static MirevelDeviceVersion ParseVersion(string text)
		{
			string[] parts = text.Split('.');
			byte lit = 0;
			if (parts.Length > 2)
			{
				lit = char.IsDigit(parts[2][0]) ? byte.Parse(parts[2]) : (byte)parts[2][0];
			}

			return new MirevelDeviceVersion(byte.Parse(parts[0]), byte.Parse(parts[1]), lit, 0, 0, 0, 0);
		}


		/// <summary>
		/// 16 hex digits, the bytes in the order the panel holds them (family first).
		/// </summary>
		private static DallasRomId ParseRomId(string text)
		{
			if (text.Length != 16)
			{
				throw new ArgumentException(text);
			}

			return new DallasRomId(DallasRomId.TextToKey(text, 3));
		}


		/// <summary>
		/// "ROMID" or "ROMID=temperature" (invariant decimal point).
		/// </summary>
		private static MirevelDeviceStub.TempSensor ParseTempSensor(string text)
		{
			string[] parts = text.Split('=');
			MirevelDeviceStub.TempSensor sensor = new MirevelDeviceStub.TempSensor();
			sensor.Rom = ParseRomId(parts[0]);
			sensor.Value = parts.Length > 1 ? float.Parse(parts[1], CultureInfo.InvariantCulture) : 0;
			return sensor;
		}


		/// <summary>
		/// "class:info", two bytes (49:48 is a KTS detector).
		/// </summary>
		private static MirevelDeviceStub.RadioSensor ParseRadioSensor(string text)
		{
			string[] parts = text.Split(':');
			MirevelDeviceStub.RadioSensor sensor = new MirevelDeviceStub.RadioSensor();
			sensor.Clver = byte.Parse(parts[0]);
			sensor.Info = byte.Parse(parts[1]);
			return sensor;
		}
	}
}
