/*
 * Presents one power-supply row, with index 0 for the Bp block and index 1 for the battery, read
 * live from the shared device model. For index 1 the source depends on device type: Mirag_AXR_01
 * and Mirag_AX4_01 use Bat, and every other type uses Akb. Each getter returns a fixed fallback
 * when the model is null or the index is not 0 or 1. Refresh raises change notices for all five
 * properties.
 */
#region

using System;
using SolteRex;

#endregion

namespace ValsaNex
{
    public class MonitorPowerViewModel : ModuleNotifyBase
    {
        int _idx;
        MirevelDeviceModel _model;

        /// <summary>
        /// Fixed row label chosen by index alone, so it works even without a model.
        /// </summary>
        public string Parametr
        {
            get
            {
                if (_idx == 0x00)
                    return "Напряжение 220 В";
                if (_idx == 0x01)
                    return "Напряжение АКБ";
                return "Не определено";
            }
        }

        public string State
        {
            get
            {
                if (_model != null)
                {
                    if (_idx == 0x00)
                        return _model.Diag.BlockPower.Bp.State.ToText();
                    if (_idx == 0x01)
                    {
                        // The same type test is repeated in Voltage, Zone and TimerFixationOfZone.
                        // A device type added here must be added in all four places so that every
                        // reading in a row comes from one source.
                        if (_model.Typ == MirevelDeviceTyp.Mirag_AXR_01 || _model.Typ == MirevelDeviceTyp.Mirag_AX4_01)
                            return _model.Diag.BlockPower.Bat.State.ToText();
                        return _model.Diag.BlockPower.Akb.State.ToText();
                    }
                }
                return "Не определено";
            }
        }

        public string Voltage
        {
            get
            {
                // Voltages are shown with one decimal in the current culture, e.g. a U of 13.76
                // becomes 13.8, while the fallback is the literal 0,0.
                if (_model != null)
                {
                    if (_idx == 0x00)
                        return String.Format("{0:0.0}", _model.Diag.BlockPower.Bp.U);
                    if (_idx == 0x01)
                    {
                        if (_model.Typ == MirevelDeviceTyp.Mirag_AXR_01 || _model.Typ == MirevelDeviceTyp.Mirag_AX4_01)
                            return String.Format("{0:0.0}", _model.Diag.BlockPower.Bat.U);
                        return String.Format("{0:0.0}", _model.Diag.BlockPower.Akb.U);
                    }
                }
                return "0,0";
            }
        }

        public string Zone
        {
            get
            {
                if (_model != null)
                {
                    if (_idx == 0x00)
                        return _model.Diag.BlockPower.Bp.Zone.ToText();
                    if (_idx == 0x01)
                        if (_model.Typ == MirevelDeviceTyp.Mirag_AXR_01 || _model.Typ == MirevelDeviceTyp.Mirag_AX4_01)
                            return _model.Diag.BlockPower.Bat.Zone.ToText();
                        else
                            return _model.Diag.BlockPower.Akb.Zone.ToText();
                }
                return "Не определено";
            }
        }

        /// <summary>
        /// Returns the Count of the same source chosen in the other getters, or 0 when the model is
        /// null or the index is outside 0 to 1.
        /// </summary>
        public int TimerFixationOfZone
        {
            get
            {
                if (_model != null)
                {
                    if (_idx == 0x00)
                        return _model.Diag.BlockPower.Bp.Count;
                    if (_idx == 0x01)
                        if (_model.Typ == MirevelDeviceTyp.Mirag_AXR_01 || _model.Typ == MirevelDeviceTyp.Mirag_AX4_01)
                            return _model.Diag.BlockPower.Bat.Count;
                        else
                            return _model.Diag.BlockPower.Akb.Count;
                }
                return 0x00;
            }
        }

        //----------------------------------------------------------

        public MonitorPowerViewModel(int idx, MirevelDeviceModel model)
        {
            _idx = idx;
            _model = model;
        }

        #region Members

        public void Refresh()
        {
            OnPropertyChanged("Parametr");
            OnPropertyChanged("State");
            OnPropertyChanged("Voltage");
            OnPropertyChanged("Zone");
            OnPropertyChanged("TimerFixationOfZone");
        }

        #endregion
    }
}
