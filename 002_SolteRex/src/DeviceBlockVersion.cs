using System;

namespace SolteRex
{
    /// <summary>                     
    /// HEX структура блока версии
    /// </summary>
    public class DeviceBlockVersion:                 
        DeviceBlockBase
    {
        #region Const
        /// <summary>
        /// Размер резерва в структуре
        /// </summary>
        private const int RESERVED_SIZE = 52;
        #endregion

        #region Converter methods
        /// <summary>
        /// Порождает строчное представление свойств класса
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return new 
                MirevelDeviceVersion(Hi, Lo, Lit, Base, HwRev, SwRev, ProcRev).
                ToString();
        } // ToString
        #endregion

        #region Extern
        /// <summary>
        /// Получает или задает серийный номер
        /// </summary>
        public uint Serial { get { return _serial; } set { _serial = value; } }

        /// <summary>
        /// Получает или задает тип устройства
        /// </summary>
        public MirevelDeviceTyp DeviceTyp { get { return _typ; } set { _typ = value; } }

        /// <summary>
        /// Получает или задает первый версии
        /// </summary>
        public byte Hi { get { return _hi; } set { _hi = value; } }

        /// <summary>
        /// Получает или задает второй версии
        /// </summary>
        public byte Lo { get { return _lo; } set { _lo = value; } }

        /// <summary>
        /// Получает или задает буквенной версии
        /// </summary>
        public byte Lit { get { return _lit; } set { _lit = value; } }

        /// <summary>
        /// Получает или задает номера прошивки
        /// </summary>
        public byte Base { get { return _base; } set { _base = value; } }

        /// <summary>
        /// Получает или задает номера версии железа
        /// </summary>
        public byte HwRev { get { return _hwRev; } set { _hwRev = value; } }

        /// <summary>
        /// Получает или задает номера версии сборки/ПО
        /// </summary>
        public byte SwRev { get { return _swRev; } set { _swRev = value; } }

        /// <summary>
        /// Получает или задает версию только процессорного блока
        /// </summary>
        public byte ProcRev { get { return _procRev; } set { _procRev = value; } }

        /// <summary>
        /// Получает или задает резерв
        /// </summary>
        public byte[] Reserved { get { return _reserved; } set { _reserved = value; } }
        #endregion

        #region Private fields
        private uint _serial;
        private MirevelDeviceTyp _typ;
        private byte _hi;
        private byte _lo;
        private byte _lit;
        private byte _base;
        private byte _hwRev;
        private byte _swRev;
        private byte _procRev;
        private byte[] _reserved;
        #endregion

        #region Constructors and destructor
        /// <summary>
        /// Создает экземпляр структуры версии
        /// </summary>
        public DeviceBlockVersion () :
            base(DeviceBlockBaseTyp.Version)
        {
            Reserved = new byte [RESERVED_SIZE];
            HwRev = 0;
            SwRev = 0;
            ProcRev = 0;
        }
        #endregion

        #region Private
        /// <summary>
        /// Сбрасывает значения к заводским
        /// </summary>
        protected override void OnFactory()
        {
            Hi = 0;
            Lo = 0;
            Lit = 0;
            Base = 0;

            Reserved = new byte[RESERVED_SIZE];
        } // Factory

        /// <summary>
        /// Читает свойства класса в буфер
        /// </summary>
        /// <returns></returns>
        protected override byte[] OnRead()
        {
            // This block produces no buffer. It is only filled from the device.
            return null;
        } // OnRead

        /// <summary>
        /// Записывает в свойства класса из буфера
        /// </summary>
        /// <returns></returns>
        protected override bool OnWrite(byte[] buffer)
        {
            // The full layout is 64 bytes: serial (4, little-endian), type (1), hi, lo, lit, base,
            // hw, sw, proc revisions (7), reserve (52). 9 bytes is also accepted.
            if ((buffer.Length != 9) && (buffer.Length != 64))
            {
                return false;
            }
            
            ByteList bl = new ByteList(buffer);
            Serial = bl.GetByte32(Endianess.Little);
            DeviceTyp = (MirevelDeviceTyp)bl.GetByte8();
            Hi = bl.GetByte8();
            Lo = bl.GetByte8();
            Lit = bl.GetByte8();
            // Lit 32 is the ASCII space, so it is stored as 0.
            if (Lit == 32) 
            { 
                Lit = 0; 
            }
            Base = bl.GetByte8();
            HwRev = bl.GetByte8();
            SwRev = bl.GetByte8();
            ProcRev = bl.GetByte8();
            Reserved = bl.GetBuffer(RESERVED_SIZE);

            // FX810 revisions get a distinct type by putting HwRev in bits 16 to 23. Example:
            // HwRev 2 gives the base type OR 0x20000.
            if ((HwRev > 0) && (DeviceTyp == MirevelDeviceTyp.STEMAX_FX810))
            {
                int cast = ((int)DeviceTyp) | (((int)HwRev) << 16);
                DeviceTyp = (MirevelDeviceTyp)cast;
            }
            // ZE10 puts SwRev in bits 24 to 31. The check runs after the FX810 step, so the two
            // never combine.
            if ((SwRev > 0) && (DeviceTyp == MirevelDeviceTyp.STEMAX_ZE10))
            {
                int cast = ((int)DeviceTyp) | (((int)SwRev) << 24);
                DeviceTyp = (MirevelDeviceTyp)cast;
            }

            return true;
        } // OnWrite
        #endregion
    } // DeviceBlockVersion
}
