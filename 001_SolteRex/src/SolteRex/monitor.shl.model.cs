/*
 * A per-loop row view model for a device monitor. Each instance is tied to one loop index at
 * construction. After ApplyViewModel supplies a device model and a flag, its read-only properties
 * build display strings from that model's configuration and diagnostic blocks each time they are
 * read. The flag chooses between two kinds of row. Extension (subordinate) device loops sit after
 * the device's own loops in shared configuration arrays. Own loops come from BlockShls, except on
 * the Ze5 type, which reads BlockTalralia5_Ze instead. Nothing is cached, so ApplyViewModel raises
 * change notifications to make bindings re-read every property. Properties fall back to "" or
 * "---" when the model is missing or the needed diagnostic block has not been read yet.
 */
using System;
using System.Windows;

namespace SolteRex
{
    /// <summary>
    /// Модуль отображения шлейфа в мониторе
    /// </summary>
    public class MonitorShlViewModel : ModuleNotifyBase
    {
        /// <summary>
        /// Zero-based loop index fixed by the constructor. Own-loop rows use it directly as an
        /// array index; some extension-row properties first add the device's own loop count to it.
        /// </summary>
        int _idx;
        MirevelDeviceModel _model;
        /// <summary>
        /// Set by ApplyViewModel; true sends every property to the extension device's data instead
        /// of the device's own loops.
        /// </summary>
        bool _isForExtensionDevice;

        /// <summary>
        /// Partition number as text. Extension rows get it only when BlockPartite exists and the
        /// firmware supports it; otherwise they fall through to "". Own rows with DeviceSti combine
        /// model.Razdel with DeviceSti.PartiteGetSelfNumber(). Without DeviceSti, they use the
        /// per-loop BlockPartite entry or, failing that, the model's own PartiteGetSelfNumber().
        /// </summary>
        public string Razd
        {
            get
            {
                if (_model != null)
                {
                    if (_isForExtensionDevice)
                    {
                        // Подчиненное устройство
                        if (_model.Config.BlockPartite != null && _model.Config.BlockPartite.IsSupportedByFirmware)
                        {
                            // Extension loops are stored after the device's own loops. If
                            // GetShlsCount returns 4 for this type, _idx 1 reads entry 5.
                            return _model.Config.BlockPartite.Shls[MirevelDeviceModelConst.GetShlsCount(_model.Typ) + _idx].Razdel.ToString();
                        }
                    }
                    else
                    {
                        // На данном устройстве показываем шлейфы только своего устройства
                        if (_model.DeviceSti != null)
                        {
                            return (_model.Razdel + _model.DeviceSti.PartiteGetSelfNumber()).ToString();
                        }
                        else
                        {
                            // Штатное поведение - отображение нумерации из Factory
                            if (_model.Config.BlockPartite != null && _model.Config.BlockPartite.IsSupportedByFirmware)
                            {
                                return _model.Config.BlockPartite.Shls[_idx].Razdel.ToString();
                            }
                            else
                            {
                                return _model.PartiteGetSelfNumber().ToString();
                            }
                        }
                    }
                }

                // Reached when there is no model, or for an extension row whose firmware lacks
                // partition support.
                return "";
            }
        }

        /// <summary>
        /// Число для сортировки с учетом флексивных шлейфов с виду, но не по факту
        /// </summary>
        public int No
        {
            get
            {
                // One-based sort number; 0 when no model is applied. An extension row adds the own
                // loop count, so with 4 own loops _idx 0 sorts as 5. An own row starts from
                // ShleifsIndex + _idx + 1, and the value returned by ShlOriginalToFlexible is used
                // as is.
                if (_model == null) return 0;

                if (_isForExtensionDevice)
                {
                    // Подчиненное устройство
                    return MirevelDeviceModelConst.GetShlsCount(_model.Typ) + _idx + 1;
                }
                else
                {
                    // На данном устройстве показываем шлейфы только своего устройства
                    var no = _model.ShleifsIndex + _idx + 1;
                    // Хак переносит номерацию на случай flex-типа в конец списка
                    return _model.ShlOriginalToFlexible(no);
                }
            }
        }

        /// <summary>
        /// Loop type text. Own rows delegate to model.TypStrGet(_idx). Extension rows index the
        /// Slan or Talralia sensor arrays by _idx with no own-loop offset, unlike Razd and
        /// TailDescription.
        /// </summary>
        public string ShlMTyp
        {
            get
            {
                if (_model != null)
                {
                    // Only Slan4 and TalraliaSPRT_512 describe extension loop types; other device
                    // types give an empty type.
                    if (_isForExtensionDevice)
                    {
                        if (_model.Typ == MirevelDeviceTyp.Slan4)
                        {
                            return _model.Config.BlockDvn.Slan.Sensors[_idx].Typ.ToText();
                        }
                        else if (_model.Typ == MirevelDeviceTyp.TalraliaSPRT_512)
                        {
                            return _model.Config.BlockDvn.Talralia.Sensors[_idx].Shl.Typ.ToText();
                        }

                        return "";
                    }

                    return _model.TypStrGet(_idx);
                }

                return "";
            }
        }

        /// <summary>
        /// Same branch layout as ShlMTyp but reads TypDetailedOverride; own rows delegate to
        /// TypDetailedStrGet. Its result also decides IsTypeIconVisible, and through it whether
        /// Mode is shown.
        /// </summary>
        public string TypDetailedStr
        {
            get
            {
                if (_model != null)
                {
                    if (_isForExtensionDevice)
                    {
                        if (_model.Typ == MirevelDeviceTyp.Slan4)
                        {
                            return _model.Config.BlockDvn.Slan.Sensors[_idx].TypDetailedOverride.ToText();
                        }
                        else if (_model.Typ == MirevelDeviceTyp.TalraliaSPRT_512)
                        {
                            return _model.Config.BlockDvn.Talralia.Sensors[_idx].Shl.TypDetailedOverride.ToText();
                        }

                        return "";
                    }

                    return _model.TypDetailedStrGet(_idx);
                }

                return "";
            }
        }

        /// <summary>
        /// Hidden rather than Collapsed, so the icon's layout space is kept. The test is an exact
        /// string match against "Отключен"; any other text leaves the icon visible.
        /// </summary>
        public Visibility IsTypeIconVisible { get { if (_model == null || this.TypDetailedStr == "Отключен") return Visibility.Hidden; else return Visibility.Visible; } }

        /// <summary>
        /// Evaluated only while the type icon is visible, so a loop with no model or detailed type
        /// "Отключен" shows "---".
        /// </summary>
        public string Mode
        {
            get
            {
                MirevelDeviceModel device;

                device = _model;
                if (device != null && this.IsTypeIconVisible == Visibility.Visible)
                {
                    if (_isForExtensionDevice)
                    {
                        // Extension rows read the mode from BlockTalralia.Devs at _idx once that
                        // block has been read.
                        if (device.Diag.BlockTalralia != null && device.Diag.BlockTalralia.IsReadAtLeastOnce)
                        {
                            return device.Diag.BlockTalralia.Devs[_idx].ModeLocalized;
                        }
                    }
                    else
                    {
                        if (device.Typ == MirevelDeviceTyp.Ze5)
                        {
                            // On Ze5, a first entry whose AdrPhy is 0xFF is the case State reports
                            // as the monRs485Break resource. Mode, Zone and Voltage show "---" in
                            // that case.
                            if ((device.Diag.BlockTalralia5_Ze != null) && device.Diag.BlockTalralia5_Ze.IsReadAtLeastOnce && (device.Diag.BlockTalralia5_Ze.Devs[0].AdrPhy != 0xFF))
                            {
                                return device.Diag.BlockTalralia5_Ze.Devs[_idx].ModeLocalized;
                            }
                        }
                        else
                        {
                            // Other device types read the loop's mode from BlockShls once it has
                            // been read.
                            if (device.Diag.BlockShls != null && device.Diag.BlockShls.IsReadAtLeastOnce)
                            {
                                return device.Diag.BlockShls.Shls[_idx].ModeLocalized;
                            }
                        }
                    }
                }

                return "---";
            }
        }

        /// <summary>
        /// Loop state text. For extension rows, and for own rows when DeviceSti is present, Norm
        /// and BreakSh map to the "norm" and "alarmBreak" application resources. Other states use
        /// StateLocalized. FindResource throws if a key is missing from the application resources.
        /// </summary>
        public string State
        {
            get
            {
                MirevelDeviceModel device;

                device = _model;
                if (device != null)
                {
                    if (_isForExtensionDevice)
                    {
                        // Подчиненное устройство
                        if (device.Diag.BlockTalralia != null && device.Diag.BlockTalralia.IsReadAtLeastOnce)
                        {
                            var state = device.Diag.BlockTalralia.Devs[_idx].State;
                            if (state == DiagShlState.Norm)
                            {
                                return Application.Current.FindResource("norm").ToString(); // "Норма";
                            }
                            else if (state == DiagShlState.BreakSh)
                            {
                                return Application.Current.FindResource("alarmBreak").ToString(); // "Обрыв";
                            }
                            else
                            {
                                return device.Diag.BlockTalralia.Devs[_idx].StateLocalized;
                            }
                        }
                    }
                    else if (device.Typ == MirevelDeviceTyp.Ze5)
                    {
                        if ((device.Diag.BlockTalralia5_Ze != null) && device.Diag.BlockTalralia5_Ze.IsReadAtLeastOnce)
                        {
                            if (device.Diag.BlockTalralia5_Ze.Devs[0].AdrPhy == 0xFF)
                            {
                                return Application.Current.FindResource("monRs485Break").ToString(); // "Нет канала"
                            }
                            else
                            {
                                return device.Diag.BlockTalralia5_Ze.Devs[_idx].StateLocalized;
                            }
                        }
                    }
                    else
                    {
                        // На данном устройстве показываем шлейфы только своего устройства
                        if (device.Diag.BlockShls != null && device.Diag.BlockShls.IsReadAtLeastOnce)
                        {
                            if (device.DeviceSti != null)
                            {
                                var state = device.Diag.BlockShls.Shls[_idx].State;
                                if (state == DiagShlState.Norm)
                                {
                                    return Application.Current.FindResource("norm").ToString(); // "Норма";
                                }
                                else if (state == DiagShlState.BreakSh)
                                {
                                    return Application.Current.FindResource("alarmBreak").ToString(); // "Обрыв";
                                }
                                else
                                {
                                    return device.Diag.BlockShls.Shls[_idx].StateLocalized;
                                }
                            }
                            else
                            {
                                // For these device types a Mem state is shown with the "fire2"
                                // resource. All other states and types use StateLocalized.
                                if (device.Typ == MirevelDeviceTyp.SigurR2 || device.Typ == MirevelDeviceTyp.Vega || device.Typ == MirevelDeviceTyp.SigurR2M || device.Typ == MirevelDeviceTyp.SigurSPM_R4_5A || device.Typ == MirevelDeviceTyp.SigurSPM_4_400 || device.Typ == MirevelDeviceTyp.SigurSPM_216P || device.Typ == MirevelDeviceTyp.SigurSPT_216 || device.Typ == MirevelDeviceTyp.SigurSPM_SA || device.Typ == MirevelDeviceTyp.ExBusPs)
                                {
                                    if (device.Diag.BlockShls.Shls[_idx].State == DiagShlState.Mem)
                                    {
                                        return Application.Current.FindResource("fire2").ToString(); // "FIRE2";
                                    }
                                }

                                return device.Diag.BlockShls.Shls[_idx].StateLocalized;
                            }
                        }
                    }
                }

                // Also returned when the relevant diagnostic block is null or has not been read
                // yet.
                return "---";
            }
        }

        /// <summary>
        /// Zone text. Extension and Ze5 rows use FixedZoneLocalized; other own rows use
        /// ZoneLocalized.
        /// </summary>
        public string Zone
        {
            get
            {
                MirevelDeviceModel device;

                device = _model;
                if (device != null)
                {
                    if (_isForExtensionDevice)
                    {
                        if (device.Diag.BlockTalralia != null && device.Diag.BlockTalralia.IsReadAtLeastOnce)
                        {
                            return device.Diag.BlockTalralia.Devs[_idx].FixedZoneLocalized;
                        }
                    }
                    else if (device.Typ == MirevelDeviceTyp.Ze5)
                    {
                        if ((device.Diag.BlockTalralia5_Ze != null) && device.Diag.BlockTalralia5_Ze.IsReadAtLeastOnce && (device.Diag.BlockTalralia5_Ze.Devs[0].AdrPhy != 0xFF))
                        {
                            return device.Diag.BlockTalralia5_Ze.Devs[_idx].FixedZoneLocalized;
                        }
                    }
                    else
                    {
                        // На данном устройстве показываем шлейфы только своего устройства
                        if (device.Diag.BlockShls != null && device.Diag.BlockShls.IsReadAtLeastOnce)
                        {
                            return device.Diag.BlockShls.Shls[_idx].ZoneLocalized;
                        }
                    }
                }

                return "---";
            }
        }

        /// <summary>
        /// Loop voltage with a unit from the "volts" resource. Extension rows give "" once their
        /// block is read, meaning no voltage column value, and "---" before that.
        /// </summary>
        public string Voltage
        {
            get
            {
                string typ;
                float voltage;
                MirevelDeviceModel device;

                device = _model;
                if (device != null)
                {
                    if (_isForExtensionDevice)
                    {
                        if (device.Diag.BlockTalralia != null && device.Diag.BlockTalralia.IsReadAtLeastOnce)
                        {
                            return "";
                        }
                    }
                    else if (device.Typ == MirevelDeviceTyp.Ze5)
                    {
                        if ((device.Diag.BlockTalralia5_Ze != null) && device.Diag.BlockTalralia5_Ze.IsReadAtLeastOnce && (device.Diag.BlockTalralia5_Ze.Devs[0].AdrPhy != 0xFF))
                        {
                            // Builds a float from two 16-bit fields as bytes: hRestore low,
                            // hRestore high, hPause low, hPause high. BitConverter.ToSingle reads
                            // them in machine byte order, which is little-endian on usual Windows
                            // hardware, so hRestore forms the low half of the IEEE-754 bit
                            // pattern. For example, hRestore 0x0000 and hPause 0x4120 give bytes
                            // 00 00 20 41, which decode to 10.0.
                            voltage = BitConverter.ToSingle(new byte[]{
                                (byte)device.Diag.BlockTalralia5_Ze.Devs[_idx].hRestore, (byte)(device.Diag.BlockTalralia5_Ze.Devs[_idx].hRestore>>8),
                                (byte)device.Diag.BlockTalralia5_Ze.Devs[_idx].hPause, (byte)(device.Diag.BlockTalralia5_Ze.Devs[_idx].hPause>>8)
                            }, 0);
                            typ = Application.Current.FindResource("volts").ToString(); // "В"
                            // One decimal place with the current culture's separator, then a space
                            // and the unit, e.g. "10.0 " followed by the resource text.
                            return string.Format("{0:0.0} ", voltage) + typ;
                        }
                    }
                    else
                    {
                        // На данном устройстве показываем шлейфы только своего устройства
                        if (device.Diag.BlockShls != null && device.Diag.BlockShls.IsReadAtLeastOnce)
                        {
                            typ = Application.Current.FindResource("volts").ToString(); // "В"
                            // Own loops take the ready-made U value from BlockShls, formatted the
                            // same way as the Ze5 branch.
                            return string.Format("{0:0.0} ", device.Diag.BlockShls.Shls[_idx].U) + typ;
                        }
                    }
                }

                return "---";
            }
        }

        /// <summary>
        /// Описание
        /// </summary>
        public string TailDescription
        {
            get
            {
                // Loop description from BlockStrings; "" with no model or no strings block.
                // Extension rows use the same own-loop-count offset as Razd.
                if (_model == null || _model.Config.BlockStrings == null) return "";
                
                if (_isForExtensionDevice)
                {
                    // Подчиненное устройство
                    return _model.Config.BlockStrings.Shls[MirevelDeviceModelConst.GetShlsCount(_model.Typ) + _idx];
                }
                else
                {
                    // На данном устройстве показываем шлейфы только своего устройства
                    return _model.Config.BlockStrings.Shls[_idx];
                }
            }
        }

        /// <summary>
        /// Represents a MonitorShlViewModel
        /// </summary>
        public MonitorShlViewModel(int idx) { _idx = idx; }

        /// <summary>
        /// The flag is stored before the model so that bindings notified below already see both
        /// values. Notifications are raised only for a non-null model; passing null clears the
        /// reference without telling bindings to re-read. Each notified name must match its
        /// property name exactly for WPF to refresh it.
        /// </summary>
        public void ApplyViewModel(MirevelDeviceModel model, bool isForExtensionDevice)
        {
            _isForExtensionDevice = isForExtensionDevice;
            _model = model;
            if (_model != null)
            {
                this.OnPropertyChanged("Razd");
                this.OnPropertyChanged("No");
                this.OnPropertyChanged("ShlMTyp");
                this.OnPropertyChanged("TypDetailedStr");
                this.OnPropertyChanged("Mode");
                this.OnPropertyChanged("State");
                this.OnPropertyChanged("Zone");
                this.OnPropertyChanged("Voltage");
                this.OnPropertyChanged("TailDescription");
                this.OnPropertyChanged("IsTypeIconVisible");
            }
        }
    }
}
