/*
 * Shows the radio sensors of the current device model in a list, two antenna noise indicators, and
 * a chart of signal level per sensor over one hour of collected statistics. Assigning Model
 * rebuilds the visible sensor list, toggles the noise row, the time column and the chart, and
 * redraws the chart when the model changed. The toolbar buttons start and stop collection, clear
 * it, save it to a semicolon-separated file, load such a file back, and step between stored hours.
 * All of these act on the model's RadioStatHourColl and RadioStatHourPtr and finish through
 * GraphRedraw, which rebuilds the 66 cached line series from the selected hour.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using SolteRex.Charting;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using Microsoft.Win32;

namespace SolteRex
{
    /// <summary>
    /// Логика взаимодействия для MonitorTalraliaControl.xaml
    /// </summary>
    public partial class MonitorTalraliaControl : UserControl
    {
        /// <summary>
        /// Pool of 255 view models made once in the constructor; entry i is the row used for
        /// diagnostic sensor index i, so rows are reused across models.
        /// </summary>
        private ObservableCollection<MonitorTalraliaViewModel> _monTalraliaViewModelAll;
        /// <summary>
        /// Rows actually shown, a subset of the pool chosen in the Model setter; key-fob command
        /// entries are left out.
        /// </summary>
        private ObservableCollection<MonitorTalraliaViewModel> _monTalraliaViewModelColl;

        /// <summary>
        /// Holds the time column while it is removed from the grid; null means the column is
        /// currently in the grid.
        /// </summary>
        private GridViewColumn _gvcHiddenTime = null;
        /// <summary>
        /// Position of the time column in the grid's columns, used both to take it out and to put
        /// it back at the same place.
        /// </summary>
        private int _gvcIndexTime = 6;

        /// <summary>
        /// One slot per sensor address 1..66 (slot i serves address i + 1), filled lazily by
        /// GraphRedraw and reused on every redraw.
        /// </summary>
        LineDataSource[]    _lineDataSource;
        /// <summary>
        /// Chart series per address slot, created on first valid data and then only added to or
        /// removed from the chart.
        /// </summary>
        LineSeries[]        _lineSeries;
        SolidColorBrush[]   _colors;

        /// <summary>
        /// Writer for the save command; it is opened and closed within
        /// PART_buttonStatisticsSave_Click and is null outside it.
        /// </summary>
        private StreamWriter _csv;

        public static DependencyProperty ModelProperty = DependencyProperty.Register("Model", typeof(MirevelDeviceModel), typeof(MonitorTalraliaControl));
        /// <summary>
        /// The logic here runs only when code assigns through this property; WPF bindings and
        /// styles call SetValue directly and skip it.
        /// </summary>
        public MirevelDeviceModel Model
        {
            get { return (MirevelDeviceModel)GetValue(ModelProperty); }
            set 
            {
                // The previous value is read before SetValue so a switch to another device can be
                // detected further down.
                MirevelDeviceModel prev_model = Model;
                SetValue(ModelProperty, value);
                if (value != null)
                {
                    MirevelDeviceModel model = value;

                    int countShow = model.GetDiagRadioSensorsCount();
                    // The list is rebuilt only when its size differs from the diagnostic count;
                    // when key-fob entries are skipped the list is shorter than countShow, so the
                    // rebuild happens on each assignment.
                    if (_monTalraliaViewModelColl.Count != countShow)
                    {
                        _monTalraliaViewModelColl.Clear();
                        for (int i = 0; i < countShow; i++)
                        {
                            // Turns the logical address into a radio sensor number by removing the
                            // loop addresses and one more; for example AdrLog 10 with 4 loops
                            // gives 5, and under the Livi protocol ShleifsIndex is subtracted as
                            // well.
                            int    sensorNumber  = model.GetRadioSensorDiagAbsolute(i).AdrLog - MirevelDeviceModelConst.GetShlsCount( model.Typ) - 1;
                            if (model.Config.BlockDvn.Proto == MirevelProto.Livi)
                                sensorNumber -= model.ShleifsIndex;
                            // The range check keeps GetRadioSensorAbsolute within its bounds;
                            // entries outside the range are shown without the key-fob test.
                            if ( (model.Config.BlockDvn.Proto == MirevelProto.Livi) && 
                                    (sensorNumber >= 0) && 
                                    (sensorNumber < model.GetRadioSensorsAbsoluteCount()) )
                            {
                                DeviceBlockLiviSensor sensor = model.GetRadioSensorAbsolute(sensorNumber);
                                if (sensor.LiviIsKeyFob && (sensor.LNumCh != 0))
                                    continue; // пропуск команд брелка
                            }
                            // The pool entry is taken by diagnostic index i, not by position in
                            // the shown list, so each row keeps its identity even when earlier
                            // entries were skipped.
                            _monTalraliaViewModelColl.Add(_monTalraliaViewModelAll[i]);
                        }
                    }

                    // Every shown row is refreshed from the new model, including when the list was
                    // not rebuilt.
                    for (int i = 0; i < _monTalraliaViewModelColl.Count; i++)
                        _monTalraliaViewModelColl[i].ApplyViewModel(value);

                    if (model.Config.BlockDvn != null && model.Config.BlockDvn.Proto == MirevelProto.Livi)
                    {
                        // Row 0 holds the noise indicators: height 30 shows it for Livi devices,
                        // height 0 hides it otherwise.
                        PART_gridMainPanel.RowDefinitions[0].Height = new GridLength(30);
                        // триггер обновления привязки уровня шумов к контролу
                        PART_stackNoise1.DataContext = null;
                        // Setting DataContext to null and then back to this control makes the
                        // bindings re-read the noise properties, which return 0 and an empty
                        // string whenever the device has no Talralia diagnostic block.
                        PART_stackNoise2.DataContext = null;
                        PART_stackNoise1.DataContext = this;
                        PART_stackNoise2.DataContext = this;
                    }
                    else
                    {
                        PART_gridMainPanel.RowDefinitions[0].Height = new GridLength(0);
                        PART_stackNoise1.DataContext = null;
                        PART_stackNoise2.DataContext = null;
                    }

                    // The time column appears only when mirevel.ini is present next to the
                    // program and the device is not UO_LIVI_A; otherwise it is taken out of the
                    // grid.
                    if (File.Exists(Program.DirName + "\\mirevel.ini") && (model != null && model.Typ != MirevelDeviceTyp.UO_LIVI_A))
                    {
                        // The stored column is inserted back at index 6 and the field cleared, so
                        // it is restored only once.
                        if(_gvcHiddenTime != null)
                        {
                            PART_gridViewTalraliaMonitor.Columns.Insert(_gvcIndexTime, _gvcHiddenTime);
                            _gvcHiddenTime = null;
                        }
                    }
                    else
                    {
                        // Removal happens only when nothing is stored yet, which keeps repeated
                        // assignments from removing a second column.
                        if(_gvcHiddenTime == null)
                        {
                            _gvcHiddenTime = PART_gridViewTalraliaMonitor.Columns[_gvcIndexTime];
                            PART_gridViewTalraliaMonitor.Columns.Remove(_gvcHiddenTime);
                        }
                    }

                    // The chart is shown only when the configuration value equals the literal
                    // "Да".
                    if (Program.Config.RssiGraphEnable == "Да")
                    {
                        PART_gridChart.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        PART_gridChart.Visibility = Visibility.Collapsed;
                        // With the chart hidden, running collection is switched off and the
                        // start/stop button icon updated to match.
                        if (model.RadioStatIsEnabled)
                        {
                            model.RadioStatIsEnabled = false;
                            StartStopButtonIconApply();
                        }
                    }

                    // A different device forces a redraw by raising the changed flag, and the
                    // button icon is updated to that device's collection state.
                    if (prev_model != model)
                    {
                        model.RadioStatIsChanged = true;
                        StartStopButtonIconApply();
                    }

                    // GraphRedraw runs only while the flag is set, and the flag is cleared
                    // afterwards so later assignments of the same model skip the redraw.
                    if (model.RadioStatIsChanged)
                    { 
                         GraphRedraw();
                         model.RadioStatIsChanged = false;
                    }
                }
                else
                    _monTalraliaViewModelColl.Clear();
            }
        }

        /// <summary>
        /// Exposes the filtered row list for binding; the list instance never changes, only its
        /// contents.
        /// </summary>
        public ObservableCollection<MonitorTalraliaViewModel> MonTalraliaViewModelColl
        {
            get { return _monTalraliaViewModelColl; }
        }

        /// <summary>
        /// Level and noise pictures from the shared GuiImages set, exposed as properties so the
        /// XAML can bind to them through this control.
        /// </summary>
        public ImageSource Lvl020Png
        {
            get { return GuiImages.Lvl020.Source;  }
        }
        public ImageSource Lvl040Png
        {
            get { return GuiImages.Lvl040.Source; }
        }
        public ImageSource Lvl060Png
        {
            get { return GuiImages.Lvl060.Source; }
        }
        public ImageSource Lvl080Png
        {
            get { return GuiImages.Lvl080.Source; }
        }
        public ImageSource Lvl100Png
        {
            get { return GuiImages.Lvl100.Source; }
        }

        public ImageSource Noise020Png
        {
            get { return GuiImages.Noise020.Source; }
        }
        public ImageSource Noise040Png
        {
            get { return GuiImages.Noise040.Source; }
        }
        public ImageSource Noise060Png
        {
            get { return GuiImages.Noise060.Source; }
        }
        public ImageSource Noise080Png
        {
            get { return GuiImages.Noise080.Source; }
        }
        public ImageSource Noise100Png
        {
            get { return GuiImages.Noise100.Source; }
        }

        /// <summary>
        /// Number of bars for antenna 1 noise, converted by the device configuration block; 0 when
        /// there is no model, configuration block or diagnostic block.
        /// </summary>
        public sbyte NoiseSticks1
        {
            get
            {
                // The diagnostic block is cast to MirevelDiagBlockTalraliaBase, so the block
                // stored in the model must derive from it.
                if (Model == null || Model.Config.BlockDvn == null || Model.Diag.BlockTalralia == null)
                    return 0;
                else
                    return Model.Config.BlockDvn.ConvNoiseToSticks(((MirevelDiagBlockTalraliaBase)Model.Diag.BlockTalralia).GetAntennaNoiseInfo1());
            }
        }

        /// <summary>
        /// Text form of antenna 1 noise from the same conversion source; an empty string when data
        /// is missing.
        /// </summary>
        public String NoiseText1
        {
            get
            {
                if (Model == null || Model.Config.BlockDvn == null || Model.Diag.BlockTalralia == null)
                    return "";
                else
                    return Model.Config.BlockDvn.ConvNoiseToText(((MirevelDiagBlockTalraliaBase)Model.Diag.BlockTalralia).GetAntennaNoiseInfo1());
            }
        }

        /// <summary>
        /// Same as NoiseSticks1 but for the second antenna's noise reading.
        /// </summary>
        public sbyte NoiseSticks2
        {
            get
            {
                if (Model == null || Model.Config.BlockDvn == null || Model.Diag.BlockTalralia == null)
                    return 0;
                else
                    return Model.Config.BlockDvn.ConvNoiseToSticks( ((MirevelDiagBlockTalraliaBase)Model.Diag.BlockTalralia).GetAntennaNoiseInfo2() );
            }
        }


        /// <summary>
        /// Same as NoiseText1 but for the second antenna's noise reading.
        /// </summary>
        public String NoiseText2
        {
            get
            {
                if (Model == null || Model.Config.BlockDvn == null || Model.Diag.BlockTalralia == null)
                    return "";
                else
                    return Model.Config.BlockDvn.ConvNoiseToText(((MirevelDiagBlockTalraliaBase)Model.Diag.BlockTalralia).GetAntennaNoiseInfo2());
            }
        }

        public MonitorTalraliaControl()
        {
            _gvcHiddenTime = null;
            _gvcIndexTime = 6;
            // The collections are created before InitializeComponent, so bindings set up by the
            // XAML that read MonTalraliaViewModelColl find an existing collection.
            _monTalraliaViewModelAll = new ObservableCollection<MonitorTalraliaViewModel>();
            // 255 rows are prepared, so the Model setter can index the pool only for diagnostic
            // counts up to 255.
            for (int i = 0; i < 255; i++)
            {
                _monTalraliaViewModelAll.Add(new MonitorTalraliaViewModel(i));
            }
            _monTalraliaViewModelColl = new ObservableCollection<MonitorTalraliaViewModel>();

            
            // All three arrays have 66 entries, one per sensor address from 1 to 66.
            _lineDataSource = new LineDataSource[66];
            _lineSeries = new LineSeries[66];
            _colors = new SolidColorBrush[66];

            // Entry i is the line colour for sensor address i + 1; GraphRedraw assigns it when it
            // first creates that series.
            _colors[0] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(255,117,24) ); //Ярко-оранжевый	FF7518	255;117;24	
            _colors[1] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(93,138,168) ); //Спокойный синий	5D8AA8	093;138;168	
            _colors[2] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(255,3,62) ); // Ярко-красный	FF033E	255;003;062	
            _colors[3] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(153,102,204) ); // Яркий сиренево-лиловый	9966CC	153;102;204	
            _colors[4] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(141,182,0) ); // Ярко-салатовый	8DB600	141;182;000	
            _colors[5] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(0,255,255) ); // Яркий голубой	00FFFF	000;255;255	
            _colors[6] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(255,191,0) ); // Огненно-желтый	FFBF00	255;191;000	
            _colors[7] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(132,132,130) ); // Нежный сиренево-серый	848482	132;132;130	
            _colors[8] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(154,111,94) ); // Нежный красно-коричневый	9A6F5E	154;111;094	
            _colors[9] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(0,0,0) ); // Черный	000000	000;000;000	
            _colors[10] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(0,0,255) ); // Чистый синий	0000FF	000;000;255	
            _colors[11] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(205,0,205) ); // Яркий темно-розово-лиловый	CD00CD	205;000;205	
            _colors[12] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(144,0,32) ); // Яркий сиренево-чёрный	900020	144;000;032	
            _colors[13] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(0,123,167) ); // Ярко-голубой	007BA7	000;123;167	
            _colors[14] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(100,149,237) ); // Ярко-василькoвый	6495ED	100;149;237	
            _colors[15] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(119,41,83) ); // Ярко-баклажановый	772953	119;041;083	
            _colors[16] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(150,0,24) ); // Яркий красный	960018	150;000;024	
            _colors[17] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(0,0,139) ); // Насыщенный светло-синий	00008B	000;000;139	
            _colors[18] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(3,192,60) ); // Чистый зеленый	03C03C	003;192;060	
            _colors[19] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(255,79,0) ); // Ярко-морковный	FF4F00	255;079;000	
            _colors[20] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(18,10,143) ); // Глакоусель	120A8F	018;010;143	
            _colors[21] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(255,36,0) ); // Ярко-алый	FF2400	255;036;000	
            _colors[22] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(46,139,87) ); // Яркий морской волны	2E8B57	046;139;087	
            _colors[23] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(112,128,144) ); // Спокойный мокро-асфальтовый	708090	112;128;144	
            _colors[24] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(0,255,127) ); // Ярко-весенний зелёный	00FF7F	000;255;127	
            _colors[25] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(255,55,105) ); // Очень светло-малиновый	FF3769	255;055;105	
            _colors[26] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(255,216,0) ); // Ярко-золотистый	FFD800	255;216;000	
            _colors[27] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(188,143,143) ); // Нежный пыльно-розово-серый	BC8F8F	188;143;143	
            _colors[28] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(128,0,128) ); // Пурпурный	800080	128;000;128	
            _colors[29] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(102,0,255) ); // Яркий сине-фиолетовый	6600FF	102;000;255	
            _colors[30] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(209,226,49) ); // Яркий светло-оливковый	D1E231	209;226;049	
            _colors[31] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(171,205,239) ); // Насыщенно-дымчато-голубой	ABCDEF	171;205;239	
            _colors[32] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(255,53,94) ); // Очень яркий розовый	FF355E	255;053;094	
            _colors[33] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(253,91,120) ); // Ярко-розовый	FD5B78	253;091;120	
            _colors[34] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(255,96,55) ); // Яркий малиново-оранжевый	FF6037	255;096;055	
            _colors[35] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(255,153,102) ); // Кирпично-красный	FF9966	255;153;102	
            _colors[36] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(255,153,51) ); // Насыщенный огненно-желтый	FF9933	255;153;051	
            _colors[37] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(255,204,51) ); // Чистый сочный желтый	FFCC33	255;204;051	
            _colors[38] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(255,255,102) ); // Очень яркий светло-желтый	FFFF66	255;255;102	
            _colors[39] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(255,255,102) ); // Кремово-золотистый	FFFF66	255;255;102	
            _colors[40] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(204,255,0) ); // Ярко-травянисто-зеленый	CCFF00	204;255;000	
            _colors[41] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(102,255,102) ); // Яркий светло-зеленый	66FF66	102;255;102	
            _colors[42] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(170,240,209) ); // Яркий салатово-серый	AAF0D1	170;240;209	
            _colors[43] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(80,191,230) ); // Ярко-васильковый	50BFE6	080;191;230	
            _colors[44] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(255,110,255) ); // Ярко-пурпурно-розовый	FF6EFF	255;110;255	
            _colors[45] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(238,52,210) ); // Насыщенный ярко-фиолетово-красный	EE34D2	238;052;210	
            _colors[46] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(255,0,204) ); // Яркий малиново-фиолетовый	FF00CC	255;000;204	
            _colors[47] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(255,0,204) ); // Яркий светло-сиренево-розовый	FF00CC	255;000;204	
            _colors[48] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(238,32,77) ); // Яркий светло-вишневый	EE204D	238;032;077	
            _colors[49] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(204,71,75) ); // Морковно-красный	CC474B	204;071;075	
            _colors[50] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(255,153,128) ); // Персиково-оранжевый	FF9980	255;153;128	
            _colors[51] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(254,216,93) ); // Яркий бледно-коричнево-желтый	FED85D	254;216;093	
            _colors[52] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(94,140,49) ); // Средний морской зелёный	5E8C31	094;140;049	
            _colors[53] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(26,179,133) ); // Морозно-салатовая мята	1AB385	026;179;133	
            _colors[54] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(41,171,135) ); // Нежно-мятный	29AB87	041;171;135	
            _colors[55] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(45,56,58) ); // Очень-очень темный зелёно-серый	2D383A	045;056;058	
            _colors[56] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(40,135,200) ); // Очень-очень светлый синий	2887C8	040;135;200	
            _colors[57] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(79,105,198) ); // Насыщенный ярко-василькoвый	4F69C6	079;105;198	
            _colors[58] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(139,114,190) ); // Насыщенный светло-пурпурный	8B72BE	139;114;190	
            _colors[59] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(252,116,253) ); // Яркий светло-розовый	FC74FD	252;116;253	
            _colors[60] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(200,80,155) ); // Пурпурно-пыльно-розовый	C8509B	200;080;155	
            _colors[61] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(247,70,138) ); // Розово-симпатичный	F7468A	247;070;138	
            _colors[62] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(175,89,62) ); // Ярко-цвет топоры	AF593E	175;089;062	
            _colors[63] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(237,201,175) ); // Песочно-бежевый	EDC9AF	237;201;175	
            _colors[64] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(230,46,107) ); // Яркий розово-фиолетовый	E62E6B	230;046;107	
            _colors[65] = new SolidColorBrush( System.Windows.Media.Color.FromRgb(165,11,94) ); // Яркий бордово-фиолетовый	A50B5E	165;011;094

            // The PART_ elements used below exist only after InitializeComponent has loaded the
            // XAML.
            InitializeComponent();

            Image image;

            // Each button gets its own Image element, because one WPF element can have only one
            // visual parent.
            image = new Image();
            image.Source = GuiImages.IconDelete.Source;
            PART_buttonStatisticsReset.Content = image;

            image = new Image();
            image.Source = GuiImages.IconSave.Source;
            PART_buttonStatisticsSave.Content = image;

            image = new Image();
            image.Source = GuiImages.IconOpen.Source;
            PART_buttonStatisticsLoad.Content = image;

            image = new Image();
            image.Source = GuiImages.IconPrevious.Source;
            PART_buttonStatisticsPrev.Content = image;

            image = new Image();
            image.Source = GuiImages.IconNext.Source;
            PART_buttonStatisticsNext.Content = image;

            // Both navigation buttons start disabled; GraphRedraw enables them once there are
            // stored hours to move between.
            PART_buttonStatisticsPrev.IsEnabled = false;
            PART_buttonStatisticsNext.IsEnabled = false;
        }

        /// <summary>
        /// Passes mouse-wheel scrolling from an inner ListView up to its parent, so the outer area
        /// scrolls instead of the list taking the wheel.
        /// </summary>
        private void listViewReRiseEvent_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (sender is ListView && !e.Handled)
            {
                // The original event is marked handled so the ListView does not scroll itself, and
                // a new MouseWheel event is raised on the parent, which must be a UIElement.
                e.Handled = true;
                MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = MouseWheelEvent;
                eventArg.Source = sender;
                UIElement parent = (sender as ListView).Parent as UIElement;
                parent.RaiseEvent(eventArg);
            }
        }

        /// <summary>
        /// Rebuilds the chart for the hour at RadioStatHourPtr: for each address 1..66 it fills a
        /// fixed buffer of 3600 points from that hour's samples, then adds the series that have
        /// data and removes those that do not.
        /// </summary>
        private void GraphRedraw()
        {
            MirevelDeviceModel model = Model;
            if (model == null)
                return;
            // Nothing is computed while the chart is hidden; the Model setter shows or hides it
            // and triggers the next redraw.
            if(PART_gridChart.Visibility == Visibility.Collapsed)
                return;
            int count = model.RadioStatHourColl.Count;
            // With no stored hours the header returns to its plain title, navigation is disabled
            // and the chart is cleared.
            if(count < 1)
            {
                PART_chartHeader.Content = "График уровня сигнала";
                PART_buttonStatisticsPrev.IsEnabled = false;
                PART_buttonStatisticsNext.IsEnabled = false;
                PART_chartLevel.Clear();
                return;
            }
            // Clamps the pointer after hours were removed elsewhere; for example, with 3 hours and
            // the pointer at 5 it becomes 2.
            if(model.RadioStatHourPtr >= count)
            {
                model.RadioStatHourPtr = count - 1;
            }
            // Prev is enabled when an earlier hour exists and Next when a later one does, for
            // example pointer 0 of 2 hours gives Prev off and Next on.
            PART_buttonStatisticsPrev.IsEnabled = (model.RadioStatHourPtr > 0);
            PART_buttonStatisticsNext.IsEnabled = (model.RadioStatHourPtr + 1 < count);
            RadioStatisticHour rsh = model.RadioStatHourColl[model.RadioStatHourPtr];
            ObservableCollection<RadioStatisticSample> samples = rsh.RadioStatColl;
            int    samplesCount = samples.Count;
            // An hour with no samples leaves the header and series as they were and only resets
            // the viewport below.
            if( samplesCount > 0 ) {
                PART_chartHeader.Content = "График уровня сигнала " + rsh.DtBeg.ToString() + " - " + rsh.DtEnd.ToLongTimeString();
                // Only the first 3600 samples are plotted, which matches the buffer size of each
                // LineDataSource.
                if (samplesCount > 3600)
                    samplesCount = 3600;
                for(int i = 0; i < 66; i++) {
                    if(_lineDataSource[i] == null)
                        _lineDataSource[i] = new LineDataSource(3600);
                    int     validData = 0;
                    int     j = 0;
                    float   x = 0;
                    float   y = 0;
                    for(j = 0; j < samplesCount; j++) {
                        int     ch;
                        // Looks for address i + 1 among the sample's valid channels; when it is
                        // not found, ch ends equal to SensorValid.
                        for(ch = 0; ch < samples[j].SensorValid; ch++) {
                            if(samples[j].StatisticAdrLog[ch] == i + 1)
                                break;
                        }
                        // X is minutes within the hour plus the seconds as a fraction of 59; for
                        // example 30 min 30 s gives about 30.51, and 30 min 59 s gives exactly 31.
                        x = samples[j].Dt.Minute + (float)samples[j].Dt.Second/59;
                        _lineDataSource[i].X[j] = x;
                        // A point counts as valid only when the address was found and the
                        // configuration block accepts the RSSI for the graph.
                        if(ch < samples[j].SensorValid && model.Config.BlockDvn.IsRssiValidForGraph( samples[j].StatisticRssi[ch]) ) {
                            if(model.Typ == MirevelDeviceTyp.UO_LIVI_A) {
                                // For UO_LIVI_A the signed value is read as an unsigned byte and
                                // scaled to 0..100; for example -56 becomes byte 200 and 200 * 100
                                // / 255 gives about 78.4.
                                y = (byte)samples[j].StatisticRssi[ch] * 100 / 255f;
                            } else {
                                y = samples[j].StatisticRssi[ch];
                            }
                            _lineDataSource[i].Y[j] = y;
                            validData++;
                        } else {
                            // Missing or rejected readings are plotted at -120 and do not count
                            // toward validData.
                            y = -120;
                            _lineDataSource[i].Y[j] = y;
                        }
                    }
                    // The unused tail of the buffer is filled with the last point so no points
                    // from an earlier, longer hour remain.
                    if(validData > 0) {
                        for(; j < 3600; j++) {
                            _lineDataSource[i].X[j] = x;
                            _lineDataSource[i].Y[j] = y;
                        }
                        // The series is created once, bound to its buffer, and titled with the
                        // sensor number, which is the address plus ShleifsIndex.
                        if(_lineSeries[i] == null) {
                            _lineSeries[i] = new LineSeries();
                            _lineSeries[i].LineBrush = _colors[i];
                            _lineSeries[i].LineThickness = 2;
                            _lineSeries[i].DataSource = _lineDataSource[i].Source;
                           _lineSeries[i].Title = "Датчик " + (i + 1 + model.ShleifsIndex).ToString();
                        }
                        // Adding only when the series is not already present keeps the chart from
                        // holding duplicates across redraws.
                        if(!PART_chartLevel.IsSeriesInList(_lineSeries[i]))
                            PART_chartLevel.AddSeries(_lineSeries[i]);
                    } else {
                        // Addresses with no valid reading this hour have their series taken off
                        // the chart but kept for later reuse.
                        if(_lineSeries[i] != null)
                            PART_chartLevel.RemoveSeries(_lineSeries[i]);
                    }
                }
            }
            // Visible is assigned twice and the second rectangle is the one left in place: X from
            // -1 to 66 minutes, Y from -1 to 102 for the percentage scale of UO_LIVI_A, otherwise
            // from -128 to 2 for raw RSSI.
            if(model.Typ == MirevelDeviceTyp.UO_LIVI_A) {
                PART_chartLevel.Viewport.Visible = new System.Windows.Rect(-1, -1, 66, 102);
                PART_chartLevel.Viewport.Visible = new System.Windows.Rect(-1, -1, 67, 103);
            } else {
                PART_chartLevel.Viewport.Visible = new System.Windows.Rect(-1, -128, 66, 129);
                PART_chartLevel.Viewport.Visible = new System.Windows.Rect(-1, -128, 67, 130);
            }
        }

        /// <summary>
        /// Shows a pause icon while collection runs and a play icon while it is stopped, with a
        /// matching tooltip; it does nothing when there is no model.
        /// </summary>
        private void StartStopButtonIconApply()
        {
            Image image;
            MirevelDeviceModel model = Model;

            if (model == null)
                return;
            if (model.RadioStatIsEnabled)
            {
                image = new Image();
                image.Source = GuiImages.IconPlayerPause.Source;
                // Content is cleared before the new image is assigned, so the button always
                // receives a fresh element.
                PART_buttonStatisticsStartStop.Content = null;
                PART_buttonStatisticsStartStop.Content = image;
                PART_buttonStatisticsStartStop.ToolTip = "Остановить сбор статистики датчиков";
            }
            else
            {
                image = new Image();
                image.Source = GuiImages.IconPlayerPlay.Source;
                PART_buttonStatisticsStartStop.Content = null;
                PART_buttonStatisticsStartStop.Content = image;
                PART_buttonStatisticsStartStop.ToolTip = "Начать сбор статистики датчиков";
            }
        }

        private void PART_buttonStatisticsStartStop_Click(object sender, RoutedEventArgs e)
        {
            MirevelDeviceModel model = Model;

            if (model == null)
                return;
            // Flips the model's collection flag; the icon is then updated so the button shows the
            // action the next click will perform.
            model.RadioStatIsEnabled = !(model.RadioStatIsEnabled);
            StartStopButtonIconApply();
        }

        /// <summary>
        /// After a confirmation, removes every stored hour, resets the hour pointer and zeroes each
        /// diagnostic sensor's BadLevelCounter, then refreshes the rows and the chart.
        /// </summary>
        private void PART_buttonStatisticsReset_Click(object sender, RoutedEventArgs e)
        {
            MirevelDeviceModel model = Model;

            if (model == null)
                return;
            if (WindowMessageBox.ShowQuestion("Удалить всю накопленную статистику радиодатчиков?") == MessageBoxResult.Yes)
            {
                model.RadioStatHourColl.Clear();
                model.RadioStatHourPtr = 0;
                int countShow = model.GetDiagRadioSensorsCount();
                // The loop walks the same diagnostic range the Model setter uses, and null sensors
                // are skipped.
                for (int i = 0; i < countShow; i++)
                {
                    MirevelDiagTalraliaDevice sensor = model.GetRadioSensorDiagAbsolute(i);
                    if(sensor != null)
                        sensor.BadLevelCounter = 0;
                }
                // Rows are reapplied so the cleared counters appear in the list straight away.
                foreach (MonitorTalraliaViewModel viewModel in _monTalraliaViewModelColl)
                    viewModel.ApplyViewModel(model);
                GraphRedraw();
            }
        }

        /// <summary>
        /// Writes the stored statistics to a CSV file in two passes: first it finds which addresses
        /// appear anywhere, then it writes one row per sample that falls inside a period the user
        /// chooses.
        /// </summary>
        private void PART_buttonStatisticsSave_Click(object sender, RoutedEventArgs e)
        {
            MirevelDeviceModel model = Model;
            if (model == null)
                return;
            int count = model.RadioStatHourColl.Count; 
            if (count < 1)
                WindowMessageBox.ShowWarning(Application.Current.FindResource("noDataSaveCanceled").ToString());
            else
            {
                // The first pass marks every address 1..66 found in any sample of any hour; a
                // marked address is not searched again.
                bool[] talraliaVisible = new bool[66];
                foreach (RadioStatisticHour rh in model.RadioStatHourColl)
                {
                    ObservableCollection<RadioStatisticSample> samples = rh.RadioStatColl;
                    int samplesCount = samples.Count;
                    for (int i = 0; i < samplesCount; i++)
                    {
                        for (int ch = 0; ch < 66; ch++)
                        {
                            if (talraliaVisible[ch])
                                continue;
                            int j = 0;
                            for (j = 0; j < samples[i].SensorValid; j++)
                            {
                                if (samples[i].StatisticAdrLog[j] == ch + 1)
                                {
                                    talraliaVisible[ch] = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                // Header: the date/time column, one "Датчик N" column for each marked address in
                // ascending order, then a note column.
                string line = "Дата/время";
                for (int i = 0; i < 66; i++)
                    if (talraliaVisible[i])
                        line += String.Format(";Датчик {0}", (i + 1).ToString());
                line += @";Примечание";
                DateTime now = DateTime.Now;
                SaveFileDialog fileDialog = new SaveFileDialog();
                // The default name uses the date, the hour without zero padding, then minutes and
                // seconds; for example 9:05:07 gives "9_05_07".
                fileDialog.FileName = String.Format(@"LevelSignal_{0}_{1}_{2}", now.ToString("yyyy-MM-dd"), now.Hour.ToString(), now.ToString("mm_ss") );
                fileDialog.Filter = @"Файлы статистики датчиков (*.csv)|*.csv|" + Application.Current.FindResource("docsAll").ToString() + " (*.*)|*.*";
                fileDialog.InitialDirectory = Program.GetInitialFolderOrDefault(5);
                fileDialog.Title = Application.Current.FindResource("save").ToString();
                if (fileDialog.ShowDialog(Program.CurrentWindow) == true)
                {
                    // The chosen folder is stored back under the same slot that supplied the
                    // initial directory.
                    Program.Config.FolderPaths[5] = Path.GetDirectoryName(fileDialog.FileName);
                    WindowPromtPeriod wpp = new WindowPromtPeriod(null);
                    // The period dialog starts with the first sample of the first hour and the
                    // last sample of the last hour, so both hours must hold at least one sample.
                    wpp.DtBeg = model.RadioStatHourColl[0].RadioStatColl[0].Dt;
                    int idx = model.RadioStatHourColl[count - 1].RadioStatColl.Count - 1;
                    wpp.DtEnd = model.RadioStatHourColl[count - 1].RadioStatColl[idx].Dt;
                    if (wpp.ShowDialog() == true)
                    {
                        try
                        {
                            // Opened with Windows-1251, overwriting any existing file so it holds
                            // a single header line followed by the rows.
                            _csv = new StreamWriter(fileDialog.FileName, false, Encoding.GetEncoding(1251) );
                            _csv.WriteLine(line);
                            foreach (RadioStatisticHour rh in model.RadioStatHourColl)
                            {
                                ObservableCollection<RadioStatisticSample> samples = rh.RadioStatColl;
                                int samplesCount = samples.Count;
                                for (int i = 0; i < samplesCount; i++)
                                {
                                    // Both limits are inclusive.
                                    if (samples[i].Dt.CompareTo(wpp.DtBeg) >= 0 && samples[i].Dt.CompareTo(wpp.DtEnd) <= 0)
                                    {
                                        // The time is written in quotes after one leading space,
                                        // in the format TimeStampFormat.CfgFile.
                                        line = string.Format("\" {0}\"", samples[i].Dt.ToStringEx(TimeStampFormat.CfgFile));
                                        string excepts = @"";
                                        // Each marked address gets exactly one cell, so every row
                                        // has the same number of columns as the header.
                                        for (int ch = 0; ch < 66; ch++)
                                        {
                                            if (talraliaVisible[ch])
                                            {
                                                int j = 0;
                                                for (j = 0; j < samples[i].SensorValid; j++)
                                                {
                                                    if (samples[i].StatisticAdrLog[j] == ch + 1)
                                                    {
                                                        line += string.Format(@";{0}", samples[i].StatisticRssi[j].ToString());
                                                        // Readings that IsRssiBad rejects are collected into
                                                        // a comma-separated list of addresses for the note
                                                        // column.
                                                        if (model.Config.BlockDvn.IsRssiBad( samples[i].StatisticRssi[j]))
                                                        {
                                                            if (excepts.Length > 0)
                                                                excepts += @",";
                                                            excepts += samples[i].StatisticAdrLog[j].ToString();
                                                        }
                                                        break;
                                                    }
                                                }
                                                // An address that is absent from this sample gets an
                                                // empty cell; for example, with addresses 1 and 3
                                                // marked and only address 3 present at -95 and
                                                // judged bad, the row ends ";;-95;Плохой приём,
                                                // датчик(и): 3".
                                                if(j >= samples[i].SensorValid)
                                                    line += ";";
                                            }
                                            
                                        }
                                        // The note column always exists: a single space when every
                                        // reading is acceptable.
                                        if (excepts.Length > 0)
                                            line += ";Плохой приём, датчик(и): " + excepts;
                                        else
                                            line += "; ";
                                        _csv.WriteLine(line);
                                    }
                                }
                            }
                            _csv.Flush();
                            
                        }
                        catch (Exception ex)
                        {
                            // Errors during writing are shown and the file keeps the rows written
                            // so far.
                            WindowMessageBox.ShowError("Ошибка сохранения: " + ex.Message);
                        }
                    }
                }
                // Closing here runs whether the write succeeded, failed or was cancelled, and the
                // field is reset to null.
                if (_csv != null)
                {
                    _csv.Close();
                    _csv = null;
                }
            }
        }

        /// <summary>
        /// Reads a CSV in the save format, checks its header and rows, then replaces the stored
        /// samples inside a chosen period with the file's samples.
        /// </summary>
        private void PART_buttonStatisticsLoad_Click(object sender, RoutedEventArgs e)
        {
            MirevelDeviceModel model = Model;
            if (model == null)
                return;

            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.FileName = "";
            fileDialog.Filter = @"Файлы статистики датчиков (*.csv)|*.csv|" + Application.Current.FindResource("docsAll").ToString() + " (*.*)|*.*";
            fileDialog.InitialDirectory = Program.GetInitialFolderOrDefault(6);
            fileDialog.Title = "Открыть";
            if (fileDialog.ShowDialog(Program.CurrentWindow) == true)
            {
                Program.Config.FolderPaths[6] = Path.GetDirectoryName(fileDialog.FileName);
                String line;
                StreamReader sr = null;
                ObservableCollection<RadioStatisticSample> samples = new ObservableCollection<RadioStatisticSample>();
                try
                {
                    // The file is read as Windows-1251, the same encoding the save command writes.
                    sr = new StreamReader(fileDialog.FileName, Encoding.GetEncoding(1251) );
                    line = sr.ReadLine();
                    String[] lineSplit = line.SplitEx(";");
                    // A header needs at least date, one sensor and note (3 columns) and at most 66
                    // sensors plus those two (68 columns).
                    if (lineSplit.Length < 3)
                        throw new NotSupportedException("Ошибка заголовка, число столбцов меньше 3-х");
                    if (lineSplit.Length > 68)
                        throw new NotSupportedException("Ошибка заголовка, число столбцов превышает допустимое");
                    if (lineSplit[0] != "Дата/время")
                        throw new NotSupportedException("Ошибка заголовка, первый столбец должен быть Дата/время");
                    if (lineSplit[lineSplit.Length - 1] != "Примечание")
                        throw new NotSupportedException("Ошибка заголовка, последний столбец должен быть Примечание");
                    List<int> talraliaVisiable = new List<int>();
                    // Each middle column must begin with "Датчик " followed by a number from 1 to
                    // 66; the numbers are kept in column order.
                    for (int i = 1; i < lineSplit.Length - 1; i++)
                    {
                        string prefixSensor = "Датчик ";
                        if (lineSplit[i].IndexOf(prefixSensor, 0) != 0)
                            throw new NotSupportedException("Ошибка разбора заголовка, столбец должен начинаться со слова Датчик");
                        int idx = lineSplit[i].Substring(prefixSensor.Length).ToIntEx(10);
                        if (idx < 1 || idx > 66)
                            throw new NotSupportedException("Ошибка разбора заголовка, номер датчика за пределами диапазона");
                        talraliaVisiable.Add(idx);
                    }
                    int cnt = 0;
                    while ((line = sr.ReadLine()) != null)
                    {
                        String[] sa = line.SplitEx(";");
                        // A row holds the date column plus one cell per sensor, and the note
                        // column may be absent, so both counts are accepted.
                        if (sa.Length != talraliaVisiable.Count + 1 && sa.Length != talraliaVisiable.Count + 2)
                            throw new NotSupportedException("Ошибка разбора строки " + cnt.ToString() + ", неправильное число столбцов");
                        // The date/time cell must split by spaces into exactly three parts; the
                        // first part is not read, the second is the date and the third is the
                        // time.
                        String[] dateTime = sa[0].SplitEx(" ");
                        if (dateTime.Length != 3)
                            throw new NotSupportedException("Ошибка разбора строки " + cnt.ToString() + ", неправильное число частей Дата/время");

                        String[] date = dateTime[1].SplitEx("/");
                        if (date.Length != 3)
                            throw new NotSupportedException("Ошибка разбора строки " + cnt.ToString() + ", неправильное число частей Дата");
                        int day = date[0].ToIntEx(10);
                        int mon = date[1].ToIntEx(10);
                        // The date is day/month/two-digit year, and 2000 is added to the year
                        // part.
                        int yer = 2000 + date[2].ToIntEx(10);
                        
                        // The time is split at the dot into seconds and milliseconds, then by
                        // colons; for example "14:05:30.250" gives 14 h, 5 min, 30 s and 250 ms.
                        string[] msec = dateTime[2].SplitEx(".");
                        if (msec.Length != 2)
                            throw new NotSupportedException("Ошибка разбора строки " + cnt.ToString() + ", неправильное число частей Время мсек");
                        int msc = msec[1].ToIntEx(10);
                        
                        String[] time = msec[0].SplitEx(":");
                        if (time.Length != 3)
                            throw new NotSupportedException("Ошибка разбора строки " + cnt.ToString() + ", неправильное число частей Время");
                        int hrs = time[0].ToIntEx(10);
                        int min = time[1].ToIntEx(10);
                        int sec = time[2].ToIntEx(10);

                        RadioStatisticSample sample = new RadioStatisticSample();
                        sample.Dt = new DateTime(yer, mon, day, hrs, min, sec, msc);
                        // Each sample lists the header's addresses in header order, with the RSSI
                        // from the matching column cast to sbyte.
                        sample.SensorValid = talraliaVisiable.Count;
                        // The header check already limits the count to 66, so this cap keeps the
                        // indexes within the sample arrays.
                        if (sample.SensorValid > 66)
                            sample.SensorValid = 66;
                        for (int i = 0; i < sample.SensorValid; i++)
                        {
                            sample.StatisticAdrLog[i] = (byte)talraliaVisiable[i];
                            sample.StatisticRssi[i] = (sbyte)(sa[1 + i].ToIntEx(10));
                        }
                        samples.Add(sample);
                        cnt++;
                    }
                }
                catch (Exception ex)
                {
                    // After an error, any rows read before it stay in samples and are still
                    // offered for import below.
                    Program.TraceMod(DebugLevel.EXCEPT, "App", "OnLoad Ошибка загрузки файла статистики датчиков Exception: " + ex.Message);
                    WindowMessageBox.ShowError("Ошибка загрузки из файла, " + ex.Message);
                    
                }
                if( samples.Count > 0)
                {
                    // The period dialog starts with the first and last times read from the file.
                    WindowPromtPeriod promtPeriodWindow = new WindowPromtPeriod(null);
                    promtPeriodWindow.DtBeg = samples[0].Dt;
                    promtPeriodWindow.DtEnd = samples[samples.Count - 1].Dt;
                    if(promtPeriodWindow.ShowDialog() == true)
                    {
                        // The overlap question is asked at most once per load; answering anything
                        // but Yes empties samples, which ends every loop below.
                        bool yesNoQuestionNeed = false; // флажок что вопрос уже задан (один раз)
                        bool hourClearEmptySamples = false; // флажок что удалили полностью заполнение
                        do
                        {
                            hourClearEmptySamples = false;
                            // For each stored hour, samples inside the period are removed one at a
                            // time, restarting the enumeration after each removal because an
                            // ObservableCollection cannot be changed during a foreach over it.
                            foreach (RadioStatisticHour hour in model.RadioStatHourColl)
                            { // составляем статистику часов
                                bool hourClearSample = false; // флажок что удалили образец часа
                                do
                                {
                                    hourClearSample = false; 
                                    foreach (RadioStatisticSample samplePerHour in hour.RadioStatColl)
                                    {
                                        if (samplePerHour.Dt.CompareTo(promtPeriodWindow.DtBeg) >= 0 && samplePerHour.Dt.CompareTo(promtPeriodWindow.DtEnd) <= 0)
                                        { // если образец в диапазоне, то прежде чем уладить - уведомляем
                                            if (!yesNoQuestionNeed)
                                            {
                                                yesNoQuestionNeed = true;
                                                if (WindowMessageBox.ShowQuestion("Обнаружено пересечение по времени, текущая статистика заменится данными из файла.\nПродолжить?") != MessageBoxResult.Yes)
                                                {
                                                    samples.Clear();
                                                    // This break leaves only the inner foreach; the
                                                    // emptied samples list then ends the do-while and
                                                    // the break further down leaves the hour loop.
                                                    break;
                                                }
                                            }
                                            hourClearSample = true; 
                                            hour.RadioStatColl.Remove(samplePerHour); // удаляем образец, прерываем выполнение foreach
                                            break;
                                        }
                                    }
                                }
                                while (hourClearSample && samples.Count > 0);
                                if(samples.Count == 0 )
                                    break;
                                // An hour emptied by the removals is itself removed and the
                                // pointer reset to 0; the hour loop then restarts, because the
                                // hour collection changed during its foreach.
                                if (hour.RadioStatColl.Count == 0) // если вдруг очистили все образцы часа - удаляем этот час
                                {
                                    hourClearEmptySamples = true;
                                    model.RadioStatHourColl.Remove(hour);
                                    model.RadioStatHourPtr = 0;
                                    break;
                                }
                            }
                        }
                        while (hourClearEmptySamples && samples.Count > 0);

                        // Only file samples inside the chosen period are inserted, through the
                        // model's own insertion method.
                        foreach (RadioStatisticSample sample in samples)
                            if (sample.Dt.CompareTo(promtPeriodWindow.DtBeg) >= 0 && sample.Dt.CompareTo(promtPeriodWindow.DtEnd) <= 0)
                                model.RadioStatSampleInsert(sample);
                    }
                }
                // The reader is closed after the import, also when reading failed, and the chart
                // is redrawn in every case once a file was chosen.
                if(sr != null)
                    sr.Close();
                GraphRedraw();
            }
        }

        private void PART_buttonStatisticsPrev_Click(object sender, RoutedEventArgs e)
        {
            MirevelDeviceModel model = Model;
            if (model == null)
                return;

            // Moves to the previous stored hour only when one exists; GraphRedraw then updates the
            // buttons.
            if (model.RadioStatHourPtr > 0)
            {
                model.RadioStatHourPtr--;
                GraphRedraw();
            }

        }

        private void PART_buttonStatisticsNext_Click(object sender, RoutedEventArgs e)
        {
            MirevelDeviceModel model = Model;
            if (model == null)
                return;

            // Moves to the next stored hour only while the pointer stays below the hour count.
            if (model.RadioStatHourPtr + 1 < model.RadioStatHourColl.Count)
            {
                model.RadioStatHourPtr++;
                GraphRedraw();
            }

        }
    }
}
