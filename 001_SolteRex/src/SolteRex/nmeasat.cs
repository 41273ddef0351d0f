using System;

namespace SolteRex
{
    /// <summary>
    /// Satellite record of TOTAL_SIZE bytes: PRN (1), angle (2, little-endian), azimuth (1), noise
    /// (1).
    /// </summary>
    public class NmeaSat
    {
        #region ----> СWork  <----
        /// <summary>
        /// Must stay equal to the field bytes written by Read: 1 + 2 + 1 + 1 = 5.
        /// </summary>
        public const int TOTAL_SIZE = 5;
        // ============================================================================
        // State

        private byte _prn;
        /// <summary>
        /// PRN номер спутника, с номером 0-ой ошибки, к примеру 32+0, значит этот спутник вычислен глонасом
        /// </summary>
        public byte Prn { get { return _prn; } set { _prn = value; } }

        private ushort _angle;
        public ushort Angle { get { return _angle; } set { _angle = value; } }

        private byte _azimuth;
        /// <summary>
        /// Если присутствует 0 или 4-я ошибки, значит спутник не видим и его не следует отображать, даже  с этим Azimuth
        /// </summary>
        public byte Azimuth { get { return _azimuth; } set { _azimuth = value; } }

        // по 10 после запятой, от 0.00 до 20.00, 255 - это 0.000
        private byte _noize;
        public byte Noize { get { return _noize; } set { _noize = value; } }

        // ----------------------------------------------------------------------------
        public byte[] Buffer { get { return Read(); } set { Write(value); } }

        /// <summary>
        /// Конструктор
        /// </summary>
        public NmeaSat()
        { 
        }
        
        // ----------------------------------------------------------------------------
        private byte[] Read()
        {
            // Field order here is the wire order and must match Write exactly.
            ByteList buffer = new ByteList();
            buffer.AddByte8(Prn);
            buffer.AddByte16(Angle, Endianess.Little);
            buffer.AddByte8(Azimuth);
            buffer.AddByte8(Noize);            
            return buffer.Buffer;
        }

        private void Write(Byte[] buffer)
        {
            // The buffer must hold at least TOTAL_SIZE bytes; fields are consumed in the same
            // order Read emits them.
            ByteList bufferByteList = new ByteList(buffer);
            Prn = bufferByteList.GetByte8();
            Angle = bufferByteList.GetByte16(Endianess.Little);
            Azimuth = bufferByteList.GetByte8();
            Noize = bufferByteList.GetByte8();
        }
        #endregion
    }
}
