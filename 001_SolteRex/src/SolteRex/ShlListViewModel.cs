/*
 * Presents one Shl row of a MirevelDeviceModel to WPF bindings as bindable properties. Each getter
 * reads a field of the row's DeviceBlockShl entry. Each setter writes that field back, raises
 * change notifications and sets IsDirty on the config block it touched. The constructor fixes the
 * host ShlViewModel and the row index, and ApplyViewModel binds the model; until it is called,
 * getters return empty defaults and setters do nothing. Every flag accessor picks its source the
 * same way: the common block through ShlCommonBlockGet, or the BlockDvn Slan or Talralia sensor
 * array when the row belongs to an extension device. Partition, playlist and label properties work
 * on BlockPartite/BlockPartite3, BlockPlaylist and BlockStrings instead, and some flag setters
 * call each other to keep conflicting flags off.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using System;
using System.Windows.Forms;
using Application = System.Windows.Application;


namespace SolteRex
{
    /// <summary>
    /// This is a view model for one loop row. It reads from and writes to either the panel's common
    /// loop block or, for extension loops, the Slan or Talralia sensor array of BlockDvn. Every edit
    /// marks the owning block dirty so it gets written back.
    /// </summary>
    public class ShlListViewModel : ModuleNotifyBase   // Can not make it as struct! Cause it is must be passed by reference.
    {
        #region Constructor
        /// <summary>
        /// The row starts unbound: _model stays null until ApplyViewModel runs, so every getter
        /// returns its empty or default value and every setter returns without effect. The index
        /// never changes after construction. It addresses this row in the common Shl block, in the
        /// Slan and Talralia sensor arrays, in BlockStrings, in the partite arrays and in the
        /// playlist reference table.
        /// </summary>
        public ShlListViewModel(ShlViewModel hostVM, int idx)
        {
            _hostObj = hostVM;
            _idx = idx;
            // Pause edits start out fully active: they spread to the host's group when a modifier
            // key is held, and they recheck time entries when Pause is turned on. A caller can set
            // this to true to suppress both, for example while applying values in bulk.
            IsSkipCheckTimeEntries = false;
            _isForExtensionDevice = false;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Rebinds the row to a device model and switches between common-block and extension-sensor
        /// addressing. The same instance can be reused for another model or mode, because every
        /// accessor reads _model and _isForExtensionDevice fresh on each call.
        /// </summary>
        public void ApplyViewModel(MirevelDeviceModel model, bool isForExtensionDevice)
        {
            // The mode flag is stored before the model so that any getter reached while the
            // notifications below are handled already sees the matching addressing mode.
            _isForExtensionDevice = isForExtensionDevice;
            _model = model;
            // With a null model, no notifications are raised, so bound controls keep whatever they
            // last read until the view asks again.
            if (model != null)
            {
                // Update all fields.
                OnPropertyChanged("Index");
                // TypItems is announced before Typ so that a bound list box has its new item set
                // before it tries to select the current type text.
                OnPropertyChanged("TypItems");
                OnPropertyChanged("Typ");
                OnPropertyChanged("TypEna");
                OnPropertyChanged("RazdelItems");
                OnPropertyChanged("RazdelItemSelected");
                OnPropertyChanged("PlaylistItems");
                OnPropertyChanged("PlaylistItemSelected");
                OnPropertyChanged("FlagInfo");
                OnPropertyChanged("Quick");
                OnPropertyChanged("Pause");
                OnPropertyChanged("Auto");
                OnPropertyChanged("Always");
                OnPropertyChanged("Invert");
                OnPropertyChanged("Quiet");
                OnPropertyChanged("Night");
                OnPropertyChanged("Sched");
                OnPropertyChanged("Policy");
                OnPropertyChanged("ShlText");
            }
        }
        #endregion

        #region Properties
        #region Index
        /// <summary>
        /// Raw zero-based position of the row as given to the constructor. TypItems uses it to
        /// special-case rows 4 and 5 of stMirevelDt360.
        /// </summary>
        public int Ix
        {
            get
            {
                return _idx;
            }
        }

        /// <summary>
        /// Number shown to the user for this row, which is 0 while no model is bound.
        /// </summary>
        public int Index 
        {
            get 
            {
                if (_model != null)
                {
                    if (_isForExtensionDevice)
                    {
                        // Extension rows are numbered after all of the panel's own Shl entries,
                        // one-based. For example, if GetShlsCount returns 8 for the panel type,
                        // extension row _idx 0 shows as 9 and _idx 3 shows as 12.
                        return MirevelDeviceModelConst.GetShlsCount(_model.Typ) + _idx + 1;
                    }
                    else
                    {
                        // For panel rows, the number comes from the Index stored in the common
                        // block entry rather than from _idx. It is then passed through
                        // ShlOriginalToFlexible, so the displayed number follows the model's
                        // flexible numbering when that applies.
                        int shlIndex = _model.ShlCommonBlockGet(_idx).Index;
                        return _model.ShlOriginalToFlexible(shlIndex);
                    }
                }
                else
                {
                    return 0;
                }
            }
        }
        #endregion

        #region Typ
        /// <summary>
        /// Builds the display texts offered in the type selector. The list is rebuilt on every read
        /// from the device type, the firmware version and the row position. The texts must match
        /// the strings the Typ setter compares against, because the setter maps the chosen text
        /// back to a MirevelShlTyp. The list is empty when no model is bound.
        /// </summary>
        public List<string> TypItems
        {
            get
            {
                List<string> items = new List<string>();
                if (_model != null)
                {
                    // Extension rows list the types of stExtensionDevice using their plain ToText
                    // form, with no resource lookup and no extra entries.
                    if (_isForExtensionDevice)
                    {
                        foreach (MirevelShlTyp typ in MirevelDeviceModelConst.GetShlsTyp(MirevelDeviceTyp.stExtensionDevice))
                        {
                            items.Add(typ.ToText());
                        }
                    }
                    else
                    {
                        // Panel rows walk the device's type list in order, and each type either is
                        // skipped (continue) or adds exactly one text. The appended entries after
                        // the loop always follow these.
                        foreach (MirevelShlTyp typ in MirevelDeviceModelConst.GetShlsTyp(_model.Typ))
                        {
                            // For these four device types, Guard is offered as the "guard input"
                            // resource text instead of the normal guard text. The Typ setter
                            // accepts both texts as Guard.
                            if ((_model.Typ == MirevelDeviceTyp.stStsDoor) ||
                                (_model.Typ == MirevelDeviceTyp.stMirevelR08) ||
                                (_model.Typ == MirevelDeviceTyp.stMirevelR04SpartanRemote) ||
                                (_model.Typ == MirevelDeviceTyp.stMirevelDt360))
                            {
                                if (typ == MirevelShlTyp.Guard)
                                {
                                    // On stMirevelDt360, rows 4 and 5 never offer Guard. The check
                                    // has to sit here because this branch ends with continue, so
                                    // the row filter further down would never see Guard for these
                                    // device types.
                                    if ((_model.Typ == MirevelDeviceTyp.stMirevelDt360) && ((Ix == 4) || (Ix == 5)))
                                        continue;
                                    items.Add(Application.Current.FindResource("shlsTypGuardInput").ToString());
                                    continue;
                                }
                            }
                            // For these device types, FirePcn is shown as a fixed literal label
                            // rather than a resource string. The Typ setter recognises that same
                            // literal, including its trailing space, so the two must stay
                            // identical.
                            if ((_model.Typ == MirevelDeviceTyp.stKbrotus) ||
                                (_model.Typ == MirevelDeviceTyp.stSmk8) ||
                                (_model.Typ == MirevelDeviceTyp.stStrim) ||
                                (_model.Typ == MirevelDeviceTyp.stStrKrab) ||
                                (_model.Typ == MirevelDeviceTyp.stStpe) ||
                                (_model.Typ == MirevelDeviceTyp.stStplUpt) ||
                                (_model.Typ == MirevelDeviceTyp.stStrIm) ||
                                (_model.Typ == MirevelDeviceTyp.stStrDim) ||
                                (_model.Typ == MirevelDeviceTyp.stStimM) ||
                                (_model.Typ == MirevelDeviceTyp.stSmk8pro))
                            {
                                if (typ == MirevelShlTyp.FirePcn)
                                {
                                    items.Add("Пожарный ");
                                    continue;
                                }
                            }
                            // Tech is left out for stDaskh firmware below 2.4.1 and for
                            // stExtensionDevice firmware below 1.0.1. This only happens when the
                            // block version is known; with an unknown version, Tech stays in the
                            // list.
                            if ((typ == MirevelShlTyp.Tech)
                             && (((_model.Typ == MirevelDeviceTyp.stDaskh)
                               && _model.Config.BlockVersion.IsVerKnown() 
                               && _model.Config.BlockVersion.IsVerBelow(2, 4, 1))
                               || ((_model.Typ == MirevelDeviceTyp.stExtensionDevice)
                                && _model.Config.BlockVersion.IsVerKnown()
                                && _model.Config.BlockVersion.IsVerBelow(1, 0, 1))
                                   ))
                            {
                                continue;   // skip it
                            }

                            // On stMirevelDt360, row 4 keeps only FirePcn and row 5 keeps nothing
                            // from the base list. Row 5 therefore ends up offering just the panic
                            // button added below, plus the off entry if that applies.
                            if ((_model.Typ == MirevelDeviceTyp.stMirevelDt360) 
                             && (((Ix == 4) && (typ != MirevelShlTyp.FirePcn)) || (Ix == 5))
                            )
                                continue;   // skip it

                            // Known types are replaced by their resource texts, and any other type
                            // keeps its ToText form. The FirePcn, Tech, None, Guard and Fire texts
                            // here are the ones the Typ setter matches.
                            string txt = typ.ToText();
                            if (typ == MirevelShlTyp.FirePcn)
                            {
                                txt = Application.Current.FindResource("shlsTypFireInput").ToString();
                            }
                            else if (typ == MirevelShlTyp.Tech)
                            {
                                txt = Application.Current.FindResource("shlsTypTech").ToString();
                            }
                            else if (typ == MirevelShlTyp.None)
                            {
                                txt = Application.Current.FindResource("typOff").ToString();
                            }
                            else if (typ == MirevelShlTyp.Guard)
                            {
                                txt = Application.Current.FindResource("shlsTypGuard").ToString();
                            }
                            else if (typ == MirevelShlTyp.Fire)
                            {
                                txt = Application.Current.FindResource("shlsTypFire").ToString();
                            }
                            else if (typ == MirevelShlTyp.Emerg)
                            {
                                txt = Application.Current.FindResource("shlsTypEmerg").ToString();
                            }
                            else if (typ == MirevelShlTyp.DefectIn)
                            {
                                txt = Application.Current.FindResource("shlsTypDefectIn").ToString();
                            }
                            else if (typ == MirevelShlTyp.FireIn)
                            {
                                txt = Application.Current.FindResource("shlsTypFireIn").ToString();
                            }
                            else if (typ == MirevelShlTyp.Birp)
                            {
                                txt = Application.Current.FindResource("shlsTypBirp").ToString(); ;
                            }
                            items.Add(txt);
                        }
                        // Adds three pseudo-types (panic button, water leak, gas leak) for the
                        // listed devices. The setter stores each of them as Guard plus a mark
                        // flag. Version-gated devices qualify when their version is unknown or not
                        // below the threshold; for example, stBrand at 1.3.x is left out, while
                        // stBrand at 1.4.1 or with an unknown version is included. stMirevelDt360
                        // qualifies only on rows other than 4 and 5.
                        if ((_model.Typ == MirevelDeviceTyp.stMirevelRt361) 
                            && ((_model.Config.BlockVersion.IsVerKnown() == false) || (_model.Config.BlockVersion.IsVerBelow(1, 1, 1) == false))
                            || (_model.Typ == MirevelDeviceTyp.stStrKrab)
                            || (_model.Typ == MirevelDeviceTyp.stStpe)
                            || (_model.Typ == MirevelDeviceTyp.stStplUpt)
                            || (_model.Typ == MirevelDeviceTyp.stStrIm)
                            || (_model.Typ == MirevelDeviceTyp.stStrDim)
                            || (_model.Typ == MirevelDeviceTyp.stStimM)
                            || ((_model.Typ == MirevelDeviceTyp.stMirevelDt360) && ((Ix != 4) && (Ix != 5)))
                            || (_model.Typ == MirevelDeviceTyp.stKbrotus)
                            || (_model.Typ == MirevelDeviceTyp.stSmk8)
                            || (_model.Typ == MirevelDeviceTyp.stStrim)
                            || (_model.Typ == MirevelDeviceTyp.stStalker)
                            || (_model.Typ == MirevelDeviceTyp.stDy)
                            || (_model.Typ == MirevelDeviceTyp.stMetapult)
                            || (_model.Typ == MirevelDeviceTyp.stStalker2)
                            || (_model.Typ == MirevelDeviceTyp.stCascade)
                            || (_model.Typ == MirevelDeviceTyp.stUniversal)
                            || (_model.Typ == MirevelDeviceTyp.stUniversal2)
                            || (_model.Typ == MirevelDeviceTyp.stUniversal3)
                            || (_model.Typ == MirevelDeviceTyp.stBrand) && ((_model.Config.BlockVersion.IsVerKnown() == false) || (_model.Config.BlockVersion.IsVerBelow(1, 4, 1) == false))
                            || (_model.Typ == MirevelDeviceTyp.stDanko) && ((_model.Config.BlockVersion.IsVerKnown() == false) || (_model.Config.BlockVersion.IsVerBelow(1, 1, 3) == false))
                            || (_model.Typ == MirevelDeviceTyp.stPeranForte) && ((_model.Config.BlockVersion.IsVerKnown() == false) || (_model.Config.BlockVersion.IsVerBelow(1, 4, 3) == false))
                            || (_model.Typ == MirevelDeviceTyp.stIrit) && ((_model.Config.BlockVersion.IsVerKnown() == false) || (_model.Config.BlockVersion.IsVerBelow(2, 9, 1) == false))
                            || (_model.Typ == MirevelDeviceTyp.stGrunt) && ((_model.Config.BlockVersion.IsVerKnown() == false) || (_model.Config.BlockVersion.IsVerBelow(1, 2, 3) == false))
                            || (_model.Typ == MirevelDeviceTyp.stTalralia) && ((_model.Config.BlockVersion.IsVerKnown() == false) || (_model.Config.BlockVersion.IsVerBelow(0, 0, 3) == false))
                            || (_model.Typ == MirevelDeviceTyp.stKatran)
                            || (_model.Typ == MirevelDeviceTyp.stSlan)
                            || (_model.Typ == MirevelDeviceTyp.stSmk8pro)
                            || (_model.Typ == MirevelDeviceTyp.stMirevelSmr07))
                        {
                            items.Add(Application.Current.FindResource("shlsTypPanicButton").ToString());
                            items.Add(Application.Current.FindResource("shlsTypWaterLeak").ToString());
                            items.Add(Application.Current.FindResource("shlsTypGasLeak").ToString());
                        }

                        // Row 5 of stMirevelDt360 gets the panic button on its own, because the
                        // block above excludes that row.
                        if ((_model.Typ == MirevelDeviceTyp.stMirevelDt360) && (Ix == 5))
                            items.Add(Application.Current.FindResource("shlsTypPanicButton").ToString());

                        // The off entry goes last. It is offered when BlockShls reports
                        // IsShlTypNoneSupported, and always for stMirevelSmr07 even without
                        // BlockShls.
                        if (_model.Config.BlockShls != null && _model.Config.BlockShls.IsShlTypNoneSupported || (_model.Typ == MirevelDeviceTyp.stMirevelSmr07))
                        {
                            items.Add(Application.Current.FindResource("typOff").ToString());
                        }
                    }
                }
                return items;
            }
        }
        /// <summary>
        /// Get or Set Type of this channel.
        /// </summary>
        public string Typ
        {
            // Returns the current type as display text. Extension types other than stSlan and
            // stTalralia return an empty string.
            get
            {
                if (_model != null)
                {
                    if (_isForExtensionDevice)
                    {
                        if (_model.Typ == MirevelDeviceTyp.stSlan)
                        {
                            return _model.Config.BlockDvn.Slan.Sensors[_idx].Typ.ToText();
                        }
                        else if (_model.Typ == MirevelDeviceTyp.stTalralia)
                        {
                            return _model.Config.BlockDvn.Talralia.Sensors[_idx].Shl.Typ.ToText();
                        }
                        else
                        {
                            // For extension types other than Slan and Talralia, every accessor is a
                            // no-op that returns an empty or default value.
                            return "";
                        }
                    }
                    else
                    {
                        // Panel rows get their text from the model's TypStrGet rather than from
                        // the resource mapping used by TypItems.
                        return _model.TypStrGet(_idx);
                    }
                }
                else
                {
                    return "";
                }
            }
            // Maps a selected display text back to a MirevelShlTyp on the row's entry. A null
            // value, an unbound model or a text that matches no branch leaves everything
            // unchanged. Each branch writes only when the stored state differs, and only a write
            // triggers the dirty flag and the refresh further down.
            set 
            {
                if ((_model != null) && (value != null))
                {
                    // The target entry is picked once here, so all branches below write to the
                    // same DeviceBlockShl whichever array it comes from.
                    DeviceBlockShl shl;
                    if (_isForExtensionDevice)
                    {
                        if (_model.Typ == MirevelDeviceTyp.stSlan)
                        {
                            shl = _model.Config.BlockDvn.Slan.Sensors[_idx];
                        }
                        else if (_model.Typ == MirevelDeviceTyp.stTalralia)
                        {
                            shl = _model.Config.BlockDvn.Talralia.Sensors[_idx].Shl;
                        }
                        else
                        {
                            // Extension devices other than stSlan and stTalralia have no sensor
                            // array here, so the edit is dropped.
                            return;
                        }
                    }
                    else
                    {
                        shl = _model.ShlCommonBlockGet(_idx);
                    }
                    bool isChanged = false;
                    if ((value == Application.Current.FindResource("shlsTypGuard").ToString()) 
                     || (value == Application.Current.FindResource("shlsTypGuardInput").ToString()))
                    {
                        // Choosing plain Guard also counts as a change when the entry is already
                        // Guard but carries a panic, water or gas mark. This way, switching from
                        // one of those pseudo-types back to Guard still goes through the change
                        // path.
                        if ((shl.Typ != MirevelShlTyp.Guard) || shl.IsMark_Kts || shl.IsMark_Water || shl.IsMark_Gas)
                        {
                            shl.Typ = MirevelShlTyp.Guard;
                            isChanged = true;
                        }
                    }
                    else if (value == Application.Current.FindResource("shlsTypFire").ToString())
                    {
                        if(shl.Typ != MirevelShlTyp.Fire)
                        {
                            shl.Typ = MirevelShlTyp.Fire;
                            isChanged = true;
                        }
                    }
                    else if (value == Application.Current.FindResource("shlsTypTech").ToString())
                    {
                        if(shl.Typ != MirevelShlTyp.Tech)
                        {
                            shl.Typ = MirevelShlTyp.Tech;
                            isChanged = true;
                        }
                    }
                    else if (value == Application.Current.FindResource("shlsTypFireInput").ToString() || value == "Пожарный ")
                    {
                        // Both the FirePcn resource text and the fixed literal used by TypItems
                        // for some device types resolve to FirePcn.
                        if(shl.Typ != MirevelShlTyp.FirePcn)
                        {
                            shl.Typ = MirevelShlTyp.FirePcn;
                            isChanged = true;
                        }
                    }
                    else if (value == Application.Current.FindResource("shlsTypEmerg").ToString())
                    {
                        if (shl.Typ != MirevelShlTyp.Emerg)
                        {
                            shl.Typ = MirevelShlTyp.Emerg;
                            isChanged = true;
                        }
                    }
                    else if (value == Application.Current.FindResource("shlsTypBirp").ToString())
                    {
                        if (shl.Typ != MirevelShlTyp.Birp)
                        {
                            shl.Typ = MirevelShlTyp.Birp;
                            isChanged = true;
                        }
                    }
                    else if (value == Application.Current.FindResource("shlsTypPanicButton").ToString())
                    {
                        // A panic button is stored as Guard with IsMark_Kts set, and Auto and
                        // Always are forced on as well. The water-leak and gas-leak branches below
                        // follow the same pattern with their own mark flags.
                        if((shl.Typ != MirevelShlTyp.Guard) || (shl.IsMark_Kts == false))
                        {
                            shl.Typ = MirevelShlTyp.Guard;
                            shl.IsMark_Kts = true;
                            shl.Auto = true;
                            shl.Always = true;
                            isChanged = true;
                        }
                    }
                    else if (value == Application.Current.FindResource("shlsTypWaterLeak").ToString())
                    {
                        if((shl.Typ != MirevelShlTyp.Guard) || (shl.IsMark_Water == false))
                        {
                            shl.Typ = MirevelShlTyp.Guard;
                            shl.IsMark_Water = true;
                            shl.Auto = true;
                            shl.Always = true;
                            isChanged = true;
                        }
                    }
                    else if (value == Application.Current.FindResource("shlsTypGasLeak").ToString())
                    {
                        if((shl.Typ != MirevelShlTyp.Guard) || (shl.IsMark_Gas == false))
                        {
                            shl.Typ = MirevelShlTyp.Guard;
                            shl.IsMark_Gas = true;
                            shl.Auto = true;
                            shl.Always = true;
                            isChanged = true;
                        }
                    }
                    else if (value == Application.Current.FindResource("typOff").ToString())
                    {
                        // The off text stores MirevelShlTyp.None.
                        if(shl.Typ != MirevelShlTyp.None)
                        {
                            shl.Typ = MirevelShlTyp.None;
                            isChanged = true;
                        }
                    }
                    else if(value == Application.Current.FindResource("shlsTypFireIn").ToString())
                    {
                        if(shl.Typ != MirevelShlTyp.FireIn)
                        {
                            shl.Typ = MirevelShlTyp.FireIn;
                            isChanged = true;
                        }
                    }
                    else if(value == Application.Current.FindResource("shlsTypDefectIn").ToString())
                    {
                        if(shl.Typ != MirevelShlTyp.DefectIn)
                        {
                            shl.Typ = MirevelShlTyp.DefectIn;
                            isChanged = true;
                        }
                    }

                    // Only a real change marks a block dirty and refreshes the view, so
                    // reselecting the current type causes no write-back.
                    if (isChanged)
                    {
                        // Extension edits dirty the whole BlockDvn. Panel edits go through the
                        // model's ShlCommonBlockSetDirty, which decides which block that is.
                        if (_isForExtensionDevice == true)
                        {
                            _model.Config.BlockDvn.IsDirty = true;
                        }
                        else
                        {
                            _model.ShlCommonBlockSetDirty(true);
                        }
                        shl.DecideShlTypDetailed();  // Typ always link with TypDetailed
                        // A type change can also change the flag bits (the panic, water and gas
                        // branches set Auto and Always), so every flag, the detailed type,
                        // FlagInfo and the icon visibility are re-announced together.
                        OnPropertyChanged("Quick");
                        OnPropertyChanged("Pause");
                        OnPropertyChanged("Auto");
                        OnPropertyChanged("Always");
                        OnPropertyChanged("Invert");
                        OnPropertyChanged("Quiet");
                        OnPropertyChanged("Night");
                        OnPropertyChanged("Sched");
                        OnPropertyChanged("Policy");
                        OnPropertyChanged("Typ");
                        OnPropertyChanged("TypDetailedStr");
                        OnPropertyChanged("FlagInfo");
                        OnPropertyChanged("IsTypeIconVisible");
                    }
                }
            }
        }
        /// <summary>
        /// The type selector is always enabled. ApplyViewModel still announces this property so a
        /// binding rereads it.
        /// </summary>
        public bool TypEna
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Read-only text of the detailed type. For extension sensors it comes from
        /// TypDetailedOverride, and for panel rows from the model's TypDetailedStrGet. The Typ
        /// setter re-announces it after DecideShlTypDetailed has run.
        /// </summary>
        public string TypDetailedStr
        {
            get 
            {
                if (_model != null)
                {
                    if (_isForExtensionDevice)
                    {
                        if (_model.Typ == MirevelDeviceTyp.stSlan)
                        {
                            return _model.Config.BlockDvn.Slan.Sensors[_idx].TypDetailedOverride.ToText();
                        }
                        else if (_model.Typ == MirevelDeviceTyp.stTalralia)
                        {
                            return _model.Config.BlockDvn.Talralia.Sensors[_idx].Shl.TypDetailedOverride.ToText();
                        }
                        else
                        {
                            return "";
                        }
                    }
                    else
                    {
                        return _model.TypDetailedStrGet(_idx);
                    }
                }
                else
                {
                    return "";
                }
            }
        }
        /// <summary>
        /// The icon is shown only when the current type text is one of the selector's entries and
        /// is not the off text. An entry missing from the list, such as a type filtered out for
        /// this firmware, hides the icon. The list is rebuilt on each read, so this getter does the
        /// full TypItems work every time.
        /// </summary>
        public System.Windows.Visibility IsTypeIconVisible
        {
            get
            {
                List<string> Items = TypItems;
                string TypValue = Typ;
                foreach (string i in Items)
                {
                    if (i == TypValue && TypValue != Application.Current.FindResource("typOff").ToString())
                    {
                        return Visibility.Visible;
                    }
                }
                return Visibility.Hidden;
            }
        }
        #endregion

        #region FlexibleFlex
        /// <summary>
        /// Exactly one of this property and the next is Visible while a model is bound, depending
        /// on IsSensorNumbersFlexible. Without a model, both are Collapsed.
        /// </summary>
        public Visibility IsShlsFixedVisible
        {
            get
            {
                if ((_model != null) && (_model.IsSensorNumbersFlexible() == false))
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }
        public Visibility IsShlsFlexibleVisible
        {
            get
            {
                if ((_model != null) && _model.IsSensorNumbersFlexible())
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }
        #endregion

        #region Partite
        /// <summary>
        /// Lists the partition numbers this row may be assigned to, as decimal strings. The list is
        /// empty for extension rows, when BlockPartite is missing, or when the firmware does not
        /// support it. stMirevelSmr07 reads the partition block of its DeviceSti model instead of
        /// its own.
        /// </summary>
        public List<string> RazdelItems
        {
            get
            {
                List<string> items = new List<string>();
                if ((_model != null) && (_isForExtensionDevice == false))
                {
                    MirevelDeviceModel model = _model;
                    if (_model.Typ == MirevelDeviceTyp.stMirevelSmr07)
                        model = _model.DeviceSti;
                    if ((model.Config.BlockPartite != null) && model.Config.BlockPartite.IsSupportedByFirmware)
                    {
                        // Each set bit i of SelfRazdelMask, for i from 0 to 15, adds the text of
                        // i. For example, a mask of 0x0005 yields "0" and "2".
                        for (int i = 0; i < 16; i++)
                        {
                            if (((model.Config.BlockPartite.SelfRazdelMask) & (1 << i)) != 0)
                            {
                                items.Add(i.ToString());
                            }
                        }
                    }
                }
                return items;
            }
        }
        /// <summary>
        /// Returns this row's stored partition number as text, or an empty string for extension
        /// rows or a missing block.
        /// </summary>
        public string RazdelItemSelected
        {
            get
            {
                if ((_model != null) && (_isForExtensionDevice == false))
                {
                    int idx = _idx;
                    MirevelDeviceModel model = _model;
                    // Rows 0 to 63 live in BlockPartite and higher rows in BlockPartite3 at an
                    // offset of 64. For example, _idx 70 reads BlockPartite3.Shls[6].
                    if(idx < 64)
                    {
                        if(model.Config.BlockPartite != null)
                        {
                            return model.Config.BlockPartite.Shls[idx].Razdel.ToString();
                        }
                        return "";
                    }
                    else
                    {
                        if (model.Config.BlockPartite3 != null)
                        {
                            return model.Config.BlockPartite3.Shls[idx - 64].Razdel.ToString();
                        }
                        return "";
                    }
                }
                else
                {
                    return "";
                }
            }
            // Moves the row to another partition after clamping and validating the value. A
            // rejected change leaves the stored value intact and schedules a refresh so the
            // selector snaps back. An accepted change dirties the partite block that was written
            // and recomputes the dependent model state.
            set 
            {
                if ((_model != null) && (value != null))
                {
                    if (_isForExtensionDevice == false)
                    {
                        int idx = _idx;
                        MirevelDeviceModel model = _model;
                        if ((model.Config.BlockPartite != null) && model.Config.BlockPartite.IsSupportedByFirmware)
                        {
                            int selfIndex = model.PartiteGetSelfNumber();
                            // The value is parsed as base 10 and kept only if it lies from the
                            // self partition number up to 15; anything else falls back to the self
                            // number. For example, with self number 2, "5" stays 5, while "1" and
                            // "20" both become 2.
                            byte itemNumber = ((value.ToByteEx(10) >= selfIndex) && (value.ToByteEx(10) < 16)) ? value.ToByteEx(10) : (byte)selfIndex;
                            byte oldRazdel;
                            if (idx < 64)
                            {
                                oldRazdel = model.Config.BlockPartite.Shls[idx].Razdel;
                            }
                            else
                            {
                                oldRazdel = model.Config.BlockPartite3.Shls[idx - 64].Razdel;
                            }
                            // Nothing is written, checked or recomputed when the clamped value
                            // equals the stored partition.
                            if (itemNumber != oldRazdel)
                            {
                                // The check uses the displayed Index, not _idx, so two rows with
                                // the same flexible number cannot share one partition. The warning
                                // names both the number and the target partition.
                                if (_model.IsSameFlexibleSensorExistInRazdel(Index, itemNumber))
                                {
                                    WindowMessageBox.ShowWarning(String.Format("Шлейф с номером {0} уже существует в разделе {1}, повторы не допускаются", Index, itemNumber));
                                    // The refresh is delayed by 100 ms through a one-shot timer,
                                    // so RazdelItemSelected is re-announced after this setter has
                                    // returned. The view then rereads the unchanged stored value
                                    // instead of keeping the rejected choice. OnTimer stops and
                                    // unhooks the timer.
                                    DispatcherTimer timer = new DispatcherTimer() { Interval = new TimeSpan(0, 0, 0, 0, 100) };
                                    timer.Tick += OnTimer;
                                    timer.Start();
                                    return;
                                }
                                // When the model reports that its Skp entries forbid the change,
                                // only a move back to the self partition is allowed. Any other
                                // target is refused with a warning and the same delayed refresh.
                                if (model.IsSkpProhibitsSelfRazdelChange() && (itemNumber != model.PartiteGetSelfNumber()))
                                {
                                    WindowMessageBox.ShowWarning("Для изменения раздела шлейфа, удалите все СКП из конфигурации устройства");
                                    DispatcherTimer timer = new DispatcherTimer() { Interval = new TimeSpan(0, 0, 0, 0, 100) };
                                    timer.Tick += OnTimer;
                                    timer.Start();
                                    return;
                                }
                                // The write goes to the block that matches the row's range, and
                                // only that block is flagged dirty.
                                if (idx < 64)
                                {
                                    model.Config.BlockPartite.Shls[idx].Razdel = itemNumber;
                                    model.Config.BlockPartite.IsDirty = true;
                                }
                                else
                                {
                                    model.Config.BlockPartite3.Shls[idx - 64].Razdel = itemNumber;
                                    model.Config.BlockPartite3.IsDirty = true;
                                }
                                // SetPartite2 runs before CheckTimeEntries, so the time entries
                                // are checked against the updated partition layout.
                                model.SetPartite2();
                                model.CheckTimeEntries();
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Playlist
        /// <summary>
        /// The first entry is the fixed "Стандартное" text, which the getter and setter treat as
        /// playlist reference 0. After it come the names of the 64 PlayFiles whose PlayMask has bit
        /// 0 set, each with ".wav" appended. The list is empty for extension rows or when the
        /// playlist block is missing or unsupported.
        /// </summary>
        public List<string> PlaylistItems
        {
            get
            {
                List<string> items = new List<string>();
                if ((_model != null) && (_isForExtensionDevice == false) && (_model.Config.BlockPlaylist != null) && _model.Config.BlockPlaylist.IsSupportedByFirmware)
                {
                    items.Add("Стандартное");
                    for (int i = 0; i < 64; i++)
                    {
                        // Bit 0 of PlayMask decides whether a file may be offered. The setter
                        // applies the same test, so a file can only be chosen if it appears here.
                        if ((_model.Config.BlockPlaylist.PlayFiles[i].PlayMask & 0x01) != 0)
                        {
                            items.Add(_model.Config.BlockPlaylist.PlayFiles[i].PlayFile + ".wav");
                        }
                    }

                }
                return items;
            }
        }
        public string PlaylistItemSelected
        {
            get
            {
                if ((_model != null) && (_isForExtensionDevice == false) && (_model.Config.BlockPlaylist != null) && _model.Config.BlockPlaylist.IsSupportedByFirmware)
                {
                    // Each row owns the reference byte at position 37 + _idx; for example, row 3
                    // uses PlayReferences[40]. A value of 0 means the default text, and any value
                    // n means PlayFiles[n - 1]. So a stored 5 shows PlayFiles[4] with ".wav".
                    byte playIndex = _model.Config.BlockPlaylist.PlayReferences[37 + _idx];
                    if (playIndex == 0)
                    {
                        return "Стандартное";
                    }
                    else
                    {
                        return _model.Config.BlockPlaylist.PlayFiles[playIndex - 1].PlayFile + ".wav";
                    }
                }
                else
                {
                    return "";
                }
            }
            // Writes the reference byte for this row. The default text stores 0; a file name
            // stores its one-based position.
            set
            {
                if ((_model != null) && (value != null))
                {
                    if ((_isForExtensionDevice == false) && (_model.Config.BlockPlaylist != null) && _model.Config.BlockPlaylist.IsSupportedByFirmware)
                    {
                        if (value == "Стандартное")
                        {
                            _model.Config.BlockPlaylist.PlayReferences[37 + _idx] = 0;
                        }
                        else
                        {
                            // The loop does not stop at the first match, so if two offered files
                            // produce the same name, the later position is stored. A name that
                            // matches nothing leaves the byte as it was.
                            for (int i = 0; i < 64; i++)
                            {
                                if (((_model.Config.BlockPlaylist.PlayFiles[i].PlayMask & 0x01) != 0)
                                    && (value == (_model.Config.BlockPlaylist.PlayFiles[i].PlayFile + ".wav")))
                                {
                                    _model.Config.BlockPlaylist.PlayReferences[37 + _idx] = (byte)(i + 1);
                                }
                            }
                        }
                        // The playlist block is flagged dirty on every accepted set, even when the
                        // reference did not change or no file matched.
                        _model.Config.BlockPlaylist.IsDirty = true;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Bundles what the flag column needs into a new ShlFlagInfo on each read: device type, Shl
        /// type, detailed override, schedule-button visibility, marker visibility and row index.
        /// Extension rows pass stExtensionDevice with both buttons collapsed. A null result means
        /// no model is bound, or the extension device is neither stSlan nor stTalralia.
        /// </summary>
        public ShlFlagInfo FlagInfo
        {
            get
            {
                if (_model != null)
                {
                    if (_isForExtensionDevice)
                    {
                        if (_model.Typ == MirevelDeviceTyp.stSlan)
                        {
                            return new ShlFlagInfo(MirevelDeviceTyp.stExtensionDevice, _model.Config.BlockDvn.Slan.Sensors[_idx].Typ, _model.Config.BlockDvn.Slan.Sensors[_idx].TypDetailedOverride, Visibility.Collapsed, Visibility.Collapsed, _idx);
                        }
                        else if (_model.Typ == MirevelDeviceTyp.stTalralia)
                        {
                            return new ShlFlagInfo(MirevelDeviceTyp.stExtensionDevice, _model.Config.BlockDvn.Talralia.Sensors[_idx].Shl.Typ, _model.Config.BlockDvn.Talralia.Sensors[_idx].Shl.TypDetailedOverride, Visibility.Collapsed, Visibility.Collapsed, _idx);
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        // Initialize default values.
                        Visibility showMarkers = Visibility.Collapsed;
                        // Markers are shown only when BlockShls exists. stMirevelR08 shows them
                        // when its BlockShls version is unknown or not below 1.1.1, and
                        // stMirevelR04SpartanRemote and stMirevelDt360 always do.
                        if (_model.Config.BlockShls != null)
                        {
                            if (_model.Typ == MirevelDeviceTyp.stMirevelR08)
                            {
                                if (_model.Config.BlockShls.IsVerKnown() == false || _model.Config.BlockShls.IsVerBelow(1, 1, 1) == false)
                                {
                                    showMarkers = Visibility.Visible;
                                }
                            }
                            if (_model.Typ == MirevelDeviceTyp.stMirevelR04SpartanRemote)
                            {
                                showMarkers = Visibility.Visible;
                            }
                            if (_model.Typ == MirevelDeviceTyp.stMirevelDt360)
                            {
                                showMarkers = Visibility.Visible;
                            }
                        }
                        // Schedule-button visibility follows the host view model, except on
                        // stMirevelSmr07 where it is always visible.
                        Visibility showScheduleButton = _hostObj.ScheduleVisible;
                        if (_model.Typ == MirevelDeviceTyp.stMirevelSmr07)
                        {
                            showScheduleButton = Visibility.Visible;
                        }
                        return new ShlFlagInfo(_model.Typ, _model.ShlCommonBlockGet(_idx).Typ, _model.ShlCommonBlockGet(_idx).TypDetailedOverride, showScheduleButton, showMarkers, _idx);
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        #region Quick
        /// <summary>
        /// All the boolean flag properties from here down share one shape. The getter reads the
        /// flag from the row's entry, returning false without a model or for unsupported extension
        /// types. The setter writes only on a real change, then spreads the value to the host's
        /// group if Shift or Control is held, announces the property and flags the block dirty.
        /// </summary>
        public bool Quick
        {
            get 
            {
                if (_model != null)
                {
                    if (_isForExtensionDevice)
                    {
                        if (_model.Typ == MirevelDeviceTyp.stSlan)
                        {
                            return _model.Config.BlockDvn.Slan.Sensors[_idx].Quick;
                        }
                        else if (_model.Typ == MirevelDeviceTyp.stTalralia)
                        {
                            return _model.Config.BlockDvn.Talralia.Sensors[_idx].Shl.Quick;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return _model.ShlCommonBlockGet(_idx).Quick;
                    }
                }
                else
                {
                    return false;
                }
            }
            set 
            {
                if (_model != null)
                {
                    if (_isForExtensionDevice)
                    {
                        if (_model.Typ == MirevelDeviceTyp.stSlan)
                        {
                            if (_model.Config.BlockDvn.Slan.Sensors[_idx].Quick != value)
                            {
                                _model.Config.BlockDvn.Slan.Sensors[_idx].Quick = value;
                                // The modifier keys are read live from Windows Forms at the moment
                                // of the set, so a click made while holding Shift or Control also
                                // applies the new value through the host's ShlAttribSetGroup for
                                // this row's index.
                                if (((Control.ModifierKeys & Keys.Shift) == Keys.Shift) || ((Control.ModifierKeys & Keys.Control) == Keys.Control))
                                {
                                    _hostObj.ShlAttribSetGroup(MirevelShlAttrib.Quick, _idx, value);
                                }
                                OnPropertyChanged("Quick");
                                _model.Config.BlockDvn.IsDirty = true;
                            }
                        }
                        else if (_model.Typ == MirevelDeviceTyp.stTalralia)
                        {
                            if (_model.Config.BlockDvn.Talralia.Sensors[_idx].Shl.Quick != value)
                            {
                                _model.Config.BlockDvn.Talralia.Sensors[_idx].Shl.Quick = value;
                                if (((Control.ModifierKeys & Keys.Shift) == Keys.Shift) || ((Control.ModifierKeys & Keys.Control) == Keys.Control))
                                {
                                    _hostObj.ShlAttribSetGroup(MirevelShlAttrib.Quick, _idx, value);
                                }
                                OnPropertyChanged("Quick");
                                _model.Config.BlockDvn.IsDirty = true;
                            }
                        }
                        else
                        {
                            // Extension devices other than stSlan and stTalralia ignore the edit.
                            return;
                        }
                    }
                    else
                    {
                        if (_model.ShlCommonBlockGet(_idx).Quick != value)
                        {
                            _model.ShlCommonBlockGet(_idx).Quick = value;
                            if (((Control.ModifierKeys & Keys.Shift) == Keys.Shift) || ((Control.ModifierKeys & Keys.Control) == Keys.Control))
                            {
                                _hostObj.ShlAttribSetGroup(MirevelShlAttrib.Quick, _idx, value);
                            }
                            OnPropertyChanged("Quick");
                            _model.ShlCommonBlockSetDirty(true);
                        }
                    }
                }
            }
        }
        #endregion

        #region Pause
        /// <summary>
        /// When true, Pause edits still write, notify and dirty the block, but skip both group
        /// propagation and the time-entry check.
        /// </summary>
        public bool IsSkipCheckTimeEntries { get; set; }

        /// <summary>
        /// Follows the common flag pattern, with one addition: turning Pause on (not off) runs the
        /// model's CheckTimeEntries and then asks the host to refresh its time entry, unless
        /// IsSkipCheckTimeEntries is set.
        /// </summary>
        public bool Pause 
        {
            get 
            {
                if (_model != null)
                {
                    if (_isForExtensionDevice)
                    {
                        if (_model.Typ == MirevelDeviceTyp.stSlan)
                        {
                            return _model.Config.BlockDvn.Slan.Sensors[_idx].Pause;
                        }
                        else if (_model.Typ == MirevelDeviceTyp.stTalralia)
                        {
                            return _model.Config.BlockDvn.Talralia.Sensors[_idx].Shl.Pause;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return _model.ShlCommonBlockGet(_idx).Pause;
                    }
                }
                else
                {
                    return false;
                }
            }
            set 
            {
                if (_model != null)
                {
                    if (_isForExtensionDevice)
                    {
                        if (_model.Typ == MirevelDeviceTyp.stSlan)
                        {
                            if (_model.Config.BlockDvn.Slan.Sensors[_idx].Pause != value)
                            {
                                _model.Config.BlockDvn.Slan.Sensors[_idx].Pause = value;
                                if (IsSkipCheckTimeEntries == false)
                                {
                                    if (((Control.ModifierKeys & Keys.Shift) == Keys.Shift) || ((Control.ModifierKeys & Keys.Control) == Keys.Control))
                                    {
                                        _hostObj.ShlAttribSetGroup(MirevelShlAttrib.Pause, _idx, value);
                                    }
                                    // Only a change to true triggers the check, and the model's
                                    // CheckTimeEntries runs before the host's UpdateTimeEntry, so
                                    // the host shows the checked result.
                                    if (value)
                                    {
                                        _model.CheckTimeEntries();
                                        _hostObj.UpdateTimeEntry();
                                    }
                                }
                                OnPropertyChanged("Pause");
                                _model.Config.BlockDvn.IsDirty = true;
                            }
                        }
                        else if (_model.Typ == MirevelDeviceTyp.stTalralia)
                        {
                            if (_model.Config.BlockDvn.Talralia.Sensors[_idx].Shl.Pause != value)
                            {
                                _model.Config.BlockDvn.Talralia.Sensors[_idx].Shl.Pause = value;
                                if (IsSkipCheckTimeEntries == false)
                                {
                                    if (((Control.ModifierKeys & Keys.Shift) == Keys.Shift) || ((Control.ModifierKeys & Keys.Control) == Keys.Control))
                                    {
                                        _hostObj.ShlAttribSetGroup(MirevelShlAttrib.Pause, _idx, value);
                                    }
                                    if (value)
                                    {
                                        _model.CheckTimeEntries();
                                        _hostObj.UpdateTimeEntry();
                                    }
                                }
                                OnPropertyChanged("Pause");
                                _model.Config.BlockDvn.IsDirty = true;
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (_model.ShlCommonBlockGet(_idx).Pause != value)
                        {
                            _model.ShlCommonBlockGet(_idx).Pause = value;
                            if (IsSkipCheckTimeEntries == false)
                            {
                                if (((Control.ModifierKeys & Keys.Shift) == Keys.Shift) || ((Control.ModifierKeys & Keys.Control) == Keys.Control))
                                {
                                    _hostObj.ShlAttribSetGroup(MirevelShlAttrib.Pause, _idx, value);
                                }
                                if (value)
                                {
                                    _model.CheckTimeEntries();
                                    _hostObj.UpdateTimeEntry();
                                }
                            }
                            OnPropertyChanged("Pause");
                            _model.ShlCommonBlockSetDirty(true);
                        }
                    }
                }
            }
        }
        #endregion

        #region Auto
        /// <summary>
        /// Follows the common flag pattern; turning Auto on also clears Sched.
        /// </summary>
        public bool Auto 
        {
            get 
            {
                if (_model != null)
                {
                    if (_isForExtensionDevice)
                    {
                        if (_model.Typ == MirevelDeviceTyp.stSlan)
                        {
                            return _model.Config.BlockDvn.Slan.Sensors[_idx].Auto;
                        }
                        else if (_model.Typ == MirevelDeviceTyp.stTalralia)
                        {
                            return _model.Config.BlockDvn.Talralia.Sensors[_idx].Shl.Auto;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return _model.ShlCommonBlockGet(_idx).Auto;
                    }
                }
                else
                {
                    return false;
                }
            }
            set 
            {
                if (_model != null)
                {
                    if (_isForExtensionDevice)
                    {
                        if (_model.Typ == MirevelDeviceTyp.stSlan)
                        {
                            if (_model.Config.BlockDvn.Slan.Sensors[_idx].Auto != value)
                            {
                                _model.Config.BlockDvn.Slan.Sensors[_idx].Auto = value;
                                if (((Control.ModifierKeys & Keys.Shift) == Keys.Shift) || ((Control.ModifierKeys & Keys.Control) == Keys.Control))
                                {
                                    _hostObj.ShlAttribSetGroup(MirevelShlAttrib.Auto, _idx, value);
                                }
                                OnPropertyChanged("Auto");
                                _model.Config.BlockDvn.IsDirty = true;
                                // Clearing goes through the Sched property setter, so it notifies,
                                // dirties and, with a modifier key still held, spreads the false
                                // value to the group as well. Setting a flag to false never clears
                                // another flag, so these cross-calls cannot recurse.
                                if (value && Sched)
                                {
                                    Sched = false;
                                }
                            }
                        }
                        else if (_model.Typ == MirevelDeviceTyp.stTalralia)
                        {
                            if (_model.Config.BlockDvn.Talralia.Sensors[_idx].Shl.Auto != value)
                            {
                                _model.Config.BlockDvn.Talralia.Sensors[_idx].Shl.Auto = value;
                                if (((Control.ModifierKeys & Keys.Shift) == Keys.Shift) || ((Control.ModifierKeys & Keys.Control) == Keys.Control))
                                {
                                    _hostObj.ShlAttribSetGroup(MirevelShlAttrib.Auto, _idx, value);
                                }
                                OnPropertyChanged("Auto");
                                _model.Config.BlockDvn.IsDirty = true;
                                if (value && Sched)
                                {
                                    Sched = false;
                                }
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (_model.ShlCommonBlockGet(_idx).Auto != value)
                        {
                            _model.ShlCommonBlockGet(_idx).Auto = value;
                            if (((Control.ModifierKeys & Keys.Shift) == Keys.Shift) || ((Control.ModifierKeys & Keys.Control) == Keys.Control))
                            {
                                _hostObj.ShlAttribSetGroup(MirevelShlAttrib.Auto, _idx, value);
                            }
                            OnPropertyChanged("Auto");
                            _model.ShlCommonBlockSetDirty(true);
                            if (value && Sched)
                            {
                                Sched = false;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Always
        /// <summary>
        /// Follows the common flag pattern; turning Always on also clears Sched and Night through
        /// their setters. Always, Night and Sched therefore exclude one another in the direction of
        /// the most recent true value.
        /// </summary>
        public bool Always
        {
            get 
            {
                if (_model != null)
                {
                    if (_isForExtensionDevice)
                    {
                        if (_model.Typ == MirevelDeviceTyp.stSlan)
                        {
                            return _model.Config.BlockDvn.Slan.Sensors[_idx].Always;
                        }
                        else if (_model.Typ == MirevelDeviceTyp.stTalralia)
                        {
                            return _model.Config.BlockDvn.Talralia.Sensors[_idx].Shl.Always;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return _model.ShlCommonBlockGet(_idx).Always;
                    }
                }
                else
                {
                    return false;
                }
            }
            set 
            {
                if (_model != null)
                {
                    if (_isForExtensionDevice)
                    {
                        if (_model.Typ == MirevelDeviceTyp.stSlan)
                        {
                            if (_model.Config.BlockDvn.Slan.Sensors[_idx].Always != value)
                            {
                                _model.Config.BlockDvn.Slan.Sensors[_idx].Always = value;
                                if (((Control.ModifierKeys & Keys.Shift) == Keys.Shift) || ((Control.ModifierKeys & Keys.Control) == Keys.Control))
                                {
                                    _hostObj.ShlAttribSetGroup(MirevelShlAttrib.Always, _idx, value);
                                }
                                OnPropertyChanged("Always");
                                _model.Config.BlockDvn.IsDirty = true;
                                // For example, with Night on, setting Always to true leaves Always
                                // true and Night false. Because the Night setter is called with
                                // false, it does not clear Always again.
                                if (value)
                                {
                                    if (Sched)
                                        Sched = false;
                                    if (Night)
                                        Night = false;
                                }
                            }
                        }
                        else if (_model.Typ == MirevelDeviceTyp.stTalralia)
                        {
                            if (_model.Config.BlockDvn.Talralia.Sensors[_idx].Shl.Always != value)
                            {
                                _model.Config.BlockDvn.Talralia.Sensors[_idx].Shl.Always = value;
                                if (((Control.ModifierKeys & Keys.Shift) == Keys.Shift) || ((Control.ModifierKeys & Keys.Control) == Keys.Control))
                                {
                                    _hostObj.ShlAttribSetGroup(MirevelShlAttrib.Always, _idx, value);
                                }
                                OnPropertyChanged("Always");
                                _model.Config.BlockDvn.IsDirty = true;
                                if (value)
                                {
                                    if (Sched)
                                        Sched = false;
                                    if (Night)
                                        Night = false;
                                }
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (_model.ShlCommonBlockGet(_idx).Always != value)
                        {
                            _model.ShlCommonBlockGet(_idx).Always = value;
                            if (((Control.ModifierKeys & Keys.Shift) == Keys.Shift) || ((Control.ModifierKeys & Keys.Control) == Keys.Control))
                            {
                                _hostObj.ShlAttribSetGroup(MirevelShlAttrib.Always, _idx, value);
                            }
                            OnPropertyChanged("Always");
                            _model.ShlCommonBlockSetDirty(true);
                            if (value)
                            {
                                if (Sched)
                                    Sched = false;
                                if (Night)
                                    Night = false;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Invert
        /// <summary>
        /// Follows the common flag pattern with no interaction with other flags.
        /// </summary>
        public bool Invert
        {
            get 
            {
                if (_model != null)
                {
                    if (_isForExtensionDevice)
                    {
                        if (_model.Typ == MirevelDeviceTyp.stSlan)
                        {
                            return _model.Config.BlockDvn.Slan.Sensors[_idx].Invert;
                        }
                        else if (_model.Typ == MirevelDeviceTyp.stTalralia)
                        {
                            return _model.Config.BlockDvn.Talralia.Sensors[_idx].Shl.Invert;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return _model.ShlCommonBlockGet(_idx).Invert;
                    }
                }
                else
                {
                    return false;
                }
            }
            set 
            {
                if (_model != null)
                {
                    if (_isForExtensionDevice)
                    {
                        if (_model.Typ == MirevelDeviceTyp.stSlan)
                        {
                            if (_model.Config.BlockDvn.Slan.Sensors[_idx].Invert != value)
                            {
                                _model.Config.BlockDvn.Slan.Sensors[_idx].Invert = value;
                                if (((Control.ModifierKeys & Keys.Shift) == Keys.Shift) || ((Control.ModifierKeys & Keys.Control) == Keys.Control))
                                {
                                    _hostObj.ShlAttribSetGroup(MirevelShlAttrib.Invert, _idx, value);
                                }
                                OnPropertyChanged("Invert");
                                _model.Config.BlockDvn.IsDirty = true;
                            }
                        }
                        else if (_model.Typ == MirevelDeviceTyp.stTalralia)
                        {
                            if (_model.Config.BlockDvn.Talralia.Sensors[_idx].Shl.Invert != value)
                            {
                                _model.Config.BlockDvn.Talralia.Sensors[_idx].Shl.Invert = value;
                                if (((Control.ModifierKeys & Keys.Shift) == Keys.Shift) || ((Control.ModifierKeys & Keys.Control) == Keys.Control))
                                {
                                    _hostObj.ShlAttribSetGroup(MirevelShlAttrib.Invert, _idx, value);
                                }
                                OnPropertyChanged("Invert");
                                _model.Config.BlockDvn.IsDirty = true;
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (_model.ShlCommonBlockGet(_idx).Invert != value)
                        {
                            _model.ShlCommonBlockGet(_idx).Invert = value;
                            if (((Control.ModifierKeys & Keys.Shift) == Keys.Shift) || ((Control.ModifierKeys & Keys.Control) == Keys.Control))
                            {
                                _hostObj.ShlAttribSetGroup(MirevelShlAttrib.Invert, _idx, value);
                            }
                            OnPropertyChanged("Invert");
                            _model.ShlCommonBlockSetDirty(true);
                        }
                    }
                }
            }
        }
        #endregion

        #region Quiet
        /// <summary>
        /// Follows the common flag pattern with no interaction with other flags.
        /// </summary>
        public bool Quiet
        {
            get
            {
                if (_model != null)
                {
                    if (_isForExtensionDevice)
                    {
                        if (_model.Typ == MirevelDeviceTyp.stSlan)
                        {
                            return _model.Config.BlockDvn.Slan.Sensors[_idx].Quiet;
                        }
                        else if (_model.Typ == MirevelDeviceTyp.stTalralia)
                        {
                            return _model.Config.BlockDvn.Talralia.Sensors[_idx].Shl.Quiet;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return _model.ShlCommonBlockGet(_idx).Quiet;
                    }
                }
                else
                {
                    return false;
                }
            }
            set
            {
                if (_model != null)
                {
                    if (_isForExtensionDevice)
                    {
                        if (_model.Typ == MirevelDeviceTyp.stSlan)
                        {
                            if (_model.Config.BlockDvn.Slan.Sensors[_idx].Quiet != value)
                            {
                                _model.Config.BlockDvn.Slan.Sensors[_idx].Quiet = value;
                                if (((Control.ModifierKeys & Keys.Shift) == Keys.Shift) || ((Control.ModifierKeys & Keys.Control) == Keys.Control))
                                {
                                    _hostObj.ShlAttribSetGroup(MirevelShlAttrib.Quiet, _idx, value);
                                }
                                OnPropertyChanged("Quiet");
                                _model.Config.BlockDvn.IsDirty = true;
                            }
                        }
                        else if (_model.Typ == MirevelDeviceTyp.stTalralia)
                        {
                            if (_model.Config.BlockDvn.Talralia.Sensors[_idx].Shl.Quiet != value)
                            {
                                _model.Config.BlockDvn.Talralia.Sensors[_idx].Shl.Quiet = value;
                                if (((Control.ModifierKeys & Keys.Shift) == Keys.Shift) || ((Control.ModifierKeys & Keys.Control) == Keys.Control))
                                {
                                    _hostObj.ShlAttribSetGroup(MirevelShlAttrib.Quiet, _idx, value);
                                }
                                OnPropertyChanged("Quiet");
                                _model.Config.BlockDvn.IsDirty = true;
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (_model.ShlCommonBlockGet(_idx).Quiet != value)
                        {
                            _model.ShlCommonBlockGet(_idx).Quiet = value;
                            if (((Control.ModifierKeys & Keys.Shift) == Keys.Shift) || ((Control.ModifierKeys & Keys.Control) == Keys.Control))
                            {
                                _hostObj.ShlAttribSetGroup(MirevelShlAttrib.Quiet, _idx, value);
                            }
                            OnPropertyChanged("Quiet");
                            _model.ShlCommonBlockSetDirty(true);
                        }
                    }
                }
            }
        }
        #endregion

        #region Night
        /// <summary>
        /// Follows the common flag pattern; turning Night on also clears Always through its setter.
        /// </summary>
        public bool Night
        {
            get 
            {
                if (_model != null)
                {
                    if (_isForExtensionDevice)
                    {
                        if (_model.Typ == MirevelDeviceTyp.stSlan)
                        {
                            return _model.Config.BlockDvn.Slan.Sensors[_idx].Night;
                        }
                        else if (_model.Typ == MirevelDeviceTyp.stTalralia)
                        {
                            return _model.Config.BlockDvn.Talralia.Sensors[_idx].Shl.Night;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return _model.ShlCommonBlockGet(_idx).Night;
                    }
                }
                else
                {
                    return false;
                }
            }
            set 
            {
                if (_model != null)
                {
                    if (_isForExtensionDevice)
                    {
                        if (_model.Typ == MirevelDeviceTyp.stSlan)
                        {
                            if (_model.Config.BlockDvn.Slan.Sensors[_idx].Night != value)
                            {
                                _model.Config.BlockDvn.Slan.Sensors[_idx].Night = value;
                                if (((Control.ModifierKeys & Keys.Shift) == Keys.Shift) || ((Control.ModifierKeys & Keys.Control) == Keys.Control))
                                {
                                    _hostObj.ShlAttribSetGroup(MirevelShlAttrib.Night, _idx, value);
                                }
                                OnPropertyChanged("Night");
                                _model.Config.BlockDvn.IsDirty = true;
                                if (value && Always)
                                {
                                    Always = false;
                                }
                            }
                        }
                        else if (_model.Typ == MirevelDeviceTyp.stTalralia)
                        {
                            if (_model.Config.BlockDvn.Talralia.Sensors[_idx].Shl.Night != value)
                            {
                                _model.Config.BlockDvn.Talralia.Sensors[_idx].Shl.Night = value;
                                if (((Control.ModifierKeys & Keys.Shift) == Keys.Shift) || ((Control.ModifierKeys & Keys.Control) == Keys.Control))
                                {
                                    _hostObj.ShlAttribSetGroup(MirevelShlAttrib.Night, _idx, value);
                                }
                                OnPropertyChanged("Night");
                                _model.Config.BlockDvn.IsDirty = true;
                                if (value && Always)
                                {
                                    Always = false;
                                }
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        // The common-block entry is fetched once here, whereas the other setters
                        // call ShlCommonBlockGet again for each access.
                        DeviceBlockShl shl = _model.ShlCommonBlockGet(_idx);
                        if (shl.Night != value)
                        {
                            shl.Night = value;
                            if (((Control.ModifierKeys & Keys.Shift) == Keys.Shift) || ((Control.ModifierKeys & Keys.Control) == Keys.Control))
                            {
                                _hostObj.ShlAttribSetGroup(MirevelShlAttrib.Night, _idx, value);
                            }
                            OnPropertyChanged("Night");
                            _model.ShlCommonBlockSetDirty(true);
                            // The Always setter is called with false, which clears nothing
                            // further.
                            if (value && Always)
                            {
                                Always = false;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Sched
        /// <summary>
        /// Follows the common flag pattern; turning Sched on also clears both Auto and Always
        /// through their setters.
        /// </summary>
        public bool Sched
        {
            get
            {
                if (_model != null)
                {
                    if (_isForExtensionDevice)
                    {
                        if (_model.Typ == MirevelDeviceTyp.stSlan)
                        {
                            return _model.Config.BlockDvn.Slan.Sensors[_idx].Sched;
                        }
                        else if (_model.Typ == MirevelDeviceTyp.stTalralia)
                        {
                            return _model.Config.BlockDvn.Talralia.Sensors[_idx].Shl.Sched;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return _model.ShlCommonBlockGet(_idx).Sched;
                    }
                }
                else
                {
                    return false;
                }
            }
            set
            {
                if (_model != null)
                {
                    if (_isForExtensionDevice)
                    {
                        if (_model.Typ == MirevelDeviceTyp.stSlan)
                        {
                            if (_model.Config.BlockDvn.Slan.Sensors[_idx].Sched != value)
                            {
                                _model.Config.BlockDvn.Slan.Sensors[_idx].Sched = value;
                                if (((Control.ModifierKeys & Keys.Shift) == Keys.Shift) || ((Control.ModifierKeys & Keys.Control) == Keys.Control))
                                {
                                    _hostObj.ShlAttribSetGroup(MirevelShlAttrib.Sched, _idx, value);
                                }
                                OnPropertyChanged("Sched");
                                _model.Config.BlockDvn.IsDirty = true;
                                // For example, with Auto and Always both on, setting Sched to true
                                // leaves only Sched on. Each cleared flag is announced and dirtied
                                // by its own setter.
                                if (value)
                                {
                                    if (Auto)
                                        Auto = false;
                                    if (Always)
                                        Always = false;
                                }
                            }
                        }
                        else if (_model.Typ == MirevelDeviceTyp.stTalralia)
                        {
                            if (_model.Config.BlockDvn.Talralia.Sensors[_idx].Shl.Sched != value)
                            {
                                _model.Config.BlockDvn.Talralia.Sensors[_idx].Shl.Sched = value;
                                if (((Control.ModifierKeys & Keys.Shift) == Keys.Shift) || ((Control.ModifierKeys & Keys.Control) == Keys.Control))
                                {
                                    _hostObj.ShlAttribSetGroup(MirevelShlAttrib.Sched, _idx, value);
                                }
                                OnPropertyChanged("Sched");
                                _model.Config.BlockDvn.IsDirty = true;
                                if (value)
                                {
                                    if (Auto)
                                        Auto = false;
                                    if (Always)
                                        Always = false;
                                }
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (_model.ShlCommonBlockGet(_idx).Sched != value)
                        {
                            _model.ShlCommonBlockGet(_idx).Sched = value;
                            if (((Control.ModifierKeys & Keys.Shift) == Keys.Shift) || ((Control.ModifierKeys & Keys.Control) == Keys.Control))
                            {
                                _hostObj.ShlAttribSetGroup(MirevelShlAttrib.Sched, _idx, value);
                            }
                            OnPropertyChanged("Sched");
                            _model.ShlCommonBlockSetDirty(true);
                            if (value)
                            {
                                if (Auto)
                                    Auto = false;
                                if (Always)
                                    Always = false;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Policy
        /// <summary>
        /// The getter follows the flag pattern and falls back to stDeviceChoice when there is no
        /// model or the extension type is unsupported. The setter differs from the boolean flags:
        /// group propagation goes through ShlAttribSetGroupFire, and the property is re-announced
        /// even when the value did not change.
        /// </summary>
        public MirevelShlPolicy Policy 
        {
            get 
            {
                if (_model != null)
                {
                    if (_isForExtensionDevice)
                    {
                        if (_model.Typ == MirevelDeviceTyp.stSlan)
                        {
                            return _model.Config.BlockDvn.Slan.Sensors[_idx].Policy;
                        }
                        else if (_model.Typ == MirevelDeviceTyp.stTalralia)
                        {
                            return _model.Config.BlockDvn.Talralia.Sensors[_idx].Shl.Policy;
                        }
                        else
                        {
                            // stDeviceChoice is the neutral default returned whenever no entry
                            // backs this row.
                            return MirevelShlPolicy.stDeviceChoice;
                        }
                    }
                    else
                    {
                        return _model.ShlCommonBlockGet(_idx).Policy;
                    }
                }
                else
                {
                    return MirevelShlPolicy.stDeviceChoice;
                }
            }
            set 
            {
                if (_model != null)
                {
                    if (_isForExtensionDevice)
                    {
                        if (_model.Typ == MirevelDeviceTyp.stSlan)
                        {
                            if (_model.Config.BlockDvn.Slan.Sensors[_idx].Policy != value)
                            {
                                _model.Config.BlockDvn.Slan.Sensors[_idx].Policy = value;
                                if (((Control.ModifierKeys & Keys.Shift) == Keys.Shift) || ((Control.ModifierKeys & Keys.Control) == Keys.Control))
                                {
                                    // The group variant for Policy takes the value first and the
                                    // row index second, the reverse of the boolean flags'
                                    // ShlAttribSetGroup.
                                    _hostObj.ShlAttribSetGroupFire(value, _idx);
                                }

                                OnPropertyChanged("Policy");
                                _model.Config.BlockDvn.IsDirty = true;
                            }
                            else
                            {
                                // Re-announcing an unchanged value makes a bound selector reread
                                // the stored policy, so it does not keep showing a choice that was
                                // not applied.
                                OnPropertyChanged("Policy");
                            }
                        }
                        else if (_model.Typ == MirevelDeviceTyp.stTalralia)
                        {
                            if (_model.Config.BlockDvn.Talralia.Sensors[_idx].Shl.Policy != value)
                            {
                                _model.Config.BlockDvn.Talralia.Sensors[_idx].Shl.Policy = value;
                                if (((Control.ModifierKeys & Keys.Shift) == Keys.Shift) || ((Control.ModifierKeys & Keys.Control) == Keys.Control))
                                {
                                    _hostObj.ShlAttribSetGroupFire(value, _idx);
                                }

                                OnPropertyChanged("Policy");
                                _model.Config.BlockDvn.IsDirty = true;
                            }
                            else
                            {
                                OnPropertyChanged("Policy");
                            }
                        }
                    }
                    else
                    {
                        if (_model.ShlCommonBlockGet(_idx).Policy != value)
                        {
                            _model.ShlCommonBlockGet(_idx).Policy = value;
                            if (((Control.ModifierKeys & Keys.Shift) == Keys.Shift) || ((Control.ModifierKeys & Keys.Control) == Keys.Control))
                            {
                                _hostObj.ShlAttribSetGroupFire(value, _idx);
                            }
                            OnPropertyChanged("Policy");
                            _model.ShlCommonBlockSetDirty(true);
                        }
                        else
                        {
                            OnPropertyChanged("Policy");
                        }
                    }
                }
            }
        }
        #endregion

        #region ShlText
        /// <summary>
        /// The row's free-text label from BlockStrings.Shls. It is empty when no model is bound or
        /// the strings block is missing.
        /// </summary>
        public string ShlText 
        {
            get 
            {
                if ((_model != null) && (_model.Config.BlockStrings != null))
                {
                    if (_isForExtensionDevice)
                    {
                        if(_model.Config.BlockStrings != null)
                        {
                            // Extension labels are stored after the panel's own Shl labels in the
                            // same array. For example, with GetShlsCount returning 8, extension
                            // row 2 uses Shls[10].
                            return _model.Config.BlockStrings.Shls[MirevelDeviceModelConst.GetShlsCount(_model.Typ) + _idx];
                        }
                        else
                        {
                            return "";
                        }
                    }
                    else
                    {
                        if(_model.Config.BlockStrings != null)
                        {
                            return _model.Config.BlockStrings.Shls[_idx];
                        }
                        else
                        {
                            return "";
                        }
                    }
                }
                else
                {
                    return "";
                }
            }
            // Stores the label at the same slot the getter reads. Null values are ignored, and any
            // non-null value, even an unchanged one, marks BlockStrings dirty.
            set
            {
                if ((_model != null) && (value != null) && (_model.Config.BlockStrings != null))
                {
                    if (_isForExtensionDevice)
                    {
                        _model.Config.BlockStrings.Shls[MirevelDeviceModelConst.GetShlsCount(_model.Typ) + _idx] = value;
                    }
                    else
                    {
                        _model.Config.BlockStrings.Shls[_idx] = value;
                    }
                    _model.Config.BlockStrings.IsDirty = true;
                }
            }
        }
        #endregion

        #endregion

        #region Internal
        /// <summary>
        /// Owning list view model, used for group edits of the selected attribute, schedule-button
        /// visibility and time-entry refresh.
        /// </summary>
        private ShlViewModel _hostObj;
        /// <summary>
        /// Fixed row position, also exposed as Ix. It indexes every array this row touches, offset
        /// by 64 for BlockPartite3, by 37 in PlayReferences and by the panel's Shl count for
        /// extension labels.
        /// </summary>
        private int _idx;
        /// <summary>
        /// Bound device model. It is null until ApplyViewModel is called, and every accessor checks
        /// it first.
        /// </summary>
        private MirevelDeviceModel _model;
        /// <summary>
        /// Chooses between the common Shl block and the BlockDvn sensor arrays of stSlan or
        /// stTalralia. It also shifts Index and the label slot past the panel's own Shl entries.
        /// </summary>
        private bool _isForExtensionDevice;
        #endregion

        #region Events
        /// <summary>
        /// One-shot handler for the delayed refresh scheduled by the RazdelItemSelected setter
        /// after a rejected change.
        /// </summary>
        private void OnTimer(object sender, EventArgs e)
        {
            DispatcherTimer timer = sender as DispatcherTimer;
            // The timer is stopped and unhooked before notifying, so it fires only once and this
            // row is not kept subscribed.
            timer.Stop();
            timer.Tick -= OnTimer;
            // The bound selector rereads the stored partition, which undoes the refused choice on
            // screen.
            OnPropertyChanged("RazdelItemSelected");
        }
        #endregion
    }
}
