/*
 * Lets the user search a connected device for temperature sensors and pick one that is not yet
 * assigned, returning it through SelectedRomId, SelectedGid and AllComplete. The constructor
 * records which sensor slots already hold an ID. On load, a ModuleThreadBase worker runs
 * ExecuteThread: it connects, polls the sensor search, and builds _foundDs from the returned ROM
 * IDs plus radio sensor entries. It then marshals ItemsDsListRebuild to the UI thread, which marks
 * each found sensor with the slot it already occupies. UseSensorTitleConverter turns that mark
 * into row text, enablement, visibility and styling. AllComplete ends true only if a search
 * succeeded and a free sensor was accepted.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace SolteRex
{
    public partial class WindowSearchDallas : Window
    {
        /// <summary>
        /// Collection bound to the list view; it is rebuilt only on the UI thread from _foundDs,
        /// with rows numbered from 1.
        /// </summary>
        private ObservableCollection<WindowSearchDallasItem> _itemsDs;
        /// <summary>
        /// Filled by the worker thread, then read on the UI thread during the synchronous
        /// Dispatcher.Invoke.
        /// </summary>
        private List<WindowSearchDallasItem> _foundDs;
        /// <summary>
        /// Snapshot of already assigned sensors, taken once in the constructor; each item's Index
        /// is its slot number.
        /// </summary>
        private List<WindowSearchDallasItem> _currentDs;
        private ModuleThreadBase _thread;
        private MirevelDeviceModel _model;
        private MirevelDeviceConnect _device;
        /// <summary>
        /// Set by the worker after a valid search, and cleared by cancel, Escape, a rejected
        /// selection, or closing without an accepted OK.
        /// </summary>
        private bool _allComplete;
        private bool _allCompleteByOk;
        public ulong SelectedRomId;
        public byte SelectedGid;

        public ObservableCollection<WindowSearchDallasItem> ItemsDs
        {
            get { return _itemsDs; }
        }

        public bool AllComplete
        {
            get { return _allComplete; }
        }

        public WindowSearchDallas(MirevelDeviceModel model)
        {
            _currentDs = new List<WindowSearchDallasItem>();
            _allComplete = false;
            _allCompleteByOk = false;

            _model = model;

            if (_model != null)
            {
                // Checks slots 1 to 31; slots with an empty ID string are left out.
                for (int i = 1; i < 32; i++)
                {
                    string idStr = _model.TemperatureSensorGetID(i);
                    if (idStr != "")
                        _currentDs.Add(new WindowSearchDallasItem(i, 0, 0, 0, idStr));
                }
            }

            _thread = null;
            _device = null;

            _itemsDs = new ObservableCollection<WindowSearchDallasItem>();
            _foundDs = new List<WindowSearchDallasItem>();

            InitializeComponent();

            Owner = Program.CurrentWindow;
            ShowInTaskbar = false;
            DataContext = this;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            StartThread();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            StopThread();
            // Covers closing by the title bar or Close() without an accepted selection, so callers
            // reading AllComplete see failure.
            if (!_allCompleteByOk) _allComplete = false;
        }


        private void StartThread()
        {
            // Prevents a second worker while a search runs; the search button is also disabled
            // until the search finishes.
            if (_thread == null)
            {
                _thread = new ModuleThreadBase("ReadDallasSensors", ExecuteThread);
                _thread.Finished += OnThreadFinished;
                _thread.Callback += OnThreadCallback;
                _thread.StartThread();

                progressBarSearch.IsIndeterminate = true;
                buttonSearch.IsEnabled = false;
                buttonSearch.Content = "Идет поиск...";
            }
        }

        private void StopThread()
        {
            if (_thread != null)
            {
                // Finished is detached before stopping, so OnThreadFinished is no longer called
                // for this worker.
                _thread.Finished -= OnThreadFinished;
                _thread.StopThread();
                _thread = null;

                progressBarSearch.IsIndeterminate = false;
                buttonSearch.IsEnabled = true;
                buttonSearch.Content = Application.Current.FindResource("search")?.ToString();
            }
        }

        private void OnThreadCallback(object sender, object data)
        {
            string text = data as string;
            // Every text the worker raises through RaiseCallbackAsync ends up here as an error
            // box.
            if (text != null) WindowMessageBox.ShowError(text);
        }

        private void OnThreadFinished(object sender, object data)
        {
            // Clearing _thread lets StartThread create a fresh worker on the next search click.
            _thread = null;
            progressBarSearch.IsIndeterminate = false;
            buttonSearch.IsEnabled = true;
            buttonSearch.Content = Application.Current.FindResource("search")?.ToString();
        }

        /// <summary>
        /// Runs on the worker thread; _model must be non-null here because its members are used
        /// without a check.
        /// </summary>
        private void ExecuteThread()
        {
            _allComplete = false;
            DallasRomId[] romIds = null;

            // Passes the previous connection back to the model; a null result ends the search with
            // the model's stated reason.
            _device = _model.GetDeviceConnect(_device);
            if (_device == null)
            {
                _thread.RaiseCallbackAsync(_model.GetDeviceConnectNullReason());
                return;
            }

            if (!_device.IsConnected)
                _device.Connect(_model.Typ, _model.Serial, _thread.EventInterruptThread);

            if (_device.IsConnected)
            {
                // Polls until the search returns an array. It stops on a stopped thread or an
                // interrupted 300 ms wait. A non-busy error also stops it: a cancellation message
                // ends silently and any other message is reported.
                for (;;)
                {
                    if (_thread.IsRun == false) break;
                    if ((romIds = _device.SearchTemperatureSensors()) != null) break;
                    if (_device.LastError.Message != "Команда выполняется")
                    {
                        if (_device.LastError.Message.Contains("Операция отменена")) break;
                        _thread.RaiseCallbackAsync(_device.LastError.Message);
                        break;
                    }
                    if (_thread.WaitEvent(300) == ThreadWaitResult.Interrupted)
                        break;
                }

                // Exactly 8 entries are expected. Any other non-null length is reported as a
                // format error, and a null result falls through with no message.
                if (romIds != null && romIds.Length == 8)
                {
                    _allComplete = true;
                    _foundDs.Clear();

                    // Zero values are empty positions and are skipped; for example
                    // [A,0,B,0,0,0,0,0] yields two items, both tagged with group id 30.
                    for (int i = 0; i < 8; i++)
                        if (romIds[i].Value64 > 0)
                            _foundDs.Add(new WindowSearchDallasItem(0, romIds[i].Value64, 0, 30, _model.TemperatureSensorGetStrDallas(romIds[i].Value64)));

                    AppendLiviSensorsToFoundDs();

                    // Invoke blocks the worker until the bound collection is rebuilt, because an
                    // ObservableCollection bound to WPF controls must be changed on the UI thread.
                    Application.Current.Dispatcher.Invoke(new Action(ItemsDsListRebuild));
                }
                else if (romIds != null)
                {
                    _thread.RaiseCallbackAsync("Неправильный формат датчиков температуры");
                }
            }
            else
            {
                // Connection failures are reported unless the message indicates cancellation.
                if (_device.LastError.Message.Contains("Операция отменена") == false)
                    _thread.RaiseCallbackAsync(_device.LastError.Message);
            }

            // Cleanup runs on every path that got a connection. Non-CAN connections are
            // disconnected and CAN connections stay open. A held lock is released here, which
            // requires this thread to own it, since Monitor.Exit throws otherwise.
            if (_device != null)
            {
                if (_device.ConnectTyp != DeviceConnectTyp.CanDevice)
                    if (_device.IsConnected)
                        _device.Disconnect(false);

                if (_device.IsLocked)
                {
                    _device.IsLocked = false;
                    Monitor.Exit(_device.Lock);
                }
            }
        }

        /// <summary>
        /// Adds radio sensors only when the config has BlockTelemEx. For each radio index, ROM
        /// values are built by shifting the index left 8 bits and setting the low byte to 3, 4 or
        /// 5. For example, radio 2 gives 0x203, 0x204 and 0x205. When the 0x..03 entry has no
        /// string, the whole radio is skipped, including its 0x..04 and 0x..05 entries. Added
        /// entries carry group id 107.
        /// </summary>
        private void AppendLiviSensorsToFoundDs()
        {
            if (_model.Config.BlockTelemEx == null) return;
            int n = _model.GetRadioSensorsAbsoluteCount();
            for (int radio = 0; radio < n; radio++)
            {
                ulong rom = ((ulong)radio << 8) | 0x03;
                string s1 = _model.TemperatureSensorGetStrLivi(rom);
                if (s1 == "") continue;

                _foundDs.Add(new WindowSearchDallasItem(0, rom, 0, 107, s1));

                rom = ((ulong)radio << 8) | 0x04;
                string s2 = _model.TemperatureSensorGetStrLivi(rom);
                if (s2 != "") _foundDs.Add(new WindowSearchDallasItem(0, rom, 0, 107, s2));

                rom = ((ulong)radio << 8) | 0x05;
                string s3 = _model.TemperatureSensorGetStrLivi(rom);
                if (s3 != "") _foundDs.Add(new WindowSearchDallasItem(0, rom, 0, 107, s3));
            }
        }

        /// <summary>
        /// Each found sensor is matched to a current one by comparing RomIdStr text. useSensor
        /// keeps the matching slot Index, or -1 when the sensor is free, and rows are renumbered
        /// from 1 in found order.
        /// </summary>
        private void ItemsDsListRebuild()
        {
            _itemsDs.Clear();
            int num = 0;

            for (int i = 0; i < _foundDs.Count; i++)
            {
                WindowSearchDallasItem foundItem = _foundDs[i];
                int useSensor = -1;

                for (int j = 0; j < _currentDs.Count; j++)
                {
                    WindowSearchDallasItem currentItem = _currentDs[j];
                    if ((currentItem.RomIdStr == "") || (currentItem.RomIdStr != foundItem.RomIdStr)) continue;

                    useSensor = currentItem.Index;
                    break;
                }

                _itemsDs.Add(new WindowSearchDallasItem(++num, foundItem.RomId.Value64,
                        useSensor, foundItem.GidOfSensor, foundItem.RomIdStr));
            }
        }

        /// <summary>
        /// Selection outputs are reset first, so callers see zeros unless a free sensor is
        /// accepted. With zero or several rows selected, the window just closes. An already used
        /// sensor shows a warning and fails the dialog.
        /// </summary>
        private void ItemsDsApplySelection()
        {
            SelectedRomId = 0;
            SelectedGid = 0;

            if (listView1.SelectedItems.Count != 1)
            {
                Close();
                return;
            }
            WindowSearchDallasItem item = listView1.SelectedItems[0] as WindowSearchDallasItem;
            if (item != null)
            {
                if (item.UseSensor == -1)
                {
                    SelectedRomId = item.RomId.Value64;
                    SelectedGid = item.GidOfSensor;
                }
                else
                {
                    WindowMessageBox.ShowWarning("Ошибка добавления, выбранный датчик уже используется.");
                    _allComplete = false;
                    Close();
                    return;
                }
                // Only this path makes Window_Closing keep _allComplete as set by the last search.
                _allCompleteByOk = true;
            }
            Close();
        }

        private void buttonSearch_Click(object sender, RoutedEventArgs e)
        {
            StartThread();
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            ItemsDsApplySelection();
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            _allComplete = false;
            Close();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                _allComplete = false;
                Close();
            }
        }

        private void listView1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ItemsDsApplySelection();
            // Marking the event handled stops it from bubbling further after the window has
            // closed.
            e.Handled = true;
        }
    }

    /// <summary>
    /// One list row. UseSensor holds -1 for a free sensor or the occupied slot number, and
    /// GidOfSensor is the group id given when the row was built.
    /// </summary>
    public class WindowSearchDallasItem
    {
        public int Index { get; set; }
        public DallasRomId RomId { get; set; }
        public int UseSensor { get; set; }
        public byte GidOfSensor { get; set; }
        public string RomIdStr { get; set; }

        public WindowSearchDallasItem()
        {
        }

        public WindowSearchDallasItem(int index, ulong romId, int useSensor, byte gidOfSensor, string romIdStr)
        {
            Index = index;
            RomId = new DallasRomId(romId);
            UseSensor = useSensor;
            GidOfSensor = gidOfSensor;
            RomIdStr = romIdStr;
        }
    }

    /// <summary>
    /// Parameter "0" to "5" selects the output kind, and the bound value is a row's UseSensor,
    /// where -1 means free. With value 4 and parameter "0", the result is the "added" resource text
    /// followed by "(", the "sensorSmall" text, " 4" and ")". A free row gets an empty title, is
    /// enabled and visible, and is black, bold and upright. Unknown parameters return null, and
    /// ConvertBack throws, so bindings must be one-way.
    /// </summary>
    public class UseSensorTitleConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Both casts throw unless the parameter is a string and the value is an int.
            string param = (string)parameter;
            int index1 = (int)value;

            if (param == "0")
            {
                if (index1 != -1) return Application.Current.FindResource("added")?.ToString() + " (" + Application.Current.FindResource("sensorSmall")?.ToString() + " " + index1 + ")";
                return "";
            }
            if (param == "1")
            {
                if (index1 == -1) return true;
                return false;
            }
            if (param == "2")
            {
                if (index1 == -1) return Visibility.Visible;
                return Visibility.Hidden;
            }
            if (param == "3")
            {
                if (index1 == -1) return Brushes.Black;
                return Brushes.Gray;
            }
            if (param == "4")
            {
                if (index1 == -1) return FontWeights.Bold;
                return FontWeights.Normal;
            }
            if (param == "5")
            {
                if (index1 == -1) return FontStyles.Normal;
                return FontStyles.Italic;
            }

            return null;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
