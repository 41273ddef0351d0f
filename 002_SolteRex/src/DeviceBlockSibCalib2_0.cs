/*
 * Defines the packed calibration table for one channel and the device block that carries table
 * number 0. TransformTable holds 64 calibration points and converts to and from a 518-byte buffer
 * through its Buffer property, which calls Read or Write. The block sets the table number in its
 * constructor, fills in factory values, and passes the table's buffer to and from the base block.
 * The table number has to be set before any buffer is written, because Write compares it with the
 * number stored in the buffer.
 */
using System.Xml.Serialization;

namespace SolteRex {
    /// <summary>
    /// Таблица трансформации значений в канале
    /// </summary>
    public class TransformTable {
        /// <summary>
        /// Размер калибровочной точки
        /// </summary>
        private const int POINT_SIZE = 8;

        /// <summary>
        /// Размер буфера
        /// </summary>
        public const int TOTAL_SIZE = 2 + 2 + 2 + 64 * POINT_SIZE;

        /// <summary>
        /// Размер области резерва
        /// </summary>
        private const int RESERVED_SIZE = 2;

        /// <summary>
        /// Номер таблицы (0 - 9)
        /// </summary>
        private byte _tableNum;

        /// <summary>
        /// Признак разрешения применения калибровочной таблицы
        /// </summary>
        private bool _tableEna;

        /// <summary>
        /// Число калибровочных точек в таблице (0-64)
        /// </summary>
        private ushort _totalPoints;

        /// <summary>
        /// Резерв
        /// </summary>
        private byte[] _reserved;

        /// <summary>
        /// Калибровочные точки (до 64 точек)
        /// </summary>
        private MirevelCalibPair[] _points;

        public byte TableNum {
            get { return _tableNum; }
            set { _tableNum = value; }
        }

        public bool TableEna {
            get { return _tableEna; }
            set { _tableEna = value; }
        }

        public ushort TotalPoints {
            get { return _totalPoints; }
            set { _totalPoints = value; }
        }

        public byte[] Reserved {
            get { return _reserved; }
            set { _reserved = value; }
        }

        public MirevelCalibPair[] Points {
            get { return _points; }
            set { _points = value; }
        }

        /// <summary>
        /// Чтение буфера
        /// </summary>
        /// <returns></returns>
        [XmlIgnore]
        public byte[] Buffer {
            // Rebuilt on every get, so field changes appear in the next read; XmlIgnore keeps
            // these packed bytes out of XML serialization.
            get { return Read(); }
            set { Write(value); }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public TransformTable() {
            Reserved = new byte[RESERVED_SIZE];
            // All 64 slots are always allocated and serialized; TotalPoints only says how many of
            // them are in use.
            Points = new MirevelCalibPair[64];
            for (int i = 0; i < Points.Length; i++) {
                Points[i] = new MirevelCalibPair();
            }
        }

        /// <summary>
        /// Заводские настройки
        /// </summary>
        public void Factory() {
            Reserved = new byte[RESERVED_SIZE];
            TableEna = false; // по умолчанию таблица не применяется
            // TableNum is not touched, so a block keeps its table number after a factory reset.
            TotalPoints = 15;
            for (int i = 0; i < Points.Length; i++) {
                Points[i].Factory();
            }
        }

        /// <summary>
        /// Чтение буфера
        /// </summary>
        /// <returns></returns>
        private byte[] Read() {
            ByteList listRet = new ByteList();
            // Layout: byte 0 is the table number, byte 1 the enable flag, bytes 2-3 the point
            // count little-endian, bytes 4-5 the reserve, then 64 points of 8 bytes from byte 6; 6
            // + 512 = 518, the value of TOTAL_SIZE.
            listRet.AddByte8(TableNum);
            listRet.AddByte8(TableEna ? (byte) 1 : (byte) 0);
            listRet.AddByte16(TotalPoints, Endianess.Little);
            listRet.AddBufferLimited(Reserved, RESERVED_SIZE);
            for (int i = 0; i < 64; i++) {
                listRet.AddBufferLimited(Points[i].Buffer, POINT_SIZE);
            }
            return listRet.Buffer;
        }

        /// <summary>
        /// Запись буфера
        /// </summary>
        /// <param name="buffer"></param>
        private void Write(byte[] buffer) {
            ByteList listRW = new ByteList(buffer);

            byte bTableNum = listRW.GetByte8();
            bool bTableEna = (listRW.GetByte8() == 0 ? false : true);
            ushort usTotalPoints = listRW.GetByte16(Endianess.Little);
            // A buffer for another table is dropped: the header is consumed but no field changes.
            // For example, block 0 given a buffer whose first byte is 3 keeps its old values.
            if (bTableNum != TableNum) {
                return;
            }
            TableEna = bTableEna;
            TotalPoints = usTotalPoints;
            // A count of 100 in the buffer is stored as 64, the number of point slots.
            if (TotalPoints > 64) {
                TotalPoints = 64; // ограничение по максимальному числу точек
            }
            Reserved = listRW.GetBuffer(RESERVED_SIZE);
            for (int i = 0; i < 64; i++) {
                Points[i].Buffer = listRW.GetBuffer(POINT_SIZE);
            }
        }
    }

    /// <summary>
    /// Блок калибровочных таблиц 0-го датчика
    /// </summary>
    public class DeviceBlockSibCalib2_0 : DeviceBlockBase {
        private TransformTable _transTable;

        public TransformTable TransTable {
            get { return _transTable; }
            set { _transTable = value; }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public DeviceBlockSibCalib2_0() : base(DeviceBlockBaseTyp.SibCalib2_0) {
            // Write checks incoming buffers against this number, so this block accepts only data
            // marked as table 0.
            TransTable = new TransformTable();
            TransTable.TableNum = 0; // устанавливаем номер таблицы
        }

        protected override void OnFactory() {
            TransTable.Factory();
            // Factory sets TotalPoints to 15, so points 0 to 14 become the identity pairs (0,0) to
            // (14,14); the other points keep their own factory values.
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
            TransTable.Buffer = listRW.GetBuffer(TransformTable.TOTAL_SIZE);
            // Reports success even when the table dropped the buffer because the table number did
            // not match.
            return true;
        }
    }
}
