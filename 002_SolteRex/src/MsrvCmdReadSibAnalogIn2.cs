/*
 * Reads one telemetry value, addressed by a group byte and a channel byte, from the device at
 * address 0 and stores it in VoltageIn.
 */
namespace SolteRex
{
    public class MsrvCmdReadSibAnalogIn2 : MsrvCommand
    {
        byte _idGroup;
        byte _idChannel;

        float _voltageIn;
        public float VoltageIn { get { return _voltageIn; } set { _voltageIn = value; } }
        
        public MsrvCmdReadSibAnalogIn2(int idGroup, int idChannel)
            : base(0, MsrvCommandCode.MSRV_GET_TELEMETRY_VALUE)
        {
            _idGroup = (byte)idGroup;
            _idChannel = (byte)idChannel;

            VoltageIn = 0;
        }
        protected override byte[] OnFillSend()
        {
            byte[] data = new byte[2];
            Mem.PutByte8(data, 0,  _idGroup);
            Mem.PutByte8(data, 1,  _idChannel);
            return data;
        }

        protected override void OnFillAnswer(byte[] data)
        {
            // Only a 4-byte answer, exactly one float, is accepted. Any other length sets
            // VoltageIn back to 0 instead of keeping the older value.
            if (data.Length == 4)
            {
                ByteList b = new ByteList(data);
                VoltageIn = b.GetFloat();
            }
            else
            {
                VoltageIn = 0;
            }
        }
    }
}
