/*
 * Polls a device in the background for the monitoring or partition tab by running one read
 * operation at a time from a list chosen by device type, driven by a 100 ms DispatcherTimer.
 * RefreshCycleStart creates the shared polling window and the timer, and RefreshCycleStop tears
 * both down. Between those calls, each OnTimerRefreshCycle tick advances a small state machine
 * held in _stateRefreshCycle and _elementRefreshCycle. Callers may set ModelBkIo, or IsRefreshLang
 * after a language change, at any time; the tick rebuilds the operation list from them only when
 * no operation is in flight. When an operation finishes, UpdateInfo gets a timestamped status line
 * and CallbackUpdateStatistics is raised with that operation before the index moves on, wrapping
 * to the first element.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

#endregion

namespace SolteRex
{
    /// <summary>Делегат по завершению опроса таба.</summary>
    public delegate void MirevelBkgndIoHandler(DeviceBaseOperation oper);

    /// <summary>Класс управления фоновым опросом устройства для таба Mon или Config.</summary>
    public class MirevelBkgndIo
    {
        /// <summary>Событие по завершению опроса элемента.</summary>
        public event MirevelBkgndIoHandler CallbackUpdateStatistics;

        /// <summary>Модель прибора.</summary>
        private MirevelDeviceModel _model;

        /// <summary>Режим работы.</summary>
        private BkgndIoMode _tabMode;

        /// <summary>Окно опроса.</summary>
        private WindowWriteReadBase _windowRefreshCycle;

        /// <summary>Таймер.</summary>
        private DispatcherTimer _timerRefreshCycle;

        /// <summary>Номер элемента.</summary>
        private int _elementRefreshCycle;

        /// <summary>Текущий шаг опроса (0 — запуск, 1 — опрос, 2 и более — пауза).</summary>
        private int _stateRefreshCycle;

        /// <summary>Список элементов для опроса.</summary>
        private List<MirevelBkgndIoElement> _bkgndIoElementList;


        /// <summary>Конструктор.</summary>
        public MirevelBkgndIo(BkgndIoMode tabMode)
        {
            // Only the tab mode is fixed here. The polling window and timer stay null until
            // RefreshCycleStart, so IsRefreshInProgress is false after construction. _model starts
            // null, so the first tick with a non-null ModelBkIo builds the operation list.
            ModelBkIo = null;
            IsRefreshLang = false;
            _tabMode = tabMode;
            _model = null;
            _windowRefreshCycle = null;
            _timerRefreshCycle = null;
            _elementRefreshCycle = 0;
            _stateRefreshCycle = 0;
            // The list starts empty and stays empty until a tick sees a model. While it is empty,
            // each tick does nothing beyond the model check.
            _bkgndIoElementList = new List<MirevelBkgndIoElement>();
            // Placeholder text shown until the first operation finishes and the tick overwrites it
            // with a timestamped status.
            UpdateInfo = "---";
        }

        /// <summary>Модель прибора.</summary>
        public MirevelDeviceModel ModelBkIo { get; set; }

        /// <summary>Строка обновления.</summary>
        public string UpdateInfo { get; set; }

        /// <summary>Признак выполнения процесса опроса.</summary>
        public bool IsRefreshInProgress
        {
            // Polling counts as running exactly while the timer object exists: RefreshCycleStart
            // creates it and RefreshCycleStop sets it back to null.
            get { return _timerRefreshCycle != null; }
        }

        /// <summary>Признак смены языка.</summary>
        public bool IsRefreshLang { get; set; }

        /// <summary>Обработка по завершению опроса таба.</summary>
        /// <param name="oper">Операция.</param>
        private void RaiseEventCallbackUpdateStatistics(DeviceBaseOperation oper)
        {
            // Raising with no subscribers is a no-op, so the tick can call this unconditionally
            // after every finished operation.
            if (CallbackUpdateStatistics != null)
            {
                // Dispatcher.Invoke is synchronous, so every handler has run before the tick
                // continues and advances _elementRefreshCycle. Handlers therefore see the
                // operation that just finished and the UpdateInfo text already written for it.
                Application.Current.Dispatcher.Invoke(new Action(delegate() { CallbackUpdateStatistics(oper); }));
            }
        }

        /// <summary>Запуск цикла.</summary>
        public void RefreshCycleStart()
        {
            // Makes a repeated start harmless: while a cycle is running, the existing window,
            // timer, index and state are kept untouched.
            if (_timerRefreshCycle == null)
            {
                // The initial operation passed here is only a seed. The tick assigns the real
                // operation from the element list before every StartThread call.
                _windowRefreshCycle = new WindowWriteReadBase(DeviceBaseOperation.RefreshNets, null);
                // These two flags are set once per start and apply to every operation the window
                // runs during this cycle.
                _windowRefreshCycle.IsOneTryOnRefresh = true;
                _windowRefreshCycle.IsNotDisconnectModemOnFinish = true;
                // Restarting after a stop always begins at the first element in the start state.
                // _model and the element list are kept from the previous run, so they are rebuilt
                // only if ModelBkIo or the language flag changed meanwhile.
                _elementRefreshCycle = 0;
                _stateRefreshCycle = 0;

                _timerRefreshCycle = new DispatcherTimer();
                // The 100 ms interval is the granularity of the state machine. It sets how often a
                // finished thread is noticed and how long each pause step after a failure lasts.
                _timerRefreshCycle.Interval = new TimeSpan(0, 0, 0, 0, 100);
                _timerRefreshCycle.Tick += OnTimerRefreshCycle;
                // Ticks run on the dispatcher of the thread that created the timer, so all state
                // in this class is read and written from that thread.
                _timerRefreshCycle.Start();
            }
        }

        /// <summary>Остановка цикла.</summary>
        public void RefreshCycleStop()
        {
            // Stopping twice, or before any start, does nothing because the timer is already null.
            if (_timerRefreshCycle != null)
            {
                // The tick is stopped and unsubscribed before the window thread is halted, so no
                // further tick can try to start or inspect the operation being cancelled.
                _timerRefreshCycle.Stop();
                _timerRefreshCycle.Tick -= OnTimerRefreshCycle;
                _windowRefreshCycle.StopThread();
                // Clearing both references makes IsRefreshInProgress false and lets a later
                // RefreshCycleStart build a fresh window and timer.
                _windowRefreshCycle = null;
                _timerRefreshCycle = null;
            }
        }

        /// <summary>Таймер.</summary>
        private void OnTimerRefreshCycle(object sender, EventArgs e)
        {
            // A language change forgets the current model, which forces the list to be rebuilt on
            // a tick outside the in-flight state. The element labels come from FindResource, so
            // the rebuild picks up strings in the new language.
            if (IsRefreshLang)
            {
                IsRefreshLang = false;
                _model = null;
            }

            // The list is rebuilt only when no operation is running (state 0 or a pause state).
            // This keeps _elementRefreshCycle pointing into the same list that the running
            // operation and the state-1 branch use.
            if (_stateRefreshCycle != 1)
            {
                // The check covers two cases. A new or changed ModelBkIo triggers a rebuild. A
                // cleared _model with a still-filled list also triggers one: for example, after a
                // language change while ModelBkIo is null, the list is emptied and polling goes
                // idle.
                if (ModelBkIo != _model || (_model == null && _bkgndIoElementList.Count != 0))
                {
                    _model = ModelBkIo;
                    // Clearing first means that a null model, a device type with no branch below,
                    // or a tab mode with no branch for that type (ConfigTab never has one) leaves
                    // the list empty, and polling then idles.
                    _bkgndIoElementList.Clear();

                    if (_model != null)
                    {
                        // Each device type below adds its operations in the order they will be
                        // polled. Every element pairs an operation with the localized label that
                        // later appears in UpdateInfo.
                        if (_model.Typ == MirevelDeviceTyp.TypAtsv4)
                        {
                            if (_tabMode == BkgndIoMode.MonTab)
                            {
                                // For this type on the monitoring tab, nine elements are added, so
                                // the index cycles 0 through 8 and then returns to 0.
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshTamper, Application.Current.FindResource("monRefreshEnclosure").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshPower, Application.Current.FindResource("monRefreshPower").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshNets, Application.Current.FindResource("monRefreshNets").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshBalance, Application.Current.FindResource("monRefreshBalance").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshShl, Application.Current.FindResource("monRefreshLoops").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshSensors, Application.Current.FindResource("monRefreshSensors").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshOuts, Application.Current.FindResource("monRefreshRele").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshTemp, Application.Current.FindResource("monRefreshTempInt").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshExDs18, Application.Current.FindResource("monRefreshTemp").ToString()));
                            }
                            else if (_tabMode == BkgndIoMode.PartiteTab)
                            {
                                // The partition tab polls a shorter set that starts with
                                // RefreshRcd, which appears only in partition-tab lists.
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshRcd, Application.Current.FindResource("monRefreshGuard").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshShl, Application.Current.FindResource("monRefreshLoops").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshSensors, Application.Current.FindResource("monRefreshSensors").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshOuts, Application.Current.FindResource("monRefreshRele").ToString()));
                            }
                        }
                        else if (_model.Typ == MirevelDeviceTyp.TypAvers)
                        {
                            // Same monitoring set as the previous type, minus RefreshSensors:
                            // eight elements.
                            if (_tabMode == BkgndIoMode.MonTab)
                            {
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshTamper, Application.Current.FindResource("monRefreshEnclosure").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshPower, Application.Current.FindResource("monRefreshPower").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshNets, Application.Current.FindResource("monRefreshNets").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshBalance, Application.Current.FindResource("monRefreshBalance").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshShl, Application.Current.FindResource("monRefreshLoops").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshOuts, Application.Current.FindResource("monRefreshRele").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshTemp, Application.Current.FindResource("monRefreshTempInt").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshExDs18, Application.Current.FindResource("monRefreshTemp").ToString()));
                            }
                            else if (_tabMode == BkgndIoMode.PartiteTab)
                            {
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshRcd, Application.Current.FindResource("monRefreshGuard").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshShl, Application.Current.FindResource("monRefreshLoops").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshOuts, Application.Current.FindResource("monRefreshRele").ToString()));
                            }
                        }
                        else if (_model.Typ == MirevelDeviceTyp.TypAtsv5)
                        {
                            if (_tabMode == BkgndIoMode.MonTab)
                            {
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshTamper, Application.Current.FindResource("monRefreshEnclosure").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshPower, Application.Current.FindResource("monRefreshPower").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshNets, Application.Current.FindResource("monRefreshNets").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshBalance, Application.Current.FindResource("monRefreshBalance").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshShl, Application.Current.FindResource("monRefreshLoops").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshOuts, Application.Current.FindResource("monRefreshRele").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshTemp, Application.Current.FindResource("monRefreshTempInt").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshExDs18, Application.Current.FindResource("monRefreshTemp").ToString()));
                            }
                            else if (_tabMode == BkgndIoMode.PartiteTab)
                            {
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshRcd, Application.Current.FindResource("monRefreshGuard").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshShl, Application.Current.FindResource("monRefreshLoops").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshOuts, Application.Current.FindResource("monRefreshRele").ToString()));
                            }
                        }
                        else if (_model.Typ == MirevelDeviceTyp.TypVetraS)
                        {
                            // This type has no loop or output operations. Its monitoring list ends
                            // with RefreshSensors, and its partition list has only two elements.
                            if (_tabMode == BkgndIoMode.MonTab)
                            {
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshTamper, Application.Current.FindResource("monRefreshEnclosure").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshPower, Application.Current.FindResource("monRefreshPower").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshNets, Application.Current.FindResource("monRefreshNets").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshBalance, Application.Current.FindResource("monRefreshBalance").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshSensors, Application.Current.FindResource("monRefreshSensors").ToString()));
                            }
                            else if (_tabMode == BkgndIoMode.PartiteTab)
                            {
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshRcd, Application.Current.FindResource("monRefreshGuard").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshSensors, Application.Current.FindResource("monRefreshSensors").ToString()));
                            }
                        }
                        else if (_model.Typ == MirevelDeviceTyp.TypAA)
                        {
                            if (_tabMode == BkgndIoMode.MonTab)
                            {
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshTamper, Application.Current.FindResource("monRefreshEnclosure").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshPower, Application.Current.FindResource("monRefreshPower").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshNets, Application.Current.FindResource("monRefreshNets").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshBalance, Application.Current.FindResource("monRefreshBalance").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshShl, Application.Current.FindResource("monRefreshLoops").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshOuts, Application.Current.FindResource("monRefreshRele").ToString()));
                            }
                            else if (_tabMode == BkgndIoMode.PartiteTab)
                            {
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshRcd, Application.Current.FindResource("monRefreshGuard").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshShl, Application.Current.FindResource("monRefreshLoops").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshOuts, Application.Current.FindResource("monRefreshRele").ToString()));
                            }
                        }
                        else if (_model.Typ == MirevelDeviceTyp.TypAtsv5rs)
                        {
                            if (_tabMode == BkgndIoMode.MonTab)
                            {
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshTamper, Application.Current.FindResource("monRefreshEnclosure").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshPower, Application.Current.FindResource("monRefreshPower").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshNets, Application.Current.FindResource("monRefreshNets").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshBalance, Application.Current.FindResource("monRefreshBalance").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshShl, Application.Current.FindResource("monRefreshLoops").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshSensors, Application.Current.FindResource("monRefreshSensors").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshOuts, Application.Current.FindResource("monRefreshRele").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshTemp, Application.Current.FindResource("monRefreshTempInt").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshExDs18, Application.Current.FindResource("monRefreshTemp").ToString()));
                            }
                            else if (_tabMode == BkgndIoMode.PartiteTab)
                            {
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshRcd, Application.Current.FindResource("monRefreshGuard").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshShl, Application.Current.FindResource("monRefreshLoops").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshSensors, Application.Current.FindResource("monRefreshSensors").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshOuts, Application.Current.FindResource("monRefreshRele").ToString()));
                            }
                        }
                        else if (_model.Typ == MirevelDeviceTyp.TypTornadoV || _model.Typ == MirevelDeviceTyp.TypTornadoV10 || _model.Typ == MirevelDeviceTyp.TypTornadoV3 || _model.Typ == MirevelDeviceTyp.TypTornado3 || _model.Typ == MirevelDeviceTyp.TypTornado || _model.Typ == MirevelDeviceTyp.TypTornadoV2 || _model.Typ == MirevelDeviceTyp.TypTornadoMini1 || _model.Typ == MirevelDeviceTyp.TypTornadoMini1G || _model.Typ == MirevelDeviceTyp.TypTornadoMini2 || _model.Typ == MirevelDeviceTyp.TypVanadR || _model.Typ == MirevelDeviceTyp.TypTornadoMiniL || _model.Typ == MirevelDeviceTyp.TypVezuviy || (int)_model.Typ == 0x010066 || (int)_model.Typ == 0x020066 || _model.Typ == MirevelDeviceTyp.TypSirius)
                        {
                            if (_tabMode == BkgndIoMode.MonTab)
                            {
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshTamper, Application.Current.FindResource("monRefreshEnclosure").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshPower, Application.Current.FindResource("monRefreshPower").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshNets, Application.Current.FindResource("monRefreshNets").ToString()));
                                // Balance is polled only when the configuration has a BlockSti
                                // that reports IsSelfNumberSupported. Without it, the list goes
                                // straight from Nets to loops.
                                if (_model.Config.BlockSti != null && _model.Config.BlockSti.IsSelfNumberSupported)
                                {
                                    _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshBalance, Application.Current.FindResource("monRefreshBalance").ToString()));
                                }
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshShl, Application.Current.FindResource("monRefreshLoops").ToString()));
                                // Within this group, only TornadoMiniL polls sensors, placed
                                // between loops and outputs.
                                if (_model.Typ == MirevelDeviceTyp.TypTornadoMiniL)
                                {
                                    _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshSensors, Application.Current.FindResource("monRefreshSensors").ToString()));
                                }
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshOuts, Application.Current.FindResource("monRefreshRele").ToString()));
                                // External temperature is polled only when the configuration
                                // includes a Dallas block. For example, a device with neither
                                // BlockSti support nor a Dallas block gets four elements: tamper,
                                // power, nets, loops and then outputs.
                                if (_model.Config.BlockDallas != null)
                                {
                                    _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshExDs18, Application.Current.FindResource("monRefreshTemp").ToString()));
                                }
                            }
                        }
                        else if (_model.Typ == MirevelDeviceTyp.TypBolidTornado45)
                        {
                            // This type has no Nets operation. Its five monitoring elements go
                            // from power straight to loops.
                            if (_tabMode == BkgndIoMode.MonTab)
                            {
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshTamper, Application.Current.FindResource("monRefreshEnclosure").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshPower, Application.Current.FindResource("monRefreshPower").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshShl, Application.Current.FindResource("monRefreshLoops").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshSensors, Application.Current.FindResource("monRefreshSensors").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshOuts, Application.Current.FindResource("monRefreshRele").ToString()));
                            }
                        }
                        else if (_model.Typ == MirevelDeviceTyp.TypMirazhGsmM4 || _model.Typ == MirevelDeviceTyp.TypMirazhGsmM8 || (int)_model.Typ == 0x81 || _model.Typ == MirevelDeviceTyp.TypMirazhGsmA4 || _model.Typ == MirevelDeviceTyp.TypMirazhGsmA8 || _model.Typ == MirevelDeviceTyp.TypMirazhGsmL || _model.Typ == MirevelDeviceTyp.TypMirazhGsmT || _model.Typ == MirevelDeviceTyp.TypMirazhGsmM4v || _model.Typ == MirevelDeviceTyp.TypMirazhGsmM8v)
                        {
                            if (_tabMode == BkgndIoMode.MonTab)
                            {
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshTamper, Application.Current.FindResource("monRefreshEnclosure").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshPower, Application.Current.FindResource("monRefreshPower").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshNets, Application.Current.FindResource("monRefreshNets").ToString()));
                                // Same conditional balance rule as the group above: the element is
                                // added only when BlockSti exists and reports
                                // IsSelfNumberSupported.
                                if (_model.Config.BlockSti != null && _model.Config.BlockSti.IsSelfNumberSupported)
                                {
                                    _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshBalance, Application.Current.FindResource("monRefreshBalance").ToString()));
                                }
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshShl, Application.Current.FindResource("monRefreshLoops").ToString()));
                                // The block is cast to DeviceBlockBase to read
                                // IsSupportedByFirmware. Sensors are polled only when that block
                                // exists and the firmware reports support for it.
                                if (_model.Config.BlockDvn != null && ((DeviceBlockBase)_model.Config.BlockDvn).IsSupportedByFirmware)
                                {
                                    _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshSensors, Application.Current.FindResource("monRefreshSensors").ToString()));
                                }
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshOuts, Application.Current.FindResource("monRefreshRele").ToString()));
                            }
                        }
                        else if (_model.Typ == MirevelDeviceTyp.TypVetraM || _model.Typ == MirevelDeviceTyp.TypVetraL)
                        {
                            if (_tabMode == BkgndIoMode.MonTab)
                            {
                                // This type has no tamper operation. Its list starts with power.
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshPower, Application.Current.FindResource("monRefreshPower").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshNets, Application.Current.FindResource("monRefreshNets").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshSensors, Application.Current.FindResource("monRefreshSensors").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshOuts, Application.Current.FindResource("monRefreshRele").ToString()));
                            }
                        }
                        else if (_model.Typ == MirevelDeviceTyp.TypModemGsm)
                        {
                            if (_tabMode == BkgndIoMode.MonTab)
                            {
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshPower, Application.Current.FindResource("monRefreshPower").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshNets, Application.Current.FindResource("monRefreshNets").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshShl, Application.Current.FindResource("monRefreshLoops").ToString()));
                            }
                        }
                        else if (_model.Typ == MirevelDeviceTyp.TypAtsv5Lite)
                        {
                            if (_tabMode == BkgndIoMode.MonTab)
                            {
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshTamper, Application.Current.FindResource("monRefreshEnclosure").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshPower, Application.Current.FindResource("monRefreshPower").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshNets, Application.Current.FindResource("monRefreshNets").ToString()));
                            }
                        }
                        else if (_model.Typ == MirevelDeviceTyp.TypAntaresE || _model.Typ == MirevelDeviceTyp.TypAntaresH || (int)_model.Typ == 0x82 || _model.Typ == MirevelDeviceTyp.TypAntaresG)
                        {
                            if (_tabMode == BkgndIoMode.MonTab)
                            {
                                // These types poll only Nets. With a single element, the index
                                // stays at 0 and the same operation repeats.
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshNets, Application.Current.FindResource("monRefreshNets").ToString()));
                            }
                        }
                        else if (_model.Typ == MirevelDeviceTyp.TypAntaresM || _model.Typ == MirevelDeviceTyp.TypAntaresS)
                        {
                            if (_tabMode == BkgndIoMode.MonTab)
                            {
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshTamper, Application.Current.FindResource("monRefreshEnclosure").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshPower, Application.Current.FindResource("monRefreshPower").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshNets, Application.Current.FindResource("monRefreshNets").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshShl, Application.Current.FindResource("monRefreshLoops").ToString()));
                            }
                        }
                        else if (_model.Typ == MirevelDeviceTyp.TypVts4 || _model.Typ == MirevelDeviceTyp.TypVts2 || (int)_model.Typ == 0x0100007A)
                        {
                            // The raw integer code in the condition is matched alongside the two
                            // named types.
                            if (_tabMode == BkgndIoMode.MonTab)
                            {
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshTamper, Application.Current.FindResource("monRefreshEnclosure").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshShl, Application.Current.FindResource("monRefreshLoops").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshOuts, Application.Current.FindResource("monRefreshRele").ToString()));
                            }
                        }
                        else if (_model.Typ == MirevelDeviceTyp.TypVts8 || _model.Typ == MirevelDeviceTyp.TypVts4v)
                        {
                            if (_tabMode == BkgndIoMode.MonTab)
                            {
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshTamper, Application.Current.FindResource("monRefreshEnclosure").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshSensors, Application.Current.FindResource("monRefreshSensors").ToString()));
                            }
                        }
                        else if (_model.Typ == MirevelDeviceTyp.TypProtectorA)
                        {
                            if (_tabMode == BkgndIoMode.MonTab)
                            {
                                // This type polls only sensors. Its bus address is forced to 0
                                // when the operation is started below.
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshSensors, Application.Current.FindResource("monRefreshSensors").ToString()));
                            }
                        }
                        else if (_model.Typ == MirevelDeviceTyp.TypVggs || _model.Typ == MirevelDeviceTyp.TypMps || _model.Typ == MirevelDeviceTyp.TypMsz)
                        {
                            if (_tabMode == BkgndIoMode.MonTab)
                            {
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshTamper, Application.Current.FindResource("monRefreshEnclosure").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshPower, Application.Current.FindResource("monRefreshPower").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshNets, Application.Current.FindResource("monRefreshNets").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshBalance, Application.Current.FindResource("monRefreshBalance").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshShl, Application.Current.FindResource("monRefreshLoops").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshSensors, Application.Current.FindResource("monRefreshSensors").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshOuts, Application.Current.FindResource("monRefreshRele").ToString()));
                                // Only Mps gets the internal temperature element, inserted before
                                // the final diagnostic read.
                                if (_model.Typ == MirevelDeviceTyp.TypMps)
                                {
                                    _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshTemp, Application.Current.FindResource("monRefreshTempInt").ToString()));
                                }
                                // The last element runs ReadTelemExDiag but shows the label from
                                // the monRefreshTemp resource in UpdateInfo.
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.ReadTelemExDiag, Application.Current.FindResource("monRefreshTemp").ToString()));
                            }
                            else if (_tabMode == BkgndIoMode.PartiteTab)
                            {
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshRcd, Application.Current.FindResource("monRefreshGuard").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshShl, Application.Current.FindResource("monRefreshLoops").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshSensors, Application.Current.FindResource("monRefreshSensors").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshOuts, Application.Current.FindResource("monRefreshRele").ToString()));
                            }
                        }
                        else if (_model.Typ == MirevelDeviceTyp.TypA5)
                        {
                            if (_tabMode == BkgndIoMode.MonTab)
                            {
                                // RefreshZe is paired with the loops label, so status lines for
                                // this type show the loops text for that operation.
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshZe, Application.Current.FindResource("monRefreshLoops").ToString()));
                                _bkgndIoElementList.Add(new MirevelBkgndIoElement(DeviceBaseOperation.RefreshOuts, Application.Current.FindResource("monRefreshRele").ToString()));
                            }
                        }
                    }

                    // Resetting after every rebuild keeps the index within the new list, which may
                    // be shorter than the old one. It also makes the next tick start the first
                    // element immediately.
                    _elementRefreshCycle = 0;
                    _stateRefreshCycle = 0;
                }
            }

            // An empty list makes the tick a no-op. This covers ConfigTab, unmatched device types
            // and a null model.
            if (_bkgndIoElementList.Count != 0)
            {
                if (_stateRefreshCycle == 0)
                {
                    // Operations are sent through the model's DeviceSti when one is set, and
                    // through the device model itself otherwise. The target model and address are
                    // reassigned before every operation, so a rebuilt list takes effect at once.
                    _windowRefreshCycle.Model = _model.DeviceSti != null ? _model.DeviceSti : _model;
                    if (_model.Typ == MirevelDeviceTyp.TypProtectorA)
                    {
                        // ProtectorA is always addressed as 0 on the bus; every other type uses
                        // its own Addr.
                        _windowRefreshCycle.Rs485Adr = 0;
                    }
                    else
                    {
                        _windowRefreshCycle.Rs485Adr = _model.Addr;
                    }

                    // The operation starts only when there is a target model. Otherwise the state
                    // stays 0 and the next tick tries again.
                    if (_windowRefreshCycle.Model != null)
                    {
                        _windowRefreshCycle.Oper = _bkgndIoElementList[_elementRefreshCycle].Oper;
                        _windowRefreshCycle.StartThread();
                        // State 1 means an operation thread is running. Until it ends, the list is
                        // not rebuilt and the index does not move.
                        _stateRefreshCycle = 1;
                    }
                }
                else if (_stateRefreshCycle == 1)
                {
                    // A null ThreadBase is taken as the sign that the window's thread has
                    // finished. While it is non-null, the tick just waits without changing
                    // anything.
                    if (_windowRefreshCycle.ThreadBase == null)
                    {
                        // UpdateInfo is rebuilt from scratch on every finished operation. On
                        // success it reads timestamp, " OK (", label, ")". On failure it reads
                        // timestamp, status, optionally "; " plus result, then the label in
                        // parentheses.
                        UpdateInfo = Time.NowToStr(TimeStampFormat.Date2);
                        if (_windowRefreshCycle.AllComplete)
                        {
                            UpdateInfo += " " + "OK" + " (" + _bkgndIoElementList[_elementRefreshCycle].StrOper + ")";
                            // After success the state returns to 0, so the next element starts on
                            // the very next tick, about 100 ms later.
                            _stateRefreshCycle = 0;
                        }
                        else
                        {
                            UpdateInfo += " " + _windowRefreshCycle.Status;
                            if (_windowRefreshCycle.Result.Length > 0) UpdateInfo += "; " + _windowRefreshCycle.Result;
                            UpdateInfo += " (" + _bkgndIoElementList[_elementRefreshCycle].StrOper + ")";
                            // After failure the state moves into the pause range starting at 2,
                            // which delays the next operation.
                            _stateRefreshCycle = 2;
                        }

                        // The event is raised after UpdateInfo is written and before the index
                        // advances, so it always reports the element that was just run, whether it
                        // succeeded or failed.
                        RaiseEventCallbackUpdateStatistics(_bkgndIoElementList[_elementRefreshCycle].Oper);
                        _elementRefreshCycle++;
                        // Wraps the index to the start. With three elements, for example, index 2
                        // becomes 3 and is reset to 0, so polling repeats the list indefinitely.
                        if (_elementRefreshCycle >= _bkgndIoElementList.Count) _elementRefreshCycle = 0;
                    }
                }
                else
                {
                    // Pause states count up one per tick. Starting from 2, it takes 29 ticks to
                    // pass 30 and reset to 0, so a failure is followed by roughly 2.9 s at the
                    // nominal 100 ms interval before the next element starts. The list may also be
                    // rebuilt during this pause.
                    _stateRefreshCycle++;
                    if (_stateRefreshCycle > 30) _stateRefreshCycle = 0;
                }
            }
        }
    }

    /// <summary>Режим работы.</summary>
    public enum BkgndIoMode 
    {
        /// <summary>Вкладка Мониторинг.</summary>
        MonTab,

        /// <summary>Вкладка Разделы.</summary>
        PartiteTab,

        /// <summary>Вкладка Конфигурация.</summary>
        ConfigTab
    }
    }
