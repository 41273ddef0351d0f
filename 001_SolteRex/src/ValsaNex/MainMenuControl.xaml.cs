/*
 * Defines six keyboard-enabled routed commands for the main menu and passes Exit and About menu
 * clicks to a callback. A static constructor builds each command once, with its display text,
 * name, owning type and, for four of them, a key gesture (Ctrl+N, Ctrl+L, F2, F5). Because the
 * commands sit in static fields, every instance shares them, and the public setters replace them
 * for all instances. Each instance tags its exit and about items with a MainMenuOperation, and one
 * Click handler forwards that tag to the callback given to Init.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;

namespace ValsaNex
{
    /// <summary>
    /// Interaction logic for MainMenuControl.xaml
    /// </summary>
    public partial class MainMenuControl : UserControl
    {
        #region fields

        /// <summary>
        /// Backing fields for the static command properties, filled by the static constructor
        /// before the type is first used.
        /// </summary>
        static RoutedUICommand _add;
        static RoutedUICommand _list;
        static RoutedUICommand _config;
        static RoutedUICommand _writeConf;
        static RoutedUICommand _readConf;
        static RoutedUICommand _reboot;

        /// <summary>
        /// Callback that receives menu operations; the constructor leaves it null, so Init has to
        /// be called before either menu item can be clicked.
        /// </summary>
        private event MainMenuHandler _handler;

        #endregion

        #region properties

        public static RoutedUICommand Add
        {
            get
            {
                return _add;
            }

            set
            {
                _add = value;
            }
        }

        public static RoutedUICommand List
        {
            get
            {
                return _list;
            }

            set
            {
                _list = value;
            }
        }

        public static RoutedUICommand Config
        {
            get
            {
                return _config;
            }

            set
            {
                _config = value;
            }
        }

        public static RoutedUICommand WriteConf
        {
            get
            {
                return _writeConf;
            }

            set
            {
                _writeConf = value;
            }
        }

        public static RoutedUICommand ReadConf
        {
            get
            {
                return _readConf;
            }

            set
            {
                _readConf = value;
            }
        }

        public static RoutedUICommand Reboot
        {
            get
            {
                return _reboot;
            }

            set
            {
                _reboot = value;
            }
        }

        #endregion

        /// <summary>
        /// Runs once per application domain, so the gestures are registered a single time no matter
        /// how many menus are created.
        /// </summary>
        static MainMenuControl()
        {
            InputGestureCollection addInputs = new InputGestureCollection();
            addInputs.Add(new KeyGesture(Key.N, ModifierKeys.Control, "Ctrl+N"));
            _add = new RoutedUICommand
                ("Добавить устройство", "AddDevice", typeof(MainMenuControl), addInputs);

            InputGestureCollection listInputs = new InputGestureCollection();
            listInputs.Add(new KeyGesture(Key.L, ModifierKeys.Control, "Ctrl+L"));
            _list = new RoutedUICommand
                ("Список устройств", "ListDevice", typeof(MainMenuControl), listInputs);

            // Config and Reboot are built without an input gesture collection, so no shortcut key
            // is tied to them.
            _config = new RoutedUICommand
                ("Настройки", "Config", typeof(MainMenuControl));

            InputGestureCollection writeConfInputs = new InputGestureCollection();
            writeConfInputs.Add(new KeyGesture(Key.F2, ModifierKeys.None, "F2"));
            _writeConf = new RoutedUICommand
                ("Записать конфигурацию", "WriteConf", typeof(MainMenuControl), writeConfInputs);

            InputGestureCollection readConfInputs = new InputGestureCollection();
            readConfInputs.Add(new KeyGesture(Key.F5, ModifierKeys.None, "F5"));
            _readConf = new RoutedUICommand
                ("Прочитать конфигурацию", "ReadConf", typeof(MainMenuControl), readConfInputs);

            _reboot = new RoutedUICommand
                ("Перезагрузить устройство", "Reboot", typeof(MainMenuControl));
        }

        public MainMenuControl()
        {
            InitializeComponent();

            _handler = null;

            // Storing the operation in Tag lets one handler serve both items, since it tells them
            // apart by tag and not by sender identity.
            exitItem.Click += item_Click;
            exitItem.Tag = MainMenuOperation.Exit;
            aboutItem.Click += item_Click;
            aboutItem.Tag = MainMenuOperation.About;
        }

        /// <summary>
        /// Sets or replaces the callback; a later call overrides the earlier handler instead of
        /// adding to it.
        /// </summary>
        public void Init(MainMenuHandler handler)
        {
            _handler = handler;
        }
        
        private void item_Click(object sender, RoutedEventArgs e)
        {
            // The cast assumes the sender is a MenuItem whose Tag holds a MainMenuOperation, which
            // holds for the two items subscribed in the constructor.
            MainMenuOperation tag = (MainMenuOperation)((System.Windows.Controls.MenuItem)sender).Tag;
            _handler(tag);
        }
    }
}
