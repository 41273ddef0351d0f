/*
 * Formats an int percentage as text: 42 becomes "42 %", and -1 becomes an empty string. The
 * conversion is one-way only.
 */
using System;
using System.Windows.Data;

namespace SolteRex
{
    public class WaitIndicatorPercentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed int; null or any other type throws here.
            int iPercent = (int)value;
            if (iPercent == -1)
                return "";
            else
                return String.Format("{0} %", iPercent);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // ConvertBack always throws, so bindings using this converter must be one-way.
            throw new NotSupportedException();
        }
    }
}
