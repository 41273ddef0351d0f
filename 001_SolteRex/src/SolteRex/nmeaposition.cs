using System;

namespace SolteRex
{
    /// <summary>
    /// Position coordinate record: a 4-byte little-endian X value followed by one info byte.
    /// </summary>
    public class NmeaPosition
    {
        #region ----> CWork <----
        /// <summary>
        /// 4 bytes of X plus 1 byte of Info gives 5.
        /// </summary>
        public const int TOTAL_SIZE = 5;
        // ============================================================================
        // State

        private uint _x;
        /// <summary>
        /// Количество в миллионных долях градусов. То есть 55527670 = 55.527670 градусов. Делить нужно на 1000000.
        /// </summary>
        public uint X { get { return _x; } set { _x = value; } }

        private byte _info;
        /// <summary>
        /// Биты указывают, для первых семи в каких долях градуса нужно делить X. Если бит выставлен в "0", значит градусы, если в "1" - то миллионные доли градуса.
        /// Последний старший бит (8-ой), указывает, от 0° (бит="0") до 100° (бит="1") нужно это значение сдвинуть на +80°. Так-то X, может принимать от -80° до +90,
        /// 100 лишь вместо 90°, ибо 8 бит
        /// </summary>
        public byte Info { get { return _info; } set { _info = value; } }

        // ----------------------------------------------------------------------------
        public byte[] Buffer { get { return Read(); } set { Write(value); } }

        /// <summary>
        /// Конструктор
        /// </summary>
        public NmeaPosition()
        { 
        }

        // ----------------------------------------------------------------------------
        private byte[] Read()
        {
            // X is written before Info; Write reads them back in the same order.
            ByteList buffer = new ByteList();
            buffer.AddByte32(X, Endianess.Little);
            buffer.AddByte8(Info);            
            return buffer.Buffer;
        }

        private void Write(Byte[] buffer)
        {
            ByteList bufferByteList = new ByteList(buffer);
            X = bufferByteList.GetByte32(Endianess.Little);
            Info = bufferByteList.GetByte8();            
        }
        #endregion
    }

    // ---------------------------------
    // Аналог <<rtcData.h>>
    public class Nmea
    {
        #region ----> CWork <----
        /// <summary>
        /// Upper bound on satellites used in a fix.
        /// </summary>
        public const int PRN_CALC_MAX = 12; // However, only four satellites are required for normal operation
        /// <summary>
        /// Upper bound on satellites in view.
        /// </summary>
        public const int PRN_VIEW_MAX = 32;
        public const int PRN_MSG_MAX = 4;
        #endregion
    }
}
