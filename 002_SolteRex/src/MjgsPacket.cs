/*
 * Holds a packet header of seven integer fields plus a payload; ToBytes writes the seven fields as
 * 4-byte values in declaration order, followed by _pData.
 */
using System;
using System.Collections.Generic;
using System.Text;
namespace SolteRex
{
    public class MjgsPacket
    {
        public int _packetSignature;
        public int _packetType;
        public int _totalDataSize;
        public int _dataSize;
        public int _info;
        public int _count;
        public int _number;
        public byte[] _pData = new byte[0];
        public byte[] _pDataPartiallyDecrypted = new byte[0];
        public MjgsPacket() { }
        /// <summary>
        /// The header is 28 bytes in host byte order from BitConverter; _pDataPartiallyDecrypted is
        /// not part of the output.
        /// </summary>
        public byte[] ToBytes()
        {
            List<byte> lst = new List<byte>();
            lst.AddRange(BitConverter.GetBytes(_packetSignature));
            lst.AddRange(BitConverter.GetBytes(_packetType));
            lst.AddRange(BitConverter.GetBytes(_totalDataSize));
            lst.AddRange(BitConverter.GetBytes(_dataSize));
            lst.AddRange(BitConverter.GetBytes(_info));
            lst.AddRange(BitConverter.GetBytes(_count));
            lst.AddRange(BitConverter.GetBytes(_number));
            lst.AddRange(_pData);
            return lst.ToArray();
        }
    }
}
