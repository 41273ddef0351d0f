/*
 * Shows one row per programmable output of the device. The rows are built whenever Model is set
 * and are refreshed by forwarding Refresh to each one. The collection instance is fixed at
 * construction and exposed for binding, so only its contents change. Wheel events over the inner
 * list are re-raised on its parent.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

using SolteRex;

namespace ValsaNex
{
    /// <summary>
    /// Логика взаимодействия для MonitorOutputsControl.xaml
    /// </summary>
    public partial class MonitorOutputsControl
	{
        private ObservableCollection<MonitorOutViewModel> _monOutViewModelColl;

		public static DependencyProperty ModelProperty = DependencyProperty.Register("Model", typeof(MirevelDeviceModel), typeof(MonitorOutputsControl));
		public MirevelDeviceModel Model
        {
            get { return (MirevelDeviceModel)GetValue(ModelProperty); }
            set
            {
				SetValue(ModelProperty, value);
				// Clearing before refilling keeps the row count equal to the new type's output
				// count, and leaves no rows when the model is null.
				_monOutViewModelColl.Clear();

                if (value != null)
                {
					Int32 count;
					// The count sets which indexes the rows later use in the output arrays. AX4_01
					// gets 2 rows, with indexes 0 and 1. Every other type gets 4 rows, with
					// indexes 0 to 3.
					switch(value.Typ)
					{
						case MirevelDeviceTyp.Mirag_AX4_01:   count = 2; break;  //  2програмируемых (сирена+лампа)
						default:							count = 4; break;  //  программируемых
					}

					for (Int32 i = 0; i < count; i++)
					{
						_monOutViewModelColl.Add(new MonitorOutViewModel(i, value));
					}
				}
			}
		}

		public ObservableCollection<MonitorOutViewModel> MonOutViewModelColl { get { return _monOutViewModelColl; } }

        public MonitorOutputsControl()
        {
			_monOutViewModelColl = new ObservableCollection<MonitorOutViewModel>();

			this.InitializeComponent();
        }

        // вызывается с основного потока
        // переход в другой поток выполняется классом монитора
        // класс встроенных контролов - пофигу в каком потоке они обновятся
        // т.к. классы контролов встроенных вызывают updateui.
        public void Refresh()
        {
			foreach (MonitorOutViewModel monVM in _monOutViewModelColl)
			{
                monVM.Refresh();
            }
        }

		private void listViewReRiseEvent_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
            if (sender is System.Windows.Controls.ListView)
            {
				// Only unhandled events are forwarded. The copy is raised as a bubbling MouseWheel
				// event on the ListView's parent rather than on the list, so the outer container
				// does the scrolling.
				if (!e.Handled)
				{
					e.Handled = true;

					MouseWheelEventArgs new_MouseWheelEventArgs = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
					new_MouseWheelEventArgs.RoutedEvent = MouseWheelEvent;
					new_MouseWheelEventArgs.Source      = sender;

					((sender as System.Windows.Controls.ListView).Parent as UIElement).RaiseEvent(new_MouseWheelEventArgs);
				}
			}
		}
    }
}
