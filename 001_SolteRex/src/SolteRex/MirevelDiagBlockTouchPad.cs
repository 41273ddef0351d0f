/*
 * Holds a touch-pad test diagnostic packet. Write unpacks a read flag byte followed by the 8-byte
 * key ROM code into FRead and KeyCode, and Read returns null, so nothing is sent back.
 */
using System;

namespace SolteRex
{
    /// <summary>
    /// TestTouchPad - 2018
    /// </summary>
    public class MirevelDiagBlockTouchPad : MirevelDiagBlockBase
    {
        // ============================================================================
        // State

        private byte _fRead;
        public byte FRead { get { return _fRead; } set { _fRead = value; } }

        private DallasRomId _keyCode;
        public DallasRomId KeyCode { get { return _keyCode; } set { _keyCode = value; } }

        // === CWork ==========================================================================
        public MirevelDiagBlockTouchPad()
            :base(MirevelDiagBlockTyp.TestTouchPad)
        {
            FRead = 0;
            // KeyCode is created here because Write assigns into its Buffer rather than replacing
            // the object, so it must exist before the first packet arrives.
            KeyCode = new DallasRomId();
        }


        // // ---------------------------------------------------------------------------
        // IReadWrite
        protected override byte[] Read() { return null; }

        protected override bool Write(byte[] buffer)
        {
            // Incoming packet from the original STM
            ByteList bufferByteList = new ByteList(buffer);
            this.FRead = bufferByteList.GetByte8();
            KeyCode.Buffer = bufferByteList.GetBuffer(8);
            return true;
        }
    }
}
