/*
 * Hosts a device journal view whose grid shows or hides its GPS column, and sends read, delete and
 * export requests for that journal to a handler. Setting Model calls SetModel through the
 * dependency-property callback. SetModel decides from the device type and current journal whether
 * the GPS column at index 3 is shown, fills the shared JournalViewModel and makes it the
 * DataContext. The three buttons share one click handler that settles on a journal, prompting when
 * the device has several, and passes the device address, operation and journal to the handler
 * given to Init. After Loaded, every change to the list's items scrolls it to the last entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using ValsaNex;

namespace SolteRex
{
    /// <summary>
    /// Interaction logic for journal.control.xaml
    /// </summary>
    public partial class JournalControl : UserControl
    {
        /// <summary>
        /// Supplied by Init; while it is null, the read, delete and export buttons do nothing.
        /// </summary>
        JournalCommandControlHandler _callback;
        //Для прятки отобажения столбца GPS у журнала линии связи
        GridViewColumn _gvcHiddenGps;
        /// <summary>
        /// Position the GPS column is taken from and reinserted at; _gvcHiddenGps holds the removed
        /// column object while it is hidden and is null while it is in the grid.
        /// </summary>
        int _gvcIndexGps;

        /// <summary>
        /// The registered callback routes every new value, null included, to SetModel.
        /// </summary>
        public static DependencyProperty ModelProperty =
            DependencyProperty.Register("Model", typeof(MirevelDeviceModel), typeof(JournalControl),
                new PropertyMetadata(OnModelPropertyChanged));

        public MirevelDeviceModel Model
        {
            set
            {
                SetValue(ModelProperty, value);
            }

            get
            {
                return (MirevelDeviceModel)GetValue(ModelProperty);
            }
        }

        public JournalViewModel JournalViewModel { get; set; }

        public JournalControl()
        {
            InitializeComponent();

            // Each button carries its operation in Tag, so the single PART_button_Click handler
            // can tell which button was pressed.
            PART_buttonRead.Click += PART_button_Click;
            PART_buttonRead.Tag = JournalCommandControlOperation.ReadJournal;
            PART_buttonDelete.Click += PART_button_Click;
            PART_buttonDelete.Tag = JournalCommandControlOperation.DeleteJournal;
            PART_buttonExport.Click += PART_button_Click;
            PART_buttonExport.Tag = JournalCommandControlOperation.ExportJournal;
            // One view model per control, refilled by ApplyViewModel for each new Model instead of
            // being recreated.
            JournalViewModel = new JournalViewModel();
            _gvcHiddenGps = null;
            _gvcIndexGps = 3;
        }

        private static void OnModelPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            MirevelDeviceModel value = (MirevelDeviceModel)e.NewValue;
            (sender as JournalControl).SetModel(value);
        }

        private void SetModel(MirevelDeviceModel model)
        {
            // Cleared first so bindings drop the old model; for a null model it stays null and the
            // view shows nothing.
            DataContext = null;

            if (model != null)
            {
                // The column is shown only for MIREVEL10_CD, MIREVEL10_CT or MIREVEL8 when the
                // selected journal is named "Рабочие записи" or "Телеметрия"; any other type, or a
                // null JournalTyp, hides it.
                bool isGpsColumn = false;
                if (model.Typ == MirevelDeviceTyp.MIREVEL10_CD || model.Typ == MirevelDeviceTyp.MIREVEL10_CT || model.Typ == MirevelDeviceTyp.MIREVEL8)
                {
                    if (model.JournalTyp != null)
                    {
                        if (model.JournalTyp.Name == "Рабочие записи" || model.JournalTyp.Name == "Телеметрия")
                            isGpsColumn = true;
                    }
                }

                //Для прятки/возврата отобажения столбца GPS журнала линии связи
                if (isGpsColumn)
                {    
                    // The null checks make repeated calls harmless: the column is reinserted only
                    // if it was hidden, and removed only if it is present.
                    if (_gvcHiddenGps != null)
                    {
                        this.PART_gridViewJournal.Columns.Insert(_gvcIndexGps, _gvcHiddenGps);
                        _gvcHiddenGps = null;
                    }
                }
                else
                {
                    if (_gvcHiddenGps == null)
                    {
                        // The column object is kept so it can later be inserted back at the same
                        // index.
                        _gvcHiddenGps = this.PART_gridViewJournal.Columns[_gvcIndexGps];
                        this.PART_gridViewJournal.Columns.Remove(_gvcHiddenGps);
                    }
                }

                JournalViewModel.ApplyViewModel(model);

                // Assigned after ApplyViewModel so the bindings read the view model once it is
                // filled.
                DataContext = JournalViewModel;
            }
        }

        private void journalControl_Loaded(object sender, RoutedEventArgs e)
        {
            //Автоскролл к последней добавленной записи
            ((INotifyCollectionChanged)PART_listView.Items).CollectionChanged += ListBox_CollectionChanged;
        }

        private void ListBox_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Deferred at Loaded priority so the scroll runs after the list has processed the
            // change; the Count check covers a change that leaves the list empty.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new Action(() =>
            {
                //Автоскролл к последней добавленной записи
                if (PART_listView.Items.Count > 0)
                {
                    PART_listView.ScrollIntoView(PART_listView.Items[PART_listView.Items.Count - 1]);
                }
            }));
        }

        public void Init(JournalCommandControlHandler callback)
        {
            _callback = callback;
        }

        /// <summary>
        /// Maps the two known internal journal names to resource strings and returns any other name
        /// unchanged; the prompt uses it both to fill the list and to match the choice back.
        /// </summary>
        private string JournalNameLocalize(string name)
        {
            if (name == "Рабочие записи")
                return Application.Current.FindResource("workRecords").ToString();
            else
            if (name == "Сервисные записи")
                return Application.Current.FindResource("serviceRecords").ToString();
            else
                return name;
        }

        private void PART_button_Click(object sender, RoutedEventArgs e)
        {
            if (_callback != null)
            {
                JournalCommandControlOperation op = (JournalCommandControlOperation)((Button)sender).Tag;
                MirevelDeviceModel model = Model;
                if (model != null)
                {
                    // The journal list comes from the device type; a null or empty list shows an
                    // error and ends the click.
                    List<MirevelDeviceModelConstJournal> journals = MirevelDeviceModelConst.GetJournals(model.Typ);
                    if (journals == null || journals.Count < 1)
                    {
                        WindowMessageBox.ShowError(Application.Current.FindResource("deviceDoesNotSupportLogs").ToString());
                        return;
                    }

                    if (op == JournalCommandControlOperation.ReadJournal || op == JournalCommandControlOperation.DeleteJournal)
                    {
                        // With no journal chosen yet, the first one for the device is used as the
                        // default.
                        if (model.JournalTyp == null)
                        {
                            model.JournalTyp = journals[0];
                        }

                        // Only devices with more than one journal get the selection prompt; with
                        // exactly one, the callback runs at once.
                        if (journals.Count > 1)
                        {
                            WindowPromt wp;
                            if (op == JournalCommandControlOperation.ReadJournal)
                            {
                                wp = new WindowPromt(Application.Current.FindResource("choosingLogToRead").ToString(), true, false);
                            }
                            else
                            {
                                wp = new WindowPromt(Application.Current.FindResource("selectingLogToClear").ToString(), true, false);
                            }

                            for (int i = 0; i < journals.Count; i++)
                            {
                                wp.PART_comboBox.Items.Add(JournalNameLocalize(journals[i].Name));
                            }

                            // Preselects the current journal by its displayed text.
                            wp.PART_comboBox.SelectedValue = JournalNameLocalize(model.JournalTyp.Name);

                            // If the dialog is cancelled no callback is made, though a default
                            // journal set above stays on the model.
                            if (wp.ShowDialog() == true)
                            {
                                foreach (MirevelDeviceModelConstJournal j in journals)
                                {
                                    // The choice is matched by its displayed text; if nothing
                                    // matches, JournalTyp keeps its previous value.
                                    if (wp.PART_comboBox.Text == JournalNameLocalize(j.Name))
                                    {
                                        model.JournalTyp = j;
                                        break;
                                    }
                                }

                                _callback(model.Addr, op, model.JournalTyp);
                            }
                        }
                        else
                        {
                            _callback(model.Addr, op, model.JournalTyp);
                        }
                    }
                    else
                    if (op == JournalCommandControlOperation.ExportJournal)
                    {
                        // Export never prompts; it uses the current journal, or the first one when
                        // none is set.
                        if (model.JournalTyp == null)
                        {
                            model.JournalTyp = journals[0];
                        }

                        _callback(model.Addr, op, model.JournalTyp);
                    }
                    else
                    {
                        // Reached for any Tag value other than the three set in the constructor.
                        WindowMessageBox.ShowError(Application.Current.FindResource("unknownLogOperation").ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Opens the service-log settings and, if the user confirms, copies the edited BlockLog
        /// into the model configuration before writing it to the device. The copy is made before
        /// the write, so the model holds the new settings even when the write window reports that
        /// not all steps completed.
        /// </summary>
        private void PART_buttonServiceLog_Click(object sender, RoutedEventArgs e)
        {
            MirevelDeviceModel model = Model;
            if (model != null)
            {
                WindowServiceLogs wnd = new WindowServiceLogs(model);
                if (wnd.ShowDialog() == true)
                {
                    if (WindowMessageBox.ShowQuestion(Application.Current.FindResource("attentionNotChangeConfiguration").ToString() + "\r\n" +
                        Application.Current.FindResource("writeServiceRecordsConfiguration").ToString()) == MessageBoxResult.Yes)
                    {
                        model.Config.BlockLog.CopyConfig(wnd.BlockLog);
                        WindowWriteReadBase wwr = new WindowWriteReadBase(DeviceBaseOperation.WriteLogConfig, model);
                        wwr.ShowDialog();

                        if (!wwr.AllComplete)
                        {
                            WindowMessageBox.ShowWarning(Application.Current.FindResource("serviceLogConfigurationNotChanged").ToString());
                        }
                    }
                }
            }
        }
    }
}
