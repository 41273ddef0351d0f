/*
 * Shows eight users of a device configuration in a grid and opens an edit dialog for one user when
 * it is clicked. Setting the Model dependency property runs SetModel, which hides or restores
 * optional grid columns by device capability and type, then rebinds all eight row view models to
 * the new model. Hidden columns are kept in fields together with the index they would occupy, so
 * they can be reinserted at the same place later. On OK, the click handler writes the dialog's
 * changes back through the row view model or straight into the configuration blocks, setting their
 * dirty flags. Init supplies the callback passed to every dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;

namespace SolteRex
{
    public partial class UsersControl : UserControl
    {
        /// <summary>
        /// Handed to every WindowUser the click handler creates; assigned through Init.
        /// </summary>
        public ReadKeyCommandHandler _callback = null;
        /// <summary>
        /// Each hidden-column field holds a column removed from the grid, or null while that column
        /// is shown. The paired index is where the column sits or would be reinserted, and it
        /// shifts whenever an earlier tracked column is removed or restored.
        /// </summary>
        GridViewColumn _gvcHiddenRazdels;
        int _gvcIndexRazdels;
        GridViewColumn _gvcHiddenKeys;
        int _gvcIndexKeys;
        GridViewColumn _gvcHiddenFire;
        int _gvcIndexFire;
        GridViewColumn _gvcHiddenTemperature;
        int _gvcIndexTemperature;

        /// <summary>
        /// One view model per user slot, 0 to 7; each row of the list corresponds to one slot.
        /// </summary>
        ObservableCollection<UsersViewModel> _usersViewModelAll = new ObservableCollection<UsersViewModel>();
        public ObservableCollection<UsersViewModel> UsersViewModelAll { get { return _usersViewModelAll; } }

        /// <summary>
        /// Changes to Model are routed through OnModelPropertyChanged to SetModel, which reshapes
        /// the columns and rebinds the rows.
        /// </summary>
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register
        (
            "Model",
            typeof(SolteRex.MirevelDeviceModel),
            typeof(SolteRex.UsersControl),
            new PropertyMetadata(OnModelPropertyChanged)
        );

        public MirevelDeviceModel Model
        {
            get
            {
                return (MirevelDeviceModel)GetValue(ModelProperty);
            }
            set
            {
                SetValue(ModelProperty, value);
            }
        }

        public UsersControl()
        {
            // The rows are created before InitializeComponent, so the collection is already filled
            // when the XAML content is loaded.
            for(int i = 0; i < 8; i++)
            {
                _usersViewModelAll.Add(new UsersViewModel(i));
            }

            InitializeComponent();

            // Starting positions in PART_gridViewUsers.Columns with every optional column shown:
            // keys 1, Razdels 2, fire 5, temperature 13.
            _gvcHiddenKeys = null;
            _gvcIndexKeys = 1;

            _gvcHiddenRazdels = null;
            _gvcIndexRazdels = 2;

            _gvcHiddenFire = null;
            _gvcIndexFire = 5;

            _gvcHiddenTemperature = null;
            _gvcIndexTemperature = 13;
        }

        static void OnModelPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            MirevelDeviceModel newValue = (MirevelDeviceModel)(e.NewValue);
            (sender as UsersControl).SetModel(newValue);
        }

        void SetModel(MirevelDeviceModel model)
        {
            // A null model leaves the columns and rows as they are; only the list refresh at the
            // end runs.
            if (model != null)
            {
                // Keys are handled first because their column precedes the others, and removing it
                // moves each later column left by one. For example, hiding keys turns Razdels 2→1,
                // fire 5→4 and temperature 13→12; restoring it reverses this.
                if (model.Config.BlockKeys != null && model.Config.BlockKeys.IsGarnovel4KeysSupported)
                {
                    // Acts only when the shown or hidden state actually changes, so repeated calls
                    // with the same capability leave the indices untouched.
                    if (_gvcHiddenKeys != null)
                    {
                        PART_gridViewUsers.Columns.Insert(_gvcIndexKeys, _gvcHiddenKeys);
                        _gvcHiddenKeys = null;

                        _gvcIndexRazdels++;
                        _gvcIndexFire++;
                        _gvcIndexTemperature++;
                    }
                }
                else
                {
                    if (_gvcHiddenKeys == null)
                    {
                        // The column is fetched by its current index before removal, so it can
                        // later be reinserted at that same position.
                        _gvcHiddenKeys = PART_gridViewUsers.Columns[_gvcIndexKeys];
                        PART_gridViewUsers.Columns.Remove(_gvcHiddenKeys);

                        _gvcIndexRazdels--;
                        _gvcIndexFire--;
                        _gvcIndexTemperature--;
                    }
                }

                // For these device types, the Razdels, fire and temperature columns are all
                // restored. The tooltip mentions one phone or two, depending on BlockUsers2
                // support.
                if (model.Typ == MirevelDeviceTyp.GarnovelGsm || model.Typ == MirevelDeviceTyp.GarnovelCombo || model.Typ == MirevelDeviceTyp.GarnovelNetGsm || model.Typ == MirevelDeviceTyp.Garnovel4G
                    || model.Typ == MirevelDeviceTyp.GarnovelGsm_V1 || model.Typ == MirevelDeviceTyp.GarnovelYandex || model.Typ == MirevelDeviceTyp.GarnovelRs500)
                {
                    UsersColumnHeader.ToolTip = "Имя пользователя и номер его телефона, по которому будут проводиться оповещения. Для редактирования карточки пользователя нажмите левой кнопкой мыши";
                    if (model.Config.BlockUsers2 != null && model.Config.BlockUsers2.IsTwoPhonesSupported)
                    {
                        UsersColumnHeader.ToolTip = "Имя пользователя и номера его телефонов, по которым будут проводиться оповещения. Для редактирования карточки пользователя нажмите левой кнопкой мыши";
                    }

                    // Restoring in the order Razdels, fire, temperature keeps each insert index
                    // right, since each insert pushes the later columns one place to the right.
                    if (_gvcHiddenRazdels != null)
                    {
                        PART_gridViewUsers.Columns.Insert(_gvcIndexRazdels, _gvcHiddenRazdels);
                        _gvcHiddenRazdels = null;

                        _gvcIndexFire++;
                        _gvcIndexTemperature++;
                    }

                    if (_gvcHiddenFire != null)
                    {
                        PART_gridViewUsers.Columns.Insert(_gvcIndexFire, _gvcHiddenFire);
                        _gvcHiddenFire = null;

                        _gvcIndexTemperature++;
                    }

                    if (_gvcHiddenTemperature != null)
                    {
                        PART_gridViewUsers.Columns.Insert(_gvcIndexTemperature, _gvcHiddenTemperature);
                        _gvcHiddenTemperature = null;
                    }
                }
                else
                {
                    // All other types hide the Razdels column. The fire column is hidden only for
                    // Garnovel7 and restored otherwise.
                    if (_gvcHiddenRazdels == null)
                    {
                        _gvcHiddenRazdels = PART_gridViewUsers.Columns[_gvcIndexRazdels];
                        PART_gridViewUsers.Columns.Remove(_gvcHiddenRazdels);

                        _gvcIndexFire--;
                        _gvcIndexTemperature--;
                    }

                    if(model.Typ == MirevelDeviceTyp.Garnovel7)
                    {
                        if (_gvcHiddenFire == null)
                        {
                            _gvcHiddenFire = PART_gridViewUsers.Columns[_gvcIndexFire];
                            PART_gridViewUsers.Columns.Remove(_gvcHiddenFire);

                            _gvcIndexTemperature--;
                        }
                    }
                    else
                    {
                        if (_gvcHiddenFire != null)
                        {
                            PART_gridViewUsers.Columns.Insert(_gvcIndexFire, _gvcHiddenFire);
                            _gvcHiddenFire = null;

                            _gvcIndexTemperature++;
                        }
                    }

                    if ((model.Typ == MirevelDeviceTyp.Garnovel4G || model.Typ == MirevelDeviceTyp.GarnovelYandex || model.Typ == MirevelDeviceTyp.GarnovelRs500))
                    {
                        if (_gvcHiddenTemperature != null)
                        {
                            PART_gridViewUsers.Columns.Insert(_gvcIndexTemperature, _gvcHiddenTemperature);
                            _gvcHiddenTemperature = null;
                        }
                    }
                    else
                    {
                        // No index adjustment follows, because temperature is the last tracked
                        // column.
                        if (_gvcHiddenTemperature == null)
                        {
                            _gvcHiddenTemperature = PART_gridViewUsers.Columns[_gvcIndexTemperature];
                            PART_gridViewUsers.Columns.Remove(_gvcHiddenTemperature);
                        }
                    }
                }

                // Rebinds each of the eight rows to the new model; ApplyViewModel raises change
                // notifications for that row's values.
                for (int i = 0; i < 8; ++i)
                {
                    _usersViewModelAll[i].ApplyViewModel(model);
                }
            }
                
            // Rebuilds the item views, which also updates row values that UsersViewModel.Refresh
            // does not announce, such as Phones and MaskKeys.
            PART_listView.Items.Refresh();
        }

        /// <summary>
        /// Each row's UsersInfoControl carries the row view model as its DataContext and the device
        /// model in its Model property. Clicking it edits that user in a modal WindowUser dialog.
        /// </summary>
        private void UsersInfoControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            WindowUser w = new WindowUser(_callback);

            if(!(sender is UsersInfoControl))
            {
                Program.TraceMod(DebugLevel.Error, "UsersCtrl", "Ошибка параметра в функции ValsaNex.UserControl::UsersInfoControl_MouseLeftButtonDown");
                return;
            }

            UsersInfoControl ic = (UsersInfoControl)sender;
            UsersViewModel vm = (UsersViewModel)ic.DataContext;
            MirevelDeviceModel model = ic.Model;
            // Without a model there is nothing to edit, so the dialog is never shown.
            if(model == null) 
            {
                return;
            }

            // The title numbers slots from 1, so index 0 shows as 1.
            w.Title = "Карточка пользователя " + (vm.Index + 1).ToString();
            w.UserName = model.Config.BlockStrings.Users[vm.Index];
            w.Phone = vm.Phone;
            w.Ident = model.Config.BlockRcd.Ident;
            // RomId always receives a new 8-byte array. It is filled from the user's first key
            // slot through Mem.Copy only when the configuration has a key block.
            byte[] buf = new byte[8];
            if (model.Config.BlockKeys != null)
            {
                Mem.Copy(buf, model.Config.BlockKeys.Keys[vm.Index].Buffer);
            }
            w.RomId = buf;
            w.Pass = vm.Pass;
            w.DevTyp = model.Typ;
            w.ServCode = model.Config.BlockRcd.ServiceCode;

            // The SMS-for-Pcn option is shown for GarnovelNetGsm when BlockRcd's version is
            // unknown or not below 1.0.1, and always for Garnovel4G, GarnovelYandex and
            // GarnovelRs500.
            if(model.Typ == MirevelDeviceTyp.GarnovelNetGsm &&
                        (!model.Config.BlockRcd.IsVerKnown() || !model.Config.BlockRcd.IsVerBelow(1, 0, 1)))
            {
                w.IsSmsForPcnVisible = true;
            }

            if (model.Typ == MirevelDeviceTyp.Garnovel4G)
            {
                w.IsSmsForPcnVisible = true;
            }

            if (model.Typ == MirevelDeviceTyp.GarnovelYandex)
            {
                w.IsSmsForPcnVisible = true;
            }

            if (model.Typ == MirevelDeviceTyp.GarnovelRs500)
            {
                w.IsSmsForPcnVisible = true;
            }

            if (w.IsSmsForPcnVisible)
            {
                w.IsSmsForPcnChecked = (vm.SmsForPcn != 0);
            }

            // With four keys per user, key slots are interleaved by user: slot = index + i*8. For
            // example, user 3 uses slots 3, 11, 19 and 27.
            if (model.Config.BlockKeys != null && model.Config.BlockKeys.IsGarnovel4KeysSupported)
            {
                w.IsFourKeysVisible = true;

                w.RomIds = new System.Collections.Generic.List<byte[]>();

                for(int i = 0; i < 4; ++i)
                {
                    byte[] romId = new byte[8];
                    Mem.Copy(romId, model.Config.BlockKeys.Keys[vm.Index + (i * 8)].Buffer);
                    w.RomIds.Add(romId);
                }
            }

            // The admin box is the inverse of bit 0 of MaskFlags, checked when that bit is clear.
            // Bit 1 drives the operator-SMS box.
            if (model.Config.BlockUsers.IsFlags01Supported)
            {
                w.IsAdminVisible = true;
                w.IsAdminChecked = ((model.Config.BlockUsers.Users[vm.Index].MaskFlags & 1) == 0);
                w.IsGetSMSFromOperatorVisible = true;
                w.IsGetSMSFromOperatorChecked = ((model.Config.BlockUsers.Users[vm.Index].MaskFlags & 2) != 0);
            }

            if (model.Config.BlockUsers.IsFlagsTimeInSMSSupported)
            {
                w.IsTimeInSMSVisible = true;
                // Bit 2 of MaskFlags drives the time-in-SMS box.
                w.IsTimeInSMSChecked = ((model.Config.BlockUsers.Users[vm.Index].MaskFlags & 4) != 0);
            }

            if (model.Config.BlockUsers2 != null && model.Config.BlockUsers2.IsTwoPhonesSupported)
            {
                w.Phone2 = vm.Phone2;
                w.IsTwophonesVisible = true;
            }

            // Nothing is written back unless the dialog returns true.
            if (w.ShowDialog() == true)
            {
                // The name lives in BlockStrings, which the row view model does not wrap, so it is
                // compared and marked dirty here.
                if (model.Config.BlockStrings.Users[vm.Index] != w.UserName)
                {
                    model.Config.BlockStrings.Users[vm.Index] = w.UserName;
                    model.Config.BlockStrings.IsDirty = true;
                }

                // The Phone setter marks BlockUsers dirty, so it is assigned only when the value
                // differs.
                if (vm.Phone != w.Phone)
                {
                    vm.Phone = w.Phone;
                }

                if(w.IsTwophonesVisible)
                {
                    if (vm.Phone2 != w.Phone2)
                    {
                        vm.Phone2 = w.Phone2;
                        model.Config.BlockUsers2.IsDirty = true;
                    }
                }

                // Keys are saved slot by slot, in the same interleaved order they were read.
                // Without four-key support, only the user's first slot is written.
                if (w.IsFourKeysVisible)
                {
                    int i = 0;
                    foreach(byte[] romId in w.RomIds)
                    {
                        model.KeySaveBufferAvoidDuplicates(vm.Index + (i * 8), romId);
                        i++;
                    }
                }
                else
                {
                    model.KeySaveBufferAvoidDuplicates(vm.Index, w.RomId);
                }

                // A password is accepted when it is empty or at least 4 characters long. Lengths 1
                // to 3 keep the stored password and show an error, while the other edits still
                // apply.
                if (w.Pass.Length >= 4 || w.Pass.Length == 0)
                {
                    if (vm.Pass != w.Pass)
                    {
                        vm.Pass = w.Pass;
                    }
                }
                else
                {
                    WindowMessageBox.ShowError("Пароль доступа к прибору не был изменен, должен быть не менее 4 символов");
                }

                // Turning SmsForPcn on also clears MaskVoice; after that, the row's
                // VoiceVisibility reports Collapsed because Pcn is nonzero.
                if (w.IsSmsForPcnVisible && w.IsSmsForPcnChecked != (vm.SmsForPcn != 0))
                {
                    vm.SmsForPcn = (byte)((w.IsSmsForPcnChecked) ? 1 : 0);
                    if (vm.SmsForPcn == 1 && vm.MaskVoice != 0)
                    {
                        vm.MaskVoice = 0;
                    }
                }

                if (model.Config.BlockUsers.IsFlags01Supported)
                {
                    // This compares against the inverted bit 0. Checking admin clears bit 0 with
                    // 0xFFFE, and unchecking sets it; for example, MaskFlags 0x0007 with admin
                    // checked becomes 0x0006.
                    if (w.IsAdminChecked != ((model.Config.BlockUsers.Users[vm.Index].MaskFlags & 1) == 0))
                    {
                        if(w.IsAdminChecked)
                        {
                            model.Config.BlockUsers.Users[vm.Index].MaskFlags &= 0xFFFE;
                        }
                        else
                        {
                            model.Config.BlockUsers.Users[vm.Index].MaskFlags |= (1 << 0);
                        }

                        model.Config.BlockUsers.IsDirty = true;
                    }

                    // Bit 1 is set directly, or cleared with 0xFFFD.
                    if (w.IsGetSMSFromOperatorChecked != ((model.Config.BlockUsers.Users[vm.Index].MaskFlags & 2) != 0))
                    {
                        if (w.IsGetSMSFromOperatorChecked)
                        {
                            model.Config.BlockUsers.Users[vm.Index].MaskFlags |= (1 << 1);
                        }
                        else
                        {
                            model.Config.BlockUsers.Users[vm.Index].MaskFlags &= 0xFFFD;
                        }

                        model.Config.BlockUsers.IsDirty = true;
                    }
                }

                if (model.Config.BlockUsers.IsFlagsTimeInSMSSupported)
                {
                    // Bit 2 is set directly, or cleared with 0xFFFB.
                    if (w.IsTimeInSMSChecked != ((model.Config.BlockUsers.Users[vm.Index].MaskFlags & 4) != 0))
                    {
                        if (w.IsTimeInSMSChecked)
                        {
                            model.Config.BlockUsers.Users[vm.Index].MaskFlags |= (1 << 2);
                        }
                        else
                        {
                            model.Config.BlockUsers.Users[vm.Index].MaskFlags &= 0xFFFB;
                        }

                        model.Config.BlockUsers.IsDirty = true;
                    }
                }

                // Redraws the rows so the edited name, phones, password and keys appear.
                PART_listView.Items.Refresh();
            }
        }

        /// <summary>
        /// This must be called before the first click, since every dialog is constructed with the
        /// stored callback.
        /// </summary>
        public void Init(ReadKeyCommandHandler callback)
        {
            _callback = callback;
        }
    }
}
