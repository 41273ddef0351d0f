/*
 * Sends one of four battery-charge operations chosen by cm. Only BAT_HOURS_SET carries a value,
 * and only BAT_HOURS_GET reads one back, into the public _wHours field.
 */
namespace SolteRex
{
    public class MsrvPowerChargeBat : MsrvCommand
    {
        public const byte CHARGE_OFF = 1;
        public const byte CHARGE_ON = 2;
        public const byte BAT_HOURS_GET = 3;
        public const byte BAT_HOURS_SET = 4;

        byte _cm;
        public int _wHours;

        public MsrvPowerChargeBat(int addr, byte cm, int wHours) : base(addr, MsrvCommandCode.MSRV_POWER_CHARGE_BAT)
        {
            _cm = cm;
            _wHours = wHours;
        }
        protected override byte[] OnFillSend()
        {
            if (_cm == BAT_HOURS_SET)
            {
                byte[] data = new byte[5];
                Mem.PutByte8(data, 0, _cm);
                // The int is sent as an unsigned 32-bit little-endian value, so -1 goes out as
                // 0xFFFFFFFF.
                Mem.PutByte32(data, 1, (uint)_wHours, Endianess.Little);
                return data;
            }
            else
            {
                byte[] data = new byte[1];
                Mem.PutByte8(data, 0, _cm);
                return data;
            }
        }

        protected override void OnFillAnswer(byte[] data)
        {
            // For the other three operations the answer is not read, so _wHours keeps its
            // constructor value.
            if (_cm == BAT_HOURS_GET)
            {
                ByteList b = new ByteList(data);
                _wHours = (int)b.GetByte32(Endianess.Little);
            }
        }
    }
}
