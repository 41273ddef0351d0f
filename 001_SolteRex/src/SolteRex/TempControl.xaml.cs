/*
 * Lists a device model's temperature sensors in a WPF grid and edits each sensor's settings
 * through one row object per sensor slot. The constructor builds a fixed pool of 32 rows. Setting
 * Model detaches every row, attaches the rows whose sensor ID is non-empty and shows only those in
 * TempViewModelColl. It also removes or restores grid columns depending on which config blocks
 * exist. Add and Delete validate the request and pass only a sensor number to the
 * TempSensorHandler set through Init. TempViewModel reads and writes the model's Config blocks
 * directly and sets the IsDirty flag of each block it writes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace SolteRex
{
  /// <summary>
  /// Логика взаимодействия для TempControl.xaml
  /// </summary>
  public partial class TempControl : UserControl
  {
    /// <summary>
    /// Receives Add and Delete requests with a sensor number. It stays null until Init is called,
    /// and then the buttons validate but send nothing.
    /// </summary>
    TempSensorHandler _callback;

    /// <summary>
    /// Pool of rows in which position n holds slot n. The Model setter indexes it by slot number,
    /// so the order must not change.
    /// </summary>
    ObservableCollection<TempViewModel> _tempViewModelAll;
    /// <summary>
    /// Visible subset of the pool. It holds only the slots that have a non-empty sensor ID.
    /// </summary>
    ObservableCollection<TempViewModel> _tempViewModelColl;

    /// <summary>
    /// Each hidden-column field holds a column taken out of PART_gridViewTemp, or null while that
    /// column is shown. The paired index is the column's position in the current Columns list and
    /// shifts whenever an earlier tracked column is removed or restored.
    /// </summary>
    GridViewColumn _gvcHiddenText;
    int _gvcIndexText;
    GridViewColumn _gvcHiddenOut;
    int _gvcIndexOut;
    GridViewColumn _gvcHiddenIndex;
    int _gvcIndexIndex;

    public static DependencyProperty ModelProperty
    = DependencyProperty.Register("Model", typeof(MirevelDeviceModel), typeof(TempControl));
    public MirevelDeviceModel Model
    {
      set
      {
        SetValue(ModelProperty, value);

        // Detaches all 32 rows first, so a row whose sensor is absent from the new model can no
        // longer write into the old one. Detaching raises no change notifications.
        for (int n = 0; n < 32; n++)
          _tempViewModelAll[n].ApplyViewModel(null);

        if (value != null)
        {
          MirevelDeviceModel model = value;

          _tempViewModelColl.Clear();

          // The loop indexes _tempViewModelAll[n], so this count must not exceed the 32 pooled
          // rows.
          int max = model.TemperatureSensorGetMaxCount();
          for (int n = 0; n < max; n++)
          {
            // нельзя добавлять пустые ID
            if (model.TemperatureSensorGetID(n) == "")
              continue;

            _tempViewModelAll[n].ApplyViewModel(model);
            _tempViewModelColl.Add(_tempViewModelAll[n]);
          }

          //видимость строки и колонки Text
          bool isBlockStringsVisible = true;
          // The Text column reads BlockStrings, so it is shown only when that block exists.
          if (model.Config.BlockStrings == null)
            isBlockStringsVisible = false;

          if (isBlockStringsVisible == false)
          {
            // A non-null _gvcHiddenText means the column was already removed, so it is never
            // removed twice. Removing position 1 shifts the later columns left: Out goes from 5 to
            // 4 and Index from 7 to 6.
            if (_gvcHiddenText == null)
            {
              _gvcHiddenText = PART_gridViewTemp.Columns[_gvcIndexText];
              PART_gridViewTemp.Columns.Remove(_gvcHiddenText);

              _gvcIndexOut--;
              _gvcIndexIndex--;
            }
          }
          else
          {
            if (_gvcHiddenText != null)
            {
              PART_gridViewTemp.Columns.Insert(_gvcIndexText, _gvcHiddenText);
              _gvcHiddenText = null;

              _gvcIndexOut++;
              _gvcIndexIndex++;
            }
          }

          //видимость колонки Out
          if ((model.Config.BlockOutputs != null) && (model.Config.BlockOutputs.IsNewTacticItemsSupported) ||
            model.Config.BlockOutputs == null)
          {
            // The Out column is removed when there is no BlockOutputs block or when that block
            // reports IsNewTacticItemsSupported. Only the Index position shifts, because it is the
            // only tracked column after Out.
            if (_gvcHiddenOut == null)
            {
              _gvcHiddenOut = PART_gridViewTemp.Columns[_gvcIndexOut];
              PART_gridViewTemp.Columns.Remove(_gvcHiddenOut);

              _gvcIndexIndex--;
            }
          }
          else
          {
            if (_gvcHiddenOut != null)
            {
              PART_gridViewTemp.Columns.Insert(_gvcIndexOut, _gvcHiddenOut);
              _gvcHiddenOut = null;

              _gvcIndexIndex++;
            }
          }

          //видимость колонки Index
          if (_gvcHiddenIndex == null)
          {
            // The Index column is removed for every non-null model and is never put back. Its
            // position already reflects the removals above; with Text and Out both hidden it is 7
            // - 1 - 1 = 5.
            _gvcHiddenIndex = PART_gridViewTemp.Columns[_gvcIndexIndex];
            PART_gridViewTemp.Columns.Remove(_gvcHiddenIndex);
          }
        }
      }
      get
      {
        return (MirevelDeviceModel)GetValue(ModelProperty);
      }
    }

    public ObservableCollection<TempViewModel> TempViewModelColl { get { return _tempViewModelColl; } }

    public ImageSource IconAddPng
    {
      get { return GuiImages.IconAdd.Source; }
    }
    public ImageSource IconDeletePng
    {
      get { return GuiImages.IconDelete.Source; }
    }

    /// <summary>
    /// The starting positions 1, 5 and 7 are the positions of Text, Out and Index when all columns
    /// are present. The Model setter's shifting depends on them.
    /// </summary>
    public TempControl()
    {
      _callback = null;
      _tempViewModelAll = new ObservableCollection<TempViewModel>();
      for (int n = 0; n < 32; n++)
        _tempViewModelAll.Add(new TempViewModel(this, n));

      _tempViewModelColl = new ObservableCollection<TempViewModel>();

      _gvcHiddenText = null;
      _gvcIndexText = 1;
      _gvcHiddenOut = null;
      _gvcIndexOut = 5;
      _gvcHiddenIndex = null;
      _gvcIndexIndex = 7;

      InitializeComponent();

      System.Windows.Controls.Image image = new System.Windows.Controls.Image();
      image.Source = GuiImages.IconAdd.Source;
      PART_buttonAdd.Content = image;
      image = new System.Windows.Controls.Image();
      image.Source = GuiImages.IconDelete.Source;
      PART_buttonDel.Content = image;

      ReleaseViewModelsForLanguageChange();
    }

    public void ReleaseViewModelsForLanguageChange()
    {
    }

    public void Init(TempSensorHandler callback)
    {
      _callback = callback;
    }

    /// <summary>
    /// Marks the ListView's wheel event handled and raises a fresh MouseWheel event on the
    /// ListView's parent. The wheel then scrolls the outer container instead of the list.
    /// </summary>
    private void listViewReRiseEvent_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
      if (sender is ListView && e.Handled == false)
      {
        e.Handled = true;
        MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
        eventArg.RoutedEvent = MouseWheelEvent;
        eventArg.Source = sender;
        (((Control)sender).Parent as UIElement).RaiseEvent(eventArg);
      }
    }

    /// <summary>
    /// Suggests a sensor number, lets the user edit it in a prompt and checks the result. It
    /// returns true with freeplace in 1..max-2, because last is max-1 and is excluded. Slot 0 is
    /// never offered.
    /// </summary>
    bool FindFreePlace(MirevelDeviceModel model, out int freeplace)
    {
      freeplace = -1;

      int max = model.TemperatureSensorGetMaxCount();

      //нет свободных ячеек
      if (_tempViewModelColl.Count >= max)
      {
        WindowMessageBox.ShowWarning((string)System.Windows.Application.Current.FindResource("cantAddMore").ToString() + " " + max.ToString() + " " + System.Windows.Application.Current.FindResource("snsrs").ToString());
        return false;
      }

      int first = 1;
      int last = max - 1;
      int free = max - 1;
      string text = System.Windows.Application.Current.FindResource("enterSensorNumberFrom")?.ToString();
      WindowPromt window = new WindowPromt(text + " " + first.ToString() + " " + System.Windows.Application.Current.FindResource("before")?.ToString() + " " + free.ToString(), false, false);

      // выделяем первый свободный номер
      int num = first;

      // The suggestion starts one past the highest number in use, not at the lowest gap. With max
      // 32 and rows 1, 2 and 5 it is 6.
      foreach (var e in _tempViewModelColl)
        if (e.Number >= num)
          num = e.Number + 1;

      // The fallback applies when the highest row reaches the top. For example, with row 30
      // present num becomes 31, which is not below last (31), so the loop scans from 1 for the
      // first unused number.
      if (num >= last)
      {
        for (num = first; num < last; num++)
          if (IsSensorAlreadyExist(num) == false)
            break;
      }

      // No unused number below last was found.
      if (num >= last)
      {
        WindowMessageBox.ShowError((string)System.Windows.Application.Current.FindResource("errAddSens")?.ToString());
        return false;
      }

      window.Text = num.ToString();
      if (window.ShowDialog() == true)
      {
        try
        {
          // Convert.ToInt32 throws for text that is not numeric or does not fit an int. The
          // message is shown and the add stops.
          num = Convert.ToInt32(window.Text);
        }
        catch (Exception s)
        {
          WindowMessageBox.ShowError(s.Message);
          return false;
        }

        // The typed number goes through the same range and duplicate checks as the suggestion.
        if (num < first || num >= last)
        {
          WindowMessageBox.ShowError((string)System.Windows.Application.Current.FindResource("valOutOfRange")?.ToString());
          return false;
        }

        if (IsSensorAlreadyExist(num) == true)
        {
          WindowMessageBox.ShowError((string)System.Windows.Application.Current.FindResource("senNumDupl")?.ToString());
          return false;
        }

        freeplace = num;
        return true;
      }

      // A cancelled prompt also returns false and leaves freeplace at -1.
      return false;
    }

    /// <summary>
    /// Compares only against visible rows, so a slot whose ID is empty counts as free.
    /// </summary>
    bool IsSensorAlreadyExist(int num)
    {
      MirevelDeviceModel model = Model;

      foreach (var e in _tempViewModelColl)
        if (e.Number == num) return true;

      return false;
    }

    /// <summary>
    /// An add needs a model that has a BlockDallas block. This control never adds the row itself;
    /// rows appear only when Model is set again.
    /// </summary>
    private void buttonAdd_Click(object sender, RoutedEventArgs e)
    {
      MirevelDeviceModel model = Model;
      if (model == null || model.Config.BlockDallas == null)
      {
        WindowMessageBox.ShowError((string)System.Windows.Application.Current.FindResource("hubNot").ToString());
        return;
      }

      int free = -1;
      if (FindFreePlace(model, out free))
      {
        if (_callback != null)
          _callback(TempSensorOperation.Add, free);
      }
    }

    private void buttonDel_Click(object sender, RoutedEventArgs e)
    {
      // Copies the selection first, so the later calls do not enumerate SelectedItems directly.
      List<TempViewModel> dellist = new List<TempViewModel>();
      foreach (TempViewModel item in PART_listView.SelectedItems)
        dellist.Add(item);

      if (dellist.Count > 0)
      {
        if (Model == null)
        {
          WindowMessageBox.ShowError((string)System.Windows.Application.Current.FindResource("hubNot").ToString());
          return;
        }

        MessageBoxResult result;
        // One selected row gets a question naming its number and ID. Several rows get a generic
        // question.
        if (dellist.Count > 1)
          result = WindowMessageBox.ShowQuestion((string)System.Windows.Application.Current.FindResource("removeTemperSensors").ToString());
        else
          result = WindowMessageBox.ShowQuestion((string)System.Windows.Application.Current.FindResource("removeTemperSen").ToString() + dellist[0].Number.ToString() + " - " + dellist[0].ID + "?");

        if (result == MessageBoxResult.Yes)
        {
          // Sends one Delete callback per selected sensor number, in selection order.
          for (int i = 0; i < dellist.Count; i++)
          {
            if (_callback != null)
              _callback(TempSensorOperation.Delete, dellist[i].Number);
          }
        }
      }
    }

    /// <summary>
    /// Rebuilds each visible row's GlobalItems. The list starts with a "none" entry, then adds the
    /// 1-based number of every global index that is free or that matches the row's own GlobalIndex
    /// converted by ToIntEx. For example, with uses [true, false, false] and no matching index, the
    /// list is none, "2", "3".
    /// </summary>
    public void RefreshGlobalItems(MirevelDeviceModel model)
    {
      if (model == null)
        return;

      bool[] glbNumsUsed = model.GetGlobalIndexesInUse();

      int prgs = 0;
      foreach (TempViewModel item in _tempViewModelColl)
      {
        item.GlobalItems.Clear();
        item.GlobalItems.Add((string)System.Windows.Application.Current.FindResource("idxNot").ToString() + " ");
        for (int i = 0; i < glbNumsUsed.Length; i++)
        {
          if (glbNumsUsed[i] == false || item.GlobalIndex.ToIntEx(10) - 1 == i)
            item.GlobalItems.Add((i + 1).ToString());
        }

        // Tells bindings to re-read GlobalItems and GlobalIndex after the list changed.
        item.GlobalIndexRefresh();

        ++prgs;
      }
    }
  }

  /// <summary>
  /// One grid row bound to a fixed sensor slot _idx. Each property reads the attached model's
  /// config and falls back to "" or 0 when there is no model or block. Each setter writes the model
  /// and sets the written block's IsDirty flag.
  /// </summary>
  public class TempViewModel : ModuleNotifyBase
  {
    TempControl _hostObj;
    int _idx;
    MirevelDeviceModel _model;
    ObservableCollection<string> _globalItems;

    public int Number { get { return _idx; } }
    public string Index
    {
      get
      {
        // Slot 0 is shown as "*"; every other slot shows its number.
        if (_idx == 0)
          return "*";
        else
          return _idx.ToString();
      }
    }
    public string Text
    {
      set
      {
        if (value != null && _model != null && _model.Config.BlockStrings != null)
        {
          // Strings are split across two arrays: slots 0-4 use Temps and higher slots use
          // Temps_5_31 at offset _idx-5. For example, slot 7 maps to Temps_5_31[2].
          if (_idx < 5)
            _model.Config.BlockStrings.Temps[_idx] = value;
          else
            _model.Config.BlockStrings.Temps_5_31[_idx - 5] = value;
          _model.Config.BlockStrings.IsDirty = true;
        }
      }
      get
      {
        if (_model != null && _model.Config.BlockStrings != null)
        {
          if (_idx < 5)
            return _model.Config.BlockStrings.Temps[_idx];
          else
            return _model.Config.BlockStrings.Temps_5_31[_idx - 5];
        }
        return "";
      }
    }
    public int SendOutBandAlarm
    {
      set
      {
        if (_model != null)
        {
          // Only warns when an alarm is enabled with TMax not above TMin. The flag is still
          // written below.
          if (value != 0 && TMax <= TMin)
          {
            WindowMessageBox.ShowError((string)System.Windows.Application.Current.FindResource("tMaxLTMin").ToString());
          }

          if (_model.Config.BlockTelem != null)
          {
            // The int from the view is cast straight to MirevelTelemFlag and stored per slot.
            _model.Config.BlockTelem.TelemLevel[_idx].Enable = (MirevelTelemFlag)value;
            _model.Config.BlockTelem.IsDirty = true;
          }
        }
      }
      get
      {
        if (_model != null && _model.Config.BlockTelem != null)
          return (int)_model.Config.BlockTelem.TelemLevel[_idx].Enable;

        return 0;
      }
    }
    public float TMin
    {
      set
      {
        if (_model != null && _model.Config.BlockTelem != null)
        {
          // Rounds to two decimals, away from zero at the midpoint, before storing. For example,
          // 21.125 is stored as 21.13.
          _model.Config.BlockTelem.TelemLevel[_idx].ValueMin = (float)Math.Round(value, 2, MidpointRounding.AwayFromZero);
          _model.Config.BlockTelem.IsDirty = true;
        }

      }
      get
      {
        if (_model != null && _model.Config.BlockTelem != null)
          return _model.Config.BlockTelem.TelemLevel[_idx].ValueMin;

        return 0;
      }
    }
    public float TMax
    {
      set
      {
        if (_model != null && _model.Config.BlockTelem != null)
        {
          _model.Config.BlockTelem.TelemLevel[_idx].ValueMax = (float)Math.Round(value, 2, MidpointRounding.AwayFromZero);
          _model.Config.BlockTelem.IsDirty = true;
        }
      }
      get
      {
        if (_model != null && _model.Config.BlockTelem != null)
          return _model.Config.BlockTelem.TelemLevel[_idx].ValueMax;

        return 0;
      }
    }
    /// <summary>
    /// Output choice 0 means none, and n &gt;= 1 means output n. It is stored as Param0 = 1 and
    /// Param1 = n-1, and the getter reverses that. For example, 3 is stored as Param0 = 1 and
    /// Param1 = 2, which reads back as 3.
    /// </summary>
    public int Out
    {
      set
      {
        if (_model != null && _model.Config.BlockTelem != null)
        {
          if (value == 0)
          {
            _model.Config.BlockTelem.TelemLevel[_idx].Param0 = 0;
            _model.Config.BlockTelem.TelemLevel[_idx].Param1 = 0;
          }
          else
          {
            // Looks up the chosen output's block only to warn when its tactic is not
            // TemperatureControl. The selection is saved in either case.
            CommonBlockOutput outBlock = _model.OutCommonBlockGet(value - 1, -1);
            if (outBlock != null)
            {
              if ((OutputTactic)outBlock.Tactic != OutputTactic.TemperatureControl)
              {
                String strVar;
                switch (value)
                {
                  case 1:
                    {
                      strVar = "F";
                      break;
                    }
                  case 2:
                    {
                      strVar = "R";
                      break;
                    }
                  case 3:
                    {
                      strVar = "D";
                      break;
                    }
                  default:
                    {
                      strVar = "L";
                      break;
                    }
                }
                WindowMessageBox.ShowWarning("Установите параметр 'Конфигурация выходов' -> 'Тактика' в значение 'Терморегулятор' для выхода " + strVar);
              }
            }
            _model.Config.BlockTelem.TelemLevel[_idx].Param0 = 1;
            // The output number is stored as a byte.
            _model.Config.BlockTelem.TelemLevel[_idx].Param1 = (byte)(value - 1);
          }

          _model.Config.BlockTelem.IsDirty = true;
        }
      }
      get
      {
        if (_model != null && _model.Config.BlockTelem != null && _model.Config.BlockTelem.TelemLevel[_idx].Param0 > 0)
          return (int)_model.Config.BlockTelem.TelemLevel[_idx].Param1 + 1;

        return 0;
      }
    }
    public string ID
    {
      get
      {
        if (_model != null)
          return _model.TemperatureSensorGetID(_idx);

        return "";
      }
    }
    public string GlobalIndex
    {
      get { return ""; }
      set { }
    }
    public ObservableCollection<string> GlobalItems { get { return _globalItems; } }

    public TempViewModel(TempControl hostObj, int idx)
    {
      _hostObj = hostObj;
      _globalItems = new ObservableCollection<string>();
      _idx = idx;
    }

    /// <summary>
    /// Notifications are raised only when a model is attached. Detaching with null raises none, so
    /// bound cells are not told to refresh.
    /// </summary>
    public void ApplyViewModel(MirevelDeviceModel model)
    {
      _model = model;

      if (model != null)
      {
        OnPropertyChanged("Index");
        OnPropertyChanged("Text");
        OnPropertyChanged("SendOutBandAlarm");
        OnPropertyChanged("TMin");
        OnPropertyChanged("TMax");
        OnPropertyChanged("Out");
        OnPropertyChanged("ID");
        OnPropertyChanged("GlobalItems");
        OnPropertyChanged("GlobalIndex");
      }
    }

    /// <summary>
    /// Raises change notifications for GlobalItems and GlobalIndex only, after RefreshGlobalItems
    /// has refilled the list.
    /// </summary>
    public void GlobalIndexRefresh()
    {
      OnPropertyChanged("GlobalItems");
      OnPropertyChanged("GlobalIndex");
    }
  }
}
