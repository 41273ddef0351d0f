/*
 * Represents one 8-byte radio device record and converts it to and from bytes through the Buffer
 * property. The layout is a 1-byte address, a 4-byte little-endian serial, and then single bytes
 * for ping, LQI and RSSI, which adds up to TOTAL_SIZE. Reading Buffer builds a new array each
 * time, and assigning it overwrites every field.
 */
using SolteRex;
using System;

namespace SolteRex
{
    public class MirevelDiagRadioDevice
    {
        #region Constants

        /// <summary>
        /// 1 + 4 + 1 + 1 + 1 bytes, which matches the fields that Read writes and Write reads.
        /// </summary>
        public const int TOTAL_SIZE = 8;

        #endregion

        #region Private fileds

        byte _adr;
        uint _serial;
        byte _ping;
        byte _lqi;
        byte _rssi;

        #endregion

        #region Public properties

        public byte Adr { get { return _adr; } set { _adr = value; } }
        public uint Serial { get { return _serial; } set { _serial = value; } }
        public byte Ping { get { return _ping; } set { _ping = value; } }
        public byte Lqi { get { return _lqi; } set { _lqi = value; } }
        public byte Rssi { get { return _rssi; } set { _rssi = value; } }

        public byte[] Buffer { get { return Read(); } set { Write(value); } }

        #endregion

        #region Constructor / Destructor
        
        public MirevelDiagRadioDevice()
        {
        }

        #endregion

        #region Private functions

        private byte[] Read()
        {
            ByteList list = new ByteList();

            list.AddByte8(Adr);
            list.AddByte32(Serial, Endianess.Little);
            list.AddByte8(Ping);
            list.AddByte8(Lqi);
            list.AddByte8(Rssi);

            return (list.Buffer);
        }

        private void Write(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);

            Adr = list.GetByte8();
            // Little-endian, so the bytes 78 56 34 12 give Serial 0x12345678.
            Serial = list.GetByte32(Endianess.Little);
            Ping = list.GetByte8();
            Lqi = list.GetByte8();
            Rssi = list.GetByte8();
        }

        #endregion
    }
}
