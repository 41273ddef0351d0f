/*
 * Holds one packet as seven int header fields and a payload, and ToBytes lays them out in
 * declaration order followed by _pData. Each header field becomes four bytes through
 * BitConverter.GetBytes in the host's byte order, so the header is 28 bytes and an empty payload
 * gives a 28-byte result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using SolteRex.Device.MgsConfig;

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

        /// <summary>
        /// ToBytes never writes this field; only _pData follows the header.
        /// </summary>
        public byte[] _pDataPartiallyDecrypted = new byte[0];

        public MjgsPacket()
        {
        }

        //===============================================================================
        public byte[] ToBytes()
        {
            List<byte> data = new List<byte>();

            data.AddRange(BitConverter.GetBytes(_packetSignature));
            data.AddRange(BitConverter.GetBytes(_packetType));
            data.AddRange(BitConverter.GetBytes(_totalDataSize));
            data.AddRange(BitConverter.GetBytes(_dataSize));
            data.AddRange(BitConverter.GetBytes(_info));
            data.AddRange(BitConverter.GetBytes(_count));
            data.AddRange(BitConverter.GetBytes(_number));
          
            data.AddRange(_pData);
            
            return data.ToArray();
        }
    }
}
