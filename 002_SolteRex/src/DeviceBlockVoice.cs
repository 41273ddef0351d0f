using System;

namespace SolteRex
{
    /// <summary>                     
    /// HEX структура блока голоса
    /// </summary>
    public class DeviceBlockVoice:                 
        DeviceBlockBase
    {
        #region Const
        /// <summary>
        /// Размер резерва в структуре
        /// </summary>
        private const int RESERVED_SIZE = 8;

        /// <summary>
        /// Количество адресных точек  
        /// </summary>
        private const int ENDPOINT_COUNT = 2;

        /// <summary>
        /// Время таймера для теста 
        /// </summary>
        private const int TEST_TIME_DEFAULT = 300;
        #endregion


        #region Extern
        /// <summary>
        /// Получает или задает флаг
        /// </summary>
        public byte Flag { get { return _flag; } set { _flag = value; } }
        
        /// <summary>
        /// Получает или задает таймаут в секундах
        /// </summary>
        public ushort Time { get { return _time; } set { _time = value; } }


        /// <summary>
        /// Получает или задает резерв
        /// </summary>
        public byte[] Reserved { get { return _reserved; } set { _reserved = value; } }
        /// <summary>
        /// Получает или задает адресные точки
        /// </summary>
        public DeviceBlockEndPoint[] Points { get { return _points; } set { _points = value; } }
        /// <summary>
        /// Получает или задает флаг автоответчика1, 1 реле 
        /// </summary>
        public byte Autoanswer_1_1 { get { return _autoanswer_1_1; } set { _autoanswer_1_1 = value; } }
        /// <summary>
        /// Получает или задает флаг автоответчика1, 2 реле
        /// </summary>
        public byte Autoanswer_1_2 { get { return _autoanswer_1_2; } set { _autoanswer_1_2 = value; } }
        /// <summary>
        /// Получает или задает флаг автоответчика2, 1 реле
        /// </summary>
        public byte Autoanswer_2_1 { get { return _autoanswer_2_1; } set { _autoanswer_2_1 = value; } }
        /// <summary>
        /// Получает или задает флаг автоответчика2, 2 реле
        /// </summary>
        public byte Autoanswer_2_2 { get { return _autoanswer_2_2; } set { _autoanswer_2_2 = value; } }
        #endregion

        #region Private fields
        private byte _flag;
        private ushort _time;
        private byte _autoanswer_1_1;
        private byte _autoanswer_1_2;
        private byte _autoanswer_2_1;
        private byte _autoanswer_2_2;
        private byte[] _reserved;
        private DeviceBlockEndPoint[] _points;
        #endregion

        #region Private
        /// <summary>
        /// Создает экземпляр структуры голоса
        /// </summary>
        public DeviceBlockVoice():
            base(DeviceBlockBaseTyp.Voice)
        {
            Reserved = new byte[8];
            Points = new DeviceBlockEndPoint[2];
            for (int i = 0; i < 2; i++)
            {
                Points[i] = new DeviceBlockEndPoint();
            }
        }

        /// <summary>
        /// Сбрасывает значения к заводским
        /// </summary>
        protected override void OnFactory()
        {
            Reserved = new byte[RESERVED_SIZE];
            Flag = 0;
            // The factory timeout is 300 seconds.
            Time = TEST_TIME_DEFAULT;

            Autoanswer_1_1 = 0;
            Autoanswer_1_2 = 0;
            Autoanswer_2_1 = 0;
            Autoanswer_2_2 = 0;

            for (int i = 0; i < 2; i++)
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
            // Layout: version, flag, time (2, little-endian), reserve (8), four autoanswer bytes,
            // two 32-byte end points, 80 bytes in all.
            ByteList bl = new ByteList();
            bl.AddByte8(Version);
            // DT models always send flag 0. This also clears the Flag property as a side effect of
            // reading.
            if ((TypDevice == MirevelDeviceTyp.Mirag_DT_01) ||
                (TypDevice == MirevelDeviceTyp.Mirag_DT_02) ||
                (TypDevice == MirevelDeviceTyp.Mirag_DT_03))
            {
                Flag = 0;
            }
            bl.AddByte8(Flag);
            bl.AddByte16(Time, Endianess.Little);
            bl.AddBufferLimited(Reserved, RESERVED_SIZE);

            bl.AddByte8(Autoanswer_1_1);
            bl.AddByte8(Autoanswer_1_2);
            bl.AddByte8(Autoanswer_2_1);
            bl.AddByte8(Autoanswer_2_2);

            for (int i = 0; i < 2; i++)
            {
                bl.AddBuffer(Points[i].Buffer);
            } // for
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
            Time = bl.GetByte16(Endianess.Little);
            Reserved = bl.GetBuffer(RESERVED_SIZE);

            Autoanswer_1_1 = bl.GetByte8();
            Autoanswer_1_2 = bl.GetByte8();
            Autoanswer_2_1 = bl.GetByte8();
            Autoanswer_2_2 = bl.GetByte8();

            for (int i = 0; i < 2; i++)
            {
                Points[i].Buffer = bl.GetBuffer(DeviceBlockEndPoint.TOTAL_SIZE);
            } // for

            return true;
        } // OnWrite
        #endregion
    } // DeviceBlockVoice
}
