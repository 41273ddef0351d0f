/*
 * Decodes Talralia diagnostic packets from the device. MirevelDiagBlockTalralia reads a count byte
 * and then 32 fixed 16-byte records, passing each slice to a preallocated
 * MirevelDiagTalraliaDevice. That class splits the slice into addresses, radio quality, time, a
 * status byte and zone settings, and can pack them back in the same layout. The status byte is
 * wrapped by MirevelDiagTalraliaState, whose eight boolean properties each map to one bit of
 * Value. The block has no outgoing form, and its partial-transfer methods split the 513-byte
 * payload into 176-byte parts.
 */
using System;

using System.Xml.Serialization;

namespace SolteRex
{
    // =============================================================================
    // Diag                    
    #region ----------  MirevelDiagTalraliaState [DiagBlockTalralia]
    /// <summary>
    /// определяет состояние датчисков, DEVICE_STATE_XXX Mirevel.MirevelDeviceDiagDevice.h
    /// </summary>
    public class MirevelDiagTalraliaState
    {
        /// <summary>
        /// Alarm is bit 0 and Change is bit 7. Each flag setter stores the byte returned by
        /// Conv.SetBit back into Value.
        /// </summary>
        private byte _value;
        public byte Value { get { return _value; } set { _value = value; } }

        /// <summary>
        /// Тревога (АЛАРМ)
        /// </summary>
        public bool Alarm { get { return Conv.GetBit(Value, 0); } set { Value = Conv.SetBit(Value, 0, value); } }

        /// <summary>
        /// На Охране
        /// </summary>
        public bool Guard { get { return Conv.GetBit(Value, 1); } set { Value = Conv.SetBit(Value, 1, value); } }

        /// <summary>
        /// Неисправность 2 (Плохие контакты на линии 2 устройства) определяется по закорачиванию на линии 2.
        /// </summary>
        public bool Defect_2 { get { return Conv.GetBit(Value, 2); } set { Value = Conv.SetBit(Value, 2, value); } }

        /// <summary>
        /// Неисправность 1 (Низкое напряжения на цепи сигнализации устройства)
        /// </summary>
        public bool Defect_1 { get { return Conv.GetBit(Value, 3); } set { Value = Conv.SetBit(Value, 3, value); } }

        /// <summary>
        /// Разряд аккумулятора (Низкое напряжения на вторичном источнике питания устройства, передаётся от проявившего неисправность устройства)
        /// </summary>
        public bool DischargeSec { get { return Conv.GetBit(Value, 4); } set { Value = Conv.SetBit(Value, 4, value); } }

        /// <summary>
        /// Разряд аккумулятора (Низкое напряжения на первичном источнике питания устройства (220 вольт)) , если в устройстве 12 вольт и оно при этом питается от 220 - эта ошибка не генерируется
        /// </summary>
        public bool DischargePrim { get { return Conv.GetBit(Value, 5); } set { Value = Conv.SetBit(Value, 5, value); } }

        /// <summary>
        /// Сработка тампера или вскрытие (открыта крышка в следствии взлома, может реагировать на датчик движения и одного извещателя)
        /// </summary>
        public bool Sabotage { get { return Conv.GetBit(Value, 6); } set { Value = Conv.SetBit(Value, 6, value); } }

        /// <summary>
        /// Необходимо перезапросить объект, so Anew read DiagBlockTalralia
        /// </summary>
        public bool Change { get { return Conv.GetBit(Value, 7); } set { Value = Conv.SetBit(Value, 7, value); } }        
    }

    // ------------------------------------------------------
    // * [DiagBlockTalralia]
    /// <summary>
    /// описание структуры данных в файле talralia.c
    /// </summary>
    public class MirevelDiagTalraliaDevice
    {
        // ============================================================================
        // CONST
        public const int TOTAL_SIZE = 16;

        // ============================================================================
        // State

        private byte _adrPhy;
        private byte _adrLog;
        private sbyte _rssi;
        private byte _lqi;

        private ushort _time;
        private MirevelDiagTalraliaState _extState;

        // ChipShleifa
        private DiagShlZone _fixedZone;
        private DiagShlState _state;
        private DiagShlMode _mode;
        private ushort _hAuto;
        private ushort _hRestore;
        private ushort _hPause;

        // === CWork ==========================================================================
        /// <summary>
        /// Конструктор
        /// </summary>
        public MirevelDiagTalraliaDevice()
        {
            // ExtState is created here because Write assigns its Value instead of replacing the
            // object.
            _extState = new MirevelDiagTalraliaState();
        }

        // === Binding        
        public byte AdrPhy { get { return _adrPhy; } set { _adrPhy = value; } }
        public byte AdrLog { get { return _adrLog; } set { _adrLog = value; } }
        public sbyte Rssi { get { return _rssi; } set { _rssi = value; } }
        public byte Lqi { get { return _lqi; } set { _lqi = value; } }        
        public ushort Time { get { return _time; } set { _time = value; } }

        public MirevelDiagTalraliaState ExtState { get { return _extState; } set { _extState = value; } }
        public DiagShlZone FixedZone { get { return _fixedZone; } set { _fixedZone = value; } }
        public DiagShlState State { get { return _state; } set { _state = value; } }
        public DiagShlMode Mode { get { return _mode; } set { _mode = value; } }
        /// <summary>
        /// hAuto, hRestore and hPause each take 2 little-endian bytes at the end of the record.
        /// </summary>
        public ushort hAuto { get { return _hAuto; } set { _hAuto = value; } }
        public ushort hRestore { get { return _hRestore; } set { _hRestore = value; } }
        public ushort hPause { get { return _hPause; } set { _hPause = value; } }

        // ----------------------------------------------------------------------------
        // IReadWrite
        public byte[] Buffer { get { return Read(); } set { Write(value); } }
        /// <summary>
        /// Packs 16 bytes: four single bytes, a 2-byte little-endian Time, the state byte, three
        /// enum bytes and three 2-byte timers, 4 + 2 + 4 + 6 = 16, matching TOTAL_SIZE.
        /// </summary>
        private byte[] Read()
        {
            ByteList buffer = new ByteList();
            buffer.AddByte8(AdrPhy);
            buffer.AddByte8(AdrLog);
            // Rssi is signed. The byte cast keeps its bits, so -60 goes out as 196, and the sbyte
            // cast in Write turns 196 back into -60.
            buffer.AddByte8((byte)Rssi);
            buffer.AddByte8(Lqi);
            buffer.AddByte16(Time, Endianess.Little);

            buffer.AddByte8(ExtState.Value);
            buffer.AddByte8((byte)FixedZone);
            buffer.AddByte8((byte)State);
            buffer.AddByte8((byte)Mode);
            buffer.AddByte16(hAuto, Endianess.Little);
            buffer.AddByte16(hRestore, Endianess.Little);
            buffer.AddByte16(hPause, Endianess.Little);            

            return buffer.Buffer;
        }

        /// <summary>
        /// Reads the fields in exactly the order Read writes them, so a buffer from Read decodes to
        /// the same values.
        /// </summary>
        private void Write(byte[] buffer)
        {
            ByteList bufferByteList = new ByteList(buffer);

            AdrPhy = bufferByteList.GetByte8();
            AdrLog = bufferByteList.GetByte8();
            Rssi = (sbyte)bufferByteList.GetByte8();
            Lqi = bufferByteList.GetByte8();
            Time = bufferByteList.GetByte16(Endianess.Little);

            ExtState.Value = bufferByteList.GetByte8();
            FixedZone = (DiagShlZone)bufferByteList.GetByte8();
            State = (DiagShlState)bufferByteList.GetByte8();
            Mode = (DiagShlMode)bufferByteList.GetByte8();
            hAuto = bufferByteList.GetByte16(Endianess.Little);
            hRestore = bufferByteList.GetByte16(Endianess.Little);
            hPause = bufferByteList.GetByte16(Endianess.Little);
        }
    }
    #endregion

    // ----------------------------------------------------------------------------
    #region ----------  MirevelDiagBlockTalralia [MIREVEL_DIAG_PACK_HEADER_TYPE_TALRALIA]
    public class MirevelDiagBlockTalralia : MirevelDiagBlockBase
    {
        // ============================================================================
        // State

        private byte _count;
        public byte Count { get { return _count; } set { _count = value; } }

        private MirevelDiagTalraliaDevice[] _devs;
        public MirevelDiagTalraliaDevice[] Devs { get { return _devs; } set { _devs = value; } }

        // === CWork ==========================================================================
        public MirevelDiagBlockTalralia()
            :base(MirevelDiagBlockTyp.Talralia)
        {            
            // All 32 records exist from construction. Write decodes all 32 every time and does not
            // use Count to limit the loop.
            _devs = new MirevelDiagTalraliaDevice[32];
            for (int i = 0; i < 32; i++)
                _devs[i] = new MirevelDiagTalraliaDevice();
        }

        // // ---------------------------------------------------------------------------
        // IReadWrite
        protected override byte[] Read() { return null; }

        /// <summary>
        /// Read returns null, so the block is decode-only, and Write reports success every time.
        /// </summary>
        protected override bool Write(byte[] buffer)
        {
            // Incoming packet from the original STM
            ByteList bufferByteList = new ByteList(buffer);
            // Count arrives first, ahead of the records, so record k starts at byte 1 + 16k; for
            // example, the last record (k = 31) starts at byte 497.
            Count = bufferByteList.GetByte8();
            for (int i = 0; i < 32; i++)
                Devs[i].Buffer = bufferByteList.GetBuffer(MirevelDiagTalraliaDevice.TOTAL_SIZE);
            return true;
        }

        #region ----> IUartPartialReadWrite <----
        /// <summary>
        /// Ceiling division of the payload by the part size: 16 × 32 + 1 = 513 bytes over 176-byte
        /// parts gives 2 with remainder 161, so 3 parts.
        /// </summary>
        public override int DiagGetPartialParts()
        {
            // прибавка [1Б Count], 16B*32
            int n = MirevelDiagTalraliaDevice.TOTAL_SIZE * 32 + 1;
            int t = n / DiagGetPartialSize();
            int r = n % DiagGetPartialSize() > 0 ? 1 : 0;
            return t + r;
        }

        // В одном пакете
        public override int DiagGetPartialSize()
        {            
            // One part carries the size of 11 device records, 16 × 11 = 176 bytes. Because of the
            // leading count byte, part boundaries do not fall on record boundaries.
            return MirevelDiagTalraliaDevice.TOTAL_SIZE * 11;
        }
        #endregion
    }
    #endregion
}
