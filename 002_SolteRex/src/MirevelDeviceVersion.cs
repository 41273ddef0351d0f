/*
 * Holds a device's identity and firmware version, parsed by FromBuffer from a 12-byte reply, and
 * turns it into display text, comparisons and a release form. Hi, Lo and Lit form the version
 * triple. A Lit other than 0 or a space marks a pre-release build, which affects both the text
 * output and UpgradeToRelease. HwRev feeds the ' Rev' suffix through GetHwRevFiltered, and
 * FromBuffer may fold HwRev or SwRev into the high bits of Typ for some device types.
 */
using SolteRex;

namespace SolteRex {
    public class MirevelDeviceVersion {
        private uint _serial;
        private MirevelDeviceTyp _typ;
        private byte _hi;
        private byte _lo;
        private byte _lit;
        private byte _base;
        private byte _hwRev;
        private byte _swRev;
        private byte _procRev;

        public uint Serial {
            get { return _serial; }
            set { _serial = value; }
        }

        public MirevelDeviceTyp Typ {
            get { return _typ; }
            set { _typ = value; }
        }

        public byte Hi {
            get { return _hi; }
            set { _hi = value; }
        }

        public byte Lo {
            get { return _lo; }
            set { _lo = value; }
        }

        public byte Lit {
            get { return _lit; }
            set { _lit = value; }
        }

        public byte Base {
            get { return _base; }
            set { _base = value; }
        }

        /// <summary>
        /// Combines the device description looked up by Typ with the full ToString text, so it
        /// depends on application resources in the same way ToString does.
        /// </summary>
        public string Title {
            get { return string.Format("{0} ({1})", MirevelDevices.GetDesc(Typ), this.ToString()); }
        }

        public bool IsBeta {
            get {
                // A Lit of 0 or an ASCII space means a release; any other byte, letter or number,
                // marks a beta.
                return (Lit != 0x00) && (Lit != (byte)' ');
            }
        }

        public byte HwRev {
            get { return _hwRev; }
            set { _hwRev = value; }
        }

        public byte SwRev {
            get { return _swRev; }
            set { _swRev = value; }
        }

        public byte ProcRev {
            get { return _procRev; }
            set { _procRev = value; }
        }

        public MirevelDeviceVersion() {
            this.Typ = MirevelDeviceTyp.Unknow;
        }

        public MirevelDeviceVersion(byte hi, byte lo, byte lit, byte verBase, byte hwRev, byte swRev, byte procRev)
            : this() {
            this._hi = hi;
            this._lo = lo;
            this._lit = lit;
            this._base = verBase;
            this._hwRev = hwRev;
            this._swRev = swRev;
            this._procRev = procRev;
        }

        public MirevelDeviceVersion(MirevelDeviceTyp typ, byte hi, byte lo, byte lit, byte verBase, byte hwRev, byte swRev, byte procRev) :
            this(hi, lo, lit, verBase, hwRev, swRev, procRev) {
            this._typ = typ;
        }

        public string ToStringCompact(bool appendRevision) {
            // Builds 'Hi.Lo'. For a beta it appends Lit as a letter when it is 'a' to 'z', or as
            // its decimal value otherwise. For example, Hi=2, Lo=5, Lit='b' gives '2.5.b', and
            // Lit=3 gives '2.5.3'.
            string ret = Hi.ToString() + "." + Lo.ToString();
            if (IsBeta) {
                ret += ".";
                if ((Lit >= 'a') && (Lit <= 'z')) {
                    ret += Conv.ByteToChar(Lit).ToString();
                }
                else {
                    ret += Lit.ToString();
                }
            }
            // The revision suffix shows one more than the filtered HwRev, and only for a known
            // Typ. HwRev=1 yields ' Rev 2', while HwRev=0 or an FX210/FX410/FX810 type adds
            // nothing.
            if (Typ != MirevelDeviceTyp.Unknow) {
                if(appendRevision) {
                    byte revFlr = GetHwRevFiltered();
                    if (revFlr > 0) {
                        ret += " Rev " + (revFlr + 1).ToString();
                    }
                }
            }
            return ret;
        }

        public override string ToString() {
            string ret = ToStringCompact(true);
            // Needs a running WPF Application with a resource keyed 'base'; FindResource throws if
            // the key cannot be found.
            ret += " " + System.Windows.Application.Current.FindResource("base").ToString() + ": " + this.Base.ToString();
            return ret;
        }

        //Подниматет версию до релизной
        public MirevelDeviceVersion UpgradeToRelease() {
            // Returns a new instance and leaves this one unchanged. A beta moves forward: a major
            // of 0 becomes 1.0, otherwise Lo goes up by one. Lit becomes a space if it was a
            // letter, or 0 otherwise, so IsBeta is false on the result. For example, 0.9.'c' gives
            // 1.0 with Lit ' ', and 2.5.3 gives 2.6 with Lit 0. A release is copied unchanged.
            MirevelDeviceVersion ret = new MirevelDeviceVersion();
            ret.Serial = this.Serial;
            ret.Typ = this.Typ;
            ret.Hi = this.Hi;
            ret.Lo = this.Lo;
            ret.Lit = this.Lit;
            ret.Base = this.Base;
            ret.HwRev = this.HwRev;
            ret.SwRev = this.SwRev;
            ret.ProcRev = this.ProcRev;
            if (IsBeta == true) {
                if (ret.Hi == 0) {
                    ret.Hi += 1;
                    ret.Lo = 0;
                }
                else {
                    ret.Lo += 1;
                }
                if ((ret.Lit >= 'a') && (ret.Lit <= 'z')) {
                    ret.Lit = (byte)' ';
                }
                else {
                    ret.Lit = 0;
                }
            }
            return ret;
        }

        public bool IsVerKnown() {
            // Only an all-zero triple counts as unknown; Base and the revision bytes are not
            // considered.
            if ((Hi == 0) && (Lo == 0) && (Lit == 0)) {
                return false;
            }
            return true;
        }

        //меньше ли версия, чем заданная
        public bool IsVerBelow(byte hi, byte lo, byte lit) {
            // Compares Hi, then Lo, then Lit as raw bytes, and returns false for equal versions.
            // For example, 2.5.0 checked against (2, 6, 0) returns true at the Lo step.
            if (Hi > hi) {
                return false; //после
            }
            if (Hi < hi) {
                return true;  //раньше
            }
            if (Lo > lo) {
                return false; //после
            }
            if (Lo < lo) {
                return true;  //раньше
            }
            if (Lit > lit) {
                return false; //после
            }
            if (Lit < lit) {
                return true;  //раньше
            }
            return false;
        }

        //фильтруем номер ревизии железа
        public byte GetHwRevFiltered() {
            // These three types report 0, which suppresses the ' Rev' suffix in ToStringCompact.
            if ((Typ == MirevelDeviceTyp.STEMAX_FX210) ||
                (Typ == MirevelDeviceTyp.STEMAX_FX410) ||
                (Typ == MirevelDeviceTyp.STEMAX_FX810)) {
                return 0;
            }
            return this.HwRev;
        }

        public void FromBuffer(byte[] buffer) {
            // Layout: a 4-byte little-endian serial, then one byte each for type, Hi, Lo, Lit,
            // Base, HwRev, SwRev and ProcRev, 12 bytes in all.
            ByteList bb = new ByteList(buffer);
            Serial = bb.GetByte32(Endianess.Little);
            Typ = (MirevelDeviceTyp)bb.GetByte8();
            Hi = bb.GetByte8();
            Lo = bb.GetByte8();
            Lit = bb.GetByte8();
            Base = bb.GetByte8();
            HwRev = bb.GetByte8();
            SwRev = bb.GetByte8();
            ProcRev = bb.GetByte8();
            // Moves the hardware revision into bits 16 to 23 of the type code. Older FX810 units
            // keep the plain code, and newer ones get a code of their own. The result may not be a
            // named MirevelDeviceTyp value.
            if (HwRev > 0) {
                if (Typ == MirevelDeviceTyp.STEMAX_FX810) {
                    //подправка для старых устройств, что бы отличались от 0x20
                    int v = (int)Typ;
                    v |= (HwRev << 16);
                    Typ = (MirevelDeviceTyp)v;
                }
            }
            // Same scheme for ZE10, with SwRev placed in bits 24 to 31; for example, SwRev=2 ORs
            // 0x02000000 into the type code.
            if (SwRev > 0) {
                if (Typ == MirevelDeviceTyp.STEMAX_ZE10) {
                    //подправка для старых устройств, что бы отличались от 0x22
                    int v = (int)Typ;
                    v |= (SwRev << 24);
                    Typ = (MirevelDeviceTyp)v;
                }
            }
        }
    }
}
