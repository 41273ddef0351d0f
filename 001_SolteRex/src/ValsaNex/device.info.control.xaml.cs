/*
 * Provides a control that exposes the device model to its XAML as a Model dependency property,
 * plus a one-way converter that picks a colour from a connection-state string.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using SolteRex;
using System.Windows.Media;
using System.Windows.Data;

namespace ValsaNex
{
	/// <summary>
	/// Информация о КСУ
	/// </summary>
	public partial class DeviceInfo : UserControl 
	{
		/// <summary>
		/// Registered without a change callback, so setting Model runs no code in this class.
		/// </summary>
		public static DependencyProperty ModelProperty = DependencyProperty.Register("Model", typeof(MirevelDeviceModel), typeof(DeviceInfo));

		#region PROPERTIES
		public MirevelDeviceModel Model 
		{ 
			get { return (MirevelDeviceModel) GetValue(ModelProperty); }
			set { SetValue(ModelProperty, value); } 
	    }
		#endregion
		
		#region CONSTRUCTOR
		public DeviceInfo()
		{
			InitializeComponent();
		}
		#endregion
	}


	public class IsOnlineToColorConverter: IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Any string containing "Подключен" (case-sensitive) gets the on colour, and anything
			// else gets the off colour. A null or non-string value throws.
			if (((string)value).Contains("Подключен"))
			{
				return (Brush)Program.GetResourceXaml("partiteStateOnColor");
			}
			else
			{
				return (Brush)Program.GetResourceXaml("partiteStateOffColor");
			}
		}
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Conversion is one-way; converting back always throws NotSupportedException.
			throw new NotSupportedException();
		}
	}
}
