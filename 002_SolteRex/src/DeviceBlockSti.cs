/*
 * Holds the settings of one device configuration block and converts them to and from a fixed byte
 * layout. OnFactory loads defaults that depend on the device type. OnRead packs the fields into a
 * buffer in a set order, and OnWrite unpacks a buffer in that same order, so the two must change
 * together. The block owns two network points and serializes them through their own Buffer
 * property. OnSetTypDevice reapplies SIM defaults when the device type changes. OnSetVerDevice
 * uses the device type and firmware version to decide which optional features the device supports.
 */
using System;

namespace SolteRex
{
    public class DeviceBlockSti : DeviceBlockBase
    {
        /// <summary>
        /// Length of the reserved tail that follows the last named field. OnWrite reads exactly
        /// this many bytes into Reserved2.
        /// </summary>
        private const int RESERVED_SIZE = 19;

        /// <summary>
        /// Number of network point entries. The constructor, OnFactory, OnRead and OnWrite all loop
        /// over this count, so Nets must hold at least this many non-null entries.
        /// </summary>
        private const int NETWORK_COUNT = 2;

        private byte _access;
        private byte _hungEof;
        private byte _sim2day;
        private byte _workTyp;
        private byte _flagSimToolKit;
        private byte _antenna;
        private byte _pppAuth;
        private byte[] _reserved2;
        private MirevelNetworkPoint[] _nets;
        private byte _balanceNotifyType;
        private byte _balanceNotifyTime;
        private byte _balancePeriodReq;
        private byte _simSelect;
        private byte _regAcTPri;

        /// <summary>
        /// Only Access and HungEof raise OnPropertyChanged, and only when the value actually
        /// changes. Assigning the same value raises nothing, and the other properties of this block
        /// never notify.
        /// </summary>
        public byte Access
        {
            get
            {
                return _access;
            }
            set
            {
                if (_access != value)
                {
                    _access = value;
                    OnPropertyChanged("Access");
                }
            }
        }

        public byte HungEof
        {
            get
            {
                return _hungEof;
            }
            set
            {
                if (_hungEof != value)
                {
                    _hungEof = value;
                    OnPropertyChanged("HungEof");
                }
            }
        }

        public byte Sim2day
        {
            get
            {
                return _sim2day;
            }
            set { _sim2day = value; }
        }

        public byte WorkTyp
        {
            get
            {
                return _workTyp;
            }
            set
            {
                _workTyp = value;
            }
        }

        // Разрешает выполнение SimToolKit
        // На ранних версиях прошивок необходимо выставлять 1
        public byte FlagSimToolKit
        {
            get
            {
                return _flagSimToolKit;
            }
            set
            {
                _flagSimToolKit = value;
            }
        }

        public byte Antenna
        {
            get
            {
                return _antenna;
            }
            set
            {
                _antenna = value;
            }
        }

        // На ранних версиях прошивок необходимо выставлять 0
        public byte PPPAuth
        {
            get
            {
                return _pppAuth;
            }
            set
            {
                _pppAuth = value;
            }
        }

        public byte[] Reserved2
        {
            get
            {
                return _reserved2;
            }
            set
            {
                _reserved2 = value;
            }
        }

        public MirevelNetworkPoint[] Nets
        {
            get
            {
                return _nets;
            }
            set
            {
                _nets = value;
            }
        }

        /// <summary>Режим извещения о балансе</summary>
        public byte BalanceNotifyType
        {
            get { return _balanceNotifyType; }
            set { _balanceNotifyType = value; }
        }

        /// <summary>Таймаут извещения о балансе</summary>
        public byte BalanceNotifyTime
        {
            get { return _balanceNotifyTime; }
            set { _balanceNotifyTime = value; }
        }

        /// <summary>Период запроса статуса баланса</summary>
        public byte BalancePeriodReq
        {
            get { return _balancePeriodReq; }
            set { _balancePeriodReq = value; }
        }

        /// <summary>
        /// Выбор SIM-чипа.
        /// 0 = автовыбор. 2 = для Mirag DT_03.
        /// </summary>
        public byte SimSelect
        {
            get { return _simSelect; }
            set { _simSelect = value; }
        }
        /// <summary>
        /// Not part of the serialized block. It starts true in the constructor, and OnSetVerDevice
        /// recomputes it from the device type and firmware version.
        /// </summary>
        public bool IsSelfNumberSupported { get; set; }

        /// <summary>Приоритет определения кода активности для передачи на пульт</summary>
        public byte RegAcTPri
        {
            get { return _regAcTPri; }
            set { _regAcTPri = value; }
        }

        /// <summary>
        /// Computed the same way as IsSelfNumberSupported, and likewise never written to the
        /// buffer.
        /// </summary>
        public bool IsRegAcTPriSupported { get; set; }

        /// <summary>
        /// Creates both network points up front so that later loops can index Nets without null
        /// checks. The feature flags start as supported until OnSetVerDevice decides otherwise.
        /// </summary>
        public DeviceBlockSti()
            : base(DeviceBlockBaseTyp.Sti)
        {
            Nets = new MirevelNetworkPoint[NETWORK_COUNT];
            for (int i = 0; i < NETWORK_COUNT; i++)
            {
                Nets[i] = new MirevelNetworkPoint();
            }

            Reserved2 = new byte[RESERVED_SIZE];

            // По умолчанию без выбора SIM (автовыбор) — совместимо со старыми устройствами
            SimSelect = 0;
            IsSelfNumberSupported = true;
            RegAcTPri = 0;
            IsRegAcTPriSupported = true;
        }

        /// <summary>
        /// Resets every field except Version. FlagSimToolKit becomes 1 only for the seven device
        /// types listed below and 0 for any other. SimSelect becomes 2 only for the one type tested
        /// further down.
        /// </summary>
        protected override void OnFactory()
        {
            Reserved2 = new byte[RESERVED_SIZE];
            Access = 0;
            HungEof = 0;
            Sim2day = 0;
            WorkTyp = 0;
            if (TypDevice == MirevelDeviceTyp.Mirag_A4_02 || TypDevice == MirevelDeviceTyp.Mirag_A4_03
                || TypDevice == MirevelDeviceTyp.Mirag_A8_01 || TypDevice == MirevelDeviceTyp.Mirag_A8_03
                || TypDevice == MirevelDeviceTyp.Mirag_A4_04 || TypDevice == MirevelDeviceTyp.Mirag_A8_04
                || TypDevice == MirevelDeviceTyp.Mirag_A8_05)
            {
                FlagSimToolKit = 1;
            }
            else
            {
                FlagSimToolKit = 0;
            }
            Antenna = 1;
            PPPAuth = 0;
            // Each network point receives the defaults for the current device type.
            for (int i = 0; i < NETWORK_COUNT; i++)
            {
                Nets[i].Factory(TypDevice);
            }
            BalanceNotifyType = 0;
            BalanceNotifyTime = 0;
            BalancePeriodReq = 0;
            if (TypDevice == MirevelDeviceTyp.Mirag_DT_03) SimSelect = 2;
            else SimSelect = 0;
            // Runs after the network points' own Factory calls, so nothing later in this method
            // overwrites the first network's USSD that it may set.
            SetSimChipDefaults();
            RegAcTPri = 0;
        }

        /// <summary>
        /// Each field has a fixed position, so the order here must match OnWrite exactly. The
        /// layout is eight single bytes, the two network point buffers, five single bytes, then the
        /// reserved tail.
        /// </summary>
        protected override byte[] OnRead()
        {
            ByteList lst = new ByteList();

            lst.AddByte8(Version);                  // 1

            lst.AddByte8(Access);                   // 2

            lst.AddByte8(HungEof);                  // 3

            lst.AddByte8(Sim2day);                  // 4

            lst.AddByte8(WorkTyp);                  // 5

            lst.AddByte8(FlagSimToolKit);           // 6

            lst.AddByte8(Antenna);                  // 7

            lst.AddByte8(PPPAuth);                  // 8

            for (int i = 0; i < NETWORK_COUNT; i++)
            {
                lst.AddBuffer(Nets[i].Buffer);      // 9...136
            }

            lst.AddByte8(BalanceNotifyType);        // 137 — Извещение о балансе

            lst.AddByte8(BalanceNotifyTime);        // 138 — Таймаут извещения о балансе

            lst.AddByte8(BalancePeriodReq);         // 139 — Период запроса статуса баланса

            // SimSelect is overwritten from the device type before it is packed. It becomes 2 for
            // the one type tested and 0 for any other, so a value assigned through the property or
            // loaded by OnWrite never reaches the buffer.
            if (TypDevice != MirevelDeviceTyp.Mirag_DT_03) SimSelect = 0;
            else SimSelect = 2;
            // Only the low two bits are kept; a value of 6 (binary 110) would go out as 2.
            lst.AddByte8((byte)(SimSelect & 0x03)); // 140 — Выбор SIM (бит 0-1)

            lst.AddByte8(RegAcTPri);                // 141 — Приоритет определения кода активности

            lst.AddBufferLimited(Reserved2, RESERVED_SIZE);

            return lst.Buffer;
        }

        /// <summary>
        /// Unpacks a buffer in the OnRead layout, reading fields in the same order. Each network
        /// point takes MirevelNetworkPoint.TOTAL_SIZE bytes. The method always returns true.
        /// </summary>
        protected override bool OnWrite(byte[] buffer)
        {
            ByteList lst = new ByteList(buffer);

            Version = lst.GetByte8();           // 1

            Access = lst.GetByte8();            // 2

            HungEof = lst.GetByte8();           // 3

            Sim2day = lst.GetByte8();           // 4

            WorkTyp = lst.GetByte8();           // 5

            FlagSimToolKit = lst.GetByte8();    // 6

            Antenna = lst.GetByte8();           // 7

            PPPAuth = lst.GetByte8();           // 8

            for (int i = 0; i < NETWORK_COUNT; i++)
            {
                Nets[i].Buffer = lst.GetBuffer(MirevelNetworkPoint.TOTAL_SIZE); // 9...136
            }

            BalanceNotifyType = lst.GetByte8();

            BalanceNotifyTime = lst.GetByte8();

            BalancePeriodReq = lst.GetByte8();

            // The stored byte is masked to bits 0-1, so 0x06 gives SimSelect = 2 and any higher
            // bits are dropped.
            byte bTmp = lst.GetByte8();
            SimSelect = (byte)(bTmp & 0x03);

            RegAcTPri = lst.GetByte8();

            // The reserved tail is kept exactly as read, so a later OnRead writes the same bytes
            // back.
            Reserved2 = lst.GetBuffer(RESERVED_SIZE);

            return true;
        }

        /// <summary>
        /// When the device type changes, only the SIM chip defaults are reapplied; every other
        /// field keeps its value.
        /// </summary>
        protected override void OnSetTypDevice(MirevelDeviceTyp typDevice)
        {
            SetSimChipDefaults();
        }

        /// <summary>
        /// Assigns the first network's USSD only for the one device type tested. For any other type
        /// nothing changes, so a USSD set earlier stays.
        /// </summary>
        private void SetSimChipDefaults()
        {
            // Mirag DT_03: USSD первой сети по умолчанию
            if (TypDevice == MirevelDeviceTyp.Mirag_DT_03)
            {
                Nets[0].Ussd = "*146*099#";
            }
        }

        /// <summary>
        /// In most branches a feature counts as unsupported only when IsVerKnown is true and
        /// IsVerBelow reports the version below the given triple; an unknown version counts as
        /// supported. Any type not listed falls to the final branch, where both flags are false.
        /// </summary>
        protected override void OnSetVerDevice()
        {
            if (TypDevice == MirevelDeviceTyp.STEMAX_MX810)
            {
                // Example: if the version is known and IsVerBelow(1, 8, 1) is true, self number
                // support is off; with an unknown version it stays on. RegAcTPri is off for this
                // type at any version.
                if (IsVerKnown() && IsVerBelow(1, 8, 1)) IsSelfNumberSupported = false;
                else IsSelfNumberSupported = true;
                IsRegAcTPriSupported = false;
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_MX820)
            {
                if (IsVerKnown() && IsVerBelow(1, 5, 1)) IsSelfNumberSupported = false;
                else IsSelfNumberSupported = true;
                IsRegAcTPriSupported = false;
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_MX840)
            {
                // This is the only branch where both flags depend on the version, each with its
                // own threshold triple.
                if (IsVerKnown() && IsVerBelow(0, 0, 4)) IsSelfNumberSupported = false;
                else IsSelfNumberSupported = true;
                if (IsVerKnown() && IsVerBelow(1, 3, 3)) IsRegAcTPriSupported = false;
                else IsRegAcTPriSupported = true;
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_SX410)
            {
                if (IsVerKnown() && IsVerBelow(1, 11, 1)) IsSelfNumberSupported = false;
                else IsSelfNumberSupported = true;
                IsRegAcTPriSupported = false;
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_SX510)
            {
                // Only the self number flag is set here. IsRegAcTPriSupported keeps whatever value
                // it had before this call.
                IsSelfNumberSupported = true;
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_SX810)
            {
                if (IsVerKnown() && IsVerBelow(1, 8, 1)) IsSelfNumberSupported = false;
                else IsSelfNumberSupported = true;
                IsRegAcTPriSupported = false;
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_SX812)
            {
                IsSelfNumberSupported = true;
                IsRegAcTPriSupported = false;
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_SX820)
            {
                if (IsVerKnown() && IsVerBelow(1, 6, 1)) IsSelfNumberSupported = false;
                else IsSelfNumberSupported = true;
                IsRegAcTPriSupported = false;
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_RX410)
            {
                if (IsVerKnown() && IsVerBelow(1, 1, 1)) IsSelfNumberSupported = false;
                else IsSelfNumberSupported = true;
                IsRegAcTPriSupported = false;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_M8_04)
            {
                if (IsVerKnown() && IsVerBelow(1, 2, 1)) IsSelfNumberSupported = false;
                else IsSelfNumberSupported = true;
                IsRegAcTPriSupported = false;
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_TX440)
            {
                IsSelfNumberSupported = true;
                // RegAcTPri support needs a version that is not known to be below the threshold
                // and also VerProcRev equal to 0. An unknown version with a nonzero VerProcRev
                // therefore still gives false.
                if (IsVerKnown() && IsVerBelow(1, 1, 1)) IsRegAcTPriSupported = false;
                else if (VerProcRev == 0) IsRegAcTPriSupported = true;
                else IsRegAcTPriSupported = false;
            }
            else
            {
                // Any unlisted type supports neither feature, which differs from the constructor
                // defaults of true.
                IsSelfNumberSupported = false;
                IsRegAcTPriSupported = false;
            }
        }
    }
}
