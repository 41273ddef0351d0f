/*
 * Asks the device at address 0 for the value of one analog input channel by sending the channel
 * byte. A 9-byte answer gives a channel byte and two floats, for VoltageIn and VoltageReal.
 */
namespace SolteRex
{
    public class MsrvCmdReadSibAnalogIn : MsrvCommand
    {
        byte _idChannel;
       
        float _voltageIn;
        public float VoltageIn { get { return _voltageIn; } set { _voltageIn = value; } }

        float _voltageReal;
        public float VoltageReal { get { return _voltageReal; } set { _voltageReal = value; } }

        public MsrvCmdReadSibAnalogIn(int idChannel)
            : base(0, MsrvCommandCode.MSRV_GET_ANALOG_INPUT_VALUE)
        {
            _idChannel = (byte)idChannel;
            VoltageIn = 0;
            VoltageReal = 0;
        }
        protected override byte[] OnFillSend()
        {
            byte[] data = new byte[1];
            Mem.PutByte8(data, 0, _idChannel);
            return data;
        }

        protected override void OnFillAnswer(byte[] data)
        {
            // An answer of any other length leaves both values as they were, which is 0 unless an
            // earlier answer set them.
            if (data.Length == 9)
            {
                ByteList b = new ByteList(data);
                byte ch = b.GetByte8();
                VoltageIn = b.GetFloat();
                VoltageReal = b.GetFloat();
            }
        }
    }
}
