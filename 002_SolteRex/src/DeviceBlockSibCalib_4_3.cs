namespace SolteRex {
    /// <summary>
    /// Имитаторные калибровки четвертого датчика ДУТ #4
    /// </summary>
    public class DeviceBlockSibCalib_4_3 : DeviceBlockBase {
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
        public DeviceBlockSibCalib_4_3() : base(DeviceBlockBaseTyp.SibCalib_4_3) {
            // инициализируем c номером блока калибровок
            CommonBlock = new CommonBlockCalib();
            // Fourth table inside sensor 4 (TableNumBlock 3). It must stay unique among the 4_x
            // blocks.
            CommonBlock.TableNum = 4; // номер ДУТ = 4-й
            CommonBlock.TableNumBlock = 3; // номер таблицы внутри ДУТ = 3-й
        }

        /// <summary>
        /// Factory reset leaves the points as CommonBlock.Factory sets them, with no identity fill.
        /// </summary>
        protected override void OnFactory() {
            CommonBlock.Factory();
        }

        protected override byte[] OnRead() {
            ByteList listRet = new ByteList();
            // A fixed 142-byte image, the same as the other 4_x blocks.
            listRet.AddBufferLimited(CommonBlock.Buffer, 142);
            return listRet.Buffer;
        }

        protected override bool OnWrite(byte[] buffer) {
            ByteList listRW = new ByteList(buffer);
            // Exactly 142 bytes are consumed. The result is always true.
            CommonBlock.Buffer = listRW.GetBuffer(142);
            return true;
        }

        protected override void OnSetVerDevice() {
            IsSupportedByFirmware = true;
            // This block needs firmware 1.6.97 or newer. The flag is recomputed from scratch on
            // every version change.
            if (IsVerBelow(1, 6, 97)) {
                IsSupportedByFirmware = false;
            }
        }
    }
}
