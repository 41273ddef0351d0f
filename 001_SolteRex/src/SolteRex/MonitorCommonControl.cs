/*
 * Shows the enclosure tamper state of the bound device as text. The Model setter raises
 * PropertyChanged for Tamper so bindings read it again. Tamper works the value out on each read
 * from the device's diagnostic blocks and returns "---" until the relevant block has been read.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using ValsaNex;

namespace SolteRex
{
    /// <summary>
    /// Interaction logic for monitor.common.control.xaml
    /// </summary>
    public partial class MonitorCommonControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// No change callback is registered, so the Tamper notification in the setter below fires
        /// only when Model is assigned through the CLR property, not when WPF sets the dependency
        /// property directly.
        /// </summary>
        public static DependencyProperty ModelProperty =
            DependencyProperty.Register("Model", typeof(MirevelDeviceModel), typeof(MonitorCommonControl));

        public MirevelDeviceModel Model
        {
            set
            {
                SetValue(ModelProperty, value);

                OnPropertyChanged("Tamper");
            }

            get
            {
                return (MirevelDeviceModel)GetValue(ModelProperty);
            }
        }

        public string Tamper
        {
            get
            {
                MirevelDeviceModel model = Model;
                if (model != null)
                {
                    // MIREVEL12 reads the state from BlockTalralia5_Ze; every other type uses
                    // BlockTamper's localized text.
                    if (model.Typ == MirevelDeviceTyp.MIREVEL12)
                    {
                        if (model.Diag.BlockTalralia5_Ze != null && model.Diag.BlockTalralia5_Ze.IsReadAtLeastOnce)
                        {
                            // For MIREVEL12 the state comes from the first device entry. AdrPhy
                            // 0xFF reports an RS-485 break. Otherwise bit 0 of Lqi gives the
                            // enclosure state: 0x03 is normal and 0x02 is opened.
                            if (model.Diag.BlockTalralia5_Ze.Devs[0].AdrPhy == 0xFF)
                            {
                                return Application.Current.FindResource("monRs485Break").ToString();
                            }
                            else
                            if ((model.Diag.BlockTalralia5_Ze.Devs[0].Lqi & 0x01) == 0x01)
                                return Application.Current.FindResource("enclosureNorm").ToString();
                            else
                                return Application.Current.FindResource("enclosureOpened").ToString();
                        }
                    }
                    else
                    {
                        if (model.Diag.BlockTamper != null && model.Diag.BlockTamper.IsReadAtLeastOnce)
                        {
                            return model.Diag.BlockTamper.StateLocalized;
                        }
                    }
                }

                // Returned for a null model, or when the block in use is null or has not been read
                // at least once.
                return "---";
            }
        }

        public MonitorCommonControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raised by the Model setter so that bindings to Tamper refresh.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
