/*
 * Exposes the guard settings of one device configuration as bindable properties that read and
 * write straight into the blocks of _model.Config (BlockRcd, BlockShls, BlockPartite, BlockSti,
 * BlockKeys, BlockDvn), so the model is the only store of state. Every getter falls back to a
 * neutral default when the model or the block it needs is null. Most setters write only on a real
 * change, then mark the owning block IsDirty and usually raise a change notification. Some setters
 * cross-check other blocks and refuse a value with a message box. After a refusal,
 * RunUIUpdateTimer schedules Refresh so that bound controls re-read the unchanged model. Changing
 * Ident or ExtensionDevice also calls back into the host GuardControl.
 */
using System;
using System.Linq;

namespace ValsaNex
{
    /// <summary>
    /// Inherits OnPropertyChanged from ModuleNotifyBase. Property names are passed as string
    /// literals, so renaming a property means updating its notification strings and the list in
    /// Refresh.
    /// </summary>
    public class ConfigGuardViewModel : SolteRex.ModuleNotifyBase
    {
        /// <summary>
        /// The device model whose Config blocks every property reads and writes. It is set once in
        /// the constructor, and each access checks it for null before using it.
        /// </summary>
        SolteRex.MirevelDeviceModel _model = null;
        /// <summary>
        /// The owning control, used by Ident to update visibility of dependent controls and by
        /// ExtensionDevice to fire its extension-changed callback.
        /// </summary>
        GuardControl _host = null;

        public Byte TryCount
        {
            get
            {
                // Both the model and BlockRcd must exist; otherwise the getter reports 0.
                if (_model != null &&
                    _model.Config.BlockRcd != null)
                {
                    // The stored count is 16-bit but the property is a byte, so larger values are
                    // folded into one marker.
                    UInt16 x = _model.Config.BlockRcd.TryCount;
                    // Any stored count above 7 is reported as 0xFF instead of being truncated. For
                    // example, a stored 9 reads as 255, while a stored 5 reads as 5.
                    if (x > 7)
                        return 0xFF;
                    return (Byte)x;
                }
                return 0;
            }
            set
            {
                // The inequality test stops repeated bindings from marking the block dirty or
                // raising notifications when nothing changed.
                if (_model != null &&
                    _model.Config.BlockRcd != null &&
                    _model.Config.BlockRcd.TryCount != value)
                {
                    // The byte widens to the 16-bit field, so a 255 written here reads back as 255
                    // through the clamp in the getter.
                    _model.Config.BlockRcd.TryCount = value;
                    // IsDirty on the block is how the rest of the program knows this block holds
                    // unsaved edits. Every accepted change in this class sets it on the block that
                    // was touched.
                    _model.Config.BlockRcd.IsDirty = true;
                    OnPropertyChanged("TryCount");
                }
            }
        }

        public UInt16 TimeOn
        {
            get
            {
                if (_model != null &&
                    _model.Config.BlockRcd != null)
                {
                    return _model.Config.BlockRcd.TimeOn;
                }
                return 0;
            }
            set
            {
                if (_model != null &&
                    _model.Config.BlockRcd != null &&
                    _model.Config.BlockRcd.TimeOn != value)
                {
                    _model.Config.BlockRcd.TimeOn = value;
                    _model.Config.BlockRcd.IsDirty = true;
                    OnPropertyChanged("TimeOn");
                }
            }
        }

        public UInt16 TimeEntry
        {
            get
            {
                // TimeEntry lives in BlockShls rather than BlockRcd, so it depends on a different
                // block being present.
                if (_model != null &&
                    _model.Config.BlockShls != null)
                {
                    return _model.Config.BlockShls.TimeEntry;
                }
                return 0;
            }
            set
            {
                if (_model != null &&
                    _model.Config.BlockShls != null &&
                    _model.Config.BlockShls.TimeEntry != value)
                {
                    _model.Config.BlockShls.TimeEntry = value;
                    _model.Config.BlockShls.IsDirty = true;
                    OnPropertyChanged("TimeEntry");
                }
            }
        }

        public Byte FirstShl
        {
            get
            {
                if (_model != null &&
                    _model.Config.BlockRcd != null)
                {
                    return _model.Config.BlockRcd.FirstShl;
                }
                return 0;
            }
            set
            {
                if (_model != null &&
                    _model.Config.BlockRcd != null &&
                    _model.Config.BlockRcd.FirstShl != value)
                {
                    _model.Config.BlockRcd.FirstShl = value;
                    _model.Config.BlockRcd.IsDirty = true;
                    OnPropertyChanged("FirstShl");
                }
            }
        }

        /// <summary>
        /// Exposes the identification mode as its display text, so the bound control can work on
        /// strings. The setter maps the text back to an IdentTyp through the same Attributes.ToText
        /// labels.
        /// </summary>
        public string Ident
        {
            get
            {
                if (_model != null &&
                    _model.Config.BlockRcd != null)
                {
                    // For the two ST5412GSM_STAR device types, TM_IBUTTONS is shown with its own
                    // label instead of the generic ToText text. The setter and IdentTimeVisibility
                    // both recognise that label.
                    if (_model.Typ == SolteRex.MirevelDeviceTyp.ST5412GSM_STAR ||
                        _model.Typ == SolteRex.MirevelDeviceTyp.ST5412GSM_STAR_2)
                    {
                        // А ST5412 использует код свой
                        if (_model.Config.BlockRcd.Ident == SolteRex.IdentTyp.TM_IBUTTONS)
                            return "Электронный ключ / Код";
                    }
                    return SolteRex.Attributes.ToText(_model.Config.BlockRcd.Ident);
                }
                return "";
            }
            set
            {
                // A null selection, which a bound control can send while its items change, is
                // ignored.
                if (value == null)
                    return;
                if (_model != null &&
                    _model.Config.BlockRcd != null)
                {
                    // The comparison uses the plain ToText label, not the device-specific label
                    // from the getter.
                    if (SolteRex.Attributes.ToText(_model.Config.BlockRcd.Ident) != value)
                    {
                        // Text that matches none of the known labels leaves ident as Unknown, and
                        // Unknown is then stored.
                        SolteRex.IdentTyp ident = SolteRex.IdentTyp.Unknown;
                        if (value == SolteRex.Attributes.ToText(SolteRex.IdentTyp.TM_IBUTTONS))
                            ident = SolteRex.IdentTyp.TM_IBUTTONS;
                        else if (value == SolteRex.Attributes.ToText(SolteRex.IdentTyp.TM_IBUTTONS_PLUS_CODE))
                            ident = SolteRex.IdentTyp.TM_IBUTTONS_PLUS_CODE;
                        else if (value == SolteRex.Attributes.ToText(SolteRex.IdentTyp.TM_IBUTTONS_OR_CODE))
                            ident = SolteRex.IdentTyp.TM_IBUTTONS_OR_CODE;
                        else if (value == SolteRex.Attributes.ToText(SolteRex.IdentTyp.SECRET_TOUCH_MEMORY))
                            ident = SolteRex.IdentTyp.SECRET_TOUCH_MEMORY;
                        else if (value == SolteRex.Attributes.ToText(SolteRex.IdentTyp.TOUCH_MEMORY_KEYBOARD))
                            ident = SolteRex.IdentTyp.TOUCH_MEMORY_KEYBOARD;
                        else if (value == SolteRex.Attributes.ToText(SolteRex.IdentTyp.TM_IBUTTONS_AND_CODE))
                            ident = SolteRex.IdentTyp.TM_IBUTTONS_AND_CODE;
                        else if (value == SolteRex.Attributes.ToText(SolteRex.IdentTyp.MIFARE_PLUS_CODE))
                            ident = SolteRex.IdentTyp.MIFARE_PLUS_CODE;

                        // This maps the device-specific label back to TM_IBUTTONS. It must come
                        // after the generic chain because that label matches none of the ToText
                        // texts.
                        if (_model.Typ == SolteRex.MirevelDeviceTyp.ST5412GSM_STAR ||
                            _model.Typ == SolteRex.MirevelDeviceTyp.ST5412GSM_STAR_2)
                        {
                            // А ST5412 использует код свой
                            if (value == "Электронный ключ / Код")
                                ident = SolteRex.IdentTyp.TM_IBUTTONS;
                        }

                        // необходимо запретить использование определенных конфигураций
                        if (_model.Config.BlockPartite != null)
                        {
                            // SECRET_TOUCH_MEMORY and TOUCH_MEMORY_KEYBOARD cannot be combined
                            // with either ParentOnAll or ParentOffAll. The ParentOnAll and
                            // ParentOffAll setters check the same pair in the other direction, so
                            // the forbidden combination cannot be reached from either side.
                            if (ident == SolteRex.IdentTyp.SECRET_TOUCH_MEMORY ||
                                ident == SolteRex.IdentTyp.TOUCH_MEMORY_KEYBOARD)
                            {
                                // Постановка разделов 2,3,4 по первому разделу - тоже заблокировано
                                if (_model.Config.BlockPartite.ParentOnAll != 0)
                                {
                                    // The warning is shown before anything is written, so a
                                    // refused mode leaves the model untouched.
                                    SolteRex.WindowMessageBox.ShowWarning("Параметр не совместим с включенной постановкой разделов 2,3,4 по первому разделу");
                                    // After a refusal the bound control still displays the
                                    // rejected text, and the delayed Refresh makes it show the
                                    // stored mode again.
                                    RunUIUpdateTimer();
                                    return;
                                }
                                // Снятие разделов 2,3,4 по первому разделу - тоже заблокировано
                                if (_model.Config.BlockPartite.ParentOffAll != 0)
                                {
                                    SolteRex.WindowMessageBox.ShowWarning("Параметр не совместим с включенным снятием разделов 2,3,4 по первому разделу");
                                    RunUIUpdateTimer();
                                    return;
                                }
                                if (ident == SolteRex.IdentTyp.SECRET_TOUCH_MEMORY)
                                {
                                    // Counts the partitions whose Typ is Normal. Any count other
                                    // than one (for example 0 or 3) only produces an information
                                    // message, and the mode is still saved below.
                                    int partitions = _model.Config.BlockPartite.Razdels.Count(x => x.Typ == SolteRex.MirevelPartitionTyp.Normal);
                                    if (partitions != 1)
                                        SolteRex.WindowMessageBox.ShowInformation("В режиме 'Скрытый выключатель' управлять можно только первым разделом");
                                }
                            }
                        }

                        // Сохраняем
                        _model.Config.BlockRcd.Ident = ident;
                        // This is reached only after every compatibility check has passed.
                        _model.Config.BlockRcd.IsDirty = true;
                        OnPropertyChanged("Ident");

                        // The key-based modes listed here reset IdentInvert to 0 through its own
                        // setter. That setter marks BlockRcd dirty and notifies only when the
                        // value actually changes. The other modes keep their stored IdentInvert.
                        switch (ident)
                        {
                            case SolteRex.IdentTyp.TM_IBUTTONS_PLUS_CODE:
                            case SolteRex.IdentTyp.TM_IBUTTONS_OR_CODE:
                            case SolteRex.IdentTyp.TM_IBUTTONS:
                            case SolteRex.IdentTyp.TM_IBUTTONS_AND_CODE:
                            case SolteRex.IdentTyp.MIFARE_PLUS_CODE:
                                IdentInvert = 0;
                                break;
                        }

                        // NightCode and IdentTimeVisibility are computed from Ident and have no
                        // setters of their own, so they must be notified here to refresh.
                        OnPropertyChanged("NightCode");
                        OnPropertyChanged("IdentTimeVisibility");
                        // Lets the host update the visibility of its indicator and secret-key
                        // controls, which depend on the new mode. These calls assume _host is not
                        // null.
                        _host.SetStemaxTmIndiVisibility(_model);
                        _host.SetKeySecretVisibility(_model);
                    }
                }
            }
        }

        public Byte IdentInvert
        {
            get
            {
                if (_model != null &&
                    _model.Config.BlockRcd != null)
                {
                    return _model.Config.BlockRcd.IdentInvert;
                }
                return 0;
            }
            set
            {
                if (_model != null &&
                    _model.Config.BlockRcd != null &&
                    _model.Config.BlockRcd.IdentInvert != value)
                {
                    _model.Config.BlockRcd.IdentInvert = value;
                    _model.Config.BlockRcd.IsDirty = true;
                    OnPropertyChanged("IdentInvert");
                }
            }
        }

        /// <summary>
        /// Derived only from Ident and BlockRcd, with no backing field. Ident's setter and Refresh
        /// raise its notification.
        /// </summary>
        public System.Windows.Visibility IdentTimeVisibility
        {
            get
            {
                if (_model != null &&
                    _model.Config.BlockRcd != null)
                {
                    // нужно проверить - не 125кГц ли это?
                    string idr = Ident;
                    // The time selector is hidden for every key-based mode, including the
                    // device-specific label, and whenever BlockRcd.IsIdentTimeSupported() returns
                    // false. It is visible only for the remaining modes on a block that supports
                    // it. For example, SECRET_TOUCH_MEMORY on a supporting block shows it, and
                    // TM_IBUTTONS never does.
                    if (idr == SolteRex.Attributes.ToText(SolteRex.IdentTyp.TM_IBUTTONS_PLUS_CODE) ||
                        idr == SolteRex.Attributes.ToText(SolteRex.IdentTyp.TM_IBUTTONS_OR_CODE) ||
                        idr == SolteRex.Attributes.ToText(SolteRex.IdentTyp.TM_IBUTTONS) ||
                        idr == "Электронный ключ / Код" ||
                        _model.Config.BlockRcd.IsIdentTimeSupported() == false ||
                        idr == SolteRex.Attributes.ToText(SolteRex.IdentTyp.TM_IBUTTONS_AND_CODE) ||
                        idr == SolteRex.Attributes.ToText(SolteRex.IdentTyp.MIFARE_PLUS_CODE))
                        return System.Windows.Visibility.Collapsed;
                    return System.Windows.Visibility.Visible;
                }
                return System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Converts between the stored identification time in milliseconds and the four fixed
        /// labels used by the control.
        /// </summary>
        public string IdentTime
        {
            get
            {
                string str = "";
                if (_model != null &&
                    _model.Config.BlockRcd != null)
                {
                    // A stored time outside the four known values (for example 750) produces an
                    // empty string, so the control shows no selection.
                    switch (_model.Config.BlockRcd.IdentTime)
                    {
                        case 200:
                            str = "200 мс";
                            break;
                        case 500:
                            str = "500 мс";
                            break;
                        case 1000:
                            str = "1 сек";
                            break;
                        case 3000:
                            str = "3 сек";
                            break;
                    }
                }
                return str;
            }
            set
            {
                if (_model != null &&
                    _model.Config.BlockRcd != null)
                {
                    // Starting at 200 means any unrecognised text, for example an empty string, is
                    // stored as 200 ms.
                    UInt16 time = 200;
                    switch (value)
                    {
                        case "200 мс":
                            time = 200;
                            break;
                        case "500 мс":
                            time = 500;
                            break;
                        case "1 сек":
                            time = 1000;
                            break;
                        case "3 сек":
                            time = 3000;
                            break;
                    }
                    // Only a real difference is written, so choosing the current label again
                    // leaves IsDirty unchanged.
                    if (_model.Config.BlockRcd.IdentTime != time)
                    {
                        _model.Config.BlockRcd.IdentTime = time;
                        _model.Config.BlockRcd.IsDirty = true;
                        OnPropertyChanged("IdentTime");
                    }
                }
            }
        }

        public Byte FlagPending
        {
            get
            {
                if (_model != null &&
                    _model.Config.BlockShls != null)
                {
                    return _model.Config.BlockShls.FlagPending;
                }
                return 0;
            }
            set
            {
                if (_model != null &&
                    _model.Config.BlockShls != null &&
                    _model.Config.BlockShls.FlagPending != value)
                {
                    _model.Config.BlockShls.FlagPending = value;
                    _model.Config.BlockShls.IsDirty = true;
                    OnPropertyChanged("FlagPending");
                }
            }
        }

        /// <summary>
        /// Presents bit 2 (mask 4) of BlockRcd.RcdFlags as a 0/1 value. The other flag bits are
        /// left as they are.
        /// </summary>
        public Byte StemaxTmIndi
        {
            get
            {
                if (_model != null &&
                    _model.Config.BlockRcd != null)
                {
                    if ((_model.Config.BlockRcd.RcdFlags & 4) != 0)
                        return 1;
                    return 0;
                }
                return 0;
            }
            set
            {
                if (_model != null &&
                    _model.Config.BlockRcd != null)
                {
                    // The current bit is turned into 0 or 1 so that it can be compared with the
                    // incoming value.
                    Byte t1 = ((_model.Config.BlockRcd.RcdFlags & 4) != 0) ? (Byte)1 : (Byte)0;
                    if (t1 != value)
                    {
                        // Only 1 sets the bit, and every other value clears it. For example,
                        // RcdFlags 0x05 set to 0 becomes 0x01, and 0x01 set to 1 becomes 0x05.
                        if (value == 1)
                            _model.Config.BlockRcd.RcdFlags |= (Byte)4;
                        else
                            _model.Config.BlockRcd.RcdFlags &= (Byte)(255 - 4);
                        _model.Config.BlockRcd.IsDirty = true;
                        OnPropertyChanged("StemaxTmIndi");
                    }
                }
            }
        }

        public Byte Supp
        {
            get
            {
                if (_model != null &&
                    _model.Config.BlockRcd != null)
                {
                    return _model.Config.BlockRcd.Supp;
                }
                return 0;
            }
            set
            {
                if (_model != null &&
                    _model.Config.BlockRcd != null &&
                    _model.Config.BlockRcd.Supp != value)
                {
                    _model.Config.BlockRcd.Supp = value;
                    _model.Config.BlockRcd.IsDirty = true;
                    OnPropertyChanged("Supp");
                }
            }
        }

        public Byte Siren
        {
            get
            {
                if (_model != null &&
                    _model.Config.BlockRcd != null)
                {
                    return _model.Config.BlockRcd.Siren;
                }
                return 0;
            }
            set
            {
                if (_model != null &&
                    _model.Config.BlockRcd != null &&
                    _model.Config.BlockRcd.Siren != value)
                {
                    _model.Config.BlockRcd.Siren = value;
                    _model.Config.BlockRcd.IsDirty = true;
                    OnPropertyChanged("Siren");
                }
            }
        }

        public UInt16 OnMicrophone
        {
            get
            {
                if (_model != null &&
                    _model.Config.BlockRcd != null)
                {
                    return _model.Config.BlockRcd.OnMicrophone;
                }
                return 0;
            }
            set
            {
                if (_model != null &&
                    _model.Config.BlockRcd != null &&
                    _model.Config.BlockRcd.OnMicrophone != value)
                {
                    _model.Config.BlockRcd.OnMicrophone = value;
                    _model.Config.BlockRcd.IsDirty = true;
                    OnPropertyChanged("OnMicrophone");
                }
            }
        }


        /// <summary>
        /// A read-only summary of the key stored in slot 31 of BlockKeys. How that key is shown
        /// depends on the current identification mode.
        /// </summary>
        public string NightCode
        {
            get
            {
                string str = "";
                if (_model != null &&
                    _model.Config.BlockRcd != null &&
                    _model.Config.BlockKeys != null)
                {
                    // Slot 31 holds the night-mode key, so Keys must have at least 32 entries.
                    Byte[] nigthStat = _model.Config.BlockKeys.Keys[31].Buffer;
                    SolteRex.IdentTyp typ = _model.Config.BlockRcd.Ident;
                    if (nigthStat != null)
                    {
                        // A first byte of 0 means the slot is switched off.
                        if (nigthStat[0] == 0)
                        {
                            // выключен
                            switch (typ)
                            {
                                // When the slot is off, key-based modes give an empty string,
                                // which becomes "Не настроен" below. The other modes show "Не
                                // используется".
                                case SolteRex.IdentTyp.TM_IBUTTONS:
                                case SolteRex.IdentTyp.TM_IBUTTONS_PLUS_CODE:
                                case SolteRex.IdentTyp.TM_IBUTTONS_OR_CODE:
                                case SolteRex.IdentTyp.TM_IBUTTONS_AND_CODE:
                                case SolteRex.IdentTyp.MIFARE_PLUS_CODE:
                                    str = "";
                                    break;
                                default:
                                    str = "Не используется";
                                    break;
                            }
                        }
                        else
                        {
                            switch (typ)
                            {
                                case SolteRex.IdentTyp.TM_IBUTTONS:
                                case SolteRex.IdentTyp.TM_IBUTTONS_AND_CODE:
                                case SolteRex.IdentTyp.MIFARE_PLUS_CODE:
                                    // Modes that use keys get the buffer formatted with KeyToStr
                                    // argument 2, while PLUS_CODE and OR_CODE use argument 1
                                    // further down.
                                    str = SolteRex.DallasRomId.KeyToStr(nigthStat, 0, 2);
                                    break;

                                default:
                                    if (typ == SolteRex.IdentTyp.TM_IBUTTONS_PLUS_CODE ||
                                        typ == SolteRex.IdentTyp.TM_IBUTTONS_OR_CODE)
                                    {
                                        str = SolteRex.DallasRomId.KeyToStr(nigthStat, 0, 1);
                                    }
                                    else
                                    {
                                        str = "Не используется";
                                    }
                                    break;
                            }
                        }
                    }

                    // Any empty result, including a null key buffer, is shown as "Не настроен".
                    // This happens only when the model, BlockRcd and BlockKeys all exist;
                    // otherwise the empty string is returned.
                    if (str.Length == 0)
                        return "Не настроен";
                }
                return str;
            }
        }

        /// <summary>
        /// Mirrors BlockPartite.ParentOnAll. Any non-zero value is refused while the identification
        /// mode is SECRET_TOUCH_MEMORY or TOUCH_MEMORY_KEYBOARD.
        /// </summary>
        public byte ParentOnAll
        {
            get
            {
                if (_model == null ||
                   _model.Config.BlockPartite == null)
                    return 0;
                return _model.Config.BlockPartite.ParentOnAll;
            }
            set
            {
                if (_model == null ||
                    _model.Config.BlockPartite == null)
                    return;
                // Returning early on an unchanged value keeps StructUpd and IsDirty as they are.
                if (_model.Config.BlockPartite.ParentOnAll == value)
                    return;
                // запрет совмещения
                if (value != 0)
                {
                    // запрашиваем из настроек
                    var ident = _model.Config.BlockRcd.Ident;

                    // необходимо проверить
                    if (ident == SolteRex.IdentTyp.SECRET_TOUCH_MEMORY)
                    {
                        SolteRex.WindowMessageBox.ShowWarning("Параметр не совместим с способом управления постановкой: Скрытый выключатель");
                        // A refused value leaves the model unchanged, and the delayed Refresh
                        // returns the control to the stored value.
                        RunUIUpdateTimer();
                        return;
                    }
                    if (ident == SolteRex.IdentTyp.TOUCH_MEMORY_KEYBOARD)
                    {
                        SolteRex.WindowMessageBox.ShowWarning("Параметр не совместим с способом управления постановкой: Кнопка");
                        RunUIUpdateTimer();
                        return;
                    }
                }
                _model.Config.BlockPartite.ParentOnAll = value;
                // StructUpd is cleared on every accepted change, together with marking
                // BlockPartite dirty.
                _model.Config.BlockPartite.StructUpd = 0;
                _model.Config.BlockPartite.IsDirty = true;
                OnPropertyChanged("ParentOnAll");
            }
        }

        /// <summary>
        /// Exposes BlockSti.Antenna with inverted values: a stored 1 reads as 0, and any other
        /// stored value reads as 1. 255 signals that the model or BlockSti is missing.
        /// </summary>
        public byte AntennaTyp
        {
            get
            {
                if (_model == null ||
                   _model.Config.BlockSti == null)
                    return 255;
                if (_model.Config.BlockSti.Antenna != 1)
                    return 1;
                return 0;
            }
            set
            {
                if (_model == null ||
                    _model.Config.BlockSti == null)
                    return;
                // The mapping is the inverse of the getter: 0 stores 1, and any other value stores
                // 0, so values round-trip. It writes and marks the block dirty on every call, even
                // when the value is unchanged.
                _model.Config.BlockSti.Antenna = (value == 0) ? (byte)1 : (byte)0;
                _model.Config.BlockSti.IsDirty = true;
            }
        }

        /// <summary>
        /// Same logic as ParentOnAll but for BlockPartite.ParentOffAll. It refuses the same two
        /// identification modes, clears StructUpd, and marks the block dirty on an accepted change.
        /// </summary>
        public byte ParentOffAll
        {
            get
            {
                if (_model == null ||
                   _model.Config.BlockPartite == null)
                    return 0;
                return _model.Config.BlockPartite.ParentOffAll;
            }
            set
            {
                if (_model == null ||
                    _model.Config.BlockPartite == null)
                    return;
                if (_model.Config.BlockPartite.ParentOffAll == value)
                    return;
                // запрет совмещения
                if (value != 0)
                {
                    // запрашиваем из настроек
                    SolteRex.IdentTyp ident = _model.Config.BlockRcd.Ident;

                    // необходимо проверить
                    if (ident == SolteRex.IdentTyp.SECRET_TOUCH_MEMORY)
                    {
                        SolteRex.WindowMessageBox.ShowWarning("Параметр не совместим с способом управления постановкой: Скрытый выключатель");
                        RunUIUpdateTimer();
                        return;
                    }
                    if (ident == SolteRex.IdentTyp.TOUCH_MEMORY_KEYBOARD)
                    {
                        SolteRex.WindowMessageBox.ShowWarning("Параметр не совместим с способом управления постановкой: Кнопка");
                        RunUIUpdateTimer();
                        return;
                    }
                }
                _model.Config.BlockPartite.ParentOffAll = value;
                _model.Config.BlockPartite.StructUpd = 0;
                _model.Config.BlockPartite.IsDirty = true;
                OnPropertyChanged("ParentOffAll");
            }
        }

        /// <summary>
        /// Shows BlockRcd.TokenSecret as text through KeyToStr with argument 0.
        /// </summary>
        public string Keys_Secret
        {
            get
            {
                if (_model != null)
                {
                    string code = "";
                    if (_model.Config.BlockRcd != null)
                        code = SolteRex.DallasRomId.KeyToStr( _model.Config.BlockRcd.TokenSecret.Buffer, 0, 0);

                    // A key whose text is sixteen zeros is shown as an empty box instead of a
                    // string of digits.
                    if (code == "0000000000000000")
                        return "";
                    return code;
                }
                return "";
            }
            set
            {
                if (value == null)
                    return;
                if (_model != null)
                {
                    if (_model.Config.BlockRcd != null)
                    {
                        // Parses the text with TextToKey and writes only when the bytes differ
                        // from the stored buffer. No change notification is raised here, so other
                        // bindings see the new text on the next Refresh.
                        if (SolteRex.Mem.Compare(_model.Config.BlockRcd.TokenSecret.Buffer, SolteRex.DallasRomId.TextToKey(value, 0)) == false)
                        {
                            _model.Config.BlockRcd.TokenSecret.Buffer = SolteRex.DallasRomId.TextToKey(value, 0);
                            _model.Config.BlockRcd.IsDirty = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The service code kept in BlockRcd. The setter validates it against the key table and the
        /// device type before storing.
        /// </summary>
        public string ServiceKeyKode
        {
            get
            {
                if (_model != null &&
                    _model.Config.BlockRcd != null)
                {
                    return _model.Config.BlockRcd.ServiceCode;
                }
                return "";
            }
            set
            {
                if (value == null)
                    return;
                if (_model == null)
                    return;

                // Works on a copy because CheckPassword and CheckKey take it by ref and may change
                // it. The stored value is the one after those calls.
                string v = value;

                // код
                if (_model.Config.BlockRcd != null)
                {
                    // The checks run only when BlockKeys exists. Without it, the text is stored
                    // exactly as given.
                    if (_model.Config.BlockKeys != null)
                    {
                        // проверка - дублирование кода
                        int existidx = 0;
                        // Rejects a code already assigned to a user. existidx returns which user
                        // holds it and is shown in the message. This runs on the text before
                        // CheckPassword can change it.
                        if (_model.Config.BlockKeys.IsUsedServiceCode(v, ref existidx))
                        {
                            SolteRex.WindowMessageBox.ShowError("Дубликат сервисного кода не допускается, этот код уже присвоен пользователю " + existidx.ToString());
                            RunUIUpdateTimer();
                            return;
                        }

                        // Format check on the code. A refusal leaves the stored code untouched and
                        // refreshes the UI.
                        if (SolteRex.DallasRomId.CheckPassword(ref v) == false)
                        {
                            SolteRex.WindowMessageBox.ShowError("Введен некорректный сервисный код");
                            RunUIUpdateTimer();
                            return;
                        }
                        // The extra CheckKey rule applies only to ST5412GSM_STAR, not to
                        // ST5412GSM_STAR_2.
                        if (_model.Typ == SolteRex.MirevelDeviceTyp.ST5412GSM_STAR)
                        {
                            // только для встроенной клавиатуры
                            if (SolteRex.DallasRomId.CheckKey(ref v, _model.Typ) == false)
                            {
                                SolteRex.WindowMessageBox.ShowError("Введен некорректный код, для встроенной клавиатуры код должен быть четырехзначным и состоять из цифр 1,2,3,4.");
                                RunUIUpdateTimer();
                                return;
                            }
                        }
                    }

                    // Stored with no change comparison and no notification, so IsDirty is set even
                    // when the same code is entered again.
                    _model.Config.BlockRcd.ServiceCode = v;
                    _model.Config.BlockRcd.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Selects the expansion device by its display label. The setter switches BlockDvn to the
        /// matching protocol and resets the related configuration.
        /// </summary>
        public string ExtensionDevice
        {
            get
            {
                if (_model != null &&
                    _model.Config.BlockDvn != null)
                {
                    // Each protocol maps to a label. A protocol not listed here gives an empty
                    // string.
                    if (_model.Config.BlockDvn.Proto == SolteRex.MirevelProto.None)
                        return "Нет";
                    if (_model.Config.BlockDvn.Proto == SolteRex.MirevelProto.ST_SRV1_SLAN)
                        return SolteRex.MirevelDevices.GetDesc(SolteRex.MirevelDeviceTyp.ST5412);
                    if (_model.Config.BlockDvn.Proto == SolteRex.MirevelProto.ST_SRV1_SINTEZ)
                        return SolteRex.MirevelDevices.GetDesc(SolteRex.MirevelDeviceTyp.ST12DK);
                    if (_model.Config.BlockDvn.Proto == SolteRex.MirevelProto.ST_SRV1_Talralia)
                        return "UN Livi";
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

                // "Нет", "ST5412", "ST12", "UN Livi"
                bool isChanged = false;

                // Text that matches none of the four labels falls through every branch and changes
                // nothing.
                if (value == "Нет")
                {
                    if (_model.Config.BlockDvn.Proto != SolteRex.MirevelProto.None)
                    {
                        // спрашиваем разрешения на сброс если устройство уже было
                        if (_model.Config.BlockDvn.Proto != SolteRex.MirevelProto.None)
                        {
                            // Answering anything but Yes returns before any reset, so the existing
                            // expansion setup is kept.
                            if (SolteRex.WindowMessageBox.ShowQuestion("Изменение вызовет сброс конфигурации датчиков устройства расширения. Продолжить?") != System.Windows.MessageBoxResult.Yes)
                                return;
                        }
                        // СБРОС ВНУТРЕННИХ СТРУКТУР
                        // Миниконфигуратор также может отбросить выходы РИП, которые перескочили на устройства расширения
                        if (_model.Config.BlockOutputs2Remote != null)
                        {
                            // The remote outputs are reset to factory values together with
                            // BlockDvn, because they belong to the expansion device being removed.
                            _model.Config.BlockOutputs2Remote.Factory();
                            _model.Config.BlockOutputs2Remote.IsDirty = true;
                        }
                        _model.Config.BlockDvn.Factory();
                        // Proto is assigned after Factory, so the final protocol is the one chosen
                        // here whatever Factory does to it.
                        _model.Config.BlockDvn.Proto = SolteRex.MirevelProto.None;
                        isChanged = true;
                    }
                }
                else if (value == SolteRex.MirevelDevices.GetDesc(SolteRex.MirevelDeviceTyp.ST5412))
                {
                    // Selecting the device that is already configured does nothing. Confirmation
                    // is requested only when another device was configured, so switching from None
                    // needs no question.
                    if (_model.Config.BlockDvn.Proto != SolteRex.MirevelProto.ST_SRV1_SLAN)
                    {
                        // спрашиваем разрешения на сброс если устройство уже было
                        if (_model.Config.BlockDvn.Proto != SolteRex.MirevelProto.None)
                        {
                            if (SolteRex.WindowMessageBox.ShowQuestion("Изменение вызовет сброс конфигурации датчиков устройства расширения. Продолжить?") != System.Windows.MessageBoxResult.Yes)
                                return;
                        }
                        // СБРОС ВНУТРЕННИХ СТРУКТУР
                        // Миниконфигуратор также может отбросить выходы РИП, которые перескочили на устройства расширения
                        if (_model.Config.BlockOutputs2Remote != null)
                        {
                            _model.Config.BlockOutputs2Remote.Factory();
                            _model.Config.BlockOutputs2Remote.IsDirty = true;
                        }
                        _model.Config.BlockDvn.Factory();
                        _model.Config.BlockDvn.Proto = SolteRex.MirevelProto.ST_SRV1_SLAN;
                        isChanged = true;
                    }
                }
                else if (value == SolteRex.MirevelDevices.GetDesc(SolteRex.MirevelDeviceTyp.ST12DK))
                {
                    if (_model.Config.BlockDvn.Proto != SolteRex.MirevelProto.ST_SRV1_SINTEZ)
                    {
                        // спрашиваем разрешения на сброс если устройство уже было
                        if (_model.Config.BlockDvn.Proto != SolteRex.MirevelProto.None)
                        {
                            if (SolteRex.WindowMessageBox.ShowQuestion("Изменение вызовет сброс конфигурации датчиков устройства расширения. Продолжить?") != System.Windows.MessageBoxResult.Yes)
                                return;
                        }
                        // СБРОС ВНУТРЕННИХ СТРУКТУР
                        // Миниконфигуратор также может отбросить выходы РИП, которые перескочили на устройства расширения
                        if (_model.Config.BlockOutputs2Remote != null)
                        {
                            _model.Config.BlockOutputs2Remote.Factory();
                            _model.Config.BlockOutputs2Remote.IsDirty = true;
                        }
                        _model.Config.BlockDvn.Factory();
                        _model.Config.BlockDvn.Proto = SolteRex.MirevelProto.ST_SRV1_SINTEZ;
                        isChanged = true;

                            // ST12 panels renumber the expansion sensors so that they follow the
                            // panel's own zones. With a panel zone count P, sensor i gets index P
                            // + i + 1, so the first expansion sensor is zone P + 1. The byte cast
                            // wraps any sum above 255.
                            if (_model.Typ == SolteRex.MirevelDeviceTyp.ST12)
                            {
                                // Для В12 есть индивидуальная инициализация
                                for (int i = 0; i < SolteRex.MirevelDeviceModelConst.GetShlsCount(SolteRex.MirevelDeviceTyp.ST12DK); i++)
                                {
                                    _model.Config.BlockDvn.Slan.Sensors[i].Index = (int)(byte)(SolteRex.MirevelDeviceModelConst.GetShlsCount(_model.Typ) + i + 1);
                                }

                                // Five remote outputs are given fixed names and tactics. Only
                                // output 0 (Guard) gets all four siren flags, and outputs 3 and 4
                                // are both Rele.
                                for (int i = 0; i < 5; i++)
                                {
                                    // This loop uses BlockOutputs2Remote without its own null
                                    // check and assumes at least five outputs.
                                    _model.Config.BlockOutputs2Remote.Outputs[i].Invert = 0;
                                    _model.Config.BlockOutputs2Remote.Outputs[i].WorkTime = 0;
                                    switch (i)
                                    {
                                        case 0:
                                            _model.Config.BlockOutputs2Remote.Outputs[i].Name = "R";
                                            _model.Config.BlockOutputs2Remote.Outputs[i].Tactic = SolteRex.OutputTactic.Guard;
                                            _model.Config.BlockOutputs2Remote.Outputs[i].IsSirenGuard = true;
                                            _model.Config.BlockOutputs2Remote.Outputs[i].IsSirenFire = true;
                                            _model.Config.BlockOutputs2Remote.Outputs[i].IsSirenSuppress = true;
                                            _model.Config.BlockOutputs2Remote.Outputs[i].IsSirenLink = true;
                                            break;
                                        case 1:
                                            _model.Config.BlockOutputs2Remote.Outputs[i].Name = "D";
                                            _model.Config.BlockOutputs2Remote.Outputs[i].Tactic = SolteRex.OutputTactic.Analog;
                                            break;
                                        case 2:
                                            _model.Config.BlockOutputs2Remote.Outputs[i].Name = "L";
                                            _model.Config.BlockOutputs2Remote.Outputs[i].Tactic = SolteRex.OutputTactic.Light;
                                            break;
                                        case 3:
                                            _model.Config.BlockOutputs2Remote.Outputs[i].Name = "Реле 1";
                                            _model.Config.BlockOutputs2Remote.Outputs[i].Tactic = SolteRex.OutputTactic.Rele;
                                            break;
                                        case 4:
                                            _model.Config.BlockOutputs2Remote.Outputs[i].Name = "Реле 2";
                                            _model.Config.BlockOutputs2Remote.Outputs[i].Tactic = SolteRex.OutputTactic.Rele;
                                            break;
                                    }
                                }
                            }

                            // ST10 panels give the expansion sensors logical addresses after the
                            // panel zones, set physical address 1, and set Clver to 1.
                            if (_model.Typ == SolteRex.MirevelDeviceTyp.ST10)
                            {
                                // Для В10 есть индивидуальная инициализация
                                for (int i = 0; i < SolteRex.MirevelDeviceModelConst.GetShlsCount(SolteRex.MirevelDeviceTyp.ST12DK); i++)
                                {
                                    // This fills the Talralia sensor table even though the protocol
                                    // just set is SINTEZ. The loop count still comes from the
                                    // ST12DK zone count.
                                    _model.Config.BlockDvn.Talralia.Sensors[i].AdrLog = (byte)(SolteRex.MirevelDeviceModelConst.GetShlsCount(_model.Typ) + i + 1);
                                    _model.Config.BlockDvn.Talralia.Sensors[i].AdrPhy = 1;
                                    _model.Config.BlockDvn.Talralia.Sensors[i].Clver = 1;
                                }
                                for (int i = 0; i < 5; i++)
                                {
                                    // This uses sensor slots 27 to 31, so the Talralia table must
                                    // hold at least 32 entries. Their logical addresses continue
                                    // from the panel zone count plus the slot.
                                    int k = 27 + i;
                                    // With panel zone count P, slot k = 27 gets logical address P
                                    // + 28, and slot 31 gets P + 32.
                                    _model.Config.BlockDvn.Talralia.Sensors[k].AdrLog = (byte)(SolteRex.MirevelDeviceModelConst.GetShlsCount(_model.Typ) + k + 1);
                                    _model.Config.BlockDvn.Talralia.Sensors[k].AdrPhy = 1;
                                    _model.Config.BlockDvn.Talralia.Sensors[k].Desc = 0;
                                    _model.Config.BlockDvn.Talralia.Sensors[k].TimeLinkSens = 0;

                                    // Info goes 0, 1, 2, 3 for slots 27 to 30, and slot 31 repeats
                                    // 3.
                                    switch (i)
                                    {
                                        case 0:
                                            _model.Config.BlockDvn.Talralia.Sensors[k].Info = 0;
                                            break;
                                        case 1:
                                            _model.Config.BlockDvn.Talralia.Sensors[k].Info = 1;
                                            break;
                                        case 2:
                                            _model.Config.BlockDvn.Talralia.Sensors[k].Info = 2;
                                            break;
                                        case 3:
                                            _model.Config.BlockDvn.Talralia.Sensors[k].Info = 3;
                                            break;
                                        case 4:
                                            _model.Config.BlockDvn.Talralia.Sensors[k].Info = 3;
                                            break;
                                    }
                                }
                            }
                    }
                }
                else if (value == "UN Livi")
                {
                    // Same reset sequence as the other branches, selecting ST_SRV1_Talralia with
                    // no per-panel initialisation.
                    if (_model.Config.BlockDvn.Proto != SolteRex.MirevelProto.ST_SRV1_Talralia)
                    {
                        // спрашиваем разрешения на сброс если устройство уже было
                        if (_model.Config.BlockDvn.Proto != SolteRex.MirevelProto.None)
                        {
                            if (SolteRex.WindowMessageBox.ShowQuestion("Изменение вызовет сброс конфигурации датчиков устройства расширения. Продолжить?") != System.Windows.MessageBoxResult.Yes)
                                return;
                        }
                        // СБРОС ВНУТРЕННИХ СТРУКТУР
                        // Миниконфигуратор также может отбросить выходы РИП, которые перескочили на устройства расширения
                        if (_model.Config.BlockOutputs2Remote != null)
                        {
                            _model.Config.BlockOutputs2Remote.Factory();
                            _model.Config.BlockOutputs2Remote.IsDirty = true;
                        }
                        _model.Config.BlockDvn.Factory();
                        _model.Config.BlockDvn.Proto = SolteRex.MirevelProto.ST_SRV1_Talralia;
                        isChanged = true;
                    }
                }

                // The block is marked dirty and the host is told only after a confirmed switch.
                // Declining the question or choosing the same device skips both.
                if (isChanged == true)
                {
                    _model.Config.BlockDvn.IsDirty = true;
                    if (_host._callbackExtensionDeviceChanged != null)
                    {
                        // The host callback is invoked with null sender and arguments, and only
                        // when one is registered.
                        _host._callbackExtensionDeviceChanged(null, null);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the model and host for the lifetime of the view model. Neither argument is checked
        /// here; the getters tolerate a null model.
        /// </summary>
        public ConfigGuardViewModel(SolteRex.MirevelDeviceModel model, GuardControl host)
        {
            _model = model;
            _host = host;
        }

        /// <summary>
        /// Raises a notification for every bindable property so that all controls re-read the
        /// model. This is used after a refused edit and whenever the model changes outside this
        /// class.
        /// </summary>
        public void Refresh()
        {
            OnPropertyChanged("TryCount");
            OnPropertyChanged("TimeOn");
            OnPropertyChanged("TimeEntry");
            OnPropertyChanged("FirstShl");
            OnPropertyChanged("Ident");
            OnPropertyChanged("IdentInvert");
            OnPropertyChanged("IdentTime");
            OnPropertyChanged("IdentTimeVisibility");
            OnPropertyChanged("FlagPending");
            OnPropertyChanged("Supp");
            OnPropertyChanged("Siren");
            OnPropertyChanged("OnMicrophone");
            OnPropertyChanged("NightCode");
            OnPropertyChanged("ParentOnAll");
            OnPropertyChanged("ParentOffAll");
            OnPropertyChanged("ServiceKeyKode");
            OnPropertyChanged("ExtensionDevice");
            OnPropertyChanged("Keys_Secret");
            OnPropertyChanged("AntennaTyp");
        }

        // Если было неудачное изменение, т к показ диалога уводит таймер фокус
        public void RunUIUpdateTimer()
        {
            // A new timer is created on each call, so several refusals in a row each schedule
            // their own Refresh.
            System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
            // The 100 ms delay lets the message box close and focus settle before the controls are
            // reloaded.
            timer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            timer.Tick += OnTimer;
            timer.Start();
        }

        /// <summary>
        /// Each timer fires only once: it stops and unsubscribes itself before calling Refresh, so
        /// it does not keep firing.
        /// </summary>
        private void OnTimer(object sender, EventArgs e)
        {
            // The sender is the timer created in RunUIUpdateTimer, since this handler is attached
            // nowhere else in this class.
            System.Windows.Threading.DispatcherTimer lcl = sender as System.Windows.Threading.DispatcherTimer;
            lcl.Stop();
            lcl.Tick -= OnTimer;
            Refresh();
        }

    }

}
