/*
 * Adapts one user slot of a device configuration for binding: each property reads or writes the
 * entry at Index in the model's user, second-phone or key blocks. With no model or a missing
 * block, getters return empty or zero values and setters do nothing. Setters that change stored
 * data set the owning block's IsDirty. ApplyViewModel attaches a model and raises change
 * notifications; among the setters, only MaskSms and MaskVoice notify on their own.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;

namespace SolteRex
{
    public class UsersViewModel : ModuleNotifyBase
    {
        /// <summary>
        /// The slot number, 0 to 7, assigned by UsersControl; it is also the base for the key slots
        /// index+8, +16 and +24.
        /// </summary>
        int _index;
        /// <summary>
        /// Null until ApplyViewModel is called; every accessor checks it before touching the
        /// configuration.
        /// </summary>
        MirevelDeviceModel _model;

        public int Index
        {
            get { return _index; }
            set { _index = value; }
        }

        public ImageSource UsrUserPng
        {
            get
            {
                // When bit 0 of MaskFlags is set, the plain icon is used; when it is clear, the
                // green one. This matches UsersControl's admin box, which is checked when bit 0 is
                // clear. Without flag support, the plain icon is shown.
                if (_model != null && _model.Config.BlockUsers != null && _model.Config.BlockUsers.IsFlags01Supported)
                {
                    if ((_model.Config.BlockUsers.Users[_index].MaskFlags & 1) != 0)
                    {
                        return GuiImages.UsrUser.Source;
                    }

                    return GuiImages.UsrUserGreen.Source;
                }

                return GuiImages.UsrUser.Source;
            }
        }

        public string Phones
        {
            get
            {
                if (_model != null && _model.Config.BlockUsers != null)
                {
                    string phone = _model.Config.BlockUsers.Users[_index].Phone;
                    // When two phones are supported, they are joined as "first, second". If the
                    // first is empty, only the second is returned; an empty second leaves the
                    // first alone. For example, "A" and "B" give "A, B", while "" and "B" give
                    // "B".
                    if(_model.Config.BlockUsers2 != null && _model.Config.BlockUsers2.IsTwoPhonesSupported)
                    {
                        if(String.IsNullOrEmpty(phone))
                        {
                            return _model.Config.BlockUsers2.Phones[_index];
                        }

                        if(!String.IsNullOrEmpty(_model.Config.BlockUsers2.Phones[_index]))
                        {
                            phone = phone + ", " + _model.Config.BlockUsers2.Phones[_index];
                        }

                        return phone;
                    }

                    return phone;
                }

                return "";
            }
        }

        public string Phone
        {
            get
            {
                if (_model != null && _model.Config.BlockUsers != null)
                {
                    return _model.Config.BlockUsers.Users[_index].Phone;
                }

                return "";
            }

            set
            {
                // Null values are ignored, so the stored phone is never set to null.
                if (value != null && _model != null && _model.Config.BlockUsers != null)
                {
                    _model.Config.BlockUsers.Users[_index].Phone = value;
                    _model.Config.BlockUsers.IsDirty = true;
                }
            }
        }

        public string Phone2
        {
            get
            {
                if (_model != null && _model.Config.BlockUsers2 != null)
                {
                    return _model.Config.BlockUsers2.Phones[_index];
                }

                return "";
            }

            set
            {
                if (value != null && _model != null && _model.Config.BlockUsers2 != null)
                {
                    _model.Config.BlockUsers2.Phones[_index] = value;
                    _model.Config.BlockUsers2.IsDirty = true;
                }
            }
        }

        public byte SmsForPcn
        {
            get
            {
                if (_model != null && _model.Config.BlockUsers != null)
                {
                    return _model.Config.BlockUsers.Users[_index].Pcn;
                }

                return 0;
            }

            set
            {
                // Unlike the string setters, this writes any byte and marks the block dirty even
                // when the value is unchanged.
                if (_model != null && _model.Config.BlockUsers != null)
                {
                    _model.Config.BlockUsers.Users[_index].Pcn = value;
                    _model.Config.BlockUsers.IsDirty = true;
                }
            }
        }

        public string Pass
        {
            get
            {
                if (_model != null && _model.Config.BlockUsers != null)
                {
                    return _model.Config.BlockUsers.Users[_index].Pass;
                }

                return "";
            }

            set
            {
                if (value != null && _model != null && _model.Config.BlockUsers != null)
                {
                    _model.Config.BlockUsers.Users[_index].Pass = value;
                    _model.Config.BlockUsers.IsDirty = true;
                }
            }
        }

        public UInt32 MaskSms
        {
            get
            {
                if (_model != null && _model.Config.BlockUsers != null)
                {
                    return _model.Config.BlockUsers.Users[_index].MaskSms;
                }

                return 0;
            }

            set
            {
                if (_model != null && _model.Config.BlockUsers != null)
                {
                    // The write, dirty flag and notification happen only on an actual change, so
                    // setting the same mask leaves the block clean.
                    if (_model.Config.BlockUsers.Users[_index].MaskSms != value)
                    {
                        _model.Config.BlockUsers.Users[_index].MaskSms = value;
                        _model.Config.BlockUsers.IsDirty = true;

                        OnPropertyChanged("MaskSms");
                    }
                }
            }
        }

        public UInt32 MaskVoice
        {
            get
            {
                if (_model != null && _model.Config.BlockUsers != null)
                {
                    return _model.Config.BlockUsers.Users[_index].MaskVoice;
                }

                return 0;
            }

            set
            {
                if (_model != null && _model.Config.BlockUsers != null)
                {
                    if (_model.Config.BlockUsers.Users[_index].MaskVoice != value)
                    {
                        _model.Config.BlockUsers.Users[_index].MaskVoice = value;
                        _model.Config.BlockUsers.IsDirty = true;

                        OnPropertyChanged("MaskVoice");
                    }
                }
            }
        }

        public Visibility VoiceVisibility
        {
            get
            {
                if (_model != null && _model.Config.BlockUsers != null)
                {
                    // A nonzero Pcn hides the voice settings regardless of the stored
                    // VoiceVisibility, and the setter ignores writes in that case.
                    if(_model.Config.BlockUsers.Users[_index].Pcn != 0)
                    {
                        return Visibility.Collapsed;
                    }

                    return _model.Config.BlockUsers.Users[_index].VoiceVisibility;
                }

                return Visibility.Collapsed;
            }

            set
            {
                if (_model != null && _model.Config.BlockUsers != null)
                {
                    if(_model.Config.BlockUsers.Users[_index].Pcn != 0)
                    {
                        return;
                    }

                    // Stored in the user entry without setting IsDirty.
                    _model.Config.BlockUsers.Users[_index].VoiceVisibility = value;
                }
            }
        }

        public UInt32 MaskRazdel
        {
            get
            {
                if (_model != null && _model.Config.BlockUsers != null)
                {
                    return _model.Config.BlockUsers.Users[_index].MaskRazdel;
                }

                return 0;
            }

            set
            {
                if (_model != null && _model.Config.BlockUsers != null)
                {
                    // Written and marked dirty on every set, without a change notification.
                    _model.Config.BlockUsers.Users[_index].MaskRazdel = value;
                    _model.Config.BlockUsers.IsDirty = true;
                }
            }
        }

        public UInt32 MaskKeys
        {
            get
            {
                if (_model != null && _model.Config.BlockKeys != null)
                {
                    // Builds a 4-bit mask with one bit per key slot of this user: slot index gives
                    // bit 0, index+8 bit 1, index+16 bit 2 and index+24 bit 3. A slot adds its bit
                    // when its KeyToStr text differs from the compared constant. For example, user
                    // 2 with keys only in slots 2 and 18 gives 1 + 4 = 5.
                    UInt32 mask = 0;

                    if (DallasRomId.KeyToStr(_model.Config.BlockKeys.Keys[_index].Buffer, 0, 0) !=
                            "0000000000000000")
                    {
                        mask += 1;
                    }

                    if (DallasRomId.KeyToStr(_model.Config.BlockKeys.Keys[_index + 8].Buffer, 0, 0) !=
                            "0000000000000000")
                    {
                        mask += 2;
                    }

                    if (DallasRomId.KeyToStr(_model.Config.BlockKeys.Keys[_index + 16].Buffer, 0, 0) !=
                            "0000000000000000")
                    {
                        mask += 4;
                    }

                    if (DallasRomId.KeyToStr(_model.Config.BlockKeys.Keys[_index + 24].Buffer, 0, 0) !=
                            "0000000000000000")
                    {
                        mask += 8;
                    }

                    return mask;
                }

                return 0;
            }

            set
            {
            }
        }

        /// <summary>
        /// The index is fixed at construction; the model is attached later through ApplyViewModel.
        /// </summary>
        public UsersViewModel(int idx)
        {
            _index = idx;
        }

        public void ApplyViewModel(MirevelDeviceModel model)
        {
            _model = model;
            // A model swap changes every value without any setter running, so notifications are
            // raised explicitly.
            Refresh();
        }

        public void Refresh()
        {
            // Phones, UsrUserPng and MaskKeys are not announced here; UsersControl refreshes its
            // list after ApplyViewModel, which updates them.
            OnPropertyChanged("Phone");
            OnPropertyChanged("Phone2");
            OnPropertyChanged("Pass");
            OnPropertyChanged("MaskSms");
            OnPropertyChanged("MaskVoice");
            OnPropertyChanged("VoiceVisibility");
            OnPropertyChanged("MaskRazdel");
        }
    }
}
