/*
 * Firmware version record made up of a serial number, device type, Hi and Lo numbers, a Lit byte
 * and a base number. ToBuffer and FromBuffer pack it into 9 bytes: a 4-byte little-endian serial
 * followed by five single bytes in a fixed order. The text forms and UpgradeToRelease read Lit the
 * same way: 0 or 32 means a release, and any other value means a beta. Lit values 97–122, the
 * ASCII range a–z, are shown as characters, and other values are shown as numbers.
 */
using System;
using System.Xml.Serialization;

namespace SolteRex
{
    //************************ Информация о версии программы устройства **********
    public class MirevelDeviceVersion : IMarshalBuffer
    {
        #region Fields

        private uint _serial;
        private MirevelDeviceTyp _typ;
        private byte _hi;
        private byte _lo;
        private byte _lit;
        private byte _base;

        #endregion Fields

        #region Properties

        public UInt32 Serial
        {
            get { return _serial; }
            set { _serial = value; }
        }
        public MirevelDeviceTyp Typ
        {
            get { return _typ; }
            set { _typ = value; }
        }
        public byte Hi
        {
            get { return _hi; }
            set { _hi = value; }
        }
        public byte Lo
        {
            get { return _lo; }
            set { _lo = value; }
        }
        public byte Lit
        {
            get { return _lit; }
            set { _lit = value; }
        }
        public byte Base
        {
            get { return _base; }
            set { _base = value; }
        }
        //--- readonly -----
        public string Title
        {
            get
            {
                // Combines the device description from MirevelDevices with the full version
                // string, in the form "desc (text from ToString)".
                string s = string.Format("{0} ({1})", MirevelDevices.GetDesc(Typ), ToString());
                return s;
            }
        }
        public bool IsBeta
        {
            get
            {
                // Only Lit 0 and Lit 32 (the ASCII space) count as release values.
                return Lit != 0 && Lit != 32;
            }
        }

        #endregion Properties

        #region Initialization
        public MirevelDeviceVersion()
        {
            // Every other constructor chains here, so Typ is Unknow unless it is later set or
            // decoded.
            Typ = MirevelDeviceTyp.Unknow;
        }
        public MirevelDeviceVersion(byte[] buffer)
            : this()
        {
            FromBuffer(buffer);
        }
        public MirevelDeviceVersion(byte hi, byte lo, byte lit, byte verBase)
            : this()
        {
            _hi = hi;
            _lo = lo;
            _lit = lit;
            _base = verBase;
        }
        public MirevelDeviceVersion(MirevelDeviceTyp typ, byte hi, byte lo, byte lit, byte verBase)
            : this(hi, lo, lit, verBase)
        {
           _typ = typ;
        }

        #endregion Initialization

        public string ToStringCompact()
        {
            // Example: Hi=2, Lo=5 gives "2.5"; Lit=3 adds ".3", giving "2.5.3", while Lit=0 or 32
            // adds nothing.
            string s = Hi.ToString() + "." + Lo.ToString();
            if (IsBeta)
            {
                s = s + ".";
                if (Lit >= 97 && Lit <= 122)
                {
                    s = s + Conv.ByteToChar(Lit);
                }
                else
                {
                    s = s + Lit.ToString();
                }
            }
            //--------------
            return s;
        }
        public override string ToString()
        {
            string s = ToStringCompact();

            // Appends the base number after a fixed Russian label.
            s = s + " база: " + Base.ToString();
            return s;
        }

        //--- на входе версия типа release, невозможно перевести на одну версию ниже -----
        public MirevelDeviceVersion UpgradeToRelease()
        {
            // All fields are copied into a new object, so the original is left unchanged and a
            // release input comes back as an equal copy.
            MirevelDeviceVersion verNew = new MirevelDeviceVersion();
            verNew.Serial = Serial;
            verNew.Typ    = Typ;
            verNew.Hi     = Hi;
            verNew.Lo     = Lo;
            verNew.Lit    = Lit; 
            verNew.Base   = Base;

            if (IsBeta)
            {
                // A beta with Hi 0 becomes 1.0, e.g. 0.7 beta gives 1.0. Otherwise Lo goes up by
                // one, e.g. 2.5 beta gives 2.6. Under C#'s default unchecked byte arithmetic, Lo
                // 255 wraps to 0 and Hi is not changed.
                if (verNew.Hi == 0)
                {
                    verNew.Hi += 1;
                    verNew.Lo  = 0;
                }
                else
                {
                    verNew.Lo += 1;
                }

                //-- версия Release без литеры -----
                if (verNew.Lit >= 97 && verNew.Lit <= 122)
                {
                    verNew.Lit = 32;
                }
                else
                {
                    verNew.Lit = 0;
                }
            }
            //------------------
            return verNew;
        }

        #region IMarshalBuffer
        public byte[] ToBuffer()
        {
            ByteList inp = new ByteList();

            // The serial goes first as four little-endian bytes, and FromBuffer reads it back the
            // same way.
            inp.AddByte32((UInt32)Serial, Endianess.Little);

            inp.AddByte8((byte)Typ);
            inp.AddByte8(Hi);
            inp.AddByte8(Lo);
            inp.AddByte8(Lit);
            inp.AddByte8(Base);

            byte[] buffer = inp.Buffer;
            return buffer;
        }
        public void FromBuffer(byte[] buffer)
        {
            ByteList inp = new ByteList(buffer);

            Serial = inp.GetByte32(Endianess.Little);
            // The enum cast accepts any byte value without checking it, so an unknown code is kept
            // as a raw numeric Typ.
            Typ = (MirevelDeviceTyp)inp.GetByte8();
            Hi = inp.GetByte8();
            Lo = inp.GetByte8();
            Lit = inp.GetByte8();
            Base = inp.GetByte8();
        }
        #endregion IMarshalBuffer
    }
}
