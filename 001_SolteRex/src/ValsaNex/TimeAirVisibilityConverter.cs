/*
 * Hides an element when the text of the bound value equals the text of the converter parameter and
 * shows it otherwise, e.g. parameter "0" with a TimeAir of 0 gives Collapsed. Both value and
 * parameter must be non-null because both are turned into text, and ConvertBack throws.
 */
#region

using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

#endregion

namespace ValsaNex
{
    public class TimeAirVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter.ToString() == value.ToString())
                return Visibility.Collapsed;
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
