using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using SolteRex;

namespace ValsaNex
{
    /// <summary>
    /// Guard page of the configuration: the partition layout and the arming settings, which are
    /// bound to a ConfigGuardViewModel of the current model.
    /// </summary>
    public partial class GuardControl : UserControl
    {
        private ConfigGuardViewModel _viewModel;

        /// <summary>
        /// Called by the view model after the extension device in the configuration was changed,
        /// so that the views built from it can be rebuilt.
        /// </summary>
        internal EventHandler _callbackExtensionDeviceChanged;

        public static DependencyProperty ModelProperty = DependencyProperty.Register(
            "Model", typeof(MirevelDeviceModel), typeof(GuardControl));

        /// <summary>
        /// Each assignment makes a new view model, so the bindings read the new model. The choice
        /// lists are filled before the DataContext is set, so the stored values find their items.
        /// </summary>
        public MirevelDeviceModel Model
        {
            get { return (MirevelDeviceModel)GetValue(ModelProperty); }
            set
            {
                SetValue(ModelProperty, value);

                DataContext = null;
                _viewModel = new ConfigGuardViewModel(value, this);
                FillChoices(value);
                DataContext = _viewModel;

                PART_partiteControl.Model = value;

                SetStemaxTmIndiVisibility(value);
                SetKeySecretVisibility(value);
            }
        }

        public GuardControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Makes the view read the model again, after it was changed outside this control.
        /// </summary>
        public void Refresh()
        {
            if (_viewModel != null)
            {
                _viewModel.Refresh();
            }
            PART_partiteControl.Refresh();
        }

        /// <summary>
        /// The STEMAX TM option is shown when the firmware has it and a key is used for arming.
        /// </summary>
        public void SetStemaxTmIndiVisibility(MirevelDeviceModel model)
        {
            if (model != null && model.Config.BlockRcd != null &&
                model.Config.BlockRcd.IsTMShowRazdelsInsteadOfShlSupported() &&
                IsKeyIdent(model.Config.BlockRcd.Ident))
            {
                PART_panelStemaxTmIndi.Visibility = Visibility.Visible;
            }
            else
            {
                PART_panelStemaxTmIndi.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The secret code of the keys is shown when the firmware has it and a key is used for
        /// arming.
        /// </summary>
        public void SetKeySecretVisibility(MirevelDeviceModel model)
        {
            if (model != null && model.Config.BlockRcd != null &&
                model.Config.BlockRcd.IsKeysSecretSupported() &&
                IsKeyIdent(model.Config.BlockRcd.Ident))
            {
                PART_panelKeySecret.Visibility = Visibility.Visible;
            }
            else
            {
                PART_panelKeySecret.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The key and code modes, the same group for which the view model resets IdentInvert.
        /// </summary>
        private static bool IsKeyIdent(IdentTyp ident)
        {
            switch (ident)
            {
                case IdentTyp.TM_IBUTTONS:
                case IdentTyp.TM_IBUTTONS_PLUS_CODE:
                case IdentTyp.TM_IBUTTONS_OR_CODE:
                case IdentTyp.TM_IBUTTONS_AND_CODE:
                case IdentTyp.MIFARE_PLUS_CODE:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The texts offered are the ones the view model's Ident and ExtensionDevice setters map
        /// back; ST5412 devices show their own label for TM_IBUTTONS.
        /// </summary>
        private void FillChoices(MirevelDeviceModel model)
        {
            List<string> idents = new List<string>();
            if (model != null &&
                (model.Typ == MirevelDeviceTyp.ST5412GSM_STAR || model.Typ == MirevelDeviceTyp.ST5412GSM_STAR_2))
            {
                idents.Add("Электронный ключ / Код");
            }
            else
            {
                idents.Add(Attributes.ToText(IdentTyp.TM_IBUTTONS));
            }
            idents.Add(Attributes.ToText(IdentTyp.TM_IBUTTONS_PLUS_CODE));
            idents.Add(Attributes.ToText(IdentTyp.TM_IBUTTONS_OR_CODE));
            idents.Add(Attributes.ToText(IdentTyp.TM_IBUTTONS_AND_CODE));
            idents.Add(Attributes.ToText(IdentTyp.MIFARE_PLUS_CODE));
            idents.Add(Attributes.ToText(IdentTyp.SECRET_TOUCH_MEMORY));
            idents.Add(Attributes.ToText(IdentTyp.TOUCH_MEMORY_KEYBOARD));
            PART_comboBoxIdent.ItemsSource = idents;

            List<string> devices = new List<string>();
            devices.Add("Нет");
            devices.Add(MirevelDevices.GetDesc(MirevelDeviceTyp.ST5412));
            devices.Add(MirevelDevices.GetDesc(MirevelDeviceTyp.ST12DK));
            devices.Add("UN Livi");
            PART_comboBoxExtensionDevice.ItemsSource = devices;
        }
    }
}
