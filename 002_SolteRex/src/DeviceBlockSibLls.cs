using System.Xml.Serialization;

namespace SolteRex {
    /// <summary>
    /// Параметры порта канала связи ДУТ Штиль
    /// </summary>
    public class MirevelLlsInterface {
        /// <summary>
        /// Размер буфера одного порта
        /// </summary>
        public const int TOTAL_SIZE = 4 + 8;

        /// <summary>
        /// Резервная область одного канала связи ДУТ Штиль
        /// </summary>
        public const int RESERVED_SIZE = 8;

        /// <summary>
        /// Скорость обмена по порту: 2400, 4800, 9600, 19200, 57600 или 115200
        /// </summary>
        private uint _baudRate;

        /// <summary>
        /// Резерв, 8 байт
        /// </summary>
        private byte[] _reserved;

        /// <summary>
        /// The value is stored as given. Nothing here checks it against the listed speeds. Zero is
        /// the factory value for every port except the first.
        /// </summary>
        public uint BaudRate {
            get { return _baudRate; }
            set { _baudRate = value; }
        }

        public byte[] Reserved {
            get { return _reserved; }
            set { _reserved = value; }
        }

        /// <summary>
        /// Чтение буфера
        /// </summary>
        /// <returns></returns>
        [XmlIgnore]
        public byte[] Buffer {
            // Each get builds a fresh 12-byte image (TOTAL_SIZE). Each set parses one. The
            // property is excluded from XML so only the fields are serialized.
            get { return Read(); }
            set { Write(value); }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public MirevelLlsInterface() {
            Reserved = new byte[RESERVED_SIZE];
        }

        /// <summary>
        /// Заводские настройки
        /// </summary>
        public void Factory() {
            // A baud rate of 0 is the per-port factory value. DeviceBlockSibLls then overrides
            // port 0 with 19200.
            BaudRate = 0;
            Reserved = new byte[RESERVED_SIZE];
        }

        /// <summary>
        /// Чтение буфера
        /// </summary>
        /// <returns></returns>
        private byte[] Read() {
            ByteList listRet = new ByteList();
            // Layout, 12 bytes: baud rate as little-endian 32-bit (4), then 8 reserve bytes.
            // Example: 19200 is written as 00 4B 00 00.
            listRet.AddByte32(BaudRate, Endianess.Little);
            // The reserve is padded or trimmed to exactly 8 bytes, so the next port starts at a
            // fixed offset.
            listRet.AddBufferLimited(Reserved, RESERVED_SIZE);
            return listRet.Buffer;
        }

        /// <summary>
        /// Запись буфера
        /// </summary>
        /// <param name="buffer"></param>
        private void Write(byte[] buffer) {
            ByteList listRW = new ByteList(buffer);
            // The field order must mirror Read. The baud rate is taken as is, with no validation.
            BaudRate = listRW.GetByte32(Endianess.Little);
            Reserved = listRW.GetBuffer(RESERVED_SIZE);
        }
    }

    /// <summary>
    /// Параметры ДУТ Штиль
    /// </summary>
    public class MirevelLlsSensor {
        /// <summary>
        /// Размер буфера ДУТ Штиль
        /// </summary>
        public const int TOTAL_SIZE = 3 + 9;

        /// <summary>
        /// Размер резервной области ДУТ Штиль
        /// </summary>
        public const int RESERVED_SIZE = 9;

        /// <summary>
        /// Флаг включения работы ДУТ Штиль по указанному интерфейсу обмена
        /// </summary>
        private byte _llsEnable;

        /// <summary>
        /// Индекс интерфейса обмена (канала связи) ДУТ Штиль (интерфейс задается структурой MirevelLlsInterface) 
        /// </summary>
        private byte _llsInterface;

        /// <summary>
        /// Сетевой адрес ДУТ Штиль (0-255). 255 - широкополосное сообщение
        /// </summary>
        private byte _llsAddr;

        /// <summary>
        /// Резерв под будущие нужды
        /// </summary>
        private byte[] _reserved;

        public byte LlsEnable {
            get { return _llsEnable; }
            set { _llsEnable = value; }
        }

        public byte LlsInterface {
            get { return _llsInterface; }
            set { _llsInterface = value; }
        }

        public byte LlsAddr {
            get { return _llsAddr; }
            set { _llsAddr = value; }
        }

        public byte[] Reserved {
            get { return _reserved; }
            set { _reserved = value; }
        }

        /// <summary>
        /// Чтение буфера
        /// </summary>
        /// <returns></returns>
        [XmlIgnore]
        public byte[] Buffer {
            // Each get builds a fresh 12-byte image (TOTAL_SIZE). Each set parses one. The
            // property is excluded from XML so only the fields are serialized.
            get { return Read(); }
            set { Write(value); }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public MirevelLlsSensor() {
            Reserved = new byte[RESERVED_SIZE];
        }

        /// <summary>
        /// Заводские настройки
        /// </summary>
        public void Factory() {
            // Sensors are disabled and bound to port 0 by default.
            LlsEnable = 0;
            LlsInterface = 0;
            // 255 is the address the field's own comment gives for broadcast. It is a byte, so
            // every value 0–255 is representable.
            LlsAddr = 255; // широкополосная передача
            Reserved = new byte[RESERVED_SIZE];
        }

        /// <summary>
        /// Чтение буфера
        /// </summary>
        /// <returns></returns>
        private byte[] Read() {
            // Layout, 12 bytes: enable (1), port index (1), address (1), then 9 reserve bytes.
            ByteList listRet = new ByteList();
            listRet.AddByte8(LlsEnable);
            listRet.AddByte8(LlsInterface);
            listRet.AddByte8(LlsAddr);
            // The reserve is padded or trimmed to 9 bytes, keeping every sensor record at 12
            // bytes.
            listRet.AddBufferLimited(Reserved, RESERVED_SIZE);
            return listRet.Buffer;
        }

        /// <summary>
        /// Запись буфера
        /// </summary>
        /// <param name="buffer"></param>
        private void Write(byte[] buffer) {
            ByteList listRW = new ByteList(buffer);
            // Bytes are read in the same order Read writes them. The port index is not checked
            // against LLS_IFACE_MAX_COUNT.
            LlsEnable = listRW.GetByte8();
            LlsInterface = listRW.GetByte8();
            LlsAddr = listRW.GetByte8();
            Reserved = listRW.GetBuffer(RESERVED_SIZE);
        }
    }

    /// <summary>
    /// Параметры ДУТ Штиль
    /// </summary>
    public class DeviceBlockSibLls : DeviceBlockBase {
        /// <summary>
        /// Всего портов связи ДУТ Штиль
        /// </summary>
        public const int LLS_IFACE_MAX_COUNT = 4;

        /// <summary>
        /// Всего ДУТ Штиль в конфигурации
        /// </summary>
        public const int LLS_SENSOR_MAX_COUNT = 4;

        /// <summary>
        /// Резервная область переиферии ДУТ Штиль
        /// </summary>
        private const int RESERVED_SIZE = 7;

        /// <summary>
        /// Конфигурация портов связи =  LLS_IFACE_MAX_COUNT
        /// </summary>
        private MirevelLlsInterface[] _llsIfaces;

        /// <summary>
        /// Конфигурация ДУТ Штиль = LLS_SENSOR_MAX_COUNT
        /// </summary>
        private MirevelLlsSensor[] _llsSensors;

        /// <summary>
        /// Резерв периферии ДУТ Штиль
        /// </summary>
        private byte[] _reserved;

        public MirevelLlsInterface[] LlsIfaces {
            get { return _llsIfaces; }
            set { _llsIfaces = value; }
        }

        public MirevelLlsSensor[] LlsSensors {
            get { return _llsSensors; }
            set { _llsSensors = value; }
        }

        public byte[] Reserved {
            get { return _reserved; }
            set { _reserved = value; }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public DeviceBlockSibLls() : base(DeviceBlockBaseTyp.SibLls) {
            // Both arrays are fully populated here. Read, Write and Factory index them up to the
            // constants without null checks.
            LlsIfaces = new MirevelLlsInterface[LLS_IFACE_MAX_COUNT];
            for (int i = 0; i < LlsIfaces.Length; i++) {
                LlsIfaces[i] = new MirevelLlsInterface();
            }
            // The sensor array is sized by LLS_SENSOR_MAX_COUNT and allocated in full, for the
            // same reason as the port array.
            LlsSensors = new MirevelLlsSensor[LLS_SENSOR_MAX_COUNT];
            for (int i = 0; i < LlsSensors.Length; i++) {
                LlsSensors[i] = new MirevelLlsSensor();
            }
            Reserved = new byte[RESERVED_SIZE];
        }

        /// <summary>
        /// Factory sets the reserve first, then resets the ports, then the sensors.
        /// </summary>
        protected override void OnFactory() {
            Reserved = new byte[RESERVED_SIZE];
            for (int i = 0; i < LLS_IFACE_MAX_COUNT; i++) {
                LlsIfaces[i].Factory();
            }
            // This must come after the port loop, or Factory would reset it back to 0. Only port 0
            // gets a working speed by default.
            LlsIfaces[0].BaudRate = 19200; // Датчик ДУТ связаный
            for (int i = 0; i < LLS_SENSOR_MAX_COUNT; i++) {
                LlsSensors[i].Factory();
            }
        }

        /// <summary>
        /// Layout, 104 bytes: version (1), reserve (7), 4 ports × 12 bytes (48), 4 sensors × 12
        /// bytes (48). The version byte comes from the base class.
        /// </summary>
        protected override byte[] OnRead() {
            ByteList listRet = new ByteList();
            listRet.AddByte8(Version);
            listRet.AddBufferLimited(Reserved, RESERVED_SIZE);
            // All ports are written before any sensor. Write must keep this same order.
            for (int i = 0; i < LLS_IFACE_MAX_COUNT; i++) {
                listRet.AddBufferLimited(LlsIfaces[i].Buffer, MirevelLlsInterface.TOTAL_SIZE);
            }
            for (int i = 0; i < LLS_SENSOR_MAX_COUNT; i++) {
                listRet.AddBufferLimited(LlsSensors[i].Buffer, MirevelLlsSensor.TOTAL_SIZE);
            }
            return listRet.Buffer;
        }

        protected override bool OnWrite(byte[] buffer) {
            ByteList listRW = new ByteList(buffer);
            // The first byte of the block overwrites Version. The order mirrors OnRead exactly.
            Version = listRW.GetByte8();
            Reserved = listRW.GetBuffer(RESERVED_SIZE);
            // Each port consumes exactly 12 bytes, then each sensor 12, so the offsets stay fixed.
            for (int i = 0; i < LLS_IFACE_MAX_COUNT; i++) {
                LlsIfaces[i].Buffer = listRW.GetBuffer(MirevelLlsInterface.TOTAL_SIZE);
            }
            for (int i = 0; i < LLS_SENSOR_MAX_COUNT; i++) {
                LlsSensors[i].Buffer = listRW.GetBuffer(MirevelLlsSensor.TOTAL_SIZE);
            }
            return true;
        }

        /// <summary>
        /// This block declares no firmware version limit here.
        /// </summary>
        protected override void OnSetVerDevice() {
        }
    }
}
