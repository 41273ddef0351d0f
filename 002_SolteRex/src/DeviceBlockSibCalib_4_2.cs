namespace SolteRex {
    /// <summary>
    /// Имитаторные калибровки третьего датчика ДУТ #4
    /// </summary>
    public class DeviceBlockSibCalib_4_2 : DeviceBlockBase {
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
        public DeviceBlockSibCalib_4_2() : base(DeviceBlockBaseTyp.SibCalib_4_2) {
            // инициализируем c номером блока калибровок
            CommonBlock = new CommonBlockCalib();
            // Third table inside sensor 4 (TableNumBlock 2). It must not collide with the other
            // 4_x blocks.
            CommonBlock.TableNum = 4; // номер ДУТ = 4-й
            CommonBlock.TableNumBlock = 2; // номер таблицы внутри ДУТ = 2-й
        }

        /// <summary>
        /// No identity points are filled here. Only the first block (4_0) gets them on factory
        /// reset.
        /// </summary>
        protected override void OnFactory() {
            CommonBlock.Factory();
        }

        protected override byte[] OnRead() {
            ByteList listRet = new ByteList();
            // A fixed 142-byte image, identical in size to the other 4_x blocks.
            listRet.AddBufferLimited(CommonBlock.Buffer, 142);
            return listRet.Buffer;
        }

        protected override bool OnWrite(byte[] buffer) {
            ByteList listRW = new ByteList(buffer);
            // Exactly 142 bytes are consumed from the input. Success is always returned.
            CommonBlock.Buffer = listRW.GetBuffer(142);
            return true;
        }

        protected override void OnSetVerDevice() {
            IsSupportedByFirmware = true;
            // This block needs firmware 1.6.97 or newer. The flag is reset to true first, so the
            // result depends only on the current version.
            if (IsVerBelow(1, 6, 97)) {
                IsSupportedByFirmware = false;
            }
        }
    }
}
