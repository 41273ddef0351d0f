/*
 * Shows the device's current mode and tamper state as text for WPF bindings. Both texts are read
 * from the model's diagnostic blocks each time a binding asks for them, and nothing is cached
 * here. The owner assigns Model and later calls Refresh. Refresh raises change notifications so
 * that bound views read both properties again and pick up the latest block values.
 */
using System;
using System.ComponentModel;
using System.Windows;

using SolteRex;

namespace ValsaNex
{
    /// <summary>
    /// Логика взаимодействия для MonitorCommonControl.xaml
    /// </summary>
	public partial class MonitorCommonControl : INotifyPropertyChanged
	{
        /// <summary>
        /// Registered under the name "Model", so XAML bindings and the CLR wrapper below share one
        /// stored value. The wrapper only forwards to GetValue and SetValue and adds no logic of
        /// its own.
        /// </summary>
        public static DependencyProperty ModelProperty = DependencyProperty.Register("Model", typeof(MirevelDeviceModel), typeof(MonitorCommonControl));
        public MirevelDeviceModel Model
        {
            get { return (MirevelDeviceModel)GetValue(ModelProperty); }
            set
            {
                SetValue(ModelProperty, value);
            }
        }

		public String Regime
        {
            get
            {
                // With no model assigned, both text properties return an empty string and never
                // touch the diagnostic blocks.
                if (Model != null)
                    { return Model.Diag.BlockRcd.Mode.ToText(); }
                return "";
            }
        }

        public String Tamper
        {
            get
            {
                if (Model != null)
                    { return Model.Diag.BlockTamper.State.ToText(); }
                return "";
            }
        }

        public MonitorCommonControl()
        {
			this.InitializeComponent();
        }

        // вызывается с основного потока
        // переход в другой поток выполняется классом монитора
        // класс встроенных контролов - пофигу в каком потоке они обновятся
        // т.к. классы контролов встроенных вызывают updateui.
        public void Refresh()
        {
            // Both property names must be raised here, because their values are computed on every
            // read and the view has no other signal that they changed.
            OnPropertyChanged("Regime");
            OnPropertyChanged("Tamper");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
