/*
 * Playback schedule block made of a version byte, a 7-byte reserved field and 20
 * DeviceBlockSchedule entries. OnRead serializes them in that order and OnWrite parses the same
 * order, each entry taking DeviceBlockSchedule.TOTAL_SIZE bytes, so a full image is 1 + 7 + 20 ×
 * 16 = 328 bytes. The base class calls OnWrite only when the buffer length equals the table Size.
 */
using System;
using SolteRex;

namespace SolteRex
{
    /// <summary>
    /// Класс блока расписаний воспроизведения.
    /// </summary>
    public class DeviceBlockSchedules : DeviceBlockBase
    {
        /// <summary>Размер зарезервированного поля.</summary>
        private const int RESERVED_SIZE = 7;
        //- PROPERTIES --------------------------------------------------------
        byte[] _reserved;
        /// <summary>
        /// The constructor fills this with 20 entries, and OnFactory and OnWrite update those
        /// objects in place, so every one of the 20 slots must be non-null.
        /// </summary>
        DeviceBlockSchedule[] _schedules;
        //===========================================================================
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
        #region public DeviceBlockSchedule[] Schedules //
        /// <summary>
        /// Массив расписаний. 
        /// </summary>
        public DeviceBlockSchedule[] Schedules
        {
            get { return _schedules; }
            set { _schedules = value; }
        }
        //===========================================================================
        #endregion
        /// <summary>
        /// Конструктор.
        /// </summary>
        public DeviceBlockSchedules()
            : base(DeviceBlockBaseTyp.Schedules)
        {
            this.Reserved = new byte[RESERVED_SIZE];
            this.Schedules = new DeviceBlockSchedule[20];
            for (int i = 0; i < 20; i++)
            {
                this.Schedules[i] = new DeviceBlockSchedule();
            }
        }
        //--------------------------------------------        
        /// <summary>
        /// Вернуться к заводским настройкам.
        /// </summary>
        protected override void OnFactory()
        {
            this.Reserved = new byte[RESERVED_SIZE];
            for (int i = 0; i < 20; i++)
            {
                // Each entry resets itself to MaskDay with zero day mask, time and duration and a
                // new reserved array.
                this.Schedules[i].Factory();
            }        
        }
        //--------------------------------------------
        /// <summary>
        /// Отдать данные в буфер из объекта.
        /// </summary>
        /// <returns>Буфер данных.</returns>
        override protected byte[] OnRead()
        {
            ByteList list = new ByteList();
            list.AddByte8(this.Version);
            list.AddBuffer(this.Reserved);
            for (int i = 0; i < 20; i++)
            {
                // The Buffer getter serializes the entry, and its length follows that entry's
                // Reserved array.
                list.AddBuffer(this.Schedules[i].Buffer);
            }
            return list.Buffer;
        }
        //--------------------------------------------
        /// <summary>
        /// Получить данные в объект из буфера.
        /// </summary>
        /// <param name="buffer">Буфер данных.</param>
        override protected bool OnWrite(byte[] buffer)
        {
            ByteList list = new ByteList((byte[])buffer);
            this.Version = list.GetByte8();
            this.Reserved = list.GetBuffer(RESERVED_SIZE);
            for (int i = 0; i < 20; i++)
            {
                // Each entry consumes 16 bytes through its Buffer setter, and the loop relies on
                // the existing 20 objects.
                this.Schedules[i].Buffer = list.GetBuffer(DeviceBlockSchedule.TOTAL_SIZE);
            }
            return true;
        }
    }
}
