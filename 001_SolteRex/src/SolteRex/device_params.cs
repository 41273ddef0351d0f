/*
 * Decodes external DS18 sensor diagnostics and packs or unpacks user relay settings.
 * MirevelDiagBlockExDs18 takes a packet holding two 32-bit counters followed by eight 16-byte
 * sensor records. It hands each slice to a preallocated MirevelDiagExDs18, which splits it into
 * ROM code, temperature, presence and reserved bytes. DeviceBlockRelay converts its three settings
 * to and from a 3-byte buffer through its Buffer property, and Factory sets all three to 255.
 */
using System;

namespace SolteRex
{
    #region ----------  MirevelDiagExDs18 and DiagBlockExDs18

    /// <summary>
    /// Емула [void run_uart_diag_ExDs18(...)]
    /// </summary>
    public class MirevelDiagExDs18
    {
        // ============================================================================
        // CONST
        public const int TOTAL_SIZE = 16;
        /// <summary>
        /// TOTAL_SIZE is the sum of the record layout read in Write: 8 ROM bytes, a 4-byte float,
        /// one presence byte and these 3 reserved bytes, 8 + 4 + 1 + 3 = 16.
        /// </summary>
        public const int RESERVED_SIZE = 3;

        // ============================================================================
        // State

        // Емула
        DallasRomId _rom;
        float _tmp;
        byte _present;
        byte[] _reserved;

        // Binding
        // === CWork ==========================================================================
        public MirevelDiagExDs18()
        {
            // Rom is created up front because Write fills its Buffer in place. Reserved is
            // preallocated, but Write replaces it with the array it reads.
            _rom = new DallasRomId();
            _reserved = new byte[RESERVED_SIZE];
        }        

        // ----------------------------------------------------------------------------
        public DallasRomId Rom
        {
            get { return _rom; }
            set { _rom = value; }
        }

        public float Tmp
        {
            get { return _tmp; }
            set { _tmp = value; }
        }

        public byte Present
        {
            get { return _present; }
            set { _present = value; }
        }

        public byte[] Reserved
        {
            get { return _reserved; }
            set { _reserved = value; }
        }

        // ----------------------------------------------------------------------------
        public byte[] Buffer { get { return Read(); } set { Write(value); } }
        /// <summary>
        /// Read returns null, so getting Buffer yields no data and the record is decode-only.
        /// </summary>
        private byte[] Read()
        {
            return null;
        }

        private void Write(byte[] buffer)
        {
            ByteList bufferByteList = new ByteList(buffer);
            Rom.Buffer = bufferByteList.GetBuffer(8);
            Tmp = bufferByteList.GetFloat();
            Present = bufferByteList.GetByte8();
            Reserved = bufferByteList.GetBuffer(RESERVED_SIZE);
        }
    }

    /// <summary>
    /// Емула
    /// </summary>
    public class MirevelDiagBlockExDs18 : MirevelDiagBlockBase
    {
        // ============================================================================
        // CONST
        private const int EX_DS18_MAX_COUNT = 8;

        // ============================================================================
        // State

        uint _indexEx;
        uint _stepEx;
        MirevelDiagExDs18[] _items;

        // === CWork ==========================================================================
        public MirevelDiagBlockExDs18()
            :base(MirevelDiagBlockTyp.ExDs18)
        {            
            // All eight slots are filled at construction, and Write decodes all eight records
            // whatever the counters say, so a full packet is 4 + 4 + 8 × 16 = 136 bytes.
            _items = new MirevelDiagExDs18[EX_DS18_MAX_COUNT];
            for (int i = 0; i < EX_DS18_MAX_COUNT; i++)
                _items[i] = new MirevelDiagExDs18();
        }
        

        // === Binding        
        public uint IndexEx { get { return _indexEx; } set { _indexEx = value; } }

        public uint StepEx { get { return _stepEx; } set { _stepEx = value; } }

        public MirevelDiagExDs18[] Items { get { return _items; } set { _items = value; } }
        

        // ---------------------------------------------------------------------------
        protected override byte[] Read() { return null; }

        /// <summary>
        /// Each record gets TOTAL_SIZE bytes sliced off in order after the two counters, so record
        /// k starts at byte 8 + 16k. For example, the third record (k = 2) starts at byte 40.
        /// </summary>
        protected override bool Write(byte[] buffer)
        {
            ByteList bufferByteList = new ByteList(buffer);
            IndexEx = bufferByteList.GetByte32(Endianess.Little);
            StepEx = bufferByteList.GetByte32(Endianess.Little);
            for (int i = 0; i < EX_DS18_MAX_COUNT; i++)
                _items[i].Buffer = bufferByteList.GetBuffer(MirevelDiagExDs18.TOTAL_SIZE);
            return true;
        }
    }
    #endregion

    // ============================================================================
    // Доп.параметры устройства (рассмотрены не все)
    #region ----------  DeviceBlockRelay => DeviceBlockBaseTyp.UserRelay
    public class DeviceBlockRelay
    {
        // ============================================================================
        // CONST
        public const int TOTAL_SIZE = 3;

        // ============================================================================
        // State

        // --------------
        // Binding
        private int _global;
        private int _adr;
        private int _local;

        // === CWork ==========================================================================
        public DeviceBlockRelay()
        {
        }

        #region ----> CWork <----
        /// <summary>
        /// Restores defaults by setting Global, Adr and Local to 255, the largest value that fits
        /// the single byte each one occupies in Buffer.
        /// </summary>
        public void Factory()
        {
            Global = 255;
            Adr = 255;
            Local = 255;
        }
        #endregion

        #region ----> Binding <----
        public int Global
        {
            get { return _global; }
            set { _global = value; }
        }

        public int Adr
        {
            get { return _adr; }
            set { _adr = value; }
        }

        public int Local
        {
            get { return _local; }
            set { _local = value; }
        }
        #endregion

        // =========================================================================
        #region ----> IReadWrite <----
        [System.Xml.Serialization.XmlIgnore]
        public byte[] Buffer { get { return Read(); } set { Write(value); } }
        /// <summary>
        /// Packs Global, Adr and Local as one byte each in that order, giving TOTAL_SIZE bytes. The
        /// byte casts keep only the low 8 bits, so an int of 256 would be written as 0.
        /// </summary>
        private byte[] Read()
        {
            ByteList buffer = new ByteList();
            buffer.AddByte8((byte)Global);
            buffer.AddByte8((byte)Adr);
            buffer.AddByte8((byte)Local);
            return buffer.Buffer;
        }

        /// <summary>
        /// Reads the three bytes back in the same order Read writes them, so a buffer produced by
        /// Read restores identical values for anything from 0 to 255.
        /// </summary>
        private void Write(byte[] buffer)
        {
            ByteList bufferByteList = new ByteList(buffer);
            Global = bufferByteList.GetByte8();
            Adr = bufferByteList.GetByte8();
            Local = bufferByteList.GetByte8();
        }
        #endregion
    }
    #endregion
}
