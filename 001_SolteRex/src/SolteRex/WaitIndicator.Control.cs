/*
 * A WPF wait indicator with a Percent value and four bubbling routed events. Start, Stop, Pause
 * and Resume keep no state: each only raises the matching event with the indicator as source. Any
 * visual change must therefore come from handlers or triggers listening for these events. Percent
 * defaults to -1.
 */
using System.Windows;
using System.Windows.Controls;

namespace SolteRex
{
    public partial class WaitIndicator : UserControl
    {
        /// <summary>
        /// -1 is the "no percentage" value, which WaitIndicatorPercentConverter shows as empty
        /// text.
        /// </summary>
        public static readonly DependencyProperty PercentProperty =
            DependencyProperty.Register("Percent", typeof(int), typeof(WaitIndicator),
            new PropertyMetadata(-1));

        public int Percent
        {
            get { return (int)GetValue(PercentProperty); }
            set { SetValue(PercentProperty, value); }
        }

        /// <summary>
        /// Bubbling routing lets ancestors handle these events as well as the indicator's own
        /// triggers.
        /// </summary>
        public static readonly RoutedEvent OnStartEvent =
            EventManager.RegisterRoutedEvent("OnStart", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(WaitIndicator));
        public event RoutedEventHandler OnStart
        {
            add { AddHandler(OnStartEvent, value); }
            remove { RemoveHandler(OnStartEvent, value); }
        }

        public static readonly RoutedEvent OnStopEvent =
            EventManager.RegisterRoutedEvent("OnStop", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(WaitIndicator));
        public event RoutedEventHandler OnStop
        {
            add { AddHandler(OnStopEvent, value); }
            remove { RemoveHandler(OnStopEvent, value); }
        }

        public static readonly RoutedEvent OnPauseEvent =
            EventManager.RegisterRoutedEvent("OnPause", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(WaitIndicator));
        public event RoutedEventHandler OnPause
        {
            add { AddHandler(OnPauseEvent, value); }
            remove { RemoveHandler(OnPauseEvent, value); }
        }

        public static readonly RoutedEvent OnResumeEvent =
            EventManager.RegisterRoutedEvent("OnResume", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(WaitIndicator));
        public event RoutedEventHandler OnResume
        {
            add { AddHandler(OnResumeEvent, value); }
            remove { RemoveHandler(OnResumeEvent, value); }
        }

        public WaitIndicator()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Every call raises a new event, even when Start is called twice in a row.
        /// </summary>
        public void Start()
        {
            RaiseEvent(new RoutedEventArgs(OnStartEvent, this));
        }

        public void Stop()
        {
            RaiseEvent(new RoutedEventArgs(OnStopEvent, this));
        }

        public void Pause()
        {
            RaiseEvent(new RoutedEventArgs(OnPauseEvent, this));
        }

        public void Resume()
        {
            RaiseEvent(new RoutedEventArgs(OnResumeEvent, this));
        }
    }
}
