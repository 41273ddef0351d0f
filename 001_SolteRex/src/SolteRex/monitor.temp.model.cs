/*
 * Row view model for one temperature entry, bound to an index at construction. Index 0 stands for
 * the device's own sensor, from BlockTemp, and is labelled "*". Other indices read the TelemEx
 * diagnostic array when the configuration has BlockTelemEx, or else the five-item ExDs18 block.
 * Temperature is rebuilt from the model on every read; ApplyViewModel only swaps the model and
 * raises notifications.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SolteRex
{
    public class MonitorTempViewModel : ModuleNotifyBase
    {
        int _idx;

        MirevelDeviceModel _model;

        /// <summary>
        /// Index 0 is labelled "*"; others show their index, e.g. 3 gives "3".
        /// </summary>
        public string No { get { if (_idx == 0) return "*"; else return _idx.ToString(); } }

        public string Temperature
        {
            get
            {
                // The built-in sensor reports "Нет датчика" when its Present flag is zero.
                if (_idx == 0)
                {
                    if (_model != null && _model.Diag.BlockTemp != null && _model.Diag.BlockTemp.IsReadAtLeastOnce)
                    {
                        if (_model.Diag.BlockTemp.Present != 0)
                        {
                            // Two decimals with trailing zeros and separator trimmed: 21.50
                            // becomes "21.5" and 22.00 becomes "22". Integer zeros are kept, so
                            // 0.00 gives "0" and 10.00 gives "10".
                            return string.Format("{0:0.##}", _model.Diag.BlockTemp.Value);
                        }
                        else
                        {
                            return "Нет датчика";
                        }
                    }
                }
                else
                {
                    if (_model != null)
                    {
                        if (_model.Config.BlockTelemEx != null)
                        {
                            if (_model.Diag.TelemExDiagIsReadAtLeastOnce)
                            {
                                // TelemEx rows use _idx with no offset, so row 7 reads
                                // TelemExDiag[7]. Row 0 never gets here because it takes the
                                // branch above.
                                var idx = _idx - 0;
                                if (idx >= 0 && idx < 32)
                                {
                                    var strRet = string.Format("{0:0.##}", _model.Diag.TelemExDiag[idx]);

                                    return strRet;
                                }
                            }
                        }
                        else
                        {
                            if (_model.Diag.BlockExDs18 != null && _model.Diag.BlockExDs18.IsReadAtLeastOnce)
                            {
                                // ExDs18 items are zero-based while rows start at 1, so row 1
                                // reads Items[0] and row 5 reads Items[4]. Rows above 5 fail the
                                // range check and show "---".
                                var idx = _idx - 1;
                                if (idx >= 0 && idx < 5)
                                {
                                    // A zero 64-bit ROM code means no sensor in that slot. A
                                    // non-zero ROM with Present zero gives the "notDef" resource.
                                    if (_model.Diag.BlockExDs18.Items[idx].Rom.Value64 != 0)
                                    {
                                        if (_model.Diag.BlockExDs18.Items[idx].Present != 0)
                                        {
                                            var strRet = string.Format("{0:0.##}", _model.Diag.BlockExDs18.Items[idx].Tmp);

                                            return strRet;
                                        }
                                        else
                                        {
                                            return Application.Current.FindResource("notDef").ToString(); // "Не определен";
                                        }
                                    }
                                    else
                                    {
                                        return "Нет датчика";
                                    }
                                }
                            }
                        }
                    }
                }

                // Returned with no model, an unread block or an out-of-range index.
                return "---";
            }
        }

        /// <summary>
        /// Represents a MonitorTempViewModel
        /// </summary>
        public MonitorTempViewModel(int idx) { _idx = idx; }

        /// <summary>
        /// Notifications are raised only for a non-null model; clearing the model leaves bindings
        /// showing their last values.
        /// </summary>
        public void ApplyViewModel(MirevelDeviceModel model)
        {
            _model = model;
            if (_model != null)
            {
                this.OnPropertyChanged("No");
                this.OnPropertyChanged("Temperature");
            }
        }
    }
}
