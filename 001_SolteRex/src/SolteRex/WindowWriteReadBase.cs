/*
 * Runs one device operation on a ModuleThreadBase worker and shows its progress in a WPF window.
 * The operation can be a configuration read or write, a restart, a factory reset, relay, guard or
 * key-secret control, or one of many diagnostic refreshes. Window_Loaded titles the window after
 * the chosen operation and starts the worker. ExecuteThread takes the model lock, branches on the
 * operation and reports each step through ExecuteThreadStatusUpdate; OnThreadCallback turns those
 * reports into list entries, a status line, a progress bar and a result text. Configuration
 * transfers follow a fixed order: select blocks by flags, probe versions in UpdateMainVersion,
 * count the flagged blocks, then process them recursively. The worker shares _device, _allComplete
 * and the block counters with these helpers, and the connection and model lock are released at the
 * end of every run that obtained the lock.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

namespace SolteRex
{
    /// <summary>
    /// Окно чтения и записи конфигурации в устройство
    /// </summary>
    public partial class WindowWriteReadBase : Window
    {
        #region PRIVATE ************************************************************

        /// <summary>
        /// Operation given to the constructor or through Oper. Window_Loaded picks the title from
        /// it, and ExecuteThread reads it repeatedly while running, both to choose a branch and
        /// inside the retry loops and UpdateMainVersion.
        /// </summary>
        private DeviceBaseOperation _oper;

        /// <summary>
        /// Worker that runs ExecuteThread. Its IsRun flag is polled throughout every loop as the
        /// cancellation signal, and its EventInterruptThread is handed to each Connect call.
        /// </summary>
        private ModuleThreadBase _thread;

        /// <summary>
        /// Connection used for the current exchange. Each retry passes the previous value back to
        /// GetDeviceConnect, which returns the connection to use next or null. Whatever is left
        /// here at the end of ExecuteThread is disconnected under its conditions and has its lock
        /// released.
        /// </summary>
        private MirevelDeviceConnect _device;

        /// <summary>
        /// Root device model. Its Devices hold the submodels whose block flags drive the read and
        /// write passes, and ExecuteThread holds its lock (ModelLockTry / ModelUnlock) for the
        /// whole run.
        /// </summary>
        private MirevelDeviceModel _model;

        /// <summary>
        /// Overall success of the run. ExecuteThread sets it to true on entry, and each failing
        /// step clears it. The final status ('Готово' or the error summary), AllComplete and the
        /// auto-close in OnThreadFinished all read it.
        /// </summary>
        private bool _allComplete;

        /// <summary>
        /// Denominator for block progress: the number of blocks flagged for the current direction
        /// plus one, as built by RecursiveBlockCounter. The counter only adds, so every caller
        /// zeroes this first.
        /// </summary>
        private int _totalBlocksCount;

        /// <summary>
        /// Number of blocks already started in RecursiveBlockProcessor. It is zeroed before each
        /// processing pass, so progress restarts from the first block.
        /// </summary>
        private int _totalBlocksIndex;

        /// <summary>
        /// Connection failures counted across blocks and version probes. It rises when no
        /// connection is returned or the connection does not come up, and it is zeroed as soon as
        /// one is connected. RecursiveBlockProcessor ends a model's block walk once it reaches
        /// DeviceIOAttempts, unless that setting is -1.
        /// </summary>
        private int _tryCountConnect;

        /// <summary>
        /// Entries of the details list. OnThreadCallback appends one for every status whose
        /// progress is 0, -2 or another value, while a -1 status only writes its message into the
        /// Result of the newest entry. StartThread clears the list before each run.
        /// </summary>
        private ObservableCollection<DeviceBaseStatus> _execEventsColl;

        // Accessory ********

        private int _akbHours;

        /// <summary>
        /// Filled by reference from GetSibAnalogIn or GetSibAnalogIn2 during the ReadSibAnalogIn
        /// operations and exposed read-only through SibAnalogInValue after the run.
        /// </summary>
        private float _sibAnalogInValue;
        /// <summary>
        /// Second output of GetSibAnalogIn, exposed through SibAnalogInValueReal. The
        /// ReadSibAnalogIn2 path does not write it, so it keeps its earlier value there.
        /// </summary>
        private float _sibAnalogInValueReal;

        #endregion //Fields

        #region PUBLIC *************************************************************

        /// <summary>
        /// Список событий хода операции
        /// </summary>
        public ObservableCollection<DeviceBaseStatus> ExecEventsColl { get { return _execEventsColl; } }

        /// <summary>
        /// Свойство Зависимости (Событие хода операции)
        /// </summary>
        public static readonly DependencyProperty StatusProperty = DependencyProperty.Register("Status", typeof(string), typeof(WindowWriteReadBase), new PropertyMetadata(""));

        /// <summary>
        /// Событие хода операции
        /// </summary>
        public string Status
        {
            // Status, Progress and Result are dependency properties on a window that is its own
            // DataContext. Bindings on it therefore pick up the values that OnThreadCallback
            // assigns.
            get { return (string)GetValue(StatusProperty); }
            set { SetValue(StatusProperty, value); }
        }

        /// <summary>
        /// Свойство Зависимости (Процент выполнения)
        /// </summary>
        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register("Progress", typeof(double), typeof(WindowWriteReadBase), new PropertyMetadata(0.0));

        /// <summary>
        /// Процент выполнения
        /// </summary>
        public double Progress
        {
            get { return (double)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }

        /// <summary>
        /// Свойство Зависимости (Результат)
        /// </summary>
        public static readonly DependencyProperty ResultProperty = DependencyProperty.Register("Result", typeof(string), typeof(WindowWriteReadBase), new PropertyMetadata(""));

        /// <summary>
        /// Результат
        /// </summary>
        public string Result
        {
            get { return (string)GetValue(ResultProperty); }
            set { SetValue(ResultProperty, value); }
        }

        /// <summary>
        /// Все ли операции успешно завершены
        /// </summary>
        public bool AllComplete { get { return _allComplete; } }

        /// <summary>
        /// Экземпляр объекта потока
        /// </summary>
        public ModuleThreadBase ThreadBase { get { if (_thread.IsRun) return _thread; return null; } }

        /// <summary>
        /// Пытались ли записывать пароль на связь
        /// </summary>
        public bool IsLinkPassWriteAttempted { get; set; }

        /// <summary>
        /// Индекс группы реле
        /// </summary>
        public int RelayIndexGlobal { get; set; }

        /// <summary>
        /// Секрет ключа KeysSecret
        /// </summary>
        public byte[] KeysSecret8Bytes { get; set; }

        /// <summary>
        /// Мощность сигнала вибросигнала (%)
        /// </summary>
        public uint KtsVibroPower { get; set; }

        /// <summary>
        /// Группа входа
        /// </summary>
        public int SibAnalogInGroup { get; set; }

        /// <summary>
        /// Номер входа считывания
        /// </summary>
        public int SibAnalogIn { get; set; }

        /// <summary>
        /// Значение входа (часы)
        /// </summary>
        public int AkbHours { get { return _akbHours; } set { _akbHours = value; } }

        // Accessory ********

        /// <summary>
        /// Значение аналогового входа
        /// </summary>
        public float SibAnalogInValue { get { return _sibAnalogInValue; } }

        /// <summary>
        /// Значение аналогового входа
        /// </summary>
        public float SibAnalogInValueReal { get { return _sibAnalogInValueReal; } }

        /// <summary>
        /// Индекс Раздела
        /// </summary>
        public int RazdelIndex { get; set; }

        /// <summary>
        /// Пытались ли записывать серийный номер
        /// </summary>
        public bool IsSerialNumberWriteAttempted { get; set; }

        #endregion //Properties

        #region Accessory **********************************************************

        /// <summary>
        /// Операция (запись или считывание)
        /// </summary>
        public DeviceBaseOperation Oper { get { return _oper; } set { _oper = value; } }

        /// <summary>
        /// Необходимо синхронизировать раздел
        /// </summary>
        public int RWBaseRazdel { get; set; }

        /// <summary>
        /// Необходимо синхронизировать ПКП
        /// </summary>
        public int RWBasePkp { get; set; }

        /// <summary>
        /// Модель устройства
        /// </summary>
        public MirevelDeviceModel Model { get { return _model; } set { _model = value; } }

        /// <summary>
        /// Разрешить только одну повторную попытку
        /// </summary>
        public bool IsOneTryOnRefresh { get; set; }

        /// <summary>
        /// Адрес Rs485
        /// </summary>
        public int Rs485Adr { get; set; }

        /// <summary>
        /// Не разрывать соединение с модемом (даже если настроено в конфигурации, используется при чтении сообщения из памяти)
        /// </summary>
        public bool IsNotDisconnectModemOnFinish { get; set; }

        /// <summary>
        /// Режим Умного записи конфигурации
        /// </summary>
        public bool IsSmartIO { get; set; }

        /// <summary>
        /// Выполнять сеанс записи/чтения без явных демонстраций/окон
        /// </summary>
        public bool IsInvisible { get; set; }

        #endregion //Accessory

        #region Constructor & Destructor *******************************************

        /// <summary>
        /// Only prepares state; nothing talks to the device until Window_Loaded calls StartThread.
        /// Properties assigned after construction and before the window loads are therefore what
        /// the worker uses.
        /// </summary>
        public WindowWriteReadBase(DeviceBaseOperation oper, MirevelDeviceModel model)
        {
            IsInvisible = false;

            _execEventsColl = new ObservableCollection<DeviceBaseStatus>();

            // The worker and its Finished and Callback handlers are wired once here, before
            // InitializeComponent, so every later StartThread reuses the same thread object and
            // handlers.
            _thread = new ModuleThreadBase("SolteRex.WriteReadBase", ExecuteThread);
            _thread.Finished += OnThreadFinished;
            _thread.Callback += OnThreadCallback;

            InitializeComponent();

            //Устанавливаем владельца окна
            Owner = Program.CurrentWindow;

            ShowInTaskbar = false;

            // Makes the window itself the binding source for its own properties, such as
            // ExecEventsColl, Status, Progress and Result.
            DataContext = this;

            _oper = oper;
            _model = model;

            _device = null;

            _allComplete = false;

            IsOneTryOnRefresh = false;

            IsNotDisconnectModemOnFinish = false;

            _totalBlocksCount = 0;
            _totalBlocksIndex = 0;

            RelayIndexGlobal = 0;

            RazdelIndex = 0;

            // Starts as a new eight-byte array. KeysSecretWriteFinalize sends the array held here
            // at the time it runs.
            KeysSecret8Bytes = new byte[8];

            // Default power for KtsVibroTest. It is assigned before the preferences Load, so a
            // value applied by Load replaces it.
            KtsVibroPower = 50;

            _tryCountConnect = 0;

            IsLinkPassWriteAttempted = false;
            IsSerialNumberWriteAttempted = false;

            //Получаем настройки по умолчанию
            Program.Config.PrefWriteReadBase.Load(this);

            // These four are assigned after the preferences Load. The partition and panel filters,
            // the RS-485 address and smart mode therefore start at -1, -1, 0 and false whatever
            // Load applied. In RecursiveBlockOperationSet, a negative filter means no filtering.
            RWBaseRazdel = -1;
            RWBasePkp = -1;

            Rs485Adr = 0;

            IsSmartIO = false;
        }

        #endregion //Constructor & Destructor

        #region Interface **********************************************************

        /// <summary>
        /// Загрузка окна
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the title depends on the operation here; ExecuteThread repeats the same
            // branching for the actual work. Some titles come from application resources and
            // others are fixed strings. Any operation not listed falls through to the generic
            // title at the end.
            if (_oper == DeviceBaseOperation.Read)
            {
                Title = Application.Current.FindResource("readDeviceConfiguration").ToString();
            }
            else if (_oper == DeviceBaseOperation.Write)
            {
                Title = Application.Current.FindResource("writeDeviceConfiguration").ToString();
            }
            else if (_oper == DeviceBaseOperation.Restart)
            {
                Title = Application.Current.FindResource("hubReboot").ToString();
            }
            else if (_oper == DeviceBaseOperation.Factory)
            {
                Title = Application.Current.FindResource("resetToFactorySettingsTitle").ToString();
            }
            else if (_oper == DeviceBaseOperation.WriteLinkPass)
            {
                Title = Application.Current.FindResource("writePasswordForCommunication").ToString();
            }
            else if (_oper == DeviceBaseOperation.RelayActivate)
            {
                Title = "Активация выхода управления";
            }
            else if (_oper == DeviceBaseOperation.RelayDeactivate)
            {
                Title = "Деактивация выхода управления";
            }
            else if (_oper == DeviceBaseOperation.RelayPulse)
            {
                Title = "Импульс выхода управления";
            }
            else if (_oper == DeviceBaseOperation.KeysSecretWriteStart)
            {
                Title = "Подготовка к записи секрета ключа";
            }
            else if (_oper == DeviceBaseOperation.KeysSecretWriteFinalize)
            {
                Title = "Запись секрета ключа";
            }
            else if (_oper == DeviceBaseOperation.RefreshSensors)
            {
                Title = Application.Current.FindResource("updatingTheStatusOfRadioSensors").ToString();
            }
            else if (_oper == DeviceBaseOperation.RefreshZe)
            {
                Title = Application.Current.FindResource("updatingTheStatusOfZe").ToString();
            }
            else if (_oper == DeviceBaseOperation.WriteRs485)
            {
                Title = Application.Current.FindResource("interfaceConfigurationEntry").ToString();
            }
            else if (_oper == DeviceBaseOperation.RefreshVersion)
            {
                Title = "Запрос типа и версии устройства";
            }
            else if (_oper == DeviceBaseOperation.WriteRele)
            {
                Title = Application.Current.FindResource("controlGroupEntry").ToString();
            }
            else if (_oper == DeviceBaseOperation.Command)
            {
                Title = Application.Current.FindResource("commandExecution").ToString();
            }
            else if (_oper == DeviceBaseOperation.KtsVibroTest)
            {
                Title = "Проверка уровня вибросигнала";
            }
            else if (_oper == DeviceBaseOperation.WriteLogConfig)
            {
                Title = Application.Current.FindResource("writeConfigurationServiceLog").ToString();
            }
            else if (_oper == DeviceBaseOperation.ReadSibAnalogIn)
            {
                Title = "Чтение аналогового входа";
            }
            else if (_oper == DeviceBaseOperation.GuardOn)
            {
                Title = "Постановка на охрану";
            }
            else if (_oper == DeviceBaseOperation.GuardOff)
            {
                Title = "Снятие с охраны";
            }
            else if (_oper == DeviceBaseOperation.WriteSn)
            {
                Title = "Запись серийного номера";
            }
            else if (_oper == DeviceBaseOperation.RefreshNets)
            {
                Title = "Обновление состояния сетей";
            }
            else if (_oper == DeviceBaseOperation.RefreshBalance)
            {
                Title = "Обновление баланса SIM"; 
            }
            else if (_oper == DeviceBaseOperation.RefreshStiSrv)
            {
                Title = "Обновление соединения с сервером";
            }
            else if (_oper == DeviceBaseOperation.RefreshNavi)
            {
                Title = "Обновление GPS/ГЛОНАСС";
            }
            else if (_oper == DeviceBaseOperation.RefreshRcd)
            {
                Title = "Обновление состояния охраны";
            }
            else if (_oper == DeviceBaseOperation.RefreshTamper)
            {
                Title = "Обновление состояния тампера";
            }
            else if (_oper == DeviceBaseOperation.RefreshShl)
            {
                Title = "Обновление состояния шлейфов";
            }
            else if (_oper == DeviceBaseOperation.RefreshPower)
            {
                Title = "Обновление состояния источников питания";
            }
            else if (_oper == DeviceBaseOperation.RefreshTemp)
            {
                Title = "Обновление состояния внутреннего термодатчика";
            }
            else if (_oper == DeviceBaseOperation.RefreshExDs18)
            {
                Title = "Обновление состояния внешних термодатчиков";
            }
            else if (_oper == DeviceBaseOperation.RefreshIns)
            {
                Title = "Обновление состояния входов";
            }
            else if (_oper == DeviceBaseOperation.RefreshOuts)
            {
                Title = "Обновление состояния выходов";
            }
            else if (_oper == DeviceBaseOperation.RefreshLls)
            {
                Title = "Обновление состояния датчиков уровня топлива";
            }
            else if (_oper == DeviceBaseOperation.RefreshBluetooth)
            {
                Title = "Обновление состояния Bluetooth";
            }
            else if (_oper == DeviceBaseOperation.RefreshCan)
            {
                Title = "Обновление состояния CAN - шины";
            }
            else if (_oper == DeviceBaseOperation.RefreshCanlog)
            {
                Title = "Обновление состояния CAN-LOG";
            }
            else if (_oper == DeviceBaseOperation.ReadSibAnalogIn2)
            {
                Title = "Чтение входа";
            }
            else if (_oper == DeviceBaseOperation.ReadTelemExDiag)
            {
                Title = "Чтение датчиков температуры";
            }
            else if (_oper == DeviceBaseOperation.AkbHoursGet)
            {
                Title = "Чтение счетчика работы АКБ";
            }
            else if (_oper == DeviceBaseOperation.AkbHoursSet)
            {
                Title = "Сброс счетчика работы АКБ";
            }
            else if (_oper == DeviceBaseOperation.SyncTime)
            {
                Title = Application.Current.FindResource("setTimeInHub").ToString();
            }
            else
            {
                Title = "Обращение к устройству";
            }

            //Устанавливаем прокрутку списка всегда вниз
            ((INotifyCollectionChanged)PART_listView.Items).CollectionChanged += ListBox_CollectionChanged;

            //Получаем раскрытие/закрытие области подробностей
            PART_expander.IsExpanded = Program.Config.IsWriteReadBaseExpanded;

            // The worker starts only after the title, the scroll handler and the expander state
            // are in place, so the scroll handler already sees the first entries the worker adds.
            StartThread();
        }

        /// <summary>
        /// Закрытие окна
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The worker is stopped before the preferences are saved, so a window closed in the
            // middle of a run still records its settings. StopThread only stops the worker if it
            // is running.
            StopThread();

            //Сохраняем настройки окна
            Program.Config.PrefWriteReadBase.Save(this);
        }

        /// <summary>
        /// Изменение в списке чтения из памяти
        /// </summary>
        private void ListBox_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Scrolling is queued at Loaded priority instead of being done inside the
            // notification. It then runs after the list has processed the change and laid out the
            // new item, and the count is checked again at that time.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
            {
                if (PART_listView.Items.Count > 0)
                {
                    PART_listView.ScrollIntoView(PART_listView.Items[PART_listView.Items.Count - 1]);
                }
            }));
        }

        /// <summary>
        /// Завершение потока
        /// </summary>
        private void OnThreadFinished(object sender, object data)
        {
            // Once the worker has ended, the button is relabelled from Cancel back to Close.
            PART_buttonClose.Content = Application.Current.FindResource("close").ToString();

            // The window closes by itself only after a fully successful run with the details area
            // collapsed. After errors, or with details expanded, it stays open so the log can be
            // read.
            if (_allComplete && !Program.Config.IsWriteReadBaseExpanded)
            {
                Close();
            }
        }

        /// <summary>
        /// Запустить поток
        /// </summary>
        public void StartThread()
        {
            // A start request is ignored while a run is in progress. Otherwise the previous run's
            // log is cleared first, so each run shows only its own entries, and the button becomes
            // Cancel.
            if (_thread.IsStop)
            {
                _execEventsColl.Clear();

                _thread.StartThread();

                PART_buttonClose.Content = Application.Current.FindResource("cancel").ToString();
            }
        }

        /// <summary>
        /// Остановить поток
        /// </summary>
        public void StopThread()
        {
            // Asks a running worker to stop. The loops in ExecuteThread and its helpers poll IsRun
            // and then exit, clearing _allComplete and in most places posting 'Операция прервана'.
            if (_thread.IsRun)
            {
                _thread.StopThread();
            }

            if ((_device != null) && IsNotDisconnectModemOnFinish)
            {
                if (_device.ConnectTyp == DeviceConnectTyp.ModemGsm)
                {
                    if ((_device.ConnectTyp != DeviceConnectTyp.Tcp) && (_device.IsConnected))
                    {
                        _device.Disconnect(false);
                    }
                }
            }
        }

        /// <summary>
        /// Кнопка Отменить/Закрыть
        /// </summary>
        private void PART_buttonClose_Click(object sender, RoutedEventArgs e)
        {
            // One button serves both roles. While the worker runs, it cancels the run and relabels
            // itself Close; when nothing runs, it closes the window, which goes through
            // Window_Closing.
            if (_thread.IsRun)
            {
                StopThread();

                PART_buttonClose.Content = Application.Current.FindResource("close").ToString();
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// Область подробностей раскрыта
        /// </summary>
        private void PART_expander_Expanded(object sender, RoutedEventArgs e)
        {
            // The expander state is stored in the shared config, so the next window opens the same
            // way, and OnThreadFinished uses it to decide whether to close automatically.
            Program.Config.IsWriteReadBaseExpanded = true;

            // Re-fitting the height lets the window grow with the details area instead of keeping
            // its old size.
            SizeToContent = SizeToContent.Height;
            PART_expander.Header = Application.Current.FindResource("lessInformation").ToString();

            // Brings the newest entry into view, since entries added while the area was collapsed
            // were not scrolled to on screen.
            if (PART_listView.Items.Count > 0)
            {
                PART_listView.ScrollIntoView( PART_listView.Items[PART_listView.Items.Count - 1] );
            }
        }

        /// <summary>
        /// Область подробностей не раскрыта
        /// </summary>
        private void PART_expander_Collapsed(object sender, RoutedEventArgs e)
        {
            // Storing false allows the auto-close in OnThreadFinished after a successful run; the
            // height is fitted again so the window shrinks back.
            Program.Config.IsWriteReadBaseExpanded = false;

            SizeToContent = SizeToContent.Height;
            PART_expander.Header = Application.Current.FindResource("more")?.ToString();
        }

        /// <summary>
        /// Обновление состояния диалога
        /// </summary>
        private void OnThreadCallback(object sender, object data)
        {
            // Progress doubles as the message kind. -1 completes the newest entry with its result,
            // and -2 adds a plain entry and zeroes the bar. 0 adds an entry and switches the bar
            // to indeterminate (busy). Any other value adds an entry and shows that percentage: a
            // block step at 40 sets the bar to 40, and the final 100 'Готово' fills it.
            var status = (DeviceBaseStatus)data;

            if (status.Progress == -1)
            {
                //Обновляем пункт чтения из памяти
                if (_execEventsColl.Count > 0)
                {
                    // With an empty log, the result text still appears in Result but is not
                    // attached to any list entry.
                    _execEventsColl[_execEventsColl.Count - 1].Result = status.Message;
                }

                PART_progressBar.IsIndeterminate = false;

                Result = status.Message;
            }
            else if (status.Progress == -2) //Только сообщение в список без всего остального
            {
                //Обавляем пункт чтения из памяти
                _execEventsColl.Add(status);

                PART_progressBar.IsIndeterminate = false;

                Status = status.Message;
                // The -2 kind carries the final error summary, so the bar drops to 0 instead of
                // staying at the last block's percentage.
                Progress = 0;
            }
            else if (status.Progress == 0)
            {
                //Обавляем пункт чтения из памяти
                _execEventsColl.Add(status);

                PART_progressBar.IsIndeterminate = true;

                Status = status.Message;
                Progress = status.Progress;
            }
            else
            {
                //Обавляем пункт чтения из памяти
                _execEventsColl.Add(status);

                PART_progressBar.IsIndeterminate = false;

                Status = status.Message;
                Progress = status.Progress;
            }
        }

        /// <summary>
        /// Запись/чтение конфигурации (ПОСЛЕ ЗАПУСКА ЭТОГО МЕТОДА В ПОЛЯХ ДАННЫХ УЖЕ НЕТ АКТУАЛЬНЫХ ЗНАЧЕНИЙ ПОЭТОМУ ИХ ЛУЧШЕ!!!! НЕ ИСПОЛЬЗОВАТЬ И НЕ УКАЗЫВАТЬ)
        /// </summary>
        private void ExecuteThread()
        {
            // Starts as success. Each branch below clears this on failure, so a branch that does
            // nothing, such as the skipped operations on server and Siren2 models, ends as
            // success.
            _allComplete = true;

            //Пытаемся занять модель устройства
            if (!_model.ModelLockTry())
            {
                // Returns without ModelUnlock, a final summary or any disconnect, because this
                // path never took the lock and never opened a connection.
                ExecuteThreadStatusUpdate(-1, "Идет обмен данными, канал связи с устройством занят");

                _allComplete = false;

                return;
            }

            // Configuration read and write share one path. RecursiveBaseRW selects the blocks,
            // probes versions and transfers the blocks in the requested direction.
            if ((_oper == DeviceBaseOperation.Read) || (_oper == DeviceBaseOperation.Write))
            {
                RecursiveBaseRW(_oper == DeviceBaseOperation.Read);
            }
            else if (_oper == DeviceBaseOperation.WriteRs485)
            {
                if (_allComplete)
                {
                    // isUseBlockAssigned is false, so the main version is always read and
                    // submodels are probed whether or not they have flagged blocks. The RS-485
                    // block itself is not read, because isRead is false.
                    _allComplete = UpdateMainVersion(_model, false, false);
                }

                if (_allComplete)
                {
                    // Only ServiceOperationRs485 blocks are flagged for writing, then counted and
                    // sent. The counter must be zero before RecursiveBlockCounter because that
                    // method only adds.
                    _totalBlocksCount = 0;

                    var isRead = false;

                    RecursiveBlockOperationWriteRs485();

                    RecursiveBlockCounter(isRead);

                    _totalBlocksIndex = 0;

                    RecursiveBlockProcessor(_model, isRead);
                }
            }
            else if (_oper == DeviceBaseOperation.RefreshVersion)
            {
                if (_allComplete)
                {
                    // The version query alone is the whole operation. With _oper set to
                    // RefreshVersion, UpdateMainVersion also adopts the type the device reports
                    // and leaves the model name out of its messages.
                    _allComplete = UpdateMainVersion(_model, false, false);
                }

                if (_allComplete)
                {
                    _totalBlocksCount = 0;
                }
            }
            else if (_oper == DeviceBaseOperation.WriteRele)
            {
                if (_allComplete)
                {
                    _allComplete = UpdateMainVersion(_model, false, false);
                }

                if (_allComplete)
                {
                    _totalBlocksCount = 0;

                    var isRead = false;

                    // Same sequence as the RS-485 write, but with ServiceOperationRele as the only
                    // block type flagged for writing.
                    RecursiveBlockOperationWriteRele();

                    RecursiveBlockCounter(isRead);

                    _totalBlocksIndex = 0;

                    RecursiveBlockProcessor(_model, isRead);
                }
            }
            else if (_oper == DeviceBaseOperation.Command)
            {
                // This branch sets no block flags; commands run on whatever IsRead and IsWrite
                // flags the blocks already carry. isUseBlockAssigned is true, so a model with no
                // flagged block skips its own version and RS-485 reads.
                if (_allComplete)
                {
                    _allComplete = UpdateMainVersion(_model, false, true);
                }

                if (_allComplete)
                {
                    _totalBlocksCount = 0;

                    var isRead = false;
                    RecursiveBlockCounter(isRead);
                    // RecursiveBlockCounter adds one extra step, so a count above 1 means at least
                    // one block is flagged; with none, the pass is skipped. Writes run before
                    // reads, each with its own zeroed count and index.
                    if (_totalBlocksCount > 1)
                    {
                        _totalBlocksIndex = 0;
                        RecursiveBlockProcessor(_model, isRead);
                    }

                    _totalBlocksCount = 0;

                    isRead = true;
                    RecursiveBlockCounter(isRead);
                    if (_totalBlocksCount > 1)
                    {
                        _totalBlocksIndex = 0;
                        RecursiveBlockProcessor(_model, isRead);
                    }
                }
            }
            else if ((_oper == DeviceBaseOperation.Restart) || 
                (_oper == DeviceBaseOperation.WriteLinkPass) ||
                (_oper == DeviceBaseOperation.RelayActivate) || 
                (_oper == DeviceBaseOperation.RelayDeactivate) ||
                (_oper == DeviceBaseOperation.RelayPulse) ||
                (_oper == DeviceBaseOperation.KeysSecretWriteStart) ||
                (_oper == DeviceBaseOperation.KeysSecretWriteFinalize) ||
                (_oper == DeviceBaseOperation.RefreshSensors) ||
                (_oper == DeviceBaseOperation.RefreshZe) ||
                (_oper == DeviceBaseOperation.KtsVibroTest) ||
                (_oper == DeviceBaseOperation.WriteLogConfig) ||
                (_oper == DeviceBaseOperation.ReadSibAnalogIn) ||
                (_oper == DeviceBaseOperation.GuardOn) ||
                (_oper == DeviceBaseOperation.GuardOff) || 
                (_oper == DeviceBaseOperation.WriteSn) || 
                (_oper == DeviceBaseOperation.RefreshNets) || 
                (_oper == DeviceBaseOperation.RefreshBalance) || 
                (_oper == DeviceBaseOperation.RefreshStiSrv) || 
                (_oper == DeviceBaseOperation.RefreshNavi) || 
                (_oper == DeviceBaseOperation.RefreshRcd) || 
                (_oper == DeviceBaseOperation.RefreshTamper) || 
                (_oper == DeviceBaseOperation.RefreshShl) || 
                (_oper == DeviceBaseOperation.RefreshPower) || 
                (_oper == DeviceBaseOperation.RefreshTemp) || 
                (_oper == DeviceBaseOperation.RefreshExDs18) || 
                (_oper == DeviceBaseOperation.RefreshIns) || 
                (_oper == DeviceBaseOperation.RefreshOuts) || 
                (_oper == DeviceBaseOperation.RefreshLls) || 
                (_oper == DeviceBaseOperation.RefreshBluetooth) || 
                (_oper == DeviceBaseOperation.RefreshCan) || 
                (_oper == DeviceBaseOperation.RefreshCanlog) ||
                (_oper == DeviceBaseOperation.ReadSibAnalogIn2) ||
                (_oper == DeviceBaseOperation.ReadTelemExDiag) || 
                (_oper == DeviceBaseOperation.AkbHoursGet) || 
                (_oper == DeviceBaseOperation.AkbHoursSet) || 
                (_oper == DeviceBaseOperation.SyncTime)
                )
            {
                // Set when the operation does not apply to the model type. The retry loop is then
                // skipped, and since _allComplete is still true, the run ends as 'Готово' without
                // contacting the device.
                var isNoConnectWhile = false;

                //Для сервера и Сирена2 - эти операции не выполняются
                if (_model.Typ == MirevelDeviceTyp.SrvReal || _model.Typ == MirevelDeviceTyp.Siren2)
                {
                    if ((_oper == DeviceBaseOperation.WriteLogConfig) || 
                        (_oper == DeviceBaseOperation.SyncTime) ||
                        (_oper == DeviceBaseOperation.WriteSn) || 
                        (_oper == DeviceBaseOperation.GuardOn) || 
                        (_oper == DeviceBaseOperation.GuardOff) || 
                        (_oper == DeviceBaseOperation.WriteLinkPass) ||
                        (_oper == DeviceBaseOperation.KeysSecretWriteStart) ||
                        (_oper == DeviceBaseOperation.KeysSecretWriteFinalize))
                    {
                        isNoConnectWhile = true;
                    }
                }

                if (!isNoConnectWhile)
                {
                    var i = 0;
                    while (true)
                    {
                        var errorMessage = "";

                        _allComplete = true;

                        // Attempt limit per pass counter i. With IsOneTryOnRefresh only the first
                        // pass (i == 0) runs; otherwise DeviceIOAttempts passes run, and -1 means
                        // no limit. With DeviceIOAttempts 3, passes i = 0, 1 and 2 run, and i = 3
                        // ends the loop as a failure.
                        if (IsOneTryOnRefresh)
                        {
                            if (i > 0)
                            {
                                _allComplete = false;
                                break;
                            }
                        }
                        else
                        {
                            //Если количество попыток более установленного - выходим
                            if ((i >= Program.Config.DeviceIOAttempts) && (Program.Config.DeviceIOAttempts != -1))
                            {
                                _allComplete = false;
                                break;
                            }
                        }

                        //Если поток был припрошен к выходу - выходим
                        if (!_thread.IsRun)
                        {
                            // Cancellation is checked before each pass, so a stop request takes
                            // effect after the current exchange and its pause at the latest.
                            ExecuteThreadStatusUpdate(-1, "Операция прервана");

                            _allComplete = false;

                            break;
                        }

                        // The previous connection is handed back so GetDeviceConnect can return it
                        // or another one. A null result reports the reason, waits 500 ms and
                        // counts as a spent pass.
                        _device = _model.GetDeviceConnect(_device);

                        //Если Device не сформирован, отправляем сообщение и ждем 500 мс
                        if (_device == null)
                        {
                            ExecuteThreadStatusUpdate( 0, Attributes.ToText( _model.ConnectTyp ) + "...");
                            ExecuteThreadStatusUpdate(-1, _model.GetDeviceConnectNullReason());
                            System.Threading.Thread.Sleep(500);
                        }
                        else
                        {
                            //Если соединение с устройством не установлено пытаемся установить и на всякий случай запоминаем код ошибки
                            if (!_device.IsConnected)
                            {
                                ExecuteThreadStatusUpdate(0, Attributes.ToText(_model.ConnectTyp) + "...");

                                // The outcome of this attempt is read from IsConnected right after
                                // it. On failure, the connection's LastError supplies the message.
                                _device.Connect(_model.Typ, _model.Serial, _thread.EventInterruptThread);
                            }

                            //Если есть соединение с устройством дальше в любом случае все записывать не нужно, поэтому убираем лишнее условное выражение
                            if (_device.IsConnected)
                            {
                                bool res = false;
                                string linkPass = "";

                                //Если операция перезагрузки устройства, то отправляем по ней запрос
                                if (_oper == DeviceBaseOperation.Restart)
                                {
                                    ExecuteThreadStatusUpdate(0, "Выполнение перезагрузки устройства...");

                                    res = _device.RemoteRestart();
                                }
                                else if (_oper == DeviceBaseOperation.WriteLinkPass)
                                {
                                    // The current link password is kept before the write so the
                                    // failure path can hand it back to LinkPassSet. Only the
                                    // password block is sent, carrying LinkPassNew, and
                                    // IsLinkPassWriteAttempted records that a write was made.
                                    // Without a password block, res stays false and the pass
                                    // counts as a failure.
                                    ExecuteThreadStatusUpdate(0, "Запись пароля на связь...");

                                    //Обновим пароль на связь в модели в любом случае (даже если модель не активна)
                                    linkPass = _model.LinkPassGet();
                                    if (_model.Config.BlockPass != null)
                                    {
                                        //Записываем только один блок
                                        _model.Config.BlockPass.Pass = _model.LinkPassNew;

                                        res = _device.WriteConfig(0, _model.Config.BlockPass, -1);

                                        IsLinkPassWriteAttempted = true;
                                    }
                                }
                                else if (_oper == DeviceBaseOperation.RelayActivate)
                                {
                                    ExecuteThreadStatusUpdate(0, "Активация выхода управления...");

                                    res = _device.SetRele(RelayIndexGlobal, true);
                                }
                                else if (_oper == DeviceBaseOperation.RelayDeactivate)
                                {
                                    ExecuteThreadStatusUpdate(0, "Деактивация выхода управления...");

                                    res = _device.SetRele(RelayIndexGlobal, false);
                                }
                                else if (_oper == DeviceBaseOperation.RelayPulse)
                                {
                                    ExecuteThreadStatusUpdate(0, "Импульс выхода управления...");

                                    // A pulse is on, a 1 s pause, then off. The off command is
                                    // sent only if the on command succeeded, and res then reflects
                                    // the off result.
                                    res = _device.SetRele(RelayIndexGlobal, true);

                                    if (res)
                                    {
                                        System.Threading.Thread.Sleep(1000);

                                        res = _device.SetRele(RelayIndexGlobal, false);
                                    }
                                }
                                else if (_oper == DeviceBaseOperation.KeysSecretWriteStart)
                                {
                                    ExecuteThreadStatusUpdate(0, "Подготовка к записи секрета ключа...");

                                    // Sends KeysSecretWrite with arguments 0 and 1 and no data.
                                    // The finalize branch sends 0 and 2 together with
                                    // KeysSecret8Bytes.
                                    res = _device.KeysSecretWrite(0, 1, null);
                                }
                                else if (_oper == DeviceBaseOperation.KeysSecretWriteFinalize)
                                {
                                    ExecuteThreadStatusUpdate(0, "Запись секрета ключа...");

                                    // This inner loop is not bounded by DeviceIOAttempts. It
                                    // repeats the write every 300 ms only while the device's error
                                    // text contains 'Команда выполняется'. It stops on success, on
                                    // any other error, on a stop request, or on an interrupt
                                    // signalled during the wait.
                                    var subI = 0;
                                    while (true)
                                    {
                                        //Если поток был припрошен к выходу - выходим
                                        if (!_thread.IsRun)
                                        {
                                            break;
                                        }

                                        res = _device.KeysSecretWrite(0, 2, KeysSecret8Bytes);

                                        //Пытаемся записать, если это займет несколько попыток - не проблема, попробуем больше счетчика Program.Config.DeviceIOAttempts
                                        if (res || !_device.LastError.Message.Contains("Команда выполняется") || _thread.WaitEvent(300) == ThreadWaitResult.EventInterrupt)
                                        {
                                            break;
                                        }

                                        subI++;
                                    }
                                }
                                else if (_oper == DeviceBaseOperation.RefreshSensors)
                                {
                                    ExecuteThreadStatusUpdate(0, Application.Current.FindResource("updatingTheStatusOfRadioSensors") + "...");

                                    // The submodel is chosen by Rs485Adr. If none exists, res
                                    // stays false and the pass fails with the connection's last
                                    // error.
                                    var radioModel = _model.GetModelByAddr(Rs485Adr);
                                    if (radioModel != null)
                                    {
                                        MirevelDiagBlockBase diagBlock = radioModel.Diag.BlockTalralia;

                                        if (radioModel.Typ == MirevelDeviceTyp.SrvRealRadio || radioModel.Typ == MirevelDeviceTyp.SrvReal6Radio)
                                        {
                                            // Radio servers return this diagnostic block in parts,
                                            // which are read one by one. The first failing part
                                            // ends the loop with res false.
                                            for (var part = 0; part < diagBlock.DiagGetPartialParts(); part++)
                                            {
                                                res = _device.ReadDiag(Rs485Adr, ref diagBlock, part);

                                                if (!res)
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Other devices read up to four diagnostic blocks in
                                            // turn. The second to fourth are read only if present
                                            // and only while every earlier read succeeded, so res
                                            // reports the first failure.
                                            res = _device.ReadDiag(Rs485Adr, ref diagBlock, -1);

                                            if (res)
                                            {
                                                if (radioModel.Diag.BlockTalralia2 != null)
                                                {
                                                    diagBlock = radioModel.Diag.BlockTalralia2;
                                                    res = _device.ReadDiag(Rs485Adr, ref diagBlock, -1);
                                                }
                                            }

                                            if (res)
                                            {
                                                if (radioModel.Diag.BlockTalralia3 != null)
                                                {
                                                    diagBlock = radioModel.Diag.BlockTalralia3;
                                                    res = _device.ReadDiag(Rs485Adr, ref diagBlock, -1);
                                                }
                                            }

                                            if (res)
                                            {
                                                if (radioModel.Diag.BlockTalralia4 != null)
                                                {
                                                    diagBlock = radioModel.Diag.BlockTalralia4;
                                                    res = _device.ReadDiag(Rs485Adr, ref diagBlock, -1);
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (_oper == DeviceBaseOperation.RefreshZe)
                                {
                                    ExecuteThreadStatusUpdate(0, Application.Current.FindResource("updatingTheStatusOfZe") + "...");

                                    var zeModel = _model.GetModelByAddr(Rs485Adr);
                                    if (zeModel != null)
                                    {
                                        if (zeModel.Typ == MirevelDeviceTyp.SrvRealUwc)
                                        {
                                            if (zeModel.Diag.BlockTalralia5_Ze != null)
                                            {
                                                // The ZE address is placed inside the block, and the
                                                // request itself is sent to address 0.
                                                zeModel.Diag.BlockTalralia5_Ze.ZeAdr = (byte)Rs485Adr;

                                                MirevelDiagBlockBase diagBlock = zeModel.Diag.BlockTalralia5_Ze;
                                                res = _device.ReadDiag(0, ref diagBlock, -1);
                                            }
                                        }
                                    }
                                }
                                else if (_oper == DeviceBaseOperation.RefreshNets)
                                {
                                    ExecuteThreadStatusUpdate(0, "Обновление состояния сетей...");

                                    {
                                        // Modem1 is always read. AlarmBtRs has a second network,
                                        // which is read only after the first read succeeded.
                                        MirevelDiagBlockBase diagBlock = _model.Diag.BlockModem1;
                                        res = _device.ReadDiag(Rs485Adr, ref diagBlock, -1);
                                    }

                                    if (res)
                                    {
                                        //Две сети
                                        if (_model.Typ == MirevelDeviceTyp.AlarmBtRs)
                                        {
                                            MirevelDiagBlockBase diagBlock = _model.Diag.BlockModem2;
                                            res = _device.ReadDiag(Rs485Adr, ref diagBlock, -1);
                                        }
                                    }
                                }
                                else if (_oper == DeviceBaseOperation.RefreshBalance)
                                {
                                    ExecuteThreadStatusUpdate(0, "Обновление баланса SIM...");

                                    MirevelDiagBlockBase diagBlock = _model.Diag.BlockBalance;
                                    res = _device.ReadDiag(Rs485Adr, ref diagBlock, -1);
                                }
                                else if (_oper == DeviceBaseOperation.RefreshRcd)
                                {
                                    ExecuteThreadStatusUpdate(0, "Обновление состояния охраны...");

                                    MirevelDiagBlockBase diagBlock = _model.Diag.BlockRcd;
                                    res = _device.ReadDiag(Rs485Adr, ref diagBlock, -1);
                                } 
                                else if (_oper == DeviceBaseOperation.RefreshTamper)
                                {
                                    ExecuteThreadStatusUpdate(0, "Обновление состояния тампера...");

                                    // For Xm4, Xm4SmartIo and Sirena4XSmartIo, a service request
                                    // wrapping the tamper block is sent with a 15000 timeout
                                    // argument instead of a diagnostic read. Other types use the
                                    // plain diagnostic read. A missing submodel leaves res false.
                                    var deviceModel = _model.GetModelByAddr(Rs485Adr);
                                    if (deviceModel != null)
                                    {
                                        if (deviceModel.Typ==MirevelDeviceTyp.Xm4SmartIo || deviceModel.Typ == MirevelDeviceTyp.Xm4 || deviceModel.Typ == MirevelDeviceTyp.Sirena4XSmartIo)
                                        {
                                            //Отдельно[только тампер]
                                            MirevelServiceBlockBase service = new MirevelServiceBlockGetTamperDiag(deviceModel.Diag.BlockTamper);

                                            res = _device.ReadService(Rs485Adr, ref service, 15000);
                                        }
                                        else
                                        {
                                            MirevelDiagBlockBase diagBlock = deviceModel.Diag.BlockTamper;
                                            res = _device.ReadDiag(Rs485Adr, ref diagBlock, -1);
                                        }
                                    }
                                }
                                else if (_oper == DeviceBaseOperation.RefreshShl)
                                {
                                    ExecuteThreadStatusUpdate(0, "Обновление состояния шлейфов...");

                                    // The same split as the tamper refresh: the three smart I/O
                                    // types get a service request wrapping their loop block, and
                                    // other types get a diagnostic read.
                                    var deviceModel = _model.GetModelByAddr(Rs485Adr);
                                    if (deviceModel != null)
                                    {
                                        if (deviceModel.Typ == MirevelDeviceTyp.Xm4SmartIo || deviceModel.Typ == MirevelDeviceTyp.Xm4 || deviceModel.Typ == MirevelDeviceTyp.Sirena4XSmartIo)
                                        {
                                            //Отдельно[только шлейфы]
                                            MirevelServiceBlockBase service = new MirevelServiceBlockGetShlsDiag(deviceModel.Diag.BlockShls);

                                            res = _device.ReadService(Rs485Adr, ref service, 15000);
                                        }
                                        else
                                        {
                                            MirevelDiagBlockBase diagBlock = _model.Diag.BlockShls;
                                            res = _device.ReadDiag(Rs485Adr, ref diagBlock, -1);
                                        }
                                    }
                                }
                                else if (_oper == DeviceBaseOperation.RefreshOuts)
                                {
                                    ExecuteThreadStatusUpdate(0, "Обновление состояния выходов...");

                                    // The outputs follow the same split, with a third case for
                                    // SrvRealUwc below.
                                    var deviceModel = _model.GetModelByAddr(Rs485Adr);
                                    if (deviceModel != null)
                                    {
                                        if (deviceModel.Typ == MirevelDeviceTyp.Xm4SmartIo || deviceModel.Typ == MirevelDeviceTyp.Xm4 || deviceModel.Typ == MirevelDeviceTyp.Sirena4XSmartIo)
                                        {
                                            //Отдельно[только выходы]
                                            MirevelServiceBlockBase service = new MirevelServiceBlockGetOutputsDiag(deviceModel.Diag.BlockOutputs);

                                            res = _device.ReadService(Rs485Adr, ref service, 15000);
                                        }
                                        else if (deviceModel.Typ == MirevelDeviceTyp.SrvRealUwc)
                                        {
                                            //ВНИМАНИЕ ИНАЧЕ!
                                            MirevelDiagBlockBase diagBlock = _model.Diag.BlockOutputs;
                                            // SrvRealUwc outputs are requested from address 0
                                            // instead of Rs485Adr.
                                            res = _device.ReadDiag(0, ref diagBlock, -1);
                                        }
                                        else
                                        {
                                            MirevelDiagBlockBase diagBlock = _model.Diag.BlockOutputs;
                                            res = _device.ReadDiag(Rs485Adr, ref diagBlock, -1);
                                        }
                                    }
                                }
                                else if (_oper == DeviceBaseOperation.RefreshPower)
                                {
                                    ExecuteThreadStatusUpdate(0, "Обновление состояния источников питания...");

                                    MirevelDiagBlockBase diagBlock = _model.Diag.BlockPower;
                                    res = _device.ReadDiag(Rs485Adr, ref diagBlock, -1);
                                }
                                else if (_oper == DeviceBaseOperation.RefreshTemp)
                                {
                                    ExecuteThreadStatusUpdate(0, "Обновление состояния внутреннего термодатчика...");

                                    MirevelDiagBlockBase diagBlock = _model.Diag.BlockTemp;
                                    res = _device.ReadDiag(Rs485Adr, ref diagBlock, -1);
                                }
                                else if (_oper == DeviceBaseOperation.RefreshExDs18)
                                {
                                    ExecuteThreadStatusUpdate(0, "Обновление состояния внешних термодатчиков...");

                                    MirevelDiagBlockBase diagBlock = _model.Diag.BlockExDs18;
                                    res = _device.ReadDiag(Rs485Adr, ref diagBlock, -1);
                                }
                                else if (_oper == DeviceBaseOperation.KtsVibroTest)
                                {
                                    ExecuteThreadStatusUpdate(0, "Проверка уровня вибросигнала...");

                                    // Power percentage is taken from KtsVibroPower, which is 50
                                    // unless Load or the caller changed it.
                                    res = _device.DiagKtsVibroTest(KtsVibroPower);
                                }
                                else if (_oper == DeviceBaseOperation.WriteLogConfig)
                                {
                                    ExecuteThreadStatusUpdate(0, Application.Current.FindResource("writeConfigurationServiceLog")+ "...");

                                    //Пишем только Блок Диагностика
                                    res = _device.WriteConfig(0, _model.Config.BlockLog, -1);
                                }
                                else if (_oper == DeviceBaseOperation.ReadSibAnalogIn)
                                {
                                    ExecuteThreadStatusUpdate(0, "Чтение аналогового входа...");

                                    // Both results are written straight into the backing fields by
                                    // reference, so they are readable through the properties after
                                    // the run.
                                    res = _device.GetSibAnalogIn(SibAnalogIn, ref _sibAnalogInValue, ref _sibAnalogInValueReal);
                                }
                                else if (_oper == DeviceBaseOperation.ReadSibAnalogIn2)
                                {
                                    ExecuteThreadStatusUpdate(0, "Чтение входа...");

                                    res = _device.GetSibAnalogIn2(SibAnalogInGroup, SibAnalogIn, ref _sibAnalogInValue);
                                }
                                else if (_oper == DeviceBaseOperation.ReadTelemExDiag)
                                {
                                    ExecuteThreadStatusUpdate(0, "Чтение датчиков температуры...");

                                    // TelemExDiagIsReadAtLeastOnce is raised only after a
                                    // successful read, never cleared here.
                                    res = _device.GetTelemExDiag(ref _model.Diag.TelemExDiag);

                                    if (res)
                                    {
                                        _model.Diag.TelemExDiagIsReadAtLeastOnce = true;
                                    }
                                }
                                else if (_oper == DeviceBaseOperation.SyncTime)
                                {
                                    ExecuteThreadStatusUpdate(0, Application.Current.FindResource("setTimeInHub") + "...");

                                    res = _device.SetTime();
                                }
                                else if (_oper == DeviceBaseOperation.GuardOn)
                                {
                                    ExecuteThreadStatusUpdate(0, "Постановка на охрану...");

                                    // RazdelIndex selects the partition; the value 1 is sent for
                                    // GuardOn and 0 for GuardOff.
                                    res = _device.SetGuard(RazdelIndex, 1);
                                }
                                else if (_oper == DeviceBaseOperation.GuardOff)
                                {
                                    ExecuteThreadStatusUpdate(0, "Снятие с охраны...");

                                    res = _device.SetGuard(RazdelIndex, 0);
                                }
                                else if (_oper == DeviceBaseOperation.WriteSn)
                                {
                                }
                                else if (_oper == DeviceBaseOperation.AkbHoursGet)
                                {
                                    ExecuteThreadStatusUpdate(0, "Чтение счетчика работы АКБ...");

                                    // The counter is read into _akbHours by reference and exposed
                                    // through AkbHours. AkbHoursSet sends the current AkbHours
                                    // value unchanged.
                                    res = _device.BatteryHoursGet(Rs485Adr, ref _akbHours);
                                }
                                else if (_oper == DeviceBaseOperation.AkbHoursSet)
                                {
                                    ExecuteThreadStatusUpdate(0, "Сброс счетчика работы АКБ...");

                                    res = _device.BatteryHoursSet(Rs485Adr, _akbHours);
                                }
                                else
                                {
                                    ExecuteThreadStatusUpdate(0, "Выполнение неизвестной операции (ошибка)...");
                                }

                                //Все операции выполнены - выходим
                                if (res)
                                {
                                    // Success ends the retry loop at once. The restart notice is
                                    // skipped in invisible mode because it opens a message box.
                                    ExecuteThreadStatusUpdate(-1, "OK");

                                    if ((_oper == DeviceBaseOperation.Restart) && (!IsInvisible))
                                    {
                                        var messageBoxText = "В течении минуты устройство будет перезагружено.\r\nВо время перезагрузки устройство будет недоступно.";
                                        // USB-connected Mirevel7M, Mirevel4M and MirevelEnergy
                                        // models get an extra line about plugging the cable in
                                        // again.
                                        if (_device.ConnectTyp == DeviceConnectTyp.Usb)
                                        {
                                            if ((_model.Typ == MirevelDeviceTyp.Mirevel7M) ||
                                                (_model.Typ == MirevelDeviceTyp.Mirevel4M) || 
                                                (_model.Typ == MirevelDeviceTyp.MirevelEnergy))
                                            {
                                                messageBoxText += "\r\nДля подключения к устройству после перезагрузки, потребуется подключить заново кабель USB.";
                                            }
                                        }

                                        //Обращаем внимание
                                        WindowMessageBox.ShowInformation( messageBoxText );
                                    }

                                    break;
                                }

                                // Reached only when the device was connected but the operation
                                // itself failed.
                                _allComplete = false;

                                //Если операция записи пароля, то записываем пароль в настройки
                                if (_oper == DeviceBaseOperation.WriteLinkPass)
                                {
                                    _model.LinkPassSet(linkPass);
                                }

                                //Получаем сообщение об ошибке
                                errorMessage = _device.LastError.Message;

                                //Модем, может терять связь - отключим
                                _device.DisconnectIfNotResponding();
                            }
                            else
                            {
                                // Not connected: the message of the failed connect is reported
                                // instead.
                                errorMessage = _device.LastError.Message;
                            }

                            //Отображаем сообщение об ошибке (при перезагрузке тоже отображаем)
                            if (i == 0)
                            {
                                // The first failure is shown plain and later ones with the pass
                                // number, so pass i = 2 ends in ', попыток: 3'.
                                ExecuteThreadStatusUpdate(-1, errorMessage);
                            }
                            else
                            {
                                ExecuteThreadStatusUpdate(-1, errorMessage + ", попыток: " + (i + 1));
                            }

                            // A fixed pause separates a failed pass from the next attempt.
                            System.Threading.Thread.Sleep(500);
                        }

                        i++;
                    }
                }
            }
            else if (_oper == DeviceBaseOperation.Factory)
            {
                var errorMessage = "";

                // The factory reset runs outside the retry loop and never uses _device. It first
                // tries every device in the USB list with unencrypted requests.
                ExecuteThreadStatusUpdate(0, "Сброс конфигурации устройства (возможен только через USB)...");

                var modelsListUsb = Hardware.GetListMirevelUsb();

                _allComplete = false;

                //Пытаемся сбросить конфигурацию /по списку подключенных/
                foreach (var modelUsb in modelsListUsb)
                {
                    // Each candidate gets a fresh connection with a fixed link password and type
                    // New. Only a device whose reported serial and type match the model is reset;
                    // responding devices that differ are skipped.
                    var device = new MirevelDeviceConnect(modelUsb, "11111", MirevelDeviceTyp.New, 0);

                    //Если устройство ответило на незашифрованный запрос версии
                    if (device.UnencryptedVersion())
                    {
                        //Проверяем, что именно это устройство, пытаемся сбросить его конфигурацию в заводскую
                        if ((device.Version.Serial != _model.Serial) ||
                            (device.Version.Typ != _model.Typ) ||
                            (!device.UnencryptedFactory()))
                        {
                            continue;
                        }

                        // After the reset, the model's link password is set to the same fixed
                        // value used for the connection.
                        _model.LinkPassSet("11111");

                        ExecuteThreadStatusUpdate(-1, "OK");

                        _allComplete = true;

                        break;
                    }
                    else
                    {
                        // Each non-responding device overwrites errorMessage, so only the last
                        // one's text survives for the check below.
                        errorMessage = device.LastError.Message;

                        ExecuteThreadStatusUpdate(-1, errorMessage);
                    }
                }

                var isUsbDirectlyConnected = false;

                //Пытаемся сбросить конфигурацию устройства по протоколу Srv
                if (!_allComplete)
                {
                    // Fallback when no listed device was reset: the model's attached USB
                    // connection is used if its type is SrvReal. Success there also leaves out the
                    // cable reconnect hint.
                    var device = _model.AttachedConnectUsb;

                    if (device != null)
                    {
                        if (device.ConnectTyp == DeviceConnectTyp.SrvReal)
                        {
                            if (device.UnencryptedFactory())
                            {
                                _model.LinkPassSet("11111");

                                ExecuteThreadStatusUpdate(-1, "OK");

                                _allComplete = true;

                                isUsbDirectlyConnected = true;
                            }
                        }
                    }
                }

                // The 'not connected' message appears only when nothing was reset and no device
                // failed to answer. This covers an empty USB list, or every responding device
                // having another serial or type.
                if ((!_allComplete) && (errorMessage == ""))
                {
                    ExecuteThreadStatusUpdate(-1, Application.Current.FindResource("deviceNotConnected").ToString());
                }

                if (_allComplete)
                {
                    var messageBoxText = "Подождите, через 15 секунд устройство перезагрузится.\r\nЧерез 30 секунд заводская конфигурация будет восстановлена.";

                    if (!isUsbDirectlyConnected)
                    {
                        messageBoxText += "\r\nПосле этого возможно потребуется подключить заново кабель USB.";
                    }

                    //Обращаем внимание
                    WindowMessageBox.ShowInformation(messageBoxText);
                }
            }

            // Final status: 100 fills the bar and adds 'Готово', while -2 adds the error summary
            // and zeroes the bar.
            if (_allComplete)
            {
                ExecuteThreadStatusUpdate(100, "Готово");
            }
            else
            {
                ExecuteThreadStatusUpdate(-2, Application.Current.FindResource("attentionCompletedWithErrors").ToString());
            }

            //Если было создано устройство
            if (_device != null)
            {
                //По умолчанию отсоединяемся
                if (!IsNotDisconnectModemOnFinish || (_device.ConnectTyp != DeviceConnectTyp.ModemGsm))
                {
                    // The connection is disconnected unless it is a GSM modem and
                    // IsNotDisconnectModemOnFinish is set. TCP connections and connections already
                    // closed are left as they are in every case.
                    if ((_device.ConnectTyp != DeviceConnectTyp.Tcp) && (_device.IsConnected))
                    {
                        _device.Disconnect(false);
                    }
                }

                //Удаляем блокировку на последнем созданом устройстве
                if (_device.IsLocked)
                {
                    // The IsLocked flag is cleared before Monitor.Exit. Monitor.Exit throws
                    // SynchronizationLockException unless the calling thread owns the lock, so
                    // this release only works if the worker thread entered it.
                    _device.IsLocked = false;
                    System.Threading.Monitor.Exit(_device.Lock);
                }
            }

            // The model lock taken by ModelLockTry at the start is released last, after the
            // connection is closed.
            _model.ModelUnlock();
        }

        /// <summary>
        /// Рекурсивно перебирает блоки базового уровня
        /// </summary>
        /// <param name="isRead">Нужно ли выполнять чтение конфигурации (иначе - запись)</param>
        private void RecursiveBaseRW(bool isRead)
        {
            // Does nothing unless the run is still successful. The order matters: flags are set,
            // smart write may stop early, the probe target is chosen, versions are probed, and
            // only then are blocks counted and processed.
            if (_allComplete)
            {
                _totalBlocksCount = 0;

                _model.RecursiveBlockOperationClear();

                //Заполняем "Разделы для блоков"
                if (!isRead)
                {
                    if ((_model.Config.BlockPartite != null) && _model.Config.BlockPartite.IsSupportedByFirmware)
                    {
                        // For writes, partitions are refilled only if the partition block exists
                        // and the firmware supports it.
                        _model.RazdelsRefill();
                    }
                }

                // The selection is saved because smart write may widen it to -1 below, and a
                // 'write anyway' answer restores it.
                var razdel = RWBaseRazdel;
                var pkp = RWBasePkp;

                //Сброс выборочной записи
                if (!isRead && IsSmartIO)
                {
                    // Smart write on anything but a SrvReal connection ignores the partition and
                    // panel selection and flags every dirty block.
                    if (_model.ConnectTyp != DeviceConnectTyp.SrvReal)
                    {
                        RWBaseRazdel = -1;
                        RWBasePkp = -1;
                    }
                }

                RecursiveBlockOperationSet(isRead, RWBaseRazdel, RWBasePkp);

                //Если запись с поддержкой умной записи
                if (!isRead && IsSmartIO)
                {
                    // Counts the flagged blocks. Because the counter adds one extra step, a result
                    // of 1 means no block is dirty.
                    RecursiveBlockCounter(isRead);

                    //Если нет блоков - спросим записывать или нет
                    if (_totalBlocksCount == 1)
                    {
                        // Invisible mode cannot ask, so it treats the answer as No and writes
                        // nothing.
                        var dialogResult = MessageBoxResult.No;

                        if (!IsInvisible)
                        {
                            dialogResult = WindowMessageBox.ShowQuestion("Конфигурация не содержит изменений.\r\nЗаписать в устройство?");
                        }

                        // On Yes, smart write is turned off and the saved selection restored
                        // before restarting. The nested call then flags every supported block and
                        // cannot ask again.
                        if (dialogResult == MessageBoxResult.Yes)
                        {
                            //Блокируем повторную попытку
                            IsSmartIO = false;
                            
                            //Восстанавливаем сброшенные данные
                            RWBaseRazdel = razdel;
                            RWBasePkp = pkp;
                            
                            //Рестарт
                            RecursiveBaseRW(isRead);
                        }

                        // Both answers end here. After No, _allComplete is still true, so the run
                        // reports 'Готово' although nothing was sent.
                        return;
                    }
                }

                //Определяем в какую модель писать
                MirevelDeviceModel sdm = null;

                // On a SrvReal connection, a positive panel address or partition picks the
                // submodel to probe, and the panel address takes priority. If nothing matches, the
                // method returns with nothing done.
                if (_model.ConnectTyp == DeviceConnectTyp.SrvReal)
                {
                    if ((RWBaseRazdel > 0) || (RWBasePkp > 0))
                    {
                        if (RWBasePkp > 0)
                        {
                            sdm = _model.GetModelByAddr(RWBasePkp);
                        }
                        else if (RWBaseRazdel > 0)
                        {
                            sdm = _model.GetModelByRazdel(RWBaseRazdel);
                        }

                        if (sdm == null)
                        {
                            return;
                        }

                        if (sdm.Serial == 0)
                        {
                            // A zero serial is asked for on the UI thread through
                            // Dispatcher.Invoke, which blocks the worker until the prompt closes.
                            // The text is converted with ToUInt32Ex(10). A serial still at 0,
                            // because the prompt was not confirmed or 0 was entered, ends the
                            // pass.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                var window = new WindowPromt("Введите серийный номер панели", false, false);
                                if (window.ShowDialog() == true)
                                {
                                    sdm.Serial = window.Text.ToUInt32Ex(10);
                                }
                            }));


                            if (sdm.Serial == 0)
                            {
                                return;
                            }
                        }
                    }
                }

                if (sdm == null)
                {
                    // Without a specific submodel, the whole model is probed.
                    sdm = _model;
                }

                //Делаем запрос версии компонентов и записываем их
                _allComplete = UpdateMainVersion(sdm, isRead, (isRead && (RWBaseRazdel < 0) && (RWBasePkp < 0)) ? false : true);

                //Перебираем блоки и выполняем нужное действие
                if (_allComplete)
                {
                    // The probe above passes isUseBlockAssigned false only for a full read with no
                    // partition or panel filter, so a full read probes every submodel. Writes and
                    // filtered reads probe only models with flagged blocks. Processing then starts
                    // from the root even when a submodel was chosen, because the flags already
                    // limit which blocks take part.
                    RecursiveBlockCounter(isRead);

                    _totalBlocksIndex = 0;
                    RecursiveBlockProcessor(_model, isRead);

                    //Разбираемся со старой версией (RCWE)
                    if (isRead)
                    {
                        //ПРЕДУПРЕЖДЕНИЕ: модифицируем версию RCWE после чтения, сделанно, так как версию RCWE по-умолчанию трогать нельзя (часть команд будет работать не верно)
                        if (_model.Typ == MirevelDeviceTyp.MirevelSmallHw2RcweDigital)
                        {
                            // After a read of the RCWE model with Proto12, the first five remote
                            // outputs are renamed, index 0 to 4 in switch order. The outputs
                            // collection must therefore hold at least five entries.
                            if (_model.Config.BlockDvn.Proto == MirevelProto.Proto12)
                            {
                                for (var i = 0; i < 5; i++)
                                {
                                    switch (i)
                                    {
                                        case 0: _model.Config.BlockOutputs2Remote.Outputs[i].Name = "R"; break;
                                        case 1: _model.Config.BlockOutputs2Remote.Outputs[i].Name = "D"; break;
                                        case 2: _model.Config.BlockOutputs2Remote.Outputs[i].Name = "L"; break;
                                        case 3: _model.Config.BlockOutputs2Remote.Outputs[i].Name = "Реле 1"; break;
                                        case 4: _model.Config.BlockOutputs2Remote.Outputs[i].Name = "Реле 2"; break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Рекурсивно перебирает блоки Операций для (-Установки)
        /// </summary>
        private void RecursiveBlockOperationWriteRs485()
        {
            // Clears both flags on every block of the root and its direct submodels, then flags
            // only ServiceOperationRs485 blocks for writing. Like RecursiveBlockCounter, it looks
            // one level down.
            foreach (var block in _model.Config.Blocks)
            {
                block.IsRead = false;

                block.IsWrite = false;

                if (block.Typ == DeviceBlockBaseTyp.ServiceOperationRs485)
                {
                    block.IsWrite = true;
                }
            }

            foreach (var model in _model.Devices)
            {
                foreach (var block in model.Config.Blocks)
                {
                    block.IsRead = false;

                    block.IsWrite = false;

                    if (block.Typ == DeviceBlockBaseTyp.ServiceOperationRs485)
                    {
                        block.IsWrite = true;
                    }
                }
            }
        }

        /// <summary>
        /// Рекурсивно перебирает блоки Операций для (Управление реле, Фиксация по времени)
        /// </summary>
        private void RecursiveBlockOperationWriteRele()
        {
            // Same as the RS-485 variant, with ServiceOperationRele as the only block type
            // written.
            foreach (var block in _model.Config.Blocks)
            {
                block.IsRead = false;

                block.IsWrite = false;

                if (block.Typ == DeviceBlockBaseTyp.ServiceOperationRele)
                {
                    block.IsWrite = true;
                }
            }

            foreach (var model in _model.Devices)
            {
                foreach (var block in model.Config.Blocks)
                {
                    block.IsRead = false;

                    block.IsWrite = false;

                    if (block.Typ == DeviceBlockBaseTyp.ServiceOperationRele)
                    {
                        block.IsWrite = true;
                    }
                }
            }
        }

        /// <summary>
        /// Рекурсивно перебирает блоки базового уровня
        /// </summary>
        /// <param name = "isRead" > Нужно ли выполнять чтение конфигурации(иначе - запись)</param> 
        private void RecursiveBlockOperationSet( bool isRead, int razdel, int pkp)
        {
            // The root takes part only if the filters are negative (any) or equal to its own
            // Razdel and Addr. With pkp 3, for example, only models at address 3 are flagged.
            if ( ( razdel < 0 ) || ( razdel == _model.Razdel ) )
            {
                if ( (pkp < 0) || ( pkp == _model.Addr) )
                {
                    foreach (var block in _model.Config.Blocks)
                    {
                        RecursiveBlockOperationSetBlock(block, isRead);

                        // The ServiceOperationRs485 block is never read in a base pass, and radio
                        // servers never write it either.
                        if (block.Typ == DeviceBlockBaseTyp.ServiceOperationRs485)
                        {
                            block.IsRead = false;
                        }

                        if (block.Typ == DeviceBlockBaseTyp.ServiceOperationRs485)
                        {
                            if (_model.Typ == MirevelDeviceTyp.SrvRealRadio || _model.Typ == MirevelDeviceTyp.SrvReal6Radio)
                            {
                                block.IsWrite = false;
                            }
                        }
                    }
                }
            }

            // Direct submodels go through the same filter. Blocks of models that fail it keep
            // whatever flags they already had.
            foreach (var model in _model.Devices)
            {
                if ((razdel < 0) || (razdel == model.Razdel))
                    if ((pkp < 0) || (pkp == model.Addr))
                    {
                        foreach (var block in model.Config.Blocks)
                        {
                            RecursiveBlockOperationSetBlock(block, isRead);

                            //ВНИМАНИЕ!: правила и события читаются/пишутся только для основной модели
                            if (!model.IsMaster)
                            {
                                if (block.Typ == DeviceBlockBaseTyp.Siren2Rule ||
                                    block.Typ == DeviceBlockBaseTyp.Siren2ExEvent ||
                                    block.Typ == DeviceBlockBaseTyp.Siren2Rule2 ||
                                    block.Typ == DeviceBlockBaseTyp.Siren2ExEvent2 
                                    )
                                {
                                    block.IsRead = false;
                                    block.IsWrite = false;
                                }
                            }
                        }
                    }
            }
        }

        /// <summary>
        /// Выставляет для блока режим записи/чтения (Смотрится поддерживаемость блока на Версию прошивки и установлен ли блок вообще)
        /// </summary>
        private void RecursiveBlockOperationSetBlock(DeviceBlockBase block, bool isRead)
        {
            // Flags are set for the direction first and then only narrowed: firmware support, then
            // smart-write dirtiness, then per-type exclusions, and finally the lack of a command.
            // In a smart write, a supported block that is not dirty ends with both flags false. A
            // dirty one keeps IsWrite unless its CmdWrite is Null.
            block.IsRead = isRead;
            block.IsWrite = !isRead;

            //Если блок не поддерживается (новым) Версии - читать и записывать его не надо
            if (!block.IsSupportedByFirmware)
            {
                block.IsRead = false;
                block.IsWrite = false;
            }

            //Если равен режиму Умной записи, смотрим на флаг(если изменялся - пишем в устройство)
            if (IsSmartIO)
            {
                if (!block.IsDirty)
                {
                    block.IsWrite = false;
                }
            }

            //Если блок Диагностика - перекрываем чтение и запись
            if (block.Typ == DeviceBlockBaseTyp.Diag)
            {
                // Diagnostic blocks keep their read flag only when their TypDevice is
                // SrvRealRadio2, and they are never written.
                if (block.TypDevice != MirevelDeviceTyp.SrvRealRadio2)
                {
                    block.IsRead = false;
                }

                block.IsWrite = false;
            }

            //Если блок Логирование - перекрываем чтение
            if (block.Typ == DeviceBlockBaseTyp.AllowLog)
            {
                block.IsRead = false;
                block.IsWrite = false;
            }

            //Если блок Автоопрос - перекрываем чтение
            if (block.Typ == DeviceBlockBaseTyp.RmKvsAutoRequest)
            {
                block.IsRead = false;
                block.IsWrite = false;
            }

            //Если блок Запись в очередь - перекрываем запись
            if (block.Typ == DeviceBlockBaseTyp.WriteTaskTyp)
            {
                block.IsWrite = false;
            }

            //Если блок Расширенная конфигурация модуля - перекрываем запись
            if (block.Typ == DeviceBlockBaseTyp.ModuleExtConfig)
            {
                block.IsWrite = false;
            }

            //Устанавливаем в зависимости от того, что можно делать в блоке
            if (isRead)
            {
                // A direction with no command code cannot be executed, so its flag is dropped
                // whatever the earlier checks decided.
                if (block.CmdRead == MsrvCommandCode.Null)
                {
                    block.IsRead = false;
                }
            }
            else
            {
                if (block.CmdWrite == MsrvCommandCode.Null)
                {
                    block.IsWrite = false;
                }
            }
        }

        /// <summary>
        /// Проверяет, есть ли у модели хотябы один активный блок конфигурации
        /// </summary>
        private bool IsModelHasActiveBlocks(MirevelDeviceModel sdm)
        {
            // Returns true as soon as any block has either flag. UpdateMainVersion uses it to skip
            // probing models that take no part.
            foreach (var block in sdm.Config.Blocks)
            {
                if (block.IsRead)
                {
                    return true;
                }

                if (block.IsWrite)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Рекурсивно считает блоки (_totalBlocksCount)
        /// </summary>
        private void RecursiveBlockCounter(bool isRead)
        {
            //Общий блок
            foreach ( DeviceBlockBase block in _model.Config.Blocks )
            {
                // Counts the blocks flagged for the direction on the root and its direct
                // submodels.
                if ( isRead )
                {
					if (block.IsRead)
					{
						_totalBlocksCount++;
					}
                }
                else
                {
					if ( block.IsWrite )
					{
						_totalBlocksCount++;
					}
                }
            }

            //Подблоки
            foreach (MirevelDeviceModel model in _model.Devices)
            {
                foreach ( DeviceBlockBase block in model.Config.Blocks )
                {
                    if ( isRead )
                    {
						if (block.IsRead)
						{
							_totalBlocksCount++;
						}
                    }
                    else
                    {
						if ( block.IsWrite )
                        {
							_totalBlocksCount++;
						}
                    }
                }
            }

            // The extra step keeps block progress below 100 until the final 'Готово'. With 4
            // flagged blocks the count is 5, and progress runs 20, 40, 60, 80.
            _totalBlocksCount++;
        }

        /// <summary>
        /// Рекурсивно обрабатывает блоки (чтение/запись) модели и всех ее подмоделей
        /// </summary>
        private void RecursiveBlockProcessor(MirevelDeviceModel subModel, bool isRead)
        {
            //Если поток был запрошен к выходу - выходим
            if (!_thread.IsRun)
                if (!_allComplete)
                {
                    // Skips the whole subtree only when the run was cancelled and has already
                    // failed.
                    return;
                }

            // Walks this model's blocks in order, then recurses into every submodel. A failed
            // block stops its own remaining parts, but the walk continues with the next block and
            // the submodels, leaving _allComplete false for the final status. Connection failures
            // counted across blocks in _tryCountConnect end this model's walk at DeviceIOAttempts.
            for (var i = 0; i < subModel.Config.Blocks.Count; i++)
            {
                //Если количество попыток более установленного - выходим
                if (_tryCountConnect >= Program.Config.DeviceIOAttempts && Program.Config.DeviceIOAttempts != -1)
                {
                    _allComplete = false;
                    break;
                }

                //Если поток был запрошен к выходу - выходим
                if (!_thread.IsRun)
                {
                    ExecuteThreadStatusUpdate(-1, "Операция прервана");

                    _allComplete = false;

                    break;
                }

                DeviceBlockBase block = subModel.Config.Blocks[i];

                //Блоки, не поддерживаемые прошивкой, пропускаем
                if (!block.IsSupportedByFirmware)
                {
                    // Unsupported blocks are skipped here as well, even if a flag was left set on
                    // them.
                    continue;
                }

                //Если это чтение и разрешено чтение блока, или это запись и разрешена запись блока и тип устройства не сервер/Сирена2
                if (isRead)
                {
                    if (!block.IsRead)
                        continue;

                    // In a read pass, the Diag block of a SrvRealRadio2 submodel is skipped even
                    // when flagged.
                    if (block.Typ == DeviceBlockBaseTyp.Diag)
                        if (subModel.Typ == MirevelDeviceTyp.SrvRealRadio2)
                        {
                            continue;
                        }
                }
                else
                {
                    if (!block.IsWrite)
                        continue;

                    // In a write pass, nothing is sent to SrvReal or Siren2 submodels.
                    if (subModel.Typ == MirevelDeviceTyp.SrvReal || subModel.Typ == MirevelDeviceTyp.Siren2)
                        {
                            continue;
                        }

                }

                //Обновляем номер к количеству выполненных действий (заранее, так как возможны continue)
                {
                    // Progress is taken before the index moves, so the first processed block shows
                    // (0 + 1) * 100 / count. Integer division rounds down: with a count of 3, the
                    // first block shows 33.
                    var progress = (this._totalBlocksIndex + 1) * 100 / _totalBlocksCount;
                    _totalBlocksIndex++;

                    //Пытаемся считать из памяти несколько раз (DeviceConfigurator.Config.DeviceIOAttempts попыток) - пока не считаем
                    {
                        //Полное имя подмодуля
                        var modelFullDesc = MirevelDevices.GetDesc(subModel.Typ) +
                                                    ", адрес " + subModel.Addr + ". ";

                        // Siberia modules at addresses 129 and 130 are labelled slot 1 and slot 2
                        // instead of by address.
                        if ((subModel.Addr == 129) && (_model.Typ == MirevelDeviceTyp.Siberia))
                        {
                            modelFullDesc = MirevelDevices.GetDesc(subModel.Typ) +
                                            ", слот 1. ";
                        }
                        else if ((subModel.Addr == 130) && (_model.Typ == MirevelDeviceTyp.Siberia))
                        {
                            modelFullDesc = MirevelDevices.GetDesc(subModel.Typ) +
                                            ", слот 2. ";
                        }

                        // Most blocks go in one piece. Radio-server submodels with a nonzero
                        // address, Siren2ExDs18On2 over Srv and WlanJl are split into
                        // GetPartialParts() parts, each with its own retries.
                        var partialParts = 1;
                        if (((subModel.Typ == MirevelDeviceTyp.SrvRealRadio) && (subModel.Addr > 0)) ||
                            ((subModel.Typ == MirevelDeviceTyp.SrvReal6Radio) && (subModel.Addr > 0)) ||
                            ((subModel.Typ == MirevelDeviceTyp.SrvRealRadio2) && (subModel.Addr > 0)) ||
                            ((block.Typ == DeviceBlockBaseTyp.Siren2ExDs18On2) && (subModel.ConnectTyp == DeviceConnectTyp.Srv)) ||
                            //Этот блок используется как для конфигурирования, так и для диагностики
                            (block.Typ == DeviceBlockBaseTyp.WlanJl)
                           )
                        {
                            partialParts = block.GetPartialParts();
                        }

                        var isBlockFinish = true;

                        for (var part = 0; part < partialParts; part++)
                        {
                            var modelFullDesc2 = modelFullDesc;

                            if (partialParts > 1)
                            {
                                // With several parts, each message names the part, for example
                                // 'Часть 2 из 3. '.
                                modelFullDesc2 = modelFullDesc + "Часть " + (part + 1) + " из " + partialParts + ". ";
                            }

                            var errorMessage = "";

                            var j = 0;

                            // Retry loop for one part, running up to DeviceIOAttempts passes (-1
                            // means unlimited). A second pass runs only while the submodel's
                            // version state is 1 (confirmed), so states 0, 2 and -1 fail after the
                            // first pass.
                            while (true)
                            {
                                errorMessage = "";

                                //Если количество попыток более установленного - выходим
                                if ((j >= Program.Config.DeviceIOAttempts) && (Program.Config.DeviceIOAttempts != -1))
                                {
                                    _allComplete = false;
                                    break;
                                }
                                else
                                {
                                    if (j > 0)
                                    {
                                        if (subModel.DeviceProbeByVersionRequest != 1)
                                        {
                                            _allComplete = false;
                                            break;
                                        }
                                    }
                                }

                                //Если поток был припрошен к выходу - выходим
                                if (!_thread.IsRun)
                                {
                                    _allComplete = false;

                                    break;
                                }

                                //Если это Rs485 блок и адрес отличен от 0 (возможно только на сервере) идем по очереди (по одному соединению)
                                if ((subModel.Addr > 0) && (subModel.ConnectTyp == DeviceConnectTyp.SrvReal))
                                {
                                    // RS-485 submodels behind a SrvReal connection get their own
                                    // connection; everything else shares the root's connection.
                                    _device = subModel.GetDeviceConnect(_device);
                                }
                                //Идем по очереди в подключениях (1 соединение для всего)
                                else
                                {
                                    _device = _model.GetDeviceConnect(_device);
                                }

                                //Если Device не сформирован, отправляем сообщение и ждем 500 мс
                                if (_device == null)
                                {
                                    // A missing connection counts toward both this part's passes
                                    // and _tryCountConnect.
                                    _tryCountConnect++;

                                    ExecuteThreadStatusUpdate(0, Attributes.ToText( _model.ConnectTyp ) + "...");
                                    ExecuteThreadStatusUpdate(-1, _model.GetDeviceConnectNullReason());
                                    System.Threading.Thread.Sleep(500);
                                }
                                else
                                {
                                    //Если соединение с устройством не установлено пытаемся установить и на всякий случай запоминаем код ошибки
                                    if (!_device.IsConnected)
                                    {
                                        ExecuteThreadStatusUpdate(0, Attributes.ToText( _model.ConnectTyp ) + "...");

                                        _device.Connect(_model.Typ, _model.Serial, _thread.EventInterruptThread);
                                    }

                                    //Если есть соединение с устройством дальше в любом случае все записывать не нужно, поэтому убираем лишнее условное выражение
                                    if (_device.IsConnected)
                                    {
                                        // A working connection clears the cross-block failure
                                        // counter.
                                        _tryCountConnect = 0;

                                        isBlockFinish = true;

                                        //Если это чтение блока
                                        if (isRead)
                                        {
                                            ExecuteThreadStatusUpdate(progress, modelFullDesc2 + "Чтение '" + block.Desc + "'...");

                                            //Дополнительная проверка на то, что было получено корректное описание устройства
                                            if (subModel.DeviceProbeByVersionRequest == 1)
                                            {
                                                // Part index -1 requests the whole block; otherwise
                                                // the current part number is sent.
                                                var partIndex = partialParts > 1 ? part : -1;

                                                // A read is attempted only for a submodel whose
                                                // version was confirmed. Otherwise the part fails
                                                // without sending a request.
                                                isBlockFinish = _device.ReadConfig(subModel.Addr, ref block, partIndex);
                                            }
                                            else
                                            {
                                                isBlockFinish = false;
                                            }
                                        }
                                        else //Если это запись блока
                                        {
                                            if (isBlockFinish)
                                            {
                                                ExecuteThreadStatusUpdate(progress, modelFullDesc2 + "Запись '" + block.Desc + "'...");

                                                //Дополнительная проверка на то, что было получено корректное описание устройства
                                                if (subModel.DeviceProbeByVersionRequest == 1)
                                                {
                                                    var partIndex = partialParts > 1 ? part : -1;

                                                    isBlockFinish = _device.WriteConfig(subModel.Addr, block, partIndex);
                                                }
                                                else
                                                {
                                                    isBlockFinish = false;
                                                }
                                            }
                                        }

                                        //Блок обработан - переходим к следующей части
                                        if (isBlockFinish)
                                        {
                                            ExecuteThreadStatusUpdate(-1, "OK");

                                            // A transferred block is marked clean, so a later
                                            // smart write skips it. The flag is cleared after
                                            // every successful part.
                                            block.IsDirty = false;

                                            break;
                                        }

                                        //Модуль на RS-485 не может сформировать ответ на команду
                                        if (subModel.Addr != 0)
                                        {
                                            // A module at a nonzero address that answers with the
                                            // exception result is set to state 0, which stops
                                            // further passes for it. Both the bare text and the
                                            // text prefixed with 'От устройства: ' are recognised.
                                            var exceptionText = MsrvCommand.GetText(MsrvCommandResult.Exception);

                                            if ((exceptionText == _device.LastError.Message) ||
                                                (("От устройства: " + exceptionText) == _device.LastError.Message))
                                            {
                                                subModel.DeviceProbeByVersionRequest = 0;
                                            }
                                        }

                                        // The message depends on the version state. State 1 shows
                                        // the device error and may drop a non-responding modem
                                        // link; 0 gives the exception text, 2 a type mismatch, and
                                        // anything else missing version information.
                                        if (subModel.DeviceProbeByVersionRequest == 1)
                                        {
                                            errorMessage = _device.LastError.Message;

                                            //Модем, может терять связь - отключим
                                            _device.DisconnectIfNotResponding();
                                        }
                                        else if (subModel.DeviceProbeByVersionRequest == 0)
                                        {
                                            errorMessage = MsrvCommand.GetText(MsrvCommandResult.Exception);
                                        }
                                        else if (subModel.DeviceProbeByVersionRequest == 2)
                                        {
                                            errorMessage = "Тип устройства на RS-485 не совпадает с конфигурацией";
                                        }
                                        else
                                        {
                                            errorMessage = "Нет информации о версии прибора";
                                        }
                                    }
                                    else
                                    {
                                        _tryCountConnect++;

                                        errorMessage = _device.LastError.Message;
                                    }

                                    if (j == 0)
                                    {
                                        ExecuteThreadStatusUpdate(-1, errorMessage);
                                    }
                                    else
                                    {
                                        ExecuteThreadStatusUpdate(-1, errorMessage + ", попыток: " + (j + 1));
                                    }

                                    // Pauses only when another pass can follow, which means when
                                    // the version state still allows retries.
                                    if (subModel.DeviceProbeByVersionRequest == 1)
                                    {
                                        System.Threading.Thread.Sleep(500);
                                    }
                                }

                                j++;
                            }

                            //Если вдруг была какая-то ошибка
                            if (!_allComplete || !isBlockFinish)
                            {
                                // A failed part ends the remaining parts of this block.
                                break;
                            }
                        }
                    }
                }
            }

            //Рекурсивно переходим на все дочерние подмодели
            foreach (var model in subModel.Devices)
            {
                // Submodels are processed after the parent's blocks, recursively through every
                // level, in the same direction.
                RecursiveBlockProcessor(model, isRead);
            }
        }

        /// <summary>
        /// Обновляет тип модуля в слоте
        /// </summary>
        /// <returns>Модуль обновлен</returns>
        private bool UpdateModuleTyp(int adr)
        {
            //Только для устройств со слотами модулей
            if (!MirevelDevices.IsSiberia(_model.Typ))
            {
                // Re-reads the version block of a Siberia slot module (address 129 or 130) and
                // replaces that slot's model when the module reports another type. Returns true
                // once the version was read. It returns false for another device type or address,
                // a missing module model, or attempts used up.
                return false;
            }

            //Определим корректность адреса
            if (adr != 129 && adr != 130)
            {
                return false;
            }

            //Если поток был запрошен к выходу - выходим
            if (!_thread.IsRun)
                if (!_allComplete)
                {
                    return false;
                }

            //Определим модель модуля
            var model = _model.GetModelByModule(adr);
            if (model == null)
            {
                return false;
            }

            //Формируем полный адрес модуля для отображения пользователю
            var modelFullDesc = MirevelDevices.GetDesc(model.Typ) +
                                        ", адрес " + model.Addr + ". ";

            if (model.Addr == 129)
            {
                modelFullDesc = MirevelDevices.GetDesc(model.Typ) +
                                ", слот 1. ";
            }
            else if (model.Addr == 130)
            {
                modelFullDesc = MirevelDevices.GetDesc(model.Typ) +
                                ", слот 2. ";
            }

            //Блок Версия т.к. нужно конкретно определять тип модуля и версию
            DeviceBlockBase blockVersion = model.Config.BlockVersion;

            var isModelBinded = false;

            //Выполняем запрос версии модуля до тех пор, пока устройство не ответит
            var i = 0;
            while (true)
            {
                var errorMessage = "";

                //Если количество попыток более установленного - выходим
                if ((i >= Program.Config.DeviceIOAttempts) && (Program.Config.DeviceIOAttempts != -1))
                {
                    _allComplete = false;
                    break;
                }

                //Если поток был припрошен к выходу - выходим
                if (!_thread.IsRun)
                {
                    _allComplete = false;

                    break;
                }

                _device = _model.GetDeviceConnect(_device);

                //Если Device не сформирован, отправляем сообщение и ждем 500 мс
                if (_device == null)
                {
                    _tryCountConnect++;

                    ExecuteThreadStatusUpdate(0, Attributes.ToText( _model.ConnectTyp ) + "...");
                    ExecuteThreadStatusUpdate(-1, _model.GetDeviceConnectNullReason());
                    System.Threading.Thread.Sleep(500);
                }
                else
                {
                    //Если соединение с устройством не установлено пытаемся установить и на всякий случай запоминаем код ошибки
                    if (!_device.IsConnected)
                    {
                        ExecuteThreadStatusUpdate(0, Attributes.ToText(_model.ConnectTyp) + "...");

                        _device.Connect(_model.Typ, _model.Serial, _thread.EventInterruptThread);
                    }

                    //Если есть соединение с устройством дальше в любом случае все записывать не нужно, поэтому убираем лишнее условное выражение
                    if (_device.IsConnected)
                    {
                        _tryCountConnect = 0;

                        ExecuteThreadStatusUpdate(0, modelFullDesc + "Чтение '" + blockVersion.Desc + "'...");

                        // A successful version read ends the loop. A different reported DeviceTyp
                        // means another module is fitted, so AddOrReplaceModule provides a model
                        // for it, which takes over this version block and is set to state 1.
                        if (_device.ReadConfig(model.Addr, ref blockVersion, -1))
                        {
                            ExecuteThreadStatusUpdate(-1, "OK");

                            var versionModule = (DeviceBlockVersion)blockVersion;

                            //Отличие Typ и BlockVersion.DeviceTyp говорит о том, что модуль изменился
                            if (versionModule.DeviceTyp != model.Typ)
                            {
                                //Модель, которая реально присутствует в устройстве
                                var modelRealy = _model.AddOrReplaceModule(versionModule.DeviceTyp, model.Addr);

                                if (modelRealy != null)
                                {
                                    modelRealy.Config.BlockVersion = versionModule;
                                    modelRealy.DeviceProbeByVersionRequest = 1;
                                }
                            }

                            // The slot is looked up again because the replacement may have changed
                            // which model sits at that address. The model found there is marked as
                            // having had its version read.
                            var modelRealy2 = _model.GetModelByModule(adr);
                            if (modelRealy2 != null)
                            {
                                modelRealy2.VersionWasNeverRead = false;
                            }

                            isModelBinded = true;

                            break;
                        }
                        else
                        {
                            errorMessage = _device.LastError.Message;

                            //Модем, может терять связь - отключим
                            _device.DisconnectIfNotResponding();
                        }
                    }
                    else
                    {
                        _tryCountConnect++;

                        errorMessage = _device.LastError.Message;
                    }

                    // Same reporting and 500 ms pause as the other retry loops; i counts passes
                    // against DeviceIOAttempts.
                    if (i == 0)
                    {
                        ExecuteThreadStatusUpdate(-1, errorMessage);
                    }
                    else
                    {
                        ExecuteThreadStatusUpdate(-1, errorMessage + ", попыток: " + (i + 1));
                    }

                    System.Threading.Thread.Sleep(500);
                }

                i++;
            }

            return isModelBinded;
        }

        /// <summary>
        /// Обновление версии основного устройства
        /// </summary>
        /// <param name="isRead">Нужно ли в процессе обновления версии читать Версию, Rs485</param>
        /// <param name="isUseBlockAssigned">Использовать блоки используемые для считывания / записи (в противном случае все блоки (так нужно для Команд))</param>
        private bool UpdateMainVersion(MirevelDeviceModel model, bool isRead, bool isUseBlockAssigned)
        {
            // Probes the version of a model and its submodels until all required reads succeed or
            // attempts run out, and returns true only when bound. Each version read stamps the
            // version into every block through SetVerDevice and sets DeviceProbeByVersionRequest.
            // RecursiveBlockProcessor checks that state before every transfer: -1 unknown, 0
            // refused, 1 confirmed, 2 wrong type.
            if (model == null)
            {
                return false;
            }

            var isModelBinded = false;

            //Если поток был запрошен к выходу - выходим
            if ((!_thread.IsRun) && (!_allComplete))
            {
                return false;
            }

            //Полное имя подмодуля
            var modelFullDesc = MirevelDevices.GetDesc(model.Typ) +
                                        ", адрес " + model.Addr + ". ";

            //При запросе версии - название прибора в запросе не нужно!
            if (_oper == DeviceBaseOperation.RefreshVersion)
            {
                modelFullDesc = "";
            }

            DeviceBlockBase block;
            
            // The four completion flags persist across passes, so a retry resumes with whatever is
            // still missing instead of repeating finished reads. The firmware flag is always true.
            var is_VersionBlockComplete = false;
            var is_FwBlockComplete = true;
            var is_Rs485BlockComplete = false;
            var is_SubModelsComplete = false;

            //Указал намеренно
            model.DeviceProbeByVersionRequest = -1;

            //Пытаемся считать из памяти несколько раз (DeviceConfigurator.Config.DeviceIOAttempts попыток) - пока не считаем
            var i = 0;
            // i counts consecutive failing passes, because every successful read inside a pass
            // resets it to 0. A pass that reads the version and then fails on a submodel therefore
            // restarts the count instead of spending an attempt.
            while (true)
            {
                var errorMessage = "";

                //Если количество попыток более установленного - выходим
                if ((i >= Program.Config.DeviceIOAttempts) && (Program.Config.DeviceIOAttempts != -1))
                {
                    _allComplete = false;
                    break;
                }

                //Если поток был припрошен к выходу - выходим
                if (!_thread.IsRun)
                {
                    _allComplete = false;

                    break;
                }

                // The model's own GetDeviceConnect chooses the connection. A null result reports
                // the reason, waits 500 ms and counts toward _tryCountConnect.
                _device = model.GetDeviceConnect(_device);

                //Если Device не сформирован, отправляем сообщение и ждем 500 мс
                if (_device == null)
                {
                    _tryCountConnect++;

                    ExecuteThreadStatusUpdate(0, Attributes.ToText( model.ConnectTyp ) + "...");
                    ExecuteThreadStatusUpdate(-1, model.GetDeviceConnectNullReason());
                    System.Threading.Thread.Sleep(500);
                }
                else
                {
                    //Если соединение с устройством не установлено пытаемся установить и на всякий случай запоминаем код ошибки
                    if (!_device.IsConnected)
                    {
                        ExecuteThreadStatusUpdate(0, Attributes.ToText(_model.ConnectTyp) + "...");

                        _device.Connect(model.Typ, model.Serial, _thread.EventInterruptThread);
                    }

                    //Если есть соединение с устройством дальше в любом случае все записывать не нужно, поэтому убираем лишнее условное выражение
                    if (_device.IsConnected)
                    {
                        _tryCountConnect = 0;

                        // With isUseBlockAssigned set and no flagged block on this model, its own
                        // version and RS-485 reads count as done and all submodels return to state
                        // -1. Only submodels with flagged blocks, or SrvRealUwc ones, are then
                        // probed below.
                        var isProcessComplete = true;

                        //Если для работы нужно только чтобы модель была действительной (не для Команд)
                        if (isUseBlockAssigned)
                        {
                            //Если в модели нет ни одного активного блока
                            if (!IsModelHasActiveBlocks(model))
                            {
                                //Версию и Rs485 основной модели не читаем
                                is_VersionBlockComplete = true;
                                is_Rs485BlockComplete = true;

                                foreach (var _subModel in model.Devices)
                                {
                                    _subModel.DeviceProbeByVersionRequest = -1;
                                }
                            }
                        }

                        //Читаем блок Версия основной модели
                        if (isProcessComplete && !is_VersionBlockComplete)
                        {
                            {
                                //Блок Версия
                                block = model.Config.BlockVersion;
                                ExecuteThreadStatusUpdate(0, modelFullDesc + "Чтение '" + block.Desc + "'...");
                                // Reads the version block. On success the pass counter restarts.
                                isProcessComplete = _device.ReadConfig(model.Addr, ref block, -1);
                                if (isProcessComplete)
                                {
                                    //Указываем на успешность операции
                                    i = 0;

                                    //Устанавливаем успешность операции
                                    var versionModule = (DeviceBlockVersion)block;
                                 
                                    // For RefreshVersion, the reported type replaces the model's
                                    // type unless it is New, so the comparison below then matches
                                    // for any other type.
                                    if (_oper == DeviceBaseOperation.RefreshVersion)
                                        if (versionModule.DeviceTyp != MirevelDeviceTyp.New)
                                        {
                                            model.Typ = versionModule.DeviceTyp;
                                        }

                                    //ВНИМАНИЕ, здесь по-другому отображается ошибка, так как блок не совпал, а не не прочитался
                                    if (versionModule.DeviceTyp == model.Typ)
                                    {
                                        //Устанавливаем версию во все блоки модели
                                        foreach (var modelBlock in model.Config.Blocks)
                                        {
                                            modelBlock.SetVerDevice(versionModule.Hi, versionModule.Lo, versionModule.Lit, versionModule.HwRev, versionModule.SwRev, versionModule.ProcRev);
                                        }

                                        ExecuteThreadStatusUpdate(-1, "OK");

                                        model.DeviceProbeByVersionRequest = 1;
                                    }
                                    else
                                    {
                                        // A wrong type is a definite answer, so the loop ends at
                                        // once with failure and state 2 instead of retrying.
                                        errorMessage = "Неправильный тип [" + model.Addr + "] - " +
                                                MirevelDevices.GetDesc(model.Typ) +
                                                ", подключено " +
                                                MirevelDevices.GetDesc(versionModule.DeviceTyp);

                                        ExecuteThreadStatusUpdate(-1, errorMessage);

                                        //Сообщение о неполученной версии
                                        model.DeviceProbeByVersionRequest = 2; //ПОТОМУ ЧТО ЕСТЬ ОТВЕТ, ПРОСТО НЕКОРРЕКТНЫЙ

                                        isProcessComplete = false;
                                        _allComplete = false;
                                        break;
                                    }

                                    is_VersionBlockComplete = true;
                                }
                                else
                                {
                                    errorMessage = _device.LastError.Message;

                                    //Модем, может терять связь - отключим
                                    _device.DisconnectIfNotResponding();
                                }
                            }
                        }

                        is_FwBlockComplete = true;

                        //Для этих устройств и подмоделей блок Rs485 не читается
                        if (model.Typ == MirevelDeviceTyp.SrvRealRadio || model.Typ == MirevelDeviceTyp.SrvReal6Radio || model.Typ == MirevelDeviceTyp.SrvRealRadio2 || model.Addr > 0)
                        {
                            // Radio servers and any model with a nonzero address never read the
                            // RS-485 block.
                            is_Rs485BlockComplete = true;
                        }

                        if (isProcessComplete && !is_Rs485BlockComplete)
                        {
                            {
                                // The RS-485 block is read only in read passes and only when
                                // present; writes treat it as done without sending a request.
                                if (isRead && (model.Config.BlockRs485 != null))
                                {
                                    //Блок Rs485
                                    block = model.Config.BlockRs485;
                                    ExecuteThreadStatusUpdate(0, modelFullDesc + "Чтение '" + block.Desc + "'...");
                                    isProcessComplete = _device.ReadConfig(model.Addr, ref block, -1);
                                    if (isProcessComplete)
                                    {
                                        block.IsDirty = false;

                                        //Указываем на успешность операции
                                        i = 0;

                                        ExecuteThreadStatusUpdate(-1, "OK");

                                        is_Rs485BlockComplete = true;

                                        //Заново выставляем режим всех блоков (состав подмоделей мог измениться)
                                        _model.RecursiveBlockOperationClear();

                                        RecursiveBlockOperationSet(isRead, RWBaseRazdel, RWBasePkp);
                                    }
                                    else
                                    {
                                        errorMessage = _device.LastError.Message;

                                        //Модем, может терять связь - отключим
                                        _device.DisconnectIfNotResponding();
                                    }
                                }
                                else
                                {
                                    is_Rs485BlockComplete = true;
                                }

                                //Чтобы Подмодель запросила версию
                                foreach (var subModel in model.Devices)
                                {
                                    // Every submodel returns to state -1 whenever this branch
                                    // runs, even when the RS-485 read failed. The next pass that
                                    // reaches the submodel probe therefore queries all of them.
                                    subModel.DeviceProbeByVersionRequest = -1;
                                }
                            }
                        }

                        //Определяем версии остальных подмоделей
                        if (model.Addr > 0)
                        {
                            // Models with a nonzero address have no submodels probed.
                            is_SubModelsComplete = true;
                        }
                        if (isProcessComplete && !is_SubModelsComplete)
                        {
                            is_SubModelsComplete = true;

                            //Перебираем все активные подмодели
                            foreach (var subModel in model.Devices)
                            {
                                if (subModel.Config.BlockVersion != null)
                                {
                                    // Only submodels still at -1 are queried, so after an
                                    // interrupted pass the ones that already answered are not
                                    // asked again. With submodels A, B and C, where B's read fails
                                    // on a transport error, A keeps state 1 and the next pass
                                    // resumes at B.
                                    if (subModel.DeviceProbeByVersionRequest == -1)
                                    {
                                        //Эту подмодель запрашиваем всегда, остальные - если блоки не назначены или подмодель активна
                                        if (subModel.Typ == MirevelDeviceTyp.SrvRealUwc || !isUseBlockAssigned || IsModelHasActiveBlocks(subModel))
                                        {
                                            // SrvRealUwc submodels are always probed; others only
                                            // when all blocks count (isUseBlockAssigned false) or
                                            // when they have a flagged block.
                                            block = subModel.Config.BlockVersion;
                                            modelFullDesc = MirevelDevices.GetDesc(subModel.Typ) +
                                                                        ", адрес " + subModel.Addr + ". ";
                                            ExecuteThreadStatusUpdate(0, modelFullDesc + "Чтение '" + block.Desc + "'...");
                                            isProcessComplete = _device.ReadConfig(subModel.Addr, ref block, -1);
                                            if (isProcessComplete)
                                            {
                                                //Указываем на успешность операции
                                                i = 0;

                                                //Устанавливаем успешность операции
                                                var versionModule = (DeviceBlockVersion)block;

                                                //ВНИМАНИЕ, здесь по-другому отображается ошибка, так как блок не совпал, а не не прочитался
                                                if (versionModule.DeviceTyp == subModel.Typ)
                                                {
                                                    //Устанавливаем версию во все блоки подмодели
                                                    foreach (var subModelBlock in subModel.Config.Blocks)
                                                    {
                                                        subModelBlock.SetVerDevice(versionModule.Hi, versionModule.Lo, versionModule.Lit, versionModule.HwRev, versionModule.SwRev, versionModule.ProcRev);
                                                    }

                                                    ExecuteThreadStatusUpdate(-1, "OK");

                                                    // State 1 lets RecursiveBlockProcessor transfer this
                                                    // submodel's blocks, and the serial is taken from
                                                    // the reply.
                                                    subModel.DeviceProbeByVersionRequest = 1;

                                                    //Определяем серийный номер прибора (для подтверждения)
                                                    subModel.Serial = versionModule.Serial;
                                                }
                                                else
                                                {
                                                    errorMessage = "Неправильный тип [" + subModel.Addr + "] - " +
                                                            MirevelDevices.GetDesc(subModel.Typ) +
                                                           ", подключено " +
                                                            MirevelDevices.GetDesc(versionModule.DeviceTyp);

                                                    // A submodel of the wrong type gets state 2 but does
                                                    // not fail the probe; RecursiveBlockProcessor later
                                                    // refuses its blocks.
                                                    ExecuteThreadStatusUpdate(-1, errorMessage);

                                                    //Сообщение о неполученной версии
                                                    subModel.DeviceProbeByVersionRequest = 2; //ПОТОМУ ЧТО ЕСТЬ ОТВЕТ, ПРОСТО НЕКОРРЕКТНЫЙ
                                                }
                                            }
                                            else
                                            {
                                                // A transport error aborts the submodel walk, and
                                                // the whole pass is retried. An exception answer
                                                // only sets that submodel to state 0 and the walk
                                                // continues, so one refusing module does not stop
                                                // the others.
                                                var exceptionText = MsrvCommand.GetText(MsrvCommandResult.Exception);

                                                //Если это не отказ подмодели от команды - прерываем перебор и повторяем попытку
                                                if ((exceptionText != _device.LastError.Message) &&
                                                    (("От устройства: " + exceptionText) != _device.LastError.Message))
                                                {
                                                    errorMessage = _device.LastError.Message;

                                                    //Модем, может терять связь - отключим
                                                    _device.DisconnectIfNotResponding();

                                                    is_SubModelsComplete = false;
                                                    break;
                                                }

                                                //Указываем на успешность операции
                                                i = 0;

                                                errorMessage = MsrvCommand.GetText(MsrvCommandResult.Exception);
                                                ExecuteThreadStatusUpdate(-1, errorMessage);

                                                //Сообщение о неполученной версии
                                                subModel.DeviceProbeByVersionRequest = 0;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        //Если сформировался ответ и версии читались корректно - выход
                        if (is_VersionBlockComplete && is_FwBlockComplete && is_Rs485BlockComplete && is_SubModelsComplete)
                        {
                            // Bound only when all four flags hold. The loop then exits before any
                            // error reporting.
                            isModelBinded = true;
                            break;
                        }
                    }
                    else
                    {
                        // Not connected: the failure counts toward _tryCountConnect and the
                        // connect error becomes the message.
                        _tryCountConnect++;

                        errorMessage = _device.LastError.Message;
                    }

                    // A pass that ends without setting errorMessage posts an empty result text.
                    if (i == 0)
                    {
                        ExecuteThreadStatusUpdate(-1, errorMessage);
                    }
                    else
                    {
                        ExecuteThreadStatusUpdate(-1, errorMessage + ", попыток: " + (i + 1));
                    }

                    System.Threading.Thread.Sleep(500);
                }

                i++;
            }

            return isModelBinded;
        }

        /// <summary>
        /// Обновление состояния диалога
        /// </summary>
        private void ExecuteThreadStatusUpdate(double progress, string message)
        {
            // Wraps the values in a DeviceBaseStatus and hands it to RaiseCallbackAsync. The
            // Callback event it raises is wired to OnThreadCallback, where the progress codes are
            // interpreted.
            _thread.RaiseCallbackAsync(new DeviceBaseStatus(progress, message));
        }

        #endregion //Interface
    }
}
