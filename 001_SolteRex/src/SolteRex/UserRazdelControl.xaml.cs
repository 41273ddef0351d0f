/*
 * Shows one numbered area tile: Number writes its value into textBlock1, and Enable dims the whole
 * control to 0.3 opacity when false.
 */
using System.Windows;
using System.Windows.Controls;

namespace SolteRex
{
  /// <summary>
  /// Логика взаимодействия для UserRazdelControl.xaml
  /// </summary>
  public partial class UserRazdelControl : UserControl
  {
    int _number;
    bool _enable;

    public int Number
    {
      get { return _number; }
      set
      {
        _number = value;
        textBlock1.Text = value.ToString();
      }
    }

    public bool Enable
    {
      get { return _enable; }
      set
      {
        _enable = value;
        if (value == false)
        {
          this.Opacity = 0.3;
          return;
        }

        this.Opacity = 1.0;
      }
    }

    public UserRazdelControl()
    {
      InitializeComponent();
      // Starts at 0; the parent control later assigns the real number.
      this.Number = 0;
    }
  }
}
