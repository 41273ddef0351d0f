/*
 * Shows a loading splash window on its own STA thread with its own dispatcher, so the window keeps
 * animating while the calling thread is busy. SplashWindowShow starts that thread.
 * SplashWindowHide only clears a shared static flag; a 50 ms timer on the splash thread polls the
 * flag and closes the window. The window's Closed handler then shuts down the dispatcher so the
 * thread ends. Text and percent go through one static model, which each splash window uses as its
 * DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace SolteRex
{
    public partial class WindowLoading : Window
    {
        private DispatcherTimer _timerUpdateToUI = null;
        /// <summary>
        /// Shared by the caller's thread and the splash thread. SplashWindowShow sets it,
        /// SplashWindowHide clears it and OnTimer reads it. While it is true, further
        /// SplashWindowShow calls do nothing, so each show/hide cycle starts at most one splash.
        /// </summary>
        private static bool _splashActive = false;
        
        /// <summary>
        /// A single model serves every splash window, so callers can set Text and Percent
        /// statically before or while a splash is shown.
        /// </summary>
        private static WindowLoadingModel _model = new WindowLoadingModel();
        public static int Percent
        {
            get { return _model.Percent; }
            set { _model.Percent = value; }
        }
        public static string Text
        {
            get { return _model.Text; }
            set { _model.Text = value; }
        }

        public WindowLoading()
        {
            InitializeComponent();
            _timerUpdateToUI = new DispatcherTimer();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            PART_waitIndicator.Start();
            _timerUpdateToUI.Interval = new TimeSpan(0, 0, 0, 0, 50);
            _timerUpdateToUI.Tick += new EventHandler(OnTimer);
            _timerUpdateToUI.Start();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            _timerUpdateToUI.Stop();
            // A new delegate for the same instance method compares equal, so this removes the
            // handler that Window_Loaded added.
            _timerUpdateToUI.Tick -= new EventHandler(OnTimer);
        }

        public static void SplashWindowShow(string text)
        {
            if (!_splashActive)
            {
                _splashActive = true;
                System.Threading.Thread loadingThread = new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                {
                    WindowLoading wndSplash = new WindowLoading();
                    wndSplash.DataContext = _model;
                    wndSplash.Title = "Подождите пожалуйста";
                    // These lines reset the shared model on every show, so values from an earlier
                    // splash don't carry over. The -1 matches the model's constructor default.
                    Text = text;
                    Percent = -1;
                    wndSplash.Show();
                    // Ending the dispatcher lets Dispatcher.Run below return and the thread finish
                    // once the window closes.
                    wndSplash.Closed += new EventHandler((object sender1, EventArgs e1) =>
                    {
                        wndSplash.Dispatcher.InvokeShutdown();
                    });
                    System.Windows.Threading.Dispatcher.Run();
                }));
                // WPF windows need an STA thread. As a background thread, it doesn't keep the
                // process alive.
                loadingThread.SetApartmentState(System.Threading.ApartmentState.STA);
                loadingThread.IsBackground = true;
                loadingThread.Start();
            }
        }

        public static void SplashWindowHide()
        {
            _splashActive = false;
            // The window only closes on a later timer tick. Sleeping 250 ms gives the 50 ms timer
            // several ticks to see the cleared flag before the caller continues.
            System.Threading.Thread.Sleep(250);
        }

        private void OnTimer(object sender, EventArgs e)
        {
            if (!_splashActive)
            {
                Close();
            }
        }
    }

    public class WindowLoadingModel : ModuleNotifyBase
    {
        private int _percent = 0;
        private string _text = null;
        public int Percent
        {
            get
            {
                return _percent;
            }
            set
            {
                _percent = value;
                OnPropertyChanged("Percent");
            }
        }
        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
                OnPropertyChanged("Text");
            }
        }

        public WindowLoadingModel()
        {
            // These go through the property setters, so PropertyChanged is raised here just as for
            // any later change.
            Percent = -1;
            Text = "Загрузка...";
        }
    }
}
