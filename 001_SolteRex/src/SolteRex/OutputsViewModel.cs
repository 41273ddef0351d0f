/*
 * Presents one device output as bindable WPF properties, translating between UI strings and the
 * stored output settings. After the constructor fixes the output's position, ApplyViewModel
 * attaches a MirevelDeviceModel and picks the backing store: a sensor entry of
 * Config.BlockDvn.Talralia for an Md extension device, otherwise the CommonBlockOutput from
 * OutCommonBlockGet. Getters derive text, flags and Visibility from that store; setters write it,
 * mark the owning block dirty and raise PropertyChanged for dependent bindings.
 * OnRazdelSelectionChanged turns the checkbox list back into a bit mask in the partition blocks.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace SolteRex
{
    /// <summary>
    /// Relies on OnPropertyChanged from ModuleNotifyBase. Many properties are computed from the
    /// same stored values, so setters raise notifications for their dependents by name, and those
    /// strings must match the property names exactly.
    /// </summary>
    public class OutputsViewModel : ModuleNotifyBase
    {
        /// <summary>
        /// Offset of this output's entry in the Talralia.Sensors table on an Md extension device:
        /// output _idx is stored at Sensors[27 + _idx], so output 3 maps to Sensors[30].
        /// </summary>
        const int SENSOR_OUT_ATTR_BASE_IDX = 27;

        /// <summary>
        /// Host control; it receives tactic-change callbacks and, when Shift or Ctrl is held, group
        /// attribute updates.
        /// </summary>
        OutControl _hostObj;
        /// <summary>
        /// Output position fixed at construction; it selects the sensor entry, the
        /// DeviceBlockOutput2 and, from 8 upward, the BlockPartite3 slot at _idx - 8.
        /// </summary>
        int _idx;
        /// <summary>
        /// Remote-output index passed to OutCommonBlockGet and OutCommonBlockSetDirty; the
        /// constructor sets -1, which TimingsEnabled treats as a local output.
        /// </summary>
        int _idxRemote;
        MirevelDeviceModel _model;
        /// <summary>
        /// Common output block; it stays null for Md extension devices, so each accessor that uses
        /// it checks for null first.
        /// </summary>
        CommonBlockOutput _cbOutput;
        /// <summary>
        /// Together with _model.Typ == Md, this selects the sensor-table storage path used
        /// throughout the class.
        /// </summary>
        bool _isForExtensionDevice;

        public int Ix { get { return _idx; } }
        /// <summary>
        /// For an Md extension output the number continues after the model's own outputs: with _idx
        /// 0 and an outputs count of 4 it yields 5. Otherwise the common block supplies its own
        /// index, and 0 means nothing is bound.
        /// </summary>
        public int Index { get
            {
                if ((_model != null) && _isForExtensionDevice && (_model.Typ == MirevelDeviceTyp.Md))
                    return _idx + 1 + MirevelDeviceModelConst.GetOutputsCount(_model.Typ);
                if (_cbOutput != null)
                    return _cbOutput.Index;
                return 0;
            }
        }
        public string Name {
            get
            {
                // Md extension outputs have fixed labels for _idx 0 to 4; any other _idx, or a
                // missing common block, yields an empty string.
                if ((_model != null) && _isForExtensionDevice && (_model.Typ == MirevelDeviceTyp.Md))
                {
                    if (_idx == 0) return "R";
                    if (_idx == 1) return "D";
                    if (_idx == 2) return "L";
                    if (_idx == 3) return "Реле 1";
                    if (_idx == 4) return "Реле 2";
                }
                else if (_cbOutput != null)
                {
                    return _cbOutput.Name;
                }
                return "";
            }
        }
        /// <summary>
        /// Text form of the output's tactic, which the other properties compare against instead of
        /// the enum. The getter reads the model's Typ before any null test, so ApplyViewModel must
        /// have supplied a model first.
        /// </summary>
        public string Tactic
        {
            get
            {
                // A Vdu model delegates to its DeviceSti for the storage checks below, yet the
                // DeviceBlockOutput2Get lookups still go through _model.
                MirevelDeviceModel model = _model;
                if (model.Typ == MirevelDeviceTyp.Vdu)
                    model = model.DeviceSti;
                CommonBlockOutput cbOutput = _cbOutput;
                if ((model != null) && _isForExtensionDevice && (model.Typ == MirevelDeviceTyp.Md))
                {
                    // The stored Info byte is cast straight to OutputTactic, so the byte written
                    // by the setter reads back as the same text.
                    return ((OutputTactic)model.Config.BlockDvn.Talralia.Sensors[SENSOR_OUT_ATTR_BASE_IDX + _idx].Info).ToText();
                }
                else if ((model != null) &&
                    ((model.Config.BlockOutputs2 != null) || (model.Config.BlockOutputs2Remote != null)))
                {
                    if (cbOutput != null)
                    {
                        // Under BlockOutputs2, Fault, Arm and Tech are shown with hard-coded
                        // Cyrillic labels instead of ToText; the setter, TacticLocalized and
                        // TacticItems match those same literals, so all of them must change
                        // together.
                        string s = cbOutput.Tactic.ToText();
                        if (s == OutputTactic.Fault.ToText())
                            s = "Неисправность";
                        if (s == OutputTactic.Arm.ToText())
                            s = "Режим охраны";
                        if (s == OutputTactic.Tech.ToText())
                            s = "Технологическая";
                        // A user-tuned output shows '*' plus the template name that
                        // ThisAppOutUserTactics finds for its block's settings;
                        // ReactSettingsVisible compares against exactly this string.
                        if (cbOutput.Tactic == OutputTactic.UserTune)
                        {
                            DeviceBlockOutput2 blk = _model.DeviceBlockOutput2Get(_idx);
                            if (blk != null)
                            {
                                s = "*" + ThisAppOutUserTactics.GetTemplateNameBySettings(_model.Typ, blk);
                            }
                        }
                        return s;
                    }
                }
                else
                {
                    if (cbOutput != null)
                    {
                        // Without BlockOutputs2 blocks the enum's own text is returned unchanged.
                        return cbOutput.Tactic.ToText();
                    }
                }
                // An empty result means no common block is bound.
                return "";
            }
            // Translates text back to OutputTactic along the same three storage paths as the
            // getter; null is ignored.
            set
            {
                if (value == null)
                    return;
                MirevelDeviceModel model = _model;
                if (model.Typ == MirevelDeviceTyp.Vdu)
                    model = model.DeviceSti;
                if ((model != null) && _isForExtensionDevice && (model.Typ == MirevelDeviceTyp.Md))
                {
                    // Text not matched below leaves Off, so an unknown label switches a
                    // sensor-table output off.
                    OutputTactic tactic = OutputTactic.Off;
                    if (value == OutputTactic.Alarm.ToText()) tactic = OutputTactic.Alarm;
                    else if (value == OutputTactic.Fault.ToText()) tactic = OutputTactic.Fault;
                    else if (value == OutputTactic.Arm.ToText()) tactic = OutputTactic.Arm;
                    else if (value == OutputTactic.Control.ToText()) tactic = OutputTactic.Control;
                    else if (value == OutputTactic.ExWarning.ToText()) tactic = OutputTactic.ExWarning;
                    else if (value == OutputTactic.ExControl.ToText()) tactic = OutputTactic.ExControl;
                    else if (value == OutputTactic.ExTrouble.ToText()) tactic = OutputTactic.ExTrouble;
                    else if (value == OutputTactic.Lamp.ToText()) tactic = OutputTactic.Lamp;
                    else if (value == OutputTactic.ExLocker.ToText()) tactic = OutputTactic.ExLocker;
                    else if (value == OutputTactic.Tech.ToText()) tactic = OutputTactic.Tech;
                    else if (value == OutputTactic.ExOk.ToText()) tactic = OutputTactic.ExOk;
                    // Writes only on a real change, so assigning the current value neither calls
                    // the host nor marks BlockDvn dirty.
                    if (model.Config.BlockDvn.Talralia.Sensors[SENSOR_OUT_ATTR_BASE_IDX + _idx].Info != (byte)tactic)
                    {
                        model.Config.BlockDvn.Talralia.Sensors[SENSOR_OUT_ATTR_BASE_IDX + _idx].Info = (byte)tactic;
                        _hostObj.OnCallbackTacticChanged();
                        // TacticLocalized is computed from Tactic, so both are raised.
                        OnPropertyChanged("Tactic");
                        OnPropertyChanged("TacticLocalized");
                        model.Config.BlockDvn.IsDirty = true;
                    }
                }
                else
                {
                    // This branch covers all non-Md storage; the label set it accepts depends on
                    // whether BlockOutputs2 or BlockOutputs2Remote exists.
                    OutputTactic tactic;
                    if ((model != null) &&
                        ((model.Config.BlockOutputs2 != null) || (model.Config.BlockOutputs2Remote != null)))
                    {
                        // Unlike the other paths, unmatched text here becomes UserTune rather than
                        // Off, so any label not listed, including the starred texts that
                        // TacticLocalized passes on, selects UserTune.
                        tactic = OutputTactic.Off;
                        if (value == OutputTactic.Alarm.ToText())
                        {
                            tactic = OutputTactic.Alarm;
                            // Choosing Alarm presets the siren attributes: both sound flags
                            // cleared, guard, fire, suppress and link set. Each goes through its
                            // property setter, which marks the block dirty and, with Shift or Ctrl
                            // held, updates the group; this runs even when the tactic was already
                            // Alarm.
                            if (OutSoundExitVal == true)
                                OutSoundExitVal = false;
                            if (OutSoundEnterVal == true)
                                OutSoundEnterVal = false;
                            if (SirenGuardVal == false)
                                SirenGuardVal = true;
                            if (SirenFireVal == false)
                                SirenFireVal = true;
                            if (SirenSuppressVal == false)
                                SirenSuppressVal = true;
                            if (SirenLinkVal == false)
                                SirenLinkVal = true;
                        }
                        else if (value == "Неисправность") tactic = OutputTactic.Fault;
                        else if (value == "Режим охраны") tactic = OutputTactic.Arm;
                        else if (value == OutputTactic.Control.ToText()) tactic = OutputTactic.Control;
                        else if (value == OutputTactic.Temperature.ToText()) tactic = OutputTactic.Temperature;
                        else if (value == OutputTactic.Termostat.ToText()) tactic = OutputTactic.Termostat;
                        else if (value == "Технологическая")
                        {
                            // Choosing the Cyrillic Tech label presets TechTech on and the water
                            // and gas flags off through their setters, with the same side effects
                            // as the siren presets.
                            tactic = OutputTactic.Tech;
                            if (TechTechVal == false)
                                TechTechVal = true;
                            if (TechWaterVal == true)
                                TechWaterVal = false;
                            if (TechGasVal == true)
                                TechGasVal = false;
                        }
                        else if (value == OutputTactic.Off.ToText()) tactic = OutputTactic.Off;
                        else if (value == OutputTactic.ExWarning.ToText()) tactic = OutputTactic.ExWarning;
                        else if (value == OutputTactic.ExLocation.ToText()) tactic = OutputTactic.ExLocation;
                        else if (value == OutputTactic.ExAlarm.ToText()) tactic = OutputTactic.ExAlarm;
                        else if (value == OutputTactic.Lock.ToText()) tactic = OutputTactic.Lock;
                        else tactic = OutputTactic.UserTune;

                        // The remaining work runs only when a common block is bound and the tactic
                        // actually changes.
                        if ((_cbOutput != null) && (_cbOutput.Tactic != tactic))
                        {
                            // The new tactic and its work timing are applied through the matching
                            // DeviceBlockOutput2, not by assigning _cbOutput.Tactic; if that block
                            // is missing, the host callback, notifications and dirty flag still
                            // run.
                            DeviceBlockOutput2 blk = _model.DeviceBlockOutput2Get(_idx);
                            if (blk != null)
                            {
                                blk.ApplyTactic(tactic);
                                blk.ApplyTacticTimeWork(tactic);
                            }
                            // Invert, ReactSettingsVisible and the Razdel properties depend on the
                            // tactic, so they are refreshed along with it.
                            _hostObj.OnCallbackTacticChanged();
                            OnPropertyChanged("Tactic");
                            OnPropertyChanged("TacticLocalized");
                            OnPropertyChanged("Invert");
                            OnPropertyChanged("InvertEnabled");
                            OnPropertyChanged("ReactSettingsVisible");
                            OnPropertyChanged("IsRazdelItemsEnabled");
                            OnPropertyChanged("IsRazdelItemsVisible");
                            // Marks the common block dirty under this output's remote index.
                            _model.OutCommonBlockSetDirty(_idxRemote);
                        }
                    }
                    else
                    {
                        // Only ToText labels are recognised here, and unmatched text leaves Off.
                        tactic = OutputTactic.Off;
                        if (value == OutputTactic.Alarm.ToText()) tactic = OutputTactic.Alarm;
                        else if (value == OutputTactic.Fault.ToText()) tactic = OutputTactic.Fault;
                        else if (value == OutputTactic.Arm.ToText()) tactic = OutputTactic.Arm;
                        else if (value == OutputTactic.Control.ToText()) tactic = OutputTactic.Control;
                        else if (value == OutputTactic.ExWarning.ToText()) tactic = OutputTactic.ExWarning;
                        else if (value == OutputTactic.Temperature.ToText()) tactic = OutputTactic.Temperature;
                        else if (value == OutputTactic.Termostat.ToText()) tactic = OutputTactic.Termostat;
                        else if (value == OutputTactic.ExLocker.ToText()) tactic = OutputTactic.ExLocker;
                        else if (value == OutputTactic.ExControl.ToText()) tactic = OutputTactic.ExControl;
                        else if (value == OutputTactic.ExTrouble.ToText()) tactic = OutputTactic.ExTrouble;
                        else if (value == OutputTactic.Lamp.ToText()) tactic = OutputTactic.Lamp;
                        else if (value == OutputTactic.Tech.ToText())
                        {
                            tactic = OutputTactic.Tech;
                            // Tech forces the duration to the 'always' entry, which the
                            // DurationSelectedItem setter turns into a delay of 0; the comparison
                            // avoids a redundant write and notification.
                            if (DurationSelectedItem != Application.Current.FindResource("comboAlways").ToString())
                            {
                                DurationSelectedItem = Application.Current.FindResource("comboAlways").ToString();
                                OnPropertyChanged("DurationSelectedItem");
                            }
                        }
                        else if (value == OutputTactic.ExOk.ToText()) tactic = OutputTactic.ExOk;

                        if ((_cbOutput != null) && (_cbOutput.Tactic != tactic))
                        {
                            // On this path the enum is stored on the common block directly.
                            _cbOutput.Tactic = tactic;
                            _hostObj.OnCallbackTacticChanged();
                            OnPropertyChanged("Tactic");
                            OnPropertyChanged("TacticLocalized");
                            OnPropertyChanged("Invert");
                            OnPropertyChanged("InvertEnabled");
                            OnPropertyChanged("ReactSettingsVisible");
                            _model.OutCommonBlockSetDirty(_idxRemote);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Resource-localised form of Tactic for display. The getter maps known internal texts,
        /// including starred variants, to resource strings and leaves anything else as it is; the
        /// setter maps back. For example, Alarm's text becomes the tacticSiren resource, and a
        /// starred Alarm keeps its '*' prefix.
        /// </summary>
        public string TacticLocalized
        {
            get
            {
                // Tactic is read once so every comparison sees the same text.
                String tostr = Tactic;
                if (tostr == OutputTactic.Alarm.ToText())
                    tostr = (String)Application.Current.FindResource("tacticSiren");
                else if (tostr == "*" + OutputTactic.Alarm.ToText())
                    tostr = "*" + (String)Application.Current.FindResource("tacticSiren");
                else if (tostr == "Неисправность")
                    tostr = (String)Application.Current.FindResource("tacticFault");
                else if (tostr == "*Неисправность")
                    tostr = "*" + (String)Application.Current.FindResource("tacticFault");
                else if (tostr == "Режим охраны")
                    tostr = (String)Application.Current.FindResource("tacticGuardState");
                else if (tostr == "Технологическая")
                    tostr = (String)Application.Current.FindResource("tacticTech");
                else if (tostr == "*Технологическая")
                    tostr = "*" + (String)Application.Current.FindResource("tacticTech");
                else if (tostr == OutputTactic.Lock.ToText())
                    tostr = (String)Application.Current.FindResource("tacticArmBlock");
                else if (tostr == "*" + OutputTactic.UserTune.ToText())
                    tostr = (String)Application.Current.FindResource("tacticUserDefined");
                else if (tostr == "*Не настроена")
                    tostr = (String)Application.Current.FindResource("tacticUserNotConfigured");
                else if (tostr == OutputTactic.Control.ToText())
                    tostr = (String)Application.Current.FindResource("tacticReleControl");
                else if (tostr == OutputTactic.Off.ToText())
                    tostr = (String)Application.Current.FindResource("typOff");
                else if (tostr == "*Тревога")
                    tostr = "*" + (String)Application.Current.FindResource("tacticAlarm");

                return tostr;
            }
            set
            {
                if (value == null)
                    return;

                // The reverse lookup compares against the current resource strings; a value
                // matching none goes to Tactic unchanged, so non-localised items from TacticItems
                // pass through.
                if (value == Application.Current.FindResource("tacticSiren").ToString())
                    Tactic =  OutputTactic.Alarm.ToText();
                else if (value == "*" + Application.Current.FindResource("tacticSiren").ToString())
                    Tactic = "*" + OutputTactic.Alarm.ToText();
                else if (value == Application.Current.FindResource("tacticFault").ToString())
                    Tactic = "Неисправность";
                else if (value == "*" + Application.Current.FindResource("tacticFault").ToString())
                    Tactic = "*Неисправность";
                else if (value == Application.Current.FindResource("tacticGuardState").ToString())
                    Tactic = "Режим охраны";
                else if (value == Application.Current.FindResource("tacticTech").ToString())
                    Tactic = "Технологическая";
                else if (value == "*" + Application.Current.FindResource("tacticTech").ToString())
                    Tactic = "*Технологическая";
                else if (value == Application.Current.FindResource("tacticArmBlock").ToString())
                    Tactic = OutputTactic.Lock.ToText();
                else if (value == Application.Current.FindResource("tacticUserDefined").ToString())
                    Tactic = "*" + OutputTactic.UserTune.ToText();
                else if (value == Application.Current.FindResource("tacticUserNotConfigured").ToString())
                    Tactic = "*Не настроена";
                else if (value == Application.Current.FindResource("tacticReleControl").ToString())
                    Tactic = OutputTactic.Control.ToText();
                else if (value == Application.Current.FindResource("typOff").ToString())
                    Tactic = OutputTactic.Off.ToText();
                else if (value == "*" + Application.Current.FindResource("tacticAlarm").ToString())
                    Tactic = "*Тревога";
                else
                    Tactic = value;
            }
        }
        /// <summary>
        /// Choices for the tactic combo box, localised like TacticLocalized so a selected item can
        /// be written back through its setter. Returns null when no common block is bound and, like
        /// Tactic, needs a model already set.
        /// </summary>
        public List<String> TacticItems
        {
            get
            {
                MirevelDeviceModel model = _model;
                if (model.Typ == MirevelDeviceTyp.Vdu)
                    model = model.DeviceSti;

                // Md extension devices get a fixed list of eleven ToText texts, each of which the
                // Tactic setter resolves on that path.
                if (_isForExtensionDevice && (model.Typ == MirevelDeviceTyp.Md))
                {
                    return new List<String>() {
                            OutputTactic.Alarm.ToText(), OutputTactic.ExWarning.ToText(), OutputTactic.Lamp.ToText(), OutputTactic.Fault.ToText(), OutputTactic.Arm.ToText(), OutputTactic.ExControl.ToText(),
                            OutputTactic.ExTrouble.ToText(), OutputTactic.ExLocker.ToText(), OutputTactic.Tech.ToText(), OutputTactic.Control.ToText(), OutputTactic.Off.ToText()};
                }
                // UpdateTacticItems runs on each present output block before _cbOutput.TacticItems
                // is read below.
                if ((model != null) && (model.Config.BlockOutputs2 != null))
                {
                    model.Config.BlockOutputs2.UpdateTacticItems();
                }
                if ((model != null) && (model.Config.BlockOutputs2Remote != null))
                {
                    model.Config.BlockOutputs2Remote.UpdateTacticItems();
                }
                if (_cbOutput != null)
                {
                    List<String> ret = new List<string>();
                    // Each item goes through the same mapping as the TacticLocalized getter; items
                    // it does not know are added as they are.
                    foreach (String tactic in _cbOutput.TacticItems)
                    {
                        if (tactic == OutputTactic.Alarm.ToText())
                            ret.Add((String)Application.Current.FindResource("tacticSiren"));
                        else if (tactic == "*" + OutputTactic.Alarm.ToText())
                            ret.Add("*" + (String)Application.Current.FindResource("tacticSiren"));
                        else if (tactic == "Неисправность")
                            ret.Add((String)Application.Current.FindResource("tacticFault"));
                        else if (tactic == "*Неисправность")
                            ret.Add("*" + (String)Application.Current.FindResource("tacticFault"));
                        else if (tactic == "Режим охраны")
                            ret.Add((String)Application.Current.FindResource("tacticGuardState"));
                        else if (tactic == "Технологическая")
                            ret.Add((String)Application.Current.FindResource("tacticTech"));
                        else if (tactic == "*Технологическая")
                            ret.Add("*" + (String)Application.Current.FindResource("tacticTech"));
                        else if (tactic == OutputTactic.Lock.ToText())
                            ret.Add((String)Application.Current.FindResource("tacticArmBlock"));
                        else if (tactic == "*" + OutputTactic.UserTune.ToText())
                            ret.Add((String)Application.Current.FindResource("tacticUserDefined"));
                        else if (tactic == "*Не настроена")
                            ret.Add((String)Application.Current.FindResource("tacticUserNotConfigured"));
                        else if (tactic == OutputTactic.Control.ToText())
                            ret.Add((String)Application.Current.FindResource("tacticReleControl"));
                        else if (tactic == OutputTactic.Off.ToText())
                            ret.Add((String)Application.Current.FindResource("typOff"));
                        else if (tactic == "*Тревога")
                            ret.Add("*" + (String)Application.Current.FindResource("tacticAlarm"));
                        else
                            ret.Add(tactic);
                    }
                    return ret;
                }
                return null;
            }
        }
        /// <summary>
        /// For a non-extension output this pairs the model type with the current Tactic text; any
        /// other case gets MirevelDeviceTyp.None with empty text.
        /// </summary>
        public OutAttribInfo OutAttrib
        {
            get
            {
                if ((_model != null) && !_isForExtensionDevice)
                {
                    return new OutAttribInfo(_model.Typ, Tactic);
                }
                return new OutAttribInfo(MirevelDeviceTyp.None, "");
            }
        }
        /// <summary>
        /// Like OutAttrib, but produced only when the Vdu-resolved model has a BlockOutputs2 or
        /// BlockOutputs2Remote block; the descriptor still carries _model.Typ, not the resolved
        /// device's type.
        /// </summary>
        public OutAttribInfo OutAttrib2
        {
            get
            {
                MirevelDeviceModel model = _model;
                if (model.Typ == MirevelDeviceTyp.Vdu)
                    model = model.DeviceSti;

                if (model != null)
                {
                    if ((model.Config.BlockOutputs2 != null) || (model.Config.BlockOutputs2Remote != null))
                    {
                        return new OutAttribInfo(_model.Typ, Tactic);
                    }
                }
                return new OutAttribInfo(MirevelDeviceTyp.None, "");
            }
        }
        /// <summary>
        /// Md extension outputs have no work mode: reads give 0 and writes are dropped.
        /// </summary>
        public byte WorkMode
        {
            get
            {
                if ((_model != null) && _isForExtensionDevice && (_model.Typ == MirevelDeviceTyp.Md))
                    return 0;

                if (_cbOutput != null)
                {
                    return (_cbOutput.WorkMode);
                }
                return 0;
            }
            set
            {
                if ((_model != null) && _isForExtensionDevice && (_model.Typ == MirevelDeviceTyp.Md))
                    return;

                if (_cbOutput != null)
                {
                    _cbOutput.WorkMode = value;
                    // Writes mark the block dirty even when the value is unchanged.
                    _model.OutCommonBlockSetDirty(_idxRemote);
                }
            }
        }
        /// <summary>
        /// Local outputs (_idxRemote below 0) always allow timings. Remote outputs never do on
        /// extension devices, and otherwise only when OutRemoteIsRLC reports true for the index or
        /// the model is a Vdu.
        /// </summary>
        public bool TimingsEnabled {
            get
            {
                if (_idxRemote >= 0)
                {
                    if (_isForExtensionDevice)
                        return false;
                    MirevelDeviceModel model = _model;
                    if ((model != null) && !model.OutRemoteIsRLC(_idxRemote) && (model.Typ != MirevelDeviceTyp.Vdu))
                        return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Check order: Md extension hides; tactics without timed behaviour hide; Control shows
        /// only on the listed device types; any other tactic shows, except ExWarning on a further
        /// list of types.
        /// </summary>
        public System.Windows.Visibility TimingsVisible
        {
            get
            {
                if ((_model != null) && _isForExtensionDevice && (_model.Typ == MirevelDeviceTyp.Md))
                    return System.Windows.Visibility.Hidden;

                string tactic = Tactic;
                // Tactics that never use timing; the guard-state tactic is matched by its Cyrillic
                // label because that is what Tactic returns under BlockOutputs2.
                if (
                (tactic == OutputTactic.Off.ToText()) ||
                (tactic == "Режим охраны") ||
                (tactic == OutputTactic.Temperature.ToText()) ||
                (tactic == OutputTactic.Termostat.ToText()) ||
                (tactic == OutputTactic.ExLocation.ToText()) ||
                (tactic == OutputTactic.Lock.ToText())
                    )
                {
                    return System.Windows.Visibility.Hidden;
                } else if (tactic == OutputTactic.Control.ToText())
                {
                    // Version gates differ per type: Reo500 hides below 1.4.2, Ar08 below 1.2.1,
                    // Ia08 below 1.1.1 and LanIa08Fw below 1.1.2, each only when the version is
                    // known, so an unknown version shows the controls. The empty branches fall
                    // through to the Hidden return after the chain. Vr32 is compared through an
                    // int cast of Typ.
                    if ((_model != null) && (_model.Typ == MirevelDeviceTyp.Reo500))
                    {
                        // if oldest sti08 with Relay control not supported, just work in pulse mode
                        // and hide time settings for RND outputs
                        if (_model.Config.BlockSti.IsVerKnown() && _model.Config.BlockSti.IsVerBelow(1, 4, 2))
                        {
                        }
                        else
                        {
                            return System.Windows.Visibility.Visible;
                        }
                    }
                    else if ((_model != null) && (unchecked((int)_model.Typ) == (int)MirevelDeviceTyp.Vr32))
                    {
                        return System.Windows.Visibility.Visible;
                    }
                    else if ((_model != null) && (_model.Typ == MirevelDeviceTyp.MtInd1Do))
                    {
                        return System.Windows.Visibility.Visible;
                    }
                    else if ((_model != null) && (_model.Typ == MirevelDeviceTyp.Rbz610L))
                    {
                        return System.Windows.Visibility.Visible;
                    }
                    else if ((_model != null) && (_model.Typ == MirevelDeviceTyp.Bp01))
                    {
                        return System.Windows.Visibility.Visible;
                    }
                    else if ((_model != null) && (_model.Typ == MirevelDeviceTyp.Rsr01))
                    {
                        return System.Windows.Visibility.Visible;
                    }
                    else if ((_model != null) && (_model.Typ == MirevelDeviceTyp.Ar08))
                    {
                        // if oldest sti08 with Relay control not supported, just work in pulse mode
                        // and hide time settings for RM06 outputs
                        if ((_model != null) && _model.Config.BlockSti.IsVerKnown() && 
                            _model.Config.BlockSti.IsVerBelow(1, 2, 1))
                        {
                        }
                        else
                        {
                            return System.Windows.Visibility.Visible;
                        }
                    }
                    else if ((_model != null) && (_model.Typ == MirevelDeviceTyp.LanIa08))
                    {
                        return System.Windows.Visibility.Visible;
                    }
                    else if ((_model != null) && (_model.Typ == MirevelDeviceTyp.Ia08))
                    {
                        // if oldest sti08 with Relay control not supported, just work in pulse mode
                        // and hide time settings for RM06 outputs
                        if ((_model != null) && _model.Config.BlockSti.IsVerKnown() && 
                            _model.Config.BlockSti.IsVerBelow(1, 1, 1))
                        {
                        }
                        else
                        {
                            return System.Windows.Visibility.Visible;
                        }
                    }
                    else if ((_model != null) && (_model.Typ == MirevelDeviceTyp.LanIa08Fw))
                    {
                        // if oldest sti08 with Relay control not supported, just work in pulse mode
                        // and hide time settings for RM06 outputs
                        if ((_model != null) && _model.Config.BlockSti.IsVerKnown() &&
                            _model.Config.BlockSti.IsVerBelow(1, 1, 2))
                        {
                        }
                        else
                        {
                            return System.Windows.Visibility.Visible;
                        }
                    }
                    else if ((_model != null) && (_model.Typ == MirevelDeviceTyp.MtInd1Di))
                    {
                        return System.Windows.Visibility.Visible;
                    }
                    else if ((_model != null) && (_model.Typ == MirevelDeviceTyp.Rbz610LAir))
                    {
                        return System.Windows.Visibility.Visible;
                    }
                    else if ((_model != null) && (_model.Typ == MirevelDeviceTyp.Tz))
                    {
                        return System.Windows.Visibility.Visible;
                    }
                    else if ((_model != null) && (_model.Typ == MirevelDeviceTyp.Tel14Rel))
                    {
                        return System.Windows.Visibility.Visible;
                    }
                    else if ((_model != null) && (_model.Typ == MirevelDeviceTyp.Mdar01))
                    {
                        return System.Windows.Visibility.Visible;
                    }
                    else if ((_model != null) && (_model.Typ == MirevelDeviceTyp.Iar08))
                    {
                        return System.Windows.Visibility.Visible;
                    }
                    else if ((_model != null) && (_model.Typ == MirevelDeviceTyp.Ar06))
                    {
                        return System.Windows.Visibility.Visible;
                    }
                    else if ((_model != null) && (_model.Typ == MirevelDeviceTyp.ArHal08))
                    {
                        return System.Windows.Visibility.Visible;
                    }
                    else if ((_model != null) && (_model.Typ == MirevelDeviceTyp.Vdu))
                    {
                        return System.Windows.Visibility.Visible;
                    }
                    // Control on any unlisted device type hides timings.
                    return System.Windows.Visibility.Hidden;
                }
                else
                {
                    if (_model != null)
                    {
                        // LanSig04 is matched as its plain value and with 0x10000 or 0x20000 ORed
                        // in, compared as ints; for these types ExWarning hides timings, while
                        // other tactics fall through to Visible.
                        if ((_model.Typ == MirevelDeviceTyp.LanIa08Fw) || (_model.Typ == MirevelDeviceTyp.MtInd1Di) ||
                            (_model.Typ == MirevelDeviceTyp.Rbz610LAir) || (_model.Typ == MirevelDeviceTyp.Tz) ||
                            (_model.Typ == MirevelDeviceTyp.Tel14Rel) || (_model.Typ == MirevelDeviceTyp.Mdar01) ||
                            (_model.Typ == MirevelDeviceTyp.LanSig04) ||
                            (unchecked((int)_model.Typ) == ((int)MirevelDeviceTyp.LanSig04 | 0x10000)) ||
                            (unchecked((int)_model.Typ) == ((int)MirevelDeviceTyp.LanSig04 | 0x20000)))
                        {
                            if (tactic == OutputTactic.ExWarning.ToText())
                                return System.Windows.Visibility.Hidden;
                        }
                    }
                }
                return System.Windows.Visibility.Visible;
            }
        }
        /// <summary>
        /// Visible only for a user-tuned output, detected by the Tactic text being '*' followed by
        /// the template name for its DeviceBlockOutput2, the string the Tactic getter builds for
        /// UserTune. Needs a model set.
        /// </summary>
        public System.Windows.Visibility ReactSettingsVisible
        {
            get
            {
                if ((_model != null) && _isForExtensionDevice && (_model.Typ == MirevelDeviceTyp.Md))
                    return System.Windows.Visibility.Hidden;

                MirevelDeviceModel model = _model;
                if (model.Typ == MirevelDeviceTyp.Vdu)
                    model = model.DeviceSti;

                if (model != null)
                {
                    if ((model.Config.BlockOutputs2 != null) || (model.Config.BlockOutputs2Remote != null))
                    {
                        DeviceBlockOutput2 blk = _model.DeviceBlockOutput2Get(_idx);
                        if ((blk != null) && (Tactic == "*" + ThisAppOutUserTactics.GetTemplateNameBySettings(_model.Typ, blk)))
                        {
                            return System.Windows.Visibility.Visible;
                        }
                    }
                }
                return System.Windows.Visibility.Hidden;
            }
        }
        /// <summary>
        /// Duration choices in the same order as the switch in DurationSelectedItem: 21 fixed
        /// entries from 'always' up to three hours, plus blink except on Sti1Pa and Sti1PaAir.
        /// Empty when no model is bound.
        /// </summary>
        public List<String> DurationItems {
            get
            {
                List<String> ret = new List<String>();
                if (_model == null)
                    return ret;
                ret.Add(Application.Current.FindResource("comboAlways").ToString());
                ret.Add(Application.Current.FindResource("comboSeconds2").ToString());
                ret.Add(Application.Current.FindResource("comboSeconds3").ToString());
                ret.Add(Application.Current.FindResource("comboSeconds5").ToString());
                ret.Add(Application.Current.FindResource("comboSeconds7").ToString());
                ret.Add(Application.Current.FindResource("comboSeconds10").ToString());
                ret.Add(Application.Current.FindResource("comboSeconds15").ToString());
                ret.Add(Application.Current.FindResource("comboSeconds20").ToString());
                ret.Add(Application.Current.FindResource("comboSeconds30").ToString());
                ret.Add(Application.Current.FindResource("comboMinute").ToString());
                ret.Add(Application.Current.FindResource("comboMinutes2").ToString());
                ret.Add(Application.Current.FindResource("comboMinutes3").ToString());
                ret.Add(Application.Current.FindResource("comboMinutes5").ToString());
                ret.Add(Application.Current.FindResource("comboMinutes7").ToString());
                ret.Add(Application.Current.FindResource("comboMinutes10").ToString());
                ret.Add(Application.Current.FindResource("comboMinutes15").ToString());
                ret.Add(Application.Current.FindResource("comboMinutes20").ToString());
                ret.Add(Application.Current.FindResource("comboMinutes30").ToString());
                ret.Add(Application.Current.FindResource("comboHour").ToString());
                ret.Add(Application.Current.FindResource("comboHours2").ToString());
                ret.Add(Application.Current.FindResource("comboHours3").ToString());
                if ((_model.Typ != MirevelDeviceTyp.Sti1Pa) && (_model.Typ != MirevelDeviceTyp.Sti1PaAir))
                {
                    ret.Add(Application.Current.FindResource("comboBlink").ToString());
                }

                return ret;
            }
        }
        /// <summary>
        /// Converts the stored delay in seconds to and from its combo text; for example 120 maps to
        /// comboMinutes2 and 0xFFFFFFFE to comboBlink.
        /// </summary>
        public string DurationSelectedItem
        {
            get
            {
                uint r = 0;
                if ((_model != null) && _isForExtensionDevice && (_model.Typ == MirevelDeviceTyp.Md))
                {
                    r = _model.Config.BlockDvn.Talralia.Sensors[SENSOR_OUT_ATTR_BASE_IDX + _idx].TimeLinkSens;
                    // The Md sensor entry keeps the delay in 16 bits, so its blink value 0xFFFE is
                    // widened to the 32-bit 0xFFFFFFFE that the switch uses.
                    if (r == 0xFFFE)
                        r = 0xFFFFFFFE;
                }
                else if (_cbOutput != null)
                {
                    r = _cbOutput.DelaySec;
                }
                switch (r)
                {
                    case 0: return Application.Current.FindResource("comboAlways").ToString();
                    case 2: return Application.Current.FindResource("comboSeconds2").ToString();
                    case 3: return Application.Current.FindResource("comboSeconds3").ToString();
                    case 5: return Application.Current.FindResource("comboSeconds5").ToString();
                    case 7: return Application.Current.FindResource("comboSeconds7").ToString();
                    case 10: return Application.Current.FindResource("comboSeconds10").ToString();
                    case 15: return Application.Current.FindResource("comboSeconds15").ToString();
                    case 20: return Application.Current.FindResource("comboSeconds20").ToString();
                    case 30: return Application.Current.FindResource("comboSeconds30").ToString();
                    case 60: return Application.Current.FindResource("comboMinute").ToString();
                    case 120: return Application.Current.FindResource("comboMinutes2").ToString();
                    case 180: return Application.Current.FindResource("comboMinutes3").ToString();
                    case 300: return Application.Current.FindResource("comboMinutes5").ToString();
                    case 420: return Application.Current.FindResource("comboMinutes7").ToString();
                    case 600: return Application.Current.FindResource("comboMinutes10").ToString();
                    case 900: return Application.Current.FindResource("comboMinutes15").ToString();
                    case 1200: return Application.Current.FindResource("comboMinutes20").ToString();
                    case 1800: return Application.Current.FindResource("comboMinutes30").ToString();
                    case 3600: return Application.Current.FindResource("comboHour").ToString();
                    case 7200: return Application.Current.FindResource("comboHours2").ToString();
                    case 10800: return Application.Current.FindResource("comboHours3").ToString();
                    case 0xFFFFFFFE: return Application.Current.FindResource("comboBlink").ToString();
                }
                // A delay with no matching entry, such as 4 seconds, is shown as 'always'.
                return Application.Current.FindResource("comboAlways").ToString();
            }
            set
            {
                if ((value == null) || (_model == null))
                    return;

                // Unrecognised text falls back to 0, the 'always' delay.
                uint newDelay = 0;
                if (value == Application.Current.FindResource("comboAlways").ToString()) newDelay = 0;
                else if (value == Application.Current.FindResource("comboSeconds2").ToString()) newDelay = 2;
                else if (value == Application.Current.FindResource("comboSeconds3").ToString()) newDelay = 3;
                else if (value == Application.Current.FindResource("comboSeconds5").ToString()) newDelay = 5;
                else if (value == Application.Current.FindResource("comboSeconds7").ToString()) newDelay = 7;
                else if (value == Application.Current.FindResource("comboSeconds10").ToString()) newDelay = 10;
                else if (value == Application.Current.FindResource("comboSeconds15").ToString()) newDelay = 15;
                else if (value == Application.Current.FindResource("comboSeconds20").ToString()) newDelay = 20;
                else if (value == Application.Current.FindResource("comboSeconds30").ToString()) newDelay = 30;
                else if (value == Application.Current.FindResource("comboMinute").ToString()) newDelay = 60;
                else if (value == Application.Current.FindResource("comboMinutes2").ToString()) newDelay = 120;
                else if (value == Application.Current.FindResource("comboMinutes3").ToString()) newDelay = 180;
                else if (value == Application.Current.FindResource("comboMinutes5").ToString()) newDelay = 300;
                else if (value == Application.Current.FindResource("comboMinutes7").ToString()) newDelay = 420;
                else if (value == Application.Current.FindResource("comboMinutes10").ToString()) newDelay = 600;
                else if (value == Application.Current.FindResource("comboMinutes15").ToString()) newDelay = 900;
                else if (value == Application.Current.FindResource("comboMinutes20").ToString()) newDelay = 1200;
                else if (value == Application.Current.FindResource("comboMinutes30").ToString()) newDelay = 1800;
                else if (value == Application.Current.FindResource("comboHour").ToString()) newDelay = 3600;
                else if (value == Application.Current.FindResource("comboHours2").ToString()) newDelay = 7200;
                else if (value == Application.Current.FindResource("comboHours3").ToString()) newDelay = 10800;
                else if (value == Application.Current.FindResource("comboBlink").ToString()) newDelay = 0xFFFFFFFE;
                else newDelay = 0;

                if ((_model != null) && _isForExtensionDevice && (_model.Typ == MirevelDeviceTyp.Md))
                {
                    // The ushort cast truncates 0xFFFFFFFE to 0xFFFE, which the getter widens
                    // back; the write and the dirty flag happen only on change.
                    if (_model.Config.BlockDvn.Talralia.Sensors[SENSOR_OUT_ATTR_BASE_IDX + _idx].TimeLinkSens != (ushort)newDelay)
                    {
                        _model.Config.BlockDvn.Talralia.Sensors[SENSOR_OUT_ATTR_BASE_IDX + _idx].TimeLinkSens = (ushort)newDelay;
                        _model.Config.BlockDvn.IsDirty = true;
                    }
                }
                else if (_cbOutput != null)
                {
                    // The common-block path writes and marks dirty on every call.
                    _cbOutput.DelaySec = newDelay;
                    _model.OutCommonBlockSetDirty(_idxRemote);
                }
            }
        }
        public System.Windows.Visibility DurationVisible
        {
            get
            {
                // Md extension outputs with _idx 3 or more never show a duration.
                if ((_model != null) && _isForExtensionDevice && (_model.Typ == MirevelDeviceTyp.Md) && (_idx >= 3))
                    return System.Windows.Visibility.Hidden;

                string tactic = Tactic;
                // Visible only when Tactic equals one of these eight ToText texts.
                if ((tactic == OutputTactic.Alarm.ToText()) ||
                    (tactic == OutputTactic.ExWarning.ToText()) ||
                    (tactic == OutputTactic.ExControl.ToText()) ||
                    (tactic == OutputTactic.ExTrouble.ToText()) ||
                    (tactic == OutputTactic.Lamp.ToText()) ||
                    (tactic == OutputTactic.ExLocker.ToText()) ||
                    (tactic == OutputTactic.Tech.ToText()) ||
                    (tactic == OutputTactic.ExOk.ToText()))
                {
                    return System.Windows.Visibility.Visible;
                }
                return System.Windows.Visibility.Hidden;
            }
        }
        /// <summary>
        /// Control, ControlShort, ControlWhenActive, RestartOnNewEvent and PlayTillTheEnd share one
        /// pattern: any non-zero byte reads as true, writes store 1 or 0 and always mark the common
        /// block dirty; without a common block reads give false and writes do nothing.
        /// </summary>
        public bool Control
        {
            get
            {
                if (_cbOutput != null)
                {
                    if (_cbOutput.Control != 0) return true;
                    return false;
                }
                return false;
            }
            set
            {
                if (_cbOutput != null)
                {
                    _cbOutput.Control = value ? (byte)1 : (byte)0;
                    _model.OutCommonBlockSetDirty(_idxRemote);
                }
            }
        }
        /// <summary>
        /// The block decides visibility; with no common block the control collapses.
        /// </summary>
        public System.Windows.Visibility ControlVisible
        {
            get
            {
                if (_cbOutput != null)
                {
                    return _cbOutput.ControlVisible;
                }
                return System.Windows.Visibility.Collapsed;
            }
        }
        public bool ControlShort
        {
            get
            {
                if (_cbOutput != null)
                {
                    if (_cbOutput.ControlShort != 0) return true;
                    return false;
                }
                return false;
            }
            set
            {
                if (_cbOutput != null)
                {
                    _cbOutput.ControlShort = value ? (byte)1 : (byte)0;
                    _model.OutCommonBlockSetDirty(_idxRemote);
                }
            }
        }
        public System.Windows.Visibility ControlShortVisible
        {
            get
            {
                if (_cbOutput != null)
                {
                    return _cbOutput.ControlShortVisible;
                }
                return System.Windows.Visibility.Collapsed;
            }
        }
        public bool ControlWhenActive
        {
            get
            {
                if (_cbOutput != null)
                {
                    if (_cbOutput.ControlWhenActive != 0) return true;
                    return false;
                }
                return false;
            }
            set
            {
                if (_cbOutput != null)
                {
                    _cbOutput.ControlWhenActive = value ? (byte)1 : (byte)0;
                    _model.OutCommonBlockSetDirty(_idxRemote);
                }
            }
        }
        public System.Windows.Visibility ControlWhenActiveVisible
        {
            get
            {
                if (_cbOutput != null)
                {
                    return _cbOutput.ControlWhenActiveVisible;
                }
                return System.Windows.Visibility.Collapsed;
            }
        }
        public bool RestartOnNewEvent
        {
            get
            {
                if (_cbOutput != null)
                {
                    if (_cbOutput.RestartOnNewEvent != 0) return true;
                    return false;
                }
                return false;
            }
            set
            {
                if (_cbOutput != null)
                {
                    _cbOutput.RestartOnNewEvent = value ? (byte)1 : (byte)0;
                    _model.OutCommonBlockSetDirty(_idxRemote);
                }
            }
        }
        /// <summary>
        /// Starts from the block's own visibility but always collapses for the Control, Arm, Off
        /// and Termostat tactics.
        /// </summary>
        public System.Windows.Visibility RestartOnNewEventVisible
        {
            get
            {
                if (_cbOutput == null)
                    return System.Windows.Visibility.Collapsed;

                System.Windows.Visibility v = _cbOutput.RestartOnNewEventVisible;
                if ((_cbOutput.Tactic == OutputTactic.Control) ||
                    (_cbOutput.Tactic == OutputTactic.Arm) ||
                    (_cbOutput.Tactic == OutputTactic.Off) ||
                    (_cbOutput.Tactic == OutputTactic.Termostat))
                {
                    return System.Windows.Visibility.Collapsed;
                }
                return v;
            }
        }
        public bool PlayTillTheEnd
        {
            get
            {
                if (_cbOutput != null)
                {
                    if (_cbOutput.PlayTillTheEnd != 0) return true;
                    return false;
                }
                return false;
            }
            set
            {
                if (_cbOutput != null)
                {
                    _cbOutput.PlayTillTheEnd = value ? (byte)1 : (byte)0;
                    _model.OutCommonBlockSetDirty(_idxRemote);
                }
            }
        }
        /// <summary>
        /// On an Md extension device the flag is the Desc byte of the output's sensor entry, any
        /// non-zero value meaning inverted; elsewhere it is the common block's Invert byte.
        /// </summary>
        public bool Invert
        {
            get
            {
                if ((_model != null) && _isForExtensionDevice && (_model.Typ == MirevelDeviceTyp.Md))
                {
                    return _model.Config.BlockDvn.Talralia.Sensors[SENSOR_OUT_ATTR_BASE_IDX + _idx].Desc != 0;
                }
                else if (_cbOutput != null)
                {
                    if (_cbOutput.Invert != 0) return true;
                    return false;
                }
                return false;
            }
            set
            {
                if ((_model != null) && _isForExtensionDevice && (_model.Typ == MirevelDeviceTyp.Md))
                {
                    // Written only on change, so BlockDvn is not marked dirty when the value stays
                    // the same.
                    if (_model.Config.BlockDvn.Talralia.Sensors[SENSOR_OUT_ATTR_BASE_IDX + _idx].Desc != (byte)(value == true ? 1 : 0))
                    {
                        _model.Config.BlockDvn.Talralia.Sensors[SENSOR_OUT_ATTR_BASE_IDX + _idx].Desc = (byte)(value == true ? 1 : 0);
                        _model.Config.BlockDvn.IsDirty = true;
                    }

                }
                else if (_cbOutput != null)
                {
                    _cbOutput.Invert = value ? (byte)1 : (byte)0;
                    _model.OutCommonBlockSetDirty(_idxRemote);
                }
            }
        }
        /// <summary>
        /// Always shown for Md extension outputs; otherwise collapsed when unbound or when the
        /// tactic is Off, and left to the block in all other cases.
        /// </summary>
        public System.Windows.Visibility InvertVisible
        {
            get
            {
                if ((_model != null) && _isForExtensionDevice && (_model.Typ == MirevelDeviceTyp.Md))
                    return System.Windows.Visibility.Visible;

                if (_cbOutput == null)
                    return System.Windows.Visibility.Collapsed;
                if (_cbOutput.Tactic == OutputTactic.Off)
                    return System.Windows.Visibility.Collapsed;
                return (_cbOutput.InvertVisible);
            }
        }
        /// <summary>
        /// Constant true; it is still raised on tactic changes and in ApplyViewModel.
        /// </summary>
        public bool InvertEnabled {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Checkbox nodes rebuilt by ApplyViewModel from the partition masks and read back by
        /// OnRazdelSelectionChanged.
        /// </summary>
        public ComboWithCheckboxesNodeList RazdelItems { get; set; }
        /// <summary>
        /// Disabled only for a Lock-tactic output on a non-extension device whose Vdu-resolved
        /// model has a BlockOutputs2 or BlockOutputs2Remote block.
        /// </summary>
        public bool IsRazdelItemsEnabled{
            get
            {
                if (_model != null)
                {
                    MirevelDeviceModel model = _model;
                    if (model.Typ == MirevelDeviceTyp.Vdu)
                        model = model.DeviceSti;
                    CommonBlockOutput cbOutput = _cbOutput;
                    if (!_isForExtensionDevice && (model != null))
                    {
                        if ((model.Config.BlockOutputs2 != null) || (model.Config.BlockOutputs2Remote != null))
                        {
                            if ((cbOutput != null) && (cbOutput.Tactic == OutputTactic.Lock))
                                return false;
                        }
                    }
                }
                return true;
            }
        }
        /// <summary>
        /// Collapsed without a common block or for the Termostat tactic.
        /// </summary>
        public System.Windows.Visibility IsRazdelItemsVisible
        {
            get
            {
                if (_cbOutput == null)
                    return System.Windows.Visibility.Collapsed;
                if (_cbOutput.Tactic == OutputTactic.Termostat)
                    return System.Windows.Visibility.Collapsed;
                return (System.Windows.Visibility.Visible);
            }
        }
        /// <summary>
        /// Temperature settings show only for the Temperature and Termostat tactics and never on Md
        /// extension outputs.
        /// </summary>
        public System.Windows.Visibility IsTermoVisible
        {
            get
            {
                if ((_model != null) && _isForExtensionDevice && (_model.Typ == MirevelDeviceTyp.Md))
                    return System.Windows.Visibility.Collapsed;

                if (_cbOutput != null)
                {
                    if ((_cbOutput.Tactic != OutputTactic.Temperature) && (_cbOutput.Tactic != OutputTactic.Termostat))
                        return System.Windows.Visibility.Collapsed;
                    return (System.Windows.Visibility.Visible);
                }
                return System.Windows.Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Lists the temperature sensor slots 0 to 31 whose ID is non-empty, slot 0 appearing as
        /// '*'. For example, IDs in slots 0 and 3 give ['*', '3'].
        /// </summary>
        public List<String> TermoItems
        {
            get
            {
                List<String> ret = new List<String>();
                if (_model == null)
                    return ret;

                if ((_model != null) && _isForExtensionDevice && (_model.Typ == MirevelDeviceTyp.Md))
                    return ret;

                for (int i = 0; i < 32; i++)
                {
                    if (_model.TemperatureSensorGetID(i) != "")
                    {
                        if (i == 0)
                        {
                            ret.Add("*");
                        }
                        else
                        {
                            ret.Add(i.ToString());
                        }
                    }
                }
                return ret;
            }
        }
        /// <summary>
        /// Maps the common block's sensor reference to a TermoItems entry and back. With
        /// IsTelemExSupported the reference is a group plus extended channel (TermoGid,
        /// TermoIndexEx), with TermoIndex also kept on extension devices; otherwise it is
        /// TermoIndex offset by a per-type base.
        /// </summary>
        public string TermoSelectedItem
        {
            get
            {
                if ((_model != null) && _isForExtensionDevice && (_model.Typ == MirevelDeviceTyp.Md))
                    return "";

                if ((_cbOutput != null) && (_model != null))
                {
                    if (_cbOutput.IsTelemExSupported)
                    {
                        if (_isForExtensionDevice)
                        {
                            if (_cbOutput.TermoIndex == 0)
                                return "*";
                            return _cbOutput.TermoIndex.ToString();
                        }
                        else
                        {
                            if (_model.Config.BlockTelemEx != null)
                            {
                                // Searches the 32 telemetry channels for one matching both the
                                // stored group and extended channel; a TermoGid of 0 never
                                // matches, so an unset reference shows as an empty selection.
                                for (int i = 0; i < 32; i++)
                                {
                                    if ((_cbOutput.TermoGid != 0) &&
                                        (_model.Config.BlockTelemEx.TelemChannels[i].IndexGroup == _cbOutput.TermoGid) &&
                                        (_model.Config.BlockTelemEx.TelemChannels[i].IndexChannelEx == _cbOutput.TermoIndexEx))
                                    {
                                        if (i == 0)
                                            return "*";
                                        return i.ToString();
                                    }
                                }
                            }
                            return "";
                        }
                    }
                    else
                    {
                        // For the listed device types stored indices start at 1 instead of 0. With
                        // base 1, TermoIndex 0 gives '', 1 gives '*' and 4 gives '3'.
                        UInt32 base_idx = 0;
                        if ((_model != null) && ((_model.Typ == MirevelDeviceTyp.LanIa08Fw) ||
                            (_model.Typ == MirevelDeviceTyp.MtInd1Di) ||
                            (_model.Typ == MirevelDeviceTyp.Rbz610LAir) ||
                            (_model.Typ == MirevelDeviceTyp.Tz) ||
                            (_model.Typ == MirevelDeviceTyp.Tel14Rel) ||
                            (_model.Typ == MirevelDeviceTyp.Mdar01)
                            ))
                        {
                            base_idx = 1;
                        }
                        if (_cbOutput.TermoIndex < base_idx)
                            return "";
                        if (_cbOutput.TermoIndex == base_idx)
                            return "*";
                        // Cannot wrap below zero, because indices under the base returned earlier.
                        UInt32 v = _cbOutput.TermoIndex - base_idx;
                        return v.ToString();
                    }
                }
                return "";
            }
            set
            {
                if ((_model != null) && _isForExtensionDevice && (_model.Typ == MirevelDeviceTyp.Md))
                    return;

                // Null or empty text is ignored; '*' selects slot 0 and other text is parsed as a
                // decimal number.
                if ((_cbOutput != null) && (_model != null) && (value != null) && (value != ""))
                {
                    UInt32 ix = 0;
                    if (value != "*")
                        ix = ExtensionString.ToUInt32Ex(value, 10);
                    if (_cbOutput.IsTelemExSupported)
                    {
                        if ((_model.Config.BlockTelemEx != null) && (ix < 32))
                        {
                            // Copies the group and extended channel of the chosen telemetry slot;
                            // a slot of 32 or more is skipped.
                            _cbOutput.TermoGid = _model.Config.BlockTelemEx.TelemChannels[ix].IndexGroup;
                            _cbOutput.TermoIndexEx = _model.Config.BlockTelemEx.TelemChannels[ix].IndexChannelEx;
                        }
                        // Extension devices also keep the plain slot number, which their getter
                        // path reads back.
                        if (_isForExtensionDevice)
                        {
                            _cbOutput.TermoIndex = ix;
                        }
                    }
                    else
                    {
                        // Slots of 32 or more leave TermoIndex unchanged.
                        if (ix < 32)
                        {
                            UInt32 base_idx = 0;
                            if ((_model != null) && ((_model.Typ == MirevelDeviceTyp.LanIa08Fw) ||
                                (_model.Typ == MirevelDeviceTyp.MtInd1Di) ||
                                (_model.Typ == MirevelDeviceTyp.Rbz610LAir) ||
                                (_model.Typ == MirevelDeviceTyp.Tz) ||
                                (_model.Typ == MirevelDeviceTyp.Tel14Rel) ||
                                (_model.Typ == MirevelDeviceTyp.Mdar01)
                                ))
                            {
                                base_idx = 1;
                            }
                            // Adds the per-type base so the getter's subtraction restores the
                            // slot: on LanIa08Fw '*' stores 1 and '3' stores 4.
                            _cbOutput.TermoIndex = ix + base_idx;
                        }
                    }
                    // Marks dirty for any non-empty value, whether or not a field was written
                    // above.
                    _model.OutCommonBlockSetDirty(_idxRemote);
                }
            }
        }
        public string TermoMeasureTT
        {
            get
            {
                // The null-conditional turns a null resource value into a null tooltip.
                return Application.Current.FindResource("termoSensorTT")?.ToString();
            }
        }
        /// <summary>
        /// TermoMin and TermoMax copy raw Int16 values to and from the block with no scaling or
        /// range check; unlike TermoTarget they are not divided by 100.
        /// </summary>
        public Int16 TermoMin {
            get
            {
                if (_cbOutput != null)
                {
                    return (_cbOutput.TermoMin);
                }
                return 0;
            }
            set
            {
                if (_cbOutput != null)
                {
                    _cbOutput.TermoMin = value;
                    _model.OutCommonBlockSetDirty(_idxRemote);
                }
            }
        }
        public Int16 TermoMax {
            get
            {
                if (_cbOutput != null)
                {
                    return (_cbOutput.TermoMax);
                }
                return 0;
            }
            set
            {
                if (_cbOutput != null)
                {
                    _cbOutput.TermoMax = value;
                    _model.OutCommonBlockSetDirty(_idxRemote);
                }
            }
        }
        /// <summary>
        /// Stored in hundredths: a block value of 2150 reads as 21.5, and writing 21.567 stores
        /// 2156 because the Int16 cast truncates.
        /// </summary>
        public float TermoTarget {
            get
            {
                if (_cbOutput != null)
                {
                    return (_cbOutput.TermoTarget) / 100.0f;
                }
                return 0.0f;
            }
            set
            {
                if (_cbOutput != null)
                {
                    _cbOutput.TermoTarget = (Int16)(value * 100.0f);
                    _model.OutCommonBlockSetDirty(_idxRemote);
                }
            }
        }
        /// <summary>
        /// Also in hundredths, but stored as an unsigned magnitude: writing -0.5 or 0.5 both store
        /// 50.
        /// </summary>
        public float TermoGister {
            get
            {
                if (_cbOutput != null)
                {
                    return (_cbOutput.TermoGister) / 100.0f;
                }
                return 0.0f;
            }
            set
            {
                if (_cbOutput != null)
                {
                    _cbOutput.TermoGister = (UInt16)(Math.Abs(value * 100.0f));
                    _model.OutCommonBlockSetDirty(_idxRemote);
                }
            }
        }
        /// <summary>
        /// Combo index for the thermostat purpose: 1 when TermoIsCool is set, 0 otherwise, and -1
        /// with no common block. Any written value other than 1 clears TermoIsCool.
        /// </summary>
        public int TermoPurposeIdx
        {
            get
            {
                if (_cbOutput != null)
                {
                    return (_cbOutput.TermoIsCool ? 1 : 0);
                }
                return -1;
            }
            set
            {
                if (_cbOutput != null)
                {
                    _cbOutput.TermoIsCool = ((value == 1) ? 1 : 0) != 0;
                    _model.OutCommonBlockSetDirty(_idxRemote);
                }
            }
        }

        /// <summary>
        /// The control button shows only when the stored tactic is Control, read from the sensor
        /// Info byte on Md extension devices and from the common block elsewhere.
        /// </summary>
        public System.Windows.Visibility IsControlBtnVisible
        {
            get
            {
                if ((_model != null) && _isForExtensionDevice && (_model.Typ == MirevelDeviceTyp.Md))
                {
                    if (_model.Config.BlockDvn.Talralia.Sensors[SENSOR_OUT_ATTR_BASE_IDX + _idx].Info != (byte)OutputTactic.Control)
                    {
                        return System.Windows.Visibility.Collapsed;
                    }
                    return System.Windows.Visibility.Visible;
                }
                else if (_cbOutput != null)
                {
                    if (_cbOutput.Tactic != OutputTactic.Control)
                    {
                        return System.Windows.Visibility.Collapsed;
                    }
                    return System.Windows.Visibility.Visible;
                }
                return System.Windows.Visibility.Collapsed;
            }
        }
        /// <summary>
        /// The siren and tech flags below share one pattern: act only on a real change, store it,
        /// push the same value to the group through the host when Shift or Ctrl is held, then
        /// notify and mark the block dirty. Because the Tactic setter assigns these properties, a
        /// modifier held while picking a tactic also takes the group path.
        /// </summary>
        public bool OutSoundExitVal {
            get
            {
                if (_cbOutput != null)
                    return (_cbOutput.IsOutSirenOnExit);
                return false;
            }
            set
            {
                if (_cbOutput == null)
                    return;
                if (_cbOutput.IsOutSirenOnExit != value)
                {
                    _cbOutput.IsOutSirenOnExit = value;
                    // Reads the live keyboard state through WinForms Control.ModifierKeys, so the
                    // outcome depends on the keys held at the moment of assignment.
                    if ((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Shift) == System.Windows.Forms.Keys.Shift ||
                        (System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Control) == System.Windows.Forms.Keys.Control)
                        _hostObj.OutAttribSetGroup(SolteRex.MirevelOutAttrib.OutSoundExit, _idx, value);
                    OnPropertyChanged("OutSoundExitVal");
                    _model.OutCommonBlockSetDirty(_idxRemote);
                }
            }
        }
        public bool OutSoundEnterVal {
            get
            {
                if (_cbOutput != null)
                    return (_cbOutput.IsOutSirenOnEntrance);
                return false;
            }
            set
            {
                if (_cbOutput == null)
                    return;
                if (_cbOutput.IsOutSirenOnEntrance != value)
                {
                    _cbOutput.IsOutSirenOnEntrance = value;
                    if ((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Shift) == System.Windows.Forms.Keys.Shift ||
                        (System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Control) == System.Windows.Forms.Keys.Control)
                        _hostObj.OutAttribSetGroup(SolteRex.MirevelOutAttrib.OutSoundEnter, _idx, value);
                    OnPropertyChanged("OutSoundEnterVal");
                    _model.OutCommonBlockSetDirty(_idxRemote);
                }
            }
        }
        public bool SirenGuardVal
        {
            get
            {
                if (_cbOutput != null)
                    return (_cbOutput.IsSirenGuard);
                return false;
            }
            set
            {
                if (_cbOutput == null)
                    return;
                if (_cbOutput.IsSirenGuard != value)
                {
                    _cbOutput.IsSirenGuard = value;
                    if ((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Shift) == System.Windows.Forms.Keys.Shift ||
                        (System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Control) == System.Windows.Forms.Keys.Control)
                        _hostObj.OutAttribSetGroup(SolteRex.MirevelOutAttrib.SirenGuard, _idx, value);
                    OnPropertyChanged("SirenGuardVal");
                    _model.OutCommonBlockSetDirty(_idxRemote);
                }
            }
        }
        public bool SirenFireVal
        {
            get
            {
                if (_cbOutput != null)
                    return (_cbOutput.IsSirenFire);
                return false;
            }
            set
            {
                if (_cbOutput == null)
                    return;
                if (_cbOutput.IsSirenFire != value)
                {
                    _cbOutput.IsSirenFire = value;
                    if ((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Shift) == System.Windows.Forms.Keys.Shift ||
                        (System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Control) == System.Windows.Forms.Keys.Control)
                        _hostObj.OutAttribSetGroup(SolteRex.MirevelOutAttrib.SirenFire, _idx, value);
                    OnPropertyChanged("SirenFireVal");
                    _model.OutCommonBlockSetDirty(_idxRemote);
                }
            }
        }
        public bool SirenSuppressVal
        {
            get
            {
                if (_cbOutput != null)
                    return (_cbOutput.IsSirenSuppress);
                return false;
            }
            set
            {
                if (_cbOutput == null)
                    return;
                if (_cbOutput.IsSirenSuppress != value)
                {
                    _cbOutput.IsSirenSuppress = value;
                    if ((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Shift) == System.Windows.Forms.Keys.Shift ||
                        (System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Control) == System.Windows.Forms.Keys.Control)
                        _hostObj.OutAttribSetGroup(SolteRex.MirevelOutAttrib.SirenSuppress, _idx, value);
                    OnPropertyChanged("SirenSuppressVal");
                    _model.OutCommonBlockSetDirty(_idxRemote);
                }
            }
        }
        public bool SirenLinkVal
        {
            get
            {
                if (_cbOutput != null)
                    return (_cbOutput.IsSirenLink);
                return false;
            }
            set
            {
                if (_cbOutput == null)
                    return;
                if (_cbOutput.IsSirenLink != value)
                {
                    _cbOutput.IsSirenLink = value;
                    if ((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Shift) == System.Windows.Forms.Keys.Shift ||
                        (System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Control) == System.Windows.Forms.Keys.Control)
                        _hostObj.OutAttribSetGroup(SolteRex.MirevelOutAttrib.SirenLink, _idx, value);
                    OnPropertyChanged("SirenLinkVal");
                    _model.OutCommonBlockSetDirty(_idxRemote);
                }
            }
        }
        public bool TechTechVal
        {
            get
            {
                if (_cbOutput != null)
                    return (_cbOutput.IsTechTech);
                return false;
            }
            set
            {
                if (_cbOutput == null)
                    return;
                if (_cbOutput.IsTechTech != value)
                {
                    _cbOutput.IsTechTech = value;
                    if ((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Shift) == System.Windows.Forms.Keys.Shift ||
                        (System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Control) == System.Windows.Forms.Keys.Control)
                        _hostObj.OutAttribSetGroup(SolteRex.MirevelOutAttrib.TechTech, _idx, value);
                    OnPropertyChanged("TechTechVal");
                    _model.OutCommonBlockSetDirty(_idxRemote);
                }
            }
        }
        public bool TechWaterVal
        {
            get
            {
                if (_cbOutput != null)
                    return (_cbOutput.IsTechWater);
                return false;
            }
            set
            {
                if (_cbOutput == null)
                    return;
                if (_cbOutput.IsTechWater != value)
                {
                    _cbOutput.IsTechWater = value;
                    if ((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Shift) == System.Windows.Forms.Keys.Shift ||
                        (System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Control) == System.Windows.Forms.Keys.Control)
                        _hostObj.OutAttribSetGroup(SolteRex.MirevelOutAttrib.TechWater, _idx, value);
                    OnPropertyChanged("TechWaterVal");
                    _model.OutCommonBlockSetDirty(_idxRemote);
                }
            }
        }
        public bool TechGasVal
        {
            get
            {
                if (_cbOutput != null)
                    return (_cbOutput.IsTechGas);
                return false;
            }
            set
            {
                if (_cbOutput == null)
                    return;
                if (_cbOutput.IsTechGas != value)
                {
                    _cbOutput.IsTechGas = value;
                    if ((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Shift) == System.Windows.Forms.Keys.Shift ||
                        (System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Control) == System.Windows.Forms.Keys.Control)
                        _hostObj.OutAttribSetGroup(SolteRex.MirevelOutAttrib.TechGas, _idx, value);
                    OnPropertyChanged("TechGasVal");
                    _model.OutCommonBlockSetDirty(_idxRemote);
                }
            }
        }
        /// <summary>
        /// Legacy blocks with IsOutSirenSupported show the attribute checkboxes for Alarm and Lamp;
        /// BlockOutputs2, BlockOutputs2Remote or a Vdu model show them for Alarm and Tech. The
        /// first matching case with a bound output decides, and everything else collapses.
        /// </summary>
        public System.Windows.Visibility IsAttribVisible
        {
            get
            {
                if (_model != null)
                {
                    if ((_model != null) && _isForExtensionDevice && (_model.Typ == MirevelDeviceTyp.Md))
                        return System.Windows.Visibility.Collapsed;

                    if (_model.Config.BlockOutputs != null && _model.Config.BlockOutputs.IsOutSirenSupported)
                    {
                        if (_cbOutput != null)
                        {
                            if ((_cbOutput.Tactic != OutputTactic.Alarm) && (_cbOutput.Tactic != OutputTactic.Lamp))
                            {
                                return System.Windows.Visibility.Collapsed;
                            }
                            return System.Windows.Visibility.Visible;
                        }
                    }
                    if ((_model.Config.BlockOutputs2 != null) || (_model.Config.BlockOutputs2Remote != null) ||
                        (_model.Typ == MirevelDeviceTyp.Vdu))
                    {
                        if (_cbOutput != null)
                        {
                            if ((_cbOutput.Tactic != OutputTactic.Alarm) && (_cbOutput.Tactic != OutputTactic.Tech))
                            {
                                return System.Windows.Visibility.Collapsed;
                            }
                            return System.Windows.Visibility.Visible;
                        }
                    }
                }
                return System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Only the host and position are known here; _model and _cbOutput stay null until
        /// ApplyViewModel, and _idxRemote starts at -1.
        /// </summary>
        public OutputsViewModel(OutControl hostObj, int idx)
        {
            _hostObj = hostObj;
            _idx = idx;
            _idxRemote = -1;
            RazdelItems = new ComboWithCheckboxesNodeList();
            _isForExtensionDevice = false;
        }

        /// <summary>
        /// Binds or rebinds the row to a model and refreshes every bound property. The extension
        /// flag and remote index are stored before OutCommonBlockGet uses them, and RazdelItems is
        /// cleared first so repeated calls add no duplicate nodes. A null model still clears the
        /// nodes and stores null but raises no notifications.
        /// </summary>
        public void ApplyViewModel(
            MirevelDeviceModel model,
            bool isForExtensionDevice,
            int idxRemote)
        {
            this._isForExtensionDevice = isForExtensionDevice;
            this._idxRemote = idxRemote;
            this.RazdelItems.Clear();
            this._model = model;
            if (model != null)
            {
                // Md extension outputs have no common block; their settings come from the BlockDvn
                // sensor table.
                if ((_isForExtensionDevice && (model.Typ == MirevelDeviceTyp.Md)))
                    this._cbOutput = null;
                else
                {
                    this._cbOutput = model.OutCommonBlockGet(this._idx, this._idxRemote);

                    MirevelDeviceModel sti = _model;
                    if (sti.Typ == MirevelDeviceTyp.Vdu)
                        sti = _model.DeviceSti;
                    // Razdel nodes are built only when the Vdu-resolved device reports
                    // BlockPartite support in firmware.
                    if ((sti.Config.BlockPartite != null) && sti.Config.BlockPartite.IsSupportedByFirmware)
                    {
                        for (int i = 0; i < 16; i++)
                        {
                            if (_idx < 8)
                            {
                                // One node per bit 0 to 15 of SelfRazdelMask, titled with the bit
                                // number and checked when the output's MaskRazdel has that bit.
                                // SelfRazdelMask 0b101 with MaskRazdel 0b100 gives node '0'
                                // unchecked and node '2' checked.
                                if ((sti.Config.BlockPartite.SelfRazdelMask & ((ulong)1 << i)) != 0x00)
                                    RazdelItems.Add(new ComboWithCheckboxesNode(
                                        i.ToString(),
                                        (sti.Config.BlockPartite.Outputs[this._idx].MaskRazdel & ((ulong)1 << i)) != 0x00));
                            }
                            else
                            {
                                // Outputs 8 and up read their mask from BlockPartite3 at _idx - 8
                                // but still take the available bits from BlockPartite's
                                // SelfRazdelMask; without BlockPartite3 support they get no nodes.
                                if ((sti.Config.BlockPartite3 != null) && sti.Config.BlockPartite3.IsSupportedByFirmware)
                                {
                                    if ((sti.Config.BlockPartite.SelfRazdelMask & ((ulong)1 << i)) != 0x00)
                                        RazdelItems.Add(new ComboWithCheckboxesNode(
                                            i.ToString(),
                                            (sti.Config.BlockPartite3.Outputs[this._idx - 8].MaskRazdel & ((ulong)1 << i)) != 0x00));
                                }
                            }
                        }
                    }
                }
                
                // Every binding is refreshed because the backing store may have changed
                // completely.
                OnPropertyChanged("Index");
                OnPropertyChanged("Name");
                OnPropertyChanged("TacticItems");
                OnPropertyChanged("Tactic");
                OnPropertyChanged("TacticLocalized");
                OnPropertyChanged("OutAttrib");
                OnPropertyChanged("OutAttrib2");
                OnPropertyChanged("DurationItems");
                OnPropertyChanged("DurationSelectedItem");
                OnPropertyChanged("DurationVisible");
                OnPropertyChanged("Control");
                OnPropertyChanged("ControlVisible");
                OnPropertyChanged("Invert");
                OnPropertyChanged("InvertVisible");
                OnPropertyChanged("InvertEnabled");
                OnPropertyChanged("RazdelItems");
                OnPropertyChanged("IsRazdelItemsEnabled");
                OnPropertyChanged("IsRazdelItemsVisible");
                OnPropertyChanged("IsTermoVisible");
                OnPropertyChanged("TermoItems");
                OnPropertyChanged("TermoSelectedItem");
                OnPropertyChanged("TermoMin");
                OnPropertyChanged("TermoMax");
                OnPropertyChanged("TermoTarget");
                OnPropertyChanged("TermoGister");
                OnPropertyChanged("TermoIsCool");
                OnPropertyChanged("OutSoundExitVal");
                OnPropertyChanged("OutSoundEnterVal");
                OnPropertyChanged("SirenGuardVal");
                OnPropertyChanged("SirenFireVal");
                OnPropertyChanged("SirenSuppressVal");
                OnPropertyChanged("SirenLinkVal");
                OnPropertyChanged("TechTechVal");
                OnPropertyChanged("TechWaterVal");
                OnPropertyChanged("TechGasVal");
                OnPropertyChanged("ReactSettingsVisible");
            }
        }

        /// <summary>
        /// Partitions setting checkboxes clicked handler
        /// </summary>
        public bool OnRazdelSelectionChanged(
            ref string versionLimit, ref bool isGuardModeWithMultiplePartitions, 
            bool isTacticGoingToBeGuardMode)
        {
            // Returns true when it stops on a rule: IsOutputCanBeSharedBtwSkp refuses the mask,
            // the output has the Arm tactic, or an unchanged mask covers several bits while guard
            // mode is pending. Needs a bound model.
            MirevelDeviceModel sti = _model;
            if (_model.Typ == MirevelDeviceTyp.Vdu)
                sti = _model.DeviceSti;
            if ((sti.Config.BlockPartite != null) && sti.Config.BlockPartite.IsSupportedByFirmware)
            {
                // Builds the selection mask from node titles: checked nodes '0' and '3' give
                // 0b1001.
                UInt32 en_mask = 0;
                foreach (var itm in RazdelItems)
                {
                    if (itm.IsSelected)
                        en_mask |= ((UInt32)1) << (UInt16)itm.Title.ToIntEx(10);
                }
                if (_idx < 8)
                {
                    // Only a mask that differs from the stored one goes through the sharing and
                    // Arm checks.
                    if (sti.Config.BlockPartite.Outputs[this._idx].MaskRazdel != en_mask)
                    {
                        // If the device restricts changing its own partition, any mask other than
                        // just its own bit must pass IsOutputCanBeSharedBtwSkp; the guard argument
                        // covers both a pending and a current Arm tactic, and versionLimit is
                        // handed through by reference. A refusal returns true with nothing stored.
                        if (sti.IsSkpProhibitsSelfRazdelChange() &&
                            (en_mask != ((UInt32)1) << sti.PartiteGetSelfNumber()))
                        {
                            if (!sti.IsOutputCanBeSharedBtwSkp(
                                isTacticGoingToBeGuardMode || (_cbOutput?.Tactic == OutputTactic.Arm),
                                ref versionLimit))
                            {
                                return true;
                            }
                        }
                        // An Arm output keeps only the toggled bits: XOR with the stored mask
                        // leaves what the user changed. Stored 0b0010 and selection 0b0110 give
                        // 0b0100, which replaces the old mask; unticking the only bit gives
                        // 0b0010, equal to the stored mask, so nothing is written. Either way the
                        // flag is set and true returned.
                        if (_cbOutput?.Tactic == OutputTactic.Arm)
                        {
                            en_mask ^= sti.Config.BlockPartite.Outputs[this._idx].MaskRazdel;
                            if ((en_mask != 0) && (sti.Config.BlockPartite.Outputs[this._idx].MaskRazdel != en_mask))
                            {
                                sti.Config.BlockPartite.Outputs[this._idx].MaskRazdel = en_mask;
                                sti.Config.BlockPartite.IsDirty = true;
                            }
                            isGuardModeWithMultiplePartitions = true;
                            return true;
                        }

                        // Any other tactic stores the selection as is.
                        sti.Config.BlockPartite.Outputs[this._idx].MaskRazdel = en_mask;
                        sti.Config.BlockPartite.IsDirty = true;
                    }
                    else
                    {
                        // With an unchanged mask, a pending guard-mode tactic is tested for more
                        // than one set bit among the low 32; 0b0101 counts 2 and returns true.
                        if (isTacticGoingToBeGuardMode)
                        {
                            int cnt = 0;
                            for (int i = 0; i < 32; i++)
                            {
                                if ((en_mask & (((UInt32)1) << i)) != 0x00)
                                    cnt++;
                            }
                            if (cnt > 1)
                            {
                                isGuardModeWithMultiplePartitions = true;
                                return true;
                            }
                        }
                    }
                }
                else
                {
                    // Outputs 8 and up repeat the same steps on BlockPartite3 at _idx - 8.
                    if ((sti.Config.BlockPartite3 != null) && sti.Config.BlockPartite3.IsSupportedByFirmware)
                    {
                        if (sti.Config.BlockPartite3.Outputs[this._idx - 8].MaskRazdel != en_mask)
                        {
                            if (sti.IsSkpProhibitsSelfRazdelChange() &&
                                (en_mask != ((UInt32)1) << sti.PartiteGetSelfNumber()))
                            {
                                if (!sti.IsOutputCanBeSharedBtwSkp(
                                    isTacticGoingToBeGuardMode || (_cbOutput?.Tactic == OutputTactic.Arm),
                                    ref versionLimit))
                                {
                                    return true;
                                }
                            }
                            if (_cbOutput?.Tactic == OutputTactic.Arm)
                            {
                                en_mask ^= sti.Config.BlockPartite3.Outputs[_idx - 8].MaskRazdel;
                                if ((en_mask != 0) && (sti.Config.BlockPartite3.Outputs[this._idx - 8].MaskRazdel != en_mask))
                                {
                                    sti.Config.BlockPartite3.Outputs[this._idx - 8].MaskRazdel = en_mask;
                                    sti.Config.BlockPartite3.IsDirty = true;
                                    // BlockPartite is marked dirty as well whenever BlockPartite3
                                    // changes.
                                    sti.Config.BlockPartite.IsDirty = true;
                                }
                                isGuardModeWithMultiplePartitions = true;
                                return true;
                            }

                            sti.Config.BlockPartite3.Outputs[this._idx - 8].MaskRazdel = en_mask;
                            sti.Config.BlockPartite3.IsDirty = true;
                            sti.Config.BlockPartite.IsDirty = true;
                        }
                        else
                        {
                            if (isTacticGoingToBeGuardMode)
                            {
                                int cnt = 0;
                                for (int i = 0; i < 32; i++)
                                {
                                    if ((en_mask & (((UInt32)1) << i)) != 0x00)
                                        cnt++;
                                }
                                if (cnt > 1)
                                {
                                    isGuardModeWithMultiplePartitions = true;
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            // False covers a stored change, an unchanged mask that needs no warning, and a device
            // without BlockPartite support.
            return false;
        }
    }
}
