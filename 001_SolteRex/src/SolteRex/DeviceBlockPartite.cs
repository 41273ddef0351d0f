using System.Collections.Generic;

namespace SolteRex
{
    /// <summary>
    /// Блок с информациий о разделах
    /// </summary>
    public class DeviceBlockPartite : DeviceBlockBase
    {
        /// <summary>
        /// These counts set the size of the serialised block: 1 version byte + 5 reserved + 2
        /// parent bytes + 64×1 zones + 32×9 keys + 8×4 outputs + 16×4 partitions = 456 bytes.
        /// OnWrite and OnRead must stay in step with them.
        /// </summary>
        const int RESERVED_SIZE = 5;
        const int DEVICE_COUNT = 64;
        const int OUTPUT_COUNT = 8;
        const int PARTITION_COUNT = 16;
        /// <summary>
        /// 30 is bits 1 to 4 (partitions 1 to 4); 15 is bits 0 to 3, used when the device's
        /// partitions start at 0.
        /// </summary>
        const uint PARTITION_MASK = 30;
        const uint PARTITION_MASK_0 = 15;
        
        #region Поля
        

        byte[] _reserved; // Резерв
        byte _parentOnAll; // Что нужно сделать у всех разделов у которых parent отлично от 0, значения взяты с идентификаторов MSRV_COMMAND
        byte _parentOffAll; // Что нужно сделать у всех разделов у которых parent отлично от 0, значения взяты с идентификаторов MSRV_COMMAND
        DeviceBlockPartiteShl[] _shls; // Шлейфы
        DeviceBlockPartiteKey[] _keys; // Ключи
        DeviceBlockPartiteOutput[] _outputs; // Реле/выходы
        DeviceBlockPartiteRazdel[] _razdels; // Таблица разделов

        /// <summary>
        /// Маска разделов на которые распространяется действие устройства, автоматически опр из описания порта
        /// </summary>
        public uint SelfRazdelMask { get; set; }

        /// <summary>
        /// Резерв
        /// </summary>
        public byte[] Reserved { get { return this._reserved; } set { this._reserved = value; } }
        /// <summary>
        /// Что нужно сделать у всех разделов у которых parent отлично от 0, значения взяты с идентификаторов MirevelCommand.cmd
        /// </summary>
        public byte ParentOnAll { get { return this._parentOnAll; } set { this._parentOnAll = value; } }
        /// <summary>
        /// Что нужно сделать у всех разды которых parent - отлично от 0, значения взяты с идентификаторов MirevelCommand.cmd
        /// </summary>
        public byte ParentOffAll { get { return this._parentOffAll; } set { this._parentOffAll = value; } }
        /// <summary>
        /// Шлейфы
        /// </summary>
        public DeviceBlockPartiteShl[] Shls { get { return this._shls; } set { this._shls = value; } }
        /// <summary>
        /// Ключи
        /// </summary>
        public DeviceBlockPartiteKey[] Keys { get { return this._keys; } set { this._keys = value; } }
        /// <summary>
        /// Реле/выходы
        /// </summary>
        public DeviceBlockPartiteOutput[] Outputs { get { return this._outputs; } set { this._outputs = value; } }
        /// <summary>
        /// Таблица разделов
        /// </summary>
        public DeviceBlockPartiteRazdel[] Razdels { get { return this._razdels; } set { this._razdels = value; } }

        /// <summary>
        /// Что нужно сделать у всех разделов у которых parent отлично от 0, значения взяты с идентификаторов MSRV_COMMAND
        /// </summary>
        public bool IsParentOnOffAllSupported { get; set; }
        #endregion

        #region Функции управления

        /// <summary>
        /// Информация о разделах устройства
        /// </summary>
        public DeviceBlockPartite()
            : base(SolteRex.DeviceBlockBaseTyp.Partite)
        {
            this.IsParentOnOffAllSupported = true;

            this.ParentOnAll = 0;
            this.ParentOffAll = 0;
            this.SelfRazdelMask = PARTITION_MASK; // по умолчанию 30/ #11110, bit1, bit2, bit3, bit4 // use OnFactory()!

            this.Reserved = new byte[RESERVED_SIZE];

            this.Shls = new DeviceBlockPartiteShl[DEVICE_COUNT];
            this.Keys = new DeviceBlockPartiteKey[DEVICE_COUNT / 2];
            this.Outputs = new DeviceBlockPartiteOutput[OUTPUT_COUNT];
            this.Razdels = new DeviceBlockPartiteRazdel[PARTITION_COUNT];

            for (int k = 0; k < DEVICE_COUNT; k++)
            {
                this.Shls[k] = new DeviceBlockPartiteShl();
            }
            for (int k = 0; k < (DEVICE_COUNT / 2); k++)
            {
                this.Keys[k] = new DeviceBlockPartiteKey();
            }
            for (int k = 0; k < OUTPUT_COUNT; k++)
            {
                this.Outputs[k] = new DeviceBlockPartiteOutput();
            }
            for (int k = 0; k < PARTITION_COUNT; k++)
            {
                this.Razdels[k] = new DeviceBlockPartiteRazdel();
            }
        }

        /// <summary>
        /// Очистка значений во всех полях
        /// </summary>
        protected override void OnFactory()
        {
            this.Reserved = new byte[RESERVED_SIZE];
            this.IsParentOnOffAllSupported = true;

            this.ParentOnAll = 0;
            this.ParentOffAll = 0;

            // Every zone and key is placed in the device's first partition, and every output's
            // mask gets only that bit. Only that partition is marked Normal; all the others are
            // left to the reset state.
            int Partition = MirevelDeviceModelConst.GetPartitionStart(this.TypDevice);

            for (int k = 0; k < DEVICE_COUNT; k++)
            {
                this.Shls[k].Factory();
                this.Shls[k].Razdel = (byte)Partition;
            }
            for (int k = 0; k < (DEVICE_COUNT / 2); k++)
            {
                this.Keys[k].Factory();
                this.Keys[k].Razdel = (byte)Partition;
            }
            for (int k = 0; k < OUTPUT_COUNT; k++)
            {
                this.Outputs[k].Factory();
                this.Outputs[k].MaskRazdel = (1u << Partition);
            }
            for (int k = 0; k < PARTITION_COUNT; k++)
            {
                this.Razdels[k].Factory();
            }

            this.Razdels[Partition].Typ = MirevelPartitionTyp.Normal;

            if (Partition == 0)
                this.SelfRazdelMask = PARTITION_MASK_0;
            else
                this.SelfRazdelMask = PARTITION_MASK;

        }

        /// <summary>
        /// Запись параметров из буфера устройства
        /// </summary>
        /// <param name="buffer">Буфер с информацией от устройства</param>
        protected override bool OnWrite(byte[] buffer)
        {
            // Reads fields in the same order OnRead writes them; moving any loop here changes
            // which bytes land in which field.
            ByteList par = new ByteList(buffer);

            this.Version = par.GetByte8();
            this.Reserved = par.GetBuffer(RESERVED_SIZE);

            // for 03: включить взятие разделов на охрану, выключить взятие разделов на охрану
            this.ParentOnAll = par.GetByte8();
            this.ParentOffAll = par.GetByte8();
            for (int k = 0; k < DEVICE_COUNT; k++)
            {
                this.Shls[k].Buffer = par.GetBuffer(1);
            }
            for (int k = 0; k < (DEVICE_COUNT / 2); k++)
            {
                this.Keys[k].Buffer = par.GetBuffer(9);
            }
            for (int k = 0; k < OUTPUT_COUNT; k++)
            {
                this.Outputs[k].Buffer = par.GetBuffer(4);
            }
            for (int k = 0; k < PARTITION_COUNT; k++)
            {
                this.Razdels[k].Buffer = par.GetBuffer(4);
            }
            return true;
        }

        /// <summary>
        /// Чтение параметров в буфер устройства
        /// </summary>
        /// <returns>Буфер с информацией для устройства</returns>
        protected override byte[] OnRead()
        {
            // The partition table is rebuilt from zones, keys and outputs before every
            // serialisation, so types edited by hand in Razdels are overwritten for partitions 1
            // to 15. Partition 0 is kept as it is.
            this.RazdelsRefill(); // автоматически заполняет таблицу разделов

            ByteList par = new ByteList();

            par.AddByte8(this.Version);
            par.AddBufferLimited(this._reserved, RESERVED_SIZE);

            par.AddByte8(this.ParentOnAll);
            par.AddByte8(this.ParentOffAll);
            for (int k = 0; k < DEVICE_COUNT; k++)
            {
                par.AddBuffer(this.Shls[k].Buffer);

            }
            for (int k = 0; k < (DEVICE_COUNT / 2); k++)
            {
                par.AddBuffer(this.Keys[k].Buffer);
            }
            for (int k = 0; k < OUTPUT_COUNT; k++)
            {
                par.AddBuffer(this.Outputs[k].Buffer);
            }
            for (int k = 0; k < PARTITION_COUNT; k++)
            {
                par.AddBuffer(this.Razdels[k].Buffer);
            }
            return par.Buffer;
        }

        /// <summary>
        /// Функция автоматически заполняющая таблицу разделов на основании информации о разделах, которым принадлежат элементы устройства (ключи, шлейфы, реле...)
        /// </summary>
        void RazdelsRefill()
        {
            MirevelPartitionTyp typ;

            // Заполниние таблицы разделов (автоматически определяем не содержится ли объект устройства в зданном разделе, и заполняем таблицу соответственно)
            // Начинаем с 1, т.к. раздел 0 для заполнения типа шлейфа производим отдельно...
            for (int k = 1; k < PARTITION_COUNT; k++)
            {
                typ = MirevelPartitionTyp.Unknow;
                if (typ == MirevelPartitionTyp.Unknow)
                {
                    // перебираем в цикле информацию о шлейфах если нашли принадлежность для раздела k равнему шлейфу, то пишем в таблицу разделов, что раздел является разделом Нормалкой
                    for (int q = 0; q < DEVICE_COUNT; q++)
                    {
                        if (this.Shls[q].Razdel == k)
                        {
                            typ = MirevelPartitionTyp.Normal;
                            break;
                        }
                    }
                }
                if (typ == MirevelPartitionTyp.Unknow)
                {
                    for (int q = 0; q < (DEVICE_COUNT / 2); q++)
                    {
                        if (this.Keys[q].Razdel == k)
                        {
                            typ = MirevelPartitionTyp.Normal;
                            break;
                        }
                    }
                }

                if (typ == MirevelPartitionTyp.Unknow)
                {
                    for (int q = 0; q < OUTPUT_COUNT; q++)
                    {
                        if (((this.Outputs[q].MaskRazdel & (1 << k)) != 0))
                        {
                            typ = MirevelPartitionTyp.Normal;
                            break;
                        }
                    }
                }

                this.Razdels[k].Typ = typ;

                // Parent is reset to -1 (none) first. It is only set when ParentOnAll or
                // ParentOffAll is non-zero: the three Normal partitions right after the device's
                // first partition then get that first partition as parent. Example: start 0 gives
                // partitions 1 to 3 a parent of 0.
                this.Razdels[k].Parent = -1;

                if ((this.ParentOnAll != 0) || (this.ParentOffAll != 0))
                {
                    // Если раздел нормалка
                    if (typ == MirevelPartitionTyp.Normal)
                    {
                        int firstParentPart = MirevelDeviceModelConst.GetPartitionStart(this.TypDevice);
                        if (k == (firstParentPart + 1) || k == (firstParentPart + 2) || k == (firstParentPart + 3))
                            this.Razdels[k].Parent = (sbyte)firstParentPart;
                    }
                    else
                        this.Razdels[k].Parent = -1; // If typ = unknow (empty) 
                }
            }
        }

        /// <summary>
        /// Получить список разделов принадлежащих данному устройству (MirevelPartitionTyp.Normal)
        /// </summary>
        /// <returns></returns>
        public List<int> GetRazdelsList()
        {
            List<int> list = new List<int>();
            for (int k = 0; k < this.Razdels.Length; k++)
            {
                if (this.Razdels[k].Typ == MirevelPartitionTyp.Normal)
                {
                    list.Add(k);
                }
            }
            // Returns null rather than an empty list when no partition is Normal, so callers must
            // check for null.
            if (list.Count > 0)
                return list;
            else
                return null;
        }

        /// <summary>
        /// Sets feature flags from the device type and firmware version. Types not listed lose
        /// ParentOnAll/ParentOffAll support. For M4_03, M8_03 and M8_10, old firmware is
        /// unsupported only when the version is known; the other types check the version without
        /// that guard.
        /// </summary>
        protected override void OnSetVerDevice()
        {
            this.IsSupportedByFirmware = true;
            this.IsParentOnOffAllSupported = true;

            if (this.TypDevice == MirevelDeviceTyp.Mirag_M4_03)
            {
                if ((IsVerKnown() && IsVerBelow(1, 8, 97)))
                {
                    this.IsParentOnOffAllSupported = false;
                    this.IsSupportedByFirmware = false;
                }
            }
            else if (this.TypDevice == MirevelDeviceTyp.Mirag_M8_03)
            {
                if ((IsVerKnown() && IsVerBelow(1, 8, 97)))
                {
                    this.IsParentOnOffAllSupported = false;
                    this.IsSupportedByFirmware = false;
                }
            }
            else if (this.TypDevice == MirevelDeviceTyp.Mirag_GE_X8_01)
            {
                if (IsVerBelow(0, 0, 1))
                {
                    this.IsParentOnOffAllSupported = false;
                }
            }
            else if (this.TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_01)
            {
                if ((IsVerBelow(1, 1, 3)))
                {
                    this.IsParentOnOffAllSupported = false;
                }
            }
            else if (this.TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_02)
            {
                this.IsParentOnOffAllSupported = true;
            }
            else if (this.TypDevice == MirevelDeviceTyp.Mirag_M8_10)
            {
                if ((IsVerKnown() && IsVerBelow(1, 5, 1)))
                {
                    this.IsParentOnOffAllSupported = false;
                    this.IsSupportedByFirmware = false;
                }
            }
            else if (this.TypDevice == MirevelDeviceTyp.Mirag_A4_02)
            {
                if ((IsVerBelow(1, 3, 2)))
                {
                    this.IsParentOnOffAllSupported = false;
                }
            }
            else if (this.TypDevice == MirevelDeviceTyp.Mirag_A4_03)
            {
                this.IsParentOnOffAllSupported = true;
            }
            else if (this.TypDevice == MirevelDeviceTyp.Mirag_A8_01)
            {
                if ((IsVerBelow(1, 1, 1)))
                {
                    this.IsParentOnOffAllSupported = false;
                }
            }
            else if (this.TypDevice == MirevelDeviceTyp.Mirag_A8_03)
            {
                this.IsParentOnOffAllSupported = true;
            }
            else
                this.IsParentOnOffAllSupported = false;
        }
        #endregion
    }
}
