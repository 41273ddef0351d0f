/*
 * Supplies the text for one row of the device outputs monitor: section, name, tactic, localized
 * tactic and on/off state of the output at a fixed index. The owning control creates one instance
 * per index and calls ApplyViewModel whenever the device model changes. That call stores the
 * model, resolves the output's common block and raises change notifications so the getters are
 * read again. The getters redirect a MIREVEL_ZE_EMB model to its DeviceSti (State does so only
 * once its diagnostics have been read). Each getter then takes either the STEL_M001 extension
 * path, which reads fixed slots from the device's own tables, or the ordinary path, which reads
 * the common block and the configuration or diagnostic blocks.
 */
using System.Windows;

namespace SolteRex
{
    public class MonitorOutViewModel : ModuleNotifyBase
    {
        /// <summary>
        /// Output position fixed at construction; used both as the local output number and as an
        /// offset into the extension slots.
        /// </summary>
        int _idx;
        /// <summary>
        /// Device set by ApplyViewModel; while it is null every getter returns its default, "" or
        /// "---".
        /// </summary>
        MirevelDeviceModel _model;
        /// <summary>
        /// Common block for this output, resolved in ApplyViewModel; null on the extension path or
        /// when no model is set.
        /// </summary>
        CommonBlockOutput _cbOutput;
        /// <summary>
        /// When true and the device is STEL_M001, the getters use the extension layout instead of
        /// the common block.
        /// </summary>
        bool _isForExtensionDevice;

        //-----
        public string Razd
        {
            get 
            {
                if (_model != null)
                {
                    MirevelDeviceModel model = _model;
                    // For MIREVEL_ZE_EMB, all values are read from DeviceSti rather than the
                    // embedded model itself.
                    if (model.Typ == MirevelDeviceTyp.MIREVEL_ZE_EMB)
                    {
                        model = model.DeviceSti;
                    }

                    // Extension slots sit after the device's Shls entries plus 27, so output _idx
                    // reads Shls[GetShlsCount(typ) + 27 + _idx]; without a firmware-supported
                    // BlockPartite this falls through to the empty string.
                    if (_isForExtensionDevice && (model.Typ == MirevelDeviceTyp.STEL_M001))  //Расширитель
                    {
                        bool isUsedNow = (model.Config.BlockPartite != null) && model.Config.BlockPartite.IsSupportedByFirmware;
                        if (isUsedNow)
                        {
                            return model.Config.BlockPartite.Shls[MirevelDeviceModelConst.GetShlsCount(model.Typ)
                                                + 27
                                                + _idx  /*Outs*/].Razdel.ToString();
                        }
                    }
                    else
                    {
                        // A model that still has a DeviceSti after the redirect reports its own
                        // Razdel offset by that device's self number, as a single number.
                        if (model.DeviceSti != null)
                        {
                            //Удаленные выходы (удаленный ГВ)
                            return (model.Razdel + model.DeviceSti.PartiteGetSelfNumber()).ToString();
                        }
                        else
                        {
                            if (model.Config.BlockPartite != null && model.Config.BlockPartite.IsSupportedByFirmware)
                            {
                                string strRet = "";
                                // Only sections in SelfRazdelMask are listed, and each listed bit
                                // i (0..15) must also be set in this output's MaskRazdel. Example:
                                // SelfRazdelMask 0b0110 with MaskRazdel 0b0011 share only bit 1,
                                // giving "1"; with MaskRazdel 0b0111 the result is "1,2".
                                int mask = (int)model.Config.BlockPartite.SelfRazdelMask;

                                for (int i = 0; i < 16; i++)
                                {
                                    if ((mask & (1 << i)) != 0)
                                    {
                                        // Outputs 0..7 come from BlockPartite; index 8 and above
                                        // read BlockPartite3 at _idx - 8, and give an empty list
                                        // when BlockPartite3 is absent or unsupported.
                                        if (_idx < 8)
                                        {
                                            if ((model.Config.BlockPartite.Outputs[_idx].MaskRazdel & (1 << i)) != 0)
                                            {
                                                // The comma goes before every entry except the
                                                // first, so there is no trailing separator.
                                                if (strRet.Length > 0) strRet += ",";
                                                strRet += (i).ToString();
                                            }
                                        }
                                        else if ((model.Config.BlockPartite3 != null) && model.Config.BlockPartite3.IsSupportedByFirmware)
                                        {
                                            if ((model.Config.BlockPartite3.Outputs[_idx - 8].MaskRazdel & (1 << i)) != 0)
                                            {
                                                if (strRet.Length > 0) strRet += ",";
                                                strRet += (i).ToString();
                                            }
                                        }
                                    }
                                }

                                return strRet;
                            }
                            else
                            {
                                //Block Part не поддерживается
                                return model.PartiteGetSelfNumber().ToString();
                            }
                        }
                    }
                }

                return "";
            }
        }

        public string OutName
        {
            get
            {
                if (_model != null)
                {
                    MirevelDeviceModel model = _model;
                    if (model.Typ == MirevelDeviceTyp.MIREVEL_ZE_EMB)
                    {
                        model = model.DeviceSti;
                    }

                    // Extension outputs have fixed labels for indexes 0..4; any other index gets
                    // an empty name.
                    if ( (model != null) && _isForExtensionDevice && (model.Typ == MirevelDeviceTyp.STEL_M001) )  //Расширитель
                    {
                        switch (_idx)
                        {
                            case 0:
                                return "R";
                            case 1:
                                return "D";
                            case 2:
                                return "L";
                            case 3:
                                return "Реле 1";
                            case 4:
                                return "Реле 2";
                            default:
                                return "";
                        }
                    }
                    else
                    {
                        // Ordinary outputs take the name stored in the common block resolved by
                        // ApplyViewModel.
                        if (_cbOutput == null) return "";
                        
                        return _cbOutput.Name;
                    }
                }

                return "";
            }
        }

        public string Tactic
        {
            get
            {
                if (_model != null)
                {
                    MirevelDeviceModel model = _model;
                    if (model.Typ == MirevelDeviceTyp.MIREVEL_ZE_EMB)
                    {
                        model = model.DeviceSti;
                    }

                    if (_isForExtensionDevice && (model.Typ == MirevelDeviceTyp.STEL_M001))  //Расширитель
                    {
                        // The extension tactic is the Info of the sensor at the same slot Razd
                        // uses, GetShlsCount(typ) + 27 + _idx, cast to OutputTactic.
                        OutputTactic tactic = (OutputTactic)(model.Config.BlockDvn as DeviceBlockDvnBase).Talralia.Sensors[(int)(MirevelDeviceModelConst.GetShlsCount(model.Typ)) + 27 + _idx].Info;
                        return Attributes.ToText(tactic);
                    }
                    else
                    {
                        // Either outputs block selects the newer layout, whose texts are adjusted
                        // below; otherwise the plain enum text is returned.
                        if ((model.Config.BlockOutputs2 != null) || (model.Config.BlockOutputs2Remote != null))
                        {
                            if (_cbOutput != null)
                            {
                                string strText = Attributes.ToText(_cbOutput.Tactic);
                                //Расширятель
                                if (strText == Attributes.ToText(OutputTactic.fire_ext_fault)) strText = "Неисправность";
                                if (strText == Attributes.ToText(OutputTactic.siren_guard_other)) strText = "Режим охраны";
                                if (strText == Attributes.ToText(OutputTactic.relay_tech)) strText = "Технологическая";
                                // A user-defined tactic is shown as "*" followed by the template
                                // name found for the output's DeviceBlockOutput2 settings; if no
                                // block exists for _idx, the plain enum text stays.
                                if (_cbOutput.Tactic == OutputTactic.user_defined)
                                {
                                    DeviceBlockOutput2 block = model.DeviceBlockOutput2Get(_idx);
                                    if (block != null)
                                    {
                                        strText = "*" + ThisAppOutUserTactics.GetTemplateNameBySettings(model.Typ, block);
                                    }
                                }

                                return strText;
                            }
                            else
                            {
                                return "";
                            }
                        }
                        else//Block old
                        {
                            if (_cbOutput == null) return "";
                            return Attributes.ToText(_cbOutput.Tactic);
                        }
                    }
                }

                return "";
            }
        }

        public string TacticLocalized
        {
            get
            {
                // Maps the text from Tactic to an application resource string by exact comparison,
                // adding the "*" prefix back in the branches that handle starred texts. Text that
                // matches no branch is returned unchanged, and FindResource throws if a key is
                // missing from the application resources.
                string strTactic = Tactic;
                if ( strTactic == Attributes.ToText(OutputTactic.fire_sound_signal) )
                {
                    strTactic = Application.Current.FindResource("tacticSiren").ToString();
                }
                else if ( strTactic == "*" + Attributes.ToText(OutputTactic.fire_sound_signal) )
                {
                    strTactic = "*"+Application.Current.FindResource("tacticSiren").ToString();
                }
                //Расширятель
                else if ( strTactic == "Неисправность" )
                {
                    strTactic = Application.Current.FindResource("tacticFault").ToString();
                }
                else if ( strTactic == "*Неисправность" )
                {
                    strTactic = "*" + Application.Current.FindResource("tacticFault").ToString();
                }
                //Расширятель
                else if ( strTactic == "Режим охраны" )
                {
                    strTactic = Application.Current.FindResource("tacticGuardState").ToString();
                }
                //Расширятель
                else if ( strTactic == "Технологическая" )
                {
                    strTactic = Application.Current.FindResource("tacticTech").ToString();
                }
                else if ( strTactic == "*Технологическая" )
                {
                    strTactic = "*" + Application.Current.FindResource("tacticTech").ToString();
                }
                else if ( strTactic == Attributes.ToText(OutputTactic.OutputBlocked) )
                {
                    strTactic = Application.Current.FindResource("tacticArmBlock").ToString();
                }
                else if ( strTactic == "*" + Attributes.ToText(OutputTactic.user_defined) )
                {
                    // A starred user_defined text becomes the resource text without the star.
                    strTactic = Application.Current.FindResource("tacticUserDefined").ToString();
                }
                else if ( strTactic == "*Не настроена" )
                {
                    strTactic = Application.Current.FindResource("tacticUserNotConfigured").ToString();
                }
                else if ( strTactic == Attributes.ToText(OutputTactic.relay_output) )
                {
                    strTactic = Application.Current.FindResource("tacticReleControl").ToString();
                }
                else if ( strTactic == Attributes.ToText(OutputTactic.off) )
                {
                    strTactic = Application.Current.FindResource("typOff").ToString();
                }
                else if ( strTactic == "*Тревога" )
                {
                    strTactic = "*" + Application.Current.FindResource("tacticAlarm").ToString();
                }
                return strTactic;
            }
        }

        public string State
        {
            get
            {
                if (_model != null)
                {
                    MirevelDeviceModel model = _model;
                    // For MIREVEL_ZE_EMB, once the Talralia5_Ze diagnostics have been read, AdrPhy
                    // 255 in the first device entry is reported with the monRs485Break text, and
                    // only after that check is the model redirected to DeviceSti. Before the first
                    // read, the ZE_EMB model itself is used.
                    if ( (model.Typ == MirevelDeviceTyp.MIREVEL_ZE_EMB)
                        && (model.Diag.BlockTalralia5_Ze != null) && model.Diag.BlockTalralia5_Ze.IsReadAtLeastOnce )
                    {
                        if (model.Diag.BlockTalralia5_Ze.Devs[0].AdrPhy == 255)
                        {
                            return Application.Current.FindResource("monRs485Break").ToString();
                        }

                        model = model.DeviceSti;
                    }

                    if ( (model != null) && _isForExtensionDevice && (model.Typ == MirevelDeviceTyp.STEL_M001) )  //Расширитель
                    {
                        if ((model.Diag.BlockTalralia != null) && model.Diag.BlockTalralia.IsReadAtLeastOnce)
                        {
                            {
                                // Extension state reads the Talralia device entry at
                                // GetShlsCount(H_DIM_IP) + _idx, with the count taken for H_DIM_IP
                                // whatever the model's type; any nonzero Lqi counts as on.
                                return model.Diag.BlockTalralia.Devs[(int)(MirevelDeviceModelConst.GetShlsCount(MirevelDeviceTyp.H_DIM_IP)) + _idx].Lqi != 0
                                    ? Application.Current.FindResource("comboOn").ToString()
                                    : Application.Current.FindResource("comboOff").ToString();
                            }
                        }
                    }
                    else
                    {
                        {
                            // Ordinary outputs read State of diagnostic output _idx, where nonzero
                            // is on; until the block has been read at least once the getter
                            // returns "---".
                            if ((model.Diag.BlockOutputs != null) && model.Diag.BlockOutputs.IsReadAtLeastOnce)
                            {
                                return model.Diag.BlockOutputs.Outputs[_idx].State != 0
                                    ? Application.Current.FindResource("comboOn").ToString()
                                    : Application.Current.FindResource("comboOff").ToString();
                            }
                        }
                    }
                }

                return "---";
            }
        }

        
        //-----
        public MonitorOutViewModel(int idx)
        {
            // The index never changes; the owning control reuses the same instance for every
            // model.
            _idx = idx;
        }

        /// <summary>
        /// The getters return only their defaults until this is called. idxRemote is -1 for local
        /// outputs and the remote position otherwise, and it is passed with _idx to
        /// OutCommonBlockGet.
        /// </summary>
        public void ApplyViewModel(MirevelDeviceModel model, bool isForExtensionDevice, int idxRemote)
        {
            _isForExtensionDevice = isForExtensionDevice;
            
            _model = model;

            if (_model != null)
            {
                // Extension outputs have no common block; their getters read the device tables
                // directly.
                if (_isForExtensionDevice && (model.Typ == MirevelDeviceTyp.STEL_M001))  //Расширитель
                {
                    _cbOutput = null;
                }
                else if (_model.Typ == MirevelDeviceTyp.MIREVEL_ZE_EMB)
                {
                    _cbOutput = _model.DeviceSti.OutCommonBlockGet(_idx, idxRemote);
                }
                else
                {
                    _cbOutput = _model.OutCommonBlockGet(_idx, idxRemote);
                }

                // All five bound properties are announced so that a view reading them refreshes;
                // nothing is raised when the model is null.
                OnPropertyChanged("Razd");
                OnPropertyChanged("OutName");
                OnPropertyChanged("State");
                OnPropertyChanged("Tactic");
                OnPropertyChanged("TacticLocalized");
            }
            else
            {
                _cbOutput = null;
            }
        }
    }
}
