/*
 * Supplies one modem network status row per index and reads the shared device model again on every
 * getter call. BlockModem1.Net decides which row shows the modem's state, task and signal level.
 * Balance picks one of two balance slots by row index alone. Refresh raises change notices for
 * every displayed property so bindings re-read the model.
 */
#region

using SolteRex;

#endregion

namespace ValsaNex
{
    public class MonitorNetsViewModel : ModuleNotifyBase
    {
        /// <summary>
        /// Zero-based row index; No adds one for display, so row 0 shows as 1.
        /// </summary>
        int _idx;
        MirevelDeviceModel _model;

        public int No
        {
            get { return (_idx + 1); }
        }

        public string State
        {
            get
            {
                // Net 0 makes row 0 the active row and any other Net value makes row 1 active. For
                // example, Net 2 puts modem data on row 1 and the fixed inactive text on row 0 and
                // on every row above 1.
                if (_model.Diag.BlockModem1.Net == 0x00)
                {
                    if (_idx == 0x00)
                        return _model.Diag.BlockModem1.State.ToText();

                    return "Не активна";
                }
                if (_idx == 0x01)
                    return _model.Diag.BlockModem1.State.ToText();
                return "Не активна";
            }
        }

        public string Task
        {
            get
            {
                if (_model.Diag.BlockModem1.Net == 0x00)
                {
                    if (_idx == 0x00)
                        return _model.Diag.BlockModem1.Task.ToText();

                    // Task and SignalPower give inactive rows the Unknow state text instead of the
                    // fixed string that State uses.
                    return DiagModemState.Unknow.ToText();
                }
                if (_idx == 0x01)
                    return _model.Diag.BlockModem1.Task.ToText();
                return DiagModemState.Unknow.ToText();
            }
        }

        public string SignalPower
        {
            get
            {
                if (_model.Diag.BlockModem1.Net == 0x00)
                {
                    if (_idx == 0x00)
                        return _model.Diag.BlockModem1.Csq.ToString();

                    return DiagModemState.Unknow.ToText();
                }
                if (_idx == 0x01)
                    return _model.Diag.BlockModem1.Csq.ToString();
                return DiagModemState.Unknow.ToText();
            }
        }

        public string Balance
        {
            get
            {
                // Balance ignores Net: row 0 reads the first balance slot and every other row
                // reads the second. Each value shows only when its Detect flag is nonzero and is
                // formatted to two decimals in the current culture, e.g. 12.5 becomes 12.50.
                if (_idx == 0x00)
                {
                    if (_model.Diag.BlockBalance.Detect_1 != 0x00)
                        return string.Format("{0:0.00}", _model.Diag.BlockBalance.Value_1);

                    return DiagModemState.Unknow.ToText();
                }
                if (_model.Diag.BlockBalance.Detect_2 != 0x00)
                    return string.Format("{0:0.00}", _model.Diag.BlockBalance.Value_2);

                return DiagModemState.Unknow.ToText();
            }
        }

        //----------------------------------------------------------
        public MonitorNetsViewModel(int idx, MirevelDeviceModel model)
        {
            _idx = idx;
            _model = model;
        }

        #region Members

        public void Refresh()
        {
            OnPropertyChanged("No");
            OnPropertyChanged("State");
            OnPropertyChanged("Task");
            OnPropertyChanged("SignalPower");
            OnPropertyChanged("Balance");
        }

        #endregion
    }
}
