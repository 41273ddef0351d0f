/*
 * Exposes one Talralia sensor row for binding and reads the shared device model again on every
 * getter call, so values follow the diagnostics as they change. Address, mode, state, air time and
 * RSSI come straight from the row's diagnostic entry. Type text comes from the configured sensor
 * at the index derived from the logical address. Seven opacity properties turn the entry's
 * extended-state flags into bright or dimmed indicators. Refresh raises change notices for
 * thirteen properties and leaves out Typ and TypDetailed.
 */
#region

using SolteRex;

#endregion

namespace ValsaNex
{
    /// <summary>
    /// One wireless sensor row; _idx indexes Diag.BlockTalralia.Devs, while the config entry is found
    /// from the sensor's logical address.
    /// </summary>
    public class MonitorTalraliaViewModel : ModuleNotifyBase
    {
        int _idx;
        MirevelDeviceModel _model;
        //----------------------------------------------------------

        public string AdrLog
        {
            get { return _model.Diag.BlockTalralia.Devs[_idx].AdrLog.ToString(); }
        }
        public string ModeInfo
        {
            get { return _model.Diag.BlockTalralia.Devs[_idx].Mode.ToText(); }
        }

        public string StateInfo
        {
            get { return _model.Diag.BlockTalralia.Devs[_idx].State.ToText(); }
        }


        public string Typ
        {
            // The config slot is AdrLog minus the Shl count for the device type minus one, e.g. a
            // Shl count of 4 and an AdrLog of 7 give Sensors[2]. An AdrLog at or below the Shl
            // count gives a negative index.
            get { return _model.Config.BlockDvn.Talralia.Sensors[_model.Diag.BlockTalralia.Devs[_idx].AdrLog - MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1].Shl.Typ.ToText(); }
        }

        public string TypDetailed
        {
            // Uses the same slot as Typ, but shows the per-sensor detailed-type override instead
            // of the Shl type.
            get { return _model.Config.BlockDvn.Talralia.Sensors[_model.Diag.BlockTalralia.Devs[_idx].AdrLog - MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1].Shl.TypDetailedOverride.ToText(); }
        }

        public string TypeInfo
        {
            get
            {
                if(_model!=null)
                {
                    DeviceBlockTalraliaSensor sensor = _model.Config.BlockDvn.Talralia.Sensors[_model.Diag.BlockTalralia.Devs[_idx].AdrLog - MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1];
                    // A zero Clver yields an empty title, as does a null model; only nonzero
                    // values go to a type catalogue lookup.
                    if (sensor.Clver != 0x00)
                    {
                        // IsTalralia2 chooses which type catalogue decodes Clver, Info and Desc;
                        // both lookups take the same three fields.
                        if(_model.Config.BlockDvn.IsTalralia2)
                        {
                           TalraliaSensor2 rieltSensor2 = TalraliaSensorsTypes2.GetTalraliaSensorsByType(sensor.Clver, sensor.Info, sensor.Desc, _model);
                            return rieltSensor2.Title;
                        }
                        // Without IsTalralia2 the first catalogue is used, and that lookup takes
                        // no model.
                        TalraliaSensor rieltSensor = TalraliaSensorsTypes.GetTalraliaSensorsByType(sensor.Clver, sensor.Info, sensor.Desc);
                        return rieltSensor.Title;
                    }
                }
                return "";
            }
        }

        public int TimeAir
        {
            get { return _model.Diag.BlockTalralia.Devs[_idx].Time; }
        }

        /// <summary>
        /// Signed byte passed through unchanged, so it covers -128 to 127.
        /// </summary>
        public sbyte Rssi
        {
            get { return _model.Diag.BlockTalralia.Devs[_idx].Rssi; }
        }

        public double OpacityAlarm
        {
            get
            {
                // Every opacity property follows this pattern: 1.0 when its flag is set and 0.2
                // otherwise, so an inactive indicator stays faintly visible instead of hidden.
                if (_model.Diag.BlockTalralia.Devs[_idx].ExtState.Alarm)
                    return 1.00d;
                return 0.20f;
            }
        }

        public double OpacityGuard
        {
            get
            {
                if (_model.Diag.BlockTalralia.Devs[_idx].ExtState.Guard)
                    return 1.00d;
                return 0.20f;
            }
        }

        public double OpacityDischargeSec
        {
            get
            {
                if (_model.Diag.BlockTalralia.Devs[_idx].ExtState.DischargeSec)
                    return 1.00d;
                return 0.20f;
            }
        }

        public double OpacityDischargePrim
        {
            get
            {
                if (_model.Diag.BlockTalralia.Devs[_idx].ExtState.DischargePrim)
                    return 1.00d;
                return 0.20f;
            }
        }

        public double OpacityDefect1
        {
            get
            {
                if (_model.Diag.BlockTalralia.Devs[_idx].ExtState.Defect_1)
                    return 1.00d;
                return 0.20f;
            }
        }

        public double OpacityDefect2
        {
            get
            {
                if (_model.Diag.BlockTalralia.Devs[_idx].ExtState.Defect_2)
                    return 1.00d;
                return 0.20f;
            }
        }

        public double OpacitySabotage
        {
            get
            {
                if (_model.Diag.BlockTalralia.Devs[_idx].ExtState.Sabotage)
                    return 1.00d;
                return 0.20f;
            }
        }

        public MonitorTalraliaViewModel(int idx, MirevelDeviceModel model)
        {
            _idx = idx;
            _model = model;
        }

        #region Members

        /// <summary>
        /// Typ and TypDetailed are not notified here, so any binding to them keeps the value it
        /// read when it was first bound.
        /// </summary>
        public void Refresh()
        {
            OnPropertyChanged("AdrLog");
            OnPropertyChanged("ModeInfo");
            OnPropertyChanged("StateInfo");
            OnPropertyChanged("TypeInfo");

            OnPropertyChanged("TimeAir");
            OnPropertyChanged("Rssi");

            OnPropertyChanged("OpacityAlarm");
            OnPropertyChanged("OpacityGuard");
            OnPropertyChanged("OpacityDischargeSec");
            OnPropertyChanged("OpacityDischargePrim");
            OnPropertyChanged("OpacityDefect1");
            OnPropertyChanged("OpacityDefect2");
            OnPropertyChanged("OpacitySabotage");
        }

        #endregion
    }
}
