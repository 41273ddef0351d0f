/*
 * Starts or continues a Talralia radio sensor search and keeps the sensor block the device
 * reports. The request is the start or continue opcode, then a serialized sensor block carrying
 * physical address, logical address and link time, then one trailing byte from the constant named
 * as the search's maximum time in seconds. The first 16 reply bytes become TalraliaFound.
 */
using System;

namespace SolteRex
{
    public class MsrvCmdSearchTalralia : MsrvCommand
    {
        #region DO - Define

        const byte SEARCH_SENSOR_START = 2;
        const byte SEARCH_SENSOR_CONTINUE = 3;
        const byte REALTA_SENSOR_SEARCH_MAX_TIME_SECONDS = 13;

        #endregion DO - Define
        
        #region PV - Private variables

        private DeviceBlockTalraliaSensor _talraliaFound;
        
        private byte _addrPhy;
        private byte _addrLog;
        private UInt16 _timeLink;
        private bool _startSearch;

        #endregion PV - Private variables

        #region PP - Public properties

        public DeviceBlockTalraliaSensor TalraliaFound { get { return _talraliaFound; } }

        #endregion PP - Public properties

        #region MF - Methods

        #region MF - Constructors

        public MsrvCmdSearchTalralia(int addr, byte addrPhy, byte addrLog, UInt16 timeLink, bool startSearch) :
            base(addr, MsrvCommandCode.MSRV_MANAGE_RSENSORS)
        {
            _addrPhy = addrPhy;
            _addrLog = addrLog;
            _timeLink = timeLink;
            _startSearch = startSearch;
            // Created here so TalraliaFound is never null, even when no Ok reply is parsed.
            _talraliaFound = new DeviceBlockTalraliaSensor();
        }

        #endregion MF - Constructors

        #region MF - Operation

        protected override byte[] OnFillSend()
        {
            ByteList lst = new ByteList();
            // startSearch true sends opcode 2 for the first request; false sends 3 for follow-up
            // requests of the same search.
            if (_startSearch)
                lst.AddByte8(SEARCH_SENSOR_START);
            else
                lst.AddByte8(SEARCH_SENSOR_CONTINUE);

            DeviceBlockTalraliaSensor r = new DeviceBlockTalraliaSensor();
            r.AdrPhy = _addrPhy;
            r.AdrLog = _addrLog;
            r.TimeLinkSens = _timeLink;
            lst.AddBuffer(r.Buffer);

            // Appended after the sensor block, so the request is the opcode byte, the block bytes,
            // then 13.
            lst.AddByte8(REALTA_SENSOR_SEARCH_MAX_TIME_SECONDS);
            return lst.Buffer;
        }

        protected override void OnFillAnswer(byte[] data)
        {
            ByteList lst = new ByteList(data);
            // 16 bytes are read here, twice the 8 that the Pyronix search takes from its reply.
            _talraliaFound.Buffer = lst.GetBuffer(16);
        }

        #endregion MF - Operation

        #endregion MF - Methods
    }
}
