/*
 * Asks the device to scan for Dallas ROM identifiers and exposes up to eight of them. The command
 * is fixed to address 0 and has no payload. The reply is read as eight consecutive 8-byte
 * identifiers.
 */
using System;

namespace SolteRex
{
    public class MsrvCmdSearchDs1820 : MsrvCommand
    {
        #region DO - Define

        const int DS1820_MAX_COUNT = 8;
        const int DS1820_ID_LEN = 8;

        #endregion DO - Define

        #region PV - Private variables

        private DallasRomId[] _dsId;

        #endregion PV - Private variables

        #region PP - Public properties

        public DallasRomId[] DsId { get { return _dsId; } }

        #endregion PP - Public properties

        #region MF - Methods

        #region MF - Constructors

        public MsrvCmdSearchDs1820() :
            base(0, MsrvCommandCode.MSRV_SEARCH_DS1820)
        {
            // All eight slots are created here, so every DsId entry is non-null even when no Ok
            // reply arrives.
            _dsId = new DallasRomId[DS1820_MAX_COUNT];
            for (int i = 0; i < DS1820_MAX_COUNT; i++)
                _dsId[i] = new DallasRomId();
        }

        #endregion MF - Constructors

        #region MF - Operation

        protected override byte[] OnFillSend()
        {
            return null;
        }

        protected override void OnFillAnswer(byte[] data)
        {
            ByteList lst = new ByteList(data);
            for (int i = 0; i < DS1820_MAX_COUNT; i++)
            {
                // Slot i takes reply bytes 8*i through 8*i+7, so a full reply is 64 bytes; for
                // example, slot 2 reads offsets 16 to 23.
                _dsId[i].Buffer = lst.GetBuffer(DS1820_ID_LEN);
            }
        }

        #endregion MF - Operation

        #endregion MF - Methods
    }
}
