/*
 * Binds one device model's loop ("shleif") settings and its first schedule to the UI as text and
 * visibility values. ApplyViewModel attaches a MirevelDeviceModel, fills the visible collection
 * from a pool of 16 per-loop view models according to the device's loop count, and raises change
 * notifications for every bound property. The string setters parse the text, clamp or reset
 * out-of-range input and write it into the model; the config-block setters also set that block's
 * IsDirty. The schedule is stored as start hour, start minute and a duration in minutes, so
 * editing either the start or the stop recomputes Duration. The group methods copy one loop's
 * attribute or fire policy to the other visible loops.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;

using SolteRex;

namespace SolteRex
{
	public class ShlViewModel : ModuleNotifyBase
	{
		#region Fields

		/// <summary>
		/// Null until ApplyViewModel supplies a model; every getter and setter checks it or goes
		/// through BlockSchedulesGet.
		/// </summary>
		private MirevelDeviceModel _model;
		/// <summary>
		/// Built once in the constructor and reused on every ApplyViewModel, so the loop count a
		/// device type reports must not exceed 16.
		/// </summary>
		private ObservableCollection<ShlListViewModel> _shlViewModelAll;
		/// <summary>
		/// Holds the same instances as the first N entries of the pool, where N is the current
		/// device's loop count.
		/// </summary>
		private ObservableCollection<ShlListViewModel> _shlViewModelColl;

		#endregion

		#region Public

		//--------------------------------------------------------------
		public ObservableCollection<ShlListViewModel> ShlViewModelColl
		{
			get { return _shlViewModelColl; }
		}

		//--------------------------------------------------------------
		public string ShlIndex
		{
			// ShleifsIndex is zero-based but shown one-based, e.g. a stored 0 is displayed as "1".
			get { return _model != null ? (_model.ShleifsIndex + 1).ToString() : ""; }
			set
			{
				if (_model != null)
				{
					// Converts back to zero-based, e.g. typing "5" stores 4.
					byte val = (byte)(ExtensionString.ToIntEx(value, 10) - 1);
					if (val != _model.ShleifsIndex)
					{
						_model.ShleifsIndex = val;
						OnPropertyChanged("ShlIndex");
					}
				}
			}
		}

		//--------------------------------------------------------------
		public string ShlTimeEntry
		{
			get { return _model != null ? _model.ShleifsTimeEntry.ToString() : ""; }
			set
			{
				if (_model != null)
				{
					UInt16 val = ExtensionString.ToUInt16Ex(value);
					if (val != _model.ShleifsTimeEntry)
					{
						// Written straight onto the model; unlike the config-block properties, no
						// IsDirty flag is set here.
						_model.ShleifsTimeEntry = val;
						OnPropertyChanged("ShlTimeEntry");
					}
				}
			}
		}

		//--------------------------------------------------------------
		public string ShlTimeAuto
		{
			get { return _model != null && _model.Config.BlockShls != null ? _model.Config.BlockShls.TimeAuto.ToString() : ""; }
			set
			{
				UInt16 val = ExtensionString.ToUInt16Ex(value);
				if (_model != null && _model.Config.BlockShls != null)
				{
					if (val != _model.Config.BlockShls.TimeAuto)
					{
						_model.Config.BlockShls.TimeAuto = val;
						_model.Config.BlockShls.IsDirty = true;
						OnPropertyChanged("ShlTimeAuto");
					}
				}
			}
		}

		//--------------------------------------------------------------
		public string ShlTimeCheck
		{
			get { return _model != null && _model.Config.BlockShls != null ? _model.Config.BlockShls.TimeCheck.ToString() : ""; }
			set
			{
				if (_model != null && _model.Config.BlockShls != null)
				{
					UInt16 val = ExtensionString.ToUInt16Ex(value);
					// Clamped to 30..120 before the comparison, e.g. "10" becomes 30 and "200"
					// becomes 120.
					if (val < 30)
					{
						val = 30;
					}

					if (val > 120)
					{
						val = 120;
					}

					if (val != _model.Config.BlockShls.TimeCheck)
					{
						_model.Config.BlockShls.TimeCheck = val;
						_model.Config.BlockShls.IsDirty = true;
						OnPropertyChanged("ShlTimeCheck");
					}
				}
			}
		}

		//--------------------------------------------------------------
		public string SchedStartHH
		{
			get
			{
				DeviceBlockSchedules block = BlockSchedulesGet();
				// Only Schedules[0] is edited here; "D2" pads to two digits, e.g. 7 shows as "07".
				return block != null ? block.Schedules[0].Hour.ToString("D2") : "";
			}

			set
			{
				DeviceBlockSchedules block = BlockSchedulesGet();
				if (block != null)
				{
					int val = value.ToIntEx(10);
					if (val < 0 || val > 23)
					{
						// Bad input is not rejected: after the error box the hour is reset to 0
						// and that value is applied.
						WindowMessageBox.ShowError("Ошибка ввода времени начала охраны. Правильное значение часов 0 - 23");
						val = 0;
					}

					int hh = block.Schedules[0].Hour;
					int duration = block.Schedules[0].Duration;
					if (hh != val)
					{
						// Any edit turns the entry into a time-based schedule active on working
						// days and weekends.
						block.Schedules[0].Typ = MirevelScheduleTyp.scTimeBased;
						block.Schedules[0].DayMask	= (byte)(MirevelScheduleDayMask.WORKING_DAYS | MirevelScheduleDayMask.WEEKENDS);
						block.Schedules[0].Hour		= (byte)val;
						
						// Shifts the duration so the stop time stays put. Example: start 08:00
						// with duration 600 (stop 18:00); setting hour 10 gives 600 + (8 - 10) *
						// 60 = 480, still stopping at 18:00.
						int duration2 = duration + (hh - val) * 60;
						if (duration2 < 0)
						{
							// A negative or too-large result is wrapped by DURATION_MINUTES_MAX so
							// it still fits the UInt16 field.
							duration2 += (int)MirevelScheduleConst.DURATION_MINUTES_MAX;
						}

						if (duration2 > (int)MirevelScheduleConst.DURATION_MINUTES_MAX)
						{
							duration2 -= (int)MirevelScheduleConst.DURATION_MINUTES_MAX;
						}

						block.Schedules[0].Duration = (UInt16)duration2;
						block.IsDirty = true;
					}
				}
			}
		}

		//--------------------------------------------------------------
		public string SchedStartMM
		{
			get
			{
				DeviceBlockSchedules block = BlockSchedulesGet();
				return block != null ? block.Schedules[0].Min.ToString("D2") : "";
			}

			set
			{
				DeviceBlockSchedules block = BlockSchedulesGet();
				if (block != null)
				{
					int val = value.ToIntEx(10);
					if (val < 0 || val > 59)
					{
						WindowMessageBox.ShowError("Ошибка ввода времени начала охраны. Правильное значение минут 0 - 59");
						val = 0;
					}

					int mm = block.Schedules[0].Min;
					int duration = block.Schedules[0].Duration;
					if (mm != val)
					{
						block.Schedules[0].Typ = MirevelScheduleTyp.scTimeBased;
						block.Schedules[0].DayMask = (byte)(MirevelScheduleDayMask.WORKING_DAYS | MirevelScheduleDayMask.WEEKENDS);
						block.Schedules[0].Min = (byte)val;

						// Same stop-preserving shift at minute granularity, e.g. start 08:00 with
						// duration 600 and new minute 30 gives 570.
						int duration2 = duration + (mm - val);
						if (duration2 < 0)
						{
							duration2 += (int)MirevelScheduleConst.DURATION_MINUTES_MAX;
						}

						if (duration2 > (int)MirevelScheduleConst.DURATION_MINUTES_MAX)
						{
							duration2 -= (int)MirevelScheduleConst.DURATION_MINUTES_MAX;
						}

						block.Schedules[0].Duration = (UInt16)duration2;
						block.IsDirty = true;
					}
				}
			}
		}

		//--------------------------------------------------------------
		public string SchedStopHH
		{
			get
			{
				DeviceBlockSchedules block = BlockSchedulesGet();
				if (block != null)
				{
					// Stop is start plus duration in minutes. An hour past 23 is reduced by 24
					// once, e.g. 22:00 plus 180 minutes is 1500 minutes, hour 25, shown as "01".
					int in_min = block.Schedules[0].Hour * 60 + block.Schedules[0].Min + block.Schedules[0].Duration;
					int in_hh = in_min / 60;
					if (in_hh > 23)
					{
						in_hh -= 24;
					}

					return in_hh.ToString("D2");
				}

				return "";
			}

			set
			{
				DeviceBlockSchedules block = BlockSchedulesGet();
				if (block != null)
				{
					int in_val = value.ToIntEx(10);
					if (in_val < 0 || in_val > 23)
					{
						WindowMessageBox.ShowError("Ошибка ввода времени завершения охраны. Правильное значение часов 0 - 23");
						in_val = 0;
					}

					int mm = block.Schedules[0].Min;
					int hh = block.Schedules[0].Hour;
					int duration = block.Schedules[0].Duration;

					// The current stop is recomputed so its minutes are kept while only the hour
					// changes.
					int stop_min = hh * 60 + mm + duration;
					int stop_hh = stop_min / 60;
					if (stop_hh > 23)
					{
						stop_hh -= 24;
					}
					int stop_mm = stop_min % 60;

					if (stop_hh != in_val)
					{
						stop_hh = in_val;

						int stop_min2 = hh * 60 + mm;
						int stop_min3 = stop_hh * 60 + stop_mm;
						// A stop earlier than the start is taken as the next day. Example: start
						// 22:00 and new stop 06:00 gives 1320 > 360, so 360 + 1440 = 1800 and the
						// duration is 480.
						if (stop_min2 > stop_min3)
						{
							stop_min3 += 24 * 60;
						}

						// A stop equal to the start gives duration 0, not a full day.
						int duration2 = stop_min3 - stop_min2;

						block.Schedules[0].Typ = MirevelScheduleTyp.scTimeBased;
						block.Schedules[0].DayMask = (byte)(MirevelScheduleDayMask.WORKING_DAYS | MirevelScheduleDayMask.WEEKENDS);
						// Start hour and minute are left unchanged; only the duration carries the
						// new stop time.
						block.Schedules[0].Duration = (UInt16)duration2;
						block.IsDirty = true;
					}
				}
			}
		}

		//--------------------------------------------------------------
		public string SchedStopMM
		{
			get
			{
				DeviceBlockSchedules block = BlockSchedulesGet();
				if (block != null)
				{
					int in_min = block.Schedules[0].Hour * 60 + block.Schedules[0].Min + block.Schedules[0].Duration;
					int in_mm = in_min % 60;
					return in_mm.ToString("D2");
				}

				return "";
			}

			set
			{
				DeviceBlockSchedules block = BlockSchedulesGet();
				if (block != null)
				{
					int in_val = value.ToIntEx(10);
					if (in_val < 0 || in_val > 59)
					{
						WindowMessageBox.ShowError("Ошибка ввода времени завершения охраны. Правильное значение минут 0 - 59");
						in_val = 0;
					}

					int mm = block.Schedules[0].Min;
					int hh = block.Schedules[0].Hour;
					int duration = block.Schedules[0].Duration;

					int stop_min = hh * 60 + mm + duration;
					int stop_hh = stop_min / 60;
					if (stop_hh > 23)
					{
						stop_hh -= 24;
					}
					int stop_mm = stop_min % 60;

					// Only the minutes change here; stop_hh keeps the current stop hour.
					if (stop_mm != in_val)
					{
						stop_mm = in_val;

						int stop_min2 = hh * 60 + mm;
						int stop_min3 = stop_hh * 60 + stop_mm;
						// Same next-day rule as SchedStopHH, e.g. start 23:50 and stop 23:10 gives
						// 1390 + 1440 - 1430 = 1400 minutes.
						if (stop_min2 > stop_min3)
						{
							stop_min3 += 24 * 60;
						}

						int duration2 = stop_min3 - stop_min2;

						block.Schedules[0].Typ = MirevelScheduleTyp.scTimeBased;
						block.Schedules[0].DayMask = (byte)(MirevelScheduleDayMask.WORKING_DAYS | MirevelScheduleDayMask.WEEKENDS);
						block.Schedules[0].Duration = (UInt16)duration2;
						block.IsDirty = true;
					}
				}
			}
		}

		//--------------------------------------------------------------
		public Visibility ScheduleVisible
		{
			get
			{
				// Collapsed when no schedule block exists; otherwise the device type decides.
				return BlockSchedulesGet() != null && _model != null ? MirevelDeviceModelConst.GetSchedulesVisible(_model.Typ) : Visibility.Collapsed;
			}
		}

		//--------------------------------------------------------------
		public Visibility TimeEntryVisible
		{
			get
			{
				if (_model == null)
				{
					return Visibility.Collapsed;
				}

				// Hidden when the firmware supports BlockPartite2 and for two telemetry device
				// types; visible in every other case with a model.
				if (_model.Config.BlockPartite2 != null && _model.Config.BlockPartite2.IsSupportedByFirmware)
				{
					return Visibility.Collapsed;
				}

				if (_model.Typ == MirevelDeviceTyp.SR2_TELEMETRY_LIGHT)
				{
					return Visibility.Collapsed;
				}

				if (_model.Typ == MirevelDeviceTyp.SR2_TELEMETRY_STRELETS_UNI)
				{
					return Visibility.Collapsed;
				}

				return Visibility.Visible;
			}
		}

		//--------------------------------------------------------------
		public Visibility TimeAutoVisible
		{
			get
			{
				// Always collapsed, so ShlTimeAuto stays bound but is never shown.
				return Visibility.Collapsed;
			}
		}

		//--------------------------------------------------------------
		public Visibility TimeCheckVisible
		{
			get
			{
				if (_model == null || _model.Config.BlockShls == null)
				{
					return Visibility.Collapsed;
				}

				// AMT02M shows the check time when the block's version is unknown or not below
				// 0.0.6.
				if (_model.Typ == MirevelDeviceTyp.SR2_AMT02M && (!_model.Config.BlockShls.IsVerKnown() || !_model.Config.BlockShls.IsVerBelow(0, 0, 6)))
				{
					return Visibility.Visible;
				}

				if (_model.Typ == MirevelDeviceTyp.SR2_MAP01_01)
				{
					return Visibility.Visible;
				}

				if (_model.Typ == MirevelDeviceTyp.SR2_MICROSIREN_01)
				{
					return Visibility.Visible;
				}

				if (_model.Typ == MirevelDeviceTyp.SR2_AMT05_01)
				{
					return Visibility.Visible;
				}

				if (_model.Typ == MirevelDeviceTyp.SR2_PCN01_01)
				{
					return Visibility.Visible;
				}

				if (_model.Typ == MirevelDeviceTyp.SR2_MP15)
				{
					return Visibility.Visible;
				}

				if (_model.Typ == MirevelDeviceTyp.SR2_PLB02_04)
				{
					return Visibility.Visible;
				}

				if (_model.Typ == MirevelDeviceTyp.SR2_AMT03_02)
				{
					return Visibility.Visible;
				}

				if (_model.Typ == MirevelDeviceTyp.WATERBEAM)
				{
					return Visibility.Visible;
				}

				if (_model.Typ == MirevelDeviceTyp.PAR55)
				{
					return Visibility.Visible;
				}

				return Visibility.Collapsed;
			}
		}

		//--------------------------------------------------------------
		public bool IsFlagPwr28V
		{
			get
			{
				return false;
			}

			set
			{
			}
		}

		//--------------------------------------------------------------
		public Visibility FlagPwr28VVisible
		{
			get
			{
				return Visibility.Collapsed;
			}
		}

		//--------------------------------------------------------------
		#endregion

		#region Construct/Destroy

		//--------------------------------------------------------------
		public ShlViewModel()
		{
			_model = null;

			_shlViewModelAll = new ObservableCollection<ShlListViewModel>();
			// Pool size is fixed at 16; each loop view model gets its index and a back reference
			// to this view model.
			for (int i = 0; i < 16; ++i)
			{
				_shlViewModelAll.Add(new ShlListViewModel(this, i));
			}

			_shlViewModelColl = new ObservableCollection<ShlListViewModel>();
		}

		//--------------------------------------------------------------
		#endregion

		#region Methods

		//--------------------------------------------------------------
		public void ApplyViewModel(MirevelDeviceModel model, bool isForExtensionDevice)
		{
			_model = model;

			// The same collection object is cleared and refilled, so bindings to ShlViewModelColl
			// stay attached across devices.
			_shlViewModelColl.Clear();
			if (_model != null)
			{
				int shlsInFactCount;
				if (isForExtensionDevice)
				{
					// An extension device uses the EXTENSION_DEVICE loop count instead of the
					// model's own type.
					shlsInFactCount = MirevelDeviceModelConst.GetShlsCount(MirevelDeviceTyp.EXTENSION_DEVICE);
				}
				else
				{
					shlsInFactCount = MirevelDeviceModelConst.GetShlsCount(_model.Typ);
				}

				for (int i = 0; i < shlsInFactCount; ++i)
				{
					// Each reused loop view model is pointed at the new model before it becomes
					// visible.
					_shlViewModelAll[i].ApplyViewModel(_model, isForExtensionDevice);
					_shlViewModelColl.Add(_shlViewModelAll[i]);
				}
			}

			// Every getter depends on _model, so all bound properties are refreshed after a
			// switch, including when the model is null.
			OnPropertyChanged("ShlIndex");
			OnPropertyChanged("ShlTimeEntry");
			OnPropertyChanged("ShlTimeAuto");
			OnPropertyChanged("ShlTimeCheck");

			UpdateTimeSchedEditBoxes();
			OnPropertyChanged("ScheduleVisible");
			OnPropertyChanged("TimeEntryVisible");
			OnPropertyChanged("TimeAutoVisible");
			OnPropertyChanged("TimeCheckVisible");

			OnPropertyChanged("IsFlagPwr28V");
			OnPropertyChanged("FlagPwr28VVisible");
		}

		//--------------------------------------------------------------
		private void UpdateTimeSchedEditBoxes()
		{
			OnPropertyChanged("SchedStartHH");
			OnPropertyChanged("SchedStartMM");
			OnPropertyChanged("SchedStopHH");
			OnPropertyChanged("SchedStopMM");
		}

		/// <summary>
		/// Вермя удержания зон
		/// </summary>
		public void UpdateTimeEntry()
		{
			// Lets other code refresh the displayed entry time after changing ShleifsTimeEntry on
			// the model directly.
			OnPropertyChanged("ShlTimeEntry");
		}

		//--------------------------------------------------------------
		/// <summary>
		/// Сбросить привязку пожарных шлейфов
		/// </summary>
		public void ShlUpdateFire()
		{
			foreach (var shl in _shlViewModelColl)
			{
				// Fire loops are recognised by comparing Typ with the "shlsTypFire" resource text;
				// FindResource throws if that resource is missing.
				if (shl.Typ == Application.Current.FindResource("shlsTypFire").ToString())
				{
					// Assigning the current value runs the Policy setter again for each fire loop.
					shl.Policy = shl.Policy;
				}
			}
		}

		//--------------------------------------------------------------
		public void ShlAttribSetGroup(MirevelShlAttrib attr, int skipIndex, bool val)
		{
			foreach (var shl in _shlViewModelColl)
			{
				// skipIndex leaves out the loop the change came from; fire loops are excluded
				// because they are grouped through ShlAttribSetGroupFire instead.
				if (shl.Ix != skipIndex && shl.Typ != Application.Current.FindResource("shlsTypFire").ToString())
				{
					// Only the branch matching attr runs, so one call changes exactly one
					// attribute on each affected loop.
					if (attr == MirevelShlAttrib.Quick)
					{
						shl.Quick = val;
					}

					if (attr == MirevelShlAttrib.Pause)
					{
						shl.IsSkipCheckTimeEntries = true;	// временно подавляем проверку
						shl.Pause = val;
						shl.IsSkipCheckTimeEntries = false;
					}

					if (attr == MirevelShlAttrib.Auto)
					{
						shl.Auto = val;
					}

					if (attr == MirevelShlAttrib.Always)
					{
						shl.Always = val;
					}

					if (attr == MirevelShlAttrib.Invert)
					{
						shl.Invert = val;
					}

					if (attr == MirevelShlAttrib.Quiet)
					{
						shl.Quiet = val;
					}

					if (attr == MirevelShlAttrib.Night)
					{
						shl.Night = val;
					}

					if (attr == MirevelShlAttrib.Sched)
					{
						shl.Sched = val;
					}
				}
			}
		}

		//--------------------------------------------------------------
		public void ShlAttribSetGroupFire(MirevelShlPolicy firePolicy, int skipIndex)
		{
			foreach (var shl in _shlViewModelColl)
			{
				// The reverse filter of ShlAttribSetGroup: only fire loops other than skipIndex
				// receive firePolicy.
				if (shl.Ix != skipIndex && shl.Typ == Application.Current.FindResource("shlsTypFire").ToString())
				{
					shl.Policy = firePolicy;
				}
			}
		}

		private DeviceBlockSchedules BlockSchedulesGet()
		{
			// Shared null guard for the schedule properties; it returns null when there is no
			// model or the config has no schedule block.
			return _model != null ? _model.Config.BlockSchedules : null;
		}

		//--------------------------------------------------------------
		#endregion
		
	}
}
