/*
 * Turns clicks on the two inner buttons into the control's own OkClick and CancelClick routed
 * events. The CLR event wrappers below only attach and detach handlers on those registered routed
 * events, so a window can subscribe to them like ordinary events.
 */
using System.Windows;
using System.Windows.Controls;

namespace SolteRex
{
    /// <summary>
    /// The OK and Cancel buttons at the bottom of a dialog. The control closes nothing itself:
    /// the window handles OkClick and CancelClick.
    /// </summary>
    public partial class OkCancelControl : UserControl
    {
        /// <summary>
        /// Direct routing delivers the event only to handlers attached to this control itself. It
        /// does not bubble up to the window, so the window must subscribe on the control instance.
        /// </summary>
        public static readonly RoutedEvent OkClickEvent =
            EventManager.RegisterRoutedEvent("OkClick", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(OkCancelControl));

        public static readonly RoutedEvent CancelClickEvent =
            EventManager.RegisterRoutedEvent("CancelClick", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(OkCancelControl));

        public event RoutedEventHandler OkClick
        {
            add { AddHandler(OkClickEvent, value); }
            remove { RemoveHandler(OkClickEvent, value); }
        }

        public event RoutedEventHandler CancelClick
        {
            add { AddHandler(CancelClickEvent, value); }
            remove { RemoveHandler(CancelClickEvent, value); }
        }

        public OkCancelControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The event is raised with the control as its source, so handlers see the control, not the
        /// inner button, as e.Source.
        /// </summary>
        private void PART_buttonOk_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(OkClickEvent, this));
        }

        private void PART_buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(CancelClickEvent, this));
        }
    }
}
