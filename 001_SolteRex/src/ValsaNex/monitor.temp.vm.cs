/*
 * Produces the number label and the temperature text for one temperature row. Index 0 is the main
 * sensor, read from BlockTemp and labelled "*". Indexes 1 and up map to external entry idx minus 1
 * in BlockExDs18 and are labelled with the index itself. Values are formatted on each read, and
 * Refresh raises notifications for both properties.
 */
using System;
using SolteRex;

namespace ValsaNex
{
    public class MonitorTempViewModel : ModuleNotifyBase
    {
        private Int32 _idx;
        private MirevelDeviceModel _model;

        public String No
        {
            get
            {
                if (_idx == 0)
                {
                    return "*";
                }

                return _idx.ToString();
            }
        }

        public String Temperature
        {
            get
            {
                if (_idx == 0)
                {
                    if (_model.Diag.BlockTemp.Present != 0)
                    {
                        // The "0.0" format rounds to one decimal place. For example, 23.46 is
                        // shown as "23.5", using the current culture's decimal separator.
                        return String.Format("{0:0.0}", _model.Diag.BlockTemp.Value);
                    }
                    else
                    {
                        return "Нет датчика";
                    }
                }
                else
                {
                    // External entries are zero-based while the row index is not. For example, row
                    // 3 reads Items[2].
                    var pos = _idx - 1;

                    // A zero ROM code means there is no sensor in that slot. A nonzero ROM code
                    // with Present equal to zero gives "not defined" instead of a value.
                    if (_model.Diag.BlockExDs18.Items[pos].Rom.Value64 != 0)
                    {
                        if (_model.Diag.BlockExDs18.Items[pos].Present != 0)
                        {
                            return String.Format("{0:0.0}", _model.Diag.BlockExDs18.Items[pos].Tmp);
                        }
                        else
                        {
                            return "Не определено";
                        }
                    }
                    else
                    {
                        return "Нет датчика";
                    }
                }
            }
        }

        public MonitorTempViewModel(Int32 idx, MirevelDeviceModel model)
        {
            _idx = idx;
            _model = model;
        }

        public void Refresh()
        {
            OnPropertyChanged("No");
            OnPropertyChanged("Temperature");
        }
    }
}
