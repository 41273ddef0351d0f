/*
 * Supplies the display values for one row of a radio sensor monitor, tied to a fixed index into
 * the model's diagnostic records. Every property is computed on demand from the current
 * MirevelDeviceModel and returns an empty string, zero or null while there is no model.
 * ApplyViewModel stores the model and raises change notifications so the bound view re-reads the
 * values. Most values turn the record's AdrLog into a radio sensor index by subtracting the
 * device's zone count and one, and under dpDirTalralia also ShleifsIndex. Under that protocol some
 * texts and indicators are blanked for certain sensor kinds.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace SolteRex
{
    #region MonitorTalraliaViewModel
    /// <summary>
    /// Класс инкапсулирует данные для отображения монитора Mirevel
    /// </summary>
    public class MonitorTalraliaViewModel : 
        ModuleNotifyBase
    {
        #region Declaration
        /// <summary>
        /// Индекс в блоке датчиков
        /// </summary>
        private Int32 _idx;
        /// <summary>
        /// Set only by ApplyViewModel; each getter checks it for null before any use.
        /// </summary>
        private MirevelDeviceModel _model;
        /// <summary>
        /// One converter per row, reused by TypImage whenever the protocol is not dpDirTalralia.
        /// </summary>
        private ShlTypDetailedToImageConverter _icoConv;
        #endregion

        #region Property Get&Set
        /// <summary>
        /// Section number for the row. It is tried in this order: the DeviceSti path, then the
        /// partition tables by slot, then the model's own partition number.
        /// </summary>
        public String  Razd
        {
            get
            {
                if(_model != null)
                {
                    // When DeviceSti exists, the result is the model's Razdel plus that object's
                    // own number, and the per-slot tables are not consulted.
                    if (_model.DeviceSti != null)
                        return (_model.Razdel + _model.DeviceSti.PartiteGetSelfNumber()).ToString();

                    // The slot lookup needs both the partition table and the diagnostic block;
                    // otherwise the fallback at the end is used.
                    if (_model.Config.BlockPartite != null && _model.Diag.BlockTalralia != null)
                    {
                        // Zero-based slot from the one-based logical address. Under dpDirTalralia
                        // the wired zone offset ShleifsIndex is removed as well.
                        int sh = _model.GetRadioSensorDiagAbsolute(_idx).AdrLog - 1;

                        if (_model.Config.BlockDvn.Proto == MirevelProto.dpDirTalralia)
                            sh -= _model.ShleifsIndex;

                        // Slots 0 to 63 live in BlockPartite, and higher slots live in
                        // BlockPartite3 at slot minus 64. For example, AdrLog 70 with ShleifsIndex
                        // 0 under another protocol gives slot 69, which is read from
                        // BlockPartite3.Shls[5].
                        if (sh < 64)
                            return _model.Config.BlockPartite.Shls[sh].Razdel.ToString();

                        if (_model.Config.BlockPartite3 != null)
                            return _model.Config.BlockPartite3.Shls[sh - 64].Razdel.ToString();
                    }

                    // Reached when no table covers the slot, for example slot 64 or above with
                    // BlockPartite3 null, or when a block is missing.
                    return _model.PartiteGetSelfNumber().ToString();
                }

                // With no model the section text is empty.
                return "";
            }
        }
        /// <summary>
        /// Under dpDirTalralia the +ShleifsIndex and -ShleifsIndex cancel, so the raw AdrLog is
        /// converted. Other protocols convert AdrLog + ShleifsIndex.
        /// </summary>
        public String  Number => 
            (_model != null) && (_model.Diag.BlockTalralia != null) && (_model.Config.BlockDvn != null) ?
            _model.ShlOriginalToFlexible(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog + _model.ShleifsIndex +
            ( _model.Config.BlockDvn.Proto == MirevelProto.dpDirTalralia ? -_model.ShleifsIndex : 0 )).ToString() : "";
        /// <summary>
        /// Sensors of detailed type sdCellFuel or sdCellFuelExt show no mode under dpDirTalralia. The
        /// radio sensor index is AdrLog - GetShlsCount(Typ) - 1 - ShleifsIndex; for example, AdrLog
        /// 20 with 16 zones and ShleifsIndex 0 gives index 3.
        /// </summary>
        public String  ModeInfo => 
            (_model != null) && (_model.Diag.BlockTalralia != null) ?
                ((_model.Config.BlockDvn != null) && (_model.Config.BlockDvn.Proto == MirevelProto.dpDirTalralia) ?
                    ((_model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog -
                    MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex).Shl.TypDetailedOverride ==
                    MirevelShlTypDetailed.sdCellFuel || _model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog -
                    MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex).Shl.TypDetailedOverride == MirevelShlTypDetailed.sdCellFuelExt) ? "" : _model.GetRadioSensorDiagAbsolute(_idx).ModeLocalized) :
                    (_model.GetRadioSensorDiagAbsolute(_idx).ModeLocalized)) : "";
        /// <summary>
        /// Under dpDirTalralia the state text comes from BlockDvn.Livi for the same radio sensor
        /// index, and fuel cell types show nothing. Other protocols use the diagnostic record's
        /// localized state.
        /// </summary>
        public String  StateInfo =>
                (_model != null) && (_model.Diag.BlockTalralia != null) && (_model.Config.BlockDvn != null) ?
                (_model.Config.BlockDvn.Proto == MirevelProto.dpDirTalralia ?
                (((_model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog -
                    MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex)).Shl.TypDetailedOverride ==
                    MirevelShlTypDetailed.sdCellFuel || (_model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog -
                    MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex)).Shl.TypDetailedOverride == MirevelShlTypDetailed.sdCellFuelExt) ? "" :
                    (_model.Config.BlockDvn.Livi.GetStateInfo(_model.GetRadioSensorDiagAbsolute(_idx).State, _model.GetRadioSensorDiagAbsolute(_idx).AdrLog - MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex))) :
                _model.GetRadioSensorDiagAbsolute(_idx).StateLocalized) : "";
        /// <summary>
        /// The radio sensor index drops ShleifsIndex only under dpDirTalralia, matching the other
        /// properties.
        /// </summary>
        public String  Typ =>
            (_model != null) && (_model.Diag.BlockTalralia != null) && (_model.Config.BlockDvn != null) ?
            (_model.GetRadioSensorsBlockShlAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog -
            MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 + (_model.Config.BlockDvn.Proto == MirevelProto.dpDirTalralia ? -_model.ShleifsIndex : 0)).Typ).ToText() : "";
        /// <summary>
        /// This string is also the key passed to every GetOpacity*Absolute call below, so it must
        /// be available even when BlockTalralia is null.
        /// </summary>
        public String  TypDetailedStr =>
            (_model != null) && (_model.Config.BlockDvn != null) ?
            (_model.GetRadioSensorsBlockShlAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog -
            MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 + (_model.Config.BlockDvn.Proto == MirevelProto.dpDirTalralia ? -_model.ShleifsIndex : 0)).TypDetailedOverride).ToText() : "";
        /// <summary>
        /// Under dpDirTalralia the icon is chosen by LTyp. Other protocols convert the detailed type
        /// text, using an index without the ShleifsIndex term.
        /// </summary>
        public ImageSource  TypImage =>
            (_model != null) && (_model.Config.BlockDvn != null) ?
            (_model.Config.BlockDvn.Proto == MirevelProto.dpDirTalralia ?
            GuiImages.GetLiviIconBySensor(_model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute
                (_idx).AdrLog - MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex).LTyp) as ImageSource :
            (ImageSource)_icoConv.Convert(_model.GetRadioSensorsBlockShlAbsolute(_model.GetRadioSensorDiagAbsolute
            (_idx).AdrLog - MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1).TypDetailedOverride.ToText(), null, 0, CultureInfo.InvariantCulture) as ImageSource) : null;

        /// <summary>
        /// Type text for the row. Under dpDirTalralia only, it is followed by the serial number,
        /// the firmware version and the retransmitter address, each added only when present.
        /// </summary>
        public String  TypeInfo
        {
            get
            {
                // The same guard as the other text properties: without the model, the diagnostic
                // block or BlockDvn, the text is empty.
                if ((null == _model) || (_model.Diag.BlockTalralia == null) || (null == _model.Config.BlockDvn)) return "";

                // The text starts empty, so a failure at the first lookup still yields an empty
                // string.
                String res = "";
                // Any exception from the lookups below is swallowed, and whatever text was built
                // up to that point is returned.
                try
                {
                    // The diagnostic record for this row, used below for the firmware version and
                    // the retransmitter reference.
                    var dev = _model.GetRadioSensorDiagAbsolute(_idx);
                    // Radio sensor index from the logical address. For example, AdrLog 20 on a
                    // 16-zone device gives 3, and under dpDirTalralia ShleifsIndex is also taken
                    // off.
                    var firstIndex = _model.GetRadioSensorDiagAbsolute(_idx).AdrLog - MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1;
                    if (_model.Config.BlockDvn.Proto == MirevelProto.dpDirTalralia) firstIndex -= _model.ShleifsIndex;
                    // The base type text comes from the model for the same radio sensor index, so
                    // every protocol gets at least this part.
                    res = _model.GetRadioSensorsTypeStrAbsolute(firstIndex);

                    if (_model.Config.BlockDvn.Proto == MirevelProto.dpDirTalralia)
                    {
                        // The radio sensor record for the index supplies the serial number.
                        var dd = _model.GetRadioSensorAbsolute(firstIndex);
                        // A zero LSrl adds no serial part; otherwise the text found under the num
                        // resource comes before the value.
                        if (dd.LSrl != 0)
                            res += " " + Application.Current.FindResource("num").ToString() + dd.LSrl.ToString();

                        // The version is built from three nibbles of hAuto: bits 8 to 11, 4 to 7
                        // and 0 to 3, so 0x0123 becomes v1.2.3. If those twelve bits are all zero,
                        // no version is shown; the top nibble is never used.
                        if ((null != dev) && (0 != (dev.hAuto & 0x0fff)))
                            res += " v" + ((dev.hAuto >> 8) & 0x0f).ToString() + "." +
                                ((dev.hAuto >> 4) & 0x0f).ToString() + "." + ((dev.hAuto) & 0x0f).ToString();

                        // An hRestore of 0xffff adds no RTR part; any other value is used as the
                        // index of another diagnostic record.
                        if (dev.hRestore != 0xffff)
                        {
                            int rtrAdr = _model.GetRadioSensorDiagAbsolute((int)dev.hRestore).AdrLog;
                            // The address of the record that hRestore points to goes through
                            // ShlOriginalToFlexible, the same conversion Number uses, before it is
                            // shown.
                            rtrAdr = _model.ShlOriginalToFlexible(rtrAdr);
                            res += " (RTR " + rtrAdr.ToString() + ")";
                        }
                    }
                }
                catch (Exception)
                {
                }
                // After a caught exception this can be partial text, such as the type without the
                // version.
                return res;
            }
        }
        /// <summary>
        /// Protocols other than dpWirelessR3, dpDirTalralia and dpWireless33 always show "1" instead
        /// of the reported Time.
        /// </summary>
        public String  TimeAir =>
            (_model != null) && (_model.Diag.BlockTalralia != null) ?
            (_model.GetRadioSensorDiagAbsolute(_idx) != null) ?
            ((_model.Config.BlockDvn != null) && ((_model.Config.BlockDvn.Proto != MirevelProto.dpWirelessR3) &&
            (_model.Config.BlockDvn.Proto != MirevelProto.dpDirTalralia) &&
            (_model.Config.BlockDvn.Proto != MirevelProto.dpWireless33)) ? "1" :
            _model.GetRadioSensorDiagAbsolute(_idx).Time.ToString()) : "" : "";
        /// <summary>
        /// Signal bar count from Rssi, converted by BlockDvn. It is 0 when the model, the
        /// diagnostic block, BlockDvn or the record is missing.
        /// </summary>
        public SByte   RssiSticks => 
            (_model != null) && (_model.Diag.BlockTalralia != null) && (_model.Config.BlockDvn != null) ?
            (_model.GetRadioSensorDiagAbsolute(_idx) != null) ?
            _model.Config.BlockDvn.ConvRssiToSticks(_model.GetRadioSensorDiagAbsolute(_idx).Rssi) : 
            (SByte)0 : (SByte)0;
        /// <summary>
        /// Text form of the same Rssi value, empty under the same conditions as RssiSticks.
        /// </summary>
        public String  RssiText =>
            (_model != null) && (_model.Diag.BlockTalralia != null) && (_model.Config.BlockDvn != null) ?
            (_model.GetRadioSensorDiagAbsolute(_idx) != null) ?
            _model.Config.BlockDvn.ConvRssiToText(_model.GetRadioSensorDiagAbsolute(_idx).Rssi) : "" : "";
        /// <summary>
        /// Shown only when BadLevelCounter is above zero, and reports how many bad receptions were
        /// counted. Unlike its neighbours it does not check BlockDvn.
        /// </summary>
        public String  Remark => (_model != null) && (_model.Diag.BlockTalralia != null) && (_model.GetRadioSensorDiagAbsolute(_idx).BadLevelCounter > 0) ?
            "Плохой приём: " + _model.GetRadioSensorDiagAbsolute(_idx).BadLevelCounter.ToString() + " раз(а)" : "";
        /// <summary>
        /// Opacity 0 hides an indicator. Under dpDirTalralia it is hidden when LNumCh is non-zero, or
        /// when the sensor is a fuel cell, key fob or outlet. Each indicator below has its own
        /// exclusion set.
        /// </summary>
        public Double  OpacityAlarm =>
            (_model != null) && (_model.Diag.BlockTalralia != null) && (_model.Config.BlockDvn != null) ?
            (_model.Config.BlockDvn.Proto == MirevelProto.dpDirTalralia ?
                ((_model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog -
                    MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex)).LNumCh != 0 ? 0d :
                    ((_model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog -
                    MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex)).Shl.TypDetailedOverride ==
                    MirevelShlTypDetailed.sdCellFuel || _model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog -
                    MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex).Shl.TypDetailedOverride == MirevelShlTypDetailed.sdCellFuelExt ||
                    _model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog - MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex).LiviIsKeyFob ||
                    _model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog - MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex).LiviIsOutlet) ?
                     0d : _model.GetOpacityAlarmAbsolute(_idx, TypDetailedStr)) :
                _model.GetOpacityAlarmAbsolute(_idx, TypDetailedStr)) : 0d;
        /// <summary>
        /// Under dpDirTalralia it is hidden in the same cases as OpacityAlarm: a non-zero LNumCh,
        /// either fuel cell type, a key fob or an outlet. In every other case the model decides,
        /// keyed by TypDetailedStr.
        /// </summary>
        public Double  OpacityGuard => 
            (_model != null) && (_model.Diag.BlockTalralia != null) && (_model.Config.BlockDvn != null) ?
            (_model.Config.BlockDvn.Proto == MirevelProto.dpDirTalralia ?
                ((_model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog -
                    MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex)).LNumCh != 0 ? 0d :                    
                    ((_model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog -
                    MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex)).Shl.TypDetailedOverride ==
                    MirevelShlTypDetailed.sdCellFuel || _model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog -
                    MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex).Shl.TypDetailedOverride == MirevelShlTypDetailed.sdCellFuelExt ||
                    _model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog - MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex).LiviIsKeyFob ||
                    _model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog - MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex).LiviIsOutlet) ?
                     0d : _model.GetOpacityGuardAbsolute(_idx, TypDetailedStr)) :
                _model.GetOpacityGuardAbsolute(_idx, TypDetailedStr)) : 0d;
        /// <summary>
        /// Here sdCellFuelExt stays visible. LTyp 0x1102 is hidden, along with sdCellFuel, key fob,
        /// outlet and a non-zero LNumCh.
        /// </summary>
        public Double  OpacityDischargeSec => 
            (_model != null) && (_model.Diag.BlockTalralia != null) && (_model.Config.BlockDvn != null) ?
            (_model.Config.BlockDvn.Proto == MirevelProto.dpDirTalralia ?
                ((_model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog -
                    MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex)).LNumCh != 0 ? 0d :                    
                    ((_model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog -
                    MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex)).Shl.TypDetailedOverride ==
                    MirevelShlTypDetailed.sdCellFuel || _model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog -
                    MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex).LiviIsKeyFob ||
                    _model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog - MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex).LiviIsOutlet ||
                    _model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog - MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex).LTyp == 0x1102) ?
                     0d : _model.GetOpacityDischargeSecAbsolute(_idx, TypDetailedStr)) :
                _model.GetOpacityDischargeSecAbsolute(_idx, TypDetailedStr)) : 0d;
        /// <summary>
        /// The narrowest set: besides a non-zero LNumCh, only sdCellFuel and an outlet hide it, so
        /// sdCellFuelExt and key fobs show it.
        /// </summary>
        public Double  OpacityDischargePrim =>
            (_model != null) && (_model.Diag.BlockTalralia != null) && (_model.Config.BlockDvn != null) ?
            (_model.Config.BlockDvn.Proto == MirevelProto.dpDirTalralia ?
                ((_model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog -
                    MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex)).LNumCh != 0 ? 0d :                    
                    ((_model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog -
                    MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex)).Shl.TypDetailedOverride ==
                    MirevelShlTypDetailed.sdCellFuel || _model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog -
                    MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex).LiviIsOutlet) ?
                     0d : _model.GetOpacityDischargePrimAbsolute(_idx, TypDetailedStr)) :
                _model.GetOpacityDischargePrimAbsolute(_idx, TypDetailedStr)) : 0d;
        /// <summary>
        /// Same exclusion set as OpacityAlarm, with GetOpacityDefect_1Absolute deciding the
        /// remaining cases.
        /// </summary>
        public Double  OpacityDefect1 => 
            (_model != null) && (_model.Diag.BlockTalralia != null) && (_model.Config.BlockDvn != null) ?
            (_model.Config.BlockDvn.Proto == MirevelProto.dpDirTalralia ?
                ((_model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog -
                    MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex)).LNumCh != 0 ? 0d :                    
                    ((_model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog -
                    MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex)).Shl.TypDetailedOverride ==
                    MirevelShlTypDetailed.sdCellFuel || _model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog -
                    MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex).Shl.TypDetailedOverride == MirevelShlTypDetailed.sdCellFuelExt ||
                    _model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog - MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex).LiviIsKeyFob ||
                    _model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog - MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex).LiviIsOutlet) ?
                     0d : _model.GetOpacityDefect_1Absolute(_idx, TypDetailedStr)) :
                _model.GetOpacityDefect_1Absolute(_idx, TypDetailedStr)) : 0d;
        /// <summary>
        /// Same exclusion set as OpacityDefect1, with GetOpacityDefect_2Absolute deciding the rest.
        /// </summary>
        public Double  OpacityDefect2 =>
            (_model != null) && (_model.Diag.BlockTalralia != null) && (_model.Config.BlockDvn != null) ?
            (_model.Config.BlockDvn.Proto == MirevelProto.dpDirTalralia ?
                ((_model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog -
                    MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex)).LNumCh != 0 ? 0d :                    
                    ((_model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog -
                    MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex)).Shl.TypDetailedOverride ==
                    MirevelShlTypDetailed.sdCellFuel || _model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog -
                    MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex).Shl.TypDetailedOverride == MirevelShlTypDetailed.sdCellFuelExt ||
                    _model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog - MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex).LiviIsKeyFob ||
                    _model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog - MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex).LiviIsOutlet) ?
                     0d : _model.GetOpacityDefect_2Absolute(_idx, TypDetailedStr)) :
                _model.GetOpacityDefect_2Absolute(_idx, TypDetailedStr)) : 0d;
        /// <summary>
        /// Fuel cells stay visible here. Besides a non-zero LNumCh, only a key fob or an outlet
        /// hides it.
        /// </summary>
        public Double  OpacitySabotage =>
            (_model != null) && (_model.Diag.BlockTalralia != null) && (_model.Config.BlockDvn != null) ?
            (_model.Config.BlockDvn.Proto == MirevelProto.dpDirTalralia ?
                ((_model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog -
                    MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex)).LNumCh != 0 ? 0d :                    
                    ((_model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog -
                    MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex)).LiviIsKeyFob ||
                    _model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog - MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex).LiviIsOutlet) ?
                     0d : _model.GetOpacitySabotageAbsolute(_idx, TypDetailedStr)) :
                _model.GetOpacitySabotageAbsolute(_idx, TypDetailedStr)) : 0d;
        /// <summary>
        /// Same full exclusion set as OpacityAlarm, with GetOpacityOfflineAbsolute deciding the
        /// rest.
        /// </summary>
        public Double  OpacityOffline =>
            (_model != null) && (_model.Diag.BlockTalralia != null) && (_model.Config.BlockDvn != null) ?
            (_model.Config.BlockDvn.Proto == MirevelProto.dpDirTalralia ?
                ((_model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog -
                    MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex)).LNumCh != 0 ? 0d :                    
                    ((_model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog -
                    MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex)).Shl.TypDetailedOverride ==
                    MirevelShlTypDetailed.sdCellFuel || _model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog -
                    MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex).Shl.TypDetailedOverride == MirevelShlTypDetailed.sdCellFuelExt ||
                    _model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog - MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex).LiviIsKeyFob ||
                    _model.GetRadioSensorAbsolute(_model.GetRadioSensorDiagAbsolute(_idx).AdrLog - MirevelDeviceModelConst.GetShlsCount(_model.Typ) - 1 - _model.ShleifsIndex).LiviIsOutlet) ?
                     0d : _model.GetOpacityOfflineAbsolute(_idx, TypDetailedStr)) :
                _model.GetOpacityOfflineAbsolute(_idx, TypDetailedStr)) : 0d;
        #endregion
                     
        #region Constructor
        /// <summary>Презентационная модель соответствующего элемента View</summary>
        /// <param name="idx">Индекс в блоке датчиков модели Mirevel</param>
        public MonitorTalraliaViewModel(Int32 idx)
        {
            // The index is fixed for the row's lifetime; only the model behind it changes.
            _idx = idx;
            _icoConv = new ShlTypDetailedToImageConverter();
        }
        #endregion

        #region Public
        /// <summary>Применение View Model</summary>
        /// <param name="model">Ссылка на модель Mirevel Device</param>
        public void ApplyViewModel(MirevelDeviceModel model)
        {
            // The model is stored even when it is null, but notifications are raised only for a
            // non-null model, so a null leaves the view showing its previous values.
            _model = model;

            if (_model != null)
            {
                // These names are string literals and must match the property names exactly; a
                // renamed property would stop refreshing without any error.
                OnPropertyChanged("Razd");
                OnPropertyChanged("Number");
                OnPropertyChanged("ModeInfo");
                OnPropertyChanged("StateInfo");
                OnPropertyChanged("TypeInfo");
                OnPropertyChanged("TypDetailedStr");
                OnPropertyChanged("TypImage");
                OnPropertyChanged("TimeAir");
                OnPropertyChanged("RssiSticks");
                OnPropertyChanged("RssiText");
                // Because every getter computes its value afresh, the order of these notifications
                // does not affect what the opacity bindings read through TypDetailedStr.
                OnPropertyChanged("OpacityAlarm");
                OnPropertyChanged("OpacityGuard");
                OnPropertyChanged("OpacityDischargeSec");
                OnPropertyChanged("OpacityDischargePrim");
                OnPropertyChanged("OpacityDefect1");
                OnPropertyChanged("OpacityDefect2");
                OnPropertyChanged("OpacitySabotage");
                OnPropertyChanged("OpacityOffline");
                OnPropertyChanged("Remark");
            }
        }
        #endregion
    }
    #endregion
}
