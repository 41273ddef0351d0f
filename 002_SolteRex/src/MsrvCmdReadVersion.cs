/*
 * Asks a device for its version. The request is a single byte naming the main read target. The
 * reply bytes go whole to the version object, which Version then exposes.
 */
using System;

namespace SolteRex
{
    public class MsrvCmdReadVersion : MsrvCommand
    {
        #region PV - Private variables

        private MirevelDeviceVersion _version;

        #endregion PV - Private variables

        #region PP - Public properties

        public MirevelDeviceVersion Version { get { return _version; } }

        #endregion PP - Public properties

        #region MF - Methods

        #region MF - Constructors

        public MsrvCmdReadVersion(int adr)
            : base(adr, MsrvCommandCode.MSRV_READ_DEVICE)
        {
            // Created up front so Version is never null, even before a reply is parsed or when the
            // result is not Ok and FillAnswer skips parsing.
            _version = new MirevelDeviceVersion();
        }

        public MsrvCmdReadVersion()
            : this(0)
        {
        }

        #endregion MF - Constructors

        #region MF - Operation

        protected override byte[] OnFillSend()
        {
            ByteList lst = new ByteList();
            lst.AddByte8((byte)MsrvReadTarget.Main);
            return lst.Buffer;
        }

        protected override void OnFillAnswer(byte[] data)
        {
            _version.FromBuffer(data);
        }

        #endregion MF - Operation

        #endregion MF - Methods
    }
}
