/*
 * Shows one power-source row of a device's diagnostics: main supply, backup battery, backup supply
 * or supply control, chosen by an index fixed at construction. Parametr picks the row's label from
 * that index and the device type. State, Voltage, Zone and TimerFixationOfZone read the matching
 * block of the model's BlockPower diagnostics. The caller constructs the object with the index,
 * then calls ApplyViewModel with a device model, which stores it and raises change notifications
 * so bindings re-read all five properties. Until the diagnostics have been read at least once, the
 * value getters return a placeholder.
 */
using System.Windows;

namespace SolteRex
{
    //----------------------------------------------------------------
    // Модельное представление для мониторинга блоков питания.
    // Инициализируется четырьмя типами: ББ, внешние акб, РИП, контроль ББ
    public class MonitorPowerViewModel : ModuleNotifyBase
    {
        //----------------------------------------------------------------
        // 0 - "Блок питания"
        // 1 - "Внешние АКБ"
        // 2 - "РИП"
        // 3 - "Контроль блока питания"
        private int _idx;        
        /// <summary>
        /// The device whose type and diagnostics every getter reads; it stays null until
        /// ApplyViewModel is given a model, and all getters fall back to placeholders while it is
        /// null.
        /// </summary>
        private MirevelDeviceModel _model;
        //----------------------------------------------------------------                
        public string Parametr
        {
            get
            {
                if (_model != null)
                {
                    // The label depends only on the index and the device type, not on the
                    // diagnostics, so it is available as soon as a model is set, even before
                    // BlockPower has been read.
                    if (_idx == 0)
                    {
                        // The type checks run in order and the first match wins; for example, a
                        // TELES device gets "Внешний источник питания", while any type not listed
                        // gets the localized "pwrMain" resource.
                        if (_model.Typ == MirevelDeviceTyp.СКАТ2)
                            return "Источник питания";
                        else if (_model.Typ == MirevelDeviceTyp.СКАТ_2GSM ||
                            _model.Typ == MirevelDeviceTyp.TELES ||
                            _model.Typ == MirevelDeviceTyp.Астра_РИП_16 ||
                            _model.Typ == MirevelDeviceTyp.Астра_841)
                        {
                            return "Внешний источник питания";
                        }
                        else if (_model.Typ == MirevelDeviceTyp.U_CONSOLE)
                            return "Основное питание (Вход «USB»)";
                        else
                            return Application.Current.FindResource("pwrMain").ToString();
                    }
                    else if (_idx == 1)
                    {
                        // MirevelIT_212 has no separate battery row here: index 1 is labelled and
                        // read as the Rip block, the same source used by index 2.
                        if (_model.Typ == MirevelDeviceTyp.U_CONSOLE)
                            return "Резервное питание (Вход «+BAT-»)";
                        else if (_model.Typ == MirevelDeviceTyp.MirevelIT_212)
                            return "Резервное питание (РИП)";
                        else
                            return Application.Current.FindResource("pwrBackupBat").ToString();
                    }
                    else if (_idx == 2)
                    {
                        // Only U_CONSOLE gets its own label for index 2; the value getters read
                        // the Rip block for index 2 on every device type.
                        if (_model.Typ == MirevelDeviceTyp.U_CONSOLE)
                            return "Резервное питание (Вход «IN +12V-»)";
                        else
                            return "Резервное питание (РИП)";
                    }
                    else if (_idx == 3)
                    {
                        // This label is a literal string for every device type, unlike the
                        // pwrMain, pwrBackupBat and notDef texts, which come from application
                        // resources.
                        return "Контроль блока питания";
                    }
                }
                
                // Reached when no model is set, and also when the index is outside 0..3, since
                // none of the branches above returns for it; FindResource throws if the "notDef"
                // key is absent.
                return Application.Current.FindResource("notDef").ToString();
            }
        }

        public string State
        {
            get
            {
                // Three conditions must all hold: a model is set, its BlockPower is present, and
                // BlockPower has been read at least once. Otherwise the row shows "---". Diag
                // itself is dereferenced without a check, so any model passed in must have it set.
                if (_model != null && _model.Diag.BlockPower != null && _model.Diag.BlockPower.IsReadAtLeastOnce)
                {
                    // Index 0 reads the Bp block for every device type, even though Parametr gives
                    // that row different labels per type.
                    if (_idx == 0)
                        return _model.Diag.BlockPower.Bp.StateLocalized;
                    else if (_idx == 1)
                    {
                        // For index 1 these models read the Bat block; MirevelIT_212 reads Rip;
                        // every other model reads Akb. The same model list is repeated in Voltage,
                        // Zone and TimerFixationOfZone, so a change here must be made in all four
                        // getters or the row will show state from one block and voltage from
                        // another.
                        if (_model.Typ == MirevelDeviceTyp.U_THERMO_M ||
                            _model.Typ == MirevelDeviceTyp.U_THERMO_M_V2 ||
                            _model.Typ == MirevelDeviceTyp.UE_CONSOLE ||
                            _model.Typ == MirevelDeviceTyp.U_CONSOLE ||
                            _model.Typ == MirevelDeviceTyp.UC_TEMP ||
                            _model.Typ == MirevelDeviceTyp.UCL
                            || _model.Typ == MirevelDeviceTyp.TelesPHM || _model.Typ == MirevelDeviceTyp.TELES_B || _model.Typ == MirevelDeviceTyp.Т_ТЛМ)
                        {
                            return _model.Diag.BlockPower.Bat.StateLocalized;
                        }
                        else if (_model.Typ == MirevelDeviceTyp.MirevelIT_212)
                            return _model.Diag.BlockPower.Rip.StateLocalized;
                        else
                            return _model.Diag.BlockPower.Akb.StateLocalized;
                    }
                    else if (_idx == 2)
                        return _model.Diag.BlockPower.Rip.StateLocalized;
                    else if (_idx == 3)
                        return _model.Diag.BlockPower.Ctrl.StateLocalized;
                }

                // Also returned for an index outside 0..3 once the data is read, because no branch
                // matches it.
                return "---";
            }
        }

        public string Voltage
        {
            get
            {
                if (_model != null && _model.Diag.BlockPower != null && _model.Diag.BlockPower.IsReadAtLeastOnce)
                {
                    // Formats to one decimal place using the current culture's separator, then
                    // appends the "volts" resource; for example, U = 13.78 gives "13.8 " followed
                    // by the unit text.
                    if (_idx == 0)
                        return string.Format("{0:0.0} ", _model.Diag.BlockPower.Bp.U) + Application.Current.FindResource("volts").ToString();
                    else if (_idx == 1)
                    {
                        if (_model.Typ == MirevelDeviceTyp.U_THERMO_M ||
                            _model.Typ == MirevelDeviceTyp.U_THERMO_M_V2 ||
                            _model.Typ == MirevelDeviceTyp.UE_CONSOLE ||
                            _model.Typ == MirevelDeviceTyp.U_CONSOLE ||
                            _model.Typ == MirevelDeviceTyp.UC_TEMP ||
                            _model.Typ == MirevelDeviceTyp.UCL
                            || _model.Typ == MirevelDeviceTyp.TelesPHM || _model.Typ == MirevelDeviceTyp.TELES_B || _model.Typ == MirevelDeviceTyp.Т_ТЛМ)
                        {
                            return string.Format("{0:0.0} ", _model.Diag.BlockPower.Bat.U) + Application.Current.FindResource("volts").ToString();
                        }
                        else if (_model.Typ == MirevelDeviceTyp.MirevelIT_212)
                            return string.Format("{0:0.0} ", _model.Diag.BlockPower.Rip.U) + Application.Current.FindResource("volts").ToString();
                        else
                            return string.Format("{0:0.0} ", _model.Diag.BlockPower.Akb.U) + Application.Current.FindResource("volts").ToString();
                    }
                    else if (_idx == 2)
                        return string.Format("{0:0.0} ", _model.Diag.BlockPower.Rip.U) + Application.Current.FindResource("volts").ToString();
                    else if (_idx == 3)
                        return string.Format("{0:0.0} ", _model.Diag.BlockPower.Ctrl.U) + Application.Current.FindResource("volts").ToString();
                }

                // The placeholder carries no unit suffix, so the column shows bare "---" until
                // voltages are available.
                return "---";
            }
        }
        public string Zone
        {
            get
            {
                if (_model != null && _model.Diag.BlockPower != null && _model.Diag.BlockPower.IsReadAtLeastOnce)
                {
                    if (_idx == 0)
                        return _model.Diag.BlockPower.Bp.ZoneLocalized;
                    else if (_idx == 1)
                    {
                        if (_model.Typ == MirevelDeviceTyp.U_THERMO_M ||
                            _model.Typ == MirevelDeviceTyp.U_THERMO_M_V2 ||
                            _model.Typ == MirevelDeviceTyp.UE_CONSOLE ||
                            _model.Typ == MirevelDeviceTyp.U_CONSOLE ||
                            _model.Typ == MirevelDeviceTyp.UC_TEMP ||
                            _model.Typ == MirevelDeviceTyp.UCL
                            || _model.Typ == MirevelDeviceTyp.TelesPHM || _model.Typ == MirevelDeviceTyp.TELES_B || _model.Typ == MirevelDeviceTyp.Т_ТЛМ)
                        {
                            return _model.Diag.BlockPower.Bat.ZoneLocalized;
                        }
                        else if (_model.Typ == MirevelDeviceTyp.MirevelIT_212)
                            return _model.Diag.BlockPower.Rip.ZoneLocalized;
                        else
                            return _model.Diag.BlockPower.Akb.ZoneLocalized;
                    }
                    else if (_idx == 2)
                        return _model.Diag.BlockPower.Rip.ZoneLocalized;
                    else if (_idx == 3)
                        return _model.Diag.BlockPower.Ctrl.ZoneLocalized;
                }

                return "---";
            }
        }
        public string TimerFixationOfZone
        {
            get
            {
                if (_model != null && _model.Diag.BlockPower != null && _model.Diag.BlockPower.IsReadAtLeastOnce)
                {
                    // Count is shown as its plain ToString text with no unit or formatting, unlike
                    // Voltage.
                    if (_idx == 0)
                        return _model.Diag.BlockPower.Bp.Count.ToString();
                    else if (_idx == 1)
                    {
                        if (_model.Typ == MirevelDeviceTyp.U_THERMO_M ||
                            _model.Typ == MirevelDeviceTyp.U_THERMO_M_V2 ||
                            _model.Typ == MirevelDeviceTyp.UE_CONSOLE ||
                            _model.Typ == MirevelDeviceTyp.U_CONSOLE ||
                            _model.Typ == MirevelDeviceTyp.UC_TEMP ||
                            _model.Typ == MirevelDeviceTyp.UCL
                            || _model.Typ == MirevelDeviceTyp.TelesPHM || _model.Typ == MirevelDeviceTyp.TELES_B || _model.Typ == MirevelDeviceTyp.Т_ТЛМ)
                        {
                            return _model.Diag.BlockPower.Bat.Count.ToString();
                        }
                        else if (_model.Typ == MirevelDeviceTyp.MirevelIT_212)
                            return _model.Diag.BlockPower.Rip.Count.ToString();
                        else
                            return _model.Diag.BlockPower.Akb.Count.ToString();
                    }
                    else if (_idx == 2)
                        return _model.Diag.BlockPower.Rip.Count.ToString();
                    else if (_idx == 3)
                        return _model.Diag.BlockPower.Ctrl.Count.ToString();
                }

                return "---";
            }
        }
        //################################################################        
        public MonitorPowerViewModel(int idx)
        {
            // The index never changes after construction; only the model can be swapped. An index
            // other than 0..3 gives the notDef label and "---" for every value.
            _idx = idx;
        }
        //################################################################        
        public void ApplyViewModel(MirevelDeviceModel model)
        {
            // The model is stored before the null check, so passing null clears it and later reads
            // return placeholders. No notification is raised in that case, so bound views keep
            // their previous text until something re-reads the properties.
            _model = model;

            if (_model != null)
            {
                // These strings must match the property names exactly; renaming a property without
                // updating its string here leaves its binding showing stale text. Parametr is
                // included because its label depends on the new model's type.
                OnPropertyChanged("Parametr");
                OnPropertyChanged("State");
                OnPropertyChanged("Voltage");
                OnPropertyChanged("Zone");
                OnPropertyChanged("TimerFixationOfZone");
            }
        }
    }
}
