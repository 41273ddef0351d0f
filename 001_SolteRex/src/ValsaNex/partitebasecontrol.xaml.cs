/*
 * Draws one partite element as a small bordered tile. The tile shows a numeric caption, a tooltip
 * made of its type name and that caption, and, for outputs, a second label naming the output. Typ,
 * State and Number are dependency properties, so XAML bindings and the three value converters at
 * the end of the file can color the tile by type and state and show or hide the indent grids by
 * number. The order of property writes matters: Number rewrites the caption and tooltip from the
 * current Typ, while IsUserKey and Tactic build their labels once, from Typ and Number as they
 * stand at that moment. Mouse clicks go to BaseControl, which is told when a drag starts and stops
 * and is asked to show the context menu.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;


namespace ValsaNex
{   
    /// <summary>
    /// Interaction logic for PartiteBaseControl.xaml
    /// </summary>
    public partial class PartiteBaseControl : UserControl
    {
        #region Поля класса
        //Свойства, привязанные к полям
        public static DependencyProperty TypProperty;
        /// <summary>
        /// These are registered once in the static constructor, and the instance wrappers below
        /// only call GetValue and SetValue. A binding that writes Number directly therefore skips
        /// the caption and tooltip logic in the Number setter.
        /// </summary>
        public static DependencyProperty StateProperty;
        public static DependencyProperty NumberProperty;
     
        //Ссылка на методы и данные родительского списка
        private PartiteListControl _parentList;
        private PartiteGroupControl _parentGroup;
        //Ссылка на базовый промежпточный элемент
        private PartiteControl _baseControl;
        //Тактика выхода
        private SolteRex.OutputTactic _tactic;
        //Флаг отображения номера пользователя в виде ключа
        private bool _isUserKey;
        //Режим отображения
        public bool DesignMode
        {
            set
            {
                // This property can only be written: true draws a one-unit border around the tile,
                // and false removes it.
                if (value)
                {
                    border1.BorderThickness = new Thickness(1.0);
                }
                else
                {
                    border1.BorderThickness = new Thickness(0.0);
                }
            }
        }
        #endregion
        #region Свойства класса
        public PartiteTyp Typ
        {
            get
            {                
                return (PartiteTyp)GetValue(TypProperty);
            }
            set
            {
                SetValue(TypProperty, value);
            }
        }
        public PartiteState State
        {
            get
            {                
                return (PartiteState)GetValue(StateProperty);
            }
            set
            {
                SetValue(StateProperty, value);
            }
        }
        public SolteRex.OutputTactic Tactic
        {
            get { return _tactic; }
            // The stored tactic only feeds the getter. The label shown in textBlock2 is picked
            // from OutputStyleRDL and Number, so Typ, OutputStyleRDL and Number must already hold
            // their final values when this is set. A later change to Number does not refresh the
            // label.
            set
            {
                _tactic = value;
                if (Typ == PartiteTyp.Output)
                {
                    //Показать тактику выхода
                    this.viewBox2.Visibility = System.Windows.Visibility.Visible;
                    //Установить тактику выхода
                    string tacticName;
                    // Style 1 maps 1 to 19 to R, D and L, then E1 to E16. Style 2 starts with F,
                    // repeats R, D, L for 5 to 7, and ends with two relay names at 8 and 9. Style
                    // 3 is style 1 shifted by one, with F at 1. Any other style knows only F, R, D
                    // and L. A number outside the chosen table shows X; for example,
                    // OutputStyleRDL 0 with Number 5 shows X, and style 3 with Number 6 shows E2.
                    if (OutputStyleRDL == 1)
                    {
                        switch (this.Number)
                        {
                            case 1: tacticName = "R"; break;
                            case 2: tacticName = "D"; break;
                            case 3: tacticName = "L"; break;
                            case 4: tacticName = "E1"; break;
                            case 5: tacticName = "E2"; break;
                            case 6: tacticName = "E3"; break;
                            case 7: tacticName = "E4"; break;
                            case 8: tacticName = "E5"; break;
                            case 9: tacticName = "E6"; break;
                            case 10: tacticName = "E7"; break;
                            case 11: tacticName = "E8"; break;
                            case 12: tacticName = "E9"; break;
                            case 13: tacticName = "E10"; break;
                            case 14: tacticName = "E11"; break;
                            case 15: tacticName = "E12"; break;
                            case 16: tacticName = "E13"; break;
                            case 17: tacticName = "E14"; break;
                            case 18: tacticName = "E15"; break;
                            case 19: tacticName = "E16"; break;
                            default: tacticName = "X"; break;
                        }
                    }
                    else if (OutputStyleRDL == 2)
                    {
                        switch (this.Number)
                        {
                            case 1: tacticName = "F"; break;
                            case 2: tacticName = "R"; break;
                            case 3: tacticName = "D"; break;
                            case 4: tacticName = "L"; break;
                            case 5: tacticName = "R"; break;
                            case 6: tacticName = "D"; break;
                            case 7: tacticName = "L"; break;
                            case 8: tacticName = "Реле 1"; break;
                            case 9: tacticName = "Реле 2"; break;
                            default: tacticName = "X"; break;
                        }
                    }
                    else if (OutputStyleRDL == 3)
                    {
                        switch (this.Number)
                        {
                            case 1: tacticName = "F"; break;
                            case 2: tacticName = "R"; break;
                            case 3: tacticName = "D"; break;
                            case 4: tacticName = "L"; break;
                            case 5: tacticName = "E1"; break;
                            case 6: tacticName = "E2"; break;
                            case 7: tacticName = "E3"; break;
                            case 8: tacticName = "E4"; break;
                            case 9: tacticName = "E5"; break;
                            case 10: tacticName = "E6"; break;
                            case 11: tacticName = "E7"; break;
                            case 12: tacticName = "E8"; break;
                            case 13: tacticName = "E9"; break;
                            case 14: tacticName = "E10"; break;
                            case 15: tacticName = "E11"; break;
                            case 16: tacticName = "E12"; break;
                            case 17: tacticName = "E13"; break;
                            case 18: tacticName = "E14"; break;
                            case 19: tacticName = "E15"; break;
                            case 20: tacticName = "E16"; break;
                            default: tacticName = "X"; break;
                        }
                    }
                    else
                    {
                        switch (this.Number)
                        {
                            case 1: tacticName = "F"; break;
                            case 2: tacticName = "R"; break;
                            case 3: tacticName = "D"; break;
                            case 4: tacticName = "L"; break;
                            default: tacticName = "X"; break;
                        }
                    }
                    this.textBlock2.Text = tacticName;
                }
                else
                {
                    //Спрятать тактику выхода
                    this.viewBox2.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// This selects the name table used by the Tactic setter. Values 1, 2 and 3 have their own
        /// tables, and every other value, including the default 0, falls to the short F, R, D, L
        /// table.
        /// </summary>
        public int OutputStyleRDL { get; set; }
        //номер
        public int Number
        {
            get
            {                
                return (int)GetValue(NumberProperty);
            }
            set
            {
                // The caption is written before the tooltip is built because the tooltip reads it
                // back through GetCaption. The tooltip also uses the current Typ, so Typ should be
                // set first. Writing Number here replaces any key-style caption made earlier by
                // IsUserKey.
                SetCaption(value);
                this.ToolTip = TypToString() + " " + GetCaption();
                SetValue(NumberProperty, value);                
            }
        }
        public bool IsUserKey
        {
            get { return _isUserKey; }
            set
            {
                _isUserKey = value;
                // Only User tiles get the key-style caption, which splits numbers into groups of
                // eight and shows them as position:group. For example, Number 10 falls in 9 to 16
                // and shows 2:2. Numbers below 1 or above 32 keep their plain caption, and setting
                // the flag to false leaves the current caption as it is.
                if (_isUserKey && Typ == PartiteTyp.User)
                {
                    int _value = (int)GetValue(NumberProperty);
                    if (_value >= 1 && _value < 9)
                    {
                        this.textBlock1.Text = _value.ToString() + ":1";
                    }
                    else if (_value >= 9 && _value < 17)
                    {
                        this.textBlock1.Text = (_value - 8).ToString() + ":2";
                    }
                    else if (_value >= 17 && _value < 25)
                    {
                        this.textBlock1.Text = (_value - 16).ToString() + ":3";
                    }
                    else if (_value >= 25 && _value < 33)
                    {
                        this.textBlock1.Text = (_value - 24).ToString() + ":4";
                    }
                }
            }
        }
        //подсказка
        public string Hint
        {
            get
            {
                // This returns the tooltip itself, so it yields the generated type-and-caption
                // text when no custom hint was given.
                return (string)this.ToolTip;
            }
            set
            {                
                // An empty hint rebuilds the default tooltip from the type and the caption instead
                // of clearing it. Null is not equal to the empty string, so null is stored as the
                // tooltip.
                if (value == "")
                {                    
                    this.ToolTip = TypToString() + " " + GetCaption();
                }
                else
                {
                    this.ToolTip = value;
                }
            }
        }       
        //ссылка на родительский список
        public PartiteListControl ParentList
        {
            get { return _parentList; }
            set { _parentList = value; }
        }
        //ссылка на родительскую группу
        public PartiteGroupControl ParentGroup
        {
            get { return _parentGroup; }
            set { _parentGroup = value; }
        }
        //ссылка на базовый промежуточный элемент
        public PartiteControl BaseControl
        {
            get { return _baseControl; }
            set { _baseControl = value; }
        }
        #endregion    
    #region Конструкторы класса
        static PartiteBaseControl()
        {
            //зарегистрировать свойства, привзанные к полям
            TypProperty = DependencyProperty.Register("Typ", typeof(PartiteTyp), typeof(PartiteBaseControl));
            StateProperty = DependencyProperty.Register("State", typeof(PartiteState), typeof(PartiteBaseControl));
            NumberProperty = DependencyProperty.Register("Number", typeof(int), typeof(PartiteBaseControl));
        }
        public PartiteBaseControl()
        {
            //Инициализировать свойства по-умолчанию
            OutputStyleRDL = 0;
            // InitializeComponent must run before the Number and Hint writes, because those
            // setters write to textBlock1 and ToolTip. Typ is set before Number so the first
            // tooltip uses the Shl type name with caption 0.
            InitializeComponent();
            _parentList = null;
            _parentGroup = null;
            _baseControl = null;
            Typ = PartiteTyp.Shl;
            State = PartiteState.Unknow;
            Number = 0;
            Hint = "";
            _isUserKey = false;
        }
        #endregion

        #region Методы класса
        //Записать тип партита строкой
        private string TypToString()
        {
            //Тип
            switch (Typ)
            {
                case PartiteTyp.Output:                    
                    return "Выход";
                case PartiteTyp.Razdel:
                    return "Раздел";
                case PartiteTyp.User:
                    return "Пользователь";
                case PartiteTyp.Shl:
                    return "Шлейф";
                // A type value that is not listed gives an empty name, so the tooltip then starts
                // with a space.
                default:                    
                    return "";
            }            
        }
        //Получить заданную подпись
        private string GetCaption()
        {
            // The caption is whatever textBlock1 shows at the moment, including key-style text
            // such as 2:2.
            return this.textBlock1.Text;
        }
        //Назначить подпись по номеру
        private void SetCaption(int number)
        {
            string s = number.ToString();
            this.textBlock1.Text = s;
        }
        //Клонировать объект
        public static PartiteBaseControl Clone(PartiteBaseControl item)
        {
            // The new tile shares the same parent list, group and base control references as the
            // source. Typ comes before Number so the tooltip matches the type. Hint follows Number
            // so a custom hint overwrites the regenerated tooltip. IsUserKey comes after both so
            // that its key caption is not overwritten by the Number setter. State keeps its
            // constructor value.
            PartiteBaseControl copyItem = new PartiteBaseControl();
            copyItem.Typ = item.Typ;
            copyItem.Number = item.Number;
            copyItem.Hint = item.Hint;
            copyItem.BaseControl = item.BaseControl;
            copyItem.ParentGroup = item.ParentGroup;
            copyItem.ParentList = item.ParentList;
            copyItem.OutputStyleRDL = item.OutputStyleRDL;
            copyItem.IsUserKey = item.IsUserKey;
            return copyItem;
        }
        #endregion

        #region Действия пользователя
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            List<PartiteBaseControl> draglist = new List<PartiteBaseControl>();            
            draglist.Add(this);
            // DoDragDrop blocks until the drop ends, so DragStop always runs after the drop has
            // finished. The data is a one-element list under the "partite" format so that targets
            // can read single and multiple drags the same way. BaseControl is notified only when
            // it is assigned.
            if (BaseControl != null)
            {
                BaseControl.DragStart(this);
            }
            DataObject data = new DataObject("partite", draglist);
            DragDrop.DoDragDrop(this, data, DragDropEffects.Move);
            if (BaseControl != null)
            {
                BaseControl.DragStop(this);
            }
        }

        private void Border_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Without a BaseControl, a right click does nothing.
            if (BaseControl != null)
            {
                BaseControl.ShowContextMenu(this);
            }
        }
        #endregion
    }

    //Преобразование типа группы в цвет
    public class PartiteBaseColorConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
                                    System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed PartiteTyp, because the unboxing cast throws for any other
            // type, including null. Brushes come from named application resources, and type values
            // that are not listed fall back to lime.
            PartiteTyp t = (PartiteTyp)value;
            switch (t)
            {
                case PartiteTyp.Razdel:
                    return (Brush)SolteRex.Program.GetResourceXaml("partiteRazdelColor");
                case PartiteTyp.Shl:
                    return (Brush)SolteRex.Program.GetResourceXaml("partiteTailColor");
                case PartiteTyp.User:
                    return (Brush)SolteRex.Program.GetResourceXaml("partiteUserColor");
                case PartiteTyp.Output:
                    return (Brush)SolteRex.Program.GetResourceXaml("partiteOutputColor");
                default:
                    return Brushes.Lime;
            }      
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                    System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    //Преобразование состояния партита в цвет
    public class PartiteStateColorConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
                                    System.Globalization.CultureInfo culture)
        {
            // Every state that is not listed, including Unknow, uses the partiteStateUnknow
            // resource.
            PartiteState t = (PartiteState)value;
            switch (t)
            { 
                case PartiteState.Off:
                    return (Brush)SolteRex.Program.GetResourceXaml("partiteStateOffColor");
                case PartiteState.On:
                    return (Brush)SolteRex.Program.GetResourceXaml("partiteStateOnColor");
                case PartiteState.Fault:
                    return (Brush)SolteRex.Program.GetResourceXaml("partiteStateFaultColor");
                case PartiteState.Alarm:
                    return (Brush)SolteRex.Program.GetResourceXaml("partiteStateAlarmColor");
                case PartiteState.Warning:
                    return (Brush)SolteRex.Program.GetResourceXaml("partiteStateWarningColor");
                case PartiteState.Fire:
                    return (Brush)SolteRex.Program.GetResourceXaml("partiteStateFireColor");
                default:
                    return (Brush)SolteRex.Program.GetResourceXaml("partiteStateUnknow");                
            }            
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                    System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    //Преобразованиеотступа еденицы в видимость
    public class PartiteIndentConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
                                    System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed int. With the parameter "before", only Number 1 hides the
            // grid before the tile. With any other parameter, only Number 0 hides the grid after
            // the chain, so Number 1 with "after" stays visible.
            int number = (int)value;
            if ((string)parameter == "before")
            {
                //Сетка до партита
                if (number == 1)
                {
                    return Visibility.Collapsed;
                }
            }
            else
            {
                //Сетка после цепочки
                if (number == 0)
                {
                    return Visibility.Collapsed;
                }
            }
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                    System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
