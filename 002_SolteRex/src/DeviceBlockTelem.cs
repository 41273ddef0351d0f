using System;
using System.Collections.Generic;

namespace SolteRex
{
    /// <summary>                     
    /// HEX структура блока телеметрии
    /// </summary>
    public class DeviceBlockTelem:
        DeviceBlockBase
    {
        /// <summary>
        /// Размер резерва в структуре
        /// </summary>
        private const int RESERVED_SIZE = 7;

        #region Extern
        /// <summary>
        /// Возвращает резерв
        /// </summary>
        public byte[] Reserved { get; set; }

        /// <summary>
        /// Возвращает или задает лист структур фильтров уровня
        /// </summary>
        public List<MirevelTelemFilterLevel> TelemLevel { get; set; }

        /// <summary>
        /// Возвращает или задает лист структур фильтров времени
        /// </summary>
        public List<MirevelTelemFilterTime> TelemTime { get; set; }

        /// <summary>
        /// Возвращает или задает лист структур фильтров изменения
        /// </summary>
        public List<MirevelTelemFilterDelta> TelemDelta { get; set; }
        #endregion

        #region Constructors and destructor
        /// <summary>
        /// Создает экземпляр структуры телеметрии
        /// </summary>
        public DeviceBlockTelem():
            base(DeviceBlockBaseTyp.Telem)
        {
            // Lists start empty and are filled to 8 or 32 entries by OnSetTypDevice, so every list
            // stays at the same length.
            TelemLevel = new List<MirevelTelemFilterLevel>();
            TelemTime = new List<MirevelTelemFilterTime>();
            TelemDelta = new List<MirevelTelemFilterDelta>();

            Reserved = new byte[RESERVED_SIZE];
        }
        #endregion

        #region Private
        /// <summary>
        /// Сбрасывает значения к заводским
        /// </summary>
        protected override void OnFactory()
        {
            Reserved = new byte[RESERVED_SIZE];
            // Only the existing filters are reset. The number of filters is set by the device
            // type, not by factory reset.
            for (int i = 0; i < TelemLevel.Count; i++)
            {
                TelemLevel[i].Factory();
            } // for
            for (int i = 0; i < TelemTime.Count; i++)
            {
                TelemTime[i].Factory();
            } // for
            for (int i = 0; i < TelemDelta.Count; i++)
            {
                TelemDelta[i].Factory();
            } // for
        } // Factory

        /// <summary>
        /// Читает свойства класса в буфер
        /// </summary>
        /// <returns></returns>
        protected override byte[] OnRead()
        {
            // Layout: version (1), reserve (7), then one level (11), time (7) and delta (11)
            // triplet per filter, 29 bytes each.
            ByteList bl = new ByteList();
            bl.AddByte8(Version);
            bl.AddBufferLimited(Reserved, RESERVED_SIZE);
            // TelemLevel.Count indexes all three lists. OnSetTypDevice keeps their lengths equal.
            for (int i = 0; i < TelemLevel.Count; i++)
            {
                bl.AddBuffer(TelemLevel[i].Buffer);
                bl.AddBuffer(TelemTime[i].Buffer);
                bl.AddBuffer(TelemDelta[i].Buffer);
            } // for

            return bl.Buffer;
        } // OnRead

        /// <summary>
        /// Записывает в свойства класса из буфера
        /// </summary>
        /// <returns></returns>
        protected override bool OnWrite(byte[] buffer)
        {
            // 936 = 8 + 32 * 29 for 32-filter devices. A 256-byte buffer holds 8 filters only, so
            // it is refused for more; with 8 filters only its first 240 bytes are read.
            if ((buffer.Length != 256 || TelemLevel.Count > 8) && (buffer.Length != 936))
            {
                return false;
            }
            ByteList bl = new ByteList(buffer);
            Version = bl.GetByte8();
            Reserved = bl.GetBuffer(RESERVED_SIZE);
            for (int i = 0; i < TelemLevel.Count; i++)
            {
                TelemLevel[i].Buffer = bl.GetBuffer(MirevelTelemFilterLevel.TOTAL_SIZE);
                TelemTime[i].Buffer = bl.GetBuffer(MirevelTelemFilterTime.TOTAL_SIZE);
                TelemDelta[i].Buffer = bl.GetBuffer(MirevelTelemFilterDelta.TOTAL_SIZE);
            } // for
            return true;
        } // OnWrite

        /// <summary>
        /// (Виртуальный) Вызывается после установки TypDevice
        /// </summary>
        /// <param name="typDevice"></param>
        protected override void OnSetTypDevice(MirevelDeviceTyp typDevice)
        {
            // Filter count per device type is 32 for the listed models and 8 otherwise. The
            // OnWrite size check relies on these counts.
            int cnt = 8;
            if ((TypDevice == MirevelDeviceTyp.Mirag_A4_04) || 
                (TypDevice == MirevelDeviceTyp.Mirag_A8_04) ||
                (TypDevice == MirevelDeviceTyp.Mirag_A8_05))
            {
                cnt = 32;
            }

            // Добавляем где не хватает
            int i = 0;
            // Adds missing entries so each list has at least cnt items. Existing entries keep
            // their values.
            for (; i < cnt; i++)
            {
                if ((i + 1) > TelemLevel.Count)
                {
                    MirevelTelemFilterLevel telemFilterLevel = new MirevelTelemFilterLevel();
                    TelemLevel.Add(telemFilterLevel);
                } // if

                if ((i + 1) > TelemTime.Count)
                {
                    MirevelTelemFilterTime telemFilterTime = new MirevelTelemFilterTime();
                    TelemTime.Add(telemFilterTime);
                } // if

                if ((i + 1) > TelemDelta.Count)
                {
                    MirevelTelemFilterDelta telemFilterDelta = new MirevelTelemFilterDelta();
                    TelemDelta.Add(telemFilterDelta);
                } // if
            } // for

            // Убираем лишнее (если были загружены от иного устройства)
            int ind = i;
            // Items to remove are collected first, because removing while walking by index would
            // shift the remaining items.
            List<MirevelTelemFilterLevel> removeListLevel = new List<MirevelTelemFilterLevel>();
            while (i < TelemLevel.Count)
            {
                removeListLevel.Add(TelemLevel[i]);
                i++;
            }
            for (i = 0; i < removeListLevel.Count; i++)
            {
                TelemLevel.Remove(removeListLevel[i]);
            }

            i = ind;
            List<MirevelTelemFilterTime> removeListTime = new List<MirevelTelemFilterTime>();
            while (i < TelemTime.Count)
            {
                removeListTime.Add(TelemTime[i]);
                i++;
            }
            for (i = 0; i < removeListTime.Count; i++)
            {
                TelemTime.Remove(removeListTime[i]);
            }

            i = ind;
            List<MirevelTelemFilterDelta> removeListDelta = new List<MirevelTelemFilterDelta>();
            while (i < TelemDelta.Count)
            {
                removeListDelta.Add(TelemDelta[i]);
                i++;
            }
            for (i = 0; i < removeListDelta.Count; i++)
            {
                TelemDelta.Remove(removeListDelta[i]);
            }
        } // OnSetTypDevice
        #endregion
    } // DeviceBlockTelem
}
