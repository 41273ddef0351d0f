/*
 * Fills a one-column DataTable with the localized name of each entry in CellProviderTypes.List and
 * exposes it through ProvidersTable for the combo box. SelectedValue is a dependency property that
 * holds the chosen value. The constructor builds the table once, and RebuildComboContent can be
 * called again later to replace it.
 */
using System.Collections.Generic;
using System.Data;
using System.Windows.Controls;
using System.Windows;

namespace SolteRex
{
/// <summary>
/// Interaction logic for ComboCellProviders.xaml
/// </summary>
public partial class ComboCellProviders : UserControl
{
    public static readonly DependencyProperty SelectedValueProperty = DependencyProperty.Register("SelectedValue", typeof(object), typeof(ComboCellProviders), new UIPropertyMetadata(null));

    DataTable _providersTable;
    public DataTable ProvidersTable
    {
        get { return _providersTable; }
    }

    public object SelectedValue
    {
        get { return GetValue(SelectedValueProperty); }
        set { SetValue(SelectedValueProperty, value); }
    }

    public ComboCellProviders()
    {
        InitializeComponent();
        RebuildComboContent();
    }

    public void RebuildComboContent()
    {
        // ProvidersTable raises no change notification, so the DataContext is cleared here and set
        // back to this after the new table is built, which makes bindings read the new table.
        PART_comboBox.DataContext = null;

        _providersTable = new DataTable("Provider");
        _providersTable.Columns.Add("ProviderName", typeof(string));
        foreach (CellProvider cellProvider in CellProviderTypes.List)
        {
            _providersTable.Rows.Add(new object[] { cellProvider.NameLocalized });
        }

        PART_comboBox.DataContext = this;
    }
}
}
