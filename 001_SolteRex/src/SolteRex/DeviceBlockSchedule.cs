using System;
using System.Linq;
using System.Xml.Serialization;
using SolteRex;

namespace SolteRex
{
    //===========================================================================
    /// <summary>
    /// Класс расписания в счетчике.
    /// </summary>
    public class DeviceBlockSchedule
    {
        //-------------------------------------------------------------------
        /// <summary>Размер зарезервированного поля.</summary>
        private const int RESERVED_SIZE = 10;
        /// <summary>Суммарный размер расписания, байт.</summary>
        public const int TOTAL_SIZE = 16;
        //- PROPERTIES --------------------------------------------------------
        MirevelScheduleTyp _typ;
        byte _dayMask;
        byte _hour;
        byte _min;
        UInt16 _duration;
        byte[] _reserved;
        //===========================================================================
        #region public MirevelScheduleTyp Typ //
        /// <summary>
        /// Тип расписания.
        /// </summary>
        public MirevelScheduleTyp Typ 
        {
            get { return _typ; }
            set { _typ = value; }
        }
        #endregion
        #region public byte DayMask //
        /// <summary>
        /// Дни недели. Старший бит - воскресенье, в остальных битах дни недели с понедельника по субботу.
        /// При этом каждый бит соответствует своему дню недеьли. Действителен для TypSchedule = MirevelScheduleTyp.MaskDay
        /// </summary>
        public byte DayMask 
        {
            get { return _dayMask; }
            set { _dayMask = value; }
        }
        #endregion
        #region public byte Hour //
        /// <summary>
        /// Час старта в формате HH или часы из таймера воспроизведения - от 120-ти часов до 0.
        /// </summary>
        public byte Hour 
        {
            get { return _hour; }
            set { _hour = value; }
        }
        #endregion
        #region public byte Min //
        /// <summary>
        /// Минуты старта расписания в формате MM. Действителен для TypSchedule = MirevelScheduleTyp.MaskDate
        /// или TypSchedule = MirevelScheduleTyp.MaskDay.
        /// </summary>
        public byte Min 
        {
            get { return _min; }
            set { _min = value; }
        }
        #endregion
        #region public UInt16 Duration //
        /// <summary>
        /// Длительность в минутах.
        /// </summary>
        public UInt16 Duration 
        {
            get { return _duration; }
            set { _duration = value; }
        }
        #endregion
        #region public byte[] Reserved //
        /// <summary>
        /// Зарезервировано для будущих применений.
        /// </summary>
        public byte[] Reserved 
        {
            get { return _reserved; }
            set { _reserved = value; }
        }
        #endregion
        #region public byte[] Buffer //
        /// <summary>
        /// Свойство для работы с буфером.
        /// </summary>
        [XmlIgnore]
        public byte[] Buffer
        {
            // Each get builds a new array from the current fields, so changes to the returned
            // array do not reach the object.
            get { return this.Read(); }
            set { this.Write(value); }
        }
        //===========================================================================
        #endregion
        /// <summary>
        /// Конструктор.
        /// </summary>
        public DeviceBlockSchedule()
        {
            // The other fields keep their type defaults until Factory or the Buffer setter fills
            // them.
            this.Reserved = new byte[RESERVED_SIZE];
        }
        //--------------------------------------------
        /// <summary>
        /// Вернуться к заводским настройкам.
        /// </summary>
        public void Factory()
        {
            // Reserved gets a fresh array, so reserved bytes read from the device are cleared too.
            this.Reserved = new byte[RESERVED_SIZE];
            this.Typ = MirevelScheduleTyp.MaskDay;
            this.DayMask = 0;
            this.Hour = 0;
            this.Min = 0;
            this.Duration = 0;
        }
        //--------------------------------------------
        /// <summary>
        /// Отдать данные в буфер из объекта.
        /// </summary>
        /// <returns>Буфер данных.</returns>
        private byte[] Read()
        {
            // Layout: Typ, DayMask, Hour and Min take one byte each, then Duration takes two
            // little-endian bytes, then Reserved follows. 4 + 2 + 10 gives TOTAL_SIZE = 16 only
            // while Reserved keeps RESERVED_SIZE bytes.
            ByteList list = new ByteList();
            list.AddByte8((byte)this.Typ);
            list.AddByte8(this.DayMask);
            list.AddByte8(this.Hour);
            list.AddByte8(this.Min);
            // For example, a duration of 90 minutes is written as 0x5A, 0x00.
            list.AddByte16(this.Duration, Endianess.Little);
            list.AddBuffer(this.Reserved);
            return list.Buffer;
        }
        //--------------------------------------------
        /// <summary>
        /// Получить данные в объект из буфера.
        /// </summary>
        /// <param name="buffer">Буфер данных.</param>
        private void Write(byte[] buffer)
        {
            // The field order mirrors Read. Reserved is replaced by the next RESERVED_SIZE bytes
            // of the buffer.
            ByteList list = new ByteList(buffer);
            this.Typ = (MirevelScheduleTyp)list.GetByte8();
            this.DayMask = list.GetByte8();
            this.Hour = list.GetByte8();
            this.Min = list.GetByte8();
            this.Duration = list.GetByte16(Endianess.Little);
            this.Reserved = list.GetBuffer(RESERVED_SIZE);
        }
    }
}
