/*
 * Asks the device at address 0 to open one of its interfaces with the given serial settings. The
 * settings are packed into a fixed 11-byte body, and nothing is read from the answer.
 */
using System;

namespace SolteRex
{
    public class MsrvCmdInterfaceOpen : MsrvCommand
    {
        MirevelInterfaceType _iFace;
        byte _interfaceId;
        byte _dataBits;
        MirevelSerialParity _parity;
        MirevelSerialStopbits _stopBits;
        UInt32 _speed;
        UInt16 _ifaceTimeout;

        public MsrvCmdInterfaceOpen(MirevelInterfaceType iFace, byte interfaceId, byte dataBits, MirevelSerialParity parity, MirevelSerialStopbits stopBits, UInt32 speed, UInt16 ifaceTimeout)
            : base(0, MsrvCommandCode.MSRV_INTERFACE_OPEN)
        {
            _iFace = iFace;
            _interfaceId = interfaceId;
            _dataBits = dataBits;
            _parity = parity;
            _stopBits = stopBits;
            _speed = speed;
            _ifaceTimeout = ifaceTimeout;
        }

        protected override byte[] OnFillSend()
        {
            // Bytes 0 to 4 hold the interface type, id, data bits, parity and stop bits, one byte
            // each. Bytes 5 to 8 hold the speed and bytes 9 to 10 the timeout, both little-endian,
            // giving 5 + 4 + 2 = 11.
            byte[] data= new byte[11];
            Mem.PutByte8(data, 0, (byte)_iFace);
            Mem.PutByte8(data, 1, _interfaceId);
            Mem.PutByte8(data, 2, _dataBits);
            Mem.PutByte8(data, 3, (byte)_parity);
            Mem.PutByte8(data, 4, (byte)_stopBits);
            Mem.PutByte32(data, 5,  _speed, Endianess.Little);
            Mem.PutByte16(data, 9,  _ifaceTimeout, Endianess.Little);
            return data;
        }

        protected override void OnFillAnswer(byte[] data)
        {
        }
    }
}
