/*
 * Shows checkable nodes in a combo and keeps a summary Text: ItemsSource.ToString(), or
 * DefaultText when that is null or empty. Text is recomputed on load, when ItemsSource is assigned
 * through the CLR setter, and after each checkbox click. Bindings set the dependency property
 * without calling that setter. After each click, OnUpdateComboWithCheckboxes is raised with the
 * clicked checkbox. When AllowUncheckLast is false, the click handler checks a box again if
 * unchecking it would leave no node selected.
 */
using System.Windows;
using System.Windows.Controls;

namespace SolteRex
{
    /// <summary>
    /// Interaction logic for ComboWithCheckboxes.xaml
    /// </summary>
    public partial class ComboWithCheckboxes : UserControl
    {
        #region DependenceProperty (ItemSourceProperty, TextProperty, DefaultTextProperty, AllowUncheckLastProperty)
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(object), typeof(ComboWithCheckboxes), new UIPropertyMetadata(null));
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(ComboWithCheckboxes), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty DefaultTextProperty = DependencyProperty.Register("DefaultText", typeof(string), typeof(ComboWithCheckboxes), new UIPropertyMetadata(string.Empty));
        /// <summary>
        /// Defaults to true, so the last selected node can be unchecked unless this is set to
        /// false.
        /// </summary>
        public static readonly DependencyProperty AllowUncheckLastProperty = DependencyProperty.Register("AllowUncheckLast", typeof(bool), typeof(ComboWithCheckboxes), new UIPropertyMetadata(true));
        #endregion

        /// <summary>
        /// Raised after every checkbox click, once Text has been refreshed.
        /// </summary>
        public event ComboWithCheckboxesHandler OnUpdateComboWithCheckboxes;

        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); SetText(); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string DefaultText
        {
            get { return (string)GetValue(DefaultTextProperty); }
            set { SetValue(DefaultTextProperty, value); }
        }

        public bool AllowUncheckLast
        {
            get { return (bool)GetValue(AllowUncheckLastProperty); }
            set { SetValue(AllowUncheckLastProperty, value); }
        }

        public ComboWithCheckboxes()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            SetText();
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = (CheckBox)sender;
            ComboWithCheckboxesNodeList list = ItemsSource as ComboWithCheckboxesNodeList;
            // The guard only applies when ItemsSource is a ComboWithCheckboxesNodeList; other
            // sources skip it.
            if (checkBox != null && list != null && !AllowUncheckLast)
            {
                // If the clicked box is now unchecked and the list reports zero selected nodes,
                // the box is checked again so that one stays checked.
                if (checkBox.IsChecked != true && list.AmountChecked < 1)
                {
                    checkBox.IsChecked = true;
                }
            }
            SetText();
            
            if (OnUpdateComboWithCheckboxes != null)
            {
                // The handler receives the clicked checkbox, not this control.
                OnUpdateComboWithCheckboxes(sender);
            }
        }

        private void SetText()
        {
            // With a node list where A and B are selected, Text becomes "A,B". With none selected,
            // ToString gives "" and the check below falls back to DefaultText.
            Text = ItemsSource != null ? ItemsSource.ToString() : DefaultText;
            if (string.IsNullOrEmpty(Text))
            {
                Text = DefaultText;
            }
        }
    }
}
