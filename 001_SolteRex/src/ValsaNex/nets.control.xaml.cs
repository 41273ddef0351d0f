/*
 * Backs the SIM/network settings grid of a device. NetsViewModel maps one slot index onto the
 * shared device config: fields from BlockSti.Nets, BlockMi.Isp and BlockStrings, chosen by the
 * slot. Its setters write straight into those blocks and mark the touched block dirty. When
 * NetsControl gets a non-null Model, it rebuilds one or two NetsViewModel rows in
 * NetsViewModelColl. It then removes or restores the login, password, APN and balance-string
 * columns to suit the device type and the balance-prefix support. NetsControl keeps each removed
 * column and shifts the stored indices of the later columns, so a later model can put them back in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using SolteRex;

namespace ValsaNex
{
    /// <summary>
    /// Getters return an empty string or 0 when the model or its block is missing. Setters do
    /// nothing for a null value or a missing block.
    /// </summary>
    public class NetsViewModel : ModuleNotifyBase
    {
        #region Private Fields

        /// <summary>
        /// A zero-based slot used directly as an index into Nets and Isp, with no range check here;
        /// NetsControl passes only 0 or 1.
        /// </summary>
        private int _idx;
        private MirevelDeviceModel _model;
        #endregion

        #region Public properties

        /// <summary>
        /// Shown one-based: slot 0 displays as 1.
        /// </summary>
        public int Index { get { return _idx + 1; } }
        public string Ussd { 
            get {
                if ((_model != null) && (_model.Config.BlockSti != null))
                    return _model.Config.BlockSti.Nets[_idx].Ussd;
                return "";
            } 
            set {
                // Only CellOperator raises PropertyChanged; this and the other plain setters just
                // write the value and mark the block dirty.
                if ((value != null) && (_model != null) && (_model.Config.BlockSti != null))
                {
                    _model.Config.BlockSti.Nets[_idx].Ussd = value;
                    _model.Config.BlockSti.IsDirty = true;
                }
            } 
        }
        /// <summary>
        /// Balance is a value type, so its setter skips the null check the string setters have.
        /// </summary>
        public float Balance { 
            get {
                if ((_model != null) && (_model.Config.BlockSti != null))
                    return _model.Config.BlockSti.Nets[_idx].Balance;
                return 0.0f;
            } 
            set {
                if ((_model != null) && (_model.Config.BlockSti != null))
                {
                    _model.Config.BlockSti.Nets[_idx].Balance = value;
                    _model.Config.BlockSti.IsDirty = true;
                }
            } 
        }
        public string Pin { 
            get {
                if ((_model != null) && (_model.Config.BlockSti != null))
                    return _model.Config.BlockSti.Nets[_idx].Pin;
                return "";
            } 
            set {
                if ((value != null) && (_model != null) && (_model.Config.BlockSti != null))
                {
                    _model.Config.BlockSti.Nets[_idx].Pin = value;
                    _model.Config.BlockSti.IsDirty = true;
                }
            } 
        }
        public string Phone { 
            get {
                if ((_model != null) && (_model.Config.BlockSti != null))
                    return _model.Config.BlockSti.Nets[_idx].Phone;
                return "";
            } 
            set {
                if ((value != null) && (_model != null) && (_model.Config.BlockSti != null))
                {
                    _model.Config.BlockSti.Nets[_idx].Phone = value;
                    _model.Config.BlockSti.IsDirty = true;
                }
            } 
        }
        /// <summary>
        /// Login, Pass, Apn and CellOperator read BlockMi, not BlockSti, so a device with only one
        /// of those blocks shows data in one group of columns and blanks in the other.
        /// </summary>
        public string Login { 
            get {
                if ((_model != null) && (_model.Config.BlockMi != null))
                    return _model.Config.BlockMi.Isp[_idx].Login;
                return "";
            } 
            set {
                if ((value != null) && (_model != null) && (_model.Config.BlockMi != null))
                {
                    _model.Config.BlockMi.Isp[_idx].Login = value;
                    _model.Config.BlockMi.IsDirty = true;
                }
            } 
        }
        public string Pass { 
            get {
                if ((_model != null) && (_model.Config.BlockMi != null))
                    return _model.Config.BlockMi.Isp[_idx].Pass;
                return "";
            } 
            set {
                if ((value != null) && (_model != null) && (_model.Config.BlockMi != null))
                {
                    _model.Config.BlockMi.Isp[_idx].Pass = value;
                    _model.Config.BlockMi.IsDirty = true;
                }
            } 
        }
        public string Apn { 
            get {
                if ((_model != null) && (_model.Config.BlockMi != null))
                    return _model.Config.BlockMi.Isp[_idx].Apn;
                return "";
            } 
            set {
                if ((value != null) && (_model != null) && (_model.Config.BlockMi != null))
                {
                    _model.Config.BlockMi.Isp[_idx].Apn = value;
                    _model.Config.BlockMi.IsDirty = true;
                }
            } 
        }
        public string CellOperator 
        { 
            get
            {
                if ((_model != null) && (_model.Config.BlockMi != null))
                    return _model.Config.BlockMi.Isp[_idx].Provider;
                return "";
            }
            set
            {
                if ((value != null) && (_model != null) && (_model.Config.BlockMi != null))
                {
                    // Returning on an unchanged name keeps a repeated selection from overwriting
                    // Ussd, Login, Pass or Apn that were edited by hand.
                    if (value == _model.Config.BlockMi.Isp[_idx].Provider) return;
                    _model.Config.BlockMi.Isp[_idx].Provider = value;
                    OnPropertyChanged("CellOperator");
                    // The first provider with a matching name fills the four fields through their
                    // setters, which also mark BlockSti and BlockMi dirty. The notifications are
                    // raised here because those setters do not raise them. With no match, only
                    // Provider changes. A null provider field is skipped by its setter.
                    foreach (var item in ThisAppCellProviders.ProvidersColl)
                    {
                        if (value == item.Name)
                        {
                            Ussd = item.Ussd;
                            Login = item.Login;
                            Pass = item.Pass;
                            Apn = item.Apn;
                            OnPropertyChanged("Ussd");
                            OnPropertyChanged("Login");
                            OnPropertyChanged("Pass");
                            OnPropertyChanged("Apn");
                            break;
                        }
                    }
                    // BlockMi is marked dirty even when no provider matched, since Provider itself
                    // changed.
                    _model.Config.BlockMi.IsDirty = true;
                }
            } 
        }

        /// <summary>
        /// Slot 0 has its own Net1 field, while every other slot shares BalanceIndexWord. When
        /// prefixes are unsupported, the getter yields an empty string and the setter ignores
        /// input.
        /// </summary>
        public string BalancePrefix
        {
            get
            {
                if ((_model != null) && (_model.Config.BlockStrings != null) && _model.Config.BlockStrings.IsBalancePrefixSupported)
                {
                    if (_idx == 0)
                        return _model.Config.BlockStrings.BalanceIndexWordNet1;
                    else
                        return _model.Config.BlockStrings.BalanceIndexWord;
                }
                return "";
            }
            set
            {
                if ((value != null) && (_model != null) && (_model.Config.BlockStrings != null) && _model.Config.BlockStrings.IsBalancePrefixSupported)
                {
                    if (_idx == 0)
                        _model.Config.BlockStrings.BalanceIndexWordNet1 = value;
                    else
                        _model.Config.BlockStrings.BalanceIndexWord = value;
                    _model.Config.BlockStrings.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Follows the same slot rule as BalancePrefix, using the minus fields.
        /// </summary>
        public string BalanceMinus
        {
            get
            {
                if ((_model != null) && (_model.Config.BlockStrings != null) && _model.Config.BlockStrings.IsBalancePrefixSupported)
                {
                    if (_idx == 0)
                        return _model.Config.BlockStrings.BalanceIndexMinusNet1;
                    else
                        return _model.Config.BlockStrings.BalanceIndexMinus;
                }
                return "";
            }
            set
            {
                if ((value != null) && (_model != null) && (_model.Config.BlockStrings != null) && _model.Config.BlockStrings.IsBalancePrefixSupported)
                {
                    if (_idx == 0)
                        _model.Config.BlockStrings.BalanceIndexMinusNet1 = value;
                    else
                        _model.Config.BlockStrings.BalanceIndexMinus = value;
                    _model.Config.BlockStrings.IsDirty = true;
                }
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Keeps a reference to the model, not a copy, so edits reach the device config at once.
        /// </summary>
        public NetsViewModel(int idx, MirevelDeviceModel model)
        {
            _idx = idx;
            _model = model;
        }
        #endregion
    }

    public partial class NetsControl : System.Windows.Controls.UserControl
    {
        #region Private Fields

        /// <summary>
        /// The same collection instance is cleared and refilled on each non-null Model, so bindings
        /// to NetsViewModelColl stay attached.
        /// </summary>
        ObservableCollection<NetsViewModel> _netsViewModelColl = new ObservableCollection<NetsViewModel>() { };

        /// <summary>
        /// Each hidden field holds a column taken out of PART_gridView, or null while it is shown.
        /// The start indices assume every column is present.
        /// </summary>
        private GridViewColumn _gvcHiddenLogin = null;
        private int            _gvcIndexLogin  = 4;
        private GridViewColumn _gvcHiddenPass  = null;
        private int            _gvcIndexPass   = 5;
        private GridViewColumn _gvcHiddenApn   = null;
        private int            _gvcIndexApn    = 6;
        private GridViewColumn _gvcHiddenBalPrefix = null;
        /// <summary>
        /// Example of the index shifts: for MS_U_GSM8_4 without prefix support, Login is removed at
        /// 4, then Pass at 4, then Apn at 4. That leaves BalPrefix at 6 and BalMinus at 6, and both
        /// are removed there. Restoring inserts them back in the same ascending order and returns
        /// the indices to 4, 5, 6, 9, 10.
        /// </summary>
        private int _gvcIndexBalPrefix = 9;
        private GridViewColumn _gvcHiddenBalMinus = null;
        private int _gvcIndexBalMinus = 10;
        #endregion

        #region Public properties

        public static DependencyProperty ModelProperty = DependencyProperty.Register(
            "Model", typeof (MirevelDeviceModel), typeof (NetsControl));
        public MirevelDeviceModel Model
        {
            get { return (MirevelDeviceModel) GetValue(ModelProperty); }
            set 
            { 
                SetValue(ModelProperty, value);
                if (value != null)
                {
                    MirevelDeviceModel model = value;
                    _netsViewModelColl.Clear();
                    // MS_U_GSM16_4 gets one row and every other type gets two.
                    int netsCount; // 1 or 2
                    if (value.Typ == MirevelDeviceTyp.MS_U_GSM16_4)
                        netsCount = 1;
                    else
                        netsCount = 2;
                    for (int i = 0; i < netsCount; i++) 
                        _netsViewModelColl.Add (new NetsViewModel (i, model));
                    // MS_U_GSM8_4 and MS_U_GSM2_1 lose the login, password and APN columns, and
                    // all other types get them back. This runs before the balance columns because
                    // it shifts their indices.
                    if ((model.Typ == MirevelDeviceTyp.MS_U_GSM8_4) || (model.Typ == MirevelDeviceTyp.MS_U_GSM2_1))
                    {
                        // The null checks make removal and reinsertion happen once, so assigning
                        // models of the same kind again leaves the columns as they are.
                        if (_gvcHiddenLogin == null)
                        {
                            _gvcHiddenLogin = this.PART_gridView.Columns[_gvcIndexLogin];
                            this.PART_gridView.Columns.Remove(_gvcHiddenLogin);
                            _gvcIndexPass--;
                            _gvcIndexApn--;
                            _gvcIndexBalPrefix--;
                            _gvcIndexBalMinus--;
                        }
                        if (_gvcHiddenPass == null)
                        {
                            _gvcHiddenPass = this.PART_gridView.Columns[_gvcIndexPass];
                            this.PART_gridView.Columns.Remove(_gvcHiddenPass);
                            _gvcIndexApn--;
                            _gvcIndexBalPrefix--;
                            _gvcIndexBalMinus--;
                        }
                        if (_gvcHiddenApn == null)
                        {
                            _gvcHiddenApn = this.PART_gridView.Columns[_gvcIndexApn];
                            this.PART_gridView.Columns.Remove(_gvcHiddenApn);
                            _gvcIndexBalPrefix--;
                            _gvcIndexBalMinus--;
                        }
                    }
                    else
                    {
                        if (_gvcHiddenLogin != null)
                        {
                            this.PART_gridView.Columns.Insert(_gvcIndexLogin, _gvcHiddenLogin);
                            _gvcHiddenLogin = null;
                            _gvcIndexPass++;
                            _gvcIndexApn++;
                            _gvcIndexBalPrefix++;
                            _gvcIndexBalMinus++;
                        }
                        if (_gvcHiddenPass != null)
                        {
                            this.PART_gridView.Columns.Insert(_gvcIndexPass, _gvcHiddenPass);
                            _gvcHiddenPass = null;
                            _gvcIndexApn++;
                            _gvcIndexBalPrefix++;
                            _gvcIndexBalMinus++;
                        }
                        if (_gvcHiddenApn != null)
                        {
                            this.PART_gridView.Columns.Insert(_gvcIndexApn, _gvcHiddenApn);
                            _gvcHiddenApn = null;
                            _gvcIndexBalPrefix++;
                            _gvcIndexBalMinus++;
                        }
                    }
                    // Balance columns are shown only when BlockStrings exists and supports
                    // prefixes; a missing block hides them.
                    if ((model.Config.BlockStrings != null) && model.Config.BlockStrings.IsBalancePrefixSupported)
                    {
                        if (_gvcHiddenBalPrefix != null)
                        {
                            this.PART_gridView.Columns.Insert(_gvcIndexBalPrefix, _gvcHiddenBalPrefix);
                            _gvcHiddenBalPrefix = null;
                            _gvcIndexBalMinus++;
                        }
                        if (_gvcHiddenBalMinus != null)
                        {
                            this.PART_gridView.Columns.Insert(_gvcIndexBalMinus, _gvcHiddenBalMinus);
                            _gvcHiddenBalMinus = null;
                        }
                    }
                    else
                    {
                        if (_gvcHiddenBalPrefix == null)
                        {
                            _gvcHiddenBalPrefix = this.PART_gridView.Columns[_gvcIndexBalPrefix];
                            this.PART_gridView.Columns.Remove(_gvcHiddenBalPrefix);
                            _gvcIndexBalMinus--;
                        }
                        if (_gvcHiddenBalMinus == null)
                        {
                            _gvcHiddenBalMinus = this.PART_gridView.Columns[_gvcIndexBalMinus];
                            this.PART_gridView.Columns.Remove(_gvcHiddenBalMinus);
                        }
                    }
                }
            }
        }

        public ObservableCollection<NetsViewModel> NetsViewModelColl
        {
            get { return _netsViewModelColl; }
        }
        #endregion

        #region Constructors

        public NetsControl()
        {
            InitializeComponent();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Stops the list view from taking wheel scrolls: the event is marked handled and re-raised
        /// as a new MouseWheel event on the logical parent, so an outer scroll container scrolls
        /// instead. The Handled check skips events another handler already took.
        /// </summary>
        private void listViewReRiseEvent_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            if ((sender is System.Windows.Controls.ListView)
                && (e.Handled == false))
            {
                e.Handled = true; //<== kill the list view's scroll attempt
                var eventArg = new System.Windows.Input.MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = System.Windows.UIElement.MouseWheelEvent;
                eventArg.Source = sender;
                var parent = ((System.Windows.Controls.Control)sender).Parent as System.Windows.UIElement;
                parent.RaiseEvent(eventArg);
            }
        }
        #endregion
    }
}
