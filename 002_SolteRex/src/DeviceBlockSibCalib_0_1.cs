/*
 * Wraps the calibration block for table 0, block 1, always exchanged as 142 bytes through
 * CommonBlockCalib. The block counts as supported by firmware unless IsVerBelow(1, 6, 97).
 */
using System;

namespace SolteRex {
    public class DeviceBlockSibCalib_0_1 : DeviceBlockBase {
        private CommonBlockCalib _commonBlock;

        public CommonBlockCalib CommonBlock {
            get {
                return _commonBlock;
            }

            set {
                _commonBlock = value;
            }
        }

        public DeviceBlockSibCalib_0_1() : base(DeviceBlockBaseTyp.SibCalib_0_1) {
            CommonBlock = new CommonBlockCalib();
            CommonBlock.TableNum = 0;
            CommonBlock.TableNumBlock = 1;
        }

        protected override void OnFactory() {
            // Unlike block 0 of this table, keeps Factory's disabled table and all-zero pairs.
            CommonBlock.Factory();
        }

        protected override byte[] OnRead() {
            ByteList bl = new ByteList();
            bl.AddBufferLimited(CommonBlock.Buffer, CommonBlockCalib.TOTAL_SIZE_142);
            return bl.Buffer;
        }

        protected override bool OnWrite(byte[] buffer) {
            ByteList bl = new ByteList(buffer);
            // Reports success even when CommonBlockCalib ignores a buffer whose header names
            // another table or block.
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
