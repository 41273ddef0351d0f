using System;
using System.Windows;
using System.Windows.Controls;


namespace SolteRex
{
	/// <summary>
	/// Shows an exception that nothing handled: its messages and its stack trace.
	/// </summary>
	public class WindowException : Window
	{
		/// <summary>
		/// True when the exception came before the main window was shown: there is no window yet
		/// to own this one, and the exception takes its default course.
		/// </summary>
		public bool IsTooEarlyCreation { get; private set; }


		public WindowException(Exception ex)
		{
			Window main = Application.Current?.MainWindow;
			IsTooEarlyCreation = main == null || !main.IsLoaded;

			Title = "Ошибка";
			Width = 600;
			Height = 400;
			WindowStartupLocation = WindowStartupLocation.CenterOwner;

			if (!IsTooEarlyCreation)
			{
				Owner = main;
			}

			var button = new Button { Content = "Закрыть", IsCancel = true, IsDefault = true, Width = 100, Margin = new Thickness(8), HorizontalAlignment = HorizontalAlignment.Right };
			button.Click += (s, e) => Close();

			var text = new TextBox
			{
				Text = Program.GetExceptionMessage(ex) + "\r\n\r\n" + Program.GetStackTrace(ex),
				IsReadOnly = true,
				TextWrapping = TextWrapping.Wrap,
				VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
				Margin = new Thickness(8, 8, 8, 0)
			};

			var panel = new DockPanel();
			DockPanel.SetDock(button, Dock.Bottom);
			panel.Children.Add(button);
			panel.Children.Add(text);
			Content = panel;
		}
	}
}
