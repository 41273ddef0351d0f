using System;
using System.IO;


namespace SolteRex
{
	/// <summary>
	/// A serial port listed in HKLM\HARDWARE\DEVICEMAP\SERIALCOMM (Hardware.EnumSerial): Name is
	/// the value name (the device, e.g. \Device\Serial0), Desc its data (the port, e.g. COM1).
	/// </summary>
	public class SerialDeviceInfo
	{
		public string Name { get; set; }
		public string Desc { get; set; }
	}


	/// <summary>
	/// The operating system the program runs on.
	/// </summary>
	public class OperatingSystemInfo
	{
		public string Name => Environment.OSVersion.VersionString;
		public Version Version => Environment.OSVersion.Version;
		public bool Is64Bit => Environment.Is64BitOperatingSystem;
	}


	/// <summary>
	/// The .NET runtime the program runs on.
	/// </summary>
	public class FrameworkInfo
	{
		public Version Version => Environment.Version;
		public bool Is64BitProcess => Environment.Is64BitProcess;
	}


	/// <summary>
	/// The processor, as the environment describes it (the name is null where the system doesn't set
	/// PROCESSOR_IDENTIFIER).
	/// </summary>
	public class ProcessorInfo
	{
		public string Name => Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER");
		public int Count => Environment.ProcessorCount;
	}


	/// <summary>
	/// Memory of the program: its working set in bytes.
	/// </summary>
	public class MemoryInfo
	{
		public long WorkingSet => Environment.WorkingSet;
	}


	/// <summary>
	/// The monitors: how many, and the size of the primary one in pixels.
	/// </summary>
	public class MonitorInfo
	{
		public int Count => System.Windows.Forms.Screen.AllScreens.Length;
		public int Width => System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
		public int Height => System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
	}


	/// <summary>
	/// Folders of the operating system.
	/// </summary>
	public class HardwareFolders
	{
		public string WindowsFolder => Environment.GetFolderPath(Environment.SpecialFolder.Windows);
		public string SystemFolder => Environment.SystemDirectory;
		public string TempFolder => Path.GetTempPath();
	}
}
