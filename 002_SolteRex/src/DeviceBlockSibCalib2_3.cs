/*
 * Device block for calibration table number 3. It owns one TransformTable, resets it to factory
 * values, and reads and writes it as a 518-byte area through the base block.
 */
namespace SolteRex {
    /// <summary>
    /// Блок калибровочных таблиц 3-го датчика
    /// </summary>
    public class DeviceBlockSibCalib2_3 : DeviceBlockBase {
        private TransformTable _transTable;

        public TransformTable TransTable {
            get { return _transTable; }
            set { _transTable = value; }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public DeviceBlockSibCalib2_3() : base(DeviceBlockBaseTyp.SibCalib2_3) {
            TransTable = new TransformTable();
            // Incoming data is applied only when its first byte equals 3.
            TransTable.TableNum = 3; // устанавливаем номер таблицы
        }

        protected override void OnFactory() {
            TransTable.Factory();
            for (int i = 0; i < TransTable.TotalPoints; i++) {
                TransTable.Points[i].PointIn = i;
                TransTable.Points[i].PointReal = i;
            }
        }

        protected override byte[] OnRead() {
            ByteList listRet = new ByteList();
            listRet.AddBufferLimited(TransTable.Buffer, TransformTable.TOTAL_SIZE);
            return listRet.Buffer;
        }

        protected override bool OnWrite(byte[] buffer) {
            ByteList listRW = new ByteList(buffer);
            // A buffer for another table leaves this table as it was, but OnWrite still returns
            // true.
            TransTable.Buffer = listRW.GetBuffer(TransformTable.TOTAL_SIZE);
            return true;
        }
    }
}
