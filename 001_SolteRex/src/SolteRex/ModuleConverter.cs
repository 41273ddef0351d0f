/*
 * Binding converter that turns a module byte into an index for a selector, and a chosen index back
 * into a byte, through the shared TalraliaControl.ModuleTable. Both directions return 0 while that
 * table is null.
 */
namespace SolteRex
{
    /// <summary>
    /// Maps a module byte to its list position and back through TalraliaControl.ModuleTable.
    /// </summary>
    public class ModuleConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int moduleIndex = 0;
            if (TalraliaControl.ModuleTable != null)
            {
                // The value must be a boxed byte; unboxing any other type, such as int, throws
                // InvalidCastException.
                moduleIndex = TalraliaControl.ModuleTable.ValueToIndex((byte)value);
            }
            return moduleIndex;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            byte module = 0;
            if (TalraliaControl.ModuleTable != null)
            {
                // The value must be a boxed int.
                module = TalraliaControl.ModuleTable.IndexToValue((int)value);
            }
            return module;
        }
    }
}
