/*
 * Presents one radio sensor slot of a device configuration to a WPF view. Each property reads or
 * writes that slot's fields in the attached model and returns strings, flags, Visibility values or
 * opacities for binding. The slot is fixed by the zero-based index given to the constructor, and
 * until ApplyViewModel attaches a model most properties return an empty or default value. Most
 * members branch on the radio protocol of BlockDvn: the Talralia sensor table for
 * PROTO_MIREVEL_KS, the absolute Livi sensor record for PROTO_AYAX, and separate tables for AstraM
 * and PROTO_LEOCONT. Configuration setters write into the model's blocks, mark the changed block
 * dirty and sometimes notify dependent properties. Diagnostic properties find this sensor's record
 * in up to four diagnostic blocks by logical address and are refreshed through ApplyStatistics.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SolteRex
{
    /// <summary>
    /// Uses OnPropertyChanged from ModuleNotifyBase throughout to refresh bindings. Property names
    /// are passed as plain strings, so renaming a property also means updating every
    /// OnPropertyChanged call that names it.
    /// </summary>
    public class RadioSensorViewModel: ModuleNotifyBase
    {
        /// <summary>
        /// Host control; used only to start its UI update timer after RazdelItemSelected rejects a
        /// change.
        /// </summary>
        TalraliaControl _hostObj;
        /// <summary>
        /// Attached device model, null until ApplyViewModel; most properties test it before
        /// touching configuration or diagnostic blocks.
        /// </summary>
        MirevelDeviceModel _model;
        /// <summary>
        /// Zero-based position of this sensor among the radio sensors. It selects the record in
        /// every per-protocol table and is offset by GetShlsCount(Typ) wherever a device-wide
        /// number or string slot is needed.
        /// </summary>
        int _index;
        /// <summary>
        /// Siren duration labels built once in the constructor, with the None value left out.
        /// </summary>
        List<string> _sirenTimeStrings;
        List<string> _perimeterStrings;
        /// <summary>
        /// Turns a detailed type text into an icon for protocols other than AYAX in TypImage.
        /// </summary>
        ShlTypDetailedToImageConverter _icoConv;

        /// <summary>
        /// Channel count and serial copied from the AYAX record by ApplyViewModel. The setters
        /// store here only and do not write back to the model.
        /// </summary>
        int _numChannel;
        uint _numSerial;

        /// <summary>
        /// When true, the RazdelItemSelected setter skips the check for a duplicate sensor number
        /// in the target partition.
        /// </summary>
        public bool IgnoreRazdelCheck = false;

        public int Index
        {
            get { return _index; }
        }

        /// <summary>
        /// Device-wide sensor number: the index is offset past the first GetShlsCount(Typ) numbers
        /// and by ShleifsIndex, then mapped through ShlOriginalToFlexible. With 8 loops,
        /// ShleifsIndex 0 and index 2, the raw number is 8 + 2 + 1 = 11 before mapping. Returns 0
        /// without a model.
        /// </summary>
        public int Number
        {
            get
            {
                if (_model != null)
                {
                    int shlCount = MirevelDeviceModelConst.GetShlsCount(_model.Typ);
                    int number = shlCount + _index + 1;
                    number += _model.ShleifsIndex;
                    return _model.ShlOriginalToFlexible(number);
                }
                else
                    return 0;
            }
        }

        public int NumberChannel
        {
            get { return _numChannel; }
            set { _numChannel = value; }
        }

        /// <summary>
        /// IsShlsFixedVisible and IsShlsFlexibleVisible are complementary on
        /// IsSensorNumbersFlexible, so exactly one is Visible when a model is attached; both
        /// collapse without one.
        /// </summary>
        public Visibility IsShlsFixedVisible
        {
            get
            {
                if (_model != null)
                {
                    if (!_model.IsSensorNumbersFlexible())
                        return Visibility.Visible;
                    else
                        return Visibility.Collapsed;
                }
                return Visibility.Collapsed;
            }
        }

        public Visibility IsShlsFlexibleVisible
        {
            get
            {
                if (_model != null)
                {
                    if (_model.IsSensorNumbersFlexible())
                        return Visibility.Visible;
                    else
                        return Visibility.Collapsed;
                }
                return Visibility.Collapsed;
            }
        }

        public uint SerialNumber
        {
            get { return _numSerial; }
            set { _numSerial = value; }
        }

        /// <summary>
        /// Logical address, computed per protocol. KS stores it in the sensor record. AYAX uses the
        /// same raw number as Number but without the flexible mapping. LEOCONT leaves out
        /// ShleifsIndex, and other protocols use index + 1. GetRadioSensorDevice and
        /// GetRadioSensorIdx match diagnostic records against this value, so changing the formula
        /// changes which diagnostics the sensor shows.
        /// </summary>
        public int AdrLog
        {
            get
            {
                if (_model == null)
                    return 0;

                if (_model.Config.BlockDvn == null)
                    return 0;

                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_MIREVEL_KS)
                {
                    return _model.Config.BlockDvn.Talralia.Sensors[_index].AdrLog;
                }
                else if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                {
                    int shlCount = MirevelDeviceModelConst.GetShlsCount(_model.Typ);
                    int number = shlCount + _index + 1;
                    number += _model.ShleifsIndex;
                    return number;
                }
                else if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_LEOCONT)
                {
                    int shlCount = MirevelDeviceModelConst.GetShlsCount(_model.Typ);
                    return (shlCount + _index + 1);
                }
                else
                    return _index + 1;
            }
            // Only KS stores the address. The byte cast truncates larger values (300 becomes 44),
            // and BlockDvn is marked dirty only when the stored byte differs. Other protocols
            // ignore the write.
            set
            {
                if (_model == null)
                    return;

                if (_model.Config.BlockDvn == null)
                    return;

                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_MIREVEL_KS)
                {
                    if (_model.Config.BlockDvn.Talralia.Sensors[_index].AdrLog != (byte)value)
                    {
                        _model.Config.BlockDvn.Talralia.Sensors[_index].AdrLog = (byte)value;
                        _model.Config.BlockDvn.IsDirty = true;
                    }
                }
            }
        }

        /// <summary>
        /// Physical address, held only in the KS sensor record; 0 for every other protocol.
        /// </summary>
        public int AdrPhy
        {
            get
            {
                if (_model == null)
                    return 0;

                if (_model.Config.BlockDvn == null)
                    return 0;

                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_MIREVEL_KS)
                {
                    return _model.Config.BlockDvn.Talralia.Sensors[_index].AdrPhy;
                }
                else
                    return 0;
            }
            // Same write-on-change rule and byte truncation as the AdrLog setter, KS only.
            set
            {
                if (_model == null)
                    return;

                if (_model.Config.BlockDvn == null)
                    return;

                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_MIREVEL_KS)
                {
                    if (_model.Config.BlockDvn.Talralia.Sensors[_index].AdrPhy != (byte)value)
                    {
                        _model.Config.BlockDvn.Talralia.Sensors[_index].AdrPhy = (byte)value;
                        _model.Config.BlockDvn.IsDirty = true;
                    }
                }
            }
        }

        /// <summary>
        /// Lists the partition numbers whose bit is set in SelfRazdelMask, checking bits 0 to 15
        /// only. A mask of 0b1010 yields "1" and "3". The list is empty when the partition block is
        /// missing or not supported by firmware.
        /// </summary>
        public List<string> RazdelItems
        {
            get
            {
                List<string> keys = new List<string>();
                if (_model != null)
                {
                    if ((_model.Config.BlockPartite != null) && (_model.Config.BlockPartite.IsSupportedByFirmware))
                    {
                        int c = 16;
                        for (int i = 0; i < c; i++)
                        {
                            ulong v = (1UL << i);
                            if ((_model.Config.BlockPartite.SelfRazdelMask & v) != 0)
                                keys.Add(i.ToString());
                        }
                    }
                }
                return keys;
            }
        }

        public string RazdelItemSelected
        {
            get
            {
                if (_model != null)
                {
                    if ((_model.Config.BlockPartite != null) && (_model.Config.BlockPartite.IsSupportedByFirmware))
                    {
                        // Slots 0–63 are in BlockPartite and slots from 64 on are in BlockPartite3
                        // at shlIndex - 64. With 8 loops, index 60 gives slot 68, which is
                        // BlockPartite3 entry 4. If that second block is absent the getter falls
                        // through to an empty string.
                        int shlCount = MirevelDeviceModelConst.GetShlsCount(_model.Typ);
                        int shlIndex = _index + shlCount;
                        if (shlIndex < 64)
                            return _model.Config.BlockPartite.Shls[shlIndex].Razdel.ToString();
                        else if (_model.Config.BlockPartite3 != null)
                            return _model.Config.BlockPartite3.Shls[shlIndex - 64].Razdel.ToString();
                    }
                }
                return "";
            }
            set
            {
                if (_model == null)
                    return;

                if (value == null)
                    return;

                if ((_model.Config.BlockPartite != null) && (_model.Config.BlockPartite.IsSupportedByFirmware))
                {
                    // Out-of-range choices are clamped to the device's own partition. With self
                    // number 2, "1" and "20" both become 2 while "5" stays 5. Values of 16 or more
                    // are refused, matching the 16 bits RazdelItems can offer.
                    int numSelfRazdel = _model.PartiteGetSelfNumber();
                    byte n = ((value.ToByteEx() < numSelfRazdel) || (value.ToByteEx() >= 16))
                        ? (byte)numSelfRazdel
                        : value.ToByteEx();

                    // The duplicate-number check runs before the change test. On rejection a
                    // warning is shown, the host's UI update timer is started and nothing is
                    // stored.
                    if (!IgnoreRazdelCheck && _model.IsSameFlexibleSensorExistInRazdel(Number, n))
                    {
                        WindowMessageBox.ShowWarning(string.Format("Датчик с номером {0} уже существует в разделе {1}, повторы не допускаются", Number, n));
                        _hostObj.RunUIUpdateTimer();
                        return;
                    }

                    int shlCount = MirevelDeviceModelConst.GetShlsCount(_model.Typ);
                    int shlIndex = _index + shlCount;
                    if (shlIndex < 64)
                    {
                        // Only a real change goes on. When IsSkpProhibitsSelfRazdelChange holds,
                        // moving the sensor to any partition other than the device's own is
                        // refused, but moving it back to the own partition is still allowed.
                        if (_model.Config.BlockPartite.Shls[shlIndex].Razdel != n)
                        {
                            if (_model.IsSkpProhibitsSelfRazdelChange() && (n != _model.PartiteGetSelfNumber()))
                            {
                                WindowMessageBox.ShowWarning("Для изменения раздела датчика, удалите все СКП из конфигурации устройства");
                                _hostObj.RunUIUpdateTimer();
                                return;
                            }

                            // After the store, the model's SetPartite2 and then CheckTimeEntries
                            // are called on the updated block.
                            _model.Config.BlockPartite.Shls[shlIndex].Razdel = n;
                            _model.Config.BlockPartite.IsDirty = true;

                            _model.SetPartite2();
                            _model.CheckTimeEntries();
                        }
                    }
                    else
                    {
                        // Slots from 64 on need BlockPartite3; without it the choice is ignored. A
                        // change here marks both BlockPartite3 and BlockPartite dirty.
                        if (_model.Config.BlockPartite3 != null)
                        {
                            if (_model.Config.BlockPartite3.Shls[shlIndex - 64].Razdel != n)
                            {
                                if (_model.IsSkpProhibitsSelfRazdelChange() && (n != _model.PartiteGetSelfNumber()))
                                {
                                    WindowMessageBox.ShowWarning("Для изменения раздела датчика, удалите все СКП из конфигурации устройства");
                                    _hostObj.RunUIUpdateTimer();
                                    return;
                                }

                                _model.Config.BlockPartite3.Shls[shlIndex - 64].Razdel = n;
                                _model.Config.BlockPartite3.IsDirty = true;
                                _model.Config.BlockPartite.IsDirty = true;

                                _model.SetPartite2();
                                _model.CheckTimeEntries();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Delegates to the model; an empty list without one.
        /// </summary>
        public List<string> OutControlItems
        {
            get
            {
                if (_model != null)
                {
                    return _model.GetKeyFobOutControlItems();
                }
                return new List<string>();
            }
        }

        public string OutControlItemSelected
        {
            get
            {
                if (_model == null)
                    return "";

                if (_model.Config.BlockDvn == null)
                    return "";

                // KS keeps the choice in the low 3 bits of Param, AYAX in the low 6 bits of LPrm.
                // GetKeyFobOutControlSelected turns either code back into a label.
                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_MIREVEL_KS)
                {
                    byte v = (byte)(_model.Config.BlockDvn.Talralia.Sensors[_index].Param & 0x07);
                    return _model.GetKeyFobOutControlSelected(v);
                }
                else if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                {
                    byte v = (byte)(_model.GetRadioSensorAbsolute(_index).LPrm & 0x3F);
                    return _model.GetKeyFobOutControlSelected(v);
                }
                return "";
            }
            set
            {
                if (value == null)
                    return;

                if (_model == null)
                    return;

                if (_model.Config.BlockDvn == null)
                    return;

                // The model turns the label into a code, which is merged into the same bit field
                // the getter reads while the other bits are kept. For Param 0xF5 and code 2 the
                // result is (0xF5 & ~0x07) | 2 = 0xF2. Under other protocols the code is computed
                // but not stored here.
                byte v = _model.SetKeyFobOutControlSelected(value, _index);
                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_MIREVEL_KS)
                {
                    _model.Config.BlockDvn.Talralia.Sensors[_index].Param = (byte)((_model.Config.BlockDvn.Talralia.Sensors[_index].Param & ~0x07) | (v & 0x07));
                    _model.Config.BlockDvn.IsDirty = true;
                }
                else if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                {
                    // For AYAX the record returned by GetRadioSensorAbsolute is modified and
                    // SetDirtyRadioSensorAbsolute is called for this index, instead of setting
                    // IsDirty on BlockDvn.
                    DeviceBlockLiviSensor s = _model.GetRadioSensorAbsolute(_index);
                    s.LPrm = (ushort)((s.LPrm & ~0x3F) | (v & 0x3F));
                    _model.SetDirtyRadioSensorAbsolute(_index);
                }
            }
        }

        /// <summary>
        /// Visible only when the detailed type text equals the localized shlsTypPanicButton
        /// resource, the protocol is not AYAX and the device type is neither of the two excluded
        /// ones. Using the resource means the comparison follows the UI language.
        /// </summary>
        public Visibility OutControlItemsVisibility
        {
            get
            {
                if (_model != null)
                {
                    if ((_model.Typ != MirevelDeviceTyp.SRCU3_869) && 
                        (_model.Typ != MirevelDeviceTyp.SR2_SMOKE_2_868_Astra) && 
                        (_model.Config.BlockDvn.Proto != MirevelProto.PROTO_AYAX) && 
                        (TypDetailedStr == Application.Current.FindResource("shlsTypPanicButton").ToString()))
                        return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// When a model is attached, the first entry is always the "no" resource text. For the
        /// listed device types, with AYAX and a supported remote outputs block, one entry per
        /// remote output follows, labelled "&lt;out&gt; E1", "&lt;out&gt; E2" and so on. The
        /// OutRemoteItemSelected setter rebuilds these exact strings to find the chosen output, so
        /// both formats must stay in step.
        /// </summary>
        public List<string> OutRemoteItems
        {
            get
            {
                List<string> keys = new List<string>();
                if (_model != null)
                {
                    keys.Add(Application.Current.FindResource("no")?.ToString());
                    if ((_model.Typ == MirevelDeviceTyp.MSU4_E_CROW) ||
                        (_model.Typ == MirevelDeviceTyp.MSU4_E_CROW_short) ||
                        (_model.Typ == MirevelDeviceTyp.MSU4_E_AQUILA) ||
                        (_model.Typ == MirevelDeviceTyp.MSU4_E_TAUR_4) ||
                        (_model.Typ == MirevelDeviceTyp.MSU4_E_GORIZONT) ||
                        (_model.Typ == MirevelDeviceTyp.MSU4_E_VIRGO) ||
                        (_model.Typ == MirevelDeviceTyp.MSU4_E_LYNX) ||
                        (_model.Typ == MirevelDeviceTyp.MSU_E_ARION) ||
                        (_model.Typ == MirevelDeviceTyp.MSU4_E_OMEGA) ||
                        (_model.Typ == MirevelDeviceTyp.MSU4_E_CROW_4_868) ||
                        (_model.Typ == MirevelDeviceTyp.MSU4_E_DEER) ||
                        (_model.Typ == MirevelDeviceTyp.MSU_E_POLYUS) ||
                        (_model.Typ == MirevelDeviceTyp.MSU_E_OPERA) ||
                        (_model.Typ == MirevelDeviceTyp.MSU4_E_BRAVA) ||
                        (_model.Typ == MirevelDeviceTyp.MSU4_E_BRAVA_SHORT) ||
                        (_model.Typ == MirevelDeviceTyp.MSU_E_ARGUS))
                    {
                        if ((_model.Config.BlockOutputs2Remote != null) && (_model.Config.BlockOutputs2Remote.IsSupportedByFirmware) && 
                            (_model.Config.BlockDvn != null) && (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX))
                        {
                            int oc = _model.GetOutCountRemoteExcludingZe();
                            for (int i = 0; i < oc; i++)
                                keys.Add($"{Application.Current.FindResource("out")} E{i + 1}");
                        }
                    }
                }
                return keys;
            }
        }

        public string OutRemoteItemSelected
        {
            get
            {
                if (_model == null)
                    return "";

                if (_model.Config.BlockDvn == null)
                    return "";

                // The low 6 bits of LPrm hold a one-based output number counted across local and
                // then remote outputs; 0 means no link. With 4 local outputs, code 6 is shown as
                // E2. A code that points at a local output gives an empty string because the list
                // has no such entry.
                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                {
                    byte v = (byte)(_model.GetRadioSensorAbsolute(_index).LPrm & 0x3F);
                    if (v == 0)
                        return Application.Current.FindResource("no")?.ToString();

                    if ((_model.Typ == MirevelDeviceTyp.MSU4_E_OMEGA) ||
                        (_model.Typ == MirevelDeviceTyp.MSU4_E_CROW_4_868) ||
                        (_model.Typ == MirevelDeviceTyp.MSU4_E_DEER) ||
                        (_model.Typ == MirevelDeviceTyp.MSU4_E_CROW) ||
                        (_model.Typ == MirevelDeviceTyp.MSU4_E_CROW_short) ||
                        (_model.Typ == MirevelDeviceTyp.MSU4_E_AQUILA) ||
                        (_model.Typ == MirevelDeviceTyp.MSU4_E_TAUR_4) ||
                        (_model.Typ == MirevelDeviceTyp.MSU4_E_GORIZONT) ||
                        (_model.Typ == MirevelDeviceTyp.MSU4_E_VIRGO) ||
                        (_model.Typ == MirevelDeviceTyp.MSU4_E_LYNX) ||
                        (_model.Typ == MirevelDeviceTyp.MSU_E_ARION) ||
                        (_model.Typ == MirevelDeviceTyp.MSU_E_POLYUS) ||
                        (_model.Typ == MirevelDeviceTyp.MSU_E_OPERA) ||
                        (_model.Typ == MirevelDeviceTyp.MSU4_E_BRAVA) ||
                        (_model.Typ == MirevelDeviceTyp.MSU4_E_BRAVA_SHORT) ||
                        (_model.Typ == MirevelDeviceTyp.MSU_E_ARGUS))
                    {
                        int outCount = MirevelDeviceModelConst.GetOutputsCount(_model.Typ);
                        if (v > outCount)
                            return $"{Application.Current.FindResource("out")} E{v - outCount}";
                    }
                }
                return "";
            }
            set
            {
                if (value == null)
                    return;

                if (_model == null)
                    return;

                if (_model.Config.BlockDvn == null)
                    return;

                // v stays 0 when nothing matches, so choosing the "no" entry, or any text not in
                // the list, clears the link.
                byte v = 0;
                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                {
                    if ((_model.Typ == MirevelDeviceTyp.MSU4_E_OMEGA) ||
                        (_model.Typ == MirevelDeviceTyp.MSU4_E_CROW_4_868) ||
                        (_model.Typ == MirevelDeviceTyp.MSU4_E_DEER) ||
                        (_model.Typ == MirevelDeviceTyp.MSU4_E_CROW) ||
                        (_model.Typ == MirevelDeviceTyp.MSU4_E_CROW_short) ||
                        (_model.Typ == MirevelDeviceTyp.MSU4_E_AQUILA) ||
                        (_model.Typ == MirevelDeviceTyp.MSU4_E_TAUR_4) ||
                        (_model.Typ == MirevelDeviceTyp.MSU4_E_GORIZONT) ||
                        (_model.Typ == MirevelDeviceTyp.MSU4_E_VIRGO) ||
                        (_model.Typ == MirevelDeviceTyp.MSU4_E_LYNX) ||
                        (_model.Typ == MirevelDeviceTyp.MSU_E_ARION) ||
                        (_model.Typ == MirevelDeviceTyp.MSU_E_POLYUS) ||
                        (_model.Typ == MirevelDeviceTyp.MSU_E_OPERA) ||
                        (_model.Typ == MirevelDeviceTyp.MSU4_E_BRAVA) ||
                        (_model.Typ == MirevelDeviceTyp.MSU4_E_BRAVA_SHORT) ||
                        (_model.Typ == MirevelDeviceTyp.MSU_E_ARGUS))
                    {
                        // Each remote label maps to outCount + i + 1, so with 4 local outputs "E2"
                        // (i = 1) becomes code 6. The space inside the first interpolation brace
                        // does not change the produced text, so it still equals the OutRemoteItems
                        // label.
                        int outCount = MirevelDeviceModelConst.GetOutputsCount(_model.Typ);
                        int outCountE = _model.GetOutCountRemoteExcludingZe();
                        for (int i = 0; i < outCountE; i++)
                        {
                            int idx = outCount + i + 1;
                            string str = $"{ Application.Current.FindResource("out")} E{i + 1}";
                            if (value == str)
                            {
                                v = (byte)idx;
                                break;
                            }
                        }
                    }

                    if (v != 0)
                    {
                        // A newly linked output that has no partition mask yet gets the bit of the
                        // device's own partition; an existing mask is left as it is. With self
                        // number 3 the mask is 1 << 3 = 8.
                        if ((_model.Config.BlockPartite != null) && (_model.Config.BlockPartite.IsSupportedByFirmware))
                        {
                            uint vo = (uint)(1 << _model.PartiteGetSelfNumber());
                            // idx is the zero-based output number. Outputs 0–7 are in
                            // BlockPartite; from 8 on they are in BlockPartite3 at idx - 8, and
                            // only when that block exists and is supported.
                            int idx = v - 1;
                            if (idx < 8)
                            {
                                if (_model.Config.BlockPartite.Outputs[idx].MaskRazdel == 0)
                                {
                                    _model.Config.BlockPartite.Outputs[idx].MaskRazdel = vo;
                                    _model.Config.BlockPartite.IsDirty = true;
                                }
                            }
                            else
                            {
                                if ((_model.Config.BlockPartite3 != null) && (_model.Config.BlockPartite3.IsSupportedByFirmware))
                                {
                                    if (_model.Config.BlockPartite3.Outputs[idx - 8].MaskRazdel == 0)
                                    {
                                        _model.Config.BlockPartite3.Outputs[idx - 8].MaskRazdel = vo;
                                        _model.Config.BlockPartite3.IsDirty = true;
                                        _model.Config.BlockPartite.IsDirty = true;
                                    }
                                }
                            }
                        }
                    }

                    // The link is stored before SetAllUnusedRemoteOutsToUnknown runs, so the new
                    // link is already in place when it does. OutPowerVisibility and
                    // OutPowerSelected read the same LPrm bits, hence the two notifications.
                    DeviceBlockLiviSensor s = _model.GetRadioSensorAbsolute(_index);
                    s.LPrm = (ushort)((s.LPrm & ~0x3F) | (v & 0x3F));
                    _model.SetDirtyRadioSensorAbsolute(_index);
                    _model.SetAllUnusedRemoteOutsToUnknown();

                    OnPropertyChanged("OutPowerVisibility");
                    OnPropertyChanged("OutPowerSelected");
                }
            }
        }

        /// <summary>
        /// Visible when the detailed type text equals that of Tech, Fire or Emerg.
        /// </summary>
        public Visibility OutRemoteItemsVisibility
        {
            get
            {
                if (_model != null)
                {
                    if ((TypDetailedStr == Attributes.ToText(MirevelShlTypDetailed.Tech)) ||
                        (TypDetailedStr == Attributes.ToText(MirevelShlTypDetailed.Fire)) ||
                        (TypDetailedStr == Attributes.ToText(MirevelShlTypDetailed.Emerg)))
                        return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Guard and Fire are always offered when a model is attached; Tech and Emerg are left out
        /// for the AQUILA and TAUR_4 device types.
        /// </summary>
        public List<string> USModeItems
        {
            get
            {
                List<string> keys = new List<string>();
                if (_model != null)
                {
                    keys.Add(Application.Current.FindResource("shlsTypGuard").ToString());
                    keys.Add(Application.Current.FindResource("shlsTypFire").ToString());
                    if ((_model.Typ != MirevelDeviceTyp.MSU4_E_AQUILA) && (_model.Typ != MirevelDeviceTyp.MSU4_E_TAUR_4))
                    {
                        keys.Add(Application.Current.FindResource("shlsTypTech").ToString());
                        keys.Add(Application.Current.FindResource("shlsTypEmerg").ToString());
                    }
                }
                return keys;
            }
        }

        public string USModeItemSelected
        {
            get
            {
                if (_model == null)
                    return "";

                if (_model.Config.BlockDvn == null)
                    return "";

                // Applies only to AYAX sensors whose LTyp is 4111. The mode is in the low 5 bits
                // of LPrm: 0, 1, 3 and 5 map to Guard, Fire, Tech and Emerg, and any other code
                // shows an empty string.
                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                {
                    DeviceBlockLiviSensor s = _model.GetRadioSensorAbsolute(_index);
                    if (s.LTyp == 4111)
                    {
                        byte v = (byte)(s.LPrm & 0x1F);
                        if (v == 0)
                            return Application.Current.FindResource("shlsTypGuard").ToString();
                        if (v == 1)
                            return Application.Current.FindResource("shlsTypFire").ToString();
                        if (v == 3)
                            return Application.Current.FindResource("shlsTypTech").ToString();
                        if (v == 5)
                            return Application.Current.FindResource("shlsTypEmerg").ToString();
                    }
                }
                return "";
            }
            set
            {
                if (value == null)
                    return;

                if (_model == null)
                    return;

                if (_model.Config.BlockDvn == null)
                    return;

                // lFlgs is the flag byte the sensor should end with. Guard keeps the current
                // LFlgs, Emerg forces 12, and Fire, Tech and unmatched text reset it to 0.
                // Unmatched text also writes mode 0, the Guard code.
                byte v = 0;
                byte lFlgs = 0;
                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                {
                    DeviceBlockLiviSensor s = _model.GetRadioSensorAbsolute(_index);
                    if (s.LTyp == 4111)
                    {
                        if (value == Application.Current.FindResource("shlsTypGuard").ToString())
                        {
                            v = 0;
                            lFlgs = s.LFlgs;
                        }
                        if (value == Application.Current.FindResource("shlsTypFire").ToString())
                        {
                            v = 1;
                        }
                        if (value == Application.Current.FindResource("shlsTypTech").ToString())
                        {
                            v = 3;
                        }
                        if (value == Application.Current.FindResource("shlsTypEmerg").ToString())
                        {
                            v = 5;
                            lFlgs = 12;
                        }
                        // The mode is written before LiviDecideShlTypDetailed is called, so that
                        // call works on the new LPrm. The flags go to the loop record through
                        // LFlgsSet and are copied to LFlgs only when they differ, and then the six
                        // flag checkboxes are notified.
                        s.LPrm = (ushort)((s.LPrm & ~0x1F) | (v & 0x1F));
                        s.LiviDecideShlTypDetailed();
                        if (lFlgs != s.LFlgs)
                        {
                            s.Shl.LFlgsSet(lFlgs);
                            s.LFlgs = lFlgs;
                            OnPropertyChanged("Pause");
                            OnPropertyChanged("Auto");
                            OnPropertyChanged("Always");
                            OnPropertyChanged("Quiet");
                            OnPropertyChanged("Invert");
                            OnPropertyChanged("Night");
                        }
                        // FlagInfoTalralia is notified because it is built from TypDetailedStr,
                        // which can change with the mode.
                        _model.SetDirtyRadioSensorAbsolute(_index);
                        OnPropertyChanged("FlagInfoTalralia");
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same AYAX and LTyp 4111 test as the USModeItemSelected getter.
        /// </summary>
        public Visibility USModeItemsVisibility
        {
            get
            {
                if (_model != null)
                {
                    if (_model.Config.BlockDvn != null)
                    {
                        if ((_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX) && (_model.GetRadioSensorAbsolute(_index).LTyp == 4111))
                            return Visibility.Visible;
                    }
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Built once in the constructor; unlike most lists here it does not depend on the attached
        /// model.
        /// </summary>
        public List<string> SirenTimeItems
        {
            get { return _sirenTimeStrings; }
        }

        public string SirenTimeItemSelected
        {
            get
            {
                if (_model == null)
                    return "";

                if (_model.Config.BlockDvn == null)
                    return "";

                // KS only: the low 4 bits of ParamSiren are cast to DranorixSirenTime and turned
                // into text.
                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_MIREVEL_KS)
                {
                    return Attributes.ToText((DranorixSirenTime)(_model.Config.BlockDvn.Talralia.Sensors[_index].ParamSiren & 0x0F));
                }
                return "";
            }
            set
            {
                if (value == null)
                    return;

                if (_model == null)
                    return;

                if (_model.Config.BlockDvn == null)
                    return;

                // The text is matched against every enum value, None included, and the first match
                // is merged into the low 4 bits, keeping the upper bits of ParamSiren. Unknown
                // text changes nothing.
                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_MIREVEL_KS)
                {
                    foreach (DranorixSirenTime en in Enum.GetValues(typeof(DranorixSirenTime)))
                    {
                        if (value == Attributes.ToText(en))
                        {
                            byte v = (byte)en;
                            _model.Config.BlockDvn.Talralia.Sensors[_index].ParamSiren = (byte)((_model.Config.BlockDvn.Talralia.Sensors[_index].ParamSiren & ~0x0F) | (v & 0x0F));
                            _model.Config.BlockDvn.IsDirty = true;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Visible only for KS sensors whose detailed type text is Fire.
        /// </summary>
        public Visibility SirenTimeVisibility
        {
            get
            {
                if (_model == null)
                    return Visibility.Collapsed;

                if (_model.Config.BlockDvn == null)
                    return Visibility.Collapsed;

                if ((_model.Config.BlockDvn.Proto == MirevelProto.PROTO_MIREVEL_KS) && (TypDetailedStr == Attributes.ToText(MirevelShlTypDetailed.Fire)))
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Eleven labels: the "min" resource, then 10% to 100% in steps of ten. Empty without a
        /// model.
        /// </summary>
        public List<string> SensitivityItems
        {
            get
            {
                List<string> keys = new List<string>();
                if (_model != null)
                {
                    keys.Add(Application.Current.FindResource("min").ToString());
                    keys.Add($"10%");
                    keys.Add($"20%");
                    keys.Add($"30%");
                    keys.Add($"40%");
                    keys.Add($"50%");
                    keys.Add($"60%");
                    keys.Add($"70%");
                    keys.Add($"80%");
                    keys.Add($"90%");
                    keys.Add($"100%");
                }
                return keys;
            }
        }

        public string SensitivityItemSelected
        {
            get
            {
                if (_model == null)
                    return "";

                if (_model.Config.BlockDvn == null)
                    return "";

                // The low 7 bits of LPrm (0–127) are grouped by tens. 47 shows as "40%", 0–9 as
                // the "min" label and exactly 100 as "100%", while 101–127 give an empty string.
                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                {
                    var v = (_model.GetRadioSensorAbsolute(_index).LPrm & 0x7F);
                    if ((v >= 0) && (v < 10))
                        return Application.Current.FindResource("min").ToString();
                    if ((v >= 10) && (v < 20))
                        return $"10%";
                    if ((v >= 20) && (v < 30))
                        return $"20%";
                    if ((v >= 30) && (v < 40))
                        return $"30%";
                    if ((v >= 40) && (v < 50))
                        return $"40%";
                    if ((v >= 50) && (v < 60))
                        return $"50%";
                    if ((v >= 60) && (v < 70))
                        return $"60%";
                    if ((v >= 70) && (v < 80))
                        return $"70%";
                    if ((v >= 80) && (v < 90))
                        return $"80%";
                    if ((v >= 90) && (v < 100))
                        return $"90%";
                    if (v == 100)
                        return $"100%";
                }
                return "";
            }
            set
            {
                if (value == null)
                    return;

                if (_model == null)
                    return;

                if (_model.Config.BlockDvn == null)
                    return;

                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                {
                    // Each label writes the lower bound of its group ("min" → 0, "40%" → 40), so
                    // the value read back shows the same label. Unmatched text writes 0. Only the
                    // low 7 bits are replaced.
                    byte v = 0;
                    if (value == Application.Current.FindResource("min").ToString())
                        v = 0;
                    else if (value == $"10%")
                        v = 10;
                    else if (value == $"20%")
                        v = 20;
                    else if (value == $"30%")
                        v = 30;
                    else if (value == $"40%")
                        v = 40;
                    else if (value == $"50%")
                        v = 50;
                    else if (value == $"60%")
                        v = 60;
                    else if (value == $"70%")
                        v = 70;
                    else if (value == $"80%")
                        v = 80;
                    else if (value == $"90%")
                        v = 90;
                    else if (value == $"100%")
                        v = 100;

                    DeviceBlockLiviSensor s = _model.GetRadioSensorAbsolute(_index);
                    s.LPrm = (ushort)((s.LPrm & ~0x7F) | (v & 0x7F));
                    _model.SetDirtyRadioSensorAbsolute(_index);
                }
            }
        }

        public Visibility SensitivityVisibility
        {
            get
            {
                if (_model == null)
                    return Visibility.Collapsed;

                if (_model.Config.BlockDvn == null)
                    return Visibility.Collapsed;

                // Visible for AYAX when LiviIsShock holds, or when LiviIsGlass holds and LNumCh is
                // 0.
                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                {
                    DeviceBlockLiviSensor s = _model.GetRadioSensorAbsolute(_index);
                    if ((s.LiviIsShock) || ((s.LiviIsGlass) && (s.LNumCh == 0)))
                    {
                        return Visibility.Visible;
                    }
                }
                return Visibility.Collapsed;
            }
        }

        public Visibility KeyFobSettingsVisible
        {
            get
            {
                if (_model == null)
                    return Visibility.Collapsed;

                if (_model.Config.BlockDvn == null)
                    return Visibility.Collapsed;

                // Compares with a fixed literal rather than a localized resource, so it is Visible
                // only when Attributes.ToText returns exactly that text.
                if ((_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX) && (TypDetailedStr == "Тревожная кнопка"))
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Returns -1 whenever a power level does not apply: no model or BlockDvn, a protocol other
        /// than AYAX, neither outputs block present, LiviIsSiren false, or no linked output.
        /// </summary>
        public int OutPowerSelected
        {
            get
            {
                if (_model == null)
                    return -1;

                if (_model.Config.BlockDvn == null)
                    return -1;

                if (_model.Config.BlockDvn.Proto != MirevelProto.PROTO_AYAX)
                    return -1;

                if ((_model.Config.BlockOutputs2 == null) && (_model.Config.BlockOutputs2Remote == null))
                    return - 1;

                DeviceBlockLiviSensor s = _model.GetRadioSensorAbsolute(_index);
                if (!s.LiviIsSiren)
                    return -1;

                byte oi = (byte)(s.LPrm & 0x3F);
                if (oi == 0)
                    return -1;

                // The linked code counts local outputs first, so the remote index is code -
                // localCount - 1. With 4 local outputs, code 6 gives remote output 1. A code of 4
                // or less gives a negative index, that is a local output, which has no power
                // setting here.
                int oc = 0;
                if (_model.Config.BlockOutputs2 != null)
                    oc = _model.Config.BlockOutputs2.Outputs.Count;

                int oir = oi - oc - 1;
                if (oir < 0)
                    return -1;
                if (oir >= _model.Config.BlockOutputs2Remote.Outputs.Count)
                    return -1;

                // Power is grouped into three levels: 0–40 → 0, 41–70 → 1 and 71–100 → 2, for
                // example 55 reads as 1. Anything above 100 gives -1.
                byte v = _model.Config.BlockOutputs2Remote.Outputs[oir].Power;
                if ((v >= 0) && (v <= 40))
                    return 0;
                if ((v > 40) && (v <= 70))
                    return 1;
                if ((v > 70) && (v <= 100))
                    return 2;
                return -1;
            }
            set
            {
                if (_model == null)
                    return;

                if (_model.Config.BlockDvn == null)
                    return;

                if (_model.Config.BlockDvn.Proto != MirevelProto.PROTO_AYAX)
                    return;

                if ((_model.Config.BlockOutputs2 == null) && (_model.Config.BlockOutputs2Remote == null))
                    return;

                DeviceBlockLiviSensor s = _model.GetRadioSensorAbsolute(_index);
                if (!s.LiviIsSiren)
                    return;

                byte oi = (byte)(s.LPrm & 0x3F);
                if (oi == 0)
                    return;

                int oc = 0;
                if (_model.Config.BlockOutputs2 != null)
                    oc = _model.Config.BlockOutputs2.Outputs.Count;

                int oir = oi - oc - 1;
                if (oir < 0)
                    return;
                if (oir >= _model.Config.BlockOutputs2Remote.Outputs.Count)
                    return;

                // Levels 0, 1 and 2 write 0, 70 and 100, each inside its own read band, so the
                // value reads back as the same level. Any other value writes 70. Dirty is set on
                // BlockOutputs2Remote, not on the sensor record.
                byte v = 70;
                if (value == 0)
                    v = 0;
                else if (value == 1)
                    v = 70;
                else if (value == 2)
                    v = 100;

                _model.Config.BlockOutputs2Remote.Outputs[oir].Power = v;
                _model.Config.BlockOutputs2Remote.IsDirty = true;
            }
        }

        /// <summary>
        /// Runs the same checks as OutPowerSelected up to the linked code but without the remote
        /// range test, so it can be Visible while OutPowerSelected returns -1 for a local output.
        /// </summary>
        public Visibility OutPowerVisibility
        {
            get
            {
                if (_model == null)
                    return Visibility.Collapsed;

                if (_model.Config.BlockDvn == null)
                    return Visibility.Collapsed;

                if (_model.Config.BlockDvn.Proto != MirevelProto.PROTO_AYAX)
                    return Visibility.Collapsed;

                if ((_model.Config.BlockOutputs2 == null) && (_model.Config.BlockOutputs2Remote == null))
                    return Visibility.Collapsed;

                DeviceBlockLiviSensor s = _model.GetRadioSensorAbsolute(_index);
                if (!s.LiviIsSiren)
                    return Visibility.Collapsed;

                if ((byte)(s.LPrm & 0x3F) == 0)
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Reuses RazdelItems, so the perimeter choices are the partitions in SelfRazdelMask, and a
        /// new list is built on every read.
        /// </summary>
        public List<string> PerimeterItems
        {
            get
            {
                return RazdelItems;
            }
        }

        public string PerimeterItemSelected
        {
            get
            {
                if (_model == null)
                    return "";

                if (_model.Config.BlockDvn == null)
                    return "";

                // AYAX keeps the perimeter partition in RfidRazdelPerimeter; 0 there is also the
                // off state of RfidPerimeter.
                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                {
                    return _model.GetRadioSensorAbsolute(_index).RfidRazdelPerimeter.ToString();
                }
                return "";
            }
            set
            {
                if (value == null)
                    return;

                if (_model == null)
                    return;

                if (_model.Config.BlockDvn == null)
                    return;

                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                {
                    // Parsed with ToByteEx and stored only when it differs from the current byte.
                    byte v = value.ToByteEx();
                    DeviceBlockLiviSensor s = _model.GetRadioSensorAbsolute(_index);
                    if (v != s.RfidRazdelPerimeter)
                    {
                        s.RfidRazdelPerimeter = v;
                        _model.SetDirtyRadioSensorAbsolute(_index);
                    }
                }
            }
        }

        public Visibility PerimeterVisibility
        {
            get
            {
                if (_model == null)
                    return Visibility.Collapsed;

                if (_model.Config.BlockDvn == null)
                    return Visibility.Collapsed;

                if ((_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX) && (TypDetailedStr == Attributes.ToText(MirevelShlTypDetailed.RfidKeyless)))
                {
                    // Hidden while RfidRazdelPerimeter is 0, so the RfidPerimeter checkbox decides
                    // whether this choice appears. It is shown only for AYAX with the RfidKeyless
                    // detailed type.
                    if (_model.GetRadioSensorAbsolute(_index).RfidRazdelPerimeter == 0)
                        return Visibility.Collapsed;
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// For AYAX, eight labels from comboSeconds15 to comboHour are offered. When LiviIsOutlet,
        /// LiviIsKeyFob, LiviIsRfid, LiviIsSiren or LiviIsRelay holds, or LTyp is 4118, three
        /// longer periods and the "no" entry follow. Other protocols list every DranorixTimeLink
        /// value except DISABLE.
        /// </summary>
        public List<string> TimeLinkItems
        {
            get
            {
                List<string> keys = new List<string>();

                if (_model == null)
                    return keys;

                if (_model.Config.BlockDvn == null)
                    return keys;

                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                {
                    keys.Add(Application.Current.FindResource("comboSeconds15").ToString());
                    keys.Add(Application.Current.FindResource("comboSeconds30").ToString());
                    keys.Add(Application.Current.FindResource("comboMinute").ToString());
                    keys.Add(Application.Current.FindResource("comboMinutes2").ToString());
                    keys.Add(Application.Current.FindResource("comboMinutes5").ToString());
                    keys.Add(Application.Current.FindResource("comboMinutes10").ToString());
                    keys.Add(Application.Current.FindResource("comboMinutes30").ToString());
                    keys.Add(Application.Current.FindResource("comboHour").ToString());
                    DeviceBlockLiviSensor s = _model.GetRadioSensorAbsolute(_index);
                    if ((s.LiviIsOutlet) || (s.LiviIsKeyFob) || (s.LiviIsRfid) || (s.LiviIsSiren) || (s.LiviIsRelay) || (s.LTyp == 4118))
                    {
                        keys.Add(Application.Current.FindResource("comboHours2").ToString());
                        keys.Add(Application.Current.FindResource("comboHours5").ToString());
                        keys.Add(Application.Current.FindResource("comboHours10").ToString());
                        keys.Add(Application.Current.FindResource("no").ToString());
                    }
                }
                else
                {
                    foreach (DranorixTimeLink en in Enum.GetValues(typeof(DranorixTimeLink)))
                        if (en != DranorixTimeLink.DISABLE)
                            keys.Add(Attributes.ToText(en));
                }
                return keys;
            }
        }

        /// <summary>
        /// The per-sensor protocol allows editing only on Talralia3 blocks and not for KTS sensors.
        /// AYAX always allows it.
        /// </summary>
        public bool TimeLinkIsEnabled
        {
            get
            {
                if (_model == null)
                    return false;

                if (_model.Config.BlockDvn == null)
                    return false;

                // This mirrors the TimeLinkSens setter, which stores a KS value only when
                // IsTalralia3 holds.
                if ((_model.Config.BlockDvn.IsTalralia3) && (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_MIREVEL_KS))
                {
                    if (_model.Config.BlockDvn.Talralia.Sensors[_index].IsKts)
                        return false;
                    return true;
                }
                else if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Visible for every protocol but AYAX once BlockDvn exists. For AYAX it is hidden when
        /// LNumCh is above 0, for SIREN and LowTemperature overrides and when LiviIsKeyFob holds.
        /// </summary>
        public Visibility VisibilityTimeLink
        {
            get
            {
                if (_model == null)
                    return Visibility.Collapsed;

                if (_model.Config.BlockDvn == null)
                    return Visibility.Collapsed;

                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                {
                    DeviceBlockLiviSensor s = _model.GetRadioSensorAbsolute(_index);
                    if (s.LNumCh > 0)
                        return Visibility.Collapsed;

                    if ((s.Shl.TypDetailedOverride == MirevelShlTypDetailed.SIREN) || (s.Shl.TypDetailedOverride == MirevelShlTypDetailed.LowTemperature))
                    {
                        return Visibility.Collapsed;
                    }

                    if (s.LiviIsKeyFob)
                        return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public string TimeLinkSens
        {
            get
            {
                if (_model == null)
                    return "";

                if (_model.Config.BlockDvn == null)
                    return "";

                // A non-zero per-sensor value is shown as the "no" label when IsKts holds,
                // otherwise as the matching DranorixTimeLink text. Zero makes the getter show the
                // block-wide Talralia.TimeLink instead. A value that matches no enum member gives
                // an empty string.
                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_MIREVEL_KS)
                {
                    ushort v = _model.Config.BlockDvn.Talralia.Sensors[_index].TimeLinkSens;
                    if (v != 0x00)
                    {
                        if (_model.Config.BlockDvn.Talralia.Sensors[_index].IsKts)
                            return Application.Current.FindResource("no")?.ToString();

                        foreach (DranorixTimeLink en in Enum.GetValues(typeof(DranorixTimeLink)))
                            if (v == (int)en)
                                return Attributes.ToText(en);
                    }
                    else
                    {
                        v = _model.Config.BlockDvn.Talralia.TimeLink;
                        foreach (DranorixTimeLink en in Enum.GetValues(typeof(DranorixTimeLink)))
                            if (v == (int)en)
                                return Attributes.ToText(en);
                    }
                    return "";
                }
                else if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                {
                    // LTime packs a selector in its low 2 bits and a count in its upper 6 bits.
                    // For 17, a = 17 & 3 = 1 and b = 17 >> 2 = 4, which is the comboMinutes5
                    // label. Pairs not in the table give an empty string.
                    byte v = _model.GetRadioSensorAbsolute(_index).LTime;
                    byte a = (byte)(v & 3);
                    byte b = (byte)(v >> 2);
                    if ((a == 0) && (b == 14))
                        return Application.Current.FindResource("comboSeconds15").ToString();
                    else if ((a == 0) && (b == 29))
                        return Application.Current.FindResource("comboSeconds30").ToString();
                    else if ((a == 1) && (b == 0))
                        return Application.Current.FindResource("comboMinute").ToString();
                    else if ((a == 1) && (b == 1))
                        return Application.Current.FindResource("comboMinutes2").ToString();
                    else if ((a == 1) && (b == 4))
                        return Application.Current.FindResource("comboMinutes5").ToString();
                    else if ((a == 1) && (b == 9))
                        return Application.Current.FindResource("comboMinutes10").ToString();
                    else if ((a == 1) && (b == 29))
                        return Application.Current.FindResource("comboMinutes30").ToString();
                    else if ((a == 2) && (b == 0))
                        return Application.Current.FindResource("comboHour").ToString();
                    else if ((a == 2) && (b == 1))
                        return Application.Current.FindResource("comboHours2").ToString();
                    else if ((a == 2) && (b == 4))
                        return Application.Current.FindResource("comboHours5").ToString();
                    else if ((a == 2) && (b == 9))
                        return Application.Current.FindResource("comboHours10").ToString();
                    else if ((a == 3) && (b == 0))
                        return Application.Current.FindResource("no").ToString();
                }
                return "";
            }
            // The Talralia3 check comes first. The AYAX branch is therefore reached only when the
            // block is not Talralia3.
            set
            {
                if (value == null)
                    return;

                if (_model == null)
                    return;

                if (_model.Config.BlockDvn == null)
                    return;

                if (_model.Config.BlockDvn.IsTalralia3)
                {
                    if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_MIREVEL_KS)
                    {
                        // DISABLE is skipped, so it is never written from here. Unmatched text
                        // leaves the stored value untouched.
                        foreach (DranorixTimeLink en in Enum.GetValues(typeof(DranorixTimeLink)))
                        {
                            if (en != DranorixTimeLink.DISABLE)
                            {
                                if (Attributes.ToText(en) == value)
                                {
                                    _model.Config.BlockDvn.Talralia.Sensors[_index].TimeLinkSens = (ushort)en;
                                    _model.Config.BlockDvn.IsDirty = true;
                                    return;
                                }
                            }
                        }
                    }
                }
                else if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                {
                    // Starts from a = 1, b = 0, the comboMinute pair, so unmatched text stores
                    // that encoding.
                    byte a = 1;
                    byte b = 0;

                    if (value == Application.Current.FindResource("comboSeconds15").ToString())
                    {
                        a = 0x00;
                        b = 0x0E;
                    }
                    else if (value == Application.Current.FindResource("comboSeconds30").ToString())
                    {
                        a = 0x00;
                        b = 0x1D;
                    }
                    else if (value == Application.Current.FindResource("comboMinute").ToString())
                    {
                        a = 0x01;
                        b = 0x00;
                    }
                    else if (value == Application.Current.FindResource("comboMinutes2").ToString())
                    {
                        a = 0x01;
                        b = 0x01;
                    }
                    else if (value == Application.Current.FindResource("comboMinutes5").ToString())
                    {
                        a = 0x01;
                        b = 0x04;
                    }
                    else if (value == Application.Current.FindResource("comboMinutes10").ToString())
                    {
                        a = 0x01;
                        b = 0x09;
                    }
                    else if (value == Application.Current.FindResource("comboMinutes30").ToString())
                    {
                        a = 0x01;
                        b = 0x1D;
                    }
                    else if (value == Application.Current.FindResource("comboHour").ToString())
                    {
                        a = 0x02;
                        b = 0x00;
                    }
                    else if (value == Application.Current.FindResource("comboHours2").ToString())
                    {
                        a = 0x02;
                        b = 0x01;
                    }
                    else if (value == Application.Current.FindResource("comboHours5").ToString())
                    {
                        a = 0x02;
                        b = 0x04;
                    }
                    else if (value == Application.Current.FindResource("comboHours10").ToString())
                    {
                        a = 0x02;
                        b = 0x09;
                    }
                    else if (value == Application.Current.FindResource("no").ToString())
                    {
                        a = 0x03;
                        b = 0x00;
                    }
                    // Packed as (b << 2) | a, the inverse of the getter: comboHours2 gives (1 <<
                    // 2) | 2 = 6. It is written and marked dirty even when unchanged.
                    _model.GetRadioSensorAbsolute(_index).LTime = (byte)((b << 2) | a);
                    _model.SetDirtyRadioSensorAbsolute(_index);
                }
            }
        }

        /// <summary>
        /// Radio sensor names share BlockStrings.Shls with the first GetShlsCount(Typ) entries and
        /// start after them, so sensor 0 of a device with 8 loops uses slot 8.
        /// </summary>
        public string Text
        {
            get
            {
                if (_model != null)
                {
                    if (_model.Config.BlockStrings != null)
                    {
                        int shlCount = MirevelDeviceModelConst.GetShlsCount(_model.Typ);
                        return _model.Config.BlockStrings.Shls[shlCount + _index];
                    }
                }
                return "";
            }
            // Null is ignored. Any other text, the empty string included, is stored and marks the
            // strings block dirty without comparing with the old value.
            set
            {
                if (_model == null)
                    return;

                if (value is null)
                    return;

                if (_model.Config.BlockStrings != null)
                {
                    int shlCount = MirevelDeviceModelConst.GetShlsCount(_model.Typ);
                    _model.Config.BlockStrings.Shls[shlCount + _index] = value;
                    _model.Config.BlockStrings.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// A slot counts as registered when its protocol's type or version field is non-zero: Clver
        /// for KS, AstraMType, LeoType, or LTyp for AYAX. Other protocols report false.
        /// </summary>
        public bool IsRegistered
        {
            get
            {
                if (_model == null)
                    return false;

                if (_model.Config.BlockDvn == null)
                    return false;

                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_MIREVEL_KS)
                {
                    return _model.Config.BlockDvn.Talralia.Sensors[_index].Clver != 0x00;
                }
                else if (_model.Config.BlockDvn.Proto == MirevelProto.AstraM)
                {
                    return _model.Config.BlockDvn.AstraM.Sensors[_index].AstraMType != 0x00;
                }
                else if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_LEOCONT)
                {
                    return _model.Config.BlockDvn.Leo.Sensors[_index].LeoType != 0x00;
                }
                else if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                {
                    return (_model.GetRadioSensorAbsolute(_index).LTyp != 0x0000);
                }
                return false;
            }
        }

        /// <summary>
        /// Typ and TypDetailedStr read the loop record from GetRadioSensorsBlockShlAbsolute. Many
        /// visibility properties compare TypDetailedStr with Attributes.ToText of a
        /// MirevelShlTypDetailed value, so both sides must come from the same text source.
        /// </summary>
        public string Typ
        {
            get
            {
                if (_model == null)
                    return "";

                if (_model.Config.BlockDvn == null)
                    return "";

                return Attributes.ToText(_model.GetRadioSensorsBlockShlAbsolute(_index).Typ);
            }
        }

        public string TypDetailedStr
        {
            get
            {
                if (_model == null)
                    return "";

                if (_model.Config.BlockDvn == null)
                    return "";

                return Attributes.ToText(_model.GetRadioSensorsBlockShlAbsolute(_index).TypDetailedOverride);
            }
        }

        /// <summary>
        /// AYAX icons are chosen by the raw LTyp; other protocols pass the detailed type text
        /// through the converter with the invariant culture. Null without a model or BlockDvn.
        /// </summary>
        public ImageSource TypImage
        {
            get
            {
                if (_model == null)
                    return null;

                if (_model.Config.BlockDvn == null)
                    return null;

                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                {
                    return GuiImages.GetLiviIconBySensor(_model.GetRadioSensorAbsolute(_index).LTyp);
                }
                else
                {
                    string typDetailedStr = Attributes.ToText(_model.GetRadioSensorsBlockShlAbsolute(_index).TypDetailedOverride);
                    return (ImageSource)_icoConv.Convert(typDetailedStr, null, 0, CultureInfo.InvariantCulture);
                }
            }
        }

        public string TypeStr
        {
            get
            {
                if (_model == null)
                    return "";

                if (_model.Config.BlockDvn == null)
                    return "";

                // The AYAX additions run inside a try block whose catch discards any exception, so
                // text appended before a failure stays and the rest is left out.
                string sTyp = _model.GetRadioSensorsTypeStrAbsolute(_index);
                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                {
                    try
                    {
                        MirevelDiagTalraliaDevice diagDev = GetRadioSensorDevice();
                        DeviceBlockLiviSensor sens = _model.GetRadioSensorAbsolute(_index);
                        // A non-zero serial appends the num resource followed by LSrl.
                        if (sens.LSrl != 0x00)
                            sTyp += $" {Application.Current.FindResource("num").ToString()}{sens.LSrl}";

                        if (diagDev != null)
                        {
                            // The low 12 bits of hAuto hold three 4-bit version parts, so 0x0123
                            // appends " v1.2.3". When all 12 bits are zero nothing is added.
                            if ((diagDev.hAuto & 0x0FFF) != 0x00)
                            {
                                sTyp += $" v{(diagDev.hAuto >> 8) & 0x0F}.{(diagDev.hAuto >> 4) & 0x0F}.{diagDev.hAuto & 0x0F}";
                            }

                            // Any hRestore other than 0xFFFF is passed to
                            // GetRadioSensorDiagAbsolute; that record's AdrLog is mapped by
                            // ShlOriginalToFlexible and appended in brackets after RTR.
                            if (diagDev.hRestore != 0xFFFF)
                            {
                                var s = _model.GetRadioSensorDiagAbsolute(diagDev.hRestore).AdrLog;
                                var f = _model.ShlOriginalToFlexible(s);
                                sTyp += $" (RTR {f})";
                            }
                        }
                    }
                    catch (Exception)
                    { }
                }
                return sTyp;
            }
        }

        /// <summary>
        /// Rules for which flag checkboxes apply. Talralia4 is passed as true only outside AYAX, and
        /// the raw type is passed only for AYAX.
        /// </summary>
        public ShlFlagInfoTalralia FlagInfoTalralia
        {
            // Null without a model or BlockDvn. A new object is built on every read, so it
            // reflects the current TypDetailedStr after a USModeItemSelected change.
            get
            {
                if (_model != null)
                {
                    if (_model.Config.BlockDvn != null)
                    {
                        return new ShlFlagInfoTalralia(TypDetailedStr,
                            ((_model.Config.BlockDvn.IsTalralia4) && (_model.Config.BlockDvn.Proto != MirevelProto.PROTO_AYAX)),
                            _model.Typ,
                            _model.Config.BlockDvn.Proto,
                            (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX) ? _model.GetRadioSensorAbsolute(_index).LTyp : (ushort)0, _model.Config.BlockDvn.IsLivi6);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The loop flags Pause through Night are stored on the loop record, and each write calls
        /// SetDirtyRadioSensorAbsolute whether or not the value changed.
        /// </summary>
        public bool Pause
        {
            get
            {
                if (_model == null)
                    return false;

                if (_model.Config.BlockDvn == null)
                    return false;

                return _model.GetRadioSensorsBlockShlAbsolute(_index).Pause;
            }
            set
            {
                if (_model == null)
                    return;

                if (_model.Config.BlockDvn == null)
                    return;

                _model.GetRadioSensorsBlockShlAbsolute(_index).Pause = value;
                _model.SetDirtyRadioSensorAbsolute(_index);
                // Only turning Pause on calls CheckTimeEntries; turning it off does not.
                if (value)
                    _model.CheckTimeEntries();
            }
        }

        public bool Auto
        {
            get
            {
                if (_model == null)
                    return false;

                if (_model.Config.BlockDvn == null)
                    return false;

                return _model.GetRadioSensorsBlockShlAbsolute(_index).Auto;
            }
            set
            {
                if (_model == null)
                    return;

                if (_model.Config.BlockDvn == null)
                    return;

                _model.GetRadioSensorsBlockShlAbsolute(_index).Auto = value;
                _model.SetDirtyRadioSensorAbsolute(_index);
            }
        }

        public bool Always
        {
            get
            {
                if (_model == null)
                    return false;

                if (_model.Config.BlockDvn == null)
                    return false;

                return _model.GetRadioSensorsBlockShlAbsolute(_index).Always;
            }
            set
            {
                if (_model == null)
                    return;

                if (_model.Config.BlockDvn == null)
                    return;

                _model.GetRadioSensorsBlockShlAbsolute(_index).Always = value;
                _model.SetDirtyRadioSensorAbsolute(_index);
                // Always and Night exclude each other. Turning Always on clears Night through its
                // setter, which writes and marks dirty, and then notifies Night. The nested call
                // passes false, so it never turns back to this property.
                if (value)
                {
                    if (Night)
                    {
                        Night = false;
                        OnPropertyChanged("Night");
                    }
                }
            }
        }
        public bool Quiet
        {
            get
            {
                if (_model == null)
                    return false;

                if (_model.Config.BlockDvn == null)
                    return false;

                return _model.GetRadioSensorsBlockShlAbsolute(_index).Quiet;
            }
            set
            {
                if (_model == null)
                    return;

                if (_model.Config.BlockDvn == null)
                    return;

                _model.GetRadioSensorsBlockShlAbsolute(_index).Quiet = value;
                _model.SetDirtyRadioSensorAbsolute(_index);
            }
        }
        public bool Invert
        {
            get
            {
                if (_model == null)
                    return false;

                if (_model.Config.BlockDvn == null)
                    return false;

                return _model.GetRadioSensorsBlockShlAbsolute(_index).Invert;
            }
            set
            {
                if (_model == null)
                    return;

                if (_model.Config.BlockDvn == null)
                    return;

                _model.GetRadioSensorsBlockShlAbsolute(_index).Invert = value;
                _model.SetDirtyRadioSensorAbsolute(_index);
            }
        }

        public bool Night
        {
            get
            {
                if (_model == null)
                    return false;

                if (_model.Config.BlockDvn == null)
                    return false;

                return _model.GetRadioSensorsBlockShlAbsolute(_index).Night;
            }
            set
            {
                if (_model == null)
                    return;

                if (_model.Config.BlockDvn == null)
                    return;

                _model.GetRadioSensorsBlockShlAbsolute(_index).Night = value;
                _model.SetDirtyRadioSensorAbsolute(_index);
                // Mirror of the Always rule: turning Night on clears Always.
                if (value)
                {
                    if (Always)
                    {
                        Always = false;
                        OnPropertyChanged("Always");
                    }
                }
            }
        }
        /// <summary>
        /// The inverse of the record's Quick flag, both when reading and when writing.
        /// </summary>
        public bool EnergySaving
        {
            get
            {
                if (_model == null)
                    return false;

                if (_model.Config.BlockDvn == null)
                    return false;

                return !(_model.GetRadioSensorsBlockShlAbsolute(_index).Quick);
            }
            set
            {
                if (_model == null)
                    return;

                if (_model.Config.BlockDvn == null)
                    return;

                _model.GetRadioSensorsBlockShlAbsolute(_index).Quick = !value;
                _model.SetDirtyRadioSensorAbsolute(_index);
            }
        }
        /// <summary>
        /// AYAX only, bit 0 of LPrm, inverted: a clear bit reads as true. Setting true on LPrm
        /// 0x0041 gives 0x0040; setting false sets the bit again.
        /// </summary>
        public bool MinipigMode
        {
            get
            {
                if (_model == null)
                    return false;

                if (_model.Config.BlockDvn == null)
                    return false;

                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                    return ((_model.GetRadioSensorAbsolute(_index).LPrm & (1 << 0)) == 0x0000);

                return false;
            }
            set
            {
                if (_model == null)
                    return;

                if (_model.Config.BlockDvn == null)
                    return;

                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                {
                    DeviceBlockLiviSensor s = _model.GetRadioSensorAbsolute(_index);
                    s.LPrm = (ushort)((s.LPrm & ~(1 << 0)) | (value ? 0x0000 : (1 << 0)));
                    _model.SetDirtyRadioSensorAbsolute(_index);
                }
            }
        }

        /// <summary>
        /// An inverted bit like MinipigMode: bit 4 of Param for KS, bit 6 of LPrm for AYAX.
        /// </summary>
        public bool KtsModeOnOff
        {
            get
            {
                if (_model == null)
                    return false;

                if (_model.Config.BlockDvn == null)
                    return false;

                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_MIREVEL_KS)
                    return ((_model.Config.BlockDvn.Talralia.Sensors[_index].Param & (1 << 4)) == 0x0000);

                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                    return ((_model.GetRadioSensorAbsolute(_index).LPrm & (1 << 6)) == 0x0000);

                return false;
            }
            set
            {
                if (_model == null)
                    return;

                if (_model.Config.BlockDvn == null)
                    return;

                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_MIREVEL_KS)
                {
                    _model.Config.BlockDvn.Talralia.Sensors[_index].Param = (byte)((_model.Config.BlockDvn.Talralia.Sensors[_index].Param & ~(1 << 4)) | (value ? 0x0000 : (1 << 4)));
                    _model.Config.BlockDvn.IsDirty = true;
                }
                else if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                {
                    DeviceBlockLiviSensor s = _model.GetRadioSensorAbsolute(_index);
                    s.LPrm = (ushort)((s.LPrm & ~(1 << 6)) | (value ? 0x0000 : (1 << 6)));
                    _model.SetDirtyRadioSensorAbsolute(_index);
                }
            }
        }
        /// <summary>
        /// The same scheme on the next bit: bit 5 of Param for KS, bit 7 of LPrm for AYAX.
        /// </summary>
        public bool KtsModeOnOffForce
        {
            get
            {
                if (_model == null)
                    return false;

                if (_model.Config.BlockDvn == null)
                    return false;

                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_MIREVEL_KS)
                    return ((_model.Config.BlockDvn.Talralia.Sensors[_index].Param & (1 << 5)) == 0x0000);

                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                    return ((_model.GetRadioSensorAbsolute(_index).LPrm & (1 << 7)) == 0x0000);

                return false;
            }
            set
            {
                if (_model == null)
                    return;

                if (_model.Config.BlockDvn == null)
                    return;

                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_MIREVEL_KS)
                {
                    _model.Config.BlockDvn.Talralia.Sensors[_index].Param = (byte)((_model.Config.BlockDvn.Talralia.Sensors[_index].Param & ~(1 << 5)) | (value ? 0x0000 : (1 << 5)));
                    _model.Config.BlockDvn.IsDirty = true;
                }
                else if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                {
                    DeviceBlockLiviSensor s = _model.GetRadioSensorAbsolute(_index);
                    s.LPrm = (ushort)((s.LPrm & ~(1 << 7)) | (value ? 0x0000 : (1 << 7)));
                    _model.SetDirtyRadioSensorAbsolute(_index);
                }
            }
        }

        /// <summary>
        /// For KS, bits 6 and 7 of Param form one setting: bit 6 clear with bit 7 set reads as long
        /// press, both clear as short press, and bit 6 set as neither. For AYAX, long and short
        /// press are separate inverted bits 8 and 9 and can both be true.
        /// </summary>
        public bool KtsAlarmLongPress
        {
            get
            {
                if (_model == null)
                    return false;

                if (_model.Config.BlockDvn == null)
                    return false;

                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_MIREVEL_KS)
                {
                    bool l = (_model.Config.BlockDvn.Talralia.Sensors[_index].Param & (1 << 6)) == 0x0000;
                    bool s = (_model.Config.BlockDvn.Talralia.Sensors[_index].Param & (1 << 7)) != 0x0000;
                    return (l && s);
                }
                else if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                {
                    return ((_model.GetRadioSensorAbsolute(_index).LPrm & (1 << 8)) == 0x0000);
                }
                return false;
            }
            set
            {
                if (_model == null)
                    return;

                if (_model.Config.BlockDvn == null)
                    return;

                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_MIREVEL_KS)
                {
                    // For KS, turning long press on first turns short press off, which sets bit 6,
                    // and then clears bit 6 and sets bit 7. From both bits clear this ends with
                    // bit 6 clear and bit 7 set. Turning it off sets bit 6 only when short press
                    // is not active.
                    if (value)
                    {
                        if (KtsAlarmShortPress)
                        {
                            KtsAlarmShortPress = false;
                            OnPropertyChanged("KtsAlarmShortPress");
                        }

                        _model.Config.BlockDvn.Talralia.Sensors[_index].Param = (byte)((_model.Config.BlockDvn.Talralia.Sensors[_index].Param & ~(1 << 6)) | (1 << 7));
                        _model.Config.BlockDvn.IsDirty = true;
                    }
                    else
                    {
                        if (!KtsAlarmShortPress)
                        {
                            _model.Config.BlockDvn.Talralia.Sensors[_index].Param = (byte)(_model.Config.BlockDvn.Talralia.Sensors[_index].Param | (1 << 6));
                            _model.Config.BlockDvn.IsDirty = true;
                        }
                    }
                }
                else if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                {
                    DeviceBlockLiviSensor s = _model.GetRadioSensorAbsolute(_index);
                    if (value)
                    {
                        s.LPrm = (ushort)(s.LPrm & ~(1 << 8));
                        _model.SetDirtyRadioSensorAbsolute(_index);
                    }
                    else
                    {
                        s.LPrm = (ushort)(s.LPrm | (1 << 8));
                        _model.SetDirtyRadioSensorAbsolute(_index);
                    }
                }
            }
        }

        public bool KtsAlarmShortPress
        {
            get
            {
                if (_model == null)
                    return false;

                if (_model.Config.BlockDvn == null)
                    return false;

                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_MIREVEL_KS)
                {
                    bool l = (_model.Config.BlockDvn.Talralia.Sensors[_index].Param & (1 << 6)) == 0x0000;
                    bool s = (_model.Config.BlockDvn.Talralia.Sensors[_index].Param & (1 << 7)) == 0x0000;
                    return (l && s);
                }
                else if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                {
                    return ((_model.GetRadioSensorAbsolute(_index).LPrm & (1 << 9)) == 0x0000);
                }
                return false;
            }
            set
            {
                if (_model == null)
                    return;

                if (_model.Config.BlockDvn == null)
                    return;

                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_MIREVEL_KS)
                {
                    // For KS, turning short press on first turns long press off, then clears bits
                    // 6 and 7. Turning it off sets bit 6 only when long press is not active,
                    // leaving bit 7 as it is.
                    if (value)
                    {
                        if (KtsAlarmLongPress)
                        {
                            KtsAlarmLongPress = false;
                            OnPropertyChanged("KtsAlarmLongPress");
                        }

                        _model.Config.BlockDvn.Talralia.Sensors[_index].Param = (byte)((_model.Config.BlockDvn.Talralia.Sensors[_index].Param & ~((1 << 6) | (1 << 7))));
                        _model.Config.BlockDvn.IsDirty = true;
                    }
                    else
                    {
                        if (!KtsAlarmLongPress)
                        {
                            _model.Config.BlockDvn.Talralia.Sensors[_index].Param = (byte)(_model.Config.BlockDvn.Talralia.Sensors[_index].Param | (1 << 6));
                            _model.Config.BlockDvn.IsDirty = true;
                        }
                    }
                }
                else if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                {
                    DeviceBlockLiviSensor s = _model.GetRadioSensorAbsolute(_index);
                    if (value)
                    {
                        s.LPrm = (ushort)(s.LPrm & ~(1 << 9));
                        _model.SetDirtyRadioSensorAbsolute(_index);
                    }
                    else
                    {
                        s.LPrm = (ushort)(s.LPrm | (1 << 9));
                        _model.SetDirtyRadioSensorAbsolute(_index);
                    }
                }
            }
        }

        /// <summary>
        /// AYAX only; written and marked dirty only on a change.
        /// </summary>
        public bool RfidModeOnKeyless
        {
            get
            {
                if (_model == null)
                    return false;

                if (_model.Config.BlockDvn == null)
                    return false;

                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                    return (_model.GetRadioSensorAbsolute(_index).RfidModeOnWithoutKey);

                return false;
            }
            set
            {
                if (_model == null)
                    return;

                if (_model.Config.BlockDvn == null)
                    return;

                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                {
                    DeviceBlockLiviSensor s = _model.GetRadioSensorAbsolute(_index);
                    if (value != s.RfidModeOnWithoutKey)
                    {
                        s.RfidModeOnWithoutKey = value;
                        _model.SetDirtyRadioSensorAbsolute(_index);
                    }
                }
            }
        }

        /// <summary>
        /// True when RfidRazdelPerimeter is non-zero. Turning it on stores partition 1 and turning
        /// it off stores 0. Each change notifies PerimeterItemSelected and PerimeterVisibility
        /// because both read that byte. Setting true while a partition is already set keeps that
        /// partition.
        /// </summary>
        public bool RfidPerimeter
        {
            get
            {
                if (_model == null)
                    return false;

                if (_model.Config.BlockDvn == null)
                    return false;

                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                    return (_model.GetRadioSensorAbsolute(_index).RfidRazdelPerimeter != 0);

                return false;
            }
            set
            {
                if (_model == null)
                    return;

                if (_model.Config.BlockDvn == null)
                    return;

                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                {
                    DeviceBlockLiviSensor s = _model.GetRadioSensorAbsolute(_index);
                    if (value != (s.RfidRazdelPerimeter != 0))
                    {
                        s.RfidRazdelPerimeter = value ? (byte)1 : (byte)0;
                        _model.SetDirtyRadioSensorAbsolute(_index);
                        OnPropertyChanged("PerimeterItemSelected");
                        OnPropertyChanged("PerimeterVisibility");
                    }
                }
            }
        }

        /// <summary>
        /// POLICY_FULL is returned when no model or BlockDvn is attached. The setter writes, marks
        /// dirty and notifies only on a change.
        /// </summary>
        public MirevelShlPolicy Policy
        {
            get
            {
                if (_model == null)
                    return MirevelShlPolicy.POLICY_FULL;

                if (_model.Config.BlockDvn == null)
                    return MirevelShlPolicy.POLICY_FULL;

                return _model.GetRadioSensorsBlockShlAbsolute(_index).Policy;
            }
            set
            {
                if (_model == null)
                    return;

                if (_model.Config.BlockDvn == null)
                    return;

                if (_model.GetRadioSensorsBlockShlAbsolute(_index).Policy != value)
                {
                    _model.GetRadioSensorsBlockShlAbsolute(_index).Policy = value;
                    _model.SetDirtyRadioSensorAbsolute(_index);
                    OnPropertyChanged("Policy");
                }
            }
        }

        /// <summary>
        /// Empty for AYAX SIREN and LowTemperature overrides; otherwise the localized mode of the
        /// diagnostic record, or empty when there is none.
        /// </summary>
        public string ModeInfo
        {
            get
            {
                if ((_model != null) && (_model.Config.BlockDvn != null))
                {
                    if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                    {
                        DeviceBlockLiviSensor s = _model.GetRadioSensorAbsolute(_index);
                        if ((s.Shl.TypDetailedOverride == MirevelShlTypDetailed.SIREN) || (s.Shl.TypDetailedOverride == MirevelShlTypDetailed.LowTemperature))
                        {
                            return "";
                        }
                    }
                }

                MirevelDiagTalraliaDevice diagDev = GetRadioSensorDevice();
                if (diagDev != null)
                {
                    return diagDev.ModeLocalized;
                }
                return "";
            }
        }

        /// <summary>
        /// Without a diagnostic record the clickUpdate resource text is shown. For AYAX the Livi
        /// block decodes the state for this index, except for SIREN and LowTemperature overrides,
        /// which show nothing; other protocols use the record's localized state.
        /// </summary>
        public string StateInfo
        {
            get
            {
                MirevelDiagTalraliaDevice diagDev = GetRadioSensorDevice();
                if ((diagDev != null) && (_model.Config.BlockDvn != null))
                {
                    if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                    {
                        DeviceBlockLiviSensor s = _model.GetRadioSensorAbsolute(_index);
                        if ((s.Shl.TypDetailedOverride == MirevelShlTypDetailed.SIREN) || (s.Shl.TypDetailedOverride == MirevelShlTypDetailed.LowTemperature))
                        {
                            return "";
                        }
                        return _model.Config.BlockDvn.Livi.GetStateInfo(diagDev.State, _index);
                    }
                    return diagDev.StateLocalized;
                }
                return Application.Current.FindResource("clickUpdate").ToString();
            }
        }

        /// <summary>
        /// Protocols other than KS, AYAX and LEOCONT show a fixed "1" whenever a diagnostic record
        /// exists; those three show the record's Time.
        /// </summary>
        public string TimeAir
        {
            get
            {
                MirevelDiagTalraliaDevice diagDev = GetRadioSensorDevice();
                if (diagDev != null)
                {
                    if ((_model.Config.BlockDvn != null) && (_model.Config.BlockDvn.Proto != MirevelProto.PROTO_MIREVEL_KS) && (_model.Config.BlockDvn.Proto != MirevelProto.PROTO_AYAX) && (_model.Config.BlockDvn.Proto != MirevelProto.PROTO_LEOCONT))
                        return "1";
                    else
                        return diagDev.Time.ToString();
                }
                return "";
            }
        }

        /// <summary>
        /// RssiSticks and RssiText both convert the diagnostic Rssi through BlockDvn, so the bar
        /// count and the text come from the same reading. They give 0 or an empty string without a
        /// record.
        /// </summary>
        public sbyte RssiSticks
        {
            get
            {
                if (_model == null)
                    return 0;

                if (_model.Config.BlockDvn == null)
                    return 0;

                MirevelDiagTalraliaDevice diagDev = GetRadioSensorDevice();
                if (diagDev != null)
                {
                    return _model.Config.BlockDvn.ConvRssiToSticks(diagDev.Rssi);
                }
                return 0;
            }
        }

        public string RssiText
        {
            get
            {
                if (_model == null)
                    return "";

                if (_model.Config.BlockDvn == null)
                    return "";

                MirevelDiagTalraliaDevice diagDev = GetRadioSensorDevice();
                if (diagDev != null)
                {
                    return _model.Config.BlockDvn.ConvRssiToText(diagDev.Rssi);
                }
                return "";
            }
        }

        /// <summary>
        /// Every Opacity property follows one pattern: 0 without a model, Diag.BlockTalralia or
        /// BlockDvn; 0 for AYAX sensors with LNumCh other than 0 or of excluded kinds; otherwise
        /// the model's value for the flat index from GetRadioSensorIdx. They differ only in
        /// excluded protocols and kinds. OpacityAlarm still applies to LEOCONT.
        /// </summary>
        public double OpacityAlarm
        {
            get
            {
                if (_model == null)
                    return 0;

                if (_model.Diag.BlockTalralia == null)
                    return 0;

                if (_model.Config.BlockDvn == null)
                    return 0;

                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                {
                    DeviceBlockLiviSensor s = _model.GetRadioSensorAbsolute(_index);
                    if (s.LNumCh != 0)
                        return 0;
                    if ((s.Shl.TypDetailedOverride == MirevelShlTypDetailed.SIREN) || (s.Shl.TypDetailedOverride == MirevelShlTypDetailed.LowTemperature) || (s.LiviIsKeyFob) || (s.LiviIsOutlet))
                    {
                        return 0;
                    }
                }

                // GetRadioSensorIdx reads Diag.BlockTalralia directly, so the null check above
                // must stay before this call.
                int index = GetRadioSensorIdx();
                if (index >= 0)
                {
                    return _model.GetOpacityAlarmAbsolute(index, TypDetailedStr);
                }
                return 0;
            }
        }

        /// <summary>
        /// Like OpacityAlarm, but LEOCONT always gives 0.
        /// </summary>
        public double OpacityGuard
        {
            get
            {
                if (_model == null)
                    return 0;

                if (_model.Diag.BlockTalralia == null)
                    return 0;

                if (_model.Config.BlockDvn == null)
                    return 0;

                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_LEOCONT)
                    return 0;

                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                {
                    DeviceBlockLiviSensor s = _model.GetRadioSensorAbsolute(_index);
                    if (s.LNumCh != 0)
                        return 0;
                    if ((s.Shl.TypDetailedOverride == MirevelShlTypDetailed.SIREN) || (s.Shl.TypDetailedOverride == MirevelShlTypDetailed.LowTemperature) || (s.LiviIsKeyFob) || (s.LiviIsOutlet))
                    {
                        return 0;
                    }
                }

                int index = GetRadioSensorIdx();
                if (index >= 0)
                {
                    return _model.GetOpacityGuardAbsolute(index, TypDetailedStr);
                }
                return 0;
            }
        }

        /// <summary>
        /// Excludes LEOCONT. For AYAX, LowTemperature overrides are not excluded here, while LTyp
        /// 4354 is.
        /// </summary>
        public double OpacityDischargeSec
        {
            get
            {
                if (_model == null)
                    return 0;

                if (_model.Diag.BlockTalralia == null)
                    return 0;

                if (_model.Config.BlockDvn == null)
                    return 0;

                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_LEOCONT)
                    return 0;

                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                {
                    DeviceBlockLiviSensor s = _model.GetRadioSensorAbsolute(_index);
                    if (s.LNumCh != 0)
                        return 0;
                    if ((s.Shl.TypDetailedOverride == MirevelShlTypDetailed.SIREN) || (s.LiviIsKeyFob) || (s.LiviIsOutlet) || (s.LTyp == 4354))
                    {
                        return 0;
                    }
                }

                int index = GetRadioSensorIdx();
                if (index >= 0)
                {
                    return _model.GetOpacityDischargeSecAbsolute(index, TypDetailedStr);
                }
                return 0;
            }
        }

        /// <summary>
        /// The narrowest AYAX exclusion among the Opacity properties: only SIREN overrides and
        /// LiviIsOutlet sensors give 0, so LiviIsKeyFob sensors and LowTemperature overrides still
        /// get a value.
        /// </summary>
        public double OpacityDischargePrim
        {
            get
            {
                if (_model == null)
                    return 0;

                if (_model.Diag.BlockTalralia == null)
                    return 0;

                if (_model.Config.BlockDvn == null)
                    return 0;

                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_LEOCONT)
                    return 0;

                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                {
                    DeviceBlockLiviSensor s = _model.GetRadioSensorAbsolute(_index);
                    if (s.LNumCh != 0)
                        return 0;
                    if ((s.Shl.TypDetailedOverride == MirevelShlTypDetailed.SIREN) || (s.LiviIsOutlet))
                    {
                        return 0;
                    }
                }

                int index = GetRadioSensorIdx();
                if (index >= 0)
                {
                    return _model.GetOpacityDischargePrimAbsolute(index, TypDetailedStr);
                }
                return 0;
            }
        }

        /// <summary>
        /// The same exclusions as OpacityAlarm, LEOCONT included.
        /// </summary>
        public double OpacityDefect1
        {
            get
            {
                if (_model == null)
                    return 0;

                if (_model.Diag.BlockTalralia == null)
                    return 0;

                if (_model.Config.BlockDvn == null)
                    return 0;

                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                {
                    DeviceBlockLiviSensor s = _model.GetRadioSensorAbsolute(_index);
                    if (s.LNumCh != 0)
                        return 0;
                    if ((s.Shl.TypDetailedOverride == MirevelShlTypDetailed.SIREN) || (s.Shl.TypDetailedOverride == MirevelShlTypDetailed.LowTemperature) || (s.LiviIsKeyFob) || (s.LiviIsOutlet))
                    {
                        return 0;
                    }
                }

                int index = GetRadioSensorIdx();
                if (index >= 0)
                {
                    return _model.GetOpacityDefect_1Absolute(index, TypDetailedStr);
                }
                return 0;
            }
        }

        /// <summary>
        /// Like OpacityDefect1, but LEOCONT gives 0.
        /// </summary>
        public double OpacityDefect2
        {
            get
            {
                if (_model == null)
                    return 0;

                if (_model.Diag.BlockTalralia == null)
                    return 0;

                if (_model.Config.BlockDvn == null)
                    return 0;

                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_LEOCONT)
                    return 0;

                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                {
                    DeviceBlockLiviSensor s = _model.GetRadioSensorAbsolute(_index);
                    if (s.LNumCh != 0)
                        return 0;
                    if ((s.Shl.TypDetailedOverride == MirevelShlTypDetailed.SIREN) || (s.Shl.TypDetailedOverride == MirevelShlTypDetailed.LowTemperature) || (s.LiviIsKeyFob) || (s.LiviIsOutlet))
                    {
                        return 0;
                    }
                }

                int index = GetRadioSensorIdx();
                if (index >= 0)
                {
                    return _model.GetOpacityDefect_2Absolute(index, TypDetailedStr);
                }
                return 0;
            }
        }

        /// <summary>
        /// Excludes LEOCONT. For AYAX only LiviIsKeyFob and LiviIsOutlet sensors give 0, so SIREN
        /// and LowTemperature overrides still get a value.
        /// </summary>
        public double OpacitySabotage
        {
            get
            {
                if (_model == null)
                    return 0;

                if (_model.Diag.BlockTalralia == null)
                    return 0;

                if (_model.Config.BlockDvn == null)
                    return 0;

                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_LEOCONT)
                    return 0;

                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                {
                    DeviceBlockLiviSensor s = _model.GetRadioSensorAbsolute(_index);
                    if (s.LNumCh != 0)
                        return 0;
                    if ((s.LiviIsKeyFob) || (s.LiviIsOutlet))
                    {
                        return 0;
                    }
                }

                int index = GetRadioSensorIdx();
                if (index >= 0)
                {
                    return _model.GetOpacitySabotageAbsolute(index, TypDetailedStr);
                }
                return 0;
            }
        }

        /// <summary>
        /// The same exclusions as OpacityAlarm.
        /// </summary>
        public double OpacityOffline
        {
            get
            {
                if (_model == null)
                    return 0;

                if (_model.Diag.BlockTalralia == null)
                    return 0;

                if (_model.Config.BlockDvn == null)
                    return 0;

                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                {
                    DeviceBlockLiviSensor s = _model.GetRadioSensorAbsolute(_index);
                    if (s.LNumCh != 0)
                        return 0;
                    if ((s.Shl.TypDetailedOverride == MirevelShlTypDetailed.SIREN) || (s.Shl.TypDetailedOverride == MirevelShlTypDetailed.LowTemperature) || (s.LiviIsKeyFob) || (s.LiviIsOutlet))
                    {
                        return 0;
                    }
                }

                int index = GetRadioSensorIdx();
                if (index >= 0)
                {
                    return _model.GetOpacityOfflineAbsolute(index, TypDetailedStr);
                }
                return 0;
            }
        }

        /// <summary>
        /// LEOCONT only: the diagnostic hAuto value is shown as a percentage after a fixed label
        /// when it lies in 0–254. Larger values give an empty string, which also collapses
        /// TextSmokeVisible.
        /// </summary>
        public string TextSmoke
        {
            get
            {
                if (_model == null)
                    return "";

                if (_model.Diag.BlockTalralia == null)
                    return "";

                if ((_model.Config.BlockDvn != null) && (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_LEOCONT))
                {
                    int index = GetRadioSensorIdx();
                    if (index >= 0)
                    {
                        // GetRadioSensorIdx serves only as an existence test here. It searches the
                        // same blocks by the same AdrLog as GetRadioSensorDevice, so a found index
                        // means a found record.
                        int v = GetRadioSensorDevice().hAuto;
                        if ((v >= 0) && (v <= 254))
                            return " Дым " + v.ToString() + "%";
                    }
                }
                return "";
            }
        }
        /// <summary>
        /// Same as TextSmoke, using hRestore.
        /// </summary>
        public string TextHeat
        {
            get
            {
                if (_model == null)
                    return "";

                if (_model.Diag.BlockTalralia == null)
                    return "";

                if ((_model.Config.BlockDvn != null) && (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_LEOCONT))
                {
                    int index = GetRadioSensorIdx();
                    if (index >= 0)
                    {
                        int v = GetRadioSensorDevice().hRestore;
                        if ((v >= 0) && (v <= 254))
                            return " Тепло " + v.ToString() + "%";
                    }
                }
                return "";
            }
        }
        /// <summary>
        /// Same as TextSmoke, using hPause.
        /// </summary>
        public string TextDust
        {
            get
            {
                if (_model == null)
                    return "";

                if (_model.Diag.BlockTalralia == null)
                    return "";

                if ((_model.Config.BlockDvn != null) && (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_LEOCONT))
                {
                    int index = GetRadioSensorIdx();
                    if (index >= 0)
                    {
                        int v = GetRadioSensorDevice().hPause;
                        if ((v >= 0) && (v <= 254))
                            return " Пыль " + v.ToString() + "%";
                    }
                }
                return "";
            }
        }
        /// <summary>
        /// Each of these visibilities evaluates its text property again and collapses on an empty
        /// string.
        /// </summary>
        public Visibility TextSmokeVisible
        {
            get
            {
                if (TextSmoke == "")
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }
        public Visibility TextHeatVisible
        {
            get
            {
                if (TextHeat == "")
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }
        public Visibility TextDustVisible
        {
            get
            {
                if (TextDust == "")
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// KS only. A zero AdrPhyRouter shows a fixed literal. Otherwise a fixed prefix is followed
        /// by the router's logical address from GetRouterAddrLog plus ShleifsIndex. The parentheses
        /// make the addition numeric before concatenation, so address 5 with ShleifsIndex 16 shows
        /// 21, not 516.
        /// </summary>
        public string Routing
        {
            get
            {
                if (_model == null)
                    return "";

                if (_model.Config.BlockDvn == null)
                    return "";

                if (_model.Config.BlockDvn.Proto != MirevelProto.PROTO_MIREVEL_KS)
                    return "";

                DeviceBlockTalraliaSensor sens = _model.Config.BlockDvn.Talralia.Sensors[_index];
                if (sens.AdrPhyRouter == 0x00)
                    return "Не используется";
                return "Через №" + (_model.Config.BlockDvn.Talralia.GetRouterAddrLog(sens.AdrPhyRouter) + _model.ShleifsIndex);
            }
        }

        /// <summary>
        /// Hidden for sensors that are routers themselves and for every protocol except KS.
        /// </summary>
        public Visibility VisibilityRouting
        {
            get
            {
                if (_model == null)
                    return Visibility.Collapsed;

                if (_model.Config.BlockDvn == null)
                    return Visibility.Collapsed;

                if (_model.Config.BlockDvn.Proto != MirevelProto.PROTO_MIREVEL_KS)
                    return Visibility.Collapsed;

                DeviceBlockTalraliaSensor sens = _model.Config.BlockDvn.Talralia.Sensors[_index];
                if (sens.IsRouter)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Only the host and slot index are set here; _model stays null until ApplyViewModel, so
        /// bindings read defaults first.
        /// </summary>
        public RadioSensorViewModel(TalraliaControl hostObj, int index)
        {
            _hostObj = hostObj;
            _index = index;

            _sirenTimeStrings = new List<string>();
            _icoConv = new ShlTypDetailedToImageConverter();

            foreach (DranorixSirenTime en in Enum.GetValues(typeof(DranorixSirenTime)))
            {
                if (en != DranorixSirenTime.DranorixSirenTime_None)
                    _sirenTimeStrings.Add(Attributes.ToText(en));
            }

            _perimeterStrings = new List<string>();
        }

        /// <summary>
        /// Attaches or replaces the model and refreshes the bindings. Passing null detaches the
        /// model and raises no notifications.
        /// </summary>
        public void ApplyViewModel(MirevelDeviceModel model)
        {
            _model = model;
            _perimeterStrings.Clear();
            if (model != null)
            {
                // For AYAX the channel count and serial are copied from the sensor record into the
                // local fields.
                if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                {
                    DeviceBlockLiviSensor s = _model.GetRadioSensorAbsolute(_index);
                    NumberChannel = s.LNumCh;
                    SerialNumber = s.LSrl;
                }

                // These go through the property setters, so only KS stores them: AdrPhy becomes
                // index + 1 and AdrLog becomes index + 1 + GetShlsCount(Typ). BlockDvn is marked
                // dirty only if a stored address differed. Other protocols ignore both writes.
                AdrPhy = _index + 1;
                AdrLog = _index + 1 + MirevelDeviceModelConst.GetShlsCount(model.Typ);
                // Every dependent binding is notified by name. A property left out of this list
                // keeps its old value in the view until something else notifies it.
                OnPropertyChanged("Number");
                OnPropertyChanged("AdrLog");
                OnPropertyChanged("AdrPhy");
                OnPropertyChanged("RazdelItems");
                OnPropertyChanged("RazdelItemSelected");
                OnPropertyChanged("IsRegistered");
                OnPropertyChanged("Typ");
                OnPropertyChanged("TypeStr");
                OnPropertyChanged("Pause");
                OnPropertyChanged("Auto");
                OnPropertyChanged("Always");
                OnPropertyChanged("Quiet");
                OnPropertyChanged("Invert");
                OnPropertyChanged("Night");
                OnPropertyChanged("Policy");
                OnPropertyChanged("ModeInfo");
                OnPropertyChanged("StateInfo");
                OnPropertyChanged("TimeAir");
                OnPropertyChanged("RssiSticks");
                OnPropertyChanged("RssiText");
                OnPropertyChanged("OpacityAlarm");
                OnPropertyChanged("OpacityGuard");
                OnPropertyChanged("OpacityDischargeSec");
                OnPropertyChanged("OpacityDischargePrim");
                OnPropertyChanged("OpacityDefect1");
                OnPropertyChanged("OpacityDefect2");
                OnPropertyChanged("OpacitySabotage");
                OnPropertyChanged("OpacityOffline");
                OnPropertyChanged("TextSmoke");
                OnPropertyChanged("TextHeat");
                OnPropertyChanged("TextDust");
                OnPropertyChanged("TextSmokeVisible");
                OnPropertyChanged("TextHeatVisible");
                OnPropertyChanged("TextDustVisible");
                OnPropertyChanged("FlagInfoTalralia");
                OnPropertyChanged("MinipigMode");
                OnPropertyChanged("KtsModeOnOff");
                OnPropertyChanged("KtsModeOnOffForce");
                OnPropertyChanged("KtsAlarmLongPress");
                OnPropertyChanged("KtsAlarmShortPress");
                OnPropertyChanged("RfidModeOnKeyless");
                OnPropertyChanged("RfidPerimeter");
                OnPropertyChanged("OutControlItems");
                OnPropertyChanged("OutControlItemSelected");
                OnPropertyChanged("OutControlItemsVisibility");
                OnPropertyChanged("OutRemoteItems");
                OnPropertyChanged("OutRemoteItemSelected");
                OnPropertyChanged("OutRemoteItemsVisibility");
                OnPropertyChanged("USModeItems");
                OnPropertyChanged("USModeItemSelected");
                OnPropertyChanged("USModeItemsVisibility");
                OnPropertyChanged("SirenTimeItems");
                OnPropertyChanged("SirenTimeItemSelected");
                OnPropertyChanged("SirenTimeVisibility");
                OnPropertyChanged("PerimeterItems");
                OnPropertyChanged("PerimeterItemSelected");
                OnPropertyChanged("PerimeterVisibility");
                OnPropertyChanged("SensitivityItems");
                OnPropertyChanged("SensitivityItemSelected");
                OnPropertyChanged("SensitivityVisibility");
                OnPropertyChanged("KeyFobSettingsVisible");
                OnPropertyChanged("OutPowerSelected");
                OnPropertyChanged("OutPowerVisibility");
            }
        }

        /// <summary>
        /// Raises notifications only for properties derived from diagnostic data, TypeStr included
        /// because it shows the diagnostic version and router. Configuration properties are not
        /// refreshed, and nothing happens without a model.
        /// </summary>
        public void ApplyStatistics()
        {
            if (_model != null)
            {
                OnPropertyChanged("TypeStr");
                OnPropertyChanged("ModeInfo");
                OnPropertyChanged("StateInfo");
                OnPropertyChanged("TimeAir");
                OnPropertyChanged("RssiSticks");
                OnPropertyChanged("RssiText");
                OnPropertyChanged("OpacityAlarm");
                OnPropertyChanged("OpacityGuard");
                OnPropertyChanged("OpacityDischargeSec");
                OnPropertyChanged("OpacityDischargePrim");
                OnPropertyChanged("OpacityDefect1");
                OnPropertyChanged("OpacityDefect2");
                OnPropertyChanged("OpacitySabotage");
                OnPropertyChanged("OpacityOffline");
                OnPropertyChanged("TextSmoke");
                OnPropertyChanged("TextHeat");
                OnPropertyChanged("TextDust");
                OnPropertyChanged("TextSmokeVisible");
                OnPropertyChanged("TextHeatVisible");
                OnPropertyChanged("TextDustVisible");
            }
        }

        /// <summary>
        /// Resets this slot to factory values in its protocol's own table; any protocol other than
        /// AstraM, LEOCONT and AYAX uses the Talralia table. SetDirtyRadioSensorAbsolute then marks
        /// the slot dirty. A model with BlockDvn must already be attached.
        /// </summary>
        public void SensorClear()
        {
            if (_model.Config.BlockDvn.Proto == MirevelProto.AstraM)
            {
                _model.Config.BlockDvn.AstraM.Sensors[_index].Factory();
            }
            else if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_LEOCONT)
            {
                _model.Config.BlockDvn.Leo.Sensors[_index].Factory();
            }
            else if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
            {
                _model.GetRadioSensorAbsolute(_index).Factory();
            }
            else
            {
                _model.Config.BlockDvn.Talralia.Sensors[_index].Factory();
            }
            _model.SetDirtyRadioSensorAbsolute(_index);
        }

        /// <summary>
        /// True only for a router in the Talralia table that another slot names in its
        /// AdrPhyRouter. The scan covers GetRadioSensorsMaxCount slots and skips this one. It
        /// changes nothing, so it can be asked before ResetAttachedSensors.
        /// </summary>
        public bool IsRouterWithAttachedSensors()
        {
            if (_model.Config.BlockDvn.Proto == MirevelProto.AstraM)
                return false;

            if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_LEOCONT)
                return false;

            if (_model.Config.BlockDvn.Proto == MirevelProto.PROTO_AYAX)
                return false;

            if (!_model.Config.BlockDvn.Talralia.Sensors[_index].IsRouter)
                return false;

            int c = _model.Config.BlockDvn.GetRadioSensorsMaxCount();
            for (int i = 0; i < c; i++)
            {
                if (i == _index)
                    continue;

                if (_model.Config.BlockDvn.Talralia.Sensors[i].AdrPhyRouter == _model.Config.BlockDvn.Talralia.Sensors[_index].AdrPhy)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Clears AdrPhyRouter in every other slot that points at this router's AdrPhy and marks
        /// BlockDvn dirty for each. Unlike IsRouterWithAttachedSensors it has no protocol check and
        /// reads the Talralia table directly. It returns false whether or not any link was cleared.
        /// </summary>
        public bool ResetAttachedSensors()
        {
            if (!_model.Config.BlockDvn.Talralia.Sensors[_index].IsRouter)
                return false;

            int c = _model.Config.BlockDvn.GetRadioSensorsMaxCount();
            for (int i = 0; i < c; i++)
            {
                if (i == _index)
                    continue;

                if (_model.Config.BlockDvn.Talralia.Sensors[i].AdrPhyRouter == _model.Config.BlockDvn.Talralia.Sensors[_index].AdrPhy)
                {
                    _model.Config.BlockDvn.Talralia.Sensors[i].AdrPhyRouter = 0x00;
                    _model.Config.BlockDvn.IsDirty = true;
                }
            }
            return false;
        }

        /// <summary>
        /// Finds this sensor's diagnostic record by logical address. It searches up to four
        /// diagnostic blocks in order and the first match wins. A missing BlockTalralia is skipped.
        /// </summary>
        MirevelDiagTalraliaDevice GetRadioSensorDevice()
        {
            // AdrLog is the property above and is evaluated on every comparison, so the match uses
            // the protocol-specific logical address; for AYAX that is GetShlsCount + index + 1 +
            // ShleifsIndex.
            if (_model != null)
            {
                for (int i = 0; (_model.Diag.BlockTalralia != null) && (i < _model.Diag.BlockTalralia.Count); i++)
                {
                    if (_model.Diag.BlockTalralia.Devs[i].AdrLog == AdrLog)
                    {
                        return _model.Diag.BlockTalralia.Devs[i];
                    }
                }

                if (_model.Diag.BlockTalralia2 != null)
                {
                    for (int i = 0; i < _model.Diag.BlockTalralia2.Count; i++)
                    {
                        if (_model.Diag.BlockTalralia2.Devs[i].AdrLog == AdrLog)
                        {
                            return _model.Diag.BlockTalralia2.Devs[i];
                        }
                    }
                }

                if (_model.Diag.BlockTalralia3 != null)
                {
                    for (int i = 0; i < _model.Diag.BlockTalralia3.Count; i++)
                    {
                        if (_model.Diag.BlockTalralia3.Devs[i].AdrLog == AdrLog)
                        {
                            return _model.Diag.BlockTalralia3.Devs[i];
                        }
                    }
                }

                if (_model.Diag.BlockTalralia4 != null)
                {
                    for (int i = 0; i < _model.Diag.BlockTalralia4.Count; i++)
                    {
                        if (_model.Diag.BlockTalralia4.Devs[i].AdrLog == AdrLog)
                        {
                            return _model.Diag.BlockTalralia4.Devs[i];
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns this sensor's position in the diagnostic blocks taken as one list, in the same
        /// order GetRadioSensorDevice searches, or -1. Absent blocks add nothing: with 10 records
        /// in BlockTalralia, a match at position 3 of BlockTalralia2 returns 13. The model's
        /// Opacity methods receive this flat index.
        /// </summary>
        int GetRadioSensorIdx()
        {
            if (_model != null)
            {
                int i = 0;
                // BlockTalralia is read without a null test, so callers check Diag.BlockTalralia
                // first.
                for (int k = 0; k < _model.Diag.BlockTalralia.Count; k++)
                {
                    if (_model.Diag.BlockTalralia.Devs[k].AdrLog == AdrLog)
                    {
                        return i;
                    }
                    i++;
                }

                if (_model.Diag.BlockTalralia2 != null)
                {
                    for (int k = 0; k < _model.Diag.BlockTalralia2.Count; k++)
                    {
                        if (_model.Diag.BlockTalralia2.Devs[k].AdrLog == AdrLog)
                        {
                            return i;
                        }
                        i++;
                    }
                }

                if (_model.Diag.BlockTalralia3 != null)
                {
                    for (int k = 0; k < _model.Diag.BlockTalralia3.Count; k++)
                    {
                        if (_model.Diag.BlockTalralia3.Devs[k].AdrLog == AdrLog)
                        {
                            return i;
                        }
                        i++;
                    }
                }

                if (_model.Diag.BlockTalralia4 != null)
                {
                    for (int k = 0; k < _model.Diag.BlockTalralia4.Count; k++)
                    {
                        if (_model.Diag.BlockTalralia4.Devs[k].AdrLog == AdrLog)
                        {
                            return i;
                        }
                        i++;
                    }
                }
            }
            return -1;
        }
    }
}
