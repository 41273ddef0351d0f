/*
 * Wraps the calibration block for table 0, block 3, using the fixed 142-byte layout of
 * CommonBlockCalib in both directions. Firmware support is withdrawn when IsVerBelow(1, 6, 97).
 */
using System;

namespace SolteRex {
    public class DeviceBlockSibCalib_0_3 : DeviceBlockBase {
        private CommonBlockCalib _commonBlock;

        public CommonBlockCalib CommonBlock {
            get {
                return _commonBlock;
            }

            set {
                _commonBlock = value;
            }
        }

        public DeviceBlockSibCalib_0_3() : base(DeviceBlockBaseTyp.SibCalib_0_3) {
            CommonBlock = new CommonBlockCalib();
            CommonBlock.TableNum = 0;
            CommonBlock.TableNumBlock = 3;
        }

        protected override void OnFactory() {
            // Only resets content; TableNum 0 and TableNumBlock 3 stay as the constructor set
            // them.
            CommonBlock.Factory();
        }

        protected override byte[] OnRead() {
            ByteList bl = new ByteList();
            bl.AddBufferLimited(CommonBlock.Buffer, CommonBlockCalib.TOTAL_SIZE_142);
            return bl.Buffer;
        }

        protected override bool OnWrite(byte[] buffer) {
            ByteList bl = new ByteList(buffer);
            // The result is true even if the header in the buffer did not match and
            // CommonBlockCalib changed nothing.
            CommonBlock.Buffer = bl.GetBuffer(CommonBlockCalib.TOTAL_SIZE_142);
            return true;
        }

        protected override void OnSetVerDevice() {
            IsSupportedByFirmware = true;
            if (IsVerBelow(1, 6, 97)) {
                IsSupportedByFirmware = false;
            }
        }
    }
}
