/*
 * A WPF control that shows the shl list of the device in its Model property, together with editors
 * for it. Setting Model runs SetModel. SetModel passes the device to ShlVM, then adapts the view
 * to the device type: it removes or restores three optional grid columns, shows or hides the upper
 * panel, and shows or hides the start-number editor. Each removed column is kept in a field and
 * its current index is tracked so it can be put back in place later. Image clicks and the
 * start-number button both work through ShlVM. Wheel events from the list are handed on to the
 * parent element.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SolteRex {
    public partial class ShlControl : UserControl
    {
        ShlViewModel _shlVM;
        /// <summary>
        /// Holds the removed text column while it is hidden; null means the column is in the grid.
        /// The Razdel and Playlist pairs below follow the same rule.
        /// </summary>
        GridViewColumn _gvcHiddenText;
        /// <summary>
        /// Current position of each optional column in Columns. Removing an earlier column lowers
        /// the later indices by one, and restoring it raises them again. With text hidden, Razdel
        /// is 3 and Playlist is 4; with Razdel also hidden, Playlist is 3.
        /// </summary>
        int _gvcIndexText;
        GridViewColumn _gvcHiddenRazdel;
        int _gvcIndexRazdel;
        GridViewColumn _gvcHiddenPlaylist;
        int _gvcIndexPlaylist;
        /// <summary>
        /// Every change of Model, including a change to null, goes through OnModelPropertyChanged
        /// to SetModel.
        /// </summary>
        public static DependencyProperty ModelProperty =
            DependencyProperty.Register("Model", typeof(MirevelDeviceModel), typeof(ShlControl),
            new PropertyMetadata(new PropertyChangedCallback(OnModelPropertyChanged)));

        public MirevelDeviceModel Model
        {
            get { return (MirevelDeviceModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        /// <summary>
        /// The property is registered without metadata, so its default is Visible; the constructor
        /// sets it to Collapsed.
        /// </summary>
        public static DependencyProperty UpperPanelVisibilityProperty =
            DependencyProperty.Register("UpperPanelVisibility", typeof(Visibility), typeof(ShlControl));

        public ShlViewModel ShlVM
        {
            get { return _shlVM; }
        }

        public Visibility UpperPanelVisibility
        {
            get { return (Visibility)GetValue(UpperPanelVisibilityProperty); }
            set { SetValue(UpperPanelVisibilityProperty, value); }
        }

        /// <summary>
        /// Read only when SetModel or the button handler runs. Changing it later does not re-apply
        /// the view, so set it before Model.
        /// </summary>
        public bool IsForExtensionDevice { get; set; }

        public ShlControl()
        {
            IsForExtensionDevice = false;
            _gvcHiddenText = null;
            _gvcIndexText = 3;
            _gvcHiddenRazdel = null;
            _gvcIndexRazdel = 4;
            _gvcHiddenPlaylist = null;
            _gvcIndexPlaylist = 5;
            _shlVM = new ShlViewModel();
            UpperPanelVisibility = Visibility.Collapsed;
            InitializeComponent();
            // XAML bindings resolve against this control, so they reach ShlVM, the image
            // properties and UpperPanelVisibility.
            DataContext = this;
        }

        private static void OnModelPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            MirevelDeviceModel model = (MirevelDeviceModel)e.NewValue;
            (sender as ShlControl).SetModel(model);
        }

        /// <summary>
        /// The columns must be handled in order: text, then Razdel, then Playlist. Each step
        /// adjusts the indices of the columns after it, so another order would remove or insert at
        /// stale positions.
        /// </summary>
        private void SetModel(MirevelDeviceModel model)
        {
            if (model != null)
            {
                ShlVM.ApplyViewModel(model, IsForExtensionDevice);

                // The text column is hidden for every type except these eight. STELM is in this
                // list but not in the upper-panel list below, so it keeps the text column and also
                // shows the upper panel.
                if (model.Typ != MirevelDeviceTyp.STI && model.Typ != MirevelDeviceTyp.MIREVEL_ADAM && model.Typ != MirevelDeviceTyp.MIREVEL_ADAM_DIN
                    && model.Typ != MirevelDeviceTyp.STEL_M2N && model.Typ != MirevelDeviceTyp.STELM && model.Typ != MirevelDeviceTyp.STEL_M2WN
                    && model.Typ != MirevelDeviceTyp.STELM_M2N && model.Typ != MirevelDeviceTyp.PRIZ_M)
                {
                    // The null check stops a second model of the same kind from removing the
                    // column now sitting at that index.
                    if (_gvcHiddenText == null)
                    {
                        _gvcHiddenText = PART_gridViewShl.Columns[_gvcIndexText];
                        PART_gridViewShl.Columns.Remove(_gvcHiddenText);

                        _gvcIndexRazdel--;
                        _gvcIndexPlaylist--;
                    }
                }
                else if (_gvcHiddenText != null)
                {
                    // Insert at the fixed index 3 is correct because columns 0 to 2 are never
                    // removed.
                    PART_gridViewShl.Columns.Insert(_gvcIndexText, _gvcHiddenText);
                    _gvcHiddenText = null;

                    _gvcIndexRazdel++;
                    _gvcIndexPlaylist++;
                }

                if (!model.IsPartitionsVisible())
                {
                    if (_gvcHiddenRazdel == null)
                    {
                        _gvcHiddenRazdel = PART_gridViewShl.Columns[_gvcIndexRazdel];
                        PART_gridViewShl.Columns.Remove(_gvcHiddenRazdel);

                        _gvcIndexPlaylist--;
                    }
                }
                else if (_gvcHiddenRazdel != null)
                {
                    PART_gridViewShl.Columns.Insert(_gvcIndexRazdel, _gvcHiddenRazdel);
                    _gvcHiddenRazdel = null;

                    _gvcIndexPlaylist++;
                }

                bool bIsSupportPlaylist = false;
                // STEL_M2N supports playlists only when its firmware reports BlockPlaylist
                // support. STEL_M2WN, STELM_M2N and PRIZ_M always support them, and every other
                // type never does.
                if (model.Typ == MirevelDeviceTyp.STEL_M2N && model.Config.BlockPlaylist.IsSupportedByFirmware)
                {
                    bIsSupportPlaylist = true;
                }
                if (model.Typ == MirevelDeviceTyp.STEL_M2WN)
                {
                    bIsSupportPlaylist = true;
                } 
                if (model.Typ == MirevelDeviceTyp.STELM_M2N)
                {
                    bIsSupportPlaylist = true;
                }
                if (model.Typ == MirevelDeviceTyp.PRIZ_M)
                {
                    bIsSupportPlaylist = true;
                }
                // For an extension device the playlist column is hidden even when the type
                // supports playlists.
                if (!bIsSupportPlaylist || IsForExtensionDevice)
                {
                    if (_gvcHiddenPlaylist == null)
                    {
                        // Playlist is the last tracked column, so no other index needs adjusting.
                        _gvcHiddenPlaylist = PART_gridViewShl.Columns[_gvcIndexPlaylist];
                        PART_gridViewShl.Columns.Remove(_gvcHiddenPlaylist);
                    }
                }
                else if (_gvcHiddenPlaylist != null)
                {
                    PART_gridViewShl.Columns.Insert(_gvcIndexPlaylist, _gvcHiddenPlaylist);
                    _gvcHiddenPlaylist = null;
                }

                if (model.Typ == MirevelDeviceTyp.STI || model.Typ == MirevelDeviceTyp.MIREVEL_ADAM || model.Typ == MirevelDeviceTyp.MIREVEL_ADAM_DIN
                    || model.Typ == MirevelDeviceTyp.STEL_M2N || model.Typ == MirevelDeviceTyp.STEL_M2WN
                    || model.Typ == MirevelDeviceTyp.STELM_M2N || model.Typ == MirevelDeviceTyp.PRIZ_M)
                {
                    UpperPanelVisibility = Visibility.Collapsed;
                }
                else
                {
                    UpperPanelVisibility = Visibility.Visible;
                }

                {
                    // MIREVEL_SI hides the start-number editor. Every other type shows it.
                    bool bIsShlIndexVisible = model.Typ != MirevelDeviceTyp.MIREVEL_SI;
                    PART_labelShlIndex.Visibility = bIsShlIndexVisible ? Visibility.Visible : Visibility.Collapsed;
                    PART_textBoxShlIndex.Visibility = bIsShlIndexVisible ? Visibility.Visible : Visibility.Collapsed;
                    PART_buttonShlIndex.Visibility = bIsShlIndexVisible ? Visibility.Visible : Visibility.Collapsed;
                }
            }
            else
            {
                // With no device, only the view model is cleared; the columns and panels stay as
                // the previous model left them.
                ShlVM.ApplyViewModel(null, IsForExtensionDevice);
            }
        }

        /// <summary>
        /// Image sources for XAML bindings, each read from GuiImages on every get.
        /// </summary>
        public ImageSource ShlGuardQuickPng { get { return GuiImages.ShlGuardQuick.Source; } }
        public ImageSource ShlGuardPausePng { get { return GuiImages.ShlGuardPause.Source; } }
        public ImageSource ShlGuardAutoPng { get { return GuiImages.ShlGuardAuto.Source; } }
        public ImageSource ShlGuardAlwaysPng { get { return GuiImages.ShlGuardAlways.Source; } }
        public ImageSource ShlGuardQuietPng { get { return GuiImages.ShlGuardQuiet.Source; } }
        public ImageSource ShlGuardNightPng { get { return GuiImages.ShlGuardNight.Source; } }
        public ImageSource ShlGuardSchedPng { get { return GuiImages.ShlGuardSched.Source; } }
        public ImageSource ShlInvertPng { get { return GuiImages.ShlInvert.Source; } }
        public ImageSource ShlFireTwoSmokePng { get { return GuiImages.ShlFireTwoSmoke.Source; } }
        public ImageSource ShlFireOneSmokePng { get { return GuiImages.ShlFireOneSmoke.Source; } }
        public ImageSource ShlFireTwoHotPng { get { return GuiImages.ShlFireTwoHot.Source; } }
        public ImageSource ShlFireOnePng { get { return GuiImages.ShlFireOne.Source; } }

        /// <summary>
        /// Lets the outer container scroll instead of the ListView. The preview event is marked
        /// handled, and a new bubbling MouseWheel event with the same delta is raised on the
        /// ListView's parent.
        /// </summary>
        private void ListViewReRiseEvent_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            if (sender is ListView)
            {
                if (!e.Handled)
                {
                    e.Handled = true;
                    var eventArg = new System.Windows.Input.MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                    eventArg.RoutedEvent = UIElement.MouseWheelEvent;
                    eventArg.Source = sender;
                    var parent = (sender as ListView).Parent as UIElement;
                    parent.RaiseEvent(eventArg);
                }
            }
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Keyboard focus goes to the parking text box before the toggle.
            Keyboard.Focus(PART_textBoxKeyboardFocusParking);
            Image image = sender as Image;
            // The image's opacity serves as its on/off state: 0.3 means off and 1 means on. Each
            // click flips it, then ShlUpdateFire is called.
            if (image.Opacity == 0.3)
            {
                image.Opacity = 1;
            }
            else
            {
                image.Opacity = 0.3;
            }

            ShlVM.ShlUpdateFire();
        }

        /// <summary>
        /// Offers the start numbers (1-based) at which shlCount consecutive shl fit below shlMax
        /// without clashing with shl used elsewhere.
        /// </summary>
        private void PART_buttonShlIndex_Click(object sender, RoutedEventArgs e)
        {
            {
                MirevelDeviceModel model = Model;
                if (model == null)
                {
                    WindowMessageBox.ShowError("Устройство не выбрано, ошибка изменения начального номера шлейфов");
                    return;
                }

                // When the model has a DeviceSti, usage is read from that main device, so numbers
                // are checked across the whole main device.
                MirevelDeviceModel deviceMain = model.DeviceSti == null ? model : model.DeviceSti;
                bool[] bUsedShl = deviceMain.GetShlsUsed(model.Razdel);

                WindowPromt dlg = new WindowPromt("Выбор начального номера шлейфа", true);

                // ShlIndex is decimal text and is converted to a zero-based index.
                int iShlIndex = ShlVM.ShlIndex.ToIntEx(10) - 1;
                int shlCount = MirevelDeviceModelConst.GetShlsCount(model.Typ);
                int shlMax = 255;
                // When the main device is MIREVEL_SI, the upper limit falls from 255 to 222.
                if (deviceMain.Typ == MirevelDeviceTyp.MIREVEL_SI)
                {
                    shlMax = 222;
                }
                for (int i = 0; i < shlMax; ++i)
                {
                    int j;
                    for (j = 0; j < shlCount; ++j)
                    {
                        // A candidate start i is rejected when its block runs past shlMax or meets
                        // a used shl outside the current block. The current block's own shl count
                        // as free. With shlCount 4, current start 8 and shl 12 used by another
                        // device: i=6 covers 6–9 and passes if 6 and 7 are free, while i=9 stops
                        // at 12. With shlMax 255 the last start offered is 252.
                        if ((i + j) >= shlMax || (bUsedShl[i + j] && !(i + j >= iShlIndex && i + j < iShlIndex + shlCount)))
                        {
                            break;
                        }
                    }

                    if (j >= shlCount)
                    {
                        dlg.PART_comboBox.Items.Add(Convert.ToString(i + 1));
                    }
                }
                // The current start number is preselected in the dialog.
                dlg.PART_comboBox.SelectedValue = Convert.ToString(iShlIndex + 1);

                if (dlg.ShowDialog() == true)
                {
                    ShlVM.ShlIndex = dlg.PART_comboBox.Text;
                    // ApplyViewModel runs again with the same model so the view model picks up the
                    // new start number.
                    ShlVM.ApplyViewModel(model, IsForExtensionDevice);
                }
            }
        }
    }
}
