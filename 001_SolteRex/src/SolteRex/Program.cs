/*
 * Holds the application's global state in the static Program class: version info, the XML-backed
 * AppConfig, the log file and the F1 help command. Init must run first on the GUI thread. It loads
 * the configuration from an .xml file beside the executable, creates the logger, builds the help
 * command and hooks application events, and Exit writes the configuration back. Trace methods
 * format lines with a time, a one-letter level tag and a padded module name, then pass them to the
 * logger. Init hands TraceMod and TraceDump to SLibX so library code logs into the same file.
 * WindowPreferences keeps window geometry inside AppConfig and restores it clamped to the virtual
 * screen.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Reflection;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading;


namespace SolteRex
{
	public class ConfigSerial
	{
		public string Name { get; set; }
		public int Baudrate { get; set; }
	}


	public class ConfigEth
	{
		public string Addr { get; set; }
		public string Mask { get; set; }
		public string Gateway { get; set; }
		public string Port { get; set; }
	}


	public class ConfigWifi
	{
		public string Addr { get; set; }
		public string Port { get; set; }
		public string SSID { get; set; }
		public string Pass { get; set; }
	}


	public class ConfigGprs
	{
		public string Port { get; set; }
	}


	// Xml Serialize
	[System.Xml.Serialization.XmlRoot("Application")]
	public class AppConfig
	{
		public string SbinPath { get; set; }               // путь и к файлу прошивки, например: "D:\C#\IND-012_eth\SBOOT_eth.bin"
		/// <summary>
		/// Number of device I/O attempts; LoadConfig resets any value below 1 to 3 but keeps -1.
		/// </summary>
		public int DeviceIOAttempts { get; set; }
		public int SmartIO { get; set; }                   // старттестер

		// Settings
		// настройки последнего сеанса работы со связью
		public ushort PortGprs { get; set; }               // порт для отображения данных по GPRS соединению
		public uint LastDeviceSerial { get; set; }         // серийный код последнего обработанного устройства

		// окно
		public WindowPreferences PrefMain { get; set; }

		// окно
		public WindowPreferences PrefWriteReadBase { get; set; }
		public bool IsWriteReadBaseExpanded { get; set; }

		// окно
		public WindowPreferences PrefConfig { get; set; }

		// окно
		public WindowPreferences PrefOutputReact { get; set; }

		// окно
		public DranorixTimeLink TalraliaSensTimeLink { get; set; }
		public string RssiGraphEnable { get; set; }

		/// <summary>
		/// Indexes into FolderPaths, one remembered folder per dialog kind;
		/// GetInitialFolderOrDefault accepts only these seven values.
		/// </summary>
		public const int PATH_IDX_EXPORT_JOURNAL    = 0;
		public const int PATH_IDX_EXPORT_KEYS				= 1;
		public const int PATH_IDX_IMPORT_KEYS				= 2;
		public const int PATH_IDX_IMPORT_CONFIG			= 3;
		public const int PATH_IDX_CONNECT_SERVER		= 4;
		public const int PATH_IDX_EXPORT_SENS_STAT	= 5;
		public const int PATH_IDX_IMPORT_SENS_STAT	= 6;

		public ObservableCollection<string> FolderPaths { get; set; }
		/// <summary>
		/// A const is not serialized, so this only seeds PortGprs in the constructor.
		/// </summary>
		private const int PORT_GPRS_DEFAULT = 8088;
		/// <summary>
		/// A public field, so XmlSerializer stores it like the properties; LoadConfig casts it to
		/// DebugLevel.
		/// </summary>
		public int Debug;


		/// <summary>
		/// XmlSerializer calls this constructor before applying stored values, so these assignments
		/// are the defaults for any element missing from the file and for a config created when
		/// loading fails.
		/// </summary>
		public AppConfig()
		{
			FolderPaths = new ObservableCollection<string>();
			DeviceIOAttempts = 3;
			PortGprs = PORT_GPRS_DEFAULT;

			RssiGraphEnable = "Нет";

			PrefMain = new WindowPreferences();
			PrefWriteReadBase = new WindowPreferences();
			IsWriteReadBaseExpanded = false;
			PrefConfig = new WindowPreferences();
			PrefOutputReact = new WindowPreferences();
			TalraliaSensTimeLink = DranorixTimeLink.Minute_1;
		}
	}


	public class WindowPreferences
	{
		private double _windowTop;
		private double _windowLeft;
		private double _windowHeight;
		private double _windowWidth;
		private WindowState _windowState;


		public double WindowTop
		{
			get { return _windowTop; }
			set { _windowTop = value; }
		}
		public double WindowLeft
		{
			get { return _windowLeft; }
			set { _windowLeft = value; }
		}
		public double WindowHeight
		{
			get { return _windowHeight; }
			set { _windowHeight = value; }
		}
		public double WindowWidth
		{
			get { return _windowWidth; }
			set { _windowWidth = value; }
		}
		public WindowState WindowState
		{
			get { return _windowState; }
			set { _windowState = value; }
		}

		/// <summary>
		/// All-zero geometry means nothing was ever saved, since the constructor starts from zeros;
		/// the flag is computed, so it is kept out of the XML.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public bool IsValid
		{
			get
			{
				return _windowTop != 0 || _windowLeft != 0 || _windowHeight != 0 || _windowWidth != 0;
			}
		}


		public WindowPreferences()
		{
			WindowTop		= 0;
			WindowLeft	= 0;
			WindowHeight	= 0;
			WindowWidth	= 0;
			WindowState	= WindowState.Normal;
		}


		/// <summary>
		/// A minimized window is skipped, so the values from the last save of a non-minimized
		/// window remain and a minimized state is not stored by this method.
		/// </summary>
		public void Save(Window wnd)
		{
			if (wnd.WindowState != WindowState.Minimized)
			{
				WindowHeight	= wnd.Height;
				WindowWidth	= wnd.Width;
				WindowTop		= wnd.Top;	// save position
				WindowLeft	= wnd.Left;
				WindowState = wnd.WindowState;
			}
		}


		/// <summary>
		/// Clamps the stored values first and keeps the clamped values in this object. Without
		/// stored values the window is centred instead, which WPF applies only if this runs before
		/// the window is shown.
		/// </summary>
		public void Load(Window wnd)
		{
			if (IsValid)
			{
				// Size is limited before position because MoveIntoView uses the height and width.
				SizeToFit();
				MoveIntoView();
				wnd.Height		= WindowHeight;
				wnd.Width		= WindowWidth;
				wnd.Top			= WindowTop;
				wnd.Left		= WindowLeft;
				wnd.WindowState	= WindowState;
			}
			else
			{
				wnd.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			}
		}


		private void SizeToFit()
		{
			if (_windowHeight > SystemParameters.VirtualScreenHeight)
			{
				_windowHeight = SystemParameters.VirtualScreenHeight;
			}

			if (_windowWidth > SystemParameters.VirtualScreenWidth)
			{
				_windowWidth = SystemParameters.VirtualScreenWidth;
			}
		}


		/// <summary>
		/// Pulls the window back if more than half of it lies past the bottom or right edge, then
		/// forces non-negative coordinates. Example with a 1080-high virtual screen: top 900 and
		/// height 400 give 900 + 200 &gt; 1080, so top becomes 680.
		/// </summary>
		private void MoveIntoView()
		{
			if (_windowTop + _windowHeight / 2 > SystemParameters.VirtualScreenHeight)
			{
				_windowTop = SystemParameters.VirtualScreenHeight - _windowHeight;
			}

			if (_windowLeft + _windowWidth / 2 > SystemParameters.VirtualScreenWidth)
			{
				_windowLeft = SystemParameters.VirtualScreenWidth - _windowWidth;
			}

			if (_windowTop < 0)
			{
				_windowTop = 0;
			}

			if (_windowLeft < 0)
			{
				_windowLeft = 0;
			}
		}
	}



	// Глобальные данные и методы программы
	public static class Program
	{
		private static ModuleVersion	_version;
		private static DebugLevel			_debugLevel;
		private static Logger					_logger;

		private static DateTime				_startTime;

		/// <summary>
		/// Assigned in LoadConfig, so it stays null until Init has run.
		/// </summary>
		public static AppConfig				Config;

		private static RoutedUICommand	_helpCommand;
		private static string						_helpFileName;


		public static string Title
		{
			get { return _version.Title; }
			set { _version.Title = value; }
		}


		public static ModuleVersion Version
		{
			get { return _version; }
			set { _version = value; }
		}


		/// <summary>
		/// Location of the entry assembly, or an empty string when there is none; FileName, ExeName
		/// and DirName derive from it, and the .xml, .log, .chm and .tst paths all sit beside it.
		/// </summary>
		public static string ExePath
		{
			get
			{
				Assembly entryAssembly = Assembly.GetEntryAssembly();

				string exePath = "";

				if (entryAssembly != null)
				{
					exePath = entryAssembly.Location;
				}

				return exePath;
			}
		}


		public static string FileName
		{
			get { return Path.GetFileName(ExePath); }
		}


		public static string ExeName
		{
			get { return Path.GetFileNameWithoutExtension(FileName); }
		}


		public static string DirName
		{
			get { return Path.GetDirectoryName(ExePath); }
		}


		public static DateTime StartTime
		{
			get { return _startTime; }
			set { _startTime = value; }
		}


		public static DebugLevel DebugLevel
		{
			get	{ return _debugLevel; }
			set	{
				if (_debugLevel != value)
				{
					_debugLevel = value;
				}
			}
		}


		/// <summary>
		/// Prefers the active window. Otherwise, with more than two windows it scans from the
		/// second-to-last down to the first and returns the first loaded one; with exactly two it
		/// checks only the first; with fewer it returns null. Any exception also yields null.
		/// Example: four windows, none active, tries indices 2, 1 and 0 in that order.
		/// </summary>
		public static Window CurrentWindow
		{
			get
			{
				try
				{
					foreach (Window window in Application.Current.Windows)
					{
						if (window.IsActive)
						{
							return window;
						}
					}

					int ncnt = Application.Current.Windows.Count;

					if (ncnt > 2)
					{
						for (int i = ncnt-2; i >= 0; i--)
						{
							if (Application.Current.Windows[i].IsLoaded)
							{
								return Application.Current.Windows[i];
							}
						}
					}
					else if (ncnt > 1)
					{
						if (Application.Current.Windows[0].IsLoaded)
						{
							return Application.Current.Windows[0];
						}
					}
				}
				catch {}

				return null;
			}
		}


		public static string HelpFileName
		{
			get { return _helpFileName; }
			set { _helpFileName = value; }
		}


		public static RoutedUICommand HelpCommand
		{
			get { return _helpCommand; }
			set { _helpCommand = value; }
		}


		public static ImageSource Icon
		{
			get { return ResourcesWpf.LoadImageSource("pack://application:,,,/app.ico"); }
		}


		/// <summary>
		/// LoadConfig sets the debug level that Trace checks and InitLogger creates the logger it
		/// writes to, so the startup banner can only follow both.
		/// </summary>
		public static void Init()
		{
			InitFields();
			LoadConfig();
			InitLogger();
			InitCommand();

			// OnActivated binds the help command, so it is attached after InitCommand; Exit saves
			// the configuration.
			Application.Current.Activated	+= OnActivated;
			Application.Current.Exit		+= OnExit;
			Application.Current.DispatcherUnhandledException += OnAppDispatcherUnhandledException;

			TraceMod(DebugLevel.Notify, "App", "===============================================================================");
			string str = string.Format("Запуск приложения {0} (v{1}) {2}", ExeName, Version, Version.DateTimeText);
			TraceMod(DebugLevel.Notify, "App", str);
			TraceMod(DebugLevel.Notify, "App", "===============================================================================");

			// SLibX gets the program folder and the two trace methods so its own logging lands in
			// this program's log file.
			SLibX.DirName = DirName;

			SLibX.DelTraceDump = new Action<DebugLevel, string, string, byte[]>(TraceDump);
			SLibX.DelTraceMod = new Action<DebugLevel, string, string>(TraceMod);
		}


		/// <summary>
		/// Runs once: it unsubscribes itself after setting the main window title and binding the
		/// help command to the main window, so later activations do nothing.
		/// </summary>
		private static void OnActivated(object sender, EventArgs e)
		{
			string title = Title + " (" + Version?.ToString() + ")";
			Application.Current.MainWindow.Title = title;
			Application.Current.Activated -= OnActivated;

			CommandBinding cb = new CommandBinding(HelpCommand, CommandExecutedHelp, CanCommandExecutedHelp);
			Application.Current.MainWindow.CommandBindings.Add(cb);
		}


		private static void OnExit(object sender, ExitEventArgs e)
		{
			TraceMod(DebugLevel.Notify, "App", "===============================================================================");
			TraceMod(DebugLevel.Notify, "App", "Завершение приложения");
			TraceMod(DebugLevel.Notify, "App", "===============================================================================");
			SaveConfig();
		}


		private static void InitFields()
		{
			_version = new ModuleVersion();
			_version.UpdateFromAssembly();
			_startTime = DateTime.Now;
			// CanCommandExecutedHelp enables help only while this file exists.
			_helpFileName = DirName + "\\" + ExeName + ".chm";
			Thread.CurrentThread.Name = "App.Gui";
		}


		private static void InitLogger()
		{
			_logger = new Logger(DirName + "\\" + ExeName + ".log");
		}


		private static void InitCommand()
		{
			InputGestureCollection inputs = new InputGestureCollection();
			inputs.Add(new KeyGesture(Key.F1, ModifierKeys.None, "F1"));
			_helpCommand = new RoutedUICommand("Помощь", "Help", typeof (Program), inputs);
		}


		/// <summary>
		/// If Xmler returns null, the built-in defaults are used; both branches assign Config.
		/// </summary>
		private static void LoadConfig()
		{
			var cfg = (AppConfig)Xmler.LoadSerialize(DirName + "\\" + ExeName + ".xml", typeof(AppConfig));

			if (cfg != null)
			{
				Config = cfg;
			}
			else
			{
				Config = new AppConfig();
			}

			_debugLevel = (DebugLevel)Config.Debug;

			// зависимые от конфига параметры проверяем на корректность после запуска программы
			if (Config.DeviceIOAttempts < 1 && Config.DeviceIOAttempts != -1)
			{
				// For example, 0 and -5 become 3, while -1 is kept as is.
				Config.DeviceIOAttempts = 3;
			}
		}


		public static void SaveConfig()
		{
			Xmler.SaveSerialize(DirName + "\\" + ExeName + ".xml", Config);
		}


		/// <summary>
		/// Checks that the program folder accepts writes by writing the current time to a .tst
		/// file, reading it back and comparing. The file is deleted only on a match; a failed
		/// write, a mismatch, or any read or delete error returns false.
		/// </summary>
		public static bool CheckIsWriteEnabled()
		{
			string path = DirName + "\\" + ExeName + ".tst";
			string test = Time.NowToStr();

			try
			{
				File.WriteAllText(path, test);
			}
			catch (Exception)
			{
				return false;
			}

			try
			{
				if (Files.IsExists(path))
				{
					string strvar = File.ReadAllText(path);

					if (strvar.Length > 0 && test == strvar)
					{
						File.Delete(path);
						return true;
					}
				}
			}
			catch (Exception) {}

			return false;
		}


		/// <summary>
		/// For one of the seven known indexes, pads FolderPaths with empty strings so
		/// FolderPaths[index] exists for later storing. It then returns the stored folder if it is
		/// non-empty and exists. Example: with two entries and index 5, four empty entries are
		/// added and Count becomes 6. Any other index, or a blank or missing folder, yields the
		/// program folder.
		/// </summary>
		public static string GetInitialFolderOrDefault(int index)
		{
			if (index == AppConfig.PATH_IDX_EXPORT_JOURNAL
				|| index == AppConfig.PATH_IDX_EXPORT_KEYS
				|| index == AppConfig.PATH_IDX_IMPORT_KEYS
				|| index == AppConfig.PATH_IDX_IMPORT_CONFIG
				|| index == AppConfig.PATH_IDX_CONNECT_SERVER
				|| index == AppConfig.PATH_IDX_EXPORT_SENS_STAT
				|| index == AppConfig.PATH_IDX_IMPORT_SENS_STAT)
			{
				if (Config.FolderPaths.Count <= index)
				{
					for (int i = Config.FolderPaths.Count; i < index + 1; i++)
					{
						Config.FolderPaths.Add($"");
					}
				}

				if (Config.FolderPaths[index] != null && Config.FolderPaths[index] != "" && Directory.Exists(Config.FolderPaths[index]))
				{
					return Config.FolderPaths[index];
				}
			}

			return DirName;
		}


		/// <summary>
		/// FindResource throws when the key is not found, and that is turned into a null result.
		/// </summary>
		public static object GetResourceXaml(string resourceKey)
		{
			object resource;

			try
			{
				resource = Application.Current.FindResource(resourceKey);
			}
			catch (Exception)
			{
				return null;
			}
			
			return resource;
		}


		/// <summary>
		/// Only files for which Files.GetFileExt returns "exe" are read; anything else gives null.
		/// Version resource strings can carry trailing NUL characters, which are trimmed before the
		/// ModuleVersion is built.
		/// </summary>
		public static ModuleVersion LoadVersion(string filepath)
		{
			if (Files.GetFileExt(filepath) == "exe")
			{
				ResourceWinVersion resource = new ResourceWinVersion();
				resource.LoadFrom(filepath);
				ResourceWinStringTable table = ((ResourceWinStringFileInfo)resource.Resources["StringFileInfo"]).Default;
				string verstr = (string)table["FileVersion"];
				string title = (string)table["ProductName"];
				verstr = verstr.TrimEnd(new char[] {(char)0});
				title = title.TrimEnd(new char[] {(char)0});
				ModuleVersion version = new ModuleVersion();
				version.UpdateFromExternal(verstr, title);
				return version;
			}

			return null;
		}


		/// <summary>
		/// Writes one assembly-style version string into the fixed file and product versions and
		/// three string table entries, then saves the resource back into the same file.
		/// </summary>
		public static void SaveVersion(string filepath, ModuleVersion version)
		{
			ResourceWinVersion resource = new ResourceWinVersion();
			resource.LoadFrom(filepath);
			string verstr = version.ToStringAssembly();
			resource.FileVersion = verstr;
			resource.ProductVersion = verstr;
			ResourceWinStringTable table = ((ResourceWinStringFileInfo)resource.Resources["StringFileInfo"]).Default;
			table["ProductVersion"] = verstr;
			table["FileVersion"] = verstr;
			table["Assembly Version"] = verstr;
			resource.SaveTo(filepath);
		}


		/// <summary>
		/// Gives the one-letter tag for a log line; any level not listed, such as Off, gives an
		/// empty tag.
		/// </summary>
		private static string DebugLevelToStr(DebugLevel level)
		{
			switch (level)
			{
				case DebugLevel.Output:		{ return "O";	}
				case DebugLevel.Info:			{ return "I";	}
				case DebugLevel.Error:		{ return "E";	}
				case DebugLevel.Warning:	{ return "W";	}
				case DebugLevel.Notify:		{ return "N";	}
				case DebugLevel.Debug:		{ return "D";	}
				case DebugLevel.Success:	{ return "S";	}
			}

			return "";
		}


		/// <summary>
		/// Null and empty names give no prefix. Any other name is cut to 8 characters and
		/// left-aligned in an 8-wide bracketed field so log columns line up: "App" becomes "[App
		/// ]" and "Connection" becomes "[Connecti]".
		/// </summary>
		private static string FormatModuleName(string mod)
		{
			if (mod == null)
			{
				mod = string.Copy("");
			}
			else if (mod != string.Empty)
			{
				if (mod.Length > 8)
				{
					mod = mod.Substring(0, 8);
				}

				mod = $"[{mod,-8}]";
			}

			return mod;
		}


		/// <summary>
		/// Only Off suppresses output; other levels are not filtered, so the level given to
		/// TraceMod only sets the tag.
		/// </summary>
		public static void Trace(string text)
		{
			if (_debugLevel != DebugLevel.Off)
			{
				_logger.Write(text);
			}
		}


		public static void TraceLine(string text)
		{
			Trace(text + "\r\n");
		}


		/// <summary>
		/// Produces lines shaped like "[time][N][App     ] text", with the time from Time.NowToStr.
		/// </summary>
		public static void TraceMod(DebugLevel level, string mod, string text)
		{
			mod = FormatModuleName(mod);

			text = $"[{Time.NowToStr()}][{DebugLevelToStr(level)}]{mod} {text}";

			TraceLine(text);
		}


		/// <summary>
		/// Dumps the whole buffer, so buffer must not be null.
		/// </summary>
		public static void TraceDump(DebugLevel level, string mod, string text, byte[] buffer)
		{
			Program.TraceDump(level, mod, text, buffer, buffer.Length);
		}


		/// <summary>
		/// Writes a header with the byte count, then rows of 16 bytes. Each row holds the
		/// Conv.BufferToString text padded to at least 16 characters, a bar and the ASCII text. The
		/// rows are collected and written in one TraceLine call; size must not exceed the buffer
		/// length or Array.Copy throws.
		/// </summary>
		public static void TraceDump(DebugLevel level, string mod, string text, byte[] buffer, int size)
		{
			if (_debugLevel == DebugLevel.Off)
			{
				return;
			}

			TraceMod(level, mod, text + ", " + size.ToString() + " bytes");

			int rowLength = 16;
			int totalByteCnt = 0;
			string strvar = "";
			int i = 0;

			// The loop runs at least once, so a size of 0 still adds one empty row. Example: size
			// 40 gives rows of 16, 16 and 8 bytes, the count reaching 16, 32 and 40 before the
			// break.
			while (true)
			{
				int length = (size-totalByteCnt) > rowLength ? rowLength : (size-totalByteCnt);
				byte[] Section = new byte[length];
				Array.Copy(buffer, i*rowLength, Section, 0, length);
				strvar += Conv.BufferToString(Section, ".").PadRight(rowLength) + " | " + Conv.BufferToAscii(Section, " ") + "\r\n";
				totalByteCnt += length;

				if (totalByteCnt >= size)
				{
					break;
				}

				i++;
			}

			TraceLine(strvar);
		}


		/// <summary>
		/// If WindowException reports it was created too early, the handler returns without setting
		/// Handled, so the exception keeps its normal unhandled path; otherwise the error is shown
		/// modally first.
		/// </summary>
		static void OnAppDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			var wnd = new WindowException(e.Exception);

			if (wnd.IsTooEarlyCreation)
			{
				return;
			}
			
			wnd.ShowDialog();
			
			e.Handled = true;		// обработали, запрещаем ошибке всплыть за приложение
		}


		/// <summary>
		/// Joins the message of the exception and of each inner exception, outermost first, one per
		/// line; the loop reads Message before testing, so ex must not be null.
		/// </summary>
		public static string GetExceptionMessage(Exception ex)
		{
			string strvar = "";

			do
			{
				strvar += ex.Message + "\r\n";
				ex = ex.InnerException;
			}
			while (ex != null);

			strvar = strvar.TrimEnd("\r\n");

			return strvar;
		}


		/// <summary>
		/// StackTrace is null for an exception that was never thrown, and appending it to an empty
		/// string then gives an empty result.
		/// </summary>
		public static string GetStackTrace(Exception ex)
		{
			string strvar = "";
			strvar += ex.StackTrace;
			strvar = strvar.TrimEnd("\r\n");
			return strvar;
		}


		private static void CommandExecutedHelp(object sender, ExecutedRoutedEventArgs e)
		{
			RunExec(HelpFileName);
		}


		private static void CanCommandExecutedHelp(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = Files.IsExists(HelpFileName);
		}


		/// <summary>
		/// Starts a process for the given file name with ErrorDialog set, so the system shows its
		/// own dialog if the start fails; any exception is swallowed, and callers get no result
		/// either way.
		/// </summary>
		public static void RunExec(string filename)
		{
			try
			{
				var process = new Process
				{
					StartInfo =
					{
						FileName = filename,
						ErrorDialog = true		// use OS error reporting
					}
				};

				process.Start();
			}
			catch (Exception)
			{
			}
		}

	}
}
