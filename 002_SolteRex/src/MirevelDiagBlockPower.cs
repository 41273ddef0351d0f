/*
 * Parses a power diagnostic block: an overall state, the previous state, and five 10-byte
 * power-source records filled in the order Bp, Akb, Bat, Rip, Ctrl. Each MirevelDiagPowerSource
 * packs and unpacks the same little-endian layout through its Buffer property and offers localized
 * text for its zone and state. For the two LiviSmartHub device types, Write then replaces the
 * parsed Bp voltage with a fixed value chosen from Bp's zone.
 */
using System;

namespace SolteRex
{
    public class MirevelDiagPowerSource
    {
        /// <summary>
        /// The layout is a 2-byte Adc, a 4-byte float U, a 2-byte Count, then one byte each for
        /// Zone and State: 2 + 4 + 2 + 1 + 1 = 10.
        /// </summary>
        public const int TOTAL_SIZE = 10;  // 10 байт

        private UInt16 _adc;
        public UInt16 Adc
        {
            get { return _adc; }
            set { _adc = value; }
        }

        private float _u;
        public float U
        {
            get { return _u; }
            set { _u = value; }
        }

        private UInt16 _count;
        public UInt16 Count
        {
            get { return _count; }
            set { _count = value; }
        }

        private DiagPowerZone _zone;
        public DiagPowerZone Zone
        {
            get { return _zone; }
            set { _zone = value; }
        }

        public string ZoneLocalized
        {
            // Looks up WPF application resources by key, so it needs Application.Current. Values
            // other than the three handled ones give the fixed fallback text.
            get
            {
                if (Zone == DiagPowerZone.Unknow)
                {
                    return System.Windows.Application.Current.FindResource("no").ToString();
                }
                else if (Zone == DiagPowerZone.Norm)
                {
                    return System.Windows.Application.Current.FindResource("yes").ToString();
                }
                else if (Zone == DiagPowerZone.Discharge)
                {
                    return System.Windows.Application.Current.FindResource("pwrDischarge").ToString();
                }

                return "Not localized, error";
            }
        }

        /// <summary>
        /// State uses the same DiagPowerZone type as Zone, and StateLocalized maps it with the same
        /// three resource keys.
        /// </summary>
        private DiagPowerZone _state;
        public DiagPowerZone State
        {
            get { return _state; }
            set { _state = value; }
        }

        public string StateLocalized
        {
            get
            {
                if (State == DiagPowerZone.Unknow)
                {
                    return System.Windows.Application.Current.FindResource("no").ToString();
                }
                else if (State == DiagPowerZone.Norm)
                {
                    return System.Windows.Application.Current.FindResource("yes").ToString();
                }
                else if (State == DiagPowerZone.Discharge)
                {
                    return System.Windows.Application.Current.FindResource("pwrDischarge").ToString();
                }

                return "Not localized, error";
            }
        }

        public byte[] Buffer
        {
            get { return Read(); }
            set { Write(value); }
        }

        public MirevelDiagPowerSource()
        { }

        /// <summary>
        /// Writes the fields in exactly the order Write reads them, so assigning this result back
        /// to Buffer restores the same values.
        /// </summary>
        private byte[] Read()
        {
            ByteList outB = new ByteList();

            outB.AddByte16(Adc, Endianess.Little);
            outB.AddFloat(U);
            outB.AddByte16(Count, Endianess.Little);
            outB.AddByte8((byte)Zone);
            outB.AddByte8((byte)State);

            return outB.Buffer;
        }

        private void Write(byte[] buffer)
        {
            ByteList inB = new ByteList(buffer);

            Adc = inB.GetByte16(Endianess.Little);
            U = inB.GetFloat();
            Count = inB.GetByte16(Endianess.Little);
            Zone = (DiagPowerZone)inB.GetByte8();
            // Zone and State are cast from raw bytes without range checks. Undefined values reach
            // the fallback text in the localized properties.
            State = (DiagPowerZone)inB.GetByte8();
        }
    }

    public class MirevelDiagBlockPower : MirevelDiagBlockBase
    {
        private DiagPowerState _state;
        public DiagPowerState State
        {
            get { return _state; }
            set { _state = value; }
        }

        private DiagPowerState _prevState;
        public DiagPowerState PrevState
        {
            get { return _prevState; }
            set { _prevState = value; }
        }

        private MirevelDiagPowerSource _bp;
        public MirevelDiagPowerSource Bp
        {
            get { return _bp; }
            set { _bp = value; }
        }

        private MirevelDiagPowerSource _akb;
        public MirevelDiagPowerSource Akb
        {
            get { return _akb; }
            set { _akb = value; }
        }

        private MirevelDiagPowerSource _bat;
        public MirevelDiagPowerSource Bat
        {
            get { return _bat; }
            set { _bat = value; }
        }

        private MirevelDiagPowerSource _rip;
        public MirevelDiagPowerSource Rip
        {
            get { return _rip; }
            set { _rip = value; }
        }

        private MirevelDiagPowerSource _ctrl;
        public MirevelDiagPowerSource Ctrl
        {
            get { return _ctrl; }
            set { _ctrl = value; }
        }

        public MirevelDiagBlockPower()
            : base(MirevelDiagBlockTyp.Power)
        {
            // All five sources must exist before Write, which fills them in place. Their creation
            // order here does not matter; only the read order in Write does.
            Bp = new MirevelDiagPowerSource();
            Akb = new MirevelDiagPowerSource();
            Rip = new MirevelDiagPowerSource();
            Bat = new MirevelDiagPowerSource();
            Ctrl = new MirevelDiagPowerSource();
        }

        protected override byte[] Read()
        {
            byte[] buffer = null;

            return buffer;
        }

        protected override bool Write(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);

            // After the two state bytes, five consecutive 10-byte slices follow, so the block
            // reads 2 + 5 × 10 = 52 bytes. Swapping any two of these lines would assign one
            // source's data to another.
            State = (DiagPowerState)list.GetByte8();
            PrevState = (DiagPowerState)list.GetByte8();
            Bp.Buffer = list.GetBuffer(MirevelDiagPowerSource.TOTAL_SIZE);
            Akb.Buffer = list.GetBuffer(MirevelDiagPowerSource.TOTAL_SIZE);
            Bat.Buffer = list.GetBuffer(MirevelDiagPowerSource.TOTAL_SIZE);
            Rip.Buffer = list.GetBuffer(MirevelDiagPowerSource.TOTAL_SIZE);
            Ctrl.Buffer = list.GetBuffer(MirevelDiagPowerSource.TOTAL_SIZE);

            // TypDevice comes from the base class. On the two LiviSmartHub types the received Bp
            // voltage is discarded: Bp.U becomes 5 when its zone is Norm and 0 for any other zone,
            // including Unknow.
            if ((TypDevice == MirevelDeviceTyp.LiviSmartHub) || (TypDevice == MirevelDeviceTyp.LiviSmartHub4G))
            {
                if (Bp.Zone == DiagPowerZone.Norm)
                {
                    Bp.U = 5;
                }
                else
                {
                    Bp.U = 0;
                }
            }

            bool ret = true;
            return ret;
        }
    }
}
