/*
 * Passes a MirevelServiceBlockBase through the service command. The request body is whatever the
 * block's ToBuffer returns, and the reply is kept in Data and parsed back into the same block.
 */
namespace SolteRex
{
    public class MsrvCommandService : MsrvCommand
    {
        MirevelServiceBlockBase _serviceBase;
        public MirevelServiceBlockBase ServiceBase { get { return _serviceBase; } }

        public MsrvCommandService(int addr, MirevelServiceBlockBase serviceBase)
            : base(addr, MsrvCommandCode.MSRV_SERVICE)
        {
            _serviceBase = serviceBase;
        }

        protected override byte[] OnFillSend()
        {
            return ServiceBase.ToBuffer();
        }

        protected override void OnFillAnswer(byte[] data)
        {
            Data = data;

            ServiceBase.FromBuffer(data);
        }
    }
}
