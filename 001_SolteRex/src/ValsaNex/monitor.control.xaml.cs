/*
 * Hosts the monitor's sub-views and hands one device model to all of them. Setting Model stores
 * it, passes the same instance to each child control, and then shows or hides expanders.
 * Visibility depends on the device type and on whether the configuration holds output and Dallas
 * blocks. Refresh switches to the application dispatcher and asks every child to raise its change
 * notifications again.
 */
using System;
using System.Windows;

using SolteRex;

namespace ValsaNex
{
    /// <summary>
    /// Логика взаимодействия для MonitorControl.xaml
    /// </summary>
    public partial class MonitorControl
    {
        // задаётся конструктором владельца
        public static DependencyProperty ModelProperty = DependencyProperty.Register("Model", typeof(MirevelDeviceModel), typeof(MonitorControl));
        public MirevelDeviceModel Model
        {
            get { return (MirevelDeviceModel)GetValue(ModelProperty); }
            set
            {
                // The children are assigned after the value is stored. A null value clears every
                // child's model and skips the visibility block below, so the expanders keep
                // whatever visibility they had before.
                SetValue(ModelProperty, value);


				// передадим модели всем дочерним контролам
				PART_monitorCommonControl.Model = value;
				PART_monitorPowerControl.Model = value;
				PART_monitorShlControl.Model = value;
				PART_netsControl.Model = value;
				PART_outputsControl.Model = value;
				PART_tempControl.Model = value;
                PART_monitorTalraliaControl.Model = value;

				// выкинем или накинем представлений
				if(value != null)
				    {
					    // The Talralia view is visible only for A4_02 and AXR_01. These are the
					    // same types for which Kernel reads the Talralia diagnostic block.
					    if (value.Typ == MirevelDeviceTyp.Mirag_A4_02 || 
                            value.Typ == MirevelDeviceTyp.Mirag_AXR_01)
                           {
							    this.PART_expanderTalralia.Visibility = Visibility.Visible;
						    }
					    else
						   {
							    this.PART_expanderTalralia.Visibility = Visibility.Collapsed;
						   }
						// The Shls view depends only on the type: it is hidden for AXR_01 and
						// shown for every other type.
						if (value.Typ == MirevelDeviceTyp.Mirag_AXR_01)
							{
								this.PART_expanderShls.Visibility = Visibility.Collapsed;
							}
						else
							{
								this.PART_expanderShls.Visibility = Visibility.Visible;
							}
						// The outputs and temperature views depend on the configuration, not on
						// the type. A null BlockOutputs or BlockDallas collapses the matching
						// expander.
						if (value.Config.BlockOutputs == null)
						    {
							    this.PART_expanderOuts.Visibility = Visibility.Collapsed;
						    }
					     else
						    {
							    this.PART_expanderOuts.Visibility = Visibility.Visible;
						    }
						if (value.Config.BlockDallas == null)
						    {
							    this.PART_expanderTemp.Visibility = Visibility.Collapsed;
						    }
					    else
						   {
							    this.PART_expanderTemp.Visibility = Visibility.Visible;
						   }
					}
               }
		}

        public MonitorControl()
        {
			this.InitializeComponent();
        }

        // вызывается с основного потока
        // переход в другой поток выполняется классом монитора
        // класс контролов - пофигу в каком потоке они обновятся
        // т.к. классы контролов встроенных вызывают updateui.
        public void Refresh()
        {
            // Dispatcher.Invoke runs RefreshSafe on the UI thread and blocks the caller until it
            // returns. A worker thread can therefore call Refresh and know the child controls have
            // been notified when the call comes back.
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                RefreshSafe();
            }));
        }

        void RefreshSafe()
        {
            PART_monitorCommonControl.Refresh();
			PART_monitorPowerControl.Refresh();
			PART_monitorShlControl.Refresh();
			PART_netsControl.Refresh();
			PART_outputsControl.Refresh();
			PART_tempControl.Refresh();
            PART_monitorTalraliaControl.Refresh();
        }
    }
}
