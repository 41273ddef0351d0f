/*
 * Maps a bool to an opacity for WPF bindings: true gives full opacity 1.0, false gives 0.3, and
 * converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;


namespace SolteRex
{
	public class OpacityNotifyUsersConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if ((bool)value)
			{
				return 1.0;
			}

			return 0.3;
		}


		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
