/*
 * Turns one modem and net slot of a device's diagnostics into display values for binding. The
 * constructor fixes which modem block and which net the instance shows, and ApplyViewModel stores
 * the device model and raises change notifications so bindings re-read every getter. Most getters
 * fetch the modem block through GetBlockModem and return "" when there is no block, "---" before
 * the block has been read, and resource text or block values afterwards. Balance and SelfNumber
 * read the balance block instead, and Imsi also stores the block's IMSI back into the model.
 */
using System.Windows;
namespace SolteRex
{
	public class MonitorNetsViewModel : ModuleNotifyBase
	{
		#region Fields

		/// <summary>
		/// A zero _idxMdm selects BlockModem1 and any other value BlockModem2; _idxNet is matched
		/// against the block's Net in the getters.
		/// </summary>
		int _idxMdm = 0;
		int _idxNet = 0;
		MirevelDeviceModel _model = null;

		#endregion

		#region Property

		public string NetNo
		{
			get
			{
				// Only the 0/0 slot gets the main label; any non-zero index gives the backup
				// label.
				if (_idxMdm != 0 || _idxNet != 0)
				{
					return Application.Current.FindResource("monNetBackup").ToString();
				}
				else
				{
					return Application.Current.FindResource("monNetMain").ToString();
				}
			}
		}
		public string NetState
		{
			get
			{
				MirevelDiagBlockModem block = GetBlockModem();
				if (block == null)
				{
					return "";
				}
				// When the block reports Net 0, details are shown only for an instance with
				// _idxNet 0; any other instance keeps the not-active text.
				if (block.Net == 0)
				{
					if (block.IsReadAtLeastOnce)
					{
						string state = Application.Current.FindResource("monNetNotActive").ToString();
						if (_idxNet == 0)
						{
							if (block.State == DiagModemState.Active)
							{
								state = Application.Current.FindResource("monNetActive").ToString();
							}
							else
							{
								state = Application.Current.FindResource("monModem") + ": " + block.StateLocalized;
							}
							if (block.State != DiagModemState.Undefined)
							{
								// Stays Inactive for device types not listed below, so those types
								// never get a roaming suffix.
								DiagRegistrationTyp registrTyp = DiagRegistrationTyp.Inactive;
								if (_model.Typ == MirevelDeviceTyp.Mirevel105 || _model.Typ == MirevelDeviceTyp.Mirevel123 || _model.Typ == MirevelDeviceTyp.Mirevel200 ||
									_model.Typ == MirevelDeviceTyp.Mirevel2102 || _model.Typ == MirevelDeviceTyp.Mirevel300 || _model.Typ == MirevelDeviceTyp.Mirevel305)
								{
									registrTyp = (DiagRegistrationTyp)block.RegistrationTyp;
								}
								// Only these three registration kinds append text, giving for
								// example the active label followed by ", " and the roaming text.
								if (registrTyp == DiagRegistrationTyp.DataRoaming ||
									registrTyp == DiagRegistrationTyp.RoamingRegistered || registrTyp == DiagRegistrationTyp.VoiceVoiceRoaming)
								{
									state += ", " + registrTyp.ToText();
								}
							}
						}
						return state;
					}
					else
					{
						return "---";
					}
				}
				else
				{
					// For any non-zero Net, details are shown only when _idxNet is 1; other index
					// values keep the not-active text.
					if (block.IsReadAtLeastOnce)
					{
						string state = Application.Current.FindResource("monNetNotActive").ToString();
						if (_idxNet == 1)
						{
							if (block.State == DiagModemState.Active)
							{
								state = Application.Current.FindResource("monNetActive").ToString();
							}
							else
							{
								state = Application.Current.FindResource("monModem") + ": " + block.StateLocalized;
							}
							if (block.State != DiagModemState.Undefined)
							{
								DiagRegistrationTyp registrTyp = DiagRegistrationTyp.Inactive;
								if (_model.Typ == MirevelDeviceTyp.Mirevel105 || _model.Typ == MirevelDeviceTyp.Mirevel123 || _model.Typ == MirevelDeviceTyp.Mirevel200 ||
									_model.Typ == MirevelDeviceTyp.Mirevel2102 || _model.Typ == MirevelDeviceTyp.Mirevel300 || _model.Typ == MirevelDeviceTyp.Mirevel305)
								{
									registrTyp = (DiagRegistrationTyp)block.RegistrationTyp;
								}
								if (registrTyp == DiagRegistrationTyp.DataRoaming ||
									registrTyp == DiagRegistrationTyp.RoamingRegistered || registrTyp == DiagRegistrationTyp.VoiceVoiceRoaming)
								{
									state += ", " + registrTyp.ToText();
								}
							}
						}
						return state;
					}
					else
					{
						return "---";
					}
				}
			}
		}
		public string NetTask
		{
			get
			{
				MirevelDiagBlockModem block = GetBlockModem();
				if (block == null)
				{
					return "";
				}
				// Same net matching as NetState, but a mismatched slot yields an empty string
				// rather than the not-active label.
				if (block.Net == 0)
				{
					if (block.IsReadAtLeastOnce)
					{
						if (_idxNet == 0)
						{
							return block.TaskLocalized;
						}
						else
						{
							return "";
						}
					}
					else
					{
						return "---";
					}
				}
				else
				{
					if (block.IsReadAtLeastOnce)
					{
						if (_idxNet == 1)
						{
							return block.TaskLocalized;
						}
						else
						{
							return "";
						}
					}
					else
					{
						return "---";
					}
				}
			}
		}
		public string SignalPower
		{
			get
			{
				MirevelDiagBlockModem block = GetBlockModem();
				if (block == null)
				{
					return "";
				}
				// Csq is shown as its raw number only for the matching net slot.
				if (block.Net == 0)
				{
					if (block.IsReadAtLeastOnce)
					{
						if (_idxNet == 0)
						{
							return block.Csq.ToString();
						}
						else
						{
							return "";
						}
					}
					else
					{
						return "---";
					}
				}
				else
				{
					if (block.IsReadAtLeastOnce)
					{
						if (_idxNet == 1)
						{
							return block.Csq.ToString();
						}
						else
						{
							return "";
						}
					}
					else
					{
						return "---";
					}
				}
			}
		}
		public sbyte SignalPowerSticks
		{
			get
			{
				MirevelDiagBlockModem block = GetBlockModem();
				if (block == null)
				{
					return 0;
				}
				if (block.Net == 0)
				{
					if (block.IsReadAtLeastOnce)
					{
						if (_idxNet == 0)
						{
							// Csq is bucketed into 0 to 5 sticks, for example Csq 12 gives 3; zero
							// and any value of 32 or more give 0 sticks.
							if (block.Csq == 0) return 0;
							if (block.Csq < 5) return 1;
							if (block.Csq < 10) return 2;
							if (block.Csq < 15) return 3;
							if (block.Csq < 20) return 4;
							if (block.Csq < 32) return 5;
							return 0;
						}
						else
						{
							return 0;
						}
					}
					else
					{
						return 0;
					}
				}
				else
				{
					if (block.IsReadAtLeastOnce)
					{
						if (_idxNet == 1)
						{
							if (block.Csq == 0) return 0;
							if (block.Csq < 5) return 1;
							if (block.Csq < 10) return 2;
							if (block.Csq < 15) return 3;
							if (block.Csq < 20) return 4;
							if (block.Csq < 32) return 5;
							return 0;
						}
						else
						{
							return 0;
						}
					}
					else
					{
						return 0;
					}
				}
			}
		}
		public string Balance
		{
			get
			{
				// Reads the balance block directly and does not depend on GetBlockModem; slot 0/0
				// uses the _1 fields and every other slot the _2 fields.
				if (_model != null && _model.Diag.BlockBalance != null && _model.Diag.BlockBalance.IsReadAtLeastOnce)
				{
					if (_idxMdm == 0 && _idxNet == 0)
					{
						// A zero Detect flag replaces the value with fixed text; otherwise the
						// value is formatted to two decimals, so 12.5 becomes 12.50 in the current
						// culture's format.
						if (_model.Diag.BlockBalance.Detect_1 != 0)
						{
							return string.Format("{0:0.00}", _model.Diag.BlockBalance.Value_1);
						}
						else
						{
							return "Не определен";
						}
					}
					else
					{
						if (_model.Diag.BlockBalance.Detect_2 != 0)
						{
							return string.Format("{0:0.00}", _model.Diag.BlockBalance.Value_2);
						}
						else
						{
							return "Не определен";
						}
					}
				}
				else
				{
					return "---";
				}
			}
		}
		public string SelfNumber
		{
			get
			{
				if (_model != null && _model.Diag.BlockBalance != null && _model.Diag.BlockBalance.IsReadAtLeastOnce)
				{
					if (_idxMdm == 0 && _idxNet == 0)
					{
						// An empty stored number is treated like an undetected one and replaced
						// with the same fixed text.
						if (_model.Diag.BlockBalance.SelfNumber_1 != "")
						{
							return _model.Diag.BlockBalance.SelfNumber_1;
						}
						else
						{
							return "Не определен";
						}
					}
					else
					{
						if (_model.Diag.BlockBalance.SelfNumber_2 != "")
						{
							return _model.Diag.BlockBalance.SelfNumber_2;
						}
						else
						{
							return "Не определен";
						}
					}
				}
				else
				{
					return "---";
				}
			}
			// Assignments from bindings are ignored; the value always comes from the balance
			// block.
			set { }
		}
		public string Imsi
		{
			get
			{
				MirevelDiagBlockModem block = GetBlockModem();
				if (block == null)
				{
					return "";
				}
				// After the first read, the block's IMSI for this net is copied into the model
				// before being returned, so the model keeps the last value seen.
				if (block.IsReadAtLeastOnce)
				{
					if (_idxNet == 0)
					{
						_model.Imsi1 = block.Imsi1;
					}
					else
					{
						_model.Imsi2 = block.Imsi2;
					}
					if (_idxNet == 0)
					{
						return block.Imsi1;
					}
					else
					{
						return block.Imsi2;
					}
				}
				else
				{
					// Before the block has been read, the IMSI previously stored in the model is
					// returned instead.
					if (_idxNet == 0)
					{
						return _model.Imsi1;
					}
					else
					{
						return _model.Imsi2;
					}
				}
			}
			set { }
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Indices are fixed for the lifetime of the instance; only the model can change later.
		/// </summary>
		public MonitorNetsViewModel(int idxMdm, int idxNet)
		{
			_idxMdm = idxMdm;
			_idxNet = idxNet;
		}

		#endregion

		#region Functions

		/// <summary>
		/// A null model is still stored but raises no notifications, so bindings keep their old
		/// text until something else refreshes them.
		/// </summary>
		public void ApplyViewModel(MirevelDeviceModel model)
		{
			_model = model;

			if (model != null)
			{
				OnPropertyChanged("NetNo");
				OnPropertyChanged("NetState");
				OnPropertyChanged("NetTask");
				OnPropertyChanged("SignalPower");
				OnPropertyChanged("SignalPowerSticks");
				OnPropertyChanged("Balance");
				OnPropertyChanged("SelfNumber");
				OnPropertyChanged("Imsi");
			}
		}

		/// <summary>
		/// Returns null when no model is applied, which every modem-based getter checks before use.
		/// </summary>
		MirevelDiagBlockModem GetBlockModem()
		{
			MirevelDiagBlockModem blockModem = null;
			if (_model != null)
			{
				if (_idxMdm == 0)
				{
					blockModem = _model.Diag.BlockModem1;
				}
				else
				{
					blockModem = _model.Diag.BlockModem2;
				}
			}
			return blockModem;
		}

		#endregion
	}
}
