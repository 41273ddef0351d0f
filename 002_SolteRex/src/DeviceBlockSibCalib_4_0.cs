/*
 * Device block for the first imitator calibration table of sensor 4. It owns one CommonBlockCalib
 * tagged with sensor 4 and table 0, resets it to factory values, and exchanges its packed form
 * with the base block as a fixed 142-byte area. It reports itself unsupported on older firmware.
 */
namespace SolteRex {
    /// <summary>
    /// Имитаторные калибровки первого датчика ДУТ
    /// </summary>
    public class DeviceBlockSibCalib_4_0 : DeviceBlockBase {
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
        public DeviceBlockSibCalib_4_0() : base(DeviceBlockBaseTyp.SibCalib_4_0) {
            // инициализируем c номером блока калибровок
            CommonBlock = new CommonBlockCalib();
            CommonBlock.TableNum = 4; // номер ДУТ = 4-й
            CommonBlock.TableNumBlock = 0; // номер таблицы внутри ДУТ = 0-й
        }

        protected override void OnFactory() {
            CommonBlock.Factory();
            // After the reset, the first PointsCount pairs are set to identity values, so point i
            // maps i to i.
            for (int i = 0; i < CommonBlock.PointsCount; i++) {
                CommonBlock.Pair[i].PointIn = i;
                CommonBlock.Pair[i].PointReal = i;
            }
        }

        protected override byte[] OnRead() {
            ByteList listRet = new ByteList();
            listRet.AddBufferLimited(CommonBlock.Buffer, 142);
            return listRet.Buffer;
        }

        protected override bool OnWrite(byte[] buffer) {
            ByteList listRW = new ByteList(buffer);
            CommonBlock.Buffer = listRW.GetBuffer(142);
            // Returns true whatever the common block did with the data.
            return true;
        }

        protected override void OnSetVerDevice() {
            IsSupportedByFirmware = true;
            // Firmware for which IsVerBelow(1, 5, 97) holds gets IsSupportedByFirmware false;
            // every other version keeps it true.
            if (IsVerBelow(1, 5, 97)) {
                IsSupportedByFirmware = false;
            }
        }
    }
}
