/*
 * Binding converter between a notify-activity-loss-periods byte and its index in
 * TalraliaControl.NotifyActivityLossPeriodsTable, and back again. While the table is null, both
 * directions give 0.
 */
namespace SolteRex
{
    public class NotifyActivityLossPeriodsConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int moduleIndex = 0;
            if (TalraliaControl.NotifyActivityLossPeriodsTable != null)
            {
                // The value must be a boxed byte, or the unboxing cast throws.
                moduleIndex = TalraliaControl.NotifyActivityLossPeriodsTable.ValueToIndex((byte)value);
            }
            return moduleIndex;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            byte notifyActivityLossPeriods = 0;
            if (TalraliaControl.NotifyActivityLossPeriodsTable != null)
            {
                // The value must be a boxed int, and a byte comes back.
                notifyActivityLossPeriods = TalraliaControl.NotifyActivityLossPeriodsTable.IndexToValue((int)value);
            }
            return notifyActivityLossPeriods;
        }
    }
}
