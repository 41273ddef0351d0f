/*
 * Four one-way WPF value converters drive the loop and output settings view. The first converter
 * maps a loop-type caption to an image source. The other three return Visible or Collapsed for
 * attribute editors, based on the bound info object and the ConverterParameter. Most comparisons
 * are made against Attributes.ToText of enum values, so the display text of a type is what selects
 * the branch. A few branches compare against literal Russian captions instead. Every ConvertBack
 * throws NotSupportedException, so these converters suit only OneWay or OneTime bindings.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace SolteRex
{
  public class ShlTypDetailedToImageConverter : System.Windows.Data.IValueConverter
  {
    #region IValueConverter member
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // The direct cast throws InvalidCastException for a bound value that is not a string. A null
      // value matches no branch and ends at the fire image.
      String s = (string)value;
      // The Guard image is chosen either by the ToText caption or by either of two literal
      // captions, so all three spellings show the same icon.
      if ((s == Attributes.ToText(MirevelShlTypDetailed.Guard)) || (s == "Охранный вход") || (s == "Охранная"))
        return GuiImages.ShlGuard.Source;
      if (s == Attributes.ToText(MirevelShlTypDetailed.eTechno))
        return GuiImages.ShlTech.Source;
      if (s == Attributes.ToText(MirevelShlTypDetailed.Birp))
        return GuiImages.ShlBirp.Source;
      if (s == Attributes.ToText(MirevelShlTypDetailed.RadioRouter))
        return GuiImages.ShlRadioRouter.Source;
      if (s == Attributes.ToText(MirevelShlTypDetailed.Kts))
        return GuiImages.ShlKts.Source;
      if (s == Attributes.ToText(MirevelShlTypDetailed.RadioSiren))
        return GuiImages.ShlRadioSiren.Source;
      if (s == Attributes.ToText(MirevelShlTypDetailed.RadioRfid))
        return GuiImages.ShlRfid.Source;
      if (s == Attributes.ToText(MirevelShlTypDetailed.eKlava))
        return GuiImages.ShlKlava.Source;
      if (s == Attributes.ToText(MirevelShlTypDetailed.eIpoOutlet))
        return GuiImages.ShlOutlet.Source;
      if (s == Attributes.ToText(MirevelShlTypDetailed.WaterLeaks))
        return GuiImages.ShlWaterLeak.Source;
      if (s == Attributes.ToText(MirevelShlTypDetailed.GasLeaks))
        return GuiImages.ShlGasLeak.Source;
      if (s == Attributes.ToText(MirevelShlTypDetailed.ePultRelay))
        return GuiImages.ShlRelay.Source;
      // eUNV deliberately reuses the technological image that eTechno also returns.
      if (s == Attributes.ToText(MirevelShlTypDetailed.eUNV))
        return GuiImages.ShlTech.Source;
      // Any caption not matched above falls back to the fire image, including null and an empty
      // string.
      return GuiImages.ShlFire.Source;

    }
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
    #endregion
  }

  public class OutAttribVisibleConverter : System.Windows.Data.IValueConverter
  {
    #region IValueConverter member

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // The as-cast yields null for any other type, so such values skip straight to Collapsed
      // without the parameter ever being read.
      OutAttribInfo attrInfo = value as OutAttribInfo;
      if ((object)attrInfo != null)
      {
        // The ConverterParameter must be a MirevelOutAttrib, otherwise the cast throws.
        MirevelOutAttrib attrib = (MirevelOutAttrib)parameter;
        // eType and eOutOpenCircAlarm share one rule: visible for the guard or test-work tactic.
        // eOutShortCircAlarm and eContactType need the guard tactic alone.
        if (attrib == MirevelOutAttrib.eType)
        {
          if ((attrInfo.OutTactic == Attributes.ToText(OutputTactic.eGuard)) || (attrInfo.OutTactic == Attributes.ToText(OutputTactic.eTestWork)))
            return Visibility.Visible;
        }
        else if (attrib == MirevelOutAttrib.eOutOpenCircAlarm)
        {
          if ((attrInfo.OutTactic == Attributes.ToText(OutputTactic.eGuard)) || (attrInfo.OutTactic == Attributes.ToText(OutputTactic.eTestWork)))
            return Visibility.Visible;
        }
        else if (attrib == MirevelOutAttrib.eOutShortCircAlarm)
        {
          if (attrInfo.OutTactic == Attributes.ToText(OutputTactic.eGuard))
            return Visibility.Visible;
        }
        else if (attrib == MirevelOutAttrib.eContactType)
        {
          if (attrInfo.OutTactic == Attributes.ToText(OutputTactic.eGuard))
            return Visibility.Visible;
        }
        else if (attrib == MirevelOutAttrib.eIsInvert)
        {
          // eIsInvert and eRelayOrNpn share one rule: guard tactic on any device except eIpo4,
          // eIpo4_2 and eIpo8_2.
          if ((attrInfo.DeviceTyp != MirevelDeviceTyp.eIpo4) && (attrInfo.DeviceTyp != MirevelDeviceTyp.eIpo4_2)
                && (attrInfo.DeviceTyp != MirevelDeviceTyp.eIpo8_2) && (attrInfo.OutTactic == Attributes.ToText(OutputTactic.eGuard)))
            return Visibility.Visible;
        }
        else if (attrib == MirevelOutAttrib.eRelayOrNpn)
        {
          if ((attrInfo.DeviceTyp != MirevelDeviceTyp.eIpo4) && (attrInfo.DeviceTyp != MirevelDeviceTyp.eIpo4_2)
                && (attrInfo.DeviceTyp != MirevelDeviceTyp.eIpo8_2) && (attrInfo.OutTactic == Attributes.ToText(OutputTactic.eGuard)))
            return Visibility.Visible;
        }
        else if (attrib == MirevelOutAttrib.eOutTechnoActivation)
        {
          // The three technological-tactic attributes compare OutTactic with a literal caption
          // rather than an Attributes.ToText value.
          if (attrInfo.OutTactic == "Технологическая")
            return Visibility.Visible;
        }
        else if (attrib == MirevelOutAttrib.eOutTechnoReset)
        {
          if (attrInfo.OutTactic == "Технологическая")
            return Visibility.Visible;
        }
        else if (attrib == MirevelOutAttrib.eActivationDoubleTakt)
        {
          if (attrInfo.OutTactic == "Технологическая")
            return Visibility.Visible;
        }
      }
      // Reached when the value is not an OutAttribInfo, when the parameter names an attribute not
      // listed, or when the branch condition fails.
      return Visibility.Collapsed;
    }
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
    #endregion
  }

  public class ShlTypVisibleConverter : System.Windows.Data.IValueConverter
  {
    #region IValueConverter member

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      ShlFlagInfo shl = value as ShlFlagInfo;
      if ((object)shl != null)
      {
        // The ConverterParameter must be a MirevelShlAttrib, otherwise the cast throws.
        MirevelShlAttrib atrib = (MirevelShlAttrib)parameter;
        // eLiviType shows only for Guard or Tech loops. The device must be outside the seven
        // listed types, and the detailed type must not be Kts, WaterLeaks or GasLeaks.
        if (atrib == MirevelShlAttrib.eLiviType)
        {
          if ((shl.DeviceTyp != MirevelDeviceTyp.eGuard3_2) && (shl.DeviceTyp != MirevelDeviceTyp.eGuard3PlusUniversal) && (shl.DeviceTyp != MirevelDeviceTyp.eGuard3PlusObjectsMaxi)
                && (shl.DeviceTyp != MirevelDeviceTyp.eGuard3Plus_ShlBr) && (shl.DeviceTyp != MirevelDeviceTyp.ePultRelay) && (shl.DeviceTyp!=MirevelDeviceTyp.eRadioRouter)
                && (shl.DeviceTyp != MirevelDeviceTyp.eBirp)
                && ((shl.ShlTyp==MirevelShlTyp.Guard)||(shl.ShlTyp==MirevelShlTyp.Tech)) && (shl.ShlTypDetailed != MirevelShlTypDetailed.Kts)
                && (shl.ShlTypDetailed!=MirevelShlTypDetailed.WaterLeaks) && (shl.ShlTypDetailed != MirevelShlTypDetailed.GasLeaks))
            return Visibility.Visible;
        }
        else if (atrib == MirevelShlAttrib.eCmdType)
        {
          if ((shl.DeviceTyp != MirevelDeviceTyp.ePultRelay) && (shl.ShlTyp == MirevelShlTyp.Guard) && (shl.ShlTypDetailed != MirevelShlTypDetailed.Kts)
                && (shl.ShlTypDetailed != MirevelShlTypDetailed.WaterLeaks) && (shl.ShlTypDetailed != MirevelShlTypDetailed.GasLeaks))
            return Visibility.Visible;
        }
        else if (atrib == MirevelShlAttrib.eResistType)
        {
          // Guard loops show unless the detailed type is Kts or a leak. Fire loops on the three
          // Guard3Plus variants defer to the loop's own PcnFireInvertAutoVisible value. Every
          // other combination ends Collapsed.
          if (shl.ShlTyp == MirevelShlTyp.Guard)
          {
            if ((shl.ShlTypDetailed != MirevelShlTypDetailed.Kts) && (shl.ShlTypDetailed != MirevelShlTypDetailed.WaterLeaks)
                && (shl.ShlTypDetailed != MirevelShlTypDetailed.GasLeaks))
              return Visibility.Visible;
          }
          else if (shl.ShlTyp == MirevelShlTyp.Fire)
          {
            if ((shl.DeviceTyp == MirevelDeviceTyp.eGuard3PlusUniversal) || (shl.DeviceTyp == MirevelDeviceTyp.eGuard3PlusObjectsMaxi) ||
                (shl.DeviceTyp == MirevelDeviceTyp.eGuard3Plus_ShlBr))
              return shl.PcnFireInvertAutoVisible;
          }
        }
        else if (atrib== MirevelShlAttrib.eBitIsInCase)
        {
          if ((shl.ShlTyp == MirevelShlTyp.Guard) && (shl.ShlTypDetailed != MirevelShlTypDetailed.Kts) && (shl.ShlTypDetailed != MirevelShlTypDetailed.WaterLeaks)
              && (shl.ShlTypDetailed != MirevelShlTypDetailed.GasLeaks))
            return Visibility.Visible;
        }
        else if (atrib==MirevelShlAttrib.ePcnFireInvertAuto)
        {
          // On these five devices the result depends on loop type and index. On any other device,
          // only Tech loops are shown, whatever their index.
          if ((shl.DeviceTyp == MirevelDeviceTyp.eGuard3_2) || (shl.DeviceTyp == MirevelDeviceTyp.eGuard3PlusUniversal) || (shl.DeviceTyp == MirevelDeviceTyp.eGuard3PlusObjectsMaxi)
              || (shl.DeviceTyp == MirevelDeviceTyp.eGuard3Plus_ShlBr) || (shl.DeviceTyp == MirevelDeviceTyp.ePultRelay))
          {
            // Index 4 or 5 hides the setting only on eGuard3Plus_ShlBr. For example, a Guard loop
            // at Idx 4 on eGuard3_2 still reaches the Guard check below and is Visible.
            if ((shl.Idx == 4) || (shl.Idx == 5))
            {
              if (shl.DeviceTyp == MirevelDeviceTyp.eGuard3Plus_ShlBr)
              {
                return Visibility.Collapsed;
              }
            }
            if (shl.ShlTyp == MirevelShlTyp.Guard)
              return Visibility.Visible;
            if (shl.ShlTyp == MirevelShlTyp.Fire)
            {
              if ((shl.DeviceTyp == MirevelDeviceTyp.eGuard3PlusUniversal) || (shl.DeviceTyp == MirevelDeviceTyp.eGuard3PlusObjectsMaxi)
                  || (shl.DeviceTyp == MirevelDeviceTyp.eGuard3Plus_ShlBr))
                return shl.PcnFireInvertAutoVisible;
            }
            else if (shl.ShlTyp == MirevelShlTyp.Tech)
            {
              // Among the five devices, a Tech loop is shown only on eGuard3Plus_ShlBr. On the
              // other four it falls through to Collapsed.
              if (shl.DeviceTyp==MirevelDeviceTyp.eGuard3Plus_ShlBr)
                return Visibility.Visible;
            }
          }
          else if (shl.ShlTyp==MirevelShlTyp.Tech)
            return Visibility.Visible;
        }
        else if (atrib==MirevelShlAttrib.eModuleNumberOfDevice)
        {
          // Note that eGuard3Plus_ShlBr is not excluded here, unlike in the eLiviType rule, and
          // Kts loops are not excluded either.
          if ((shl.DeviceTyp != MirevelDeviceTyp.eGuard3_2) && (shl.DeviceTyp != MirevelDeviceTyp.eGuard3PlusUniversal)
              && (shl.DeviceTyp != MirevelDeviceTyp.eGuard3PlusObjectsMaxi) && (shl.DeviceTyp!=MirevelDeviceTyp.ePultRelay)
                && (shl.ShlTyp == MirevelShlTyp.Guard) && (shl.ShlTypDetailed != MirevelShlTypDetailed.WaterLeaks) && (shl.ShlTypDetailed != MirevelShlTypDetailed.GasLeaks))
            return Visibility.Visible;
        }
        else if (atrib == MirevelShlAttrib.ePult)
        {
          // The console attribute is limited to four device types, and only for Guard loops that
          // are not Kts or leak sensors.
          if (((shl.DeviceTyp == MirevelDeviceTyp.eStel8b) || (shl.DeviceTyp == MirevelDeviceTyp.eStel8d) || (shl.DeviceTyp == MirevelDeviceTyp.eGuard3Plus)
                  || (shl.DeviceTyp == MirevelDeviceTyp.eGuard3Plus_ShlBr)) && ((shl.ShlTyp == MirevelShlTyp.Guard) && (shl.ShlTypDetailed != MirevelShlTypDetailed.Kts)
                  && (shl.ShlTypDetailed != MirevelShlTypDetailed.WaterLeaks) && (shl.ShlTypDetailed != MirevelShlTypDetailed.GasLeaks)))
            return Visibility.Visible;
        }
        else if (atrib==MirevelShlAttrib.eScheduleEnabled)
        {
          // Needs the loop's ScheduleVisible to be Visible already. This converter can therefore
          // only narrow that flag further; it never widens it.
          if ((shl.ScheduleVisible == Visibility.Visible) && (shl.DeviceTyp != MirevelDeviceTyp.eRadioRouter) && (shl.ShlTyp == MirevelShlTyp.Guard)
              && (shl.ShlTypDetailed != MirevelShlTypDetailed.Kts) && (shl.ShlTypDetailed != MirevelShlTypDetailed.WaterLeaks)
              && (shl.ShlTypDetailed != MirevelShlTypDetailed.GasLeaks))
            return Visibility.Visible;
        }
      }
      // Default for a non-ShlFlagInfo value, an unlisted attribute, or a failed condition.
      return Visibility.Collapsed;
    }
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
    #endregion
  }

  public class SensorTypTalraliaVisibleConverter : System.Windows.Data.IValueConverter
  {
    #region IValueConverter member

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Here the value is checked before the parameter is read, and non-matching values return
      // Collapsed at once.
      ShlFlagInfoTalralia shl = value as ShlFlagInfoTalralia;
      if ((object)shl == null)
        return Visibility.Collapsed;

      // These three detailed types are hidden for every parameter, because this check runs before
      // the parameter is looked at.
      if (shl.StrTypDetailed == Attributes.ToText(MirevelShlTypDetailed.eRadioUNV))
        return Visibility.Collapsed;

      if (shl.StrTypDetailed == Attributes.ToText(MirevelShlTypDetailed.RadioKlava))
        return Visibility.Collapsed;

      if (shl.StrTypDetailed == Attributes.ToText(MirevelShlTypDetailed.eRadioWaterLeakage))
        return Visibility.Collapsed;

      // A non-string parameter becomes null and matches no branch. Parameter "2", and any text not
      // listed, also ends Collapsed.
      String pars = parameter as String;
      if (pars == "0")
      {
        if (shl.StrTypDetailed == Attributes.ToText(MirevelShlTypDetailed.Guard))
          return Visibility.Visible;
      }
      else if (pars == "1")
      {
        if (shl.StrTypDetailed == Attributes.ToText(MirevelShlTypDetailed.eRadioTechno))
          return Visibility.Visible;
      }
      else if (pars == "3")
      {
        // "3" accepts either the literal caption or the Guard caption, while "4" to "6" accept
        // only the literal caption.
        if ((shl.StrTypDetailed == "Тревожная кнопка") || (shl.StrTypDetailed == Attributes.ToText(MirevelShlTypDetailed.Guard)))
          return Visibility.Visible;
      }
      else if (pars == "4")
      {
        if ((shl.StrTypDetailed == "Тревожная кнопка") && shl.IsKtsAttrVisible)
          return Visibility.Visible;
      }
      else if (pars == "5")
      {
        // "5" and "6" use the same rule: the literal caption with IsKtsAttrVisible set, on any
        // device except eAsp.
        if ((shl.DevTyp != MirevelDeviceTyp.eAsp) && (shl.StrTypDetailed == "Тревожная кнопка") && shl.IsKtsAttrVisible)
          return Visibility.Visible;
      }
      else if (pars == "6")
      {
        if ((shl.DevTyp != MirevelDeviceTyp.eAsp) && (shl.StrTypDetailed == "Тревожная кнопка") && shl.IsKtsAttrVisible)
          return Visibility.Visible;
      }
      else if (pars == "7")
      {
        // "7" needs both the RFID caption and the TalraliaMin radio protocol.
        if ((shl.StrTypDetailed == Attributes.ToText(MirevelShlTypDetailed.RadioRfid)) && (shl.RadioProto == MirevelProto.eMirevelProtoTalraliaMin))
          return Visibility.Visible;
      }
      else if (pars == "8")
      {
        // LiviTyp is compared as uint, so these cases hold only when it carries the raw
        // MirevelTalraliaStrTyp value.
        if ((shl.LiviTyp == (uint)MirevelTalraliaStrTyp.eRadioSuitcaseReleOnly) && (shl.RadioProto == MirevelProto.eMirevelProtoTalraliaMin))
          return Visibility.Visible;
      }
      else if (pars == "9")
      {
        // "9" needs one of two LiviTyp codes, the TalraliaMin protocol, and IsMinipigVisible all
        // at once.
        if (((shl.LiviTyp == (uint)MirevelTalraliaStrTyp.eRadioBaseMinipig) || (shl.LiviTyp == (uint)MirevelTalraliaStrTyp.eRadioSuitcaseRele))
            && ((shl.RadioProto == MirevelProto.eMirevelProtoTalraliaMin) && shl.IsMinipigVisible))
          return Visibility.Visible;
      }
      else if (pars == "10")
      {
        // "10" is the only branch tied to a specific device, showing the Guard caption only on
        // eGuard3Plus_ShlBr.
        if ((shl.DevTyp == MirevelDeviceTyp.eGuard3Plus_ShlBr) && (shl.StrTypDetailed == Attributes.ToText(MirevelShlTypDetailed.Guard)))
          return Visibility.Visible;
      }
      return Visibility.Collapsed;
    }
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
    #endregion
  }
}
