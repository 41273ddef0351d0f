/*
 * Shows one device block's logging level for binding. The level is stored in a shared
 * DeviceBlockLog's Mods array, at the index given by the block's numeric value, and the view model
 * reads and writes that slot directly. The constructor fixes the block and the list of level
 * texts. ApplyViewModel then attaches the log and raises change notifications, and setting
 * LogLevel marks the log dirty only when the stored value changes.
 */
using System.Windows;
using System.Collections.Generic;


namespace SolteRex
{
	//-------------------------------------------------------------------------------------------------
	public class ServiceLogsViewModel : ModuleNotifyBase
	{
		public string Name
		{
			get
			{
				// Two blocks take their display name from application resources, and every other
				// block uses its attribute text.
				if (_mirevelBlock == MirevelBlock.LocalBlock)
					return Application.Current.FindResource("localConfigurator").ToString();
				else if (_mirevelBlock == MirevelBlock.GsmBlock)
					return Application.Current.FindResource("networkManager").ToString();
				else
					return Attributes.ToText(_mirevelBlock);
			}
		}

		public string LogLevel
		{
			// The getter reads through _blockLog, so ApplyViewModel must have supplied a log
			// before this is bound.
			get { return Attributes.ToText((MirevelDeviceLogLevel)_blockLog.Mods[(byte)_mirevelBlock]); }
			set
			{
				// Text that matches none of the six level texts falls back to Off.
				MirevelDeviceLogLevel sdll = MirevelDeviceLogLevel.Off;
				if (value == Attributes.ToText(MirevelDeviceLogLevel.Off))
					sdll = MirevelDeviceLogLevel.Off;
				else if (value == Attributes.ToText(MirevelDeviceLogLevel.Error))
					sdll = MirevelDeviceLogLevel.Error;
				else if (value == Attributes.ToText(MirevelDeviceLogLevel.Warning))
					sdll = MirevelDeviceLogLevel.Warning;
				else if (value == Attributes.ToText(MirevelDeviceLogLevel.Info))
					sdll = MirevelDeviceLogLevel.Info;
				else if (value == Attributes.ToText(MirevelDeviceLogLevel.Debug))
					sdll = MirevelDeviceLogLevel.Debug;
				else if (value == Attributes.ToText(MirevelDeviceLogLevel.Critical))
					sdll = MirevelDeviceLogLevel.Critical;

				// Because the slot is written only on a change, setting the same level again
				// leaves IsDirty untouched.
				if (_blockLog.Mods[(byte)_mirevelBlock] != sdll)
				{
					_blockLog.Mods[(byte)_mirevelBlock] = sdll;
					_blockLog.IsDirty = true;
				}
			}
		}
		private string LocalizeLogLevel(string strLogLevel)
		{
			return strLogLevel;
		}

		public List<string> LogLevelItems { get; set; }

		public bool ComboEnabled { get; set; }


		private DeviceBlockLog _blockLog;
		private MirevelBlock _mirevelBlock;

		//-------------------------------------------------------------------------------------------------
		public ServiceLogsViewModel(MirevelBlock mirevelBlock)
		{
			_blockLog = null;
			_mirevelBlock = mirevelBlock;

			LogLevelItems = new List<string>();
			LogLevelItems.Add(Attributes.ToText(MirevelDeviceLogLevel.Off));
			LogLevelItems.Add(Attributes.ToText(MirevelDeviceLogLevel.Error));
			LogLevelItems.Add(Attributes.ToText(MirevelDeviceLogLevel.Warning));
			LogLevelItems.Add(Attributes.ToText(MirevelDeviceLogLevel.Info));
			LogLevelItems.Add(Attributes.ToText(MirevelDeviceLogLevel.Debug));
			LogLevelItems.Add(Attributes.ToText(MirevelDeviceLogLevel.Critical));

			ComboEnabled = false;
		}

		public void ApplyViewModel(DeviceBlockLog blockLog, bool comboEnabled)
		{
			_blockLog = blockLog;
			ComboEnabled = comboEnabled;
			// With a null log, ComboEnabled is still stored but no notification is raised, so
			// bindings keep their previous values.
			if (_blockLog != null)
			{
				OnPropertyChanged("LogLevel");
				OnPropertyChanged("ComboEnabled");
			}
		}
	}
}
