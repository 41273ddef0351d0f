/*
 * Wraps the calibration block for table 0, block 0, the only one here whose byte size follows the
 * firmware version. OnSetVerDevice picks 139 bytes when IsVerBelow(1, 6, 97) and 142 otherwise,
 * and OnRead and OnWrite pass that size through to CommonBlockCalib.
 */
using System;

namespace SolteRex {
    public class DeviceBlockSibCalib_0_0 : DeviceBlockBase {
        private CommonBlockCalib _commonBlock;

        public CommonBlockCalib CommonBlock {
            get {
                return _commonBlock;
            }

            set {
                _commonBlock = value;
            }
        }

        public DeviceBlockSibCalib_0_0() : base(DeviceBlockBaseTyp.SibCalib_0_0) {
            CommonBlock = new CommonBlockCalib();
            CommonBlock.TableNum = 0;
            CommonBlock.TableNumBlock = 0;
        }

        protected override void OnFactory() {
            CommonBlock.Factory();
            // Factory leaves the table disabled with 15 points. This block enables it and fills
            // pairs 0 to 14 with PointIn = PointReal = index (0, 1, …, 14), leaving pairs 15 and
            // 16 at zero.
            CommonBlock.TableEna = true;
            for (int i = 0; i < CommonBlock.PointsCount; ++i) {
                CommonBlock.Pair[i].PointIn = i;
                CommonBlock.Pair[i].PointReal = i;
            }
        }

        protected override byte[] OnRead() {
            // Returns null instead of bytes when TotalSize holds neither known size.
            if (CommonBlock.TotalSize != CommonBlockCalib.TOTAL_SIZE_142 && CommonBlock.TotalSize != CommonBlockCalib.TOTAL_SIZE_139) {
                return null;
            }

            ByteList bl = new ByteList();
            bl.AddBufferLimited(CommonBlock.Buffer, CommonBlock.TotalSize);
            return bl.Buffer;
        }

        protected override bool OnWrite(byte[] buffer) {
            if (CommonBlock.TotalSize != CommonBlockCalib.TOTAL_SIZE_142 && CommonBlock.TotalSize != CommonBlockCalib.TOTAL_SIZE_139) {
                return false;
            }

            ByteList bl = new ByteList(buffer);
            // Returns true even when CommonBlockCalib drops a buffer whose header names another
            // table or block.
            CommonBlock.Buffer = bl.GetBuffer(CommonBlock.TotalSize);
            return true;
        }

        protected override void OnSetVerDevice() {
            // Resets to 142 first, so a later newer version restores the full layout.
            CommonBlock.TotalSize = CommonBlockCalib.TOTAL_SIZE_142;
            if (IsVerBelow(1, 6, 97)) {
                CommonBlock.TotalSize = CommonBlockCalib.TOTAL_SIZE_139;
            }
        }
    }
}
