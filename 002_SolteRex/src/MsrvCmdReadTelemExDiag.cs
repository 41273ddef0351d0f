/*
 * Reads a table of 32 telemetry entries with one request whose single body byte is 0, using the
 * same command code as single telemetry reads. Float entries go into VoltageIn by index. When the
 * answer does not have the expected size or count, all 32 values are reset to 0.
 */
namespace SolteRex
{
    public class MsrvCmdReadTelemExDiag : MsrvCommand
    {
        const int TNone = 0;
        const int TIntegerData = 1;
        const int TFloatData = 2;
        const int TStringData = 3;
        const int THex1000 = 4;
        const int TIntHex = 5;
        const int TParam = 6;
        const int TCustomData = 7;
        const int TStrelecData = 8;
        const int TTelemData = 9;
        const int TSIntegerData = 10;
        const int TError = 15;

        float[] _voltageIn;
        public float[] VoltageIn { get { return _voltageIn; } set { _voltageIn = value; } }

        public MsrvCmdReadTelemExDiag()
            : base(0, MsrvCommandCode.MSRV_GET_TELEMETRY_VALUE)
        {
            VoltageIn = new float[32];
        }
        protected override byte[] OnFillSend()
        {
            byte[] data = new byte[1];
            Mem.PutByte8(data, 0, 0);
            return data;
        }

        protected override void OnFillAnswer(byte[] data)
        {
            // The expected size is 1 count byte plus 32 entries of type, size and two four-byte
            // fields: 1 + 32 × 10 = 321.
            if (data.Length == 321)
            {
                ByteList b = new ByteList(data);
                if (b.GetByte8() == 32)
                {
                    for (int i = 0; i < 32; i++)
                    {
                        byte type = b.GetByte8();
                        byte size = b.GetByte8();
                        // Only the first field of a float entry is kept. An entry of another type
                        // leaves its earlier VoltageIn value, since this branch writes nothing.
                        if (type == TFloatData && size == 4)
                        {
                            VoltageIn[i] = b.GetFloat();
                            b.GetFloat();
                        }
                        else
                        {
                            b.GetFloat();
                            b.GetFloat();
                        }
                    }
                    return;
                }
            }

            for (int i = 0; i < 32; i++)
            {
                VoltageIn[i] = 0;
            }
        }
    }
}
