using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace SolteRex
{
    /// <summary>
    /// Text shown as a hyperlink. Click is raised with the TextLink as sender, so handlers can
    /// read its Text and Tag.
    /// </summary>
    public class TextLink : UserControl
    {
        /// <summary>
        /// The default empty string needs no Run update, because the callback runs only when the
        /// value changes.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(TextLink), new PropertyMetadata("", OnTextPropertyChanged));

        /// <summary>
        /// Direct routing: only handlers attached to the TextLink itself receive Click.
        /// </summary>
        public static readonly RoutedEvent ClickEvent =
            EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(TextLink));

        private Run _run;

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        public TextLink()
        {
            _run = new Run();
            Hyperlink hyperlink = new Hyperlink(_run);
            hyperlink.Click += Hyperlink_Click;
            Content = new TextBlock(hyperlink);
        }

        /// <summary>
        /// Metadata callbacks are static and shared by all instances; the instance arrives as
        /// sender.
        /// </summary>
        private static void OnTextPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as TextLink)._run.Text = (string)e.NewValue;
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(ClickEvent, this));
        }
    }
}
