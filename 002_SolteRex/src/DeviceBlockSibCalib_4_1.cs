namespace SolteRex {
    /// <summary>
    /// Имитаторные калибровки второго датчика ДУТ #4
    /// </summary>
    public class DeviceBlockSibCalib_4_1 : DeviceBlockBase {
        /// <summary>
        /// Общий блок имитаторной калибровки
        /// </summary>
        private CommonBlockCalib _commonBlock;

        public CommonBlockCalib CommonBlock {
            get { return _commonBlock; }
            set { _commonBlock = value; }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public DeviceBlockSibCalib_4_1() : base(DeviceBlockBaseTyp.SibCalib_4_1) {
            // инициализируем c номером блока калибровок
            CommonBlock = new CommonBlockCalib();
            // Same sensor as 4_0 (TableNum 4) but the second table inside it (TableNumBlock 1).
            // These two numbers must stay unique across the 4_x blocks.
            CommonBlock.TableNum = 4; // номер ДУТ = 4-й
            CommonBlock.TableNumBlock = 1; // номер таблицы внутри ДУТ = 1-й
        }

        /// <summary>
        /// Unlike 4_0, no identity points are filled here. The table keeps the CommonBlock factory
        /// values.
        /// </summary>
        protected override void OnFactory() {
            CommonBlock.Factory();
        }

        protected override byte[] OnRead() {
            ByteList listRet = new ByteList();
            // A fixed 142-byte image, the same size as the other 4_x calibration blocks.
            listRet.AddBufferLimited(CommonBlock.Buffer, 142);
            return listRet.Buffer;
        }

        protected override bool OnWrite(byte[] buffer) {
            ByteList listRW = new ByteList(buffer);
            // Exactly 142 bytes are consumed. Success is always reported.
            CommonBlock.Buffer = listRW.GetBuffer(142);
            return true;
        }

        protected override void OnSetVerDevice() {
            IsSupportedByFirmware = true;
            // This block needs firmware 1.6.97 or newer, later than the 1.5.97 required by 4_0.
            // The flag is set to true before the check, so a newer version clears a previous
            // "unsupported".
            if (IsVerBelow(1, 6, 97)) {
                IsSupportedByFirmware = false;
            }
        }
    }
}
