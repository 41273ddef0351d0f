/*
 * Parses a radio diagnostic block: five header bytes for task, subtask, Tr and two addresses,
 * followed by a fixed table of 64 device records of 8 bytes each. The block's Write passes each
 * record a slice through its Buffer setter. Each record's Read and Write share one little-endian
 * layout, so its Buffer round-trips. All 64 records are created in the constructor and refilled in
 * place.
 */
using System;

namespace SolteRex
{
    public class MirevelDiagRadioDevice
    {
        /// <summary>
        /// Adr 1 + Serial 4 + Ping, Lqi and Rssi 1 each = 8 bytes.
        /// </summary>
        public const int TOTAL_SIZE = 8;  // 8 байт

        private byte _adr;
        public byte Adr
        {
            get { return _adr; }
            set { _adr = value; }
        }

        private UInt32 _serial;
        public UInt32 Serial
        {
            get { return _serial; }
            set { _serial = value; }
        }

        private byte _ping;
        public byte Ping
        {
            get { return _ping; }
            set { _ping = value; }
        }

        private byte _lqi;
        public byte Lqi
        {
            get { return _lqi; }
            set { _lqi = value; }
        }

        private byte _rssi;
        public byte Rssi
        {
            get { return _rssi; }
            set { _rssi = value; }
        }

        public byte[] Buffer
        {
            get { return Read(); }
            set { Write(value); }
        }

        public MirevelDiagRadioDevice()
        { }

        private byte[] Read()
        {
            ByteList outB = new ByteList();

            outB.AddByte8(Adr);
            // Serial goes out least significant byte first, matching Write, so serial 0x01020304
            // becomes bytes 04 03 02 01.
            outB.AddByte32(Serial, Endianess.Little);
            outB.AddByte8(Ping);
            outB.AddByte8(Lqi);
            outB.AddByte8(Rssi);

            return outB.Buffer;
        }

        private void Write(byte[] buffer)
        {
            ByteList inB = new ByteList(buffer);

            Adr = inB.GetByte8();
            Serial = inB.GetByte32(Endianess.Little);
            Ping = inB.GetByte8();
            Lqi = inB.GetByte8();
            Rssi = inB.GetByte8();
        }
    }

    public class MirevelDiagBlockRadio : MirevelDiagBlockBase
    {
        /// <summary>
        /// Sets both the number of records allocated and the number parsed on each Write.
        /// </summary>
        private const int DEVS_MAX_COUNT = 64;

        private DiagRadioTask _task;
        public DiagRadioTask Task
        {
            get { return _task; }
            set { _task = value; }
        }

        private byte _subtask;
        public byte Subtask
        {
            get { return _subtask; }
            set { _subtask = value; }
        }

        private byte _tr;
        public byte Tr
        {
            get { return _tr; }
            set { _tr = value; }
        }

        private byte _localAdr;
        public byte LocalAdr
        {
            get { return _localAdr; }
            set { _localAdr = value; }
        }

        private byte _nativeAdr;
        public byte NativeAdr
        {
            get { return _nativeAdr; }
            set { _nativeAdr = value; }
        }

        private MirevelDiagRadioDevice[] _devs;
        public MirevelDiagRadioDevice[] Devs
        {
            get { return _devs; }
            set { _devs = value; }
        }

        public MirevelDiagBlockRadio()
            : base(MirevelDiagBlockTyp.Radio)
        {
            // Write fills the slots in place, so each must exist before the first parse.
            _devs = new MirevelDiagRadioDevice[DEVS_MAX_COUNT];
            for (int i = 0; i < DEVS_MAX_COUNT; i++)
            {
                _devs[i] = new MirevelDiagRadioDevice();
            }
        }

        /// <summary>
        /// Returns null, so the block's fields are not packed back into a payload by this class.
        /// </summary>
        protected override byte[] Read()
        {
            byte[] buffer = null;
                        
            return buffer;
        }

        protected override bool Write(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);

            // The header is five bytes with Task cast unchecked, then all 64 slots are read with
            // no count field. The payload must therefore hold 5 + 64 × 8 = 517 bytes, and unused
            // slots are overwritten like used ones.
            Task = (DiagRadioTask)list.GetByte8();
            Subtask = list.GetByte8();
            Tr = list.GetByte8();
            LocalAdr = list.GetByte8();
            NativeAdr = list.GetByte8();
            for (int i = 0; i < DEVS_MAX_COUNT; i++)
            {
                Devs[i].Buffer = list.GetBuffer(MirevelDiagRadioDevice.TOTAL_SIZE);
            }

            bool ret = true;
            return ret;
        }
    }
}
