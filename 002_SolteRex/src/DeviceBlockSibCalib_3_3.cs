/*
 * Wraps the calibration block for table 3, block 3, exchanged as a fixed 142 bytes through
 * CommonBlockCalib. Firmware support ends when IsVerBelow(1, 6, 97).
 */
using System;

namespace SolteRex {
    public class DeviceBlockSibCalib_3_3 : DeviceBlockBase {
        private CommonBlockCalib _commonBlock;

        public CommonBlockCalib CommonBlock {
            get {
                return _commonBlock;
            }

            set {
                _commonBlock = value;
            }
        }

        public DeviceBlockSibCalib_3_3() : base(DeviceBlockBaseTyp.SibCalib_3_3) {
            CommonBlock = new CommonBlockCalib();
            CommonBlock.TableNum = 3;
            CommonBlock.TableNumBlock = 3;
        }

        protected override void OnFactory() {
            // Leaves the table disabled with every pair at zero, as Factory sets them.
            CommonBlock.Factory();
        }

        protected override byte[] OnRead() {
            ByteList bl = new ByteList();
            bl.AddBufferLimited(CommonBlock.Buffer, CommonBlockCalib.TOTAL_SIZE_142);
            return bl.Buffer;
        }

        protected override bool OnWrite(byte[] buffer) {
            ByteList bl = new ByteList(buffer);
            // True regardless of whether CommonBlockCalib matched table 3, block 3 in the header.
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
