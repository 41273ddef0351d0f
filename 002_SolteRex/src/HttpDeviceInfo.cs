/*
 * Plain data holders that ProtoHttp.Receive fills from each parsed packet: device type, serial and
 * version, and an action code and bank, with transfer result fields added by the derived class.
 */
using System;

namespace SolteRex
{
    public class HttpDeviceInfo
    {
        public int Type = 0;
        public int Serial = 0;
        public string Version = "";
    }

    public class HttpDeviceAction
    {
        public string Code;
        public string Bank;
    };


    public class HttpDeviceWFWAction : HttpDeviceAction
    {
        public int Result = 0;
        public int PacketNumber = 0;
        public int PacketSize = 0;

    }

}
