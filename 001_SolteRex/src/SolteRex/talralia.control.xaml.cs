/*
 * Edits a device's radio sensor list and radio module settings as a WPF UserControl whose
 * DataContext is itself. Assigning Model, a dependency property, calls SetModel. SetModel rebuilds
 * the sensor view-model list, picks which settings controls and grid columns are visible for the
 * device type and module protocol, and rebinds the controls. The bound properties raise no change
 * notifications, so every refresh goes through SetModel or a null-then-this DataContext reset.
 * Several setters and the add, delete and routing handlers change the config blocks, set IsDirty
 * and then push the config through SuggestWriteDVNConfig. An optional refresh cycle polls the
 * device on a 100 ms DispatcherTimer state machine, limited by a 60 second timeout timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.IO;

namespace SolteRex
{
    ///////////////////////////////////////////////////////////////////////////
    ///////////////////////////////////////////////////////////////////////////
    ///////////////////////////////////////////////////////////////////////////
    /**
     * @brief Класс UserControl для редактирования списка охранных шлейфов.
     */
    public partial class TalraliaControl : UserControl
    {

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>/brief Событие при изменении свойства</summary>
        ///////////////////////////////////////////////////////////////////////////
        public event TalraliaControlProtoChangedHandler CallbackProtoChanged;

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>/brief Событие при изменении свойства</summary>
        ///////////////////////////////////////////////////////////////////////////
        public event OutControlTacticChangedHandler CallbackTacticChanged;

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>/brief Скрытые столбцы таблицы датчиков и их позиции</summary>
        ///////////////////////////////////////////////////////////////////////////
        private GridViewColumn _gvcHiddenAttrib;
        /// <summary>
        /// Each hidden field holds a column taken out of PART_gridViewTalralia, or null while that
        /// column is shown. Its index field is where the column sits now, or where it goes back in
        /// the current column list. The indexes start at 2..11 in the constructor. SetModel shifts
        /// the index of every later column by one on each removal or reinsertion, so the pairs only
        /// stay correct if they are handled in grid order.
        /// </summary>
        private int _gvcIndexAttrib;
        private GridViewColumn _gvcHiddenTimeLink;
        private int _gvcIndexTimeLink;
        private GridViewColumn _gvcHiddenRouting;
        private int _gvcIndexRouting;
        private GridViewColumn _gvcHiddenText;
        private int _gvcIndexText;
        private GridViewColumn _gvcHiddenRazdel;
        private int _gvcIndexRazdel;
        private GridViewColumn _gvcHiddenState;
        private int _gvcIndexState;
        private GridViewColumn _gvcHiddenMode;
        private int _gvcIndexMode;
        private GridViewColumn _gvcHiddenLevel;
        private int _gvcIndexLevel;
        private GridViewColumn _gvcHiddenTime;
        private int _gvcIndexTime;
        private GridViewColumn _gvcHiddenParams;
        private int _gvcIndexParams;

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>/brief Окно и таймер цикла автоматического обновления</summary>
        ///////////////////////////////////////////////////////////////////////////
        private WindowWriteReadBase _windowRefreshCycle;
        /// <summary>
        /// The cycle window is the one worker reused by every poll, the timer drives
        /// OnTimerRefreshCycle, and _stateRefreshCycle is that handler's current step.
        /// RefrCycleStart sets all three together and RefrCycleStop clears them together, so the
        /// window is non-null exactly while the timer exists.
        /// </summary>
        private DispatcherTimer _timerRefreshCycle;
        private int _stateRefreshCycle;

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>/brief Таймер ожидания автоматического обновления</summary>
        ///////////////////////////////////////////////////////////////////////////
        private DispatcherTimer _timerRefreshTimeout;

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>/brief Таблица модулей для комбобокса</summary>
        ///////////////////////////////////////////////////////////////////////////
        public static ComboBoxConverterTable<byte> ModuleTable;

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>/brief Таблица Сид для комбобокса</summary>
        ///////////////////////////////////////////////////////////////////////////
        public static ComboBoxConverterTable<byte> CidTable;

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>/brief Таблица Литер для комбобокса</summary>
        ///////////////////////////////////////////////////////////////////////////
        public static ComboBoxConverterTable<byte> LiteraTable;

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>/brief Таблица режимов связи для комбобокса</summary>
        ///////////////////////////////////////////////////////////////////////////
        public static ComboBoxConverterTable<ushort> SensorsLinkTimeTable;

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>/brief Таблица оповещения о потере связи для комбобокса</summary>
        ///////////////////////////////////////////////////////////////////////////
        public static ComboBoxConverterTable<byte> NotifyActivityLossTable;

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>/brief Таблица периодов оповещения о потере связи для комбобокса</summary>
        ///////////////////////////////////////////////////////////////////////////
        public static ComboBoxConverterTable<byte> NotifyActivityLossPeriodsTable;

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>/brief Свойство модели</summary>
        ///////////////////////////////////////////////////////////////////////////
        public static DependencyProperty ModelProperty;

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>/brief Свойство модели</summary>
        ///////////////////////////////////////////////////////////////////////////
        public MirevelDeviceModel Model
        {
            // Model is a dependency property so XAML can bind it. Every change of its value goes
            // through OnModelPropertyChanged to SetModel.
            get { return (MirevelDeviceModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>/brief Список моделей датчиков AR</summary>
        ///////////////////////////////////////////////////////////////////////////
        private RadioSensorViewModel[] _radioShlViewModelAll;

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>/brief Список моделей датчиков RSR</summary>
        ///////////////////////////////////////////////////////////////////////////
        private ObservableCollection<RadioSensorViewModel> _radioShlViewModelColl;

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>/brief Список моделей датчиков RSR</summary>
        ///////////////////////////////////////////////////////////////////////////
        public ObservableCollection<RadioSensorViewModel> RadioShlViewModelColl
        {
            // The same collection instance lives as long as the control. SetModel clears and
            // refills it instead of replacing it, so a binding made once to this property keeps
            // seeing the current list.
            get { return _radioShlViewModelColl; }
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>/brief Время обнаружения потери связи для всех</summary>
        ///////////////////////////////////////////////////////////////////////////
        public ushort AllSensorsTimeLink
        {
            get
            {
                // Only the RSR protocol has this shared link time. Without a model or module
                // block, or for any other protocol, the getter reports 0 and the setter ignores
                // the value. The setter marks the block dirty even when the value is unchanged,
                // and it leaves writing to the device for later.
                MirevelDeviceModel model = Model;
                if (model != null)
                {
                    if (model.Config.BlockDvn != null)
                    {
                        if (model.Config.BlockDvn.Proto == MirevelProto.PROTO_RSR)
                        {
                            return model.Config.BlockDvn.Talralia.TimeLink;
                        }
                    }
                }

                return 0;
            }
            set
            {
                MirevelDeviceModel model = Model;
                if (model != null)
                {
                    if (model.Config.BlockDvn != null)
                    {
                        if (model.Config.BlockDvn.Proto == MirevelProto.PROTO_RSR)
                        {
                            model.Config.BlockDvn.Talralia.TimeLink = value;
                            model.Config.BlockDvn.IsDirty = true;
                        }
                    }
                }
            }
        }


        ///////////////////////////////////////////////////////////////////////////
        /// <summary>/brief Свойство модуля управления(комбобокс) вариант с обработчиком</summary>
        ///////////////////////////////////////////////////////////////////////////
        public byte Module
        {
            get
            {
                // The combo value is the module block's MirevelProto cast to a byte, so
                // ModuleTable keys use the same numbers, with 0 for no module.
                MirevelDeviceModel model = Model;
                if (model != null && model.Config.BlockDvn != null)
                {
                    return (byte)model.Config.BlockDvn.Proto;
                }
                return 0;
            }
            set
            {
                MirevelDeviceModel model = Model;
                if (model != null && model.Config.BlockDvn != null)
                {
                    // A new protocol is stored and then written to the device at once. If
                    // SuggestWriteDVNConfig does not complete, Proto is set back to oldProto. In
                    // both cases listeners get CallbackProtoChanged, and a deferred SetModel
                    // redraws the panel for whatever protocol is set now. After a failed write
                    // that redraw also moves the combo back.
                    if (value != (byte)model.Config.BlockDvn.Proto)
                    {
                        MirevelProto oldProto = model.Config.BlockDvn.Proto;

                        model.Config.BlockDvn.Proto = (MirevelProto)value;
                        model.Config.BlockDvn.IsDirty = true;

                        if (SuggestWriteDVNConfig() == false)
                        {
                            model.Config.BlockDvn.Proto = oldProto;
                        }

                        OnCallbackProtoChanged();
                        RunUIUpdateTimer();
                    }
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>/brief Свойство сети для комбобокса вариант с обработчиком</summary>
        ///////////////////////////////////////////////////////////////////////////
        public byte Cid
        {
            get
            {
                MirevelDeviceModel model = Model;
                if (model != null && model.Config.BlockDvn != null && model.Config.BlockDvn.Proto == MirevelProto.PROTO_RSR)
                {
                    // The stored network number is shown minus one, and the setter adds the one
                    // back. A stored Cid of 5 reads as 4, and writing 4 stores 5. Litera uses the
                    // same offset.
                    return (byte)(model.Config.BlockDvn.Talralia.Cid - 1);
                }
                return 0;
            }
            set
            {
                MirevelDeviceModel model = Model;
                if (model != null && model.Config.BlockDvn != null && model.Config.BlockDvn.Proto == MirevelProto.PROTO_RSR)
                {
                    if (value + 1 != model.Config.BlockDvn.Talralia.Cid)
                    {
                        // The network number can only change while the sensor list is empty.
                        // Otherwise the warning is shown, nothing is changed, and a deferred
                        // SetModel puts the combo back to the stored number.
                        if (_radioShlViewModelColl.Count > 0)
                        {
                            WindowMessageBox.ShowWarning("Список датчиков должен быть пуст для изменения номера сети");
                            RunUIUpdateTimer();
                        }
                        else
                        {
                            model.Config.BlockDvn.Talralia.Cid = (byte)(value + 1);
                            model.Config.BlockDvn.IsDirty = true;
                            SuggestWriteDVNConfig();
                        }
                    }
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>/brief Свойство литеры(комбобокс) вариант с обработчиком</summary>
        ///////////////////////////////////////////////////////////////////////////
        public byte Litera
        {
            get
            {
                MirevelDeviceModel model = Model;
                if (model != null && model.Config.BlockDvn != null)
                {
                    // RSR and AstraM each keep a frequency letter in their own block, both with
                    // the same minus-one offset. Other protocols read 0 and their writes are
                    // ignored.
                    if (model.Config.BlockDvn.Proto == MirevelProto.PROTO_RSR)
                    {
                        return (byte)(model.Config.BlockDvn.Talralia.Litera - 1);
                    }
                    else if (model.Config.BlockDvn.Proto == MirevelProto.AstraM)
                    {
                        return (byte)(model.Config.BlockDvn.AstraM.Litera - 1);
                    }
                }
                return 0;
            }
            set
            {
                MirevelDeviceModel model = Model;
                if (model != null && model.Config.BlockDvn != null)
                {
                    if (model.Config.BlockDvn.Proto == MirevelProto.PROTO_RSR)
                    {
                        // Same rule as Cid. A change is refused with a warning while any sensor is
                        // listed, and an accepted change is written to the device at once.
                        if (value + 1 != model.Config.BlockDvn.Talralia.Litera)
                        {
                            if (_radioShlViewModelColl.Count > 0)
                            {
                                WindowMessageBox.ShowWarning("Список датчиков должен быть пуст для изменения частотной литеры");
                                RunUIUpdateTimer();
                            }
                            else
                            {
                                model.Config.BlockDvn.Talralia.Litera = (byte)(value + 1);
                                model.Config.BlockDvn.IsDirty = true;
                                SuggestWriteDVNConfig();
                            }
                        }
                    }
                    else if (model.Config.BlockDvn.Proto == MirevelProto.AstraM)
                    {
                        if (value + 1 != model.Config.BlockDvn.AstraM.Litera)
                        {
                            if (_radioShlViewModelColl.Count > 0)
                            {
                                WindowMessageBox.ShowWarning("Список датчиков должен быть пуст для изменения частотной литеры");
                                RunUIUpdateTimer();
                            }
                            else
                            {
                                model.Config.BlockDvn.AstraM.Litera = (byte)(value + 1);
                                model.Config.BlockDvn.IsDirty = true;
                                SuggestWriteDVNConfig();
                            }
                        }
                    }
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>/brief Свойство типа применяемой радио антенны Livi(комбобокс) вариант с обработчиком</summary>
        ///////////////////////////////////////////////////////////////////////////
        public byte TypeRadioAntenna
        {
            get
            {
                MirevelDeviceModel model = Model;
                if (model != null && model.Config.BlockDvn != null && model.Config.BlockDvn.Proto == MirevelProto.PROTO_SRP_LI)
                {
                    // Livi only. IsExternalRadioAntenna false reads as 0 and true reads as 1. In
                    // the setter, 1 sets the flag and any other value clears it.
                    return !model.Config.BlockDvn.Livi.IsExternalRadioAntenna ? (byte)0 : (byte)1;
                }
                return 0;
            }
            set
            {
                MirevelDeviceModel model = Model;
                if (model != null && model.Config.BlockDvn != null && model.Config.BlockDvn.Proto == MirevelProto.PROTO_SRP_LI)
                {
                    if (value != (model.Config.BlockDvn.Livi.IsExternalRadioAntenna ? 1 : 0))
                    {
                        model.Config.BlockDvn.Livi.IsExternalRadioAntenna = value == 1 ? true : false;
                        model.Config.BlockDvn.IsDirty = true;
                        SuggestWriteDVNConfig();
                    }
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>/brief Свойство типа формата радиоканала(комбобокс) вариант с обработчиком</summary>
        ///////////////////////////////////////////////////////////////////////////
        public byte TypeRK
        {
            get
            {
                MirevelDeviceModel model = Model;
                if (model != null && model.Config.BlockDvn != null && model.Config.BlockDvn.Proto == MirevelProto.AstraM)
                {
                    // AstraM only. The format is stored as given, with no offset.
                    return model.Config.BlockDvn.AstraM.TypeRK;
                }
                return 0;
            }
            set
            {
                MirevelDeviceModel model = Model;
                if (model != null && model.Config.BlockDvn != null && model.Config.BlockDvn.Proto == MirevelProto.AstraM)
                {
                    if (value != model.Config.BlockDvn.AstraM.TypeRK)
                    {
                        // Changing the format is refused while sensors are listed. An accepted
                        // change resets ChnTime to that format's default: 15 * 4 = 60 for format
                        // 0, which ChnTime shows as 10, and 5 * 6 = 30 for any other format, shown
                        // as 5. PART_textBoxChnTime is rebound at once so it shows the new
                        // default.
                        if (_radioShlViewModelColl.Count > 0)
                        {
                            WindowMessageBox.ShowWarning("Список датчиков должен быть пуст для изменения формата радиоканала");
                            RunUIUpdateTimer();
                        }
                        else
                        {
                            model.Config.BlockDvn.AstraM.TypeRK = value;

                            if (value == 0)
                            {
                                model.Config.BlockDvn.AstraM.ChnTime = 15 * 4;
                            }
                            else
                            {
                                model.Config.BlockDvn.AstraM.ChnTime = 5 * 6;
                            }

                            PART_textBoxChnTime.DataContext = null;
                            PART_textBoxChnTime.DataContext = this;

                            model.Config.BlockDvn.IsDirty = true;
                            SuggestWriteDVNConfig();
                        }
                    }
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>/brief Свойство периода синхронизации(поле ввода) вариант с обработчиком</summary>
        ///////////////////////////////////////////////////////////////////////////
        public string ChnTime
        {
            get
            {
                MirevelDeviceModel model = Model;
                if (model != null && model.Config.BlockDvn != null && model.Config.BlockDvn.Proto == MirevelProto.AstraM)
                {
                    // The stored value is six times the displayed one. Integer division drops any
                    // remainder, so a stored 62 shows as 10.
                    return ((model.Config.BlockDvn.AstraM.ChnTime) / 6).ToString();
                }
                return "";
            }
            set
            {
                MirevelDeviceModel model = Model;
                if (model != null && model.Config.BlockDvn != null && model.Config.BlockDvn.Proto == MirevelProto.AstraM)
                {
                    // The text is multiplied by 6 and then clamped. The upper limit is 252 (shown
                    // as 42). The lower limit is 60 (10) for format 0 and 18 (3) for other
                    // formats. Example with format 1: entering 2 gives 12, raised to 18; entering
                    // 50 gives 300, cut to 252. After any clamping a deferred SetModel puts the
                    // clamped number back in the text box. The value is only marked dirty here and
                    // is not written to the device.
                    int val = value.ToIntEx(10) * 6;
                    bool refresh = false;

                    if (val > 252)
                    {
                        val = 252;
                        refresh = true;
                    }
                    if (model.Config.BlockDvn.AstraM.TypeRK == 0)
                    {
                        if (val < 60)
                        {
                            val = 60;
                            refresh = true;
                        }
                    }
                    else
                    {
                        if (val < 18)
                        {
                            val = 18;
                            refresh = true;
                        }
                    }
                    if (refresh == true)
                    {
                        RunUIUpdateTimer();
                    }

                    if (val != model.Config.BlockDvn.AstraM.ChnTime)
                    {
                        model.Config.BlockDvn.AstraM.ChnTime = (byte)val;
                        model.Config.BlockDvn.IsDirty = true;
                    }
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>/brief Свойство оповещения о потере связи(комбобокс) вариант с обработчиком</summary>
        ///////////////////////////////////////////////////////////////////////////
        public byte NotifyActivityLoss
        {
            get
            {
                MirevelDeviceModel model = Model;
                if (model != null && model.Config.BlockDvn != null)
                {
                    if (model.Config.BlockDvn.Proto == MirevelProto.PROTO_RSR)
                    {
                        // RSR keeps this setting in its own FlagLinkAlarm byte. Livi packs it into
                        // the low two bits of LinkAlarm and keeps the period count in the upper
                        // six bits, so only the low two bits are read here.
                        return model.Config.BlockDvn.Talralia.FlagLinkAlarm;
                    }

                    if (model.Config.BlockDvn.Proto == MirevelProto.PROTO_SRP_LI)
                    {
                        return (byte)(model.Config.BlockDvn.Livi.LinkAlarm & 3);
                    }
                }

                return 0;
            }
            set
            {
                MirevelDeviceModel model = Model;
                if (model != null && model.Config.BlockDvn != null)
                {
                    if (model.Config.BlockDvn.Proto == MirevelProto.PROTO_RSR)
                    {
                        if (model.Config.BlockDvn.Talralia.FlagLinkAlarm != value)
                        {
                            model.Config.BlockDvn.Talralia.FlagLinkAlarm = value;
                            model.Config.BlockDvn.IsDirty = true;
                        }
                    }
                    else if (model.Config.BlockDvn.Proto == MirevelProto.PROTO_SRP_LI)
                    {
                        // Only the low two bits are replaced: &= 252 clears them and keeps the
                        // period bits. Example: LinkAlarm 13 has period bits 3 and mode 1; setting
                        // 2 gives 12 | 2 = 14. The deferred SetModel is needed because the period
                        // combo is shown only while these bits are nonzero.
                        if ((byte)(model.Config.BlockDvn.Livi.LinkAlarm & 3) != value)
                        {
                            model.Config.BlockDvn.Livi.LinkAlarm &= 252;
                            model.Config.BlockDvn.Livi.LinkAlarm |= (byte)(value & 3);
                            model.Config.BlockDvn.IsDirty = true;
                            RunUIUpdateTimer();
                        }
                    }
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>/brief Свойство оповещения о потере связи(комбобокс) вариант с обработчиком</summary>
        ///////////////////////////////////////////////////////////////////////////
        public byte NotifyActivityLossPeriods
        {
            get
            {
                MirevelDeviceModel model = Model;
                if (model != null && model.Config.BlockDvn != null)
                {
                    if (model.Config.BlockDvn.Proto == MirevelProto.PROTO_SRP_LI)
                    {
                        // The upper six bits hold the period count minus one. LinkAlarm 14 gives
                        // (14 >> 2) + 1 = 4. Other protocols read 0.
                        return (byte)(((model.Config.BlockDvn.Livi.LinkAlarm >> 2) + 1));
                    }
                }

                return 0;
            }
            set
            {
                MirevelDeviceModel model = Model;
                if (model != null && model.Config.BlockDvn != null)
                {
                    if (model.Config.BlockDvn.Proto == MirevelProto.PROTO_SRP_LI)
                    {
                        // The value is stored as value - 1 shifted into the upper bits, and &= 3
                        // keeps the mode bits. Example: choosing 5 while the mode is 2 gives (4 <<
                        // 2) | 2 = 18. The largest table entry, 50, becomes 49 << 2 = 196, which
                        // still fits in the byte.
                        if ((byte)(model.Config.BlockDvn.Livi.LinkAlarm >> 2) != value - 1)
                        {
                            model.Config.BlockDvn.Livi.LinkAlarm &= 3;
                            model.Config.BlockDvn.Livi.LinkAlarm |= (byte)(((value - 1) << 2));
                            model.Config.BlockDvn.IsDirty = true;
                        }
                    }
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>/brief Время автовзятия</summary>
        ///////////////////////////////////////////////////////////////////////////
        public string ShlTimeAuto
        {
            get
            {
                MirevelDeviceModel model = Model;
                if (model != null && model.Config.BlockShls != null)
                {
                    // Comes from BlockShls, not BlockDvn, so it needs only that block to be
                    // present. The setter parses with ToUInt16Ex and marks BlockShls dirty only on
                    // a real change, without writing to the device.
                    return model.Config.BlockShls.TimeAuto.ToString();
                }
                return "";
            }
            set
            {
                MirevelDeviceModel model = Model;
                if (model != null && model.Config.BlockShls != null)
                {
                    ushort tauto = value.ToUInt16Ex();
                    if (tauto != model.Config.BlockShls.TimeAuto)
                    {
                        model.Config.BlockShls.TimeAuto = tauto;
                        model.Config.BlockShls.IsDirty = true;
                    }
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>Свойство свойство времени входа\выхода на охрану </summary>
        ///////////////////////////////////////////////////////////////////////////
        public string TimeEntry
        {
            get
            {
                if (Model != null)
                {
                    // Reads and writes Model.ShleifsTimeEntry directly. The setter assigns only
                    // when the number changes and sets no IsDirty flag itself.
                    return Model.ShleifsTimeEntry.ToString();
                }
                return "";
            }
            set
            {
                if (Model != null)
                {
                    ushort timeEntry = value.ToUInt16Ex();
                    if (timeEntry != Model.ShleifsTimeEntry)
                    {
                        Model.ShleifsTimeEntry = timeEntry;
                    }
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>Свойство свойство шифрования пакетов </summary>
        ///////////////////////////////////////////////////////////////////////////
        public bool FlagCrypt
        {
            get
            {
                MirevelDeviceModel model = Model;
                if (model != null && model.Config.BlockDvn != null && model.Config.BlockDvn.Proto == MirevelProto.PROTO_RSR)
                {
                    // RSR stores the flag as a byte. Any nonzero byte reads as true, and the
                    // setter writes 1 or 0.
                    return model.Config.BlockDvn.Talralia.FlagCrypt != 0 ? true : false;
                }
                return false;
            }
            set
            {
                MirevelDeviceModel model = Model;
                if (model != null && model.Config.BlockDvn != null && model.Config.BlockDvn.Proto == MirevelProto.PROTO_RSR)
                {
                    if (value != (model.Config.BlockDvn.Talralia.FlagCrypt != 0 ? true : false))
                    {
                        model.Config.BlockDvn.Talralia.FlagCrypt = value == true ? (byte)1 : (byte)0;
                        model.Config.BlockDvn.IsDirty = true;
                    }
                }
            }
        }

        #region SHL_GUARD_PAUSE
        /// <summary>
        /// The image properties in these regions pass shared GuiImages sources to the XAML
        /// bindings, which reach them through DataContext = this. Each one is read-only and holds
        /// no state of its own.
        /// </summary>
        public System.Windows.Media.ImageSource ShlGuardPausePng
        {
            get { return GuiImages.ShlGuardPause.Source; }
        }
        #endregion

        #region SHL_GUARD_AUTO
        public System.Windows.Media.ImageSource ShlGuardAutoPng
        {
            get { return GuiImages.ShlGuardAuto.Source; }
        }
        #endregion

        #region SHL_GUARD_ALWAYS
        public System.Windows.Media.ImageSource ShlGuardAlwaysPng
        {
            get { return GuiImages.ShlGuardAlways.Source; }
        }
        #endregion

        #region SHL_GUARD_QUIET
        public System.Windows.Media.ImageSource ShlGuardQuietPng
        {
            get { return GuiImages.ShlGuardQuiet.Source; }
        }
        #endregion

        #region SHL_INVERT
        public System.Windows.Media.ImageSource ShlInvertPng
        {
            get { return GuiImages.ShlInvert.Source; }
        }
        #endregion

        #region SHL_GUARD_NIGHT
        public System.Windows.Media.ImageSource ShlGuardNightPng
        {
            get { return GuiImages.ShlGuardNight.Source; }
        }
        #endregion

        #region SHL_MINIPIG
        public System.Windows.Media.ImageSource ShlMinipigPng
        {
            get { return GuiImages.ShlMinipig.Source; }
        }
        #endregion

        #region SHL_KTS_MODE_ON_OFF
        public System.Windows.Media.ImageSource ShlKtsModeOnOffPng
        {
            get { return GuiImages.ShlKtsModeOnOff.Source; }
        }
        #endregion

        #region SHL_KTS_MODE_ON_OFF_FORCE
        public System.Windows.Media.ImageSource ShlKtsModeOnOffForcePng
        {
            get { return GuiImages.ShlKtsModeOnOffForce.Source; }
        }
        #endregion

        #region SHL_KTS_ALARM_LONG_PRESS
        public System.Windows.Media.ImageSource ShlKtsAlarmLongPressPng
        {
            get { return GuiImages.ShlKtsAlarmLongPress.Source; }
        }
        #endregion

        #region SHL_KTS_ALARM_SHORT_PRESS
        public System.Windows.Media.ImageSource ShlKtsAlarmShortPressPng
        {
            get { return GuiImages.ShlKtsAlarmShortPress.Source; }
        }
        #endregion

        #region SHL_RFID_MODE_ON_KEYLESS
        public System.Windows.Media.ImageSource ShlRfidModeOnKeylessPng
        {
            get { return GuiImages.ShlRfidModeOnKeyless.Source; }
        }
        #endregion

        #region SHL_RFID_PERIMETER
        public System.Windows.Media.ImageSource ShlRfidPerimeterPng
        {
            get { return GuiImages.ShlRfidPerimeter.Source; }
        }
        #endregion

        #region RADIO_020
        public System.Windows.Media.ImageSource Lvl020Png
        {
            get { return GuiImages.Lvl020.Source; }
        }
        #endregion

        #region RADIO_040
        public System.Windows.Media.ImageSource Lvl040Png
        {
            get { return GuiImages.Lvl040.Source; }
        }
        #endregion

        #region RADIO_060
        public System.Windows.Media.ImageSource Lvl060Png
        {
            get { return GuiImages.Lvl060.Source; }
        }
        #endregion

        #region RADIO_080
        public System.Windows.Media.ImageSource Lvl080Png
        {
            get { return GuiImages.Lvl080.Source; }
        }
        #endregion

        #region RADIO_100
        public System.Windows.Media.ImageSource Lvl100Png
        {
            get { return GuiImages.Lvl100.Source; }
        }
        #endregion

        #region NOISE_020
        public System.Windows.Media.ImageSource Noise020Png
        {
            get { return GuiImages.Noise020.Source; }
        }
        #endregion

        #region NOISE_040
        public System.Windows.Media.ImageSource Noise040Png
        {
            get { return GuiImages.Noise040.Source; }
        }
        #endregion

        #region NOISE_060
        public System.Windows.Media.ImageSource Noise060Png
        {
            get { return GuiImages.Noise060.Source; }
        }
        #endregion

        #region NOISE_080
        public System.Windows.Media.ImageSource Noise080Png
        {
            get { return GuiImages.Noise080.Source; }
        }
        #endregion

        #region NOISE_100
        public System.Windows.Media.ImageSource Noise100Png
        {
            get { return GuiImages.Noise100.Source; }
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>Свойство первого номера датчиков (без подтверждения) </summary>
        ///////////////////////////////////////////////////////////////////////////
        public string TalraliaShlIndex
        {
            get
            {
                MirevelDeviceModel model = Model;
                if (model != null)
                {
                    // ShleifsIndex is zero-based but shown one-based, so index 10 shows as 11. The
                    // setter parses the text, subtracts one and casts to byte, so "1" stores 0.
                    return (model.ShleifsIndex + 1).ToString();
                }
                return "";
            }
            set
            {
                MirevelDeviceModel model = Model;
                if (model != null)
                {
                    model.ShleifsIndex = (byte)(value.ToIntEx(10) - 1);
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>Свойство шумов на антенне приемо-передатчика количество палок</summary>
        ///////////////////////////////////////////////////////////////////////////
        public sbyte NoiseSticks1
        {
            get
            {
                // Needs the config module block, which converts the reading, and the diagnostic
                // block, which holds the raw reading. NoiseText1, NoiseSticks2 and NoiseText2
                // follow the same pattern for the first and second antenna.
                MirevelDeviceModel model = Model;
                if (model != null)
                {
                    if (model.Config.BlockDvn != null)
                    {
                        if (model.Diag.BlockTalralia != null)
                        {
                            // The sticks are computed from the live diagnostic block. They stay at
                            // 0 until a refresh has filled BlockTalralia.
                            return model.Config.BlockDvn.ConvNoiseToSticks(model.Diag.BlockTalralia.GetAntennaNoiseInfo1());
                        }
                    }
                }
                return 0;
            }
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>Свойство шумов на антенне приемо-передатчика текст под палкой</summary>
        ///////////////////////////////////////////////////////////////////////////
        public string NoiseText1
        {
            get
            {
                MirevelDeviceModel model = Model;
                if (model != null)
                {
                    if (model.Config.BlockDvn != null)
                    {
                        if (model.Diag.BlockTalralia != null)
                        {
                            return model.Config.BlockDvn.ConvNoiseToText(model.Diag.BlockTalralia.GetAntennaNoiseInfo1());
                        }
                    }
                }
                return "";
            }
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>Свойство шумов на антенне приемо-передатчика количество палок</summary>
        ///////////////////////////////////////////////////////////////////////////
        public sbyte NoiseSticks2
        {
            get
            {
                MirevelDeviceModel model = Model;
                if (model != null)
                {
                    if (model.Config.BlockDvn != null)
                    {
                        if (model.Diag.BlockTalralia != null)
                        {
                            return model.Config.BlockDvn.ConvNoiseToSticks(model.Diag.BlockTalralia.GetAntennaNoiseInfo2());
                        }
                    }
                }
                return 0;
            }
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>Свойство шумов на антенне приемо-передатчика текст под палкой</summary>
        ///////////////////////////////////////////////////////////////////////////
        public string NoiseText2
        {
            get
            {
                MirevelDeviceModel model = Model;
                if (model != null)
                {
                    if (model.Config.BlockDvn != null)
                    {
                        if (model.Diag.BlockTalralia != null)
                        {
                            return model.Config.BlockDvn.ConvNoiseToText(model.Diag.BlockTalralia.GetAntennaNoiseInfo2());
                        }
                    }
                }
                return "";
            }
        }


        ///////////////////////////////////////////////////////////////////////////
        ///////////////////////////////////////////////////////////////////////////
        ///////////////////////////////////////////////////////////////////////////
        static TalraliaControl()
        {
            // The property is registered with a change callback. Assigning a different Model, from
            // code or from a binding, therefore rebuilds the panel through SetModel.
            ModelProperty = DependencyProperty.Register("Model", typeof(MirevelDeviceModel), typeof(TalraliaControl), new PropertyMetadata(OnModelPropertyChanged));
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>Конструктор</summary>
        ///////////////////////////////////////////////////////////////////////////
        public TalraliaControl()
        {
            // The cache has one slot per absolute sensor index from 0 to 254 and keeps its view
            // models across SetModel calls. The collection holds only the view models for sensors
            // that are present now.
            _radioShlViewModelColl = new ObservableCollection<RadioSensorViewModel>();
            _radioShlViewModelAll = new RadioSensorViewModel[255];

            _timerRefreshTimeout = null;

            InitializeComponent();

            // DataContext = this lets the XAML bind straight to this class's properties. SetModel
            // then sets DataContext on single controls to decide when each one reads its property
            // again.
            this.DataContext = this;

            PART_labelSensorsAntenna.Content = " " + Application.Current.FindResource("ant").ToString() + ": ";

            Image btnAddImg = new Image();
            btnAddImg.Source = GuiImages.IconAdd.Source;
            PART_buttonAdd.Content = btnAddImg;

            Image btnDelImg = new Image();
            btnDelImg.Source = GuiImages.IconDelete.Source;
            PART_buttonDel.Content = btnDelImg;

            Image btnRefreshImg = new Image();
            btnRefreshImg.Source = GuiImages.IconRefresh.Source;
            PART_buttonRefresh.Content = btnRefreshImg;

            // The combo tables are static, so each new control replaces them and all instances
            // share the newest ones. SetModel may rebuild ModuleTable and LiteraTable for the
            // current device, so these first contents can be short-lived.
            ModuleTable = new ComboBoxConverterTable<byte>();
            ModuleTable.Add((byte)0, Application.Current.FindResource("no")?.ToString());
            ModuleTable.Add((byte)MirevelProto.PROTO_SRP_LI, "UN Livi");
            ModuleTable.Add((byte)MirevelProto.PROTO_RSR, "UN Ladoga");
            PART_comboBoxModule.ItemsSource = ModuleTable.Items;

            CidTable = new ComboBoxConverterTable<byte>();
            // Network numbers 1..127, keyed by the number itself.
            for (byte i = 1; i < 128; i++)
            {
                CidTable.Add(i, i.ToString());
            }
            PART_comboBoxCid.ItemsSource = CidTable.Items;

            LiteraTable = new ComboBoxConverterTable<byte>();
            // Four letters by default. SetModel cuts the table to three for ASTRA_M and puts it
            // back to four for other devices.
            for (byte i = 1; i < 5; i++)
            {
                LiteraTable.Add(i, i.ToString());
            }
            PART_comboBoxLitera.ItemsSource = LiteraTable.Items;

            SensorsLinkTimeTable = new ComboBoxConverterTable<ushort>();
            SensorsLinkTimeTable.Add(4, "4 секунды");
            SensorsLinkTimeTable.Add(10, Application.Current.FindResource("comboSeconds10").ToString());
            SensorsLinkTimeTable.Add(15, "15 секунд");
            SensorsLinkTimeTable.Add(30, "30 секунд");
            SensorsLinkTimeTable.Add(60, Application.Current.FindResource("comboMinute").ToString());
            SensorsLinkTimeTable.Add(300, Application.Current.FindResource("comboMinutes5").ToString());
            SensorsLinkTimeTable.Add(600, Application.Current.FindResource("comboMinutes10").ToString());
            PART_comboBoxSensorsLinkTime.ItemsSource = SensorsLinkTimeTable.Items;

            // The keys are the period counts themselves, matching NotifyActivityLossPeriods, which
            // reads the packed bits plus one.
            NotifyActivityLossPeriodsTable = new ComboBoxConverterTable<byte>();
            NotifyActivityLossPeriodsTable.Add(2, "2");
            NotifyActivityLossPeriodsTable.Add(3, "3");
            NotifyActivityLossPeriodsTable.Add(5, "5");
            NotifyActivityLossPeriodsTable.Add(10, "10");
            NotifyActivityLossPeriodsTable.Add(20, "20");
            NotifyActivityLossPeriodsTable.Add(50, "50");
            PART_comboBoxNotifyActivityLossPeriods.ItemsSource = NotifyActivityLossPeriodsTable.Items;

            // These are the column positions with nothing hidden. Columns 0 and 1 are never moved.
            // The positions stay in step with the grid only because every removal or reinsertion
            // in SetModel adjusts the index of each later column.
            _gvcHiddenAttrib = null;
            _gvcIndexAttrib = 2;

            _gvcHiddenTimeLink = null;
            _gvcIndexTimeLink = 3;

            _gvcHiddenRouting = null;
            _gvcIndexRouting = 4;

            _gvcHiddenText = null;
            _gvcIndexText = 5;

            _gvcHiddenRazdel = null;
            _gvcIndexRazdel = 6;

            _gvcHiddenState = null;
            _gvcIndexState = 7;

            _gvcHiddenMode = null;
            _gvcIndexMode = 8;

            _gvcHiddenLevel = null;
            _gvcIndexLevel = 9;

            _gvcHiddenTime = null;
            _gvcIndexTime = 10;

            _gvcHiddenParams = null;
            _gvcIndexParams = 11;

            // The refresh cycle starts out idle. RefrCycleStart creates the window and timer on
            // demand.
            _windowRefreshCycle = null;
            _timerRefreshCycle = null;
            _stateRefreshCycle = 0;
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>Запуск таймера обновления пользовательского интерфейса</summary>
        ///////////////////////////////////////////////////////////////////////////
        public void RunUIUpdateTimer()
        {
            // Each call creates its own one-shot timer, so several calls in a row lead to several
            // SetModel runs about 100 ms later. The setter that asked for the redraw returns
            // first. The rebuild then reads every bound property again, including values that were
            // clamped, refused or reverted.
            DispatcherTimer timerUpdate = new DispatcherTimer();
            timerUpdate.Interval = new TimeSpan(0, 0, 0, 0, 100);
            timerUpdate.Tick += OnTimer;
            timerUpdate.Start();
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>Обработка событий от таймера обновления пользовательского интерфейса</summary>
        ///////////////////////////////////////////////////////////////////////////
        private void OnTimer(object sender, EventArgs e)
        {
            // The sender is the timer made by RunUIUpdateTimer. Stopping it and removing the
            // handler makes each such timer fire only once.
            DispatcherTimer timerUpdate = sender as DispatcherTimer;
            timerUpdate.Stop();
            timerUpdate.Tick -= OnTimer;
            MirevelDeviceModel model = Model;
            SetModel(model); // Для обновления в пользовательском конфигураторе неверную информацию и чтобы красным подсвечивалось
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>Обработка событий от таймера цикла обновления</summary>
        ///////////////////////////////////////////////////////////////////////////
        private void OnTimerRefreshCycle(object sender, EventArgs e)
        {
            // Runs every 100 ms while the cycle is on. Step 0 starts the worker thread. Step 1
            // waits until ThreadBase is null. Step 2 updates the statistics. Steps 3 to 6 are idle
            // ticks, and the tick that raises the step past 6 sets it back to 0. After each
            // finished refresh there is the statistics tick plus four idle ticks, about half a
            // second, before the next start.
            switch (_stateRefreshCycle)
            {
                case 0: // запуск обновления
                    _windowRefreshCycle.StartThread();
                    _stateRefreshCycle = 1;
                    break;
                case 1: // ждем обновления
                    if (_windowRefreshCycle.ThreadBase == null) // поток завершился - все обновление завершено
                    {
                        _stateRefreshCycle = 2;
                    }
                    break;
                case 2: // обновление завершилось, обновляем статистику
                    UpdateStatistics();
                    _stateRefreshCycle = 3;
                    break;
                default: // ждем несколько тиков для паузы между обновлениями
                    _stateRefreshCycle++;
                    if (_stateRefreshCycle > 6)
                    {
                        _stateRefreshCycle = 0;
                    }
                    break;
            }
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>/brief Вызывает обработчик</summary>
        ///////////////////////////////////////////////////////////////////////////
        public void OnCallbackProtoChanged()
        {
            // Raised after each module change, whether or not the write completed, so listeners
            // read the protocol that is set now.
            if (CallbackProtoChanged != null)
            {
                CallbackProtoChanged(this);
            }
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>Событие при изменении свойства</summary>
        ///////////////////////////////////////////////////////////////////////////
        private static void OnModelPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // e.NewValue is null when Model is cleared. SetModel handles that by emptying the list
            // and unbinding the controls.
            MirevelDeviceModel model = (MirevelDeviceModel)e.NewValue;
            TalraliaControl talraliaControl = sender as TalraliaControl;
            talraliaControl.SetModel(model);
        }


        ///////////////////////////////////////////////////////////////////////////
        /// <summary>Обновление пользовательского интерфейса</summary>
        ///////////////////////////////////////////////////////////////////////////
        private void SetModel(MirevelDeviceModel model)
        {
            // Starts by tearing everything down: the list is emptied and each settings control
            // loses its DataContext. The bound properties raise no change notifications, so
            // setting DataContext back to this further down is what makes each control read its
            // property again. A control left unbound stays empty.
            _radioShlViewModelColl.Clear();

            PART_comboBoxModule.DataContext = null;
            PART_comboBoxCid.DataContext = null;
            PART_comboBoxLitera.DataContext = null;
            PART_comboBoxTypeRK.DataContext = null;
            PART_textBoxChnTime.DataContext = null;
            PART_checkBoxCrypt.DataContext = null;
            PART_comboBoxSensorsLinkTime.DataContext = null;
            PART_comboBoxNotifyActivityLoss.DataContext = null;
            PART_comboBoxNotifyActivityLossPeriods.DataContext = null;
            PART_textBoxTimeEntry.DataContext = null;
            PART_textBoxShlIndex.DataContext = null;
            PART_textBoxShlTimeAuto.DataContext = null;

            // The antenna selector stays hidden unless the Livi branch below turns it on for a
            // module that supports an external antenna.
            PART_labelSensorsAntenna.Visibility = Visibility.Collapsed;
            PART_comboBoxSensorsAntenna.Visibility = Visibility.Collapsed;
            PART_comboBoxSensorsAntenna.DataContext = null;

            // Built once and kept in a static field. ReleaseViewModelsForLanguageChange clears it
            // so the next call looks up its labels again from the current resources.
            if (NotifyActivityLossTable == null)
            {
                NotifyActivityLossTable = new ComboBoxConverterTable<byte>();
                NotifyActivityLossTable.Add(0, Application.Current.FindResource("no").ToString());
                NotifyActivityLossTable.Add(1, Application.Current.FindResource("yes").ToString());
                NotifyActivityLossTable.Add(2, Application.Current.FindResource("armed").ToString());
            }
            PART_comboBoxNotifyActivityLoss.ItemsSource = NotifyActivityLossTable.Items;

            // Without a model or module block only the teardown above, the row height and the
            // statistics run. Every control keeps the visibility it already had.
            if (model != null && model.Config.BlockDvn != null)
            {
                // The manual refresh button and the cycle checkbox are collapsed whenever a module
                // block exists.
                PART_buttonRefresh.Visibility = Visibility.Collapsed;
                PART_checkBoxRefreshCycle.Visibility = Visibility.Collapsed;

                PART_comboBoxCid.DataContext = this;

                // ASTRA_M gets letters 1..3 and all other devices get 1..4. When the size has to
                // change, the combo is detached while the shared table is cleared and refilled,
                // then attached again. When the size already matches, the table is left as it is.
                if (model.Typ == MirevelDeviceTyp.ASTRA_M)
                {
                    if (LiteraTable.Items.Count != 3)
                    {
                        PART_comboBoxLitera.ItemsSource = null;
                        LiteraTable.Clear();
                        for (byte i = 1; i < 4; i++)
                        {
                            LiteraTable.Add(i, i.ToString());
                        }
                        PART_comboBoxLitera.ItemsSource = LiteraTable.Items;
                    }
                }
                else
                {
                    if (LiteraTable.Items.Count != 4)
                    {
                        PART_comboBoxLitera.ItemsSource = null;
                        LiteraTable.Clear();
                        for (byte i = 1; i < 5; i++)
                        {
                            LiteraTable.Add(i, i.ToString());
                        }
                        PART_comboBoxLitera.ItemsSource = LiteraTable.Items;
                    }
                }
                PART_comboBoxLitera.ItemsSource = LiteraTable.Items;
                PART_comboBoxLitera.DataContext = this;

                PART_comboBoxTypeRK.DataContext = this;
                PART_textBoxChnTime.DataContext = this;
                PART_checkBoxCrypt.DataContext = this;
                PART_comboBoxSensorsLinkTime.DataContext = this;
                PART_comboBoxNotifyActivityLoss.DataContext = this;
                PART_comboBoxNotifyActivityLossPeriods.DataContext = this;

                if (model.Config.BlockDvn.Proto == MirevelProto.PROTO_RSR)
                {
                    // For RSR the link-time combo is shown only when IsTalralia2 is false. All other
                    // modules hide it.
                    PART_labelSensorsLinkTime.Visibility = model.Config.BlockDvn.IsTalralia2 ? Visibility.Collapsed : Visibility.Visible;
                    PART_comboBoxSensorsLinkTime.Visibility = model.Config.BlockDvn.IsTalralia2 ? Visibility.Collapsed : Visibility.Visible;
                }
                else
                {
                    PART_labelSensorsLinkTime.Visibility = Visibility.Collapsed;
                    PART_comboBoxSensorsLinkTime.Visibility = Visibility.Collapsed;
                }

                if (model.Typ == MirevelDeviceTyp.OKO_77)
                {
                    PART_checkBoxCrypt.Visibility = Visibility.Collapsed;
                }
                else
                {
                    PART_checkBoxCrypt.Visibility = Visibility.Collapsed;
                }

                // The layout is chosen in this order: device type ASTRA_M first, whatever its
                // protocol; then no module, Livi and Leonardo; then a last branch for RSR and any
                // other protocol. Each branch sets the same group of controls, so none of them
                // keeps a visibility left over from the previous model.
                if (model.Typ == MirevelDeviceTyp.ASTRA_M)
                {
                    PART_labelCid.Visibility = Visibility.Collapsed;
                    PART_comboBoxCid.Visibility = Visibility.Collapsed;

                    PART_labelLitera.Visibility = Visibility.Visible;
                    PART_comboBoxLitera.Visibility = Visibility.Visible;

                    PART_labelTypeRK.Visibility = Visibility.Visible;
                    PART_comboBoxTypeRK.Visibility = Visibility.Visible;

                    PART_labelChnTime.Visibility = Visibility.Visible;
                    PART_textBoxChnTime.Visibility = Visibility.Visible;

                    PART_labelNotifyActivityLoss.Visibility = Visibility.Collapsed;
                    PART_comboBoxNotifyActivityLoss.Visibility = Visibility.Collapsed;

                    PART_labelNotifyActivityLossPeriods1.Visibility = Visibility.Collapsed;
                    PART_comboBoxNotifyActivityLossPeriods.Visibility = Visibility.Collapsed;
                    PART_labelNotifyActivityLossPeriods2.Visibility = Visibility.Collapsed;

                    PART_labelNoise1.Visibility = Visibility.Collapsed;
                    PART_labelNoise2.Visibility = Visibility.Collapsed;
                    PART_stackNoise1.Visibility = Visibility.Collapsed;
                    PART_stackNoise2.Visibility = Visibility.Collapsed;

                    PART_labelShlTimeAuto.Visibility = Visibility.Visible;
                    PART_textBoxShlTimeAuto.DataContext = this;
                    PART_textBoxShlTimeAuto.Visibility = Visibility.Visible;
                }
                else if (model.Config.BlockDvn.Proto == MirevelProto.PROTO_UN_NONE)
                {
                    PART_labelCid.Visibility = Visibility.Collapsed;
                    PART_comboBoxCid.Visibility = Visibility.Collapsed;

                    PART_labelLitera.Visibility = Visibility.Collapsed;
                    PART_comboBoxLitera.Visibility = Visibility.Collapsed;

                    PART_labelTypeRK.Visibility = Visibility.Collapsed;
                    PART_comboBoxTypeRK.Visibility = Visibility.Collapsed;

                    PART_labelChnTime.Visibility = Visibility.Collapsed;
                    PART_textBoxChnTime.Visibility = Visibility.Collapsed;

                    PART_labelNotifyActivityLoss.Visibility = Visibility.Collapsed;
                    PART_comboBoxNotifyActivityLoss.Visibility = Visibility.Collapsed;

                    PART_labelNotifyActivityLossPeriods1.Visibility = Visibility.Collapsed;
                    PART_comboBoxNotifyActivityLossPeriods.Visibility = Visibility.Collapsed;
                    PART_labelNotifyActivityLossPeriods2.Visibility = Visibility.Collapsed;

                    PART_labelNoise1.Visibility = Visibility.Collapsed;
                    PART_labelNoise2.Visibility = Visibility.Collapsed;
                    PART_stackNoise1.Visibility = Visibility.Collapsed;
                    PART_stackNoise2.Visibility = Visibility.Collapsed;

                    PART_labelShlTimeAuto.Visibility = Visibility.Collapsed;
                    PART_textBoxShlTimeAuto.Visibility = Visibility.Collapsed;
                }
                else if (model.Config.BlockDvn.Proto == MirevelProto.PROTO_SRP_LI)
                {
                    // Livi shows the antenna selector only when the module supports an external
                    // antenna. It shows the period controls only while the notify bits of
                    // LinkAlarm are nonzero.
                    if (model.Config.BlockDvn.IsLiviExtRadioAntennaSupported == true)
                    {
                        PART_labelSensorsAntenna.Visibility = Visibility.Visible;
                        PART_comboBoxSensorsAntenna.Visibility = Visibility.Visible;
                        PART_comboBoxSensorsAntenna.DataContext = this;
                    }

                    PART_labelCid.Visibility = Visibility.Collapsed;
                    PART_comboBoxCid.Visibility = Visibility.Collapsed;

                    PART_labelLitera.Visibility = Visibility.Collapsed;
                    PART_comboBoxLitera.Visibility = Visibility.Collapsed;

                    PART_labelTypeRK.Visibility = Visibility.Collapsed;
                    PART_comboBoxTypeRK.Visibility = Visibility.Collapsed;

                    PART_labelChnTime.Visibility = Visibility.Collapsed;
                    PART_textBoxChnTime.Visibility = Visibility.Collapsed;

                    PART_labelNotifyActivityLoss.Visibility = Visibility.Visible;
                    PART_comboBoxNotifyActivityLoss.Visibility = Visibility.Visible;

                    // Example: LinkAlarm 12 has notify bits 0, so the period controls stay hidden
                    // even though period bits are set.
                    if ((model.Config.BlockDvn.Livi.LinkAlarm & 3) != 0)
                    {
                        PART_labelNotifyActivityLossPeriods1.Visibility = Visibility.Visible;
                        PART_comboBoxNotifyActivityLossPeriods.Visibility = Visibility.Visible;
                        PART_labelNotifyActivityLossPeriods2.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        PART_labelNotifyActivityLossPeriods1.Visibility = Visibility.Collapsed;
                        PART_comboBoxNotifyActivityLossPeriods.Visibility = Visibility.Collapsed;
                        PART_labelNotifyActivityLossPeriods2.Visibility = Visibility.Collapsed;
                    }

                    PART_labelNoise1.Visibility = Visibility.Collapsed;
                    PART_labelNoise2.Visibility = Visibility.Collapsed;
                    PART_stackNoise1.Visibility = Visibility.Collapsed;
                    PART_stackNoise2.Visibility = Visibility.Collapsed;

                    PART_labelShlTimeAuto.Visibility = Visibility.Collapsed;
                    PART_textBoxShlTimeAuto.Visibility = Visibility.Collapsed;
                }
                else if (model.Config.BlockDvn.Proto == MirevelProto.PROTO_LEONARDO)
                {
                    PART_labelCid.Visibility = Visibility.Collapsed;
                    PART_comboBoxCid.Visibility = Visibility.Collapsed;

                    PART_labelLitera.Visibility = Visibility.Collapsed;
                    PART_comboBoxLitera.Visibility = Visibility.Collapsed;

                    PART_labelTypeRK.Visibility = Visibility.Collapsed;
                    PART_comboBoxTypeRK.Visibility = Visibility.Collapsed;

                    PART_labelChnTime.Visibility = Visibility.Collapsed;
                    PART_textBoxChnTime.Visibility = Visibility.Collapsed;

                    PART_labelNotifyActivityLoss.Visibility = Visibility.Collapsed;
                    PART_comboBoxNotifyActivityLoss.Visibility = Visibility.Collapsed;

                    PART_labelNotifyActivityLossPeriods1.Visibility = Visibility.Collapsed;
                    PART_comboBoxNotifyActivityLossPeriods.Visibility = Visibility.Collapsed;
                    PART_labelNotifyActivityLossPeriods2.Visibility = Visibility.Collapsed;

                    PART_labelNoise1.Visibility = Visibility.Collapsed;
                    PART_labelNoise2.Visibility = Visibility.Collapsed;
                    PART_stackNoise1.Visibility = Visibility.Collapsed;
                    PART_stackNoise2.Visibility = Visibility.Collapsed;

                    PART_labelShlTimeAuto.Visibility = Visibility.Collapsed;
                    PART_textBoxShlTimeAuto.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // RSR and any other remaining protocol: the network number and the link-loss
                    // notice are shown. The letter is shown only when IsTalralia5 is true.
                    PART_labelCid.Visibility = Visibility.Visible;
                    PART_comboBoxCid.Visibility = Visibility.Visible;

                    if (model.Config.BlockDvn.IsTalralia5)
                    {
                        PART_labelLitera.Visibility = Visibility.Visible;
                        PART_comboBoxLitera.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        PART_labelLitera.Visibility = Visibility.Collapsed;
                        PART_comboBoxLitera.Visibility = Visibility.Collapsed;
                    }

                    PART_labelTypeRK.Visibility = Visibility.Collapsed;
                    PART_comboBoxTypeRK.Visibility = Visibility.Collapsed;

                    PART_labelChnTime.Visibility = Visibility.Collapsed;
                    PART_textBoxChnTime.Visibility = Visibility.Collapsed;

                    PART_labelNotifyActivityLoss.Visibility = Visibility.Visible;
                    PART_comboBoxNotifyActivityLoss.Visibility = Visibility.Visible;

                    PART_labelNotifyActivityLossPeriods1.Visibility = Visibility.Collapsed;
                    PART_comboBoxNotifyActivityLossPeriods.Visibility = Visibility.Collapsed;
                    PART_labelNotifyActivityLossPeriods2.Visibility = Visibility.Collapsed;

                    PART_labelNoise1.Visibility = Visibility.Collapsed;
                    PART_labelNoise2.Visibility = Visibility.Collapsed;
                    PART_stackNoise1.Visibility = Visibility.Collapsed;
                    PART_stackNoise2.Visibility = Visibility.Collapsed;

                    PART_labelShlTimeAuto.Visibility = Visibility.Collapsed;
                    PART_textBoxShlTimeAuto.Visibility = Visibility.Collapsed;
                }


                // Only the listed device types can choose a module. For them ModuleTable is
                // rebuilt on every call. A Leonardo module is the only entry and locks the combo.
                // Otherwise the table holds the no-module entry plus each module the block reports
                // as supported, and five types get a different Livi label.
                if (model.Typ == MirevelDeviceTyp.OKO_60 ||
                    model.Typ == MirevelDeviceTyp.OKO_71 ||
                    model.Typ == MirevelDeviceTyp.ASTRA_MMC ||
                    model.Typ == MirevelDeviceTyp.ASTRA_RM ||
                    model.Typ == MirevelDeviceTyp.OKO_76 ||
                    model.Typ == MirevelDeviceTyp.OKO_56 ||
                    model.Typ == MirevelDeviceTyp.OKO_89 ||
                    model.Typ == MirevelDeviceTyp.OKO_51 ||
                    model.Typ == MirevelDeviceTyp.OKO_59 ||
                    model.Typ == MirevelDeviceTyp.OKO_85 ||
                    model.Typ == MirevelDeviceTyp.OKO_O02 ||
                    model.Typ == MirevelDeviceTyp.OKO_86 ||
                    model.Typ == MirevelDeviceTyp.OKO_84 ||
                    model.Typ == MirevelDeviceTyp.OKO_63 ||
                    model.Typ == MirevelDeviceTyp.OKO_74 ||
                    model.Typ == MirevelDeviceTyp.E1)
                {
                    PART_comboBoxModule.ItemsSource = null;
                    ModuleTable.Clear();

                    if (model.Config.BlockDvn.Proto == MirevelProto.PROTO_LEONARDO)
                    {
                        ModuleTable.Add((byte)MirevelProto.PROTO_LEONARDO, "UN Leonardo");
                        PART_comboBoxModule.IsEnabled = false;
                    }
                    else
                    {
                        PART_comboBoxModule.IsEnabled = true;
                        ModuleTable.Add((byte)0, Application.Current.FindResource("no")?.ToString());

                        if (model.Config.BlockDvn.IsUnLiviSupported)
                        {
                            if (model.Typ == MirevelDeviceTyp.OKO_59 ||
                                model.Typ == MirevelDeviceTyp.OKO_85 ||
                                model.Typ == MirevelDeviceTyp.OKO_O02 ||
                                model.Typ == MirevelDeviceTyp.OKO_86 ||
                                model.Typ == MirevelDeviceTyp.OKO_84)
                            {
                                ModuleTable.Add((byte)MirevelProto.PROTO_SRP_LI, "RZE Livi");
                            }
                            else
                            {
                                ModuleTable.Add((byte)MirevelProto.PROTO_SRP_LI, "UN Livi");
                            }
                        }

                        if (model.Config.BlockDvn.IsUnLadogaSupported)
                        {
                            ModuleTable.Add((byte)MirevelProto.PROTO_RSR, "UN Ladoga");
                        }
                    }

                    // The combo is shown only with more than two entries, that is, no module plus
                    // both modules. With a single supported module the combo stays hidden.
                    // buttonAdd_Click checks for exactly two entries and selects that module
                    // itself.
                    if (ModuleTable.Items.Count > 2)
                    {
                        PART_comboBoxModule.ItemsSource = ModuleTable.Items;
                        PART_comboBoxModule.DataContext = this;
                        PART_labelModule.Visibility = Visibility.Visible;
                        PART_comboBoxModule.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        PART_labelModule.Visibility = Visibility.Collapsed;
                        PART_comboBoxModule.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    PART_labelModule.Visibility = Visibility.Collapsed;
                    PART_comboBoxModule.Visibility = Visibility.Collapsed;
                }

                // With no module, the list and its buttons are disabled and the list stays empty.
                // Otherwise each sensor index the model reports gets its cached view model
                // reloaded from the model and added, in the order the model returns them.
                if (model.Config.BlockDvn.Proto == MirevelProto.PROTO_UN_NONE)
                {
                    PART_listView.IsEnabled = false;
                    PART_buttonDel.IsEnabled = false;
                    PART_buttonRefresh.IsEnabled = false;
                    PART_checkBoxRefreshCycle.IsEnabled = false;
                }
                else
                {
                    PART_listView.IsEnabled = true;
                    PART_buttonDel.IsEnabled = true;
                    PART_buttonRefresh.IsEnabled = true;
                    PART_checkBoxRefreshCycle.IsEnabled = true;

                    foreach (int i in model.GetRadioSensorsListAbsolute(false))
                    {
                        // A view model is created once per index and then reused. ApplyViewModel
                        // reloads it from the current model on every pass.
                        if (_radioShlViewModelAll[i] == null)
                        {
                            _radioShlViewModelAll[i] = new RadioSensorViewModel(this, i);
                        }
                        _radioShlViewModelAll[i].ApplyViewModel(model);
                        _radioShlViewModelColl.Add(_radioShlViewModelAll[i]);
                    }
                }

                {
                    // Entry time is shown for OKO_68, OKO_72 and ASTRA_M. It is bound only when
                    // shown, so the hidden box never reads Model.ShleifsTimeEntry.
                    bool proto68 = model.Typ == MirevelDeviceTyp.OKO_68;
                    bool proto69 = model.Typ == MirevelDeviceTyp.OKO_72 || model.Typ == MirevelDeviceTyp.ASTRA_M;

                    Visibility vis = Visibility.Collapsed;
                    if (proto68 || proto69)
                    {
                        vis = Visibility.Visible;
                    }

                    PART_labelTimeEntry.Visibility = vis;
                    PART_textBoxTimeEntry.Visibility = vis;

                    if (vis == Visibility.Visible)
                    {
                        PART_textBoxTimeEntry.DataContext = this;
                    }
                }

                {
                    // The start-number box and its button are shown for OKO_72 and ASTRA_M only.
                    bool proto71 = model.Typ == MirevelDeviceTyp.OKO_72 || model.Typ == MirevelDeviceTyp.ASTRA_M;
                    PART_labelShlIndex.Visibility = proto71 ? Visibility.Visible : Visibility.Collapsed;
                    PART_textBoxShlIndex.Visibility = proto71 ? Visibility.Visible : Visibility.Collapsed;
                    PART_buttonShlIndex.Visibility = proto71 ? Visibility.Visible : Visibility.Collapsed;
                    if (proto71)
                    {
                        PART_textBoxShlIndex.DataContext = this;
                    }
                }

                // Columns are handled in grid order: Attrib, TimeLink, Routing, Text, Razdel, then
                // the rest. Each step uses indexes already shifted by the steps before it.
                // Example: from the starting layout, hiding Attrib at 2 moves TimeLink from 3 to
                // 2, and hiding TimeLink next removes the column now at 2.
                if (model.Config.BlockDvn.Proto != MirevelProto.PROTO_LEONARDO)
                {
                    // A non-null hidden field means the column is out of the grid. Putting it back
                    // at its stored index restores its old position and pushes each later index up
                    // by one.
                    if (_gvcHiddenAttrib != null)
                    {
                        PART_gridViewTalralia.Columns.Insert(_gvcIndexAttrib, _gvcHiddenAttrib);
                        _gvcHiddenAttrib = null;

                        _gvcIndexTimeLink++;
                        _gvcIndexRouting++;
                        _gvcIndexText++;
                        _gvcIndexRazdel++;
                        _gvcIndexState++;
                        _gvcIndexMode++;
                        _gvcIndexLevel++;
                        _gvcIndexTime++;
                        _gvcIndexParams++;
                    }
                }
                else
                {
                    // The column is removed only while it is shown, so repeated SetModel calls
                    // never take out a second column by mistake.
                    if (_gvcHiddenAttrib == null)
                    {
                        _gvcHiddenAttrib = PART_gridViewTalralia.Columns[_gvcIndexAttrib];
                        PART_gridViewTalralia.Columns.Remove(_gvcHiddenAttrib);

                        _gvcIndexTimeLink--;
                        _gvcIndexRouting--;
                        _gvcIndexText--;
                        _gvcIndexRazdel--;
                        _gvcIndexState--;
                        _gvcIndexMode--;
                        _gvcIndexLevel--;
                        _gvcIndexTime--;
                        _gvcIndexParams--;
                    }
                }

                bool showRouting = false;
                // The link-time column is shown for Talralia2 or Livi, except on ASTRA_M. Routing
                // can only be turned on inside this branch.
                if ((model.Config.BlockDvn.IsTalralia2 || model.Config.BlockDvn.Proto == MirevelProto.PROTO_SRP_LI) && model.Typ != MirevelDeviceTyp.ASTRA_M)
                {
                    if (_gvcHiddenTimeLink != null)
                    {
                        PART_gridViewTalralia.Columns.Insert(_gvcIndexTimeLink, _gvcHiddenTimeLink);
                        _gvcHiddenTimeLink = null;

                        _gvcIndexRouting++;
                        _gvcIndexText++;
                        _gvcIndexRazdel++;
                        _gvcIndexState++;
                        _gvcIndexMode++;
                        _gvcIndexLevel++;
                        _gvcIndexTime++;
                        _gvcIndexParams++;
                    }
                    // Routing is offered only for RSR with at least one router in the module's
                    // router list.
                    if (model.Config.BlockDvn.Proto == MirevelProto.PROTO_RSR && model.Config.BlockDvn.Talralia.GetRouterList().Count() > 0)
                    {
                        showRouting = true;
                    }
                }
                else
                {
                    if (_gvcHiddenTimeLink == null)
                    {
                        _gvcHiddenTimeLink = PART_gridViewTalralia.Columns[_gvcIndexTimeLink];
                        PART_gridViewTalralia.Columns.Remove(_gvcHiddenTimeLink);

                        _gvcIndexRouting--;
                        _gvcIndexText--;
                        _gvcIndexRazdel--;
                        _gvcIndexState--;
                        _gvcIndexMode--;
                        _gvcIndexLevel--;
                        _gvcIndexTime--;
                        _gvcIndexParams--;
                    }
                }

                if (showRouting == true)
                {
                    if (_gvcHiddenRouting != null)
                    {
                        PART_gridViewTalralia.Columns.Insert(_gvcIndexRouting, _gvcHiddenRouting);
                        _gvcHiddenRouting = null;

                        _gvcIndexText++;
                        _gvcIndexRazdel++;
                        _gvcIndexState++;
                        _gvcIndexMode++;
                        _gvcIndexLevel++;
                        _gvcIndexTime++;
                        _gvcIndexParams++;
                    }
                }
                else
                {
                    if (_gvcHiddenRouting == null)
                    {
                        _gvcHiddenRouting = PART_gridViewTalralia.Columns[_gvcIndexRouting];
                        PART_gridViewTalralia.Columns.Remove(_gvcHiddenRouting);

                        _gvcIndexText--;
                        _gvcIndexRazdel--;
                        _gvcIndexState--;
                        _gvcIndexMode--;
                        _gvcIndexLevel--;
                        _gvcIndexTime--;
                        _gvcIndexParams--;
                    }
                }


                // OKO_54 and E2 always show the Text column and never the Razdel column. Other
                // devices show Text when a strings block exists and the module is not Leonardo,
                // and show Razdel when the model reports partitions as visible.
                if (model.Typ != MirevelDeviceTyp.OKO_54 && model.Typ != MirevelDeviceTyp.E2)
                {
                    if (model.Config.BlockStrings != null && model.Config.BlockDvn.Proto != MirevelProto.PROTO_LEONARDO)
                    {
                        if (_gvcHiddenText != null)
                        {
                            PART_gridViewTalralia.Columns.Insert(_gvcIndexText, _gvcHiddenText);
                            _gvcHiddenText = null;

                            _gvcIndexRazdel++;
                            _gvcIndexState++;
                            _gvcIndexMode++;
                            _gvcIndexLevel++;
                            _gvcIndexTime++;
                            _gvcIndexParams++;
                        }
                    }
                    else
                    {
                        if (_gvcHiddenText == null)
                        {
                            _gvcHiddenText = PART_gridViewTalralia.Columns[_gvcIndexText];
                            PART_gridViewTalralia.Columns.Remove(_gvcHiddenText);

                            _gvcIndexRazdel--;
                            _gvcIndexState--;
                            _gvcIndexMode--;
                            _gvcIndexLevel--;
                            _gvcIndexTime--;
                            _gvcIndexParams--;
                        }
                    }

                    if (model.IsPartitionsVisible())
                    {
                        if (_gvcHiddenRazdel != null)
                        {
                            PART_gridViewTalralia.Columns.Insert(_gvcIndexRazdel, _gvcHiddenRazdel);
                            _gvcHiddenRazdel = null;

                            _gvcIndexState++;
                            _gvcIndexMode++;
                            _gvcIndexLevel++;
                            _gvcIndexTime++;
                            _gvcIndexParams++;
                        }
                    }
                    else
                    {
                        if (_gvcHiddenRazdel == null)
                        {
                            _gvcHiddenRazdel = PART_gridViewTalralia.Columns[_gvcIndexRazdel];
                            PART_gridViewTalralia.Columns.Remove(_gvcHiddenRazdel);

                            _gvcIndexState--;
                            _gvcIndexMode--;
                            _gvcIndexLevel--;
                            _gvcIndexTime--;
                            _gvcIndexParams--;
                        }
                    }
                }
                else
                {
                    if (_gvcHiddenText != null)
                    {
                        PART_gridViewTalralia.Columns.Insert(_gvcIndexText, _gvcHiddenText);
                        _gvcHiddenText = null;

                        _gvcIndexRazdel++;
                        _gvcIndexState++;
                        _gvcIndexMode++;
                        _gvcIndexLevel++;
                        _gvcIndexTime++;
                        _gvcIndexParams++;
                    }

                    if (_gvcHiddenRazdel == null)
                    {
                        _gvcHiddenRazdel = PART_gridViewTalralia.Columns[_gvcIndexRazdel];
                        PART_gridViewTalralia.Columns.Remove(_gvcHiddenRazdel);

                        _gvcIndexState--;
                        _gvcIndexMode--;
                        _gvcIndexLevel--;
                        _gvcIndexTime--;
                        _gvcIndexParams--;
                    }
                }
                // State, Mode, Level, Time and Params are removed on the first SetModel that has a
                // module block. This control never inserts them again, so their hidden fields
                // change from null only once.
                if (_gvcHiddenState == null)
                {
                    // Example after the first call for an RSR device that is not OKO_54 or E2,
                    // with IsTalralia2 false, no routers, and both strings and partitions present:
                    // Attrib, Text and Razdel stay, TimeLink and Routing go, and State is removed
                    // from index 7 - 2 = 5.
                    _gvcHiddenState = PART_gridViewTalralia.Columns[_gvcIndexState];
                    PART_gridViewTalralia.Columns.Remove(_gvcHiddenState);

                    _gvcIndexMode--;
                    _gvcIndexLevel--;
                    _gvcIndexTime--;
                    _gvcIndexParams--;
                }
                if (_gvcHiddenMode == null)
                {
                    _gvcHiddenMode = PART_gridViewTalralia.Columns[_gvcIndexMode];
                    PART_gridViewTalralia.Columns.Remove(_gvcHiddenMode);

                    _gvcIndexLevel--;
                    _gvcIndexTime--;
                    _gvcIndexParams--;
                }
                if (_gvcHiddenLevel == null)
                {
                    _gvcHiddenLevel = PART_gridViewTalralia.Columns[_gvcIndexLevel];
                    PART_gridViewTalralia.Columns.Remove(_gvcHiddenLevel);

                    _gvcIndexTime--;
                    _gvcIndexParams--;
                }

                if (_gvcHiddenTime == null)
                {
                    _gvcHiddenTime = PART_gridViewTalralia.Columns[_gvcIndexTime];
                    PART_gridViewTalralia.Columns.Remove(_gvcHiddenTime);

                    _gvcIndexParams--;
                }

                if (_gvcHiddenParams == null)
                {
                    _gvcHiddenParams = PART_gridViewTalralia.Columns[_gvcIndexParams];
                    PART_gridViewTalralia.Columns.Remove(_gvcHiddenParams);
                }
            }

            // Row 1 of the main panel is sized from the start-number, entry-time, auto-time and
            // noise controls: 30 pixels when any of them is visible, otherwise 0. This also runs
            // when model is null, using the visibilities left from the previous layout.
            if (PART_labelShlIndex.Visibility == Visibility.Visible ||
                PART_labelTimeEntry.Visibility == Visibility.Visible ||
                PART_labelShlTimeAuto.Visibility == Visibility.Visible ||
                PART_stackNoise1.Visibility == Visibility.Visible)
            {
                PART_gridMainPanel.RowDefinitions[1].Height = new GridLength(30);
            }
            else
            {
                PART_gridMainPanel.RowDefinitions[1].Height = new GridLength(0);
            }
            // Statistics are reloaded last so they apply to the view models that were just added.
            UpdateStatistics();

        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>Обновление привязки статистики датчиков</summary>
        ///////////////////////////////////////////////////////////////////////////
        private void UpdateStatistics()
        {
            // Called after SetModel, after a manual refresh and on each pass of the refresh cycle.
            // Each listed view model reloads its statistics. The noise panels are rebound only
            // when a diagnostic block exists and PART_labelNoise1 is visible, because their
            // getters read that block.
            foreach (var item in _radioShlViewModelColl)
            {
                item.ApplyStatistics();
            }

            MirevelDeviceModel model = Model;
            if (model != null)
            {
                if (model.Diag.BlockTalralia != null)
                {
                    if (PART_labelNoise1.Visibility == Visibility.Visible)
                    {
                        PART_stackNoise1.DataContext = null;
                        PART_stackNoise2.DataContext = null;
                        PART_stackNoise1.DataContext = this;
                        PART_stackNoise2.DataContext = this;
                    }
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>Обработка событий от нажатия картинок в столбцах статистики</summary>
        ///////////////////////////////////////////////////////////////////////////
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Toggles the clicked statistics image between 0.3 and full opacity. Any opacity other
            // than exactly 0.3 counts as on, so the first click dims the image. The equality test
            // holds because the stored value comes from the same 0.3 literal written below.
            Image img = sender as Image;
            if (img.Opacity == 0.3)
            {
                img.Opacity = 1;
            }
            else
            {
                img.Opacity = 0.3;
            }
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>Истема поиска свободного номера для датчика</summary>
        ///////////////////////////////////////////////////////////////////////////
        private bool FindFreePlace(MirevelDeviceModel model, out int freeplace, bool isChannel = false)
        {
            // Returns true with a one-based sensor number in freeplace, or false after telling the
            // user why. isChannel is only passed on to the prompt window.
            freeplace = -1;

            int count = model.GetRadioSensorsAbsoluteCount();

            if (_radioShlViewModelColl.Count < count)
            {
                // Valid numbers come right after the wired loops: min = GetShlsCount(Typ) + 1 +
                // ShleifsIndex, and max = min + capacity, which is exclusive. Example: 8 loops,
                // ShleifsIndex 0 and capacity 32 allow 9 to 40.
                int min = MirevelDeviceModelConst.GetShlsCount(model.Typ) + 1 + model.ShleifsIndex;
                int max = min + count;

                WindowPromt promt = new WindowPromt(
                    Application.Current.FindResource("enterSensorNumberFrom")?.ToString() + " "  + min + " " +
                    Application.Current.FindResource("before")?.ToString() + " " + (max-1),
                    false,
                    isChannel);


                // The first proposal is one above the highest listed number, and never below min.
                // With 9, 10 and 15 listed it is 16. Gaps below the highest number are used only
                // when that proposal reaches max.
                int uniqueNumberFreePlace = min;

                #region поиск уникального номера датчика для каждого найденного
                foreach (RadioSensorViewModel itm in _radioShlViewModelColl)
                {
                    if (itm.Number >= uniqueNumberFreePlace)
                    {
                        uniqueNumberFreePlace = itm.Number + 1;
                    }
                }
                #endregion поиск уникального номера датчика для каждого найденного

                #region поиск первого свободного ада\кода

                bool isSomeOccupied = false;

                // Searches upward from min for a number that is not listed and is not the hidden
                // second channel of a Livi key fob. isSomeOccupied records that at least one
                // unlisted number was skipped for that reason, which adds a second part to the
                // error text.
                if (uniqueNumberFreePlace >= max)
                {
                    uniqueNumberFreePlace = min;

                    while (uniqueNumberFreePlace < max)
                    {
                        if (IsSensorAlreadyExist(uniqueNumberFreePlace) == false)
                        {
                            // если для Livi есть брелки то проверяем не занят ли номер второго канала ключа
                            // чтобы нельзя было задать номера отдельно добавленных датчиков 
                            // с номерами второго канала существующего ключа брелка
                            if (!IsSensorAlreadyExistKFHidden(model, uniqueNumberFreePlace))
                            {
                                break;
                            }
                            else
                            {
                                isSomeOccupied = true;
                            }
                        }
                        uniqueNumberFreePlace++;
                    }
                }

                if (uniqueNumberFreePlace >= max)
                {
                    if (isSomeOccupied == true)
                    {
                        WindowMessageBox.ShowError(Application.Current.FindResource("errAddSens")?.ToString() + ", " + Application.Current.FindResource("errAddSensSomeOccupied")?.ToString());
                    }
                    else
                    {
                        WindowMessageBox.ShowError(Application.Current.FindResource("errAddSens")?.ToString());
                    }
                    return false;
                }
                // A proposal made from the highest number was not checked against key fob channels
                // here. The checks after the dialog cover that case.
                promt.Text = uniqueNumberFreePlace.ToString(); // вывод первоначального номера датчика
                #endregion поиск первого свободного ада\кода

                if (promt.ShowDialog() == true)
                {
                    try
                    {
                        // Convert.ToInt32 throws on empty or non-numeric text; the message is
                        // shown and no number is returned. The entry is then checked against the
                        // range, the listed numbers and the key fob channels, in that order, and
                        // each check has its own error.
                        uniqueNumberFreePlace = Convert.ToInt32(promt.Text);
                    }
                    catch (Exception ex)
                    {
                        WindowMessageBox.ShowError(ex.Message);
                        return false;
                    }

                    if (uniqueNumberFreePlace < min || uniqueNumberFreePlace >= max)
                    {
                        WindowMessageBox.ShowError(Application.Current.FindResource("valOutOfRange")?.ToString());
                        return false;
                    }

                    if (IsSensorAlreadyExist(uniqueNumberFreePlace))
                    {
                        WindowMessageBox.ShowError(Application.Current.FindResource("senNumDupl")?.ToString());
                        return false;
                    }

                    // если для Livi есть брелки то проверяем не занят ли номер второго канала ключа
                    // чтобы нельзя было задать номера отдельно добавленных датчиков 
                    // с номерами второго канала существующего ключа брелка
                    if (IsSensorAlreadyExistKFHidden(model, uniqueNumberFreePlace))
                    {
                        WindowMessageBox.ShowError(Application.Current.FindResource("errAddSensOccupied")?.ToString());
                        return false;
                    }

                    freeplace = uniqueNumberFreePlace;
                    return true;
                }
                return false;
            }
            else
            {
                // Reached when the list already holds as many sensors as the model has slots.
                WindowMessageBox.ShowWarning(Application.Current.FindResource("cantAddMore").ToString() + " " + count.ToString() + " " + Application.Current.FindResource("snsrs").ToString());
                return false;
            }
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>Истема поиска свободного номера для датчика</summary>
        ///////////////////////////////////////////////////////////////////////////
        private bool FindFreePlaceFlexible(MirevelDeviceModel model, out int freeplaceFlex)
        {
            // Offers every number 1..255 that GetShlsUsed reports as free for partition 0 and
            // preselects the lowest one. The result is the chosen entry minus one, a zero-based
            // position. The loop reads 255 entries, so shls must be at least that long. When
            // nothing is free, index stays -1 and that text is preselected.
            freeplaceFlex = -1;

            int razdel = 0;
            bool[] shls = model.GetShlsUsed(razdel, false);

            WindowPromt promt = new WindowPromt(Application.Current.FindResource("selectSensorNumberFromList").ToString(), true);
            int index = -1;
            for (int i = 0; i < 255; i++)
            {
                if (shls[i] == false)
                {
                    promt.PART_comboBox.Items.Add((i + 1).ToString());
                    if (index == -1)
                    {
                        index = i + 1;
                    }
                }
            }
            promt.PART_comboBox.SelectedValue = index.ToString();

            if (promt.ShowDialog() == true)
            {
                freeplaceFlex = promt.PART_comboBox.Text.ToIntEx() - 1;
                return true;
            }

            return false;
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>Применение модели датчика</summary>
        ///////////////////////////////////////////////////////////////////////////
        private void ApplyView(MirevelDeviceModel model, int sensorIdx, bool isOutletAdded)
        {
            // Shows one sensor slot after the model already holds its data. The cached view model
            // is created if needed and reloaded, its partition is adjusted, SetModel rebuilds the
            // list, listeners are told about a new output, and the slot is marked dirty.
            if (_radioShlViewModelAll[sensorIdx] == null)
            {
                _radioShlViewModelAll[sensorIdx] = new RadioSensorViewModel(this, sensorIdx);
            }

            _radioShlViewModelAll[sensorIdx].ApplyViewModel(model);

            RadioSensorViewModel viewModel = _radioShlViewModelAll[sensorIdx];

            // When the firmware supports partitions, the sensor keeps its selected partition only
            // if that bit is set in SelfRazdelMask; otherwise it gets the lowest set bit. Example:
            // mask 6 (bits 1 and 2) with partition 0 selected gives 1, and with 2 selected it
            // stays 2. With mask 0 nothing is assigned. IgnoreRazdelCheck is set around each
            // assignment and cleared right after it.
            if (model.Config.BlockPartite != null && model.Config.BlockPartite.IsSupportedByFirmware == true)
            {
                int razd = viewModel.RazdelItemSelected.ToIntEx();
                bool foundRazdel = true;
                for (int i = 0; i < 16; i++)
                {
                    if (i == razd)
                    {
                        if ((model.Config.BlockPartite.SelfRazdelMask & (1 << i)) != 0)
                        {
                            viewModel.IgnoreRazdelCheck = true;
                            viewModel.RazdelItemSelected = i.ToString();
                            viewModel.IgnoreRazdelCheck = false;
                            foundRazdel = false;
                            break;
                        }
                    }
                }
                if (foundRazdel == true)
                {
                    for (int i = 0; i < 16; i++)
                    {
                        if ((model.Config.BlockPartite.SelfRazdelMask & (1 << i)) != 0)
                        {
                            viewModel.IgnoreRazdelCheck = true;
                            viewModel.RazdelItemSelected = i.ToString();
                            viewModel.IgnoreRazdelCheck = false;
                            break;
                        }
                    }
                }
            }
            else
            {
                // Without partition support the selection is blanked, again with IgnoreRazdelCheck
                // set around the assignment.
                viewModel.IgnoreRazdelCheck = true;
                viewModel.RazdelItemSelected = "";
                viewModel.IgnoreRazdelCheck = false;
            }

            _radioShlViewModelColl.Add(viewModel);

            // SetModel empties the list and refills it from the model, and it also reads every
            // bound setting again.
            SetModel(model);

            // перевязываем датчики к новым выходам
            if (isOutletAdded == true)
            {
                if (CallbackTacticChanged != null)
                {
                    CallbackTacticChanged(this);
                }
            }

            // Marked dirty last, after the view and the listeners have been updated.
            model.SetDirtyRadioSensorAbsolute(sensorIdx);
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>Обработка событий от нажатия на кнопку добавления датчика</summary>
        ///////////////////////////////////////////////////////////////////////////
        private void buttonAdd_Click(object sender, RoutedEventArgs e)
        {
            // Adds a sensor in three stages. First a module must be set up. Then FindFreePlace
            // gives a free number and WindowSearchTalralia runs the device-side search. Finally
            // the found data is copied into the matching config slot and the config is written.
            MirevelDeviceModel model = Model;
            if (model == null || model.Config.BlockDvn == null)
            {
                WindowMessageBox.ShowError(Application.Current.FindResource("hubNot").ToString());
                return;
            }

            // можно добавлять только с прямого подключения, сначала настраиваем устройство для связи с тем проводом по которому все же то робим
            if (model.Typ == MirevelDeviceTyp.ASTRA_MMC || model.Typ == MirevelDeviceTyp.ASTRA_RM)
            {
                return;
            }

            // With no module and exactly one supported module (the no-module entry plus one more
            // in ModuleTable), that module is selected through the Module setter, which also
            // writes the config. If the protocol is still none afterwards, the write did not
            // complete and adding stops. With more modules the user has to choose one first.
            if (model.Config.BlockDvn.Proto == MirevelProto.PROTO_UN_NONE)
            {
                if (ModuleTable != null && ModuleTable.Items.Count == 2)
                {
                    Module = ModuleTable.Items[1].Value;
                    if (model.Config.BlockDvn.Proto == MirevelProto.PROTO_UN_NONE)
                    {
                        WindowMessageBox.ShowInformation("Не удалось сконфигурировать модуль, добавление отменено");
                        return;
                    }
                }
                else
                {
                    WindowMessageBox.ShowInformation("Выберите модуль");
                    return;
                }
            }

            int numberSensor = -1;

            int numberFlexible = -1;

            // sensorIndexBase is the same value as min in FindFreePlace, so sensorIndex is the
            // zero-based slot. Number 16 with base 9 gives slot 7.
            int sensorIndexBase = MirevelDeviceModelConst.GetShlsCount(model.Typ) + 1 + model.ShleifsIndex;
            if (FindFreePlace(model, out numberSensor) == true)
            {
                int sensorIndex = numberSensor - sensorIndexBase;

                WindowSearchTalralia windowSearch = new WindowSearchTalralia(model);

                // These four device types use the generic search, whatever their module protocol.
                if ((MirevelDeviceTyp.OKO_93 == model.Typ) || (MirevelDeviceTyp.OKO_101 == model.Typ) ||
                    (MirevelDeviceTyp.DGS_M4000 == model.Typ) || (MirevelDeviceTyp.OKO_104 == model.Typ))
                {
                    windowSearch.SensorCategory = 1;
                    windowSearch.SensorIndex = sensorIndex;
                    windowSearch.SensorOpKey = 0;
                    windowSearch.OpCode = RadioSensorOpCode.SensorSearch;
                    windowSearch.IsSkipPyroCategoryCompare = true;
                }
                else if (model.Config.BlockDvn.Proto == MirevelProto.PROTO_SRP_LI)
                {
                    windowSearch.SensorCategory = 1;
                    windowSearch.SensorIndex = sensorIndex;
                    windowSearch.SensorNumberFlex = numberFlexible;
                    windowSearch.SensorOpKey = 0;
                    windowSearch.OpCode = RadioSensorOpCode.LiviSearch;
                }
                else if (model.Config.BlockDvn.Proto == MirevelProto.PROTO_LEONARDO)
                {
                    windowSearch.SensorCategory = 1;
                    windowSearch.SensorIndex = sensorIndex;
                    windowSearch.SensorOpKey = 0;
                    windowSearch.OpCode = RadioSensorOpCode.SensorSearch; // Leonardo не валидирует поиск ра, не обязательно RadioSensorOpCode.LeoSearch;
                    windowSearch.IsSkipPyroCategoryCompare = true;
                }
                else
                {
                    if (model.Config.BlockDvn.IsTalralia2)
                    {
                        // Talralia2 asks for the link-test period before the search. The last choice
                        // is saved in Program.Config and preselected next time.
                        WindowPromt inputTimeLink = new WindowPromt(Application.Current.FindResource("enterTestTimePeriod").ToString(), true);
                        foreach (DranorixTimeLink val in Enum.GetValues(typeof(DranorixTimeLink)))
                        {
                            // Dranorix_Link_0 is never offered.
                            if (val != DranorixTimeLink.Dranorix_Link_0)
                            {
                                inputTimeLink.PART_comboBox.Items.Add(val.ToText());
                            }
                        }
                        inputTimeLink.PART_comboBox.SelectedValue = Program.Config.TalraliaSensTimeLink.ToText();
                        if (inputTimeLink.ShowDialog() != true)
                        {
                            return;
                        }

                        // The chosen text is matched back to an enum value by comparing ToText
                        // output. The match is set on the search and saved in Program.Config. If
                        // no text matches, TalraliaTimeLink is not set here.
                        foreach (DranorixTimeLink val in Enum.GetValues(typeof(DranorixTimeLink)))
                        {
                            if (inputTimeLink.PART_comboBox.Text == val.ToText())
                            {
                                windowSearch.TalraliaTimeLink = (ushort)val;
                                Program.Config.TalraliaSensTimeLink = val;
                                break;
                            }
                        }
                    }


                    // The physical address is the slot plus one. The logical address adds the
                    // wired loop count but not ShleifsIndex. Slot 7 with 8 loops gives AddrPhy 8
                    // and AddrLog 16.
                    windowSearch.TalraliaAddrPhy = sensorIndex + 1;
                    windowSearch.TalraliaAddrLog = MirevelDeviceModelConst.GetShlsCount(model.Typ) + sensorIndex + 1;
                    windowSearch.OpCode = RadioSensorOpCode.TalraliaSearch;
                }

                windowSearch.ShowDialog();

                // The model changes only if the search completed. A cancelled or failed search
                // just returns.
                if (windowSearch.AllComplete == true)
                {
                    bool isOutletAdded = false;

                    // The found data belongs to the model the search ran on, so if Model was
                    // replaced while the dialog was open, the result is dropped.
                    if (model != Model)
                    {
                        WindowMessageBox.ShowError("Состояние устройства изменилось с момента начала поиска датчика, повторите попытку");
                        return;
                    }

                    if (model.Config.BlockDvn.Proto == MirevelProto.AstraM)
                    {
                        // AstraM takes the found buffer and its detailed type override. KTS and
                        // water sensors are switched to Auto and Always.
                        DeviceBlockAstraMSensor sns = model.Config.BlockDvn.AstraM.Sensors[sensorIndex];
                        sns.Buffer = windowSearch.SensorFound.Buffer;
                        sns.Shl.TypDetailedOverride = windowSearch.SensorFound.Shl.TypDetailedOverride;
                        if (sns.Shl.IsMark_Kts == true)
                        {
                            sns.Shl.Auto = true;
                            sns.Shl.Always = true;
                        }
                        else if (sns.Shl.IsMark_Water == true)
                        {
                            sns.Shl.Auto = true;
                            sns.Shl.Always = true;
                        }
                        ApplyView(model, sensorIndex, false);

                    }
                    else if (model.Config.BlockDvn.Proto == MirevelProto.PROTO_SRP_LI)
                    {
                        // Для брелков придется подменять данные в полученном шлейфе в зависимости от канала и нажатой кнопки
                        foreach (LiviSearchInfo findResult in windowSearch.SensorLiviList)
                        {
                            // Only channel-1 results that the user selected and that have
                            // EnabledToAdd false are stored. Each one goes into its IndexAfterAdd
                            // slot.
                            if (findResult.LNumCh == (int)MirevelShlLiviCh.CHANNEL1 &&
                                findResult.SelectedToAdd == true && findResult.EnabledToAdd == false)
                            {
                                // Reset for each result, so only this sensor's type decides
                                // whether ApplyView raises CallbackTacticChanged.
                                isOutletAdded = false;

                                DeviceBlockLiviSensor sns = model.GetRadioSensorAbsolute(findResult.IndexAfterAdd);

                                sns.Buffer = findResult.DblSensor.Buffer;

                                if (sns.LiviIsKeyFob == true)
                                {
                                    // A key fob needs a second slot for channel 2. The largest
                                    // value in LiviBusyListInvisible is taken and removed, so the
                                    // next key fob in this loop gets a different slot. If the list
                                    // is empty, the first slot is reset with Factory and adding
                                    // stops.
                                    int found = -1;
                                    foreach (int candidate in windowSearch.LiviBusyListInvisible)
                                    {
                                        if (found == -1 || candidate > found)
                                        {
                                            found = candidate;
                                        }
                                    }

                                    if (found != -1)
                                    {
                                        windowSearch.LiviBusyListInvisible.Remove(found);
                                    }

                                    int numberKeyFobSecond = found;
                                    if (numberKeyFobSecond == -1)
                                    {
                                        sns.Factory();
                                        WindowMessageBox.ShowError("Нет свободного номера датчика для записи второго канала брелка, добавление отменено");
                                        return;
                                    }
                                    else
                                    {
                                        DeviceBlockLiviSensor sns2 = model.GetRadioSensorAbsolute(numberKeyFobSecond);
                                        sns2.LSrl = sns.LSrl;
                                        sns2.LNumCh = (byte)MirevelShlLiviCh.CHANNEL2;
                                        sns2.LTyp = sns.LTyp;
                                        sns2.KeyFobButtonsSetDefault();
                                    }
                                }

                                // Outlet, siren and relay types set isOutletAdded so listeners can
                                // re-link outputs. Shock and glass sensors get LPrm 30.
                                if (sns.LiviIsOutlet == true || sns.LiviIsSiren == true || sns.LiviIsRelay == true || sns.LTyp == (int)MirevelShlLiviTyp.RELAY_ON_OFF)
                                {
                                    isOutletAdded = true;
                                }
                                if (sns.LiviIsShock == true || sns.LiviIsGlass == true)
                                {
                                    sns.LPrm = 30;
                                }
                                ApplyView(model, findResult.IndexAfterAdd, isOutletAdded);

                                // каналы (вторые датчики) есть только у многоканальных датчиков, обязательно делая проверки
                                if (sns.LiviIsMultichannel == true)
                                {
                                    // ищем в списке датчиков для добавления второй канал (найденные после нажатия кнопки во время поиска) для того же датчика
                                    foreach (LiviSearchInfo findResultWpnd in windowSearch.SensorLiviList)
                                    {
                                        // Matching by serial ties a second channel pressed during
                                        // the search to its own device. The channel-2 slot copies
                                        // serial, time, flags and type from channel 1, takes the
                                        // water marks when needed, and then derives its detailed
                                        // types.
                                        if (findResultWpnd.LNumCh == (byte)MirevelShlLiviCh.CHANNEL2 &&
                                            findResultWpnd.SelectedToAdd == true &&
                                            findResultWpnd.LSrl == findResult.LSrl)
                                        {
                                            DeviceBlockLiviSensor sns2 = model.GetRadioSensorAbsolute(findResultWpnd.IndexAfterAdd);
                                            sns2.LSrl = sns.LSrl;
                                            sns2.LNumCh = (byte)MirevelShlLiviCh.CHANNEL2;
                                            sns2.LTime = sns.LTime;
                                            sns2.LFlgs = sns.LFlgs;
                                            sns2.LTyp = sns.LTyp;
                                            if (sns.LiviIsWaterLeak == true)
                                            {
                                                sns2.Shl.Auto = true;
                                                sns2.Shl.Always = true;
                                                sns2.Shl.IsMark_Water = true;
                                            }
                                            sns2.Shl.DecideShlTypDetailed();
                                            sns2.LiviDecideShlTypDetailed();
                                            ApplyView(model, findResultWpnd.IndexAfterAdd, false);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (model.Config.BlockDvn.Proto == MirevelProto.PROTO_LEONARDO)
                    {
                        DeviceBlockLeoSensor sns = model.Config.BlockDvn.Leo.Sensors[sensorIndex];
                        sns.Buffer = windowSearch.SensorFound.Buffer;
                        sns.Shl.TypDetailedOverride = windowSearch.SensorFound.Shl.TypDetailedOverride;
                        ApplyView(model, sensorIndex, false);
                    }
                    else
                    {
                        // Talralia results come from SensorTalraliaFound rather than SensorFound.
                        DeviceBlockTalraliaSensor sns = model.Config.BlockDvn.Talralia.Sensors[sensorIndex];
                        sns.Buffer = windowSearch.SensorTalraliaFound.Buffer;
                        sns.Shl.TypDetailedOverride = windowSearch.SensorTalraliaFound.Shl.TypDetailedOverride;
                        // These Param and ParamSiren values are set on every newly added Talralia
                        // sensor. They replace whatever the found buffer held.
                        sns.Param = 0x80;
                        sns.ParamSiren = 0x05;
                        // KTS and water-leak sensors are switched to Auto and Always and get the
                        // matching mark.
                        if (sns.IsKts == true)
                        {
                            sns.Shl.Auto = true;
                            sns.Shl.Always = true;
                            sns.Shl.IsMark_Kts = true;
                        }
                        else if (sns.IsWaterLeak == true)
                        {
                            sns.Shl.Auto = true;
                            sns.Shl.Always = true;
                            sns.Shl.IsMark_Water = true;
                        }
                        ApplyView(model, sensorIndex, false);
                    }



                    // One config write covers every sensor stored above.
                    SuggestWriteDVNConfig();
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>Проверка свободного номера для датчика</summary>
        ///////////////////////////////////////////////////////////////////////////
        private bool IsSensorAlreadyExist(int num)
        {
            // Checks only the numbers in the displayed list. Hidden key fob channels are checked
            // by IsSensorAlreadyExistKFHidden.
            foreach (RadioSensorViewModel itm in _radioShlViewModelColl)
            {
                if (itm.Number == num)
                {
                    return true;
                }
            }

            return false;
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>Проверка свободного номера для датчика Livi и брелка</summary>
        ///////////////////////////////////////////////////////////////////////////
        private bool IsSensorAlreadyExistKFHidden(MirevelDeviceModel model, int num)
        {
            // Livi only. The one-based number is turned into a slot with the same base as
            // FindFreePlace, and a number outside the slots counts as free. A slot counts as taken
            // when it holds a key fob (LTyp nonzero) on a nonzero channel. Example: base 9 and
            // number 20 check slot 11.
            if (model.Config.BlockDvn.Proto != MirevelProto.PROTO_SRP_LI)
            {
                return false;
            }

            int numPos = num - (MirevelDeviceModelConst.GetShlsCount(model.Typ) + 1 + model.ShleifsIndex);
            if (numPos < 0 || numPos >= model.GetRadioSensorsAbsoluteCount())
            {
                return false;
            }

            DeviceBlockLiviSensor keyFb = model.GetRadioSensorAbsolute(numPos);
            if (keyFb.LTyp != 0 && keyFb.LiviIsKeyFob == true && keyFb.LNumCh != 0)
            {
                return true;
            }

            return false;
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>Обработка событий от нажатия на кнопку удаления датчика</summary>
        ///////////////////////////////////////////////////////////////////////////
        private void buttonDel_Click(object sender, RoutedEventArgs e)
        {
            // Deletes the selected sensors. For Livi the other channels of each selected primary
            // sensor are added, the user confirms, and each sensor is deleted on the device where
            // its protocol needs that, then cleared in the model. A failed dialog, a changed
            // Model, or a Yes to a router or routing question stops the loop, and sensors handled
            // before that stay deleted.
            List<RadioSensorViewModel> listToDelete = new List<RadioSensorViewModel>();

            foreach (RadioSensorViewModel itm in PART_listView.SelectedItems)
            {
                listToDelete.Add(itm);
            }

            if (listToDelete.Count > 0)
            {
                MirevelDeviceModel model = Model;
                if (model == null)
                {
                    WindowMessageBox.ShowError(Application.Current.FindResource("hubNot").ToString());
                    return;
                }

                if (model.Typ == MirevelDeviceTyp.ASTRA_MMC || model.Typ == MirevelDeviceTyp.ASTRA_RM)
                {
                    return;
                }

                // For each selected sensor on channel 0, every listed sensor with the same serial
                // and a nonzero channel is added once. A channel selected on its own is not
                // expanded.
                if (model.Config.BlockDvn.Proto == MirevelProto.PROTO_SRP_LI)
                {
                    List<RadioSensorViewModel> additionalSensors = new List<RadioSensorViewModel>();
                    foreach (var sensorToDelete in listToDelete)
                    {
                        if (sensorToDelete.NumberChannel == 0)
                        {
                            foreach (RadioSensorViewModel sensor in PART_listView.Items)
                            {
                                if (sensor.NumberChannel != 0)
                                {
                                    if (sensor.SerialNumber == sensorToDelete.SerialNumber)
                                    {
                                        additionalSensors.Add(sensor);
                                    }
                                }
                            }
                        }
                    }

                    foreach (var sensorToDelete in additionalSensors)
                    {
                        if (listToDelete.Contains(sensorToDelete) == false)
                        {
                            listToDelete.Add(sensorToDelete);
                        }
                    }
                }



                MessageBoxResult res;
                if (listToDelete.Count > 1)
                {
                    res = WindowMessageBox.ShowQuestion(Application.Current.FindResource("removeSensor")?.ToString() + "?");
                }
                else
                {
                    res = WindowMessageBox.ShowQuestion(Application.Current.FindResource("removeSensor")?.ToString() + "?");
                }

                if (res == MessageBoxResult.Yes)
                {
                    bool updated = false;
                    bool outReset = false;

                    for (int i = 0; i < listToDelete.Count; i++)
                    {
                        // ASTRA_M is chosen by device type and deletes through the device with
                        // index AdrLog - 1. A sensor the device reports as already deleted does
                        // not set updated.
                        if (model.Typ == MirevelDeviceTyp.ASTRA_M)
                        {
                            WindowSearchTalralia windowSearch = new WindowSearchTalralia(model);
                            windowSearch.SensorCategory = 1;
                            windowSearch.SensorIndex = listToDelete[i].AdrLog - 1;
                            windowSearch.SensorOpKey = 4; // "delete"
                            windowSearch.OpCode = RadioSensorOpCode.SensorDelete;
                            windowSearch.ShowDialog();
                            if (windowSearch.AllComplete == false)
                            {
                                break;
                            }
                            if (model != Model)
                            {
                                WindowMessageBox.ShowError("Состояние устройства изменилось с момента начала удаления датчика, повторите попытку");
                                break;
                            }
                            if (windowSearch.AllCompleteAlreadyDeleted == false)
                            {
                                updated = true;
                            }
                        }
                        else if (model.Config.BlockDvn.Proto == MirevelProto.PROTO_SRP_LI)
                        {
                            WindowSearchTalralia windowSearch = new WindowSearchTalralia(model);
                            // Only channel-0 sensors go to the device, with index AdrLog - loop
                            // count - 1. Extra channels are cleared locally and always count as
                            // updated. Outlet, relay and siren types set outReset so remote
                            // outputs are reset and re-linked afterwards.
                            if (listToDelete[i].NumberChannel == 0)
                            {
                                windowSearch.SensorCategory = 1;
                                windowSearch.SensorIndex = listToDelete[i].AdrLog - MirevelDeviceModelConst.GetShlsCount(model.Typ) - 1;
                                windowSearch.SensorOpKey = 4; // "delete"
                                windowSearch.OpCode = RadioSensorOpCode.LiviDelete;
                                windowSearch.ShowDialog();
                                if (windowSearch.AllComplete == false)
                                {
                                    break;
                                }
                                if (model != Model)
                                {
                                    WindowMessageBox.ShowError("Состояние устройства изменилось с момента начала удаления датчика, повторите попытку");
                                    break;
                                }

                            }
                            else
                            {
                                updated = true;
                            }
                            if (listToDelete[i].TypDetailedStr == Attributes.ToText(MirevelShlTypDetailed.OUTLET) ||
                                listToDelete[i].TypDetailedStr == Attributes.ToText(MirevelShlTypDetailed.RELAY) ||
                                listToDelete[i].TypDetailedStr == Attributes.ToText(MirevelShlTypDetailed.SIREN))
                            {
                                outReset = true;
                            }
                            if (windowSearch.AllCompleteAlreadyDeleted == false)
                            {
                                updated = true;
                            }
                        }
                        else if (model.Config.BlockDvn.Proto == MirevelProto.PROTO_LEONARDO)
                        { // применяется как TalraliaSensorDelete
                            // Leonardo deletes through the device the same way, with the same
                            // index formula as Livi.
                            WindowSearchTalralia windowSearch = new WindowSearchTalralia(model);

                            windowSearch.SensorCategory = 1;
                            windowSearch.SensorIndex = listToDelete[i].AdrLog - MirevelDeviceModelConst.GetShlsCount(model.Typ) - 1;
                            windowSearch.SensorOpKey = 4; // "delete"
                            windowSearch.OpCode = RadioSensorOpCode.SensorDelete;
                            windowSearch.ShowDialog();
                            if (windowSearch.AllComplete == false)
                            {
                                break;
                            }
                            if (model != Model)
                            {
                                WindowMessageBox.ShowError("Состояние устройства изменилось с момента начала удаления датчика, повторите попытку");
                                break;
                            }
                            if (windowSearch.AllCompleteAlreadyDeleted == false)
                            {
                                updated = true;
                            }

                        }
                        else
                        {
                            // A router with attached sensors asks first. Yes stops the loop so the
                            // user can remove those sensors; No detaches them with
                            // ResetAttachedSensors and goes on. A routed sensor likewise stops on
                            // Yes so its routing can be cleared first, and on No it is deleted
                            // anyway. Talralia sensors are only cleared locally and reach the
                            // device with the config write.
                            bool shlIsRouter = listToDelete[i].IsRouterWithAttachedSensors();
                            if (shlIsRouter == true)
                            {
                                if (WindowMessageBox.ShowQuestion("Для правильного удаления роутера №" + (listToDelete[i].AdrLog + model.ShleifsIndex).ToString() + " удалите все датчики которые привязаны к нему.\nДействовать по рекомендации?")
                                    == MessageBoxResult.Yes)
                                {
                                    break;
                                }
                                else
                                {
                                    listToDelete[i].ResetAttachedSensors();
                                }
                            }

                            // попроавляем поле Routing перед удалением для того чтобы сообщить о правильном удалении лишь для датчиков
                            if (listToDelete[i].Routing != "Не используется" && listToDelete[i].Routing != "")
                            {
                                if (WindowMessageBox.ShowQuestion("Для правильного удаления датчика №" + (listToDelete[i].AdrLog + model.ShleifsIndex).ToString() + " установите параметр 'Маршрутизация' в значение 'Не используется'.\nДействовать по рекомендации?")
                                    == MessageBoxResult.Yes)
                                {
                                    break;
                                }
                            }
                            updated = true;
                        }

                        if (model.Config.BlockDvn.Proto == MirevelProto.PROTO_SRP_LI)
                        {
                            // Deleting a Livi key fob's channel-1 slot also factory-resets every
                            // other slot with the same serial and a different channel, including
                            // the hidden channel-2 slot that is not in the list. Each reset slot
                            // is marked dirty.
                            int keyFb = listToDelete[i].Index;
                            DeviceBlockLiviSensor sns = model.GetRadioSensorAbsolute(keyFb);
                            if (sns.LiviIsKeyFob == true && sns.LNumCh == (int)MirevelShlLiviCh.CHANNEL1)
                            {
                                int maxSensors = model.GetRadioSensorsAbsoluteCount();
                                for (int snsWrkIdx = 0; snsWrkIdx < maxSensors; snsWrkIdx++)
                                {
                                    DeviceBlockLiviSensor shlWrk = model.GetRadioSensorAbsolute(snsWrkIdx);
                                    if (snsWrkIdx != keyFb && shlWrk.LSrl == sns.LSrl && shlWrk.LNumCh != (int)MirevelShlLiviCh.CHANNEL1)
                                    {
                                        shlWrk.Factory();
                                        model.SetDirtyRadioSensorAbsolute(snsWrkIdx);
                                    }
                                }
                            }
                        }

                        // SensorClear empties the slot through the view model. The view model
                        // stays in _radioShlViewModelAll for reuse.
                        listToDelete[i].SensorClear();
                        _radioShlViewModelColl.Remove(listToDelete[i]);
                    }



                    // SetModel rebuilds the list from the model. The config is written only if
                    // some deletion changed the model. When an output type was removed, unused
                    // remote outputs are reset and listeners are told first.
                    SetModel(model);

                    if (updated == true)
                    {
                        if (outReset == true)
                        {
                            model.SetAllUnusedRemoteOutsToUnknown();

                            // перевязываем датчики к новым выходам
                            if (CallbackTacticChanged != null)
                            {
                                CallbackTacticChanged(this);
                            }
                        }

                        model.SetDirtyRadioSensorAbsolute(-1);
                        SuggestWriteDVNConfig();
                    }
                }
            }
            else
            {
                WindowMessageBox.ShowInformation(Application.Current.FindResource("toRemoveOneOrMoreSensorsMakeSelectionFromListThenClickDelete").ToString());
            }
        }

        private void ItemDel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The command reuses the button handler, which reads neither argument, so passing null
            // is harmless.
            buttonDel_Click(null, null);
            e.Handled = true;
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>Обработка событий от нажатия на кнопку обновления списка датчиков</summary>
        ///////////////////////////////////////////////////////////////////////////
        private void PART_buttonRefresh_Click(object sender, RoutedEventArgs e)
        {
            MirevelDeviceModel model = Model;
            if (model == null)
            {
                WindowMessageBox.ShowError(Application.Current.FindResource("hubNot").ToString());
                return;
            }
            // Runs one modal sensor refresh on DeviceSti when it is set, otherwise on the model,
            // addressed by model.Addr. The statistics are then reloaded from the refreshed data.
            WindowWriteReadBase windowAction = new WindowWriteReadBase(DeviceBaseOperation.RefreshSensors, model.DeviceSti ?? model);
            windowAction.Rs485Adr = model.Addr;
            windowAction.ShowDialog();

            UpdateStatistics();
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>Старт таймера обнаружения зваершения время ожидания списка устройств</summary>
        ///////////////////////////////////////////////////////////////////////////
        private void RefreshTimerStart()
        {
            // Arms one 60 second timeout. A second call while it is armed does nothing, which is
            // why RefrCycleStart stops it first to restart the countdown.
            if (_timerRefreshTimeout == null)
            {
                _timerRefreshTimeout = new DispatcherTimer();
                _timerRefreshTimeout.Interval = new TimeSpan(0, 0, 0, 60, 0);
                _timerRefreshTimeout.Tick += OnRefreshTimeout;
                _timerRefreshTimeout.Start();
            }
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>Остановка таймера обнаружения завершения времени ожидания списка устройств</summary>
        ///////////////////////////////////////////////////////////////////////////
        private void RefreshTimerStop()
        {
            // Safe to call when nothing is armed. Clearing the field lets RefreshTimerStart arm a
            // new timer.
            if (_timerRefreshTimeout != null)
            {
                _timerRefreshTimeout.Stop();
                _timerRefreshTimeout.Tick -= OnRefreshTimeout;
                _timerRefreshTimeout = null;
            }
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>Реакция на завершения времени ожидания списка устройств</summary>
        ///////////////////////////////////////////////////////////////////////////
        private void OnRefreshTimeout(object sender, EventArgs e)
        {
            // When the timeout fires, the cycle and the timeout are both stopped. If the user
            // answers OK, the cycle starts again with a fresh 60 seconds.
            RefrCycleStop();
            if (WindowMessageBox.ShowInformation(Application.Current.FindResource("toRefreshMonitor").ToString()) == MessageBoxResult.OK)
            {
                RefrCycleStart();
            }
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>Реакция на нажатие на кнопку автоматического обновления</summary>
        ///////////////////////////////////////////////////////////////////////////
        private void PART_checkBoxRefreshCycle_Click(object sender, RoutedEventArgs e)
        {
            // The checkbox state alone decides whether the cycle starts or stops.
            if (PART_checkBoxRefreshCycle.IsChecked == true)
            {
                RefrCycleStart();
            }
            else
            {
                RefrCycleStop();
            }
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>Старт таймера автоматического обновления</summary>
        ///////////////////////////////////////////////////////////////////////////
        public void RefrCycleStart()
        {
            // The refresh window and the 100 ms cycle timer are created only when none exist, so
            // calling this while the cycle runs only restarts the timeout. The manual refresh
            // button is disabled while the cycle owns the window.
            MirevelDeviceModel model = Model;
            if (model == null)
            {
                WindowMessageBox.ShowError(Application.Current.FindResource("hubNot").ToString());
                return;
            }

            if (_windowRefreshCycle == null)
            {
                _windowRefreshCycle = new WindowWriteReadBase(DeviceBaseOperation.RefreshSensors, model.DeviceSti ?? model);
                _windowRefreshCycle.Rs485Adr = model.Addr;
                _stateRefreshCycle = 0;

                _timerRefreshCycle = new DispatcherTimer();
                _timerRefreshCycle.Interval = new TimeSpan(0, 0, 0, 0, 100);
                _timerRefreshCycle.Tick += OnTimerRefreshCycle;
                _timerRefreshCycle.Start();

                PART_buttonRefresh.IsEnabled = false;
            }

            RefreshTimerStop();
            // When mirevel.ini is present in the program folder, no timeout is armed and the
            // cycle runs until it is stopped.
            if (File.Exists(Program.DirName + "\\mirevel.ini") == false)
            {
                RefreshTimerStart();
            }
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>Остановка таймера автоматического обновления</summary>
        ///////////////////////////////////////////////////////////////////////////
        public void RefrCycleStop()
        {
            // The timeout is stopped first so it cannot fire after the cycle is gone.
            RefreshTimerStop();

            if (_timerRefreshCycle != null)
            {
                _timerRefreshCycle.Stop();
                _timerRefreshCycle.Tick -= OnTimerRefreshCycle;
                _timerRefreshCycle = null;

                // The worker thread is stopped only while it is running; ThreadBase is null
                // between refreshes.
                if (_windowRefreshCycle.ThreadBase != null)
                {
                    _windowRefreshCycle.StopThread();
                }
                _windowRefreshCycle = null;

                PART_buttonRefresh.IsEnabled = true;
            }
        }

        ///////////////////////////////////////////////////////////////////////////
        ///<summary>/brief Обработка событий от нажатия на ссылку маршрутизации</summary>
        ///////////////////////////////////////////////////////////////////////////
        private void RoutingClick(object sender, RoutedEventArgs e)
        {
            TextLink textLink = sender as TextLink;
            if (textLink != null)
            {
                MirevelDeviceModel model = Model;
                if (model == null)
                {
                    WindowMessageBox.ShowError(Application.Current.FindResource("hubNot").ToString());
                    return;
                }

                // The link's Tag holds the absolute sensor index. It is used for both the
                // view-model cache and the Talralia sensor table.
                int sensInd = (int)textLink.Tag;

                WindowPromt promtRouteReq = new WindowPromt("Маршрутизация датчика №" + _radioShlViewModelAll[sensInd].Number, true, false);
                promtRouteReq.PART_comboBox.Items.Add("Не используется");

                List<DeviceBlockTalraliaSensor> routerList = model.Config.BlockDvn.Talralia.GetRouterList();
                // The routing link exists only for RSR, so this uses the Talralia sensor table.
                DeviceBlockTalraliaSensor sensor = model.Config.BlockDvn.Talralia.Sensors[sensInd];
                byte currentAdrPhyRouter = sensor.AdrPhyRouter;

                // An unrouted sensor may pick any router. A routed one is offered only "not used"
                // and its current router, so moving it to another router takes an unroute first.
                if (currentAdrPhyRouter == 0)
                {
                    foreach (DeviceBlockTalraliaSensor router in routerList)
                    {
                        promtRouteReq.PART_comboBox.Items.Add("Через №" + (router.AdrLog + model.ShleifsIndex));
                    }
                    promtRouteReq.PART_comboBox.SelectedValue = "Не используется";
                }
                else
                {
                    string currentRouterAdr = "Через №" + (model.Config.BlockDvn.Talralia.GetRouterAddrLog(currentAdrPhyRouter) + model.ShleifsIndex);
                    promtRouteReq.PART_comboBox.Items.Add(currentRouterAdr);
                    promtRouteReq.PART_comboBox.SelectedValue = currentRouterAdr;
                }

                if (promtRouteReq.ShowDialog() == true)
                {
                    bool isRouterSet = false;
                    byte selectedNumberPhy = 0;
                    // The selected text is matched back to a router by building the same label
                    // again. "Not used" leaves selectedNumberPhy at 0. Choosing the setting that
                    // is already in place returns with nothing done.
                    if (promtRouteReq.PART_comboBox.Text != "Не используется")
                    {
                        foreach (DeviceBlockTalraliaSensor router in routerList)
                        {
                            if (promtRouteReq.PART_comboBox.Text == ("Через №" + (router.AdrLog + model.ShleifsIndex)))
                            {
                                selectedNumberPhy = router.AdrPhy;
                                isRouterSet = true;
                                break;
                            }
                        }
                    }

                    if (selectedNumberPhy == currentAdrPhyRouter)
                    {
                        return;
                    }

                    // When unrouting, currentAdrPhyRouter keeps the old router, so
                    // WindowRouteTalralia is told which router to detach from. Example: routed via
                    // physical 12, choosing "not used" calls it with 12 and isRouterSet false.
                    if (isRouterSet == true)
                    {
                        currentAdrPhyRouter = selectedNumberPhy;
                    }

                    {
                        WindowRouteTalralia windowRouteSensorToRouter = new WindowRouteTalralia(model, sensor.AdrPhy, currentAdrPhyRouter, isRouterSet);
                        if (isRouterSet == true)
                        {
                            windowRouteSensorToRouter.Title = "Добавление датчика №" + _radioShlViewModelAll[sensInd].Number
                                + " роутеру №" + (model.Config.BlockDvn.Talralia.GetRouterAddrLog(currentAdrPhyRouter) + model.ShleifsIndex);
                        }
                        else
                        {
                            windowRouteSensorToRouter.Title = Application.Current.FindResource("removingSensor").ToString() + " №" + _radioShlViewModelAll[sensInd].Number
                                + " из роутера №" + (model.Config.BlockDvn.Talralia.GetRouterAddrLog(currentAdrPhyRouter) + model.ShleifsIndex);
                        }

                        windowRouteSensorToRouter.ShowDialog();
                        // Only a completed window changes AdrPhyRouter and writes the config. The
                        // panel is redrawn either way so the routing column matches the model.
                        if (windowRouteSensorToRouter.AllComplete == true)
                        {
                            if (windowRouteSensorToRouter.RouteResult == DranorixRouteState.DranorixRouteSet)
                            {
                                sensor.AdrPhyRouter = currentAdrPhyRouter;
                            }
                            else if (windowRouteSensorToRouter.RouteResult == DranorixRouteState.DranorixRouteUnset)
                            {
                                sensor.AdrPhyRouter = 0;
                            }

                            model.SetDirtyRadioSensorAbsolute(-1);
                            SuggestWriteDVNConfig();
                        }

                        SetModel(model);
                    }
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>Запрос на чтение и сохранение конфигурации</summary>
        ///////////////////////////////////////////////////////////////////////////
        private bool SuggestWriteDVNConfig()
        {
            // Clears pending block operations on the root device (DeviceSti when set, otherwise
            // the model), marks BlockDvn for writing and runs a modal Command operation. Callers
            // must already have checked that BlockDvn exists. The result is AllComplete, which the
            // Module setter uses to decide whether to revert.
            MirevelDeviceModel model = Model;
            if (model == null)
            {
                WindowMessageBox.ShowError(Application.Current.FindResource("hubNot").ToString());
                return false;
            }

            if (model.DeviceSti != null)
            {
                model.DeviceSti.RecursiveBlockOperationClear();
            }
            else
            {
                model.RecursiveBlockOperationClear();
            }
            model.Config.BlockDvn.IsWrite = true;

            WindowWriteReadBase writeDvn = new WindowWriteReadBase(
                DeviceBaseOperation.Command,
                model.DeviceSti ?? model); // перезапись основных настроек устройства и вкладки АВТО
            writeDvn.ShowDialog();

            return writeDvn.AllComplete;
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>Для компоновки и деинициализации страницы</summary>
        ///////////////////////////////////////////////////////////////////////////
        private void talraliaControlName_Loaded(object sender, RoutedEventArgs e)
        {
            // Redraws on every load. The control can be unloaded and loaded again with the same
            // Model, and the property callback fires only when the value changes.
            SetModel(Model);
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>Для компоновки и деинициализации страницы</summary>
        ///////////////////////////////////////////////////////////////////////////
        private void talraliaControlName_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stops polling and unchecks the box so the next load starts with the cycle idle.
            RefrCycleStop();
            PART_checkBoxRefreshCycle.IsChecked = false;
        }

        private void PART_buttonTalraliaShlIndex_Click(object sender, RoutedEventArgs e)
        {
            // Lets the user move this device's block of sensor numbers to another start, offering
            // only starts where the whole block fits.
            MirevelDeviceModel model = Model;
            if (model == null)
            {
                WindowMessageBox.ShowError("Устройство не выбрано, ошибка изменения начального номера датчиков");
                return;
            }

            // Used numbers come from DeviceSti when it is set, for the model's own partition.
            MirevelDeviceModel modelOri = model.DeviceSti != null ? model.DeviceSti : model;

            int razdel = model.Razdel;
            bool[] shls = modelOri.GetShlsUsed(razdel, false);

            WindowPromt windowPromt = new WindowPromt("Выбор начального номера датчика", true, false);
            int shlIndex = TalraliaShlIndex.ToIntEx(10) - 1;
            // A start i is offered when the cnt slots from i fit below 255 and none of them is in
            // use outside the block this device holds now, [shlIndex, shlIndex + cnt). Example:
            // cnt 4, shlIndex 10 and slot 3 in use: start 0 fails at slot 3, while start 8 passes
            // because slots 10 and 11 are its own.
            for (int i = 0; i < 255; i++)
            {
                int j = 0;
                int cnt = MirevelDeviceModelConst.GetShlsCount(model.Typ);
                // OKO_72 and ASTRA_M reserve the module's maximum sensor count instead of the
                // device's loop count.
                if (model.Typ == MirevelDeviceTyp.OKO_72 || model.Typ == MirevelDeviceTyp.ASTRA_M)
                {
                    cnt = model.Config.BlockDvn.GetRadioSensorsMaxCount();
                }
                for (j = 0; j < cnt; j++)
                {
                    if (i + j >= 255 ||
                        (shls[i + j] == true && (i + j < shlIndex || i + j >= (shlIndex + cnt))))
                    {
                        break;
                    }
                }
                if (j >= cnt)
                {
                    windowPromt.PART_comboBox.Items.Add((i + 1).ToString());
                }
            }
            windowPromt.PART_comboBox.SelectedValue = (shlIndex + 1).ToString();

            if (windowPromt.ShowDialog()==true)
            {
                // Goes through TalraliaShlIndex, which stores the number minus one in
                // ShleifsIndex, then redraws so the numbers and ranges use the new base.
                TalraliaShlIndex = windowPromt.PART_comboBox.Text;
                SetModel(model);
            }
        }

        private void Button_KeyFobSettingsClick(object sender, RoutedEventArgs e)
        {
            // The button Tag carries the key fob slot index. int.Parse throws if the Tag is not a
            // number, and negative values are refused below.
            int keyFob = int.Parse(((Button)sender).Tag.ToString());

            MirevelDeviceModel model = Model;
            if (model == null)
            {
                WindowMessageBox.ShowError(Application.Current.FindResource("hubNot").ToString());
                return;
            }

            if (keyFob < 0)
            {
                WindowMessageBox.ShowError("Неправильный номер брелка");
                return;
            }

            WindowKeyFob windowKeyFob = new WindowKeyFob(keyFob, model);
            windowKeyFob.ShowDialog();
        }

        private void OnChangeFlexibleShlNumberClick(object sender, RoutedEventArgs e)
        {

        }

        public void ReleaseViewModelsForLanguageChange()
        {
            // Dropping the table makes the next SetModel rebuild it, so its labels are looked up
            // again from the current resources.
            NotifyActivityLossTable = null;
        }
    }
}
