/*
 * Starts or continues a search for one sensor at a device address and keeps the reply in
 * LiviFound. The request holds the sub-operation code, a serialized DeviceBlockTalraliaSensor
 * filled from category, index and opKey, a fixed byte, and optionally a serial.
 */
using System;

namespace SolteRex
{
    public class MsrvCmdSearchLivi : MsrvCommand
    {
        const byte SEARCH_SENSOR_START = 2;
        const byte SEARCH_SENSOR_CONTINUE = 3;

        DeviceBlockLiviSensor _liviFound;
        byte _category;
        byte _index;
        UInt16 _opKey;
        bool _startSearch;
        uint _serial;
        public DeviceBlockLiviSensor LiviFound { get { return _liviFound; } }
       
        public MsrvCmdSearchLivi(int addr, byte category, byte index, UInt16 opKey, bool startSearch, uint serial) : base(addr, MsrvCommandCode.MSRV_MANAGE_RSENSORS)
        {
            _category = category;
            _index = index;
            _opKey = opKey;
            _startSearch = startSearch;
            _serial = serial;
            _liviFound = new DeviceBlockLiviSensor();
        }
        protected override byte[] OnFillSend()
        {

            ByteList buffer = new ByteList();

            if (_startSearch)
                buffer.AddByte8(SEARCH_SENSOR_START);
            else
                buffer.AddByte8(SEARCH_SENSOR_CONTINUE);

            // The block serves only to produce these bytes; it is built anew on each send and not
            // kept.
            DeviceBlockTalraliaSensor block = new DeviceBlockTalraliaSensor();
            block.AdrPhy = _category;
            block.AdrLog = _index;
            block.TimeLinkSens = _opKey;
            buffer.AddBuffer(block.Buffer);

            buffer.AddByte8(19);

            // A serial of 0 means none is sent, so the body is four bytes shorter.
            if (_serial != 0)
            {
                buffer.AddByte32(_serial, Endianess.Little);
            }

            return buffer.Buffer;
        }

        protected override void OnFillAnswer(byte[] data)
        {
            ByteList buffer = new ByteList(data);
            // Only the first 15 bytes of the answer are taken into LiviFound.
            _liviFound.Buffer = buffer.GetBuffer(15);
        }
    }
}
