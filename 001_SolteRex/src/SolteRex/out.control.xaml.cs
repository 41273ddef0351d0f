/*
 * Shows and edits a device model's outputs in a grid view whose optional columns are removed and
 * reinserted to fit the device. A new Model, the Loaded event or a 100 ms one-shot timer calls
 * SetModel. SetModel picks rows from a fixed pool of 64 output view models, applies the model to
 * each, and then calls ListColumnsArrange to adjust the columns from those rows and the
 * configuration. Each optional column is tracked by a removed-column field and the index it
 * occupies, and every removal or insertion shifts the indices of the columns after it. Click and
 * combo handlers open dialogs, copy attributes across rows and schedule the delayed rebuild.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace SolteRex
{
    /// <summary>
    /// Логика взаимодействия для OutControl.xaml
    /// </summary>
    public partial class OutControl : UserControl
    {
        /// <summary>
        /// Временно задан постоянный размер константами с соответствию одит XAML
        /// </summary>
        const int ATTR_WIDTH_SMALL = 80;// без пиктограмм
        /// <summary>
        /// SetModel applies both widths to AttrWidth, choosing the big one whenever BlockOutputs2
        /// or BlockOutputs2Remote is present.
        /// </summary>
        const int ATTR_WIDTH_BIG = 210;// с пиктограмм

        /// <summary>
        /// Fixed pool of 64 row view models, one per output position, created once in the
        /// constructor and reused on every rebuild. SetModel indexes it directly by output
        /// position, so common plus remote outputs must fit in these 64 entries.
        /// </summary>
        ObservableCollection<OutputsViewModel> _outputsViewModelAll;
        /// <summary>
        /// The rows actually shown. SetModel clears and refills it from the pool and makes it the
        /// control's DataContext. ListColumnsArrange, the partition handler and OutAttribSetGroup
        /// iterate only these rows.
        /// </summary>
        ObservableCollection<OutputsViewModel> _outputsViewModelColl;
        /// <summary>
        /// Device being edited, stored in ModelProperty. Every change of value, including to null,
        /// goes through OnModelPropertyChanged into SetModel, which rebuilds rows and columns.
        /// </summary>
        public MirevelDeviceModel Model
        {
            get { return (MirevelDeviceModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }
        /// <summary>
        /// When true, SetModel shows five extension outputs instead of the device's own outputs,
        /// and ListColumnsArrange also checks their tactics. It is read only during a rebuild, so a
        /// change takes effect at the next SetModel, for example from Loaded or the update timer.
        /// </summary>
        public bool IsForExtensionDevice { get; set; }
        /// <summary>
        /// Raised by OnCallbackTacticChanged with this control as argument, just before the
        /// deferred rebuild is scheduled.
        /// </summary>
        public event OutControlTacticChangedHandler CallbackTacticChanged;

        /// <summary>
        /// Each optional column has a pair of fields. The _gvcHidden field holds the GridViewColumn
        /// while it is removed from PART_gridViewOutput and is null while the column is shown. The
        /// _gvcIndex field holds the position the column occupies, or will be reinserted at, in the
        /// current Columns collection. Removing a column decrements the index of every column to
        /// its right, and reinserting one increments them. All indices stay valid only if every
        /// change keeps this bookkeeping.
        /// </summary>
        GridViewColumn _gvcHiddenWorkMode;
        int _gvcIndexWorkMode;
        GridViewColumn _gvcHiddenTime;
        int _gvcIndexTime;
        GridViewColumn _gvcHiddenTermoIndex;
        int _gvcIndexTermoIndex;
        GridViewColumn _gvcHiddenTermoMin;
        int _gvcIndexTermoMin;
        GridViewColumn _gvcHiddenTermoMax;
        int _gvcIndexTermoMax;
        GridViewColumn _gvcHiddenTermoTarget;
        int _gvcIndexTermoTarget;
        GridViewColumn _gvcHiddenTermoGister;
        int _gvcIndexTermoGister;
        GridViewColumn _gvcHiddenTermoPurpose;
        int _gvcIndexTermoPurpose;
        GridViewColumn _gvcHiddenControl;
        int _gvcIndexControl;
        GridViewColumn _gvcHiddenControlBreak;
        int _gvcIndexControlBreak;
        GridViewColumn _gvcHiddenControlShort;
        int _gvcIndexControlShort;
        GridViewColumn _gvcHiddenControlWhenActive;
        int _gvcIndexControlWhenActive;
        GridViewColumn _gvcHiddenRestartOnNewEvent;
        int _gvcIndexRestartOnNewEvent;
        GridViewColumn _gvcHiddenPlayTillTheEnd;
        int _gvcIndexPlayTillTheEnd;
        GridViewColumn _gvcHiddenInvert;
        int _gvcIndexInvert;
        GridViewColumn _gvcHiddenAttrib;
        int _gvcIndexAttrib;
        GridViewColumn _gvcHiddenRazdel;
        int _gvcIndexRazdel;
        GridViewColumn _gvcHiddenPushButtons;
        int _gvcIndexPushButtons;

        /// <summary>
        /// Changes of Model invoke OnModelPropertyChanged. No default value is given, so Model
        /// starts as null.
        /// </summary>
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register("Model", typeof(MirevelDeviceModel), typeof(OutControl),
            new PropertyMetadata(OnModelPropertyChanged));

        /// <summary>
        /// Expose the shared GuiImages icon sources as instance properties. Each get reads the
        /// Source of the shared image again.
        /// </summary>
        public ImageSource OutSoundEnterPng { get { return GuiImages.OutSoundEnter.Source; } }
        public ImageSource OutSoundExitPng { get { return GuiImages.OutSoundExit.Source; } }
        public ImageSource SirenGuardPng { get { return GuiImages.ShlGuard.Source; } }
        public ImageSource SirenFirePng { get { return GuiImages.ShlFire.Source; } }
        public ImageSource SirenSuppressPng { get { return GuiImages.ShlSuppress.Source; } }
        public ImageSource SirenLinkPng { get { return GuiImages.ShlLink.Source; } }
        public ImageSource TechTechPng { get { return GuiImages.ShlTech.Source; } }
        public ImageSource TechWaterPng { get { return GuiImages.ShlWaterLeak.Source; } }
        public ImageSource TechGasPng { get { return GuiImages.ShlGasLeak.Source; } }

        /// <summary>
        /// Width of the attribute area, switched by SetModel between the small and big constants.
        /// As a dependency property, its changes reach any bindings.
        /// </summary>
        public int AttrWidth
        {
            get { return (int)GetValue(AttrWidthProperty); }
            set { SetValue(AttrWidthProperty, value); }
        }
        public static readonly DependencyProperty AttrWidthProperty =
            DependencyProperty.Register("AttrWidth", typeof(int), typeof(OutControl), new PropertyMetadata(ATTR_WIDTH_SMALL));


        /// <summary>
        /// Translates between the stored BlockOutputs2.CtrlPeriod value and a zero-based list
        /// position. The getter maps 1, 3, 6, 30, 60, 90, 180 and 360 to positions 0 to 7. It
        /// returns -1 for any other stored value, a null Model or a missing BlockOutputs2. For
        /// example, a stored 60 reads as 4, and selecting position 4 writes 60 back.
        /// </summary>
        public int CtrlPeriod
        {
            get
            {
                MirevelDeviceModel model = Model;
                if (model != null && model.Config.BlockOutputs2 != null)
                {
                    switch (model.Config.BlockOutputs2.CtrlPeriod)
                    {
                        case 1: return 0;
                        case 3: return 1;
                        case 6: return 2;
                        case 30: return 3;
                        case 60: return 4;
                        case 90: return 5;
                        case 180: return 6;
                        case 360: return 7;
                        default: break;
                    }
                }
                return -1;
            }
            // Writes the stored value for positions 0 to 7, and any other position, such as -1,
            // falls back to 6, which is position 2. Nothing is written when Model or BlockOutputs2
            // is null.
            set
            {
                MirevelDeviceModel model = Model;
                if (model != null && model.Config.BlockOutputs2 != null)
                {
                    switch (value)
                    {
                        case 0: model.Config.BlockOutputs2.CtrlPeriod = 1; break;
                        case 1: model.Config.BlockOutputs2.CtrlPeriod = 3; break;
                        case 2: model.Config.BlockOutputs2.CtrlPeriod = 6; break;
                        case 3: model.Config.BlockOutputs2.CtrlPeriod = 30; break;
                        case 4: model.Config.BlockOutputs2.CtrlPeriod = 60; break;
                        case 5: model.Config.BlockOutputs2.CtrlPeriod = 90; break;
                        case 6: model.Config.BlockOutputs2.CtrlPeriod = 180; break;
                        case 7: model.Config.BlockOutputs2.CtrlPeriod = 360; break;
                        default: model.Config.BlockOutputs2.CtrlPeriod = 6; break;
                    }
                    // The block is flagged as modified after every write, even when the written
                    // value equals the old one.
                    model.Config.BlockOutputs2.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Starting indices are positions in PART_gridViewOutput with every column shown, so every
        /// hidden field starts null. Work mode is at 2, time at 3 and invert at 4. The six thermal
        /// columns take 5 to 10 and the four control columns 11 to 14. Restart is at 15,
        /// play-till-the-end at 16, attributes at 17, partitions at 18 and push buttons at 19.
        /// </summary>
        public OutControl()
        {
            IsForExtensionDevice = false;
            _gvcHiddenWorkMode = null; _gvcIndexWorkMode = 2;
            _gvcHiddenTime = null; _gvcIndexTime = 3;
            _gvcHiddenInvert = null; _gvcIndexInvert = 4;
            _gvcHiddenTermoIndex = null; _gvcIndexTermoIndex = 5;
            _gvcHiddenTermoMin = null; _gvcIndexTermoMin = 6;
            _gvcHiddenTermoMax = null; _gvcIndexTermoMax = 7;
            _gvcHiddenTermoTarget = null; _gvcIndexTermoTarget = 8;
            _gvcHiddenTermoGister = null; _gvcIndexTermoGister = 9;
            _gvcHiddenTermoPurpose = null; _gvcIndexTermoPurpose = 10;
            _gvcHiddenControl = null; _gvcIndexControl = 11;
            _gvcHiddenControlBreak = null; _gvcIndexControlBreak = 12;
            _gvcHiddenControlShort = null; _gvcIndexControlShort = 13;
            _gvcHiddenControlWhenActive = null; _gvcIndexControlWhenActive = 14;
            _gvcHiddenRestartOnNewEvent = null; _gvcIndexRestartOnNewEvent = 15;
            _gvcHiddenPlayTillTheEnd = null; _gvcIndexPlayTillTheEnd = 16;
            _gvcHiddenAttrib = null; _gvcIndexAttrib = 17;
            _gvcHiddenRazdel = null; _gvcIndexRazdel = 18;
            _gvcHiddenPushButtons = null; _gvcIndexPushButtons = 19;

            // The pool and the row collection exist before InitializeComponent runs. The PART_
            // elements that SetModel touches exist only after it.
            _outputsViewModelAll = new ObservableCollection<OutputsViewModel>();
            for (int i = 0; i < 64; i++)
            {
                _outputsViewModelAll.Add(new OutputsViewModel(this, i));
            }
            _outputsViewModelColl = new ObservableCollection<OutputsViewModel>();
            // AttrWidth starts small, and SetModel may switch it to the big width.
            AttrWidth = ATTR_WIDTH_SMALL;
            InitializeComponent();
        }

        /// <summary>
        /// Static change callback for ModelProperty. It passes the new value, which may be null, to
        /// the instance's SetModel.
        /// </summary>
        private static void OnModelPropertyChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            MirevelDeviceModel newValue = (MirevelDeviceModel)e.NewValue;
            (sender as OutControl).SetModel(newValue);
        }

        /// <summary>
        /// Rebuilds the shown rows and the column layout for a model. Both DataContexts are cleared
        /// first and reassigned last, so bindings see the refilled collection only once it is
        /// complete. A null model leaves the grid and the period combo without a DataContext and
        /// the columns unchanged.
        /// </summary>
        void SetModel(MirevelDeviceModel model)
        {
            this.DataContext = null;
            PART_comboCtrlPeriod.DataContext = null;
            // Only the shown collection is cleared. The pool entries survive and are reapplied
            // below.
            _outputsViewModelColl.Clear();
            if (model != null)
            {
                // startVisibleIndex is the first pool position shown. It stays 0 except for an
                // extension device of a type other than СвязнойBolid.
                int startVisibleIndex = 0;
                int numStaticOutputs;
                // numRemoteOutputs stays 0 for an extension СвязнойBolid and whenever the remote
                // conditions below are not met.
                int numCommonOutputs, numRemoteOutputs = 0;
                MirevelDeviceModel modelOrig = model;

                // An extension device of type СвязнойBolid shows exactly five outputs at positions
                // 0 to 4, all handled as common outputs.
                if (IsForExtensionDevice && model.Typ == MirevelDeviceTyp.СвязнойBolid)
                {
                    numCommonOutputs = 5;
                }
                else
                {
                    // The common count comes from the device type. Remote outputs are added after
                    // them only when the remote block exists and is supported by firmware,
                    // BlockDvn exists and IsOutletExistAbsolute returns true.
                    numCommonOutputs = MirevelDeviceModelConst.GetOutputsCount(model.Typ);

                    // доп выхода для С2000-ПП или Сигнал-20П
                    if (model.Config.BlockOutputs2Remote != null && model.Config.BlockOutputs2Remote.IsSupportedByFirmware &&
                        model.Config.BlockDvn != null && model.IsOutletExistAbsolute())
                        numRemoteOutputs = model.GetOutCountRemoteExcludingZe();

                    // For any other extension device, five extension outputs follow the device's
                    // own outputs, and the own outputs are skipped. With 8 common outputs the loop
                    // runs over positions 8 to 12, which map to remote indices 0 to 4.
                    if (IsForExtensionDevice)
                    {// первые 5 выходов виртуальные
                        numRemoteOutputs = 5;
                        startVisibleIndex = numCommonOutputs;
                    }
                }

                // Positions at or beyond numCommonOutputs are remote. This total ends the loop and
                // must not exceed the 64-entry pool.
                numStaticOutputs = numCommonOutputs + numRemoteOutputs;
                // For StiStatusIndicationModule no rows are added here. The grid stays empty while
                // the columns are still arranged below.
                if (model.Typ != MirevelDeviceTyp.StiStatusIndicationModule)// STI-3 дёргает список выходов по другому
                {
                    for (int i = startVisibleIndex; i < numStaticOutputs; i++)
                    {
                        // Extension devices show every position in range. Otherwise position 0 of
                        // Сигнал20П is skipped and common positions are shown. A remote position
                        // is shown only if OutRemoteIsUsed reports its remote index, the position
                        // minus numCommonOutputs, as used.
                        if (IsForExtensionDevice || ((model.Typ != MirevelDeviceTyp.Сигнал20П || i != 0) &&
                            (i < numCommonOutputs || model.OutRemoteIsUsed(i - numCommonOutputs, false))))
                        {
                            // The third argument is -1 for a common output and the zero-based
                            // remote index otherwise. With 8 common outputs, position 9 gets 1.
                            _outputsViewModelAll[i].ApplyViewModel(model, IsForExtensionDevice,
                                i < numCommonOutputs ? -1 : i - numCommonOutputs);// -1 значит ветка для обычных блоков и основного модуля Болид + СКениг
                            // Rows are added in position order, so the grid lists common outputs
                            // before remote ones.
                            _outputsViewModelColl.Add(_outputsViewModelAll[i]);
                        }
                    }
                }
                // Columns are arranged after the rows are filled because ListColumnsArrange reads
                // the visibility properties of these rows.
                ListColumnsArrange(model);
                // The big attribute width is chosen whenever either outputs block is configured,
                // whatever the extension flag and row count.
                if (modelOrig.Config.BlockOutputs2 != null || modelOrig.Config.BlockOutputs2Remote != null)
                {
                    AttrWidth = ATTR_WIDTH_BIG;
                }
                else
                {
                    AttrWidth = ATTR_WIDTH_SMALL;
                }

                // The upper panel is hidden on every rebuild with a non-null model.
                PART_gridUpperPanel.Visibility = Visibility.Hidden;
                // The grid binds only now, to the finished set of rows. The period combo then
                // binds to this control, so its selection goes through CtrlPeriod.
                this.DataContext = _outputsViewModelColl;
                // Панель управления
                PART_comboCtrlPeriod.DataContext = this;

            }
        }

        /// <summary>
        /// Removes or reinserts each optional column of PART_gridViewOutput from left to right,
        /// from work mode to push buttons. Each step uses indices already shifted by every earlier
        /// step. Reordering the steps or skipping one index update would make a later step remove
        /// or insert at the wrong position. A column already in the wanted state is left alone, so
        /// a repeated call with the same model and rows changes nothing.
        /// </summary>
        void ListColumnsArrange(MirevelDeviceModel model)
        {
            if (model == null)
                return;
            // Configuration checks use the STI module's inner DeviceSti model. Type checks and the
            // thermal scan of common outputs still use the passed model.
            MirevelDeviceModel modelTmp = model;
            if (modelTmp.Typ == MirevelDeviceTyp.StiStatusIndicationModule)
            {
                modelTmp = modelTmp.DeviceSti;
            }
            // Each flag starts true and is cleared when any shown row reports the matching
            // visibility as Collapsed. A flag still true after the loop removes its column below,
            // and a cleared flag reinserts it. With no rows, as for an STI module, every one of
            // these flags stays true.
            bool vis_control = true, vis_worMode = true, vis_ctrlShort = true, vis_ctrlWhenActive = true,
                vis_restartOnNewOven = true, vis_playTillTheEnd = true, vis_invert = true, vis_attrib = true;

            foreach (var ovw in _outputsViewModelColl)
            {
                // С2000-СП4 и Сигнал-20 при стиле отображения с управлением скрываются и режимом работы тоже
                if (model.Typ != MirevelDeviceTyp.StiStatusIndicationModule)
                {
                    // A row with a collapsed control part clears the control-break flag when
                    // either second outputs block exists. Otherwise it clears the control flag,
                    // except for С2000СпСчитывательПротокол2, where it clears neither. For STI
                    // modules this check and the next two are skipped.
                    if (ovw.ControlVisible == Visibility.Collapsed)
                    {
                        if (modelTmp.Config.BlockOutputs2 != null || modelTmp.Config.BlockOutputs2Remote != null)
                        {
                            vis_worMode = false;
                        }
                        else if (model.Typ != MirevelDeviceTyp.С2000СпСчитывательПротокол2)
                        {
                            vis_control = false;
                        }
                    }
                    // The short and when-active flags follow the general rule: one collapsed row
                    // clears them.
                    if (ovw.ControlShortVisible == Visibility.Collapsed)
                    {
                        vis_ctrlShort = false;
                    }
                    if (ovw.ControlWhenActiveVisible == Visibility.Collapsed)
                    {
                        vis_ctrlWhenActive = false;
                    }
                }
                // A collapsed restart setting in any row clears both the restart flag and the
                // play-till-the-end flag, so this scan always decides those two columns together.
                if (ovw.RestartOnNewEventVisible == Visibility.Collapsed)
                {
                    vis_restartOnNewOven = false;
                    vis_playTillTheEnd = false;
                }
                // The invert and attribute flags also clear on a single collapsed row.
                if (ovw.InvertVisible == Visibility.Collapsed)
                {
                    vis_invert = false;
                }
                // нет атрибутов - скрываем колонку
                if (ovw.IsAttribVisible == Visibility.Collapsed)
                {
                    vis_attrib = false;
                }
            }
            // Запоздалое определение, если добавление было не единичное на hub
            if ((modelTmp.Config.BlockOutputs2 != null || modelTmp.Config.BlockOutputs2Remote != null) &&
                (!IsForExtensionDevice || modelTmp.Typ != MirevelDeviceTyp.СвязнойBolid))
            {
                // Work mode and time are exclusive. When the inner model has either second outputs
                // block, and it is not an extension СвязнойBolid, work mode is shown and time is
                // hidden. Work mode is reinserted first because it lies left of time. Its
                // insertion increments the time index, so the removal that follows takes the right
                // column.
                if (_gvcHiddenWorkMode != null)
                {
                    PART_gridViewOutput.Columns.Insert(_gvcIndexWorkMode, _gvcHiddenWorkMode);
                    _gvcHiddenWorkMode = null;
                    _gvcIndexTime++;
                    _gvcIndexInvert++;
                    _gvcIndexTermoIndex++;
                    _gvcIndexTermoMin++;
                    _gvcIndexTermoMax++;
                    _gvcIndexTermoTarget++;
                    _gvcIndexTermoGister++;
                    _gvcIndexTermoPurpose++;
                    _gvcIndexControl++;
                    _gvcIndexControlBreak++;
                    _gvcIndexControlShort++;
                    _gvcIndexControlWhenActive++;
                    _gvcIndexRestartOnNewEvent++;
                    _gvcIndexPlayTillTheEnd++;
                    _gvcIndexAttrib++;
                    _gvcIndexRazdel++;
                    _gvcIndexPushButtons++;
                }
                if (_gvcHiddenTime == null)
                {
                    // Example, with work mode removed earlier so that work mode and time both sit
                    // at index 2 and invert at 3. Reinserting work mode at 2 moves time to 3 and
                    // invert to 4. Removing time at 3 then brings invert back to 3.
                    _gvcHiddenTime = PART_gridViewOutput.Columns[_gvcIndexTime];
                    PART_gridViewOutput.Columns.Remove(_gvcHiddenTime);
                    _gvcIndexInvert--;
                    _gvcIndexTermoIndex--;
                    _gvcIndexTermoMin--;
                    _gvcIndexTermoMax--;
                    _gvcIndexTermoTarget--;
                    _gvcIndexTermoGister--;
                    _gvcIndexTermoPurpose--;
                    _gvcIndexControl--;
                    _gvcIndexControlBreak--;
                    _gvcIndexControlShort--;
                    _gvcIndexControlWhenActive--;
                    _gvcIndexRestartOnNewEvent--;
                    _gvcIndexPlayTillTheEnd--;
                    _gvcIndexAttrib--;
                    _gvcIndexRazdel--;
                    _gvcIndexPushButtons--;
                }
            }
            else
            {
                // Otherwise work mode is removed and time is reinserted. From the constructor
                // state this removes the column at 2, so time moves to 2 and invert to 3.
                if (_gvcHiddenWorkMode == null)
                {
                    _gvcHiddenWorkMode = PART_gridViewOutput.Columns[_gvcIndexWorkMode];
                    PART_gridViewOutput.Columns.Remove(_gvcHiddenWorkMode);
                    _gvcIndexTime--;
                    _gvcIndexInvert--;
                    _gvcIndexTermoIndex--;
                    _gvcIndexTermoMin--;
                    _gvcIndexTermoMax--;
                    _gvcIndexTermoTarget--;
                    _gvcIndexTermoGister--;
                    _gvcIndexTermoPurpose--;
                    _gvcIndexControl--;
                    _gvcIndexControlBreak--;
                    _gvcIndexControlShort--;
                    _gvcIndexControlWhenActive--;
                    _gvcIndexRestartOnNewEvent--;
                    _gvcIndexPlayTillTheEnd--;
                    _gvcIndexAttrib--;
                    _gvcIndexRazdel--;
                    _gvcIndexPushButtons--;
                }
                if (_gvcHiddenTime != null)
                {
                    PART_gridViewOutput.Columns.Insert(_gvcIndexTime, _gvcHiddenTime);
                    _gvcHiddenTime = null;
                    _gvcIndexInvert++;
                    _gvcIndexTermoIndex++;
                    _gvcIndexTermoMin++;
                    _gvcIndexTermoMax++;
                    _gvcIndexTermoTarget++;
                    _gvcIndexTermoGister++;
                    _gvcIndexTermoPurpose++;
                    _gvcIndexControl++;
                    _gvcIndexControlBreak++;
                    _gvcIndexControlShort++;
                    _gvcIndexControlWhenActive++;
                    _gvcIndexRestartOnNewEvent++;
                    _gvcIndexPlayTillTheEnd++;
                    _gvcIndexAttrib++;
                    _gvcIndexRazdel++;
                    _gvcIndexPushButtons++;
                }
            }

            // "инвертр"
            if (vis_invert)
            {
                // A true invert flag, meaning no row reported the setting collapsed, removes the
                // column. A cleared flag reinserts it at its tracked index. Only columns to its
                // right are shifted, so work mode and time keep their indices.
                if (_gvcHiddenInvert == null)
                {
                    _gvcHiddenInvert = PART_gridViewOutput.Columns[_gvcIndexInvert];
                    PART_gridViewOutput.Columns.Remove(_gvcHiddenInvert);
                    _gvcIndexTermoIndex--;
                    _gvcIndexTermoMin--;
                    _gvcIndexTermoMax--;
                    _gvcIndexTermoTarget--;
                    _gvcIndexTermoGister--;
                    _gvcIndexTermoPurpose--;
                    _gvcIndexControl--;
                    _gvcIndexControlBreak--;
                    _gvcIndexControlShort--;
                    _gvcIndexControlWhenActive--;
                    _gvcIndexRestartOnNewEvent--;
                    _gvcIndexPlayTillTheEnd--;
                    _gvcIndexAttrib--;
                    _gvcIndexRazdel--;
                    _gvcIndexPushButtons--;
                }
            }
            else
            {
                if (_gvcHiddenInvert != null)
                {
                    PART_gridViewOutput.Columns.Insert(_gvcIndexInvert, _gvcHiddenInvert);
                    _gvcHiddenInvert = null;
                    _gvcIndexTermoIndex++;
                    _gvcIndexTermoMin++;
                    _gvcIndexTermoMax++;
                    _gvcIndexTermoTarget++;
                    _gvcIndexTermoGister++;
                    _gvcIndexTermoPurpose++;
                    _gvcIndexControl++;
                    _gvcIndexControlBreak++;
                    _gvcIndexControlShort++;
                    _gvcIndexControlWhenActive++;
                    _gvcIndexRestartOnNewEvent++;
                    _gvcIndexPlayTillTheEnd++;
                    _gvcIndexAttrib++;
                    _gvcIndexRazdel++;
                    _gvcIndexPushButtons++;
                }
            }

            // TermoIndex appears for either thermal tactic. Min and Max appear only for the
            // two-time two-threshold tactic. Target, Gister and Purpose appear only for the
            // one-threshold-and-target tactic. All three flags start false, so the columns are
            // removed unless a scan below finds such a tactic.
            bool vis_termoCommon = false, vis_termo_tovMax = false, vis_termoPurpose = false;

            // The scan runs when the inner model's BlockOutputs supports new tactic items, except
            // for an extension СвязнойBolid, or when either second outputs block exists. Otherwise
            // the final else branch removes all six thermal columns.
            if ((modelTmp.Config.BlockOutputs != null && modelTmp.Config.BlockOutputs.IsNewTacticItemsSupported &&
                (!IsForExtensionDevice || modelTmp.Typ != MirevelDeviceTyp.СвязнойBolid)) ||
                modelTmp.Config.BlockOutputs2 != null || modelTmp.Config.BlockOutputs2Remote != null)
            {
                // Common outputs are read by position from both BlockOutputs and BlockOutputs2 of
                // the passed model, skipping position 0 of Сигнал20П. The first output with a
                // thermal tactic ends the loop, so that output alone sets the flags for this part.
                int numCommonOutputs = MirevelDeviceModelConst.GetOutputsCount(model.Typ);
                for (int i = 0; i < numCommonOutputs; i++)
                {
                    if (model.Typ == MirevelDeviceTyp.Сигнал20П && i == 0)
                        continue;

                    if ((model.Config.BlockOutputs != null && model.Config.BlockOutputs.Outputs[i].CommonDataBlock.Tactic == OutputTactic.Термо_2_Времени_и_2_Порога) ||
                        (model.Config.BlockOutputs2 != null && model.Config.BlockOutputs2.Outputs[i].CommonDataBlock.Tactic == OutputTactic.Термо_2_Времени_и_2_Порога))
                    {
                        vis_termoCommon = true;
                        vis_termo_tovMax = true;
                        break;
                    }
                    else if (model.Config.BlockOutputs2 != null && model.Config.BlockOutputs2.Outputs[i].CommonDataBlock.Tactic == OutputTactic.Термо_1_порог_и_цель)
                    {
                         vis_termoCommon = true;
                         vis_termo_tovMax = false;
                         vis_termoPurpose = true;
                         break;
                    }
                }

                // Remote outputs are scanned only under the same conditions SetModel uses to add
                // them, and only used ones count. This scan can overwrite the common result. A
                // common two-threshold output followed by a remote one-threshold-and-target output
                // leaves Min and Max off and Purpose on.
                if (modelTmp.Config.BlockOutputs2Remote != null && modelTmp.Config.BlockOutputs2Remote.IsSupportedByFirmware &&
                    modelTmp.Config.BlockDvn != null && modelTmp.IsOutletExistAbsolute())
                {
                    var ouCountRemote = model.GetOutCountRemoteExcludingZe();
                    for (int i = 0; i < ouCountRemote; i++)
                    {
                        if (model.OutRemoteIsUsed(i, false) && modelTmp.Config.BlockOutputs2Remote != null)
                        {
                            if (modelTmp.Config.BlockOutputs2Remote.Outputs[i].CommonDataBlock.Tactic == OutputTactic.Термо_2_Времени_и_2_Порога)
                            {
                                vis_termoCommon = true;
                                vis_termo_tovMax = true;
                                break;
                            }
                            else if (modelTmp.Config.BlockOutputs2Remote.Outputs[i].CommonDataBlock.Tactic == OutputTactic.Термо_1_порог_и_цель)
                            {
                                vis_termoCommon = true;
                                vis_termo_tovMax = false;
                                vis_termoPurpose = true;
                                break;
                            }
                        }
                    }
                }
                // For extension devices, the first five remote outputs are checked only for the
                // two-threshold tactic. A match turns on TermoIndex, Min and Max and leaves
                // Purpose as already set.
                if (IsForExtensionDevice)
                {
                    int numOuts = 5;
                    for (int i = 0; i < numOuts; i++)
                    {
                        if (model.Config.BlockOutputs2Remote != null && 
                            model.Config.BlockOutputs2Remote.Outputs[i].CommonDataBlock.Tactic == OutputTactic.Термо_2_Времени_и_2_Порога)
                        {
                            vis_termoCommon = true;
                            vis_termo_tovMax = true;
                            break;
                        }
                    }
                }


                // The thermal columns are toggled left to right with the same bookkeeping, so the
                // Min step sees an index already shifted by the TermoIndex step.
                if (vis_termoCommon)
                {
                    if (_gvcHiddenTermoIndex != null)
                    {
                        PART_gridViewOutput.Columns.Insert(_gvcIndexTermoIndex, _gvcHiddenTermoIndex);
                        _gvcHiddenTermoIndex = null;
                        _gvcIndexTermoMin++;
                        _gvcIndexTermoMax++;
                        _gvcIndexTermoTarget++;
                        _gvcIndexTermoGister++;
                        _gvcIndexTermoPurpose++;
                        _gvcIndexControl++;
                        _gvcIndexControlBreak++;
                        _gvcIndexControlShort++;
                        _gvcIndexControlWhenActive++;
                        _gvcIndexRestartOnNewEvent++;
                        _gvcIndexPlayTillTheEnd++;
                        _gvcIndexAttrib++;
                        _gvcIndexRazdel++;
                        _gvcIndexPushButtons++;
                    }
                }
                else
                {
                    if (_gvcHiddenTermoIndex == null)
                    {
                        _gvcHiddenTermoIndex = PART_gridViewOutput.Columns[_gvcIndexTermoIndex];
                        PART_gridViewOutput.Columns.Remove(_gvcHiddenTermoIndex);
                        _gvcIndexTermoMin--;
                        _gvcIndexTermoMax--;
                        _gvcIndexTermoTarget--;
                        _gvcIndexTermoGister--;
                        _gvcIndexTermoPurpose--;
                        _gvcIndexControl--;
                        _gvcIndexControlBreak--;
                        _gvcIndexControlShort--;
                        _gvcIndexControlWhenActive--;
                        _gvcIndexRestartOnNewEvent--;
                        _gvcIndexPlayTillTheEnd--;
                        _gvcIndexAttrib--;
                        _gvcIndexRazdel--;
                        _gvcIndexPushButtons--;
                    }
                }

                // Min and Max are inserted or removed as a pair. Min goes first because changing
                // it shifts Max's index by one.
                if (vis_termo_tovMax)
                {
                    if (_gvcHiddenTermoMin != null)
                    {
                        PART_gridViewOutput.Columns.Insert(_gvcIndexTermoMin, _gvcHiddenTermoMin);
                        _gvcHiddenTermoMin = null;

                        _gvcIndexTermoMax++;
                        _gvcIndexTermoTarget++;
                        _gvcIndexTermoGister++;
                        _gvcIndexTermoPurpose++;
                        _gvcIndexControl++;
                        _gvcIndexControlBreak++;
                        _gvcIndexControlShort++;
                        _gvcIndexControlWhenActive++;
                        _gvcIndexRestartOnNewEvent++;
                        _gvcIndexPlayTillTheEnd++;
                        _gvcIndexAttrib++;
                        _gvcIndexRazdel++;
                        _gvcIndexPushButtons++;
                    }
                    if (_gvcHiddenTermoMax != null)
                    {
                        PART_gridViewOutput.Columns.Insert(_gvcIndexTermoMax, _gvcHiddenTermoMax);
                        _gvcHiddenTermoMax = null;

                        _gvcIndexTermoTarget++;
                        _gvcIndexTermoGister++;
                        _gvcIndexTermoPurpose++;
                        _gvcIndexControl++;
                        _gvcIndexControlBreak++;
                        _gvcIndexControlShort++;
                        _gvcIndexControlWhenActive++;
                        _gvcIndexRestartOnNewEvent++;
                        _gvcIndexPlayTillTheEnd++;
                        _gvcIndexAttrib++;
                        _gvcIndexRazdel++;
                        _gvcIndexPushButtons++;
                    }
                }
                else
                {
                    if (_gvcHiddenTermoMin == null)
                    {
                        _gvcHiddenTermoMin = PART_gridViewOutput.Columns[_gvcIndexTermoMin];
                        PART_gridViewOutput.Columns.Remove(_gvcHiddenTermoMin);

                        _gvcIndexTermoMax--;
                        _gvcIndexTermoTarget--;
                        _gvcIndexTermoGister--;
                        _gvcIndexTermoPurpose--;
                        _gvcIndexControl--;
                        _gvcIndexControlBreak--;
                        _gvcIndexControlShort--;
                        _gvcIndexControlWhenActive--;
                        _gvcIndexRestartOnNewEvent--;
                        _gvcIndexPlayTillTheEnd--;
                        _gvcIndexAttrib--;
                        _gvcIndexRazdel--;
                        _gvcIndexPushButtons--;
                    }
                    if (_gvcHiddenTermoMax == null)
                    {
                        _gvcHiddenTermoMax = PART_gridViewOutput.Columns[_gvcIndexTermoMax];
                        PART_gridViewOutput.Columns.Remove(_gvcHiddenTermoMax);

                        _gvcIndexTermoTarget--;
                        _gvcIndexTermoGister--;
                        _gvcIndexTermoPurpose--;
                        _gvcIndexControl--;
                        _gvcIndexControlBreak--;
                        _gvcIndexControlShort--;
                        _gvcIndexControlWhenActive--;
                        _gvcIndexRestartOnNewEvent--;
                        _gvcIndexPlayTillTheEnd--;
                        _gvcIndexAttrib--;
                        _gvcIndexRazdel--;
                        _gvcIndexPushButtons--;
                    }
                }

                // Target, Gister and Purpose form one group in that order, each step shifting the
                // indices of the columns after it.
                if (vis_termoPurpose)
                {
                    if (_gvcHiddenTermoTarget != null)
                    {
                        PART_gridViewOutput.Columns.Insert(_gvcIndexTermoTarget, _gvcHiddenTermoTarget);
                        _gvcHiddenTermoTarget = null;

                        _gvcIndexTermoGister++;
                        _gvcIndexTermoPurpose++;
                        _gvcIndexControl++;
                        _gvcIndexControlBreak++;
                        _gvcIndexControlShort++;
                        _gvcIndexControlWhenActive++;
                        _gvcIndexRestartOnNewEvent++;
                        _gvcIndexPlayTillTheEnd++;
                        _gvcIndexAttrib++;
                        _gvcIndexRazdel++;
                        _gvcIndexPushButtons++;
                    }
                    if (_gvcHiddenTermoGister != null)
                    {
                        PART_gridViewOutput.Columns.Insert(_gvcIndexTermoGister, _gvcHiddenTermoGister);
                        _gvcHiddenTermoGister = null;

                        _gvcIndexTermoPurpose++;
                        _gvcIndexControl++;
                        _gvcIndexControlBreak++;
                        _gvcIndexControlShort++;
                        _gvcIndexControlWhenActive++;
                        _gvcIndexRestartOnNewEvent++;
                        _gvcIndexPlayTillTheEnd++;
                        _gvcIndexAttrib++;
                        _gvcIndexRazdel++;
                        _gvcIndexPushButtons++;
                    }
                    if (_gvcHiddenTermoPurpose != null)
                    {
                        PART_gridViewOutput.Columns.Insert(_gvcIndexTermoPurpose, _gvcHiddenTermoPurpose);
                        _gvcHiddenTermoPurpose = null;

                        _gvcIndexControl++;
                        _gvcIndexControlBreak++;
                        _gvcIndexControlShort++;
                        _gvcIndexControlWhenActive++;
                        _gvcIndexRestartOnNewEvent++;
                        _gvcIndexPlayTillTheEnd++;
                        _gvcIndexAttrib++;
                        _gvcIndexRazdel++;
                        _gvcIndexPushButtons++;
                    }
                }
                else
                {
                    if (_gvcHiddenTermoTarget == null)
                    {
                        _gvcHiddenTermoTarget = PART_gridViewOutput.Columns[_gvcIndexTermoTarget];
                        PART_gridViewOutput.Columns.Remove(_gvcHiddenTermoTarget);

                        _gvcIndexTermoGister--;
                        _gvcIndexTermoPurpose--;
                        _gvcIndexControl--;
                        _gvcIndexControlBreak--;
                        _gvcIndexControlShort--;
                        _gvcIndexControlWhenActive--;
                        _gvcIndexRestartOnNewEvent--;
                        _gvcIndexPlayTillTheEnd--;
                        _gvcIndexAttrib--;
                        _gvcIndexRazdel--;
                        _gvcIndexPushButtons--;
                    }
                    if (_gvcHiddenTermoGister == null)
                    {
                        _gvcHiddenTermoGister = PART_gridViewOutput.Columns[_gvcIndexTermoGister];
                        PART_gridViewOutput.Columns.Remove(_gvcHiddenTermoGister);

                        _gvcIndexTermoPurpose--;
                        _gvcIndexControl--;
                        _gvcIndexControlBreak--;
                        _gvcIndexControlShort--;
                        _gvcIndexControlWhenActive--;
                        _gvcIndexRestartOnNewEvent--;
                        _gvcIndexPlayTillTheEnd--;
                        _gvcIndexAttrib--;
                        _gvcIndexRazdel--;
                        _gvcIndexPushButtons--;
                    }
                    if (_gvcHiddenTermoPurpose == null)
                    {
                        _gvcHiddenTermoPurpose = PART_gridViewOutput.Columns[_gvcIndexTermoPurpose];
                        PART_gridViewOutput.Columns.Remove(_gvcHiddenTermoPurpose);

                        _gvcIndexControl--;
                        _gvcIndexControlBreak--;
                        _gvcIndexControlShort--;
                        _gvcIndexControlWhenActive--;
                        _gvcIndexRestartOnNewEvent--;
                        _gvcIndexPlayTillTheEnd--;
                        _gvcIndexAttrib--;
                        _gvcIndexRazdel--;
                        _gvcIndexPushButtons--;
                    }
                }
            }
            else
            {
                // Without an outputs block that supports these tactics, all six thermal columns
                // are removed left to right, each only if still shown.
                if (_gvcHiddenTermoIndex == null)
                {
                    _gvcHiddenTermoIndex = PART_gridViewOutput.Columns[_gvcIndexTermoIndex];
                    PART_gridViewOutput.Columns.Remove(_gvcHiddenTermoIndex);
                    _gvcIndexTermoMin--;
                    _gvcIndexTermoMax--;
                    _gvcIndexTermoTarget--;
                    _gvcIndexTermoGister--;
                    _gvcIndexTermoPurpose--;
                    _gvcIndexControl--;
                    _gvcIndexControlBreak--;
                    _gvcIndexControlShort--;
                    _gvcIndexControlWhenActive--;
                    _gvcIndexRestartOnNewEvent--;
                    _gvcIndexPlayTillTheEnd--;
                    _gvcIndexAttrib--;
                    _gvcIndexRazdel--;
                    _gvcIndexPushButtons--;
                }
                if (_gvcHiddenTermoMin == null)
                {
                    _gvcHiddenTermoMin = PART_gridViewOutput.Columns[_gvcIndexTermoMin];
                    PART_gridViewOutput.Columns.Remove(_gvcHiddenTermoMin);

                    _gvcIndexTermoMax--;
                    _gvcIndexTermoTarget--;
                    _gvcIndexTermoGister--;
                    _gvcIndexTermoPurpose--;
                    _gvcIndexControl--;
                    _gvcIndexControlBreak--;
                    _gvcIndexControlShort--;
                    _gvcIndexControlWhenActive--;
                    _gvcIndexRestartOnNewEvent--;
                    _gvcIndexPlayTillTheEnd--;
                    _gvcIndexAttrib--;
                    _gvcIndexRazdel--;
                    _gvcIndexPushButtons--;
                }
                if (_gvcHiddenTermoMax == null)
                {
                    _gvcHiddenTermoMax = PART_gridViewOutput.Columns[_gvcIndexTermoMax];
                    PART_gridViewOutput.Columns.Remove(_gvcHiddenTermoMax);

                    _gvcIndexTermoTarget--;
                    _gvcIndexTermoGister--;
                    _gvcIndexTermoPurpose--;
                    _gvcIndexControl--;
                    _gvcIndexControlBreak--;
                    _gvcIndexControlShort--;
                    _gvcIndexControlWhenActive--;
                    _gvcIndexRestartOnNewEvent--;
                    _gvcIndexPlayTillTheEnd--;
                    _gvcIndexAttrib--;
                    _gvcIndexRazdel--;
                    _gvcIndexPushButtons--;
                }

                if (_gvcHiddenTermoTarget == null)
                {
                    _gvcHiddenTermoTarget = PART_gridViewOutput.Columns[_gvcIndexTermoTarget];
                    PART_gridViewOutput.Columns.Remove(_gvcHiddenTermoTarget);

                    _gvcIndexTermoGister--;
                    _gvcIndexTermoPurpose--;
                    _gvcIndexControl--;
                    _gvcIndexControlBreak--;
                    _gvcIndexControlShort--;
                    _gvcIndexControlWhenActive--;
                    _gvcIndexRestartOnNewEvent--;
                    _gvcIndexPlayTillTheEnd--;
                    _gvcIndexAttrib--;
                    _gvcIndexRazdel--;
                    _gvcIndexPushButtons--;
                }
                if (_gvcHiddenTermoGister == null)
                {
                    _gvcHiddenTermoGister = PART_gridViewOutput.Columns[_gvcIndexTermoGister];
                    PART_gridViewOutput.Columns.Remove(_gvcHiddenTermoGister);

                    _gvcIndexTermoPurpose--;
                    _gvcIndexControl--;
                    _gvcIndexControlBreak--;
                    _gvcIndexControlShort--;
                    _gvcIndexControlWhenActive--;
                    _gvcIndexRestartOnNewEvent--;
                    _gvcIndexPlayTillTheEnd--;
                    _gvcIndexAttrib--;
                    _gvcIndexRazdel--;
                    _gvcIndexPushButtons--;
                }
                if (_gvcHiddenTermoPurpose == null)
                {
                    _gvcHiddenTermoPurpose = PART_gridViewOutput.Columns[_gvcIndexTermoPurpose];
                    PART_gridViewOutput.Columns.Remove(_gvcHiddenTermoPurpose);

                    _gvcIndexControl--;
                    _gvcIndexControlBreak--;
                    _gvcIndexControlShort--;
                    _gvcIndexControlWhenActive--;
                    _gvcIndexRestartOnNewEvent--;
                    _gvcIndexPlayTillTheEnd--;
                    _gvcIndexAttrib--;
                    _gvcIndexRazdel--;
                    _gvcIndexPushButtons--;
                }
            }

            // колонка Управление
            if (vis_control)
            {
                // As with invert, the control column is removed while its flag is still true and
                // reinserted once any row cleared it.
                if (_gvcHiddenControl == null)
                {
                    _gvcHiddenControl = PART_gridViewOutput.Columns[_gvcIndexControl];
                    PART_gridViewOutput.Columns.Remove(_gvcHiddenControl);
                    _gvcIndexControlBreak--;
                    _gvcIndexControlShort--;
                    _gvcIndexControlWhenActive--;
                    _gvcIndexRestartOnNewEvent--;
                    _gvcIndexPlayTillTheEnd--;
                    _gvcIndexAttrib--;
                    _gvcIndexRazdel--;
                    _gvcIndexPushButtons--;
                }
            }
            else
            // неакт
            {
                if (_gvcHiddenControl != null)
                {
                    PART_gridViewOutput.Columns.Insert(_gvcIndexControl, _gvcHiddenControl);
                    _gvcHiddenControl = null;
                    _gvcIndexControlBreak++;
                    _gvcIndexControlShort++;
                    _gvcIndexControlWhenActive++;
                    _gvcIndexRestartOnNewEvent++;
                    _gvcIndexPlayTillTheEnd++;
                    _gvcIndexAttrib++;
                    _gvcIndexRazdel++;
                    _gvcIndexPushButtons++;
                }
            }
            // колонка Разрыв Управление
            if (vis_worMode)
            {
                // The control-break column is driven by vis_worMode. Only rows with a collapsed
                // control part clear it, and only on a model that has BlockOutputs2 or
                // BlockOutputs2Remote.
                if (_gvcHiddenControlBreak == null)
                {
                    _gvcHiddenControlBreak = PART_gridViewOutput.Columns[_gvcIndexControlBreak];
                    PART_gridViewOutput.Columns.Remove(_gvcHiddenControlBreak);
                    _gvcIndexControlShort--;
                    _gvcIndexControlWhenActive--;
                    _gvcIndexRestartOnNewEvent--;
                    _gvcIndexPlayTillTheEnd--;
                    _gvcIndexAttrib--;
                    _gvcIndexRazdel--;
                    _gvcIndexPushButtons--;
                }
            }
            else
            {
                if (_gvcHiddenControlBreak != null)
                {
                    PART_gridViewOutput.Columns.Insert(_gvcIndexControlBreak, _gvcHiddenControlBreak);
                    _gvcHiddenControlBreak = null;
                    _gvcIndexControlShort++;
                    _gvcIndexControlWhenActive++;
                    _gvcIndexRestartOnNewEvent++;
                    _gvcIndexPlayTillTheEnd++;
                    _gvcIndexAttrib++;
                    _gvcIndexRazdel++;
                    _gvcIndexPushButtons++;
                }
            }


            // колонка Короткое
            if (vis_ctrlShort)
            {
                // The short-circuit column is removed while its flag is true and reinserted once a
                // row clears it. Only the four control-related and later indices shift.
                if (_gvcHiddenControlShort == null)
                {
                    _gvcHiddenControlShort = PART_gridViewOutput.Columns[_gvcIndexControlShort];
                    PART_gridViewOutput.Columns.Remove(_gvcHiddenControlShort);
                    _gvcIndexControlWhenActive--;
                    _gvcIndexRestartOnNewEvent--;
                    _gvcIndexPlayTillTheEnd--;
                    _gvcIndexAttrib--;
                    _gvcIndexRazdel--;
                    _gvcIndexPushButtons--;
                }
            }
            else
            // неакт
            {
                if (_gvcHiddenControlShort != null)
                {
                    PART_gridViewOutput.Columns.Insert(_gvcIndexControlShort, _gvcHiddenControlShort);
                    _gvcHiddenControlShort = null;
                    _gvcIndexControlWhenActive++;
                    _gvcIndexRestartOnNewEvent++;
                    _gvcIndexPlayTillTheEnd++;
                    _gvcIndexAttrib++;
                    _gvcIndexRazdel++;
                    _gvcIndexPushButtons++;
                }
            }
            // колонка Устанавливать До Следующего Пакета Управления
            if (vis_ctrlWhenActive)
            {
                // The when-active column follows the same rule, shifting restart,
                // play-till-the-end, attributes, partitions and push buttons.
                if (_gvcHiddenControlWhenActive == null)
                {
                    _gvcHiddenControlWhenActive = PART_gridViewOutput.Columns[_gvcIndexControlWhenActive];
                    PART_gridViewOutput.Columns.Remove(_gvcHiddenControlWhenActive);
                    _gvcIndexRestartOnNewEvent--;
                    _gvcIndexPlayTillTheEnd--;
                    _gvcIndexAttrib--;
                    _gvcIndexRazdel--;
                    _gvcIndexPushButtons--;
                }
            }
            else
            {
                if (_gvcHiddenControlWhenActive != null)
                {
                    PART_gridViewOutput.Columns.Insert(_gvcIndexControlWhenActive, _gvcHiddenControlWhenActive);
                    _gvcHiddenControlWhenActive = null;
                    _gvcIndexRestartOnNewEvent++;
                    _gvcIndexPlayTillTheEnd++;
                    _gvcIndexAttrib++;
                    _gvcIndexRazdel++;
                    _gvcIndexPushButtons++;
                }
            }

            // колонка Перезапуск При Новом Событии
            if (vis_restartOnNewOven)
            {
                // The restart column shares its flag source with play-till-the-end, so the two are
                // removed or reinserted together.
                if (_gvcHiddenRestartOnNewEvent == null)
                {
                    _gvcHiddenRestartOnNewEvent = PART_gridViewOutput.Columns[_gvcIndexRestartOnNewEvent];
                    PART_gridViewOutput.Columns.Remove(_gvcHiddenRestartOnNewEvent);
                    _gvcIndexPlayTillTheEnd--;
                    _gvcIndexAttrib--;
                    _gvcIndexRazdel--;
                    _gvcIndexPushButtons--;
                }
            }
            else
            {
                if (_gvcHiddenRestartOnNewEvent != null)
                {
                    PART_gridViewOutput.Columns.Insert(_gvcIndexRestartOnNewEvent, _gvcHiddenRestartOnNewEvent);
                    _gvcHiddenRestartOnNewEvent = null;
                    _gvcIndexPlayTillTheEnd++;
                    _gvcIndexAttrib++;
                    _gvcIndexRazdel++;
                    _gvcIndexPushButtons++;
                }
            }

            // колонка Воспроизвести До Конца
            if (vis_playTillTheEnd)
            {
                // Removing or reinserting play-till-the-end shifts only the last three columns.
                if (_gvcHiddenPlayTillTheEnd == null)
                {
                    _gvcHiddenPlayTillTheEnd = PART_gridViewOutput.Columns[_gvcIndexPlayTillTheEnd];
                    PART_gridViewOutput.Columns.Remove(_gvcHiddenPlayTillTheEnd);
                    _gvcIndexAttrib--;
                    _gvcIndexRazdel--;
                    _gvcIndexPushButtons--;
                }
            }
            else
            {
                if (_gvcHiddenPlayTillTheEnd != null)
                {
                    PART_gridViewOutput.Columns.Insert(_gvcIndexPlayTillTheEnd, _gvcHiddenPlayTillTheEnd);
                    _gvcHiddenPlayTillTheEnd = null;
                    _gvcIndexAttrib++;
                    _gvcIndexRazdel++;
                    _gvcIndexPushButtons++;
                }
            }

            // колонка Атрибуты
            if (vis_attrib)
            {
                // This column's presence does not affect AttrWidth, which SetModel sets from the
                // configuration alone.
                if (_gvcHiddenAttrib == null)
                {
                    _gvcHiddenAttrib = PART_gridViewOutput.Columns[_gvcIndexAttrib];
                    PART_gridViewOutput.Columns.Remove(_gvcHiddenAttrib);
                    _gvcIndexRazdel--;
                    _gvcIndexPushButtons--;
                }
            }
            else
            {
                if (_gvcHiddenAttrib != null)
                {
                    PART_gridViewOutput.Columns.Insert(_gvcIndexAttrib, _gvcHiddenAttrib);
                    _gvcHiddenAttrib = null;
                    _gvcIndexRazdel++;
                    _gvcIndexPushButtons++;
                }
            }

            // колонка Разделы
            if (!modelTmp.IsPartitionsVisible())
            {
                // The partitions column follows IsPartitionsVisible of the inner model. The Count
                // check skips removal when the grid has no columns at all.
                if (_gvcHiddenRazdel == null && PART_gridViewOutput.Columns.Count > 0)
                {
                    _gvcHiddenRazdel = PART_gridViewOutput.Columns[_gvcIndexRazdel];
                    PART_gridViewOutput.Columns.Remove(_gvcHiddenRazdel);
                    _gvcIndexPushButtons--;
                }
            }
            else
            {
                if (_gvcHiddenRazdel != null)
                {
                    PART_gridViewOutput.Columns.Insert(_gvcIndexRazdel, _gvcHiddenRazdel);
                    _gvcHiddenRazdel = null;
                    _gvcIndexPushButtons++;
                }
            }
            // колонка Тестовый пуск для С2000-КДЛ, С2000-КДЛ Ethernet, С2000-КДЛ Примитив, С2000-КДЛ Ethernet Примитив
            // и С2000-КДЛ + РИП-12 исп. 03 Примитив, С2000-КДЛ + РИП-24 исп. 03 Примитив, СКПТ-03, С2000-УДП)
            if (model.Typ != MirevelDeviceTyp.С2000КДЛ && model.Typ != MirevelDeviceTyp.БРЛЕvac && model.Typ != MirevelDeviceTyp.БРЛE &&
                model.Typ != MirevelDeviceTyp.БРЛE_bolid && model.Typ != MirevelDeviceTyp.СвязнойBolid && model.Typ != MirevelDeviceTyp.БРЛE_16 &&
                model.Typ != MirevelDeviceTyp.БРЛE_zv && model.Typ != MirevelDeviceTyp.БРЛE_24up)
            {
                // Push buttons are kept only for the listed types, СвязнойBolid included, and
                // removed for every other type. As the last optional column, it has no later index
                // to shift.
                if (_gvcHiddenPushButtons == null && PART_gridViewOutput.Columns.Count > 0)
                {
                    _gvcHiddenPushButtons = PART_gridViewOutput.Columns[_gvcIndexPushButtons];
                    PART_gridViewOutput.Columns.Remove(_gvcHiddenPushButtons);
                }
            }
            else
            {
                if (_gvcHiddenPushButtons != null)
                {
                    PART_gridViewOutput.Columns.Insert(_gvcIndexPushButtons, _gvcHiddenPushButtons);
                    _gvcHiddenPushButtons = null;
                }
            }
        }

        // Проброс события колесика вверх, чтобы не отлавливалось вложенным ListView
        private void ListViewReRiseEvent_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marks the wheel event handled and raises a fresh MouseWheelEvent, with the same
            // device, timestamp and delta, on the ListView's logical parent. The inner list then
            // does not consume the scrolling, and the containers above it receive it instead. The
            // fresh event's Source is the ListView that received the wheel.
            if (sender is ListView && !e.Handled)
            {
                e.Handled = true;
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = MouseWheelEvent;
                eventArg.Source = sender;
                var tmpParent = ((sender as Control).Parent as UIElement);
                tmpParent.RaiseEvent(eventArg);
            }
        }

        /// <summary>
        /// Notifies subscribers first and then schedules a rebuild. An output's tactic decides
        /// which thermal and control columns appear.
        /// </summary>
        public void OnCallbackTacticChanged()
        {
            if (this.CallbackTacticChanged != null)
            {
                this.CallbackTacticChanged(this);
            }
            RunUIUpdateTimer();
        }

        private void ComboWithCheckboxes_OnUpdateComboWithCheckboxes(object sender)
        {
            // Asks every shown row to apply its partition selection. msgSkud and skudSomeFound are
            // passed by ref, so all rows add to one shared message and flag. If any row returns
            // true, a warning is shown unless skudSomeFound was set, and the grid is rebuilt
            // either way.
            bool forceUpdateUI = false;
            string msgSkud = "";
            bool skudSomeFound = false;
            foreach (var outputViewModel in _outputsViewModelColl)
            {
                if (outputViewModel.OnRazdelSelectionChanged(ref msgSkud, ref skudSomeFound, false))
                {
                    forceUpdateUI = true;
                }
            }
            if (forceUpdateUI)
            {
                string tmp = "Для изменения раздела выхода управления, удалите все СКП из конфигурации устройства";
                if (!skudSomeFound)
                {
                    // When msgSkud is empty only the fixed text is shown. Otherwise the collected
                    // text follows it on a new line.
                    tmp += (msgSkud == "" ? "" : "\n" + msgSkud);
                    WindowMessageBox.ShowWarning(tmp);
                }
                RunUIUpdateTimer();
            }
        }

        /// <summary>
        /// Schedules a rebuild 100 ms later on the UI thread instead of rebuilding inside the
        /// current handler. Each call creates its own timer, so several calls within the interval
        /// lead to as many rebuilds.
        /// </summary>
        public void RunUIUpdateTimer()
        {
            DispatcherTimer dt = new DispatcherTimer();
            dt.Interval = new TimeSpan(0, 0, 0, 0, 100);
            dt.Tick += new EventHandler(OnTimer);
            dt.Start();
        }

        private void OnTimer(object sender, EventArgs e)
        {
            // The timer is one-shot. It stops itself and detaches this handler, which works
            // because delegates with the same target and method compare equal. It then rebuilds
            // from the current Model, and a null Model just clears the grid.
            DispatcherTimer dt = sender as DispatcherTimer;
            dt.Stop();
            dt.Tick -= new EventHandler(OnTimer);
            SetModel(Model);
        }

        private void PART_buttonActivate_Click(object sender, RoutedEventArgs e)
        {
            // Both relay buttons share RelayAction and differ only in the operation passed.
            RelayAction(DeviceBaseOperation.RelayActivate, (Button)sender);
        }

        private void PART_buttonDeactivate_Click(object sender, RoutedEventArgs e)
        {
            RelayAction(DeviceBaseOperation.RelayDeactivate, (Button)sender);
        }

        /// <summary>
        /// Runs a relay operation for the output whose 1-based number is stored in the button's
        /// Tag. A null Model shows an error. An STI module is replaced by its inner DeviceSti. When
        /// BlockRelays is missing nothing happens at all.
        /// </summary>
        private void RelayAction(DeviceBaseOperation relayOperation, Button button)
        {
            MirevelDeviceModel model = Model;
            if (model == null)
            {
                WindowMessageBox.ShowError((Application.Current.FindResource("hubNot")).ToString());
                return;
            }
            if (model.Typ == MirevelDeviceTyp.StiStatusIndicationModule)
            {
                model = model.DeviceSti;
            }
            if (model.Config.BlockRelays != null)
            {
                // A Tag that is not an integer makes int.Parse throw. The 1-based number becomes
                // zero-based before conversion, so Tag 3 asks for local index 2 at the model's
                // address.
                int localIndex = int.Parse(button.Tag.ToString());
                int index = model.GetGlobalIndexFromCurrent(model.Addr, localIndex - 1);
                // A global index of 0 means no relay is set for this output, so only an error is
                // shown.
                if (index == 0)
                {
                    WindowMessageBox.ShowError((Application.Current.FindResource("tacticReleControlNotSet")).ToString());
                    return;
                }
                // The window receives the operation, the model and the global index, and is shown
                // modally. No rebuild follows.
                WindowWriteReadBase window = new WindowWriteReadBase(relayOperation, model);
                window.RelayIndexGlobal = index; //запись сквозного индекса
                window.ShowDialog();
            }
        }

        /// <summary>
        /// Copies one attribute value to every other shown row whose tactic allows it, skipping the
        /// row whose Ix equals skipIndex. Tactics are compared by their display text from
        /// Attributes.ToText. Alarm and guard rows take the sound and siren attributes, and
        /// technical rows take the technical ones. An attribute that does not fit a row's group is
        /// ignored for that row. A skipIndex that matches no row updates all matching rows.
        /// </summary>
        public void OutAttribSetGroup(MirevelOutAttrib attr, int skipIndex, bool val)
        {
            foreach (var outItem in _outputsViewModelColl)
            {
                if (outItem.Ix != skipIndex &&
                    (outItem.Tactic == Attributes.ToText(OutputTactic.АПС) ||
                    outItem.Tactic == Attributes.ToText(OutputTactic.Охранная)))
                {
                    if (attr == MirevelOutAttrib.OutSoundExit) outItem.OutSoundExitVal = val;
                    if (attr == MirevelOutAttrib.OutSoundEnter) outItem.OutSoundEnterVal = val;
                    if (attr == MirevelOutAttrib.SirenGuard) outItem.SirenGuardVal = val;
                    if (attr == MirevelOutAttrib.SirenFire) outItem.SirenFireVal = val;
                    if (attr == MirevelOutAttrib.SirenSuppress) outItem.SirenSuppressVal = val;
                    if (attr == MirevelOutAttrib.SirenLink) outItem.SirenLinkVal = val;
                }
                // Technical rows are handled separately. A row in neither tactic group keeps all
                // its values.
                if (outItem.Ix != skipIndex &&
                    outItem.Tactic == Attributes.ToText(OutputTactic.Техническая))
                {
                    if (attr == MirevelOutAttrib.TechTech) outItem.TechTechVal = val;
                    if (attr == MirevelOutAttrib.TechWater) outItem.TechWaterVal = val;
                    if (attr == MirevelOutAttrib.TechGas) outItem.TechGasVal = val;
                }
            }
        }

        /// <summary>
        /// Moves keyboard focus to the parking text box first, taking it away from whatever element
        /// had it. It then toggles the clicked image between dimmed 0.3 and full opacity. The exact
        /// comparison holds because the dimmed value is always set from the same literal. Any other
        /// starting opacity counts as not dimmed and becomes 0.3.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Keyboard.Focus(PART_textBoxKeyboardFocusParking);
            Image current = sender as Image;
            if (current.Opacity == 0.3)
            {
                current.Opacity = 1;
            }
            else
            {
                current.Opacity = 0.3;
            }
        }

        /// <summary>
        /// Opens the reaction settings for the output index stored in the button's Tag, then
        /// schedules a rebuild so the grid shows the state after the dialog closes. A null Model or
        /// a negative index shows an error instead. Unlike the work-mode handler, this passes the
        /// model as is, also for an STI module.
        /// </summary>
        private void Button_ReactSettingsClick(object sender, RoutedEventArgs e)
        {
            int ind = int.Parse(((Button)sender).Tag.ToString());
            MirevelDeviceModel model = Model;
            if (model == null)
            {
                WindowMessageBox.ShowError((Application.Current.FindResource("hubNot")).ToString());
                return;
            }
            if (ind < 0)
            {
                WindowMessageBox.ShowError("Неправильный номер выхода");
                return;
            }
            WindowOutputReact win = new WindowOutputReact(ind, model);
            win.ShowDialog();
            RunUIUpdateTimer();
        }

        /// <summary>
        /// Opens the work-mode dialog for the output index in the button's Tag. The index is split
        /// as in SetModel: below the inner model's common count the remote index is -1, otherwise
        /// it is the offset. With 8 common outputs, index 11 gives remote index 3. No rebuild is
        /// scheduled afterwards.
        /// </summary>
        private void Button_WorkModeSettingsClick(object sender, RoutedEventArgs e)
        {
            int ind = int.Parse(((Button)sender).Tag.ToString());
            MirevelDeviceModel model = Model;
            if (model == null)
            {
                WindowMessageBox.ShowError((Application.Current.FindResource("hubNot")).ToString());
                return;
            }
            if (ind < 0)
            {
                WindowMessageBox.ShowError("Неправильный номер выхода");
                return;
            }
            if (model.Typ == MirevelDeviceTyp.StiStatusIndicationModule)
            {
                model = model.DeviceSti;
            }
            int numCommonOutputs = MirevelDeviceModelConst.GetOutputsCount(model.Typ);
            WindowOutputWorkMode win = new WindowOutputWorkMode(ind, ind < numCommonOutputs ? -1 : ind - numCommonOutputs, model);
            win.ShowDialog();
        }

        /// <summary>
        /// Rebuilds once the control is loaded, when the PART_ elements exist. The current
        /// IsForExtensionDevice value is then used even if it was set after Model.
        /// </summary>
        private void outputControlName_Loaded(object sender, RoutedEventArgs e)
        {
            SetModel(Model);
        }

    }

}
