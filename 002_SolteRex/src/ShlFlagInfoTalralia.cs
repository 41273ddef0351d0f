/*
 * Plain data holder for a detailed type string, two visibility flags, a device type, a radio
 * protocol and a ushort type value.
 */
namespace SolteRex {
    public class ShlFlagInfoTalralia {
        public string StrTypDetailed { get; set; }
        public bool IsKtsAttrVisible { get; set; }
        public bool IsMinipigVisible { get; set; }
        public MirevelDeviceTyp DevTyp { get; set; }
        public MirevelProto RadioProto { get; set; }
        public ushort LiviTyp { get; set; }

        /// <summary>
        /// typ fills DevTyp and lTyp fills LiviTyp; isMinipigVisible comes last although it is the
        /// third property.
        /// </summary>
        public ShlFlagInfoTalralia(string strTypDetailed, bool isKtsAttrVisible, MirevelDeviceTyp typ, MirevelProto proto, ushort lTyp, bool isMinipigVisible) {
            StrTypDetailed = strTypDetailed;
            IsKtsAttrVisible = isKtsAttrVisible;
            DevTyp = typ;
            RadioProto = proto;
            LiviTyp = lTyp;
            IsMinipigVisible = isMinipigVisible;
        }

        /// <summary>
        /// Sets only the string and IsKtsAttrVisible; DevTyp, RadioProto, LiviTyp and
        /// IsMinipigVisible keep their type defaults.
        /// </summary>
        public ShlFlagInfoTalralia(string strTypDetailed, bool isKtsAttrVisible)
        {
            StrTypDetailed = strTypDetailed;
            IsKtsAttrVisible = isKtsAttrVisible;
        }
    }
}
