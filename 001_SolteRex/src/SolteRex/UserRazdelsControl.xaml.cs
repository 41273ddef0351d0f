/*
 * Shows four area tiles and keeps them in step with a 32-bit Mask dependency property, in which
 * the tile with Number k maps to bit k-1. A click toggles one tile and stores a new Mask built
 * from the tiles. Every change of Mask, whether from code or a binding, goes through
 * OnMaskPropertyChanged into SetMask, which updates the tiles. While IsDisableSetValue is true,
 * clicks change nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace SolteRex
{
  /// <summary>
  /// Логика взаимодействия для UserRazdelsControl.xaml
  /// </summary>
  public partial class UserRazdelsControl : UserControl
  {
    /// <summary>
    /// Holds the tiles in PART_user1..4 order. The constructor numbers them 1 to 4, and both mask
    /// methods derive their bits from those numbers.
    /// </summary>
    List<UserRazdelControl> _items;
    public List<UserRazdelControl> Items { get { return _items; } }

    public static DependencyProperty MaskProperty
      = DependencyProperty.Register("Mask", typeof(uint), typeof(UserRazdelsControl), new PropertyMetadata(new PropertyChangedCallback(OnMaskPropertyChanged)));
    public static DependencyProperty IsDisableSetValueProperty
      = DependencyProperty.Register("IsDisableSetValue", typeof(bool), typeof(UserRazdelsControl));
    public uint Mask
    {
      get { return (UInt32)GetValue(MaskProperty); }
      set { SetValue(MaskProperty, value); }
    }
    public bool IsDisableSetValue
    {
      get { return (bool)GetValue(IsDisableSetValueProperty); }
      set { SetValue(IsDisableSetValueProperty, value); }
    }
    public UserRazdelsControl()
    {
      InitializeComponent();
      _items = new List<UserRazdelControl>();
      _items.Add(PART_user1);
      _items.Add(PART_user2);
      _items.Add(PART_user3);
      _items.Add(PART_user4);
      for (int i = 0; i < _items.Count; i++)
      {
        _items[i].Number = i + 1;
        _items[i].Enable = false;
      }
    }

    private void user_MouseUp(object sender, MouseButtonEventArgs e)
    {
      if (IsDisableSetValue == false)
      {
        (sender as UserRazdelControl).Enable = !(sender as UserRazdelControl).Enable;
        // Assigning Mask triggers OnMaskPropertyChanged, which re-applies the just-toggled state
        // to the tiles.
        Mask = GetMask();
      }
    }

    static void OnMaskPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      UInt32 val = (UInt32)e.NewValue;
      (sender as UserRazdelsControl).SetMask(val);
    }
    void SetMask(uint mask)
    {
      foreach (var user in _items)
      {
        // Number 1 maps to bit 0x1 and Number 4 to 0x8. For example, a mask of 0x5 enables tiles 1
        // and 3 and disables tiles 2 and 4.
        uint m = (uint)(1U << (user.Number - 1));

        if ((mask & m) != 0)
          user.Enable = true;
        else
          user.Enable = false;
      }
    }
    /// <summary>
    /// Starts from the current Mask and sets or clears only the four area bits, so bits 4-31
    /// keep the value they held.
    /// </summary>
    uint GetMask()
    {
      uint mask = Mask;

      foreach (var user in _items)
      {
        uint m = (uint)(1U << (user.Number - 1));

        // Example: with Mask 0x10 and only tiles 1 and 2 enabled, the result is 0x13.
        if (user.Enable == false)
          mask &= ~m;
        else
          mask |= m;
      }

      return mask;
    }
  }
}
