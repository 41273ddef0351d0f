/*
 * Turns a bound pair of an int index and an object array into the string at that index, for
 * multi-bindings. An empty string becomes a placeholder label, and a non-string element or a
 * missing or malformed input pair yields null.
 */
using System;
using System.Windows.Data;

namespace SolteRex
{
    public class ArrIdxConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null || values.Length != 2)
                return null;

            var index = values[0] as int?;
            var items = values[1] as object[];
            if (!index.HasValue || items == null)
                return null;

            string t = items[index.Value] as string;

            if(t != null && t == "")
                t = "<Настроить>";

            return t;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion back is not supported, so any binding using this converter has to be
            // one-way.
            throw new NotSupportedException();
        }
    }
}
