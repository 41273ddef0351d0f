/*
 * Shows live monitoring panels for one device model. Assigning Model runs SetModel, which uses the
 * device type, its BlockDvn protocol and the config blocks that exist to decide which expander
 * panels are visible, and gives the model to each visible child control. A MirevelBkgndIo owned by
 * the control runs refresh cycles between BkgndIoStart and BkgndIoStop. Each finished operation
 * comes back through _bkgndIo_CallbackUpdateStatistics, which feeds only the visible panels tied
 * to that operation. Loaded starts the cycle and Unloaded stops it, and unless mirevel.ini is
 * present a 60-second timer pauses the cycle and asks the user before restarting.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace SolteRex
{
    /// <summary>
    /// Interaction logic for MonitorPro.Control.xaml
    /// </summary>
    public partial class MonitorProControl
    {
        // ********************************************************************
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register
            (
                "Model",
                typeof(MirevelDeviceModel),
                typeof(MonitorProControl),
                new PropertyMetadata(OnModelPropertyChanged)
            );

        /// <summary>
        /// Backed by the dependency property so XAML can set it. WPF calls OnModelPropertyChanged
        /// only when the new value differs from the old one, so assigning the same instance again
        /// does not re-run SetModel.
        /// </summary>
        public MirevelDeviceModel Model
        {
            get { return (MirevelDeviceModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        // ********************************************************************
        private MirevelBkgndIo _bkgndIo;
        /// <summary>
        /// Read-only access to the IO object built in the constructor; with no setter, the same
        /// instance serves the control for its whole life.
        /// </summary>
        public MirevelBkgndIo BkgndIo
        {
            get { return _bkgndIo; }
        }

        // ********************************************************************
        public string UpdateInfo
        {
            get
            {
                // With no IO the text is empty. Otherwise it is the localized prefix from
                // application resources, then ": ", then the IO's UpdateInfo. FindResource throws
                // when the key is missing from the resources.
                if (_bkgndIo != null)
                {
                    return Application.Current.FindResource("monTimeAndResult").ToString() + ": " +
                        _bkgndIo.UpdateInfo;
                }
                else
                {
                    return "";
                }
            }
        }

        // ********************************************************************
        // ********************************************************************
        public bool IsOnPkpLevel { get; set; }

        static MonitorProControl()
        {
        }

        public MonitorProControl()
        {
            // SetModel dereferences _bkgndIo on its first line, so the IO must exist before
            // InitializeComponent can apply any Model value.
            _bkgndIo = new MirevelBkgndIo(BkgndIoMode.MonTab);
            this._timerRefreshTimeout = null;
            // IsOnPkpLevel is read only in SetModel, so it must be set before Model is assigned if
            // the nets panel decision is to use it.
            IsOnPkpLevel = false;
            InitializeComponent();
        }
        // ********************************************************************
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void OnModelPropertyChanged(
            DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue is null when Model is cleared; SetModel then only clears the IO's model.
            MirevelDeviceModel model = (MirevelDeviceModel)e.NewValue;
            ((MonitorProControl)sender).SetModel(model);
        }

        // ********************************************************************
        private void SetModel(MirevelDeviceModel model)
        {
            // The IO receives the model even when it is null. In that case everything below is
            // skipped, and each expander keeps the visibility left by the previous model.
            _bkgndIo.ModelBkIo = model;
            if (model != null)
            {
                // Each block below is a type list that excludes or includes panels. For example, a
                // KSD1 model collapses the common, power and loop panels but shows the nets panel
                // unless IsOnPkpLevel is set. Visibility set here is also the gate the statistics
                // callback checks, so a collapsed panel gets no refreshes.
                if (model.Typ != MirevelDeviceTyp.KSD
                    && model.Typ != MirevelDeviceTyp.KSD1
                    && model.Typ != MirevelDeviceTyp.SI30M
                    && model.Typ != MirevelDeviceTyp.KMB
                    && model.Typ != MirevelDeviceTyp.SKP1
                    && model.Typ != MirevelDeviceTyp.WUS
                    && model.Typ != MirevelDeviceTyp.WUZ
                    && model.Typ != MirevelDeviceTyp.RVE)
                {
                    this.PART_monitorCommonControl.Model = model;
                    this.PART_expanderCommon.Visibility = Visibility.Visible;
                }
                else
                {
                    this.PART_expanderCommon.Visibility = Visibility.Collapsed;
                }

                if (model.Typ != MirevelDeviceTyp.KSD1
                    && model.Typ != MirevelDeviceTyp.SI30M
                    && model.Typ != MirevelDeviceTyp.KMB
                    && model.Typ != MirevelDeviceTyp.SKP1
                    && model.Typ != MirevelDeviceTyp.KII
                    && model.Typ != MirevelDeviceTyp.UR1
                    && model.Typ != MirevelDeviceTyp.ZeuStk4
                    && model.Typ != MirevelDeviceTyp.KRL
                    && model.Typ != MirevelDeviceTyp.KRL2
                    && model.Typ != MirevelDeviceTyp.WUS
                    && model.Typ != MirevelDeviceTyp.TK4)
                {
                    this.PART_monitorPowerControl.Model = model;
                    this.PART_expanderPower.Visibility = Visibility.Visible;
                }
                else
                {
                    this.PART_expanderPower.Visibility = Visibility.Collapsed;
                }

                // IsOnPkpLevel collapses the nets panel whatever the device type.
                if (!IsOnPkpLevel
                    && model.Typ != MirevelDeviceTyp.KBB
                    && model.Typ != MirevelDeviceTyp.A5Plus
                    && model.Typ != MirevelDeviceTyp.A5PLUS_PR
                    && model.Typ != MirevelDeviceTyp.KRK_Rf)
                {
                    this.PART_monitorNetsControl.Model = model;
                    this.PART_expanderNets.Visibility = Visibility.Visible;
                }
                else
                {
                    this.PART_expanderNets.Visibility = Visibility.Collapsed;
                }

                if (model.Typ != MirevelDeviceTyp.Indicator
                    && model.Typ != MirevelDeviceTyp.PENTA
                    && model.Typ != MirevelDeviceTyp.KSD1
                    && model.Typ != MirevelDeviceTyp.SI30M
                    && model.Typ != MirevelDeviceTyp.KMB
                    && model.Typ != MirevelDeviceTyp.SKP1
                    && model.Typ != MirevelDeviceTyp.KRL
                    && model.Typ != MirevelDeviceTyp.KRL2
                    && model.Typ != MirevelDeviceTyp.WUS
                    && model.Typ != MirevelDeviceTyp.WUZ
                    && model.Typ != MirevelDeviceTyp.RVE)
                {
                    this.PART_monitorShlControl.Model = model;
                    this.PART_expanderShls.Visibility = Visibility.Visible;
                }
                else
                {
                    this.PART_expanderShls.Visibility = Visibility.Collapsed;
                }

                // The SKP12 loop panel is for KII2 and KII_M whose BlockDvn protocol is SKP12. The
                // flag is set before the model, so the child already has it when the model
                // arrives.
                if ((model.Typ == MirevelDeviceTyp.KII2 || model.Typ == MirevelDeviceTyp.KII_M) &&
                    model.Config.BlockDvn.Proto == MirevelProto.SKP12)
                {
                    this.PART_monitorShlSKP12Control.IsForExtensionDevice = true;
                    this.PART_monitorShlSKP12Control.Model = model;
                    this.PART_expanderShlsSKP12.Visibility = Visibility.Visible;
                }
                else
                {
                    this.PART_expanderShlsSKP12.Visibility = Visibility.Collapsed;
                }

                // && binds tighter than ||, so KII2 qualifies only with protocol SKP13, and KII_M
                // and ZAP only with SKP19. The other listed types qualify whatever their protocol.
                if (model.Typ == MirevelDeviceTyp.KAD02 || model.Typ == MirevelDeviceTyp.Indicator
                    || model.Typ == MirevelDeviceTyp.KAC || model.Typ == MirevelDeviceTyp.KPN11
                    || model.Typ == MirevelDeviceTyp.EnergyRf || model.Typ == MirevelDeviceTyp.KRK_Rf
                    || model.Typ == MirevelDeviceTyp.KRK_RS || model.Typ == MirevelDeviceTyp.MirevelStk
                    || model.Typ == MirevelDeviceTyp.WUZ || model.Typ == MirevelDeviceTyp.RVE
                    || model.Typ == MirevelDeviceTyp.KAD01 || model.Typ == MirevelDeviceTyp.KAD
                    || model.Typ == MirevelDeviceTyp.BD || model.Typ == MirevelDeviceTyp.Si1
                    || model.Typ == MirevelDeviceTyp.KRL || model.Typ == MirevelDeviceTyp.KRL2
                    || model.Typ == MirevelDeviceTyp.KII2 && model.Config.BlockDvn.Proto == MirevelProto.SKP13
                    || model.Typ == MirevelDeviceTyp.WUS || model.Typ == MirevelDeviceTyp.KVC
                    || model.Typ == MirevelDeviceTyp.KII_M && model.Config.BlockDvn.Proto == MirevelProto.SKP19
                    || ((model.Typ == MirevelDeviceTyp.ZAP)
                        && model.Config.BlockDvn.Proto == MirevelProto.SKP19))
                {
                    // false marks this as the initial binding, so no radio statistics or bad-level
                    // counts are recorded.
                    this.SetModelForRadioSensors(model, false);
                    this.PART_expanderTalralia.Visibility = Visibility.Visible;
                }
                else
                {
                    this.PART_expanderTalralia.Visibility = Visibility.Collapsed;
                }

                // This panel depends on config blocks rather than the type: any one of the three
                // outputs blocks being non-null shows it.
                if (model.Config.BlockOutputs != null || model.Config.BlockOutputs2 != null ||
                    model.Config.BlockOutputs2Remote != null)
                {
                    this.PART_monitorOutputsControl.Model = model;
                    this.PART_expanderOuts.Visibility = Visibility.Visible;
                }
                else
                {
                    this.PART_expanderOuts.Visibility = Visibility.Collapsed;
                }

                if ((model.Typ == MirevelDeviceTyp.KII2 || model.Typ == MirevelDeviceTyp.KII_M) &&
                    model.Config.BlockDvn.Proto == MirevelProto.SKP12)
                {
                    this.PART_monitorOutputsSKP12Control.IsForExtensionDevice = true;
                    this.PART_monitorOutputsSKP12Control.Model = model;
                    this.PART_expanderOutsSKP12.Visibility = Visibility.Visible;
                }
                else
                {
                    this.PART_expanderOutsSKP12.Visibility = Visibility.Collapsed;
                }

                if (model.Config.BlockDallas != null)
                {
                    this.PART_monitorTempControl.Model = model;
                    this.PART_expanderTemp.Visibility = Visibility.Visible;
                }
                else
                {
                    this.PART_expanderTemp.Visibility = Visibility.Collapsed;
                }
                // Clearing DataContext first makes the change to this a real value change, so the
                // label's bindings read UpdateInfo again. Setting this while DataContext already
                // holds this would not refresh them.
                this.PART_labelUpdateInfo.DataContext = null;
                this.PART_labelUpdateInfo.DataContext = this;
            }
        }

        // ********************************************************************
        private void SetModelForRadioSensors(MirevelDeviceModel model, bool isUpdatedFromThread)
        {
            // For WUS, the radio panel and its statistics use the DeviceSti model instead of the
            // device itself.
            MirevelDeviceModel tmpModel = model;
            if (model.Typ == MirevelDeviceTyp.WUS)
            {
                tmpModel = model.DeviceSti;
            }
            // Statistics and bad-level counting run only for background refreshes
            // (isUpdatedFromThread) that carry at least one radio device; the initial call from
            // SetModel and an empty or null BlockTalralia only rebind the panel.
            if (isUpdatedFromThread && tmpModel.Diag.BlockTalralia != null && 
                tmpModel.Diag.BlockTalralia.Count > 0)
            {
                if (tmpModel.RadioStatIsEnabled)
                {
                    RadioStatisticSample rsSample = new RadioStatisticSample();
                    rsSample.SensorValid = tmpModel.GetDiagRadioSensorsCount();
                    // A sample holds at most 66 sensors. For example, 70 reported sensors are
                    // recorded as absolute indices 0 through 65, and the rest are dropped from
                    // this sample.
                    if (rsSample.SensorValid > 66)
                    {
                        rsSample.SensorValid = 66;
                    }
                    for (int i = 0; i < rsSample.SensorValid; ++i)
                    {
                        MirevelDiagTalraliaDevice dev = tmpModel.GetRadioSensorDiagAbsolute(i);
                        rsSample.StatisticAdrLog[i] = dev.AdrLog;
                        rsSample.StatisticRssi[i] = dev.Rssi;
                    }
                    tmpModel.RadioStatSampleInsert(rsSample);
                }

                // Bad RSSI counting runs only when the RssiGraphEnable setting equals the literal
                // shown. Each refresh in which IsRssiBad holds adds one to that device's counter,
                // and nothing here resets it, so counts build up across cycles.
                if (Program.Config.RssiGraphEnable == "Да")
                {
                    for (int i = 0; i < tmpModel.Diag.BlockTalralia.Count; ++i)
                    {
                        if (tmpModel.Config.BlockDvn.IsRssiBad(tmpModel.Diag.BlockTalralia.Devs[i].Rssi))
                        {
                            tmpModel.Diag.BlockTalralia.Devs[i].BadLevelCounter++;
                        }
                    }
                }
            }
            // The panel is rebound on every call, including calls where statistics were skipped.
            this.PART_monitorTalraliaControl.Model = tmpModel;
        }

        // ********************************************************************
        private void _bkgndIo_CallbackUpdateStatistics(DeviceBaseOperation oper)
        {
            // Events that arrive after Model was cleared are ignored, including the label refresh.
            if (this.Model != null)
            {
                // Each operation maps to the panels whose data it changes, and only panels
                // SetModel made visible are fed. Operations not listed here only refresh the
                // update label.
                switch (oper)
                {
                    case DeviceBaseOperation.RefreshTamper:
                        if (this.PART_expanderCommon.Visibility == Visibility.Visible)
                        {
                            this.PART_monitorCommonControl.Model = this.Model;
                        }
                        break;

                    case DeviceBaseOperation.RefreshPower:
                        if (this.PART_expanderPower.Visibility == Visibility.Visible)
                        {
                            this.PART_monitorPowerControl.Model = this.Model;
                        }
                        break;

                    // Nets and balance refreshes both feed the nets panel.
                    case DeviceBaseOperation.RefreshNets:
                    case DeviceBaseOperation.RefreshBalance:
                        if (this.PART_expanderNets.Visibility == Visibility.Visible)
                        {
                            this.PART_monitorNetsControl.Model = this.Model;
                        }
                        break;

                    case DeviceBaseOperation.RefreshShl:
                        if (this.PART_expanderShls.Visibility == Visibility.Visible)
                        {
                            this.PART_monitorShlControl.Model = this.Model;
                        }
                        if (this.PART_expanderShlsSKP12.Visibility == Visibility.Visible)
                        {
                            this.PART_monitorShlSKP12Control.Model = this.Model;
                        }
                        break;

                    // RefreshZe feeds both the loop panel and the common panel.
                    case DeviceBaseOperation.RefreshZe:
                        if (this.PART_expanderShls.Visibility == Visibility.Visible)
                        {
                            this.PART_monitorShlControl.Model = this.Model;
                        }
                        if (this.PART_expanderCommon.Visibility == Visibility.Visible)
                        {
                            this.PART_monitorCommonControl.Model = this.Model;
                        }
                        break;

                    // Sensor refreshes pass true, so SetModelForRadioSensors records statistics
                    // and bad-level counts. They also feed both SKP12 panels.
                    case DeviceBaseOperation.RefreshSensors:
                        if (this.PART_expanderTalralia.Visibility == Visibility.Visible)
                        {
                            this.SetModelForRadioSensors(this.Model, true);
                        }
                        if (this.PART_expanderShlsSKP12.Visibility == Visibility.Visible)
                        {
                            this.PART_monitorShlSKP12Control.Model = this.Model;
                        }
                        if (this.PART_expanderOutsSKP12.Visibility == Visibility.Visible)
                        {
                            this.PART_monitorOutputsSKP12Control.Model = this.Model;
                        }
                        break;

                    case DeviceBaseOperation.RefreshOuts:
                        if (this.PART_expanderOuts.Visibility == Visibility.Visible)
                        {
                            this.PART_monitorOutputsControl.Model = this.Model;
                        }
                        if (this.PART_expanderOutsSKP12.Visibility == Visibility.Visible)
                        {
                            this.PART_monitorOutputsSKP12Control.Model = this.Model;
                        }
                        break;

                    // These three operations all feed the temperature panel.
                    case DeviceBaseOperation.RefreshExDs18:
                    case DeviceBaseOperation.RefreshTemp:
                    case DeviceBaseOperation.ReadTelemExDiag:
                        if (this.PART_expanderTemp.Visibility == Visibility.Visible)
                        {
                            this.PART_monitorTempControl.Model = this.Model;
                        }
                        break;
                }
                this.PART_labelUpdateInfo.DataContext = null;
                this.PART_labelUpdateInfo.DataContext = this;
            }
        }

        // ********************************************************************
        public void BkgndIoStart()
        {
            // Subscribing only while no cycle runs stops repeated starts from attaching the
            // handler twice. The unsubscribe in BkgndIoStop matches by target and method, so a new
            // delegate instance removes it.
            if (!this._bkgndIo.IsRefreshInProgress)
            {
                this._bkgndIo.CallbackUpdateStatistics += 
                    new MirevelBkgndIoHandler(_bkgndIo_CallbackUpdateStatistics);
                this._bkgndIo.RefreshCycleStart();
            }

            // обновление статы: перезапускаем таймаут
            
            this.RefreshTimerStop();
            // When mirevel.ini exists in the program directory, no timeout is armed and
            // monitoring runs without pausing.
            if (!File.Exists(Program.DirName + "\\mirevel.ini"))
            {
                // RefreshTimerStart does nothing while a timer exists, so the stop just before it
                // gives each call a fresh 60-second window.
                this.RefreshTimerStart();
            }
        }

        // ********************************************************************
        public void BkgndIoStop()
        {
            // обновление статы: глушим таймаут при уходе с этой вкладки
            
            this.RefreshTimerStop();
            // The timer is stopped first even when no cycle runs, so a pending timeout cannot fire
            // later. Unsubscribing and stopping only while a cycle runs mirrors the guard in
            // BkgndIoStart.
            if (this._bkgndIo.IsRefreshInProgress)
            {
                this._bkgndIo.CallbackUpdateStatistics -= 
                    new MirevelBkgndIoHandler(_bkgndIo_CallbackUpdateStatistics);
                this._bkgndIo.RefreshCycleStop();
            }
        }

        // ********************************************************************
        // таймер обновления статистики
        private DispatcherTimer _timerRefreshTimeout;
        // ********************************************************************
        private void RefreshTimerStart()
        {
            // A timer is built only when none exists. RefreshTimerStop detaches Tick and drops the
            // reference, so the next start builds a new one.
            if (this._timerRefreshTimeout == null)
            {
                this._timerRefreshTimeout = new DispatcherTimer();
                // TimeSpan arguments are days, hours, minutes, seconds, milliseconds, which gives
                // 60 seconds.
                this._timerRefreshTimeout.Interval = new TimeSpan(0, 0, 0, 60, 0);  // 60
                this._timerRefreshTimeout.Tick += new EventHandler(OnRefreshTimeout);
                this._timerRefreshTimeout.Start();
            }
        }

        // ********************************************************************
        private void RefreshTimerStop()
        {
            if (this._timerRefreshTimeout != null)
            {
                this._timerRefreshTimeout.Stop();
                this._timerRefreshTimeout.Tick -= new EventHandler(OnRefreshTimeout);
                this._timerRefreshTimeout = null;
            }
        }

        // ********************************************************************
        private void OnRefreshTimeout(object sender, EventArgs e)
        {
            // The cycle stops before the message is shown. Only OK restarts it, which also arms a
            // new timeout; any other result leaves monitoring stopped.
            this.BkgndIoStop();
            MessageBoxResult mbr = WindowMessageBox.ShowInformation(
                Application.Current.FindResource("toRefreshMonitor").ToString());
            if (mbr == MessageBoxResult.OK)
            {
                this.BkgndIoStart();
            }
        }

        // ********************************************************************
        // ********************************* EVENTS ***************************
        // ********************************************************************
        private void monitorProControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Monitoring starts on load only if the control is visible at that moment.
            if (this.IsVisible)
            {
                this.BkgndIoStart();
            }
        }

        // ********************************************************************
        private void monitorProControl_Unloaded(object sender, RoutedEventArgs e)
        {
            this.BkgndIoStop();
        }

        // ********************************************************************
        // ********************************************************************
        public void ReleaseViewModelsForLanguageChange()
        {
            if (_bkgndIo != null)
            {
                // This only sets IsRefreshLang on the background IO; no panel is rebound here.
                _bkgndIo.IsRefreshLang = true;
            }
        }
    }
}
