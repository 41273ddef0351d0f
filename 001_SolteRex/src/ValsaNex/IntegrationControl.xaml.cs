using System.Windows;
using System.Windows.Controls;
using SolteRex;

namespace ValsaNex
{
    /// <summary>
    /// Zones of an integrated panel: the Astra or the Strelec list, whichever protocol the
    /// extension block (BlockDvn) is set to. The host learns through the IntegrationCallback given
    /// to Init whether such an integration is active or the device has its regular zones.
    /// </summary>
    public partial class IntegrationControl : UserControl
    {
        private IntegrationCallback _callback;

        public static DependencyProperty ModelProperty = DependencyProperty.Register(
            "Model", typeof(MirevelDeviceModel), typeof(IntegrationControl));

        public MirevelDeviceModel Model
        {
            get { return (MirevelDeviceModel)GetValue(ModelProperty); }
            set
            {
                SetValue(ModelProperty, value);

                MirevelProto proto = MirevelProto.None;
                if (value != null && value.Config.BlockDvn != null)
                {
                    proto = value.Config.BlockDvn.Proto;
                }

                PART_astraControl.Model = value;
                PART_strelecControl.Model = value;
                PART_astraControl.Visibility = (proto == MirevelProto.Astra) ? Visibility.Visible : Visibility.Collapsed;
                PART_strelecControl.Visibility = (proto == MirevelProto.Strelec) ? Visibility.Visible : Visibility.Collapsed;

                if (_callback != null)
                {
                    if (proto == MirevelProto.Astra || proto == MirevelProto.Strelec)
                    {
                        _callback(IntegrationEventTyp.ActiveStrelecOrAstra);
                    }
                    else
                    {
                        _callback(IntegrationEventTyp.ActiveRegular);
                    }
                }
            }
        }

        public IntegrationControl()
        {
            InitializeComponent();
        }

        public void Init(IntegrationCallback callback)
        {
            _callback = callback;
        }
    }
}
