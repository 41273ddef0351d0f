/*
 * Starts or continues a radio sensor search under the sensor-management command code and keeps the
 * block the device reports. The request is an opcode, 2 to start and 3 to continue, followed by a
 * serialized Talralia sensor block into which category, index and operator key are packed. The
 * first 8 reply bytes become PyronixFound.
 */
using System;

namespace SolteRex
{
    public class MsrvCmdSearchPyronix : MsrvCommand
    {
        #region DO - Define

        const byte SEARCH_SENSOR_START = 2;
        const byte SEARCH_SENSOR_CONTINUE = 3;

        #endregion DO - Define

        #region PV - Private variables

        private DeviceBlockPyronixSensor _pyronixFound;

        private byte _category;// категория 
        private byte _index;
        private UInt16 _opKey;// ключ оператора 
        private bool _startSearch;

        #endregion PV - Private variables

        #region PP - Public properties

        public DeviceBlockPyronixSensor PyronixFound { get { return _pyronixFound; } }

        #endregion PP - Public properties

        #region MF - Methods

        #region MF - Constructors

        public MsrvCmdSearchPyronix(int addr, byte category, byte index, UInt16 opKey, bool startSearch) :
            base(addr, MsrvCommandCode.MSRV_MANAGE_RSENSORS)
        {
            _category = category; _index = index; _opKey = opKey; _startSearch = startSearch;
            _pyronixFound = new DeviceBlockPyronixSensor();
        }

        #endregion MF - Constructors

        #region MF - Operation

        protected override byte[] OnFillSend()
        {
            ByteList lst = new ByteList();
            if (_startSearch)
                lst.AddByte8(SEARCH_SENSOR_START);
            else
                lst.AddByte8(SEARCH_SENSOR_CONTINUE);

            // The Talralia block is used only as a container here: category goes into the
            // physical-address field, index into the logical-address field and the operator key
            // into the link-time field.
            DeviceBlockTalraliaSensor r = new DeviceBlockTalraliaSensor();
            r.AdrPhy = _category;
            r.AdrLog = _index;
            r.TimeLinkSens = _opKey;
            lst.AddBuffer(r.Buffer);
            return lst.Buffer;
        }

        protected override void OnFillAnswer(byte[] data)
        {

            ByteList lst = new ByteList(data);
            // Only the first 8 bytes of the reply are taken, where the Talralia search reads 16.
            _pyronixFound.Buffer = lst.GetBuffer(8);
        }

        #endregion MF - Operation

        #endregion MF - Methods
    }
}
