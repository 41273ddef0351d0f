/*
 * Presents one Shl row. Its mode, state, zone and voltage come live from Diag.BlockShls.Shls, and
 * its description comes from Config.BlockStrings.Shls, both read at the row's index. Refresh
 * re-raises all six properties.
 */
#region

using System;
using SolteRex;

#endregion

namespace ValsaNex
{
    public class MonitorShlViewModel : ModuleNotifyBase
    {
        int _idx;
        MirevelDeviceModel _model;

        public int No
        {
            get
            {
                // The display number offsets the row by the configured base index and counts from
                // one, e.g. an Index of 4 and an _idx of 2 show 7.
                return (_model.Config.BlockShls.Index + _idx + 0x01);
            }
        }

        public string Mode
        {
            get { return _model.Diag.BlockShls.Shls[_idx].Mode.ToText(); }
        }

        public string State
        {
            get { return _model.Diag.BlockShls.Shls[_idx].State.ToText(); }
        }

        public string Zone
        {
            get { return _model.Diag.BlockShls.Shls[_idx].Zone.ToText(); }
        }

        public string Voltage
        {
            // Shown with one decimal in the current culture, e.g. 11.96 becomes 12.0.
            get { return string.Format("{0:0.0}", _model.Diag.BlockShls.Shls[_idx].U); }
        }

        public string TailDescription
        {
            get { return _model.Config.BlockStrings.Shls[_idx]; }
        }

        //----------------------------------------------------------

        public MonitorShlViewModel(int idx, MirevelDeviceModel model)
        {
            _idx = idx;
            _model = model;
        }

        #region Members

        public void Refresh()
        {
            OnPropertyChanged("No");
            OnPropertyChanged("Mode");
            OnPropertyChanged("State");
            OnPropertyChanged("Zone");
            OnPropertyChanged("Voltage");
            OnPropertyChanged("TailDescription");
        }

        #endregion
    }
}
