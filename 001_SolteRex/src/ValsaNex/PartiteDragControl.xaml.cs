/*
 * Shows a copy of a dragged element and exposes a DropEnable flag; PartiteCanDropConverter turns
 * that flag into a Visibility, with true giving Hidden and false giving Visible.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ValsaNex
{
	/// <summary>
	/// Логика взаимодействия для PartiteDragControl.xaml
	/// </summary>
	public partial class PartiteDragControl : UserControl
	{
		public static DependencyProperty DropEnableProperty;

		public bool DropEnable
		{
			get { return (bool)GetValue(DropEnableProperty); }
			set { SetValue(DropEnableProperty, value); }
		}

		public PartiteBaseControl DropElement
		{
			set
			{
				// A clone is placed instead of value because a WPF element can have only one
				// visual parent.
				PartiteBaseControl clone = PartiteBaseControl.Clone(value);
				borderElement1.Child = clone;
			}
		}

		static PartiteDragControl()
		{
			DropEnableProperty = DependencyProperty.Register("DropEnable",
				typeof(bool), typeof(PartiteDragControl));
		}

		public PartiteDragControl()
		{
			InitializeComponent();
		}
	}

	/// <summary>
	/// Конвертер для значения признака DropEnable контрола Partite
	/// </summary>
	public class PartiteCanDropConverter : System.Windows.Data.IValueConverter
	{
		public PartiteCanDropConverter()
		{
		}

		public object Convert(object value, Type targetType,
			object parameter, System.Globalization.CultureInfo culture)
		{
			// The cast throws if value is null or not a bool.
			if ((bool)value == true)
			{
				return Visibility.Hidden;
			}
			else
			{
				return Visibility.Visible;
			}
		}

		public object ConvertBack(object value, Type targetType,
			object parameter, System.Globalization.CultureInfo culture)
		{
			// Only one-way bindings can use this converter, since converting back throws.
			throw new NotSupportedException();
		}
	}
}
