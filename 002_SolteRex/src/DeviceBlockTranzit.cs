using System;

namespace SolteRex
{
    /// <summary>                     
    /// HEX структура блока транзита
    /// </summary>
    public class DeviceBlockTranzit:                 
        DeviceBlockBase
    {
        #region Const
        /// <summary>
        /// Размер резерва в структуре
        /// </summary>
        private const int RESERVED_SIZE = 10;

        /// <summary>
        /// Размер резерва 2 в структуре
        /// </summary>
        private const int RESERVED_SIZE2 = 82;

        /// <summary>
        /// Количество адресных точек  
        /// </summary>
        private const int IP_COUNT = 2;
        #endregion


        #region Extern
        /// <summary>
        /// Получает или задает флаг
        /// </summary>
        public byte Flag { get { return _flag; } set { _flag = value; } }

        /// <summary>
        /// Получает или задает интервал подключения в секундах от 360
        /// </summary>
        public ushort ConnPeriod { get { return _connPeriod; } set { _connPeriod = value; } }

        /// <summary>
        /// Получает или задает резерв
        /// </summary>
        public byte[] Reserved { get { return _reserved; } set { _reserved = value; } }

        /// <summary>
        /// Получает или задает резерв 2
        /// </summary>
        public byte[] Reserved2 { get { return _reserved2; } set { _reserved2 = value; } }

        /// <summary>
        /// Получает или задает адресные точки
        /// </summary>
        public MirevelIpPoint[] Points { get { return _points; } set { _points = value; } }
        #endregion


        #region Private fields
        private byte _flag;
        private ushort _connPeriod;
        private byte[] _reserved;
        private byte[] _reserved2;
        private MirevelIpPoint [] _points;
        #endregion


        #region Constructors and destructor
        /// <summary>
        /// Создает экземпляр структуры транзита
        /// </summary>
        public DeviceBlockTranzit():
            base(DeviceBlockBaseTyp.Tranzit)
        {
            Points = new MirevelIpPoint[IP_COUNT];
            for (int i = 0; i < IP_COUNT; i++)
            {
                Points[i] = new MirevelIpPoint();
            }
            Reserved = new byte[RESERVED_SIZE];
            Reserved2 = new byte[RESERVED_SIZE2];
        }
        #endregion

        
        #region Private
        /// <summary>
        /// Сбрасывает значения к заводским
        /// </summary>
        protected override void OnFactory()
        {
            Reserved = new byte[RESERVED_SIZE];
            Reserved2 = new byte[RESERVED_SIZE2];
            Flag = 0;
            // The factory connect period is the least the period may be, 360.
            ConnPeriod = 360;
            for (int i = 0; i < IP_COUNT; i++)
            {
                Points[i].Factory();
            } // for
        } // Factory

        /// <summary>
        /// Читает свойства класса в буфер
        /// </summary>
        /// <returns></returns>
        protected override byte[] OnRead()
        {
            // Layout: version (1), flag (1), period (2, little-endian), reserve (10), two 16-byte
            // points, reserve (82), 128 bytes in all.
            ByteList bl = new ByteList();
            bl.AddByte8(Version);
            bl.AddByte8(Flag);
            bl.AddByte16(ConnPeriod, Endianess.Little);
            bl.AddBufferLimited(Reserved, RESERVED_SIZE);

            for (int i = 0; i < IP_COUNT; i++)
            {
                bl.AddBuffer(Points[i].Buffer);
            } // for

            bl.AddBufferLimited(Reserved2, RESERVED_SIZE2);

            return bl.Buffer;
        } // OnRead

        /// <summary>
        /// Записывает в свойства класса из буфера
        /// </summary>
        /// <returns></returns>
        protected override bool OnWrite(byte[] buffer)
        {
            ByteList bl = new ByteList(buffer);
            Version = bl.GetByte8();
            Flag = bl.GetByte8();
            ConnPeriod = bl.GetByte16(Endianess.Little);
            Reserved = bl.GetBuffer(RESERVED_SIZE);

            for (int i = 0; i < IP_COUNT; i++)
            {
                Points[i].Buffer = bl.GetBuffer(MirevelIpPoint.TOTAL_SIZE);
            } // for

            Reserved2 = bl.GetBuffer(RESERVED_SIZE2);

            return true;
        } // OnWrite
        #endregion
    } // DeviceBlockTranzit
}
