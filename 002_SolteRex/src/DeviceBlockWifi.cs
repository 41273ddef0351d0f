using System;
using System.Text;

namespace SolteRex
{
    /// <summary>                     
    /// HEX структура блока WiFi
    /// </summary>
    public class DeviceBlockWifi: 
        DeviceBlockBase
    {
        #region Const
        /// <summary>
        /// Размер резерва в структуре
        /// </summary>
        private const int RESERVED_SIZE = 124;

        /// <summary>
        /// Количество адресных точек  
        /// </summary>
        private const int POINT_COUNT = 4;

        /// <summary>
        /// Время таймера по умолчанию
        /// </summary>
        private const int TIME_DEFAULT = 25;

        /// <summary>
        /// Максимальная длина строковых полей структуры
        /// </summary>
        private const int STR_SIZE = 32;
        #endregion


        #region Extern
        /// <summary>
        /// Получает или задает флаг
        /// </summary>
        public byte Flag { get { return _flag; } set { _flag = value; } }

        /// <summary>
        /// Получает или задает SSID
        /// </summary>
        public string Ssid { get { return _ssid; } set { _ssid = value; } }

        /// <summary>
        /// Получает или задает пароль wifi
        /// </summary>
        public string WifiPass { get { return _wifiPass; } set { _wifiPass = value; } }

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
        public MirevelIpPoint[] Points { get { return _points; } set { _points = value; } }
        #endregion

        #region Private fields
        private byte _flag;
        private string _ssid;
        private string _wifiPass;
        private ushort _time;
        private byte[] _reserved;
        private MirevelIpPoint[] _points;
        #endregion

        #region Private
        /// <summary>
        /// Создает экземпляр структуры WiFi
        /// </summary>
        public DeviceBlockWifi() :
            base(DeviceBlockBaseTyp.Wifi)
        {
            Reserved = new byte[RESERVED_SIZE];
            Points = new MirevelIpPoint[POINT_COUNT];
            for (int i = 0; i < POINT_COUNT; i++)
            {
                Points[i] = new MirevelIpPoint();
            }
        } // DeviceBlockWifi

        /// <summary>
        /// Сбрасывает значения к заводским
        /// </summary>
        protected override void OnFactory()
        {
            Reserved = new byte[RESERVED_SIZE];
            Flag = 0;
            Ssid = "";
            WifiPass = "";
            // The factory timeout is 25 seconds.
            Time = TIME_DEFAULT;
            for (int i = 0; i < POINT_COUNT; i++)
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
            // Layout: version, flag, SSID (32), password (32), time (2, little-endian), reserve
            // (124), four 16-byte points, 256 bytes in all.
            ByteList bl = new ByteList();
            bl.AddByte8(Version);
            bl.AddByte8(Flag);
            bl.AddString(Ssid, STR_SIZE);
            bl.AddString(WifiPass, STR_SIZE);
            bl.AddByte16(Time, Endianess.Little);
            bl.AddBufferLimited(Reserved, RESERVED_SIZE);

            for (int i = 0; i < POINT_COUNT; i++)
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
            Ssid = bl.GetString(STR_SIZE);
            WifiPass = bl.GetString(STR_SIZE);
            Time = bl.GetByte16(Endianess.Little);
            Reserved = bl.GetBuffer(RESERVED_SIZE);

            for (int i = 0; i < POINT_COUNT; i++)
            {
                Points[i].Buffer = bl.GetBuffer(MirevelIpPoint.TOTAL_SIZE);
            } // for

            return true;
        } // OnWrite

        /// <summary>
        /// (Виртуальный) Вызывается после установки VerDevice
        /// </summary>
        protected override void OnSetVerDevice()
        {
            if ((TypDevice == MirevelDeviceTyp.STEMAX_SX810)
                ||
                (TypDevice == MirevelDeviceTyp.STEMAX_SX820))
            {
                // For SX810 and SX820, only a known version below 0.0.1 disables the block. An
                // unknown version counts as supported.
                if ((IsVerKnown()) && (IsVerBelow(0, 0, 1)))
                {
                    IsSupportedByFirmware = false;
                }
                else
                {
                    IsSupportedByFirmware = true;
                }
            }
            else
            {
                // All other device types always support this block.
                IsSupportedByFirmware = true;
            }
        } // OnSetVerDevice
        #endregion
    } // DeviceBlockWifi
}
