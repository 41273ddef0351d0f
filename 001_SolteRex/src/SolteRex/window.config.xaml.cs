/*
 * Builds a settings dialog whose editor controls are created in code rather than markup, shows
 * them as a list of rows grouped by category, and exposes typed properties that convert between
 * the controls' text and numeric device codes. The constructor creates every control and resets
 * the optional-group flags to false, and only then hands the window to PrefConfig.Load, so the
 * properties always have live controls behind them. When the window loads, ConfigCreateView adds a
 * row for each always-shown control and for each optional group whose flag is true at that moment.
 * The rows become the DataContext and are grouped by Category. On closing, the window is handed to
 * PrefConfig.Save.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows.Controls;
using System.IO.Ports;

namespace SolteRex
{
    public partial class WindowConfig
    {

        /// <summary>
        /// Rows shown in the dialog, each pairing a category and caption with its control; created
        /// empty in the constructor and filled once by ConfigCreateView when the window loads.
        /// </summary>
        private System.Collections.Generic.List<ConfgListItem> _items = null;
		/// <summary>
		/// Default collection view over _items, obtained in Window_Loaded; it stays null until
		/// then, so ConfigRefreshView must not run before the window has loaded.
		/// </summary>
		private System.ComponentModel.ICollectionView _icv = null;
        
        // порт gprs
        private TextBox _textBoxPortGprs = null;

        // Поддержка SimToolKit
        private ComboBox _comboBoxSimToolKit = null;
        /// <summary>
        /// Read only by ConfigCreateView; ConfigInitControls resets it to false, so it has to be
        /// set after construction and before the window loads for the SIM Toolkit row to appear.
        /// </summary>
        private bool _comboBoxSimToolKitVisible = false;

        // авторизация PPP
        private ComboBox _comboBoxPPPAuth = null;
        /// <summary>
        /// Same rule as the SIM Toolkit flag: it is reset in ConfigInitControls and only consulted
        /// when the rows are built on load.
        /// </summary>
        private bool _comboBoxPPPAuthVisible = false;

        // контроль ресурсов устройства
		private bool _softWdtVisible = false;
        private ComboBox _comboBoxWdtSMSValue = null;	// количество SMS
        private ComboBox _comboBoxWdtSMSTime = null;	// в течении периода
		private ComboBox _comboBoxWdtCallValue = null;	// количество вызовов
        private ComboBox _comboBoxWdtCallTime = null;	// в течении периода

        /// <summary>
        /// The grids, not the combo boxes, are placed in the rows; each holds a count combo, a
        /// label and a period combo side by side.
        /// </summary>
        private Grid _gridWdtSMS = null;
        private Grid _gridWdtCall = null;

        /// <summary>
        /// Holds plain text items, and RssiGraphEnable passes that text through unchanged instead
        /// of converting it to a code.
        /// </summary>
        private ComboBox _comboBoxRssiGraphEnable = null;

        // опрос баланса
        private bool _settingsBalanceSimVisible = false;
        private ComboBox _comboBoxBalanceNotifyType = null;
        /// <summary>
        /// Its items are the integers 0 to 23, so the selected index equals the displayed hour;
        /// BalanceNotifyTime relies on that.
        /// </summary>
        private ComboBox _comboBoxBalanceNotifyTime = null;
        private ComboBox _comboBoxBalancePeriodReq = null;

        private bool IsRunFromAdmin { get; set; }

		/// <summary>
		/// Конструктор
		/// </summary>
        public WindowConfig(bool isRunFromAdmin)
		{
            this.IsRunFromAdmin = isRunFromAdmin;

            // The XAML part must be built first, since the rest of the constructor sets window
            // properties on it.
            this.InitializeComponent();

            // элементы
            this.Owner = Program.CurrentWindow;
            this.ShowInTaskbar = false;
			_items = new List<ConfgListItem>();

            // Controls must exist before PrefConfig.Load receives the window, because every typed
            // property below dereferences its control without a null check.
            this.ConfigInitControls();
            Program.Config.PrefConfig.Load(this);
		}

        /// <summary>
        /// Инициализация COM хэндлов
        /// </summary>
        private void InitPortName(ComboBox combobox)
        {
            // Cleared first so that calling this again does not duplicate port names.
            combobox.Items.Clear();

            string[] names = SerialPort.GetPortNames();
            foreach (string name in names)
            {
                string s = name;
                // Only names longer than "COM" that start with it are trimmed; anything else is
                // added as returned.
                if (name.Length > "COM".Length && name.StartsWith("COM"))
                {
                    // Scans the characters after the prefix and cuts the name at the first
                    // non-digit, e.g. "COM12a" stops at index 5 and becomes "COM12"; a name made
                    // only of digits after the prefix is kept whole.
                    for (int ii = "COM".Length; ii < name.Length; ii++)
                    {
                        if (Char.IsDigit(name[ii]) == false)
                        {
                            s = name.Substring(0, ii);
                            break;
                        }
                    }
                }

                combobox.Items.Add(s);
            }
        }
        
        /// <summary>
        /// Инициализация скорости работы com-порта
        /// </summary>
        private void InitBaudrate(ComboBox combobox)
        {
            combobox.Items.Clear();

            // A fixed list of rates held as strings, to be read back through GetInt or GetString.
            combobox.Items.Add("2400");
            combobox.Items.Add("4800");
            combobox.Items.Add("9600");
            combobox.Items.Add("19200");
            combobox.Items.Add("57600");
            combobox.Items.Add("115200");
        }
                
        /// <summary>
        /// Инициализация битов данных com-порта
        /// </summary>
        private void InitDatabits(ComboBox combobox)
        {
            combobox.Items.Clear();
            combobox.Items.Add("6");
            combobox.Items.Add("7");
            combobox.Items.Add("8");
        }
                        
        /// <summary>
        /// Инициализация четности com-порта
        /// </summary>
        private void InitParity(ComboBox combobox)
        {
            combobox.Items.Clear();
            // The first entry is looked up in the application resources; FindResource throws if
            // the key "no" is missing, and the null check only covers a resource whose value is
            // null.
            combobox.Items.Add(Application.Current.FindResource("no")?.ToString());
            combobox.Items.Add("Четная");
            combobox.Items.Add("Нечетная");
        }
                                
        /// <summary>
        /// Инициализация стоп-битов com-порта
        /// </summary>
        private void InitStopbits(ComboBox combobox)
        {
            combobox.Items.Clear();
            combobox.Items.Add("1");
            combobox.Items.Add("2");
        }
        
        /// <summary>
        /// Получить четность параметров com-порта
        /// </summary>
        private int GetParity(ComboBox combobox)
        {
            // The position in the list built by InitParity is the returned code: 0, 1 or 2, or -1
            // when nothing is selected, so reordering those items changes the codes.
            return combobox.SelectedIndex;
        }
        
        /// <summary>
        /// Задать четность параметров com-порта
        /// </summary>
        private void SetParity(ComboBox combobox, int value)
        {
            combobox.SelectedIndex = value;
        }

        private void SetDouble(TextBox textbox, double value)
        {
            textbox.Text = Conv.DoubleToStr(value);
        }
        
        private double GetDouble(TextBox textbox)
        {
            return textbox.Text.ToDoubleEx();
        }
        
        private void SetInt(TextBox textbox, int value)
        {
            textbox.Text = value.ToString();
        }
        
        private int GetInt(TextBox textbox)
        {
            return textbox.Text.ToIntEx(10);
        }
        
        private void SetInt(ComboBox combobox, int value)
        {
            // Writes Text rather than SelectedItem, so on a non-editable combo the value only
            // shows as a selection when it matches an item's text.
            combobox.Text = value.ToString();
        }
        
        private int GetInt(ComboBox combobox)
        {
            return combobox.Text.ToIntEx(10);
        }

        private string GetString(ComboBox combobox)
        {
            return combobox.Text;
        }

        private void SetString(ComboBox combobox, string value)
        {
            combobox.Text = value;
        }

        /// <summary>
        /// Вывод настроек интерфейса
        /// </summary>
        private void AddToView(string category, string name, object content)
        {
			// Every row is created with an empty comment; Category is what ConfigRefreshView
			// groups on.
			ConfgListItem item = new ConfgListItem(category, name, content, "");
			_items.Add(item);
        }
        
        /// <summary>
        /// События окна
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Заполнение группы настроек
			this.ConfigCreateView();

			// Заполнение конфигурации
            this.DataContext = _items;
            // The default view of the list is the one the binding uses, so grouping added to it
            // shows in the bound list.
            _icv = CollectionViewSource.GetDefaultView(_items);
			// Must run after _icv is assigned on the line above, since it dereferences it.
			this.ConfigRefreshView();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Runs on every close, whether through OK, Cancel or the title bar, so the window is
            // handed to Save regardless of the dialog result.
            Program.Config.PrefConfig.Save(this);
        }
        
        private void ConfigRefreshView()
        {
			// Cleared before adding so a repeated call does not stack a second grouping by the
			// same property.
			this._icv.GroupDescriptions.Clear();
			this._icv.GroupDescriptions.Add(new PropertyGroupDescription("Category"));
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window shown with ShowDialog closes it and becomes the
            // value ShowDialog returns.
            DialogResult = true;
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        public ushort PortGprs
        {
            get
            {
                // The int is cast unchecked, so text outside 0 to 65535 wraps: 70000 reads as 4464
                // and -1 as 65535.
                return (ushort)this.GetInt(this._textBoxPortGprs);
            }
            set
            {
                this.SetInt(this._textBoxPortGprs, value);
            }
        }

        public byte SimToolKit
        {
            get
            {
                // Only the exact text "Выключено" gives 0; any other text, including an empty one,
                // reads as 1.
                string g = this.GetString(this._comboBoxSimToolKit);
                if (g == "Выключено")
                {
                    return (byte)0;
                }
                else
                {
                    return (byte)1;
                }
            }
            set
            {
                if (value == 0)
                {
                    this.SetString(this._comboBoxSimToolKit, "Выключено");
                }
                else
                {
                    this.SetString(this._comboBoxSimToolKit, "Включено");
                }
            }
        }

        public bool SimToolKitVisible
        {
            get { return this._comboBoxSimToolKitVisible; }
            set { this._comboBoxSimToolKitVisible = value; }
        }

        public byte PPPAuth
        {
            get
            {
                // Compares the combo text with the four captions; their order gives codes 0 to 3.
                string g = this.GetString(this._comboBoxPPPAuth);
                if (g == "PAP/CHAP")
                {
                    return (byte)0;
                }
                else if (g == "PAP")
                {
                    return (byte)1;
                }
                else if (g == "CHAP")
                {
                    return (byte)2;
                }
                else if (g == "Нет")
                {
                    return (byte)3;
                }
                else
                {
                    // Empty or unknown text reads as 255; the setter writes an empty string for
                    // any code above 3, so 255 survives a write and read.
                    return (byte)255;
                }
            }
            set
            {
                if (value == 0)
                {
                    this.SetString(this._comboBoxPPPAuth, "PAP/CHAP");
                }
                else if (value == 1)
                {
                    this.SetString(this._comboBoxPPPAuth, "PAP");
                }
                else if (value == 2)
                {
                    this.SetString(this._comboBoxPPPAuth, "CHAP");
                }
                else if (value == 3)
                {
                    this.SetString(this._comboBoxPPPAuth, "Нет");
                }
                else
                {
                    this.SetString(this._comboBoxPPPAuth, "");
                }
            }
        }

        public bool PPPAuthVisible
        {
            get { return this._comboBoxPPPAuthVisible; }
            set { this._comboBoxPPPAuthVisible = value; }
        }

        public byte BalanceNotifyType
        {
            get
            {
                // Unlike PPPAuth, unknown or empty text falls back to 0 instead of a marker value.
                string g = this.GetString(this._comboBoxBalanceNotifyType);
                
                if (g == "По порогу")
                {
                    return (byte)0;
                }
                else if (g == "По времени")
                {
                    return (byte)1;
                }
                else
                {
                    // по умолчанию выбираем оповещение по порогу
                    return (byte)0;
                }
            }
            set
            {
                if (value == (byte)0)
                {
                    this.SetString(this._comboBoxBalanceNotifyType, "По порогу");
                }
                else if (value == (byte)1)
                {
                    this.SetString(this._comboBoxBalanceNotifyType, "По времени");
                }
                else
                {
                    // Any code above 1 clears the text, which the getter then reads back as 0.
                    this.SetString(this._comboBoxBalanceNotifyType, "");
                }
            }
        }

        public byte BalanceNotifyTime
        {
            get
            {
                // Uses the index, not the text, and shifts it by 12 hours in either direction:
                // index 3 gives 15, index 15 gives 3, and an unselected combo (-1) gives 11.
                int s = this._comboBoxBalanceNotifyTime.SelectedIndex;
                if (s < 12)
                {
                    return (byte)(s + 12);
                }

                return (byte)(s - 12);
            }
            set
            {
                // Applies the same shift and writes it as text, which selects the item with that
                // hour: value 0 selects 12, value 15 selects 3, so reading back returns the value
                // written; values of 36 or more produce text with no matching item.
                if (value < 12)
                {
                    this.SetString(this._comboBoxBalanceNotifyTime, (value + 12).ToString());
                }
                else
                {
                    this.SetString(this._comboBoxBalanceNotifyTime, (value - 12).ToString());
                }
            }
        }

        public byte BalancePeriodReq
        {
            get
            {
                // Each caption maps to a fixed code (0, 1, 2, 6 or 13); any other text, including
                // empty, reads as 255.
                string g = this.GetString(this._comboBoxBalancePeriodReq);

                if (g == "Ежедневно")
                {
                    return 0;
                }
                else if (g == "Каждые два дня")
                {
                    return 1;
                }
                else if (g == "Каждые три дня")
                {
                    return 2;
                }
                else if (g == "Еженедельно")
                {
                    return 6;
                }
                else if (g == "Каждые две недели")
                {
                    return 13;
                }
                else
                {
                    return 255;
                }
            }
            set
            {
                if (value == 0)
                {
                    this.SetString(this._comboBoxBalancePeriodReq, "Ежедневно");
                }
                else if (value == 1)
                {
                    this.SetString(this._comboBoxBalancePeriodReq, "Каждые два дня");
                }
                else if (value == 2)
                {
                    this.SetString(this._comboBoxBalancePeriodReq, "Каждые три дня");
                }
                else if (value == 6)
                {
                    this.SetString(this._comboBoxBalancePeriodReq, "Еженедельно");
                }
                else if (value == 13)
                {
                    this.SetString(this._comboBoxBalancePeriodReq, "Каждые две недели");
                }
                else
                {
                    // Any code outside the five listed clears the text, which then reads back as
                    // 255.
                    this.SetString(this._comboBoxBalancePeriodReq, "");
                }
            }
        }

        public bool SettingsBalanceSimVisible
        {
            get { return this._settingsBalanceSimVisible; }
            set { this._settingsBalanceSimVisible = value; }
        }

        public uint WdtSMSValue
        {
            get
            {
                string value = this.GetString(this._comboBoxWdtSMSValue);
                // Compares the combo text with the display text of each enum member and returns
                // that member's numeric value, so item text and Attributes.ToText must agree for a
                // match.
                foreach (MirevelWdtSmsVal i in Enum.GetValues(typeof(MirevelWdtSmsVal)))
                {
                    if (value == Attributes.ToText(i))
                    {
                        return (uint)i;
                    }
                }
                // Returned when no member matches, e.g. when nothing is selected.
                return 30u;
            }
            set
            {
                // The number is cast straight to the enum and converted to its display text, which
                // then selects the matching item.
                this.SetString(this._comboBoxWdtSMSValue, Attributes.ToText((MirevelWdtSmsVal)value));
            }
        }

        public uint WdtSMSTime
        {
            get
            {
                string value = this.GetString(this._comboBoxWdtSMSTime);
                foreach (MirevelWdtTime i in Enum.GetValues(typeof(MirevelWdtTime)))
                {
                    if (value == Attributes.ToText(i))
                    {
                        return (uint)i;
                    }
                }
                // Shares the enum with WdtCallTime but falls back to 180 rather than 360 when no
                // text matches.
                return 180u;
            }
            set
            {
                this.SetString(this._comboBoxWdtSMSTime, Attributes.ToText((MirevelWdtTime)value));
            }
        }

        public uint WdtCallValue
        {
            get
            {
                string value = this.GetString(this._comboBoxWdtCallValue);
                foreach (MirevelWdtCallVal i in Enum.GetValues(typeof(MirevelWdtCallVal)))
                {
                    if (value == Attributes.ToText(i))
                    {
                        return (uint)i;
                    }
                }
                // Fallback used when the text matches no member of the call-count enum.
                return 60u;
            }
            set
            {
                this.SetString(this._comboBoxWdtCallValue, Attributes.ToText((MirevelWdtCallVal)value));
            }
        }

        public uint WdtCallTime
        {
            get
            {
                string value = this.GetString(this._comboBoxWdtCallTime);
                foreach (MirevelWdtTime i in Enum.GetValues(typeof(MirevelWdtTime)))
                {
                    if (value == Attributes.ToText(i))
                    {
                        return (uint)i;
                    }
                }
                // Fallback used when the text matches no member of the period enum.
                return 360u;
            }
            set
            {
                this.SetString(this._comboBoxWdtCallTime, Attributes.ToText((MirevelWdtTime)value));
            }
        }

        public bool WdtVisible
        {
            get { return this._softWdtVisible; }
            set { this._softWdtVisible = value; }
        }

        public string RssiGraphEnable
        {
            get { return this.GetString(this._comboBoxRssiGraphEnable); }
            set { this.SetString(this._comboBoxRssiGraphEnable, value); }
        }

        /// <summary>
        /// Инициализация контролов
        /// </summary>
        private void ConfigInitControls()
        {
            // порт GPRS

            this._textBoxPortGprs = new TextBox();
            this._textBoxPortGprs.ToolTip = "Укажите значение порта данного компьютера, который открыт для внешнего доступа и будет использоваться для входящего GPRS соединения от прибора по SMS команде";

            // Поддержка SimToolKit

            this._comboBoxSimToolKit = new ComboBox();
            this._comboBoxSimToolKit.Items.Add("Выключено");
            this._comboBoxSimToolKit.Items.Add("Включено");
            this._comboBoxSimToolKit.ToolTip = "Автоподтверждение запросов SIM карты, по умолчанию включено и обеспечивает большую совместимость с SIM картами различных операторов. Однако в случае перерасхода денежных средств в результате платных запросов SIM рекомендуется выключить.";
            // The row stays hidden unless the flag is set again after this point and before
            // Window_Loaded.
            this.SimToolKitVisible = false;

            // авторизация PPP

            this._comboBoxPPPAuth = new ComboBox();
            this._comboBoxPPPAuth.Items.Add("PAP/CHAP");
            this._comboBoxPPPAuth.Items.Add("PAP");
            this._comboBoxPPPAuth.Items.Add("CHAP");
            this._comboBoxPPPAuth.Items.Add("Нет");
            this._comboBoxPPPAuth.ToolTip = "По умолчанию 'PAP/CHAP', используйте другие значения только если возникли проблемы установки PPP с некоторыми операторами сотовой связи.";
            this.PPPAuthVisible = false;

            // контроль ресурсов устройства

            this._comboBoxWdtSMSValue = new ComboBox();
            this._comboBoxWdtSMSValue.Margin = new Thickness(0, 0, 4, 0);
            // Each child carries its own column index; the grid built below places the three
            // children by it.
            this._comboBoxWdtSMSValue.SetValue(Grid.ColumnProperty, 0);
            foreach (MirevelWdtSmsVal i in Enum.GetValues(typeof(MirevelWdtSmsVal)))
            {
                // Items are filled with the same display text the WdtSMSValue getter compares
                // against, so each listed entry maps back to its enum value.
                this._comboBoxWdtSMSValue.Items.Add(Attributes.ToText(i));
            }

            Label label1 = new Label();
            label1.SetValue(Grid.ColumnProperty, 1);
            label1.Content = "за";

            this._comboBoxWdtSMSTime = new ComboBox();
            this._comboBoxWdtSMSTime.SetValue(Grid.ColumnProperty, 2);
            foreach (MirevelWdtTime i in Enum.GetValues(typeof(MirevelWdtTime)))
            {
                this._comboBoxWdtSMSTime.Items.Add(Attributes.ToText(i));
            }

            this._gridWdtSMS = new Grid();
            this._gridWdtSMS.ColumnDefinitions.Add(new ColumnDefinition());
            this._gridWdtSMS.ColumnDefinitions.Add(new ColumnDefinition());
            this._gridWdtSMS.ColumnDefinitions.Add(new ColumnDefinition());
            // Star widths split the grid 45/10/45 percent; a 200-pixel-wide row gives 90, 20 and
            // 90 pixels.
            this._gridWdtSMS.ColumnDefinitions[0].Width = new GridLength(0.45, GridUnitType.Star);
            this._gridWdtSMS.ColumnDefinitions[1].Width = new GridLength(0.1, GridUnitType.Star);
            this._gridWdtSMS.ColumnDefinitions[2].Width = new GridLength(0.45, GridUnitType.Star);
            this._gridWdtSMS.RowDefinitions.Add(new RowDefinition());
            // The single row has a fixed height of 23 pixels, independent of the row height of the
            // surrounding list.
            this._gridWdtSMS.RowDefinitions[0].Height = new GridLength(23, GridUnitType.Pixel);
            this._gridWdtSMS.Children.Add(this._comboBoxWdtSMSValue);
            this._gridWdtSMS.Children.Add(label1);
            this._gridWdtSMS.Children.Add(this._comboBoxWdtSMSTime);

            this._comboBoxWdtCallValue = new ComboBox();
            this._comboBoxWdtCallValue.Margin = new Thickness(0, 0, 4, 0);
            this._comboBoxWdtCallValue.SetValue(Grid.ColumnProperty, 0);
			
            // Filled from the call-count enum, whose text WdtCallValue's getter matches against.
            foreach (MirevelWdtCallVal i in Enum.GetValues(typeof(MirevelWdtCallVal)))
            {
                this._comboBoxWdtCallValue.Items.Add(Attributes.ToText(i));
            }

            Label label2 = new Label();
            label2.SetValue(Grid.ColumnProperty, 1);
            label2.Content = "за";

            this._comboBoxWdtCallTime = new ComboBox();
            this._comboBoxWdtCallTime.SetValue(Grid.ColumnProperty, 2);
            // Uses the same period enum as the SMS grid, so both period combos offer the same
            // choices.
            foreach (MirevelWdtTime i in Enum.GetValues(typeof(MirevelWdtTime)))
            {
                this._comboBoxWdtCallTime.Items.Add(Attributes.ToText(i));
            }

            this._gridWdtCall = new Grid();
            this._gridWdtCall.ColumnDefinitions.Add(new ColumnDefinition());
            this._gridWdtCall.ColumnDefinitions.Add(new ColumnDefinition());
            this._gridWdtCall.ColumnDefinitions.Add(new ColumnDefinition());
            this._gridWdtCall.ColumnDefinitions[0].Width = new GridLength(0.45, GridUnitType.Star);
            this._gridWdtCall.ColumnDefinitions[1].Width = new GridLength(0.1, GridUnitType.Star);
            this._gridWdtCall.ColumnDefinitions[2].Width = new GridLength(0.45, GridUnitType.Star);
            this._gridWdtCall.RowDefinitions.Add(new RowDefinition());
            this._gridWdtCall.RowDefinitions[0].Height = new GridLength(23, GridUnitType.Pixel);
            this._gridWdtCall.Children.Add(this._comboBoxWdtCallValue);
            this._gridWdtCall.Children.Add(label2);
            this._gridWdtCall.Children.Add(this._comboBoxWdtCallTime);

            // One flag controls both the SMS and the call rows.
            this.WdtVisible = false;

            this._comboBoxRssiGraphEnable = new ComboBox();
            this._comboBoxRssiGraphEnable.Items.Add("Нет");
            this._comboBoxRssiGraphEnable.Items.Add("Да");

            // настройки баланса

            this.SettingsBalanceSimVisible = false;

            this._comboBoxBalanceNotifyType = new ComboBox();
            this._comboBoxBalanceNotifyType.Items.Add("По порогу");
            this._comboBoxBalanceNotifyType.Items.Add("По времени");
            this._comboBoxBalanceNotifyType.ToolTip = "По умолчанию установлено оповещение по порогу.";

            this._comboBoxBalanceNotifyTime = new ComboBox();
            // Adds the integers themselves, not strings, so index i shows hour i.
            for (int i = 0; i < 24; i++)
            {
                this._comboBoxBalanceNotifyTime.Items.Add(i);
            }
            this._comboBoxBalanceNotifyTime.ToolTip = "По умолчанию установлено оповещение в 12 часов дня.";
            
            this._comboBoxBalancePeriodReq = new ComboBox();
            this._comboBoxBalancePeriodReq.Items.Add("Ежедневно");
            this._comboBoxBalancePeriodReq.Items.Add("Каждые два дня");
            this._comboBoxBalancePeriodReq.Items.Add("Каждые три дня");
            this._comboBoxBalancePeriodReq.Items.Add("Еженедельно");
            this._comboBoxBalancePeriodReq.Items.Add("Каждые две недели");
            this._comboBoxBalancePeriodReq.ToolTip = "По умолчанию установлено оповещение раз в сутки.";
        }

        /// <summary>
        /// Заполнение группы контролов
        /// </summary>
        private void ConfigCreateView()
        {
            // The port row and the graph row at the end are always added; the others depend on
            // their flags.
            this.AddToView("Подключение к прибору", "Порт GPRS подключения", this._textBoxPortGprs);

            // The flags are read once here, during loading; changing them afterwards does not add
            // or remove rows.
            if (this.SimToolKitVisible)
            {
               this.AddToView("Конфигурация сетей", "Поддержка SIM Toolkit", this._comboBoxSimToolKit);
            }

            if (this.PPPAuthVisible)
            {
                this.AddToView("Конфигурация сетей", "Тип авторизации PPP", this._comboBoxPPPAuth);
            }

            if (this.WdtVisible)
                {
                // The whole grid is the row's content, so the count and period combos share one
                // caption.
                this.AddToView("Конфигурация сетей", "Контроль количества SMS", this._gridWdtSMS);
                this.AddToView("Конфигурация сетей", "Контроль количества вызовов", this._gridWdtCall);
            }

            if (this.SettingsBalanceSimVisible)
            {
                // конфигурация баланса
                this.AddToView("Конфигурация запроса баланса у оператора", "Тип оповещения о балансе", this._comboBoxBalanceNotifyType);
                // All three balance rows share the SettingsBalanceSimVisible flag.
                this.AddToView("Конфигурация запроса баланса у оператора", "Время оповещения о балансе", this._comboBoxBalanceNotifyTime);
                this.AddToView("Конфигурация запроса баланса у оператора", "Период запроса баланса у оператора", this._comboBoxBalancePeriodReq);
            }

            this.AddToView("Вид", "График уровня сигнала радиодатчиков", this._comboBoxRssiGraphEnable);
        }
    }

    /// <summary>
    /// Элемент конфигурации
    /// </summary>
    public class ConfgListItem : ModuleNotifyBase
    {
        /// <summary>
        /// Row visibility, exposed through IsVisible with change notification.
        /// </summary>
        private Visibility _isVisible = Visibility.Visible;
        /// <summary>
        /// Category and Name are plain properties without change notification, so later changes do
        /// not refresh the view.
        /// </summary>
        public string Category { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// The control shown for the row: a TextBox, ComboBox or Grid in this dialog.
        /// </summary>
        public object Content { get; set; }

        private string _comment;
        public string Comment
        {
            get
            {
                return this._comment;
            }
            set
            {
                this._comment = value;
                // Raises a change notification so a bound view refreshes when the comment is
                // replaced.
                this.OnPropertyChanged("Comment");
            }
        }

        public string Text
        {
            get
            {
                // Only a TextBox content has text here; for any other content the getter returns
                // an empty string.
                TextBox textBox = this.Content as TextBox;
                if (textBox != null)
                {
                    return textBox.Text;
                }

                return "";
            }
            set
            {
                // Writes are ignored when the content is not a TextBox.
                TextBox textBox = this.Content as TextBox;
                if (textBox != null)
                {
                    textBox.Text = value;
                }
            }
        }

        public Visibility IsVisible
        {
            get { return this._isVisible; }
            set
            {
                this._isVisible = value;
                // Raises a change notification so a bound view can show or hide the row.
                this.OnPropertyChanged("IsVisible");
            }
        }

        public ConfgListItem(string category, string name, object content, string comment = "")
        {
            this._isVisible = Visibility.Visible;
            this.Category = category;
            this.Name = name;
            this.Content = content;
            // Assigns the backing field directly, so construction raises no change notification.
            this._comment = comment;
        }
    }
}
