/*
 * Binding converter between a UInt16 sensor link time and its index in
 * TalraliaControl.SensorsLinkTimeTable, and back. Both directions fall back to 0 while the table
 * is null.
 */
using System;

namespace SolteRex
{
    /// <summary>
    /// Maps a sensor link time to its list position and back through
    /// TalraliaControl.SensorsLinkTimeTable.
    /// </summary>
    public class SensorsLinkTimeConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int sensorsLinkTimeIndex = 0;
            if (TalraliaControl.SensorsLinkTimeTable != null)
            {
                // The value must be a boxed UInt16; a boxed int would throw InvalidCastException
                // on unboxing.
                sensorsLinkTimeIndex = TalraliaControl.SensorsLinkTimeTable.ValueToIndex((UInt16)value);
            }
            return sensorsLinkTimeIndex;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns a boxed UInt16, so the bound source property receives that type.
            UInt16 sensorsLinkTime = 0;
            if (TalraliaControl.SensorsLinkTimeTable != null)
            {
                sensorsLinkTime = TalraliaControl.SensorsLinkTimeTable.IndexToValue((int)value);
            }
            return sensorsLinkTime;
        }
    }
}
