/*
 * Wraps the calibration block for table 3, block 0, exchanged as 142 bytes through
 * CommonBlockCalib. It stays supported down to 1.5.97 and becomes unsupported only when
 * IsVerBelow(1, 5, 97).
 */
using System;

namespace SolteRex {
    public class DeviceBlockSibCalib_3_0 : DeviceBlockBase {
        private CommonBlockCalib _commonBlock;

        public CommonBlockCalib CommonBlock {
            get {
                return _commonBlock;
            }

            set {
                _commonBlock = value;
            }
        }

        public DeviceBlockSibCalib_3_0() : base(DeviceBlockBaseTyp.SibCalib_3_0) {
            CommonBlock = new CommonBlockCalib();
            CommonBlock.TableNum = 3;
            CommonBlock.TableNumBlock = 0;
        }

        protected override void OnFactory() {
            CommonBlock.Factory();
            // Gives pairs 0 to 14 identical PointIn and PointReal values equal to their index.
            // TableEna remains false from Factory.
            for (int i = 0; i < CommonBlock.PointsCount; ++i) {
                CommonBlock.Pair[i].PointIn = i;
                CommonBlock.Pair[i].PointReal = i;
            }
        }

        protected override byte[] OnRead() {
            ByteList bl = new ByteList();
            bl.AddBufferLimited(CommonBlock.Buffer, CommonBlockCalib.TOTAL_SIZE_142);
            return bl.Buffer;
        }

        protected override bool OnWrite(byte[] buffer) {
            ByteList bl = new ByteList(buffer);
            // True even when CommonBlockCalib ignores the buffer because its header names another
            // table or block.
            CommonBlock.Buffer = bl.GetBuffer(CommonBlockCalib.TOTAL_SIZE_142);
            return true;
        }

        protected override void OnSetVerDevice() {
            IsSupportedByFirmware = true;
            if (IsVerBelow(1, 5, 97)) {
                IsSupportedByFirmware = false;
            }
        }
    }
}
