/*
 * Maps a fixed 128-byte image header to typed fields and back. FromBuffer keeps a copy of the
 * first 128 bytes in Buffer and decodes the fields from the start of the given array with a
 * running offset. ToBuffer encodes the current fields into a new zero-filled 128-byte array and
 * makes that the new Buffer. All multi-byte fields are little-endian, and together the fields fill
 * the first 26 bytes. Setting a property does not touch Buffer, so ToBuffer must be called after
 * changes and before Buffer is read.
 */
using System;

namespace SolteRex
{
    public class HeaderSbin
    {
        /// <summary>
        /// Header size in bytes. The encoded fields take offsets 0 to 25, and ToBuffer leaves every
        /// byte after them zero.
        /// </summary>
        public const int LENGTH = 128;

        #region Переменные
        byte _typ;
        byte _v1 = 0;
        byte _v2 = 0;
        byte _v3 = 0;
        byte _keyIndex;
        byte _vBase = 0;
        UInt16 _key = 0;
        UInt16 _flashCrc = 0;
        UInt16 _eepromCrc = 0;
        UInt32 _softSize = 0;
        /// <summary>
        /// Kept in TimePacked's 32-bit packed form, and TimeCreate converts to and from DateTime on
        /// every access.
        /// </summary>
        UInt32 _timeCreate = 0;
        /// <summary>
        /// Filled only by FromBuffer. ToBuffer writes zero at this slot and at the following
        /// address, so these two values are not carried into a rebuilt buffer.
        /// </summary>
        byte _typAddr = 0;
        UInt32 _addr;
        byte _bootRev = 0;

        /// <summary>
        /// Null until FromBuffer or ToBuffer has run.
        /// </summary>
        byte[] _buffer;
        #endregion

        #region Свойства
        public MirevelDeviceTyp Typ
        {
            get { return (MirevelDeviceTyp)_typ; }
            set { _typ = (byte)value; }
        }

        public byte V1
        {
            get { return _v1; }
            set { _v1 = value; }
        }

        public byte V2
        {
            get { return _v2; }
            set { _v2 = value; }
        }

        public byte V3
        {
            get { return _v3; }
            set { _v3 = value; }
        }

        public byte VBase
        {
            get { return _vBase; }
            set { _vBase = value; }
        }

        public String Version
        {
            get 
            {
                // The last three arguments are passed as zero, so only the three version bytes and
                // the base byte feed the string.
                MirevelDeviceVersion version = new MirevelDeviceVersion(_v1, _v2, _v3, _vBase, 0, 0, 0);
                return version.ToString(); 
            }
        }

        public byte KeyIndex
        {
            get { return _keyIndex; }
            set { _keyIndex = value; }
        }

        public UInt16 Key
        {
            get { return _key; }
            set { _key = value; }
        }

        public UInt16 FlashCrc
        {
            get { return _flashCrc; }
            set { _flashCrc = value; }
        }

        public UInt16 EepromCrc
        {
            get { return _eepromCrc; }
            set { _eepromCrc = value; }
        }

        public Int32 SoftSize
        {
            get { return (int)_softSize; }
            set { _softSize = (uint)value; }
        }

        public DateTime TimeCreate
        {
            get { return TimePacked.ToDateTime(_timeCreate); }
            
            set 
            {
                TimePacked timePacked = TimePacked.FromDateTime(value);
                _timeCreate = timePacked.Data32;
            }
        }

        public byte BootRev
        {
            get { return _bootRev; }
            set { _bootRev = value; }
        }

        public byte[] Buffer
        {
            get { return _buffer; }
        }
        #endregion

        public void FromBuffer(byte[] buffer)
        {
            // Only this clone is stored. The fields below are read from the caller's array, at
            // offsets 0 to 25.
            _buffer = Mem.Clone(buffer, 0, HeaderSbin.LENGTH);

            int i = 0;
            _typ = Mem.PopByte8(buffer, ref i);
            _v1 = Mem.PopByte8(buffer, ref i);
            _v2 = Mem.PopByte8(buffer, ref i);
            _v3 = Mem.PopByte8(buffer, ref i);
            _keyIndex = Mem.PopByte8(buffer, ref i);
            _vBase = Mem.PopByte8(buffer, ref i);
            _key = Mem.PopByte16(buffer, ref i, Endianess.Little);
            _flashCrc = Mem.PopByte16(buffer, ref i, Endianess.Little);
            _eepromCrc = Mem.PopByte16(buffer, ref i, Endianess.Little);
            _softSize = Mem.PopByte32(buffer, ref i, Endianess.Little);
            _timeCreate = Mem.PopByte32(buffer, ref i, Endianess.Little);
            _typAddr = Mem.PopByte8(buffer, ref i);
            _addr = Mem.PopByte32(buffer, ref i, Endianess.Little);
            _bootRev = Mem.PopByte8(buffer, ref i);
        }

        public void ToBuffer()
        {
            // A fresh zero-filled array, so every byte after offset 25 is zero in the result.
            byte[] buffer = Mem.Set(HeaderSbin.LENGTH, 0);
            int i = 0;

            Mem.PushByte8(buffer, ref i, _typ);
            Mem.PushByte8(buffer, ref i, _v1);
            Mem.PushByte8(buffer, ref i, _v2);
            Mem.PushByte8(buffer, ref i, _v3);
            Mem.PushByte8(buffer, ref i, _keyIndex);
            Mem.PushByte8(buffer, ref i, _vBase);

            Mem.PushByte16(buffer, ref i, _key, Endianess.Little);
            Mem.PushByte16(buffer, ref i, _flashCrc, Endianess.Little);
            Mem.PushByte16(buffer, ref i, _eepromCrc, Endianess.Little);
            Mem.PushByte32(buffer, ref i, _softSize, Endianess.Little);
            Mem.PushByte32(buffer, ref i, _timeCreate, Endianess.Little);

            byte AddrType = 0;
            Mem.PushByte8(buffer, ref i, AddrType);
            uint Addr = 0;
            Mem.PushByte32(buffer, ref i, Addr, Endianess.Little);

            Mem.PushByte8(buffer, ref i, _bootRev);

            _buffer = buffer;
        }
    }
}
