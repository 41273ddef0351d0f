/*
 * Exposes one wireless sensor record of a device configuration to a WPF view. Getters read the
 * sensor's entry in Talralia.Sensors and its entries in the shared loop tables; setters write the
 * value back and set IsDirty on the block they changed. Several setters pack a UI choice into bits
 * of Param or ParamSiren and keep the other bits unchanged. Live values such as mode, state, RSSI
 * and the status opacities are looked up on every read in the model's diagnostic list, matched by
 * logical address. ApplyViewModel must supply a model before anything is shown or edited.
 * ApplyStatistics re-raises only the live values, and the router helpers scan the other sensors
 * for ones routed through this one.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace SolteRex
{
    /// <summary>
    /// View model for one wireless sensor slot. The slot's position in the shared loop tables is
    /// _index offset by the device's wired loop count, so every lookup into BlockPartite.Shls and
    /// BlockStrings.Shls adds GetShlsCount(_model.Typ), while Talralia.Sensors is indexed by _index
    /// alone. Nothing is shown until ApplyViewModel supplies a model, and most getters return an
    /// empty or neutral value while _model is null.
    /// </summary>
    public class TalraliaSensorViewModel : ModuleNotifyBase
    {
        /// <summary>
        /// Stays null until ApplyViewModel runs, and is replaced whole on each later call.
        /// </summary>
        private MirevelDeviceModel _model;
        /// <summary>
        /// Zero-based position in Talralia.Sensors. It is set once in the constructor and never
        /// changes.
        /// </summary>
        private int _index;
        /// <summary>
        /// Filled once in the constructor with the display text of each DranorixSirenTime member,
        /// in enum order, so SirenTimeItems returns the same list instance on every read.
        /// </summary>
        private List<string> _sirenTimeStrings;

        public int Index { get { return _index; } }
        /// <summary>
        /// The displayed number counts the wired loops first, then this sensor, then the model's
        /// ShleifsIndex offset. For example, with 4 wired loops, _index 0 and ShleifsIndex 0, the
        /// result is 4 + 0 + 1 + 0 = 5. It is 0 while there is no model.
        /// </summary>
        public int Number { get { return _model != null ? MirevelDeviceModelConst.GetShlsCount(_model.Typ) + _index + 1 + _model.ShleifsIndex : 0; } }

        public int AdrLog
        {
            get
            {
                if (_model != null)
                    return _model.Config.BlockDvn.Talralia.Sensors[_index].AdrLog;
                return 0;
            }
            set
            {
                if (_model == null) return;
                // The cast keeps only the low eight bits, so a value of 260 is stored as 4.
                _model.Config.BlockDvn.Talralia.Sensors[_index].AdrLog = (byte)value;
                // The flag goes on the Dvn block, because the address lives in that block's sensor
                // record.
                _model.Config.BlockDvn.IsDirty = true;
            }
        }

        public int AdrPhy
        {
            get
            {
                if (_model != null)
                    return _model.Config.BlockDvn.Talralia.Sensors[_index].AdrPhy;
                return 0;
            }
            set
            {
                if (_model == null) return;
                _model.Config.BlockDvn.Talralia.Sensors[_index].AdrPhy = (byte)value;
                _model.Config.BlockDvn.IsDirty = true;
            }
        }

        public List<string> RazdelItems
        {
            get
            {
                List<string> list = new List<string>();
                // The list stays empty unless the partition block exists and the firmware supports
                // it, which also leaves the selector empty on older firmware.
                if (_model != null && _model.Config.BlockPartite != null && _model.Config.BlockPartite.IsSupportedByFirmware)
                {
                    for (int i = 0; i < 16; i++)
                    {
                        // Each set bit i among the low 16 bits of SelfRazdelMask adds partition i
                        // as text. For example, a mask of 0x0005 gives "0" and "2".
                        if ((_model.Config.BlockPartite.SelfRazdelMask & (1 << i)) != 0)
                        {
                            list.Add(i.ToString());
                        }
                    }
                }
                return list;
            }
        }

        public string RazdelItemSelected
        {
            get
            {
                if (_model != null && _model.Config.BlockPartite != null && _model.Config.BlockPartite.IsSupportedByFirmware)
                {
                    // Partitions are stored per loop, so the sensor's entry sits after the wired
                    // loops at _index plus the wired loop count.
                    return _model.Config.BlockPartite.Shls[_index + MirevelDeviceModelConst.GetShlsCount(_model.Typ)].Razdel.ToString();
                }
                return "";
            }
            set
            {
                if (_model == null || value == null) return;

                if (_model.Config.BlockPartite != null && _model.Config.BlockPartite.IsSupportedByFirmware)
                {
                    int minMask = MirevelDeviceModelConst.GetPartitionStartDefault(_model.Typ);
                    // A parsed value below the device's partition start default, or of 16 or more,
                    // falls back to that default. For example, with a default of 1, "0" and "20"
                    // both store 1 and "5" stores 5.
                    byte razdelSelected = ((int)value.ToByteEx(10) < minMask || (int)value.ToByteEx(10) >= 16) ? (byte)minMask : value.ToByteEx(10);

                    // Writing and the follow-up calls happen only on a real change, so choosing
                    // the current value again leaves the dirty flag and the model alone.
                    if (_model.Config.BlockPartite.Shls[_index + MirevelDeviceModelConst.GetShlsCount(_model.Typ)].Razdel != razdelSelected)
                    {
                        _model.Config.BlockPartite.Shls[_index + MirevelDeviceModelConst.GetShlsCount(_model.Typ)].Razdel = razdelSelected;
                        _model.Config.BlockPartite.IsDirty = true;
                        // Razdel is written before SetPartite2 and CheckTimeEntries run, so both
                        // calls see the new partition.
                        _model.SetPartite2();
                        _model.CheckTimeEntries();
                    }
                }
            }
        }

        public List<string> OutControlItems
        {
            get
            {
                List<string> list = new List<string>();
                if (_model != null)
                {
                    // The order of this list follows the codes kept in the low three bits of
                    // Param. "Нет" is code 0 and the outputs follow from 1.
                    list.Add("Нет");
                    // Only these two device types have the F output. On every other type, "Выход
                    // R" moves down to code 1, so the same code means different outputs on
                    // different devices.
                    if (_model.Typ == MirevelDeviceTyp.Mirag_A4_02 || _model.Typ == MirevelDeviceTyp.Mirag_A8_03)
                        list.Add("Выход F");
                    list.Add("Выход R");
                    list.Add("Выход D");
                    list.Add("Выход L");
                }
                return list;
            }
        }

        public string OutControlItemSelected
        {
            get
            {
                if (_model != null && _model.Config.BlockDvn != null)
                {
                    // Only the low three bits of Param hold the chosen output, which gives codes 0
                    // to 7.
                    byte outControl = (byte)(_model.Config.BlockDvn.Talralia.Sensors[_index].Param & 0x07);
                    if (outControl == 0)
                    {
                        return "Нет";
                    }
                    else if (_model.Typ == MirevelDeviceTyp.Mirag_A4_02 || _model.Typ == MirevelDeviceTyp.Mirag_A8_03)
                    {
                        // A code with no match here (5 to 7 on these types, or 4 to 7 on the
                        // others) falls through to the empty string.
                        if (outControl == 1)
                            return "Выход F";
                        else if (outControl == 2)
                            return "Выход R";
                        else if (outControl == 3)
                            return "Выход D";
                        else if (outControl == 4)
                            return "Выход L";
                    }
                    else
                    {
                        if (outControl == 1)
                            return "Выход R";
                        else if (outControl == 2)
                            return "Выход D";
                        else if (outControl == 3)
                            return "Выход L";
                    }
                }
                return "";
            }
            set
            {
                if (_model == null || value == null) return;

                if (_model.Config.BlockDvn != null)
                {
                    // Text that matches no output, "Нет" included, leaves index at 0 and so clears
                    // the selection.
                    byte index = 0;
                    if (_model.Typ == MirevelDeviceTyp.Mirag_A4_02 || _model.Typ == MirevelDeviceTyp.Mirag_A8_03)
                    {
                        if (value == "Выход F")
                            index = 1;
                        else if (value == "Выход R")
                            index = 2;
                        else if (value == "Выход D")
                            index = 3;
                        else if (value == "Выход L")
                            index = 4;
                    }
                    else
                    {
                        if (value == "Выход R")
                            index = 1;
                        else if (value == "Выход D")
                            index = 2;
                        else if (value == "Выход L")
                            index = 3;
                    }
                    // The mask 0xF8 keeps the upper five bits, which include the KTS flags, and
                    // replaces the low three. For example, Param 0x35 with "Выход D" on a device
                    // without F (code 2) becomes 0x32.
                    _model.Config.BlockDvn.Talralia.Sensors[_index].Param = (byte)((_model.Config.BlockDvn.Talralia.Sensors[_index].Param & 0xF8) | (index & 0x07));
                    _model.Config.BlockDvn.IsDirty = true;

                    // The warnings below only run when an output is chosen. Index - 1 turns the
                    // one-based code into the zero-based output number used both by
                    // OutCommonBlockGet and by Outputs.
                    if (index > 0)
                    {
                        CommonBlockOutput bOut = _model.OutCommonBlockGet(index - 1);
                        // The warning is only advice: the new code has already been stored above,
                        // whatever tactic the output has.
                        if (bOut.Tactic != OutputTactic.Remote)
                        {
                            WindowMessageBox.ShowWarning("Установите параметр 'Выходы управления' -> 'Тактика': 'Удалённое управление' для выбранного выхода");
                        }

                        if (_model.Config.BlockPartite != null && _model.Config.BlockPartite.IsSupportedByFirmware)
                        {
                            // The check passes only when the sensor's partition is one of the
                            // device's own partitions (SelfRazdelMask) and is also in the output's
                            // MaskRazdel. For example, with both masks set to 0x0006, partitions 1
                            // and 2 pass and partition 3 leads to the warning.
                            bool isNotValidRazdel = true;
                            for (int i = 0; i < 16; i++)
                            {
                                if ((_model.Config.BlockPartite.SelfRazdelMask & (1 << i)) != 0)
                                {
                                    if ((_model.Config.BlockPartite.Outputs[index - 1].MaskRazdel & (1 << i)) != 0)
                                    {
                                        if (i == _model.Config.BlockPartite.Shls[_index + MirevelDeviceModelConst.GetShlsCount(_model.Typ)].Razdel)
                                        {
                                            isNotValidRazdel = false;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (isNotValidRazdel)
                            {
                                WindowMessageBox.ShowWarning("Проверьте настройку 'Выходы управления' -> 'Раздел', несовпадение для выбранного выхода");
                            }
                        }
                    }
                }
            }
        }

        public Visibility OutControlItemsVisibility
        {
            get
            {
                if (_model != null)
                {
                    // The output choice is shown only for KTS sensors, and never on AXR_01. The
                    // type is matched by comparing display text.
                    if (_model.Typ != MirevelDeviceTyp.Mirag_AXR_01 && TypDetailedStr == MirevelShlTypDetailed.Kts.ToText())
                        return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        public List<string> SirenTimeItems { get { return _sirenTimeStrings; } }

        public string SirenTimeItemSelected
        {
            get
            {
                if (_model != null && _model.Config.BlockDvn != null)
                {
                    // The low four bits of ParamSiren hold the siren time, and they are cast
                    // directly to DranorixSirenTime.
                    return ((DranorixSirenTime)(_model.Config.BlockDvn.Talralia.Sensors[_index].ParamSiren & 0x0F)).ToText();
                }
                return "";
            }
            set
            {
                if (_model == null || value == null) return;

                if (_model.Config.BlockDvn != null)
                {
                    // Finds the enum member by comparing display text. Text with no match leaves
                    // ParamSiren unchanged.
                    foreach (DranorixSirenTime item in Enum.GetValues(typeof(DranorixSirenTime)))
                    {
                        if (value == item.ToText())
                        {
                            byte index = (byte)item;
                            // The mask 0xF0 keeps the high nibble, so only the four siren-time
                            // bits that the getter reads are replaced.
                            _model.Config.BlockDvn.Talralia.Sensors[_index].ParamSiren = (byte)((_model.Config.BlockDvn.Talralia.Sensors[_index].ParamSiren & 0xF0) | (index & 0x0F));
                            _model.Config.BlockDvn.IsDirty = true;
                            break;
                        }
                    }
                }
            }
        }

        public Visibility SirenTimeVisibility
        {
            get
            {
                // This is decided only by the sensor's detailed type text, and it is the same
                // whether or not a model exists.
                if (TypDetailedStr == MirevelShlTypDetailed.RadioSiren.ToText())
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        public List<string> TimeLinkItems
        {
            get
            {
                List<string> list = new List<string>();
                foreach (DranorixTimeLink item in Enum.GetValues(typeof(DranorixTimeLink)))
                {
                    // Sec_4 is never offered here, and the setter refuses it too. The getter can
                    // still show it if it is already stored.
                    if (item != DranorixTimeLink.Sec_4)
                    {
                        list.Add(item.ToText());
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// The per-sensor link time can be edited only on Talralia3 blocks, and never for KTS
        /// sensors.
        /// </summary>
        public bool TimeLinkIsEnabled
        {
            get
            {
                if (_model != null && _model.Config.BlockDvn != null)
                {
                    if (_model.Config.BlockDvn.IsTalralia3)
                    {
                        if (_model.Config.BlockDvn.Talralia.Sensors[_index].IsKts)
                            return false;

                        return true;
                    }
                }
                return false;
            }
        }

        public string TimeLinkSens
        {
            get
            {
                // Without a model or Dvn block, an empty string is shown.
                if (_model == null || _model.Config.BlockDvn == null) return "";
                ushort timeLinkSens = _model.Config.BlockDvn.Talralia.Sensors[_index].TimeLinkSens;
                // A value of zero means the sensor has no timeout of its own, so the block-wide
                // Talralia.TimeLink is shown instead. A non-zero value on a KTS sensor is shown as
                // "Нет".
                if (timeLinkSens != 0)
                {
                    // On a KTS sensor, a stored per-sensor value is shown as "Нет" and not by
                    // name, which matches TimeLinkIsEnabled refusing edits for KTS sensors.
                    if (_model.Config.BlockDvn.Talralia.Sensors[_index].IsKts)
                        return "Нет";

                    foreach (DranorixTimeLink item in Enum.GetValues(typeof(DranorixTimeLink)))
                    {
                        if (timeLinkSens == (ushort)item)
                        {
                            return item.ToText();
                        }
                    }
                }
                else
                {
                    // The block-wide TimeLink is read through the same reverse lookup, so the view
                    // cannot tell an inherited value from one set on this sensor.
                    timeLinkSens = _model.Config.BlockDvn.Talralia.TimeLink;
                    foreach (DranorixTimeLink item in Enum.GetValues(typeof(DranorixTimeLink)))
                    {
                        if (timeLinkSens == (ushort)item)
                        {
                            return item.ToText();
                        }
                    }
                }
                // This is reached when the stored value matches no DranorixTimeLink member.
                return "";
            }
            set
            {
                if (value == null || _model == null || _model.Config.BlockDvn == null) return;

                // Edits are ignored on blocks other than Talralia3, which keeps this setter in line
                // with TimeLinkIsEnabled.
                if (!_model.Config.BlockDvn.IsTalralia3)
                    return;

                // Matching is by display text and skips Sec_4, so neither Sec_4 nor unknown text
                // is ever stored. Nothing here writes zero, so a value chosen once cannot be set
                // back to inherit the block-wide TimeLink through this setter.
                foreach (DranorixTimeLink item in Enum.GetValues(typeof(DranorixTimeLink)))
                {
                    if (item != DranorixTimeLink.Sec_4 && item.ToText() == value)
                    {
                        _model.Config.BlockDvn.Talralia.Sensors[_index].TimeLinkSens = (ushort)item;
                        _model.Config.BlockDvn.IsDirty = true;
                        break;
                    }
                }
            }
        }

        public string Text
        {
            get
            {
                if (_model != null && _model.Config.BlockStrings != null)
                {
                    // The sensor's name sits in the loop string table after the wired loops, using
                    // the same offset as the partition lookup.
                    return _model.Config.BlockStrings.Shls[MirevelDeviceModelConst.GetShlsCount(_model.Typ) + _index];
                }
                return "";
            }
            set
            {
                if (_model == null || value == null) return;

                if (_model.Config.BlockStrings != null)
                {
                    _model.Config.BlockStrings.Shls[MirevelDeviceModelConst.GetShlsCount(_model.Typ) + _index] = value;
                    _model.Config.BlockStrings.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// A sensor counts as registered when its Clver is not zero. SensorClear's Factory call
        /// would be the way to reset it.
        /// </summary>
        public bool IsRegistered { get { return (_model != null ? _model.Config.BlockDvn.Talralia.Sensors[_index].Clver != 0 : false); } }
        public bool IsNotRegistered { get { return !IsRegistered; } }

        public string Typ
        {
            get
            {
                if (_model != null)
                    return _model.Config.BlockDvn.Talralia.Sensors[_index].Shl.Typ.ToText();
                return "";
            }
        }

        public string TypDetailedStr
        {
            get
            {
                if (_model != null)
                    return _model.Config.BlockDvn.Talralia.Sensors[_index].Shl.TypDetailedOverride.ToText();
                return "";
            }
        }

        public string TypeStr
        {
            get
            {
                if (_model != null)
                {
                    DeviceBlockTalraliaSensor sensor = _model.Config.BlockDvn.Talralia.Sensors[_index];
                    // An unregistered sensor (Clver 0) has no type title and shows an empty
                    // string.
                    if (sensor.Clver != 0)
                    {
                        // Talralia2 blocks use the second type table, which also needs the model.
                        // All other blocks use the original table.
                        if (_model.Config.BlockDvn.IsTalralia2)
                        {
                            // The title is looked up from Clver, Info and Desc. The table used
                            // depends on the block generation.
                            TalraliaSensor2 sensors2 = TalraliaSensorsTypes2.GetTalraliaSensorsByType(sensor.Clver, sensor.Info, sensor.Desc, _model);
                            return sensors2.Title;
                        }
                        else
                        {
                            TalraliaSensor sensors = TalraliaSensorsTypes.GetTalraliaSensorsByType(sensor.Clver, sensor.Info, sensor.Desc);
                            return sensors.Title;
                        }
                    }
                }
                return "";
            }
        }

        /// <summary>
        /// A new instance is built on each read, from the detailed type and the Talralia4 flag.
        /// </summary>
        public ShlFlagInfoTalralia FlagInfoTalralia
        {
            get
            {
                if (_model != null && _model.Config.BlockDvn != null)
                {
                    // Because each read builds a new object, raising "FlagInfoTalralia" hands the
                    // view a new instance that reflects the current detailed type.
                    return new ShlFlagInfoTalralia(TypDetailedStr, _model.Config.BlockDvn.IsTalralia4);
                }
                return null;
            }
        }

        public bool Pause
        {
            get
            {
                if (_model != null)
                    return _model.Config.BlockDvn.Talralia.Sensors[_index].Shl.Pause;
                return false;
            }
            set
            {
                if (_model == null) return;

                _model.Config.BlockDvn.Talralia.Sensors[_index].Shl.Pause = value;
                _model.Config.BlockDvn.IsDirty = true;

                // Only turning Pause on triggers CheckTimeEntries on the model; turning it off
                // does not.
                if (value) _model.CheckTimeEntries();
            }
        }

        public bool Auto
        {
            get
            {
                if (_model != null)
                    return _model.Config.BlockDvn.Talralia.Sensors[_index].Shl.Auto;
                return false;
            }
            set
            {
                if (_model == null) return;

                _model.Config.BlockDvn.Talralia.Sensors[_index].Shl.Auto = value;
                _model.Config.BlockDvn.IsDirty = true;
            }
        }

        public bool Always
        {
            get
            {
                if (_model != null)
                    return _model.Config.BlockDvn.Talralia.Sensors[_index].Shl.Always;
                return false;
            }
            set
            {
                if (_model == null) return;

                _model.Config.BlockDvn.Talralia.Sensors[_index].Shl.Always = value;
                _model.Config.BlockDvn.IsDirty = true;
            }
        }

        public bool Quiet
        {
            get
            {
                if (_model != null)
                    return _model.Config.BlockDvn.Talralia.Sensors[_index].Shl.Quiet;
                return false;
            }
            set
            {
                if (_model == null) return;

                _model.Config.BlockDvn.Talralia.Sensors[_index].Shl.Quiet = value;
                _model.Config.BlockDvn.IsDirty = true;
            }
        }

        public bool KtsModeOnOff
        {
            set
            {
                if (_model == null) return;

                // Bit 0x10 is inverted: a cleared bit means the mode is on. For example, setting
                // true turns Param 0x17 into 0x07, and setting false turns 0x07 back into 0x17.
                _model.Config.BlockDvn.Talralia.Sensors[_index].Param = (byte)((_model.Config.BlockDvn.Talralia.Sensors[_index].Param & 0xEF) | (value == false ? 0x10 : 0x00));
                _model.Config.BlockDvn.IsDirty = true;
            }

            get
            {
                return _model != null && (_model.Config.BlockDvn.Talralia.Sensors[_index].Param & 0x10) == 0x00;
            }
        }

        public bool KtsModeOnOffForce
        {
            set
            {
                if (_model == null) return;

                // Same inverted rule with bit 0x20: true clears it and false sets it.
                _model.Config.BlockDvn.Talralia.Sensors[_index].Param = (byte)((_model.Config.BlockDvn.Talralia.Sensors[_index].Param & 0xDF) | (value == false ? 0x20 : 0x00));
                _model.Config.BlockDvn.IsDirty = true;
            }

            get
            {
                return _model != null && (_model.Config.BlockDvn.Talralia.Sensors[_index].Param & 0x20) == 0x00;
            }
        }

        /// <summary>
        /// Bits 0x40 and 0x80 of Param encode three states. Long press has 0x40 clear and 0x80 set,
        /// short press has both clear, and 0x40 set means neither is chosen. The two options are
        /// kept mutually exclusive.
        /// </summary>
        public bool KtsAlarmLongPress
        {
            set
            {
                if (_model == null) return;

                if (value == true)
                {
                    if (KtsAlarmShortPress)
                    {
                        KtsAlarmShortPress = false;
                        OnPropertyChanged("KtsAlarmShortPress");
                    }
                    _model.Config.BlockDvn.Talralia.Sensors[_index].Param = (byte)((_model.Config.BlockDvn.Talralia.Sensors[_index].Param & 0xBF) | 0x80);
                    _model.Config.BlockDvn.IsDirty = true;
                }
                else if (!KtsAlarmShortPress)
                {
                    // Turning long press off while short press is not selected sets 0x40, so
                    // neither is chosen. For example, 0x80 becomes 0xC0. If short press is
                    // selected, nothing changes.
                    _model.Config.BlockDvn.Talralia.Sensors[_index].Param = (byte)(_model.Config.BlockDvn.Talralia.Sensors[_index].Param | 0x40);
                    _model.Config.BlockDvn.IsDirty = true;
                }
            }

            get
            {
                return _model != null && (_model.Config.BlockDvn.Talralia.Sensors[_index].Param & 0x40) == 0x00 &&
                                         (_model.Config.BlockDvn.Talralia.Sensors[_index].Param & 0x80) != 0x00;
            }
        }

        public bool KtsAlarmShortPress
        {
            set
            {
                if (_model == null) return;

                if (value == true)
                {
                    if (KtsAlarmLongPress)
                    {
                        KtsAlarmLongPress = false;
                        OnPropertyChanged("KtsAlarmLongPress");
                    }
                    // Clearing both bits with 0x3F selects short press. This also clears 0x80,
                    // which a long press had set.
                    _model.Config.BlockDvn.Talralia.Sensors[_index].Param = (byte)(_model.Config.BlockDvn.Talralia.Sensors[_index].Param & 0x3F);
                    _model.Config.BlockDvn.IsDirty = true;
                }
                else if (!KtsAlarmLongPress)
                {
                    // Turning short press off selects neither, by setting 0x40. If long press is
                    // selected, it is left as it is.
                    _model.Config.BlockDvn.Talralia.Sensors[_index].Param = (byte)(_model.Config.BlockDvn.Talralia.Sensors[_index].Param | 0x40);
                    _model.Config.BlockDvn.IsDirty = true;
                }
            }

            get
            {
                return _model != null && (_model.Config.BlockDvn.Talralia.Sensors[_index].Param & 0x40) == 0x00 &&
                                         (_model.Config.BlockDvn.Talralia.Sensors[_index].Param & 0x80) == 0x00;
            }
        }

        public MirevelShlPolicy Policy
        {
            get
            {
                if (_model != null)
                {
                    return _model.Config.BlockDvn.Talralia.Sensors[_index].Shl.Policy;
                }
                return MirevelShlPolicy.One;
            }
            set
            {
                if (_model == null) return;

                // Unlike most setters here, this one raises its own change notification, and only
                // when the value actually differs.
                if (_model.Config.BlockDvn.Talralia.Sensors[_index].Shl.Policy != value)
                {
                    _model.Config.BlockDvn.Talralia.Sensors[_index].Shl.Policy = value;
                    _model.Config.BlockDvn.IsDirty = true;
                    OnPropertyChanged("Policy");
                }
            }
        }

        public string ModeInfo
        {
            get
            {
                // Each live property does a fresh linear search of the diagnostic list, so the
                // results follow the latest diagnostics and the current AdrLog.
                MirevelDiagTalraliaDevice talraliaDevice = GetTalraliaDevice();
                if (talraliaDevice != null)
                {
                    return talraliaDevice.Mode.ToText();
                }
                return "";
            }
        }

        public string StateInfo
        {
            get
            {
                MirevelDiagTalraliaDevice talraliaDevice = GetTalraliaDevice();
                if (talraliaDevice != null)
                {
                    return talraliaDevice.State.ToText();
                }
                // With no diagnostic entry for this sensor, the state text asks the user to press
                // refresh, while the other live values stay empty.
                return "Нажмите 'Обновить'";
            }
        }

        public string TimeAir
        {
            get
            {
                MirevelDiagTalraliaDevice talraliaDevice = GetTalraliaDevice();
                if (talraliaDevice != null)
                {
                    return talraliaDevice.Time.ToString();
                }
                return "";
            }
        }

        public sbyte Rssi
        {
            get
            {
                MirevelDiagTalraliaDevice talraliaDevice = GetTalraliaDevice();
                if (talraliaDevice != null)
                {
                    return talraliaDevice.Rssi;
                }
                // With no diagnostic entry, -120 is returned as the level, which is below every
                // bar threshold used in RssiSticks.
                return -120;
            }
        }

        public sbyte RssiSticks
        {
            get
            {
                // Maps RSSI to 1 to 5 bars, with thresholds per device group. A value of zero or
                // more, or no diagnostic entry, gives 0 bars. For example, -95 gives 3 bars on
                // AXR_01, GE_RX4_02, TR_433L and A8_03, 2 on GE_RX4_01, and 2 on any other type.
                if (_model == null) return 0;

                MirevelDiagTalraliaDevice talraliaDevice = GetTalraliaDevice();
                if (talraliaDevice != null)
                {
                    if (_model.Typ == MirevelDeviceTyp.Mirag_AXR_01 || _model.Typ == MirevelDeviceTyp.Mirag_GE_RX4_02 || _model.Typ == MirevelDeviceTyp.Mirag_TR_433L || _model.Typ == MirevelDeviceTyp.Mirag_A8_03)
                    {
                        if (talraliaDevice.Rssi < -110)
                            return 1;
                        else if (talraliaDevice.Rssi < -100)
                            return 2;
                        else if (talraliaDevice.Rssi < -90)
                            return 3;
                        else if (talraliaDevice.Rssi < -80)
                            return 4;
                        else if (talraliaDevice.Rssi < 0)
                            return 5;
                        return 0;
                    }
                    else if (_model.Typ == MirevelDeviceTyp.Mirag_GE_RX4_01)
                    {
                        if (talraliaDevice.Rssi < -103)
                            return 1;
                        else if (talraliaDevice.Rssi < -86)
                            return 2;
                        else if (talraliaDevice.Rssi < -69)
                            return 3;
                        else if (talraliaDevice.Rssi < -52)
                            return 4;
                        else if (talraliaDevice.Rssi < 0)
                            return 5;
                        return 0;
                    }
                    else
                    {
                        if (talraliaDevice.Rssi < -100)
                            return 1;
                        else if (talraliaDevice.Rssi < -80)
                            return 2;
                        else if (talraliaDevice.Rssi < -60)
                            return 3;
                        else if (talraliaDevice.Rssi < -40)
                            return 4;
                        else if (talraliaDevice.Rssi < 0)
                            return 5;
                        return 0;
                    }
                }
                return 0;
            }
        }

        public string RssiText
        {
            get
            {
                MirevelDiagTalraliaDevice talraliaDevice = GetTalraliaDevice();
                // Only negative readings are shown, so a zero or positive RSSI leaves the text
                // empty, just as RssiSticks gives 0 bars for it.
                if (talraliaDevice != null && talraliaDevice.Rssi < 0)
                {
                    return talraliaDevice.Rssi.ToString() + " дБ";
                }
                return "";
            }
        }

        /// <summary>
        /// Each status indicator is fully opaque when its flag is set, dimmed to 0.2 when a
        /// diagnostic entry exists without the flag, and invisible (0.0) when there is no entry.
        /// The opacity properties below follow the same rule.
        /// </summary>
        public double OpacityAlarm
        {
            get
            {
                MirevelDiagTalraliaDevice talraliaDevice = GetTalraliaDevice();
                if (talraliaDevice != null)
                {
                    if (talraliaDevice.ExtState.Alarm) return 1.0;
                    return 0.2f;
                }
                return 0.0;
            }
        }

        public double OpacityGuard
        {
            get
            {
                MirevelDiagTalraliaDevice talraliaDevice = GetTalraliaDevice();
                if (talraliaDevice != null)
                {
                    if (talraliaDevice.ExtState.Guard) return 1.0;
                    return 0.2f;
                }
                return 0.0;
            }
        }

        public double OpacityDischargeSec
        {
            get
            {
                MirevelDiagTalraliaDevice talraliaDevice = GetTalraliaDevice();
                if (talraliaDevice != null)
                {
                    if (talraliaDevice.ExtState.DischargeSec) return 1.0;
                    return 0.2f;
                }
                return 0.0;
            }
        }

        public double OpacityDischargePrim
        {
            get
            {
                MirevelDiagTalraliaDevice talraliaDevice = GetTalraliaDevice();
                if (talraliaDevice != null)
                {
                    if (talraliaDevice.ExtState.DischargePrim) return 1.0;
                    return 0.2f;
                }
                return 0.0;
            }
        }

        public double OpacityDefect1
        {
            get
            {
                MirevelDiagTalraliaDevice talraliaDevice = GetTalraliaDevice();
                if (talraliaDevice != null)
                {
                    if (talraliaDevice.ExtState.Defect_1) return 1.0;
                    return 0.2f;
                }
                return 0.0;
            }
        }

        public double OpacityDefect2
        {
            get
            {
                MirevelDiagTalraliaDevice talraliaDevice = GetTalraliaDevice();
                if (talraliaDevice != null)
                {
                    if (talraliaDevice.ExtState.Defect_2) return 1.0;
                    return 0.2f;
                }
                return 0.0;
            }
        }

        public double OpacitySabotage
        {
            get
            {
                MirevelDiagTalraliaDevice talraliaDevice = GetTalraliaDevice();
                if (talraliaDevice != null)
                {
                    if (talraliaDevice.ExtState.Sabotage) return 1.0;
                    return 0.2f;
                }
                return 0.0;
            }
        }

        public string Routing
        {
            get
            {
                if (_model != null)
                {
                    DeviceBlockTalraliaSensor sensor = _model.Config.BlockDvn.Talralia.Sensors[_index];
                    if (sensor.AdrPhyRouter == 0)
                        return "Не используется";
                    // The router is stored by physical address. GetRouterAddrLog turns it into a
                    // logical number, and ShleifsIndex is added, the same offset that Number uses.
                    return "Через №" + (_model.Config.BlockDvn.Talralia.GetRouterAddrLog(sensor.AdrPhyRouter) + _model.ShleifsIndex).ToString();
                }
                return "";
            }
        }

        public Visibility VisibilityRouting
        {
            get
            {
                if (_model != null)
                {
                    DeviceBlockTalraliaSensor sensor = _model.Config.BlockDvn.Talralia.Sensors[_index];
                    // A sensor that is itself a router hides the routing row.
                    if (sensor.IsRouter)
                        return Visibility.Collapsed;
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// No model is set here, so every property stays empty or neutral until ApplyViewModel is
        /// called.
        /// </summary>
        public TalraliaSensorViewModel(int index)
        {
            _index = index;
            _sirenTimeStrings = new List<string>();
            foreach (DranorixSirenTime item in Enum.GetValues(typeof(DranorixSirenTime)))
            {
                _sirenTimeStrings.Add(item.ToText());
            }
        }

        public void ApplyViewModel(MirevelDeviceModel model)
        {
            _model = model;

            if (model != null)
            {
                // Assigning through the setters writes default addresses: physical is _index + 1
                // and logical is _index + 1 + the wired loop count. Each call therefore sets
                // BlockDvn.IsDirty. For example, _index 2 with 4 wired loops gives AdrPhy 3 and
                // AdrLog 7.
                AdrPhy = _index + 1;
                // AdrLog has to be set before the live properties are raised, because
                // GetTalraliaDevice matches diagnostic entries against it.
                AdrLog = (_index + 1) + MirevelDeviceModelConst.GetShlsCount(model.Typ);
                OnPropertyChanged("Number");
                OnPropertyChanged("AdrLog");
                OnPropertyChanged("AdrPhy");
                OnPropertyChanged("RazdelItems");
                OnPropertyChanged("RazdelItemSelected");
                OnPropertyChanged("IsRegistered");
                OnPropertyChanged("IsNotRegistered");
                OnPropertyChanged("Typ");
                OnPropertyChanged("TypeStr");
                OnPropertyChanged("Pause");
                OnPropertyChanged("Auto");
                OnPropertyChanged("Always");
                OnPropertyChanged("Quiet");
                OnPropertyChanged("Policy");
                OnPropertyChanged("ModeInfo");
                OnPropertyChanged("StateInfo");
                OnPropertyChanged("TimeAir");
                OnPropertyChanged("Rssi");
                OnPropertyChanged("RssiSticks");
                OnPropertyChanged("RssiText");
                OnPropertyChanged("OpacityAlarm");
                OnPropertyChanged("OpacityGuard");
                OnPropertyChanged("OpacityDischargeSec");
                OnPropertyChanged("OpacityDischargePrim");
                OnPropertyChanged("OpacityDefect1");
                OnPropertyChanged("OpacityDefect2");
                OnPropertyChanged("OpacitySabotage");
                OnPropertyChanged("FlagInfoTalralia");
            }
        }

        /// <summary>
        /// Only the properties read from diagnostics are re-raised here, so after a diagnostics
        /// refresh the configuration fields are left alone. Without a model this does nothing.
        /// </summary>
        public void ApplyStatistics()
        {
            if (_model != null)
            {
                OnPropertyChanged("ModeInfo");
                OnPropertyChanged("StateInfo");
                OnPropertyChanged("TimeAir");
                OnPropertyChanged("Rssi");
                OnPropertyChanged("RssiSticks");
                OnPropertyChanged("RssiText");
                OnPropertyChanged("OpacityAlarm");
                OnPropertyChanged("OpacityGuard");
                OnPropertyChanged("OpacityDischargeSec");
                OnPropertyChanged("OpacityDischargePrim");
                OnPropertyChanged("OpacityDefect1");
                OnPropertyChanged("OpacityDefect2");
                OnPropertyChanged("OpacitySabotage");
            }
        }

        /// <summary>
        /// Resets the sensor record by calling Factory on it and marks the Dvn block dirty. A model
        /// must already have been applied, because _model is used without a check.
        /// </summary>
        public void SensorClear()
        {
            _model.Config.BlockDvn.Talralia.Sensors[_index].Factory();
            _model.Config.BlockDvn.IsDirty = true;
        }

        /// <summary>
        /// Returns true when this sensor is a router and at least one other sensor has an
        /// AdrPhyRouter equal to this sensor's AdrPhy. A non-router returns false right away.
        /// </summary>
        public bool IsRouterWithAttachedSensors()
        {
            if (!_model.Config.BlockDvn.Talralia.Sensors[_index].IsRouter)
                return false;

            // The number of wireless entries scanned is 32 minus the wired loop count. For
            // example, with 4 wired loops, entries 0 to 27 are checked.
            int sCount = 32 - MirevelDeviceModelConst.GetShlsCount(_model.Typ);
            for (int i = 0; i < sCount; i++)
            {
                if (i != _index && _model.Config.BlockDvn.Talralia.Sensors[i].AdrPhyRouter == _model.Config.BlockDvn.Talralia.Sensors[_index].AdrPhy)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Detaches every other sensor routed through this router by setting its AdrPhyRouter to 0,
        /// which makes Routing show "Не используется" for them. It returns false on every path,
        /// including when sensors were detached.
        /// </summary>
        public bool ResetAttachedSensors()
        {
            if (!_model.Config.BlockDvn.Talralia.Sensors[_index].IsRouter)
                return false;

            int sCount = 32 - MirevelDeviceModelConst.GetShlsCount(_model.Typ);
            for (int i = 0; i < sCount; i++)
            {
                // The same match as IsRouterWithAttachedSensors. Each sensor that matches is
                // cleared and the block is marked dirty.
                if (i != _index && _model.Config.BlockDvn.Talralia.Sensors[i].AdrPhyRouter == _model.Config.BlockDvn.Talralia.Sensors[_index].AdrPhy)
                {
                    _model.Config.BlockDvn.Talralia.Sensors[i].AdrPhyRouter = 0;
                    _model.Config.BlockDvn.IsDirty = true;
                }
            }
            return false;
        }

        /// <summary>
        /// Scans the first Count entries of the diagnostic Devs list and returns the first one
        /// whose AdrLog equals this sensor's AdrLog. It returns null when there is no model or no
        /// match, and the live properties treat null as no data.
        /// </summary>
        private MirevelDiagTalraliaDevice GetTalraliaDevice()
        {
            if (_model != null)
            {
                for (int i = 0; i < _model.Diag.BlockTalralia.Count; i++)
                {
                    if (_model.Diag.BlockTalralia.Devs[i].AdrLog == AdrLog)
                    {
                        return _model.Diag.BlockTalralia.Devs[i];
                    }
                }
            }
            return null;
        }
    }
}
