/*
 * Turns a sensor's detailed-type text into a WPF Visibility, with the converter parameter choosing
 * which detailed types show the bound element; ConvertBack throws, so bindings must be one-way.
 */
#region

using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

#endregion

namespace SolteRex
{
    public class SensorTypDetailedVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var strTypDetail = value as string;
            var strParam = parameter as string;
            // Parameter "0" shows only Guard, "1" shows only Fire, and "3" shows RadioKts or
            // Guard; "2" or any other parameter always collapses.
            if (strParam == "0")
            {
                if (strTypDetail == MirevelShlTypDetailed.Guard.ToText())
                    return Visibility.Visible;
            }
            else if (strParam == "1")
            {
                if (strTypDetail == MirevelShlTypDetailed.Fire.ToText())
                    return Visibility.Visible;
            }
            else if (strParam == "3")
            {
                if (strTypDetail == MirevelShlTypDetailed.RadioKts.ToText()
                    || strTypDetail == MirevelShlTypDetailed.Guard.ToText())
                    return Visibility.Visible;
            }

            // Also reached when the text matches no type that the parameter allows.
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
