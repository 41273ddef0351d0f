/*
 * Hosts one user row and exposes a Model dependency property holding the device model;
 * UsersControl reads that property, along with the DataContext view model, when the row is
 * clicked.
 */
using SolteRex;
using System.Windows;
using System.Windows.Controls;

namespace SolteRex
{
    public partial class UsersInfoControl : UserControl
    {
        public UsersInfoControl()
        {
            InitializeComponent();
        }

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
 
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register("Model", typeof(SolteRex.MirevelDeviceModel), typeof(SolteRex.UsersInfoControl));
    }
}
