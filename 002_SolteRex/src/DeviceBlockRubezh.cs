/*
 * Holds the settings of a Rubezh link: network address, voltage-calculation type, a 256-bit
 * fire-zone mask and a large reserved area, flattened through Buffer into a 1 + 1 + 32 + 966 =
 * 1000-byte image. IsFireZone and SetZone read and edit single bits of the mask, with zone z kept
 * in byte z / 8, bit z % 8.
 */
using System;

namespace SolteRex
{
    /// <summary>
    /// Параметры Рубеж
    /// </summary>
    public class DeviceBlockRubezh : ModuleNotifyBase
    {
        /// <summary>
        /// Размер бинарника
        /// </summary>
        const int MASK_TYP_ZONE_SIZE = 32;
        const int RESERVED_SIZE = 966;

        #region Openned

        byte _addressMSKP;
        RubezhTyp _typeRSR;
        byte[] _maskTypeZone;
        byte[] _reserved;

        /// <summary>
        /// Сетевой адрес РСМ/РСР
        /// </summary>
        public byte AddressMSKP
        {
            get { return _addressMSKP; }
            set
            {
                _addressMSKP = value;
            }
        }

        /// <summary>
        /// Тип для расчета напряжения
        /// 1 – РСР1, 2 – РСР2, 3 – РСР3
        /// </summary>
        public RubezhTyp TypeRSR
        {
            get { return _typeRSR; }
            set
            {
                _typeRSR = value;
            }
        }

        /// <summary>
        /// Признаки пожарных шлейф (битовая маска)
        /// </summary>
        public byte[] MaskTypeZone
        {
            get { return _maskTypeZone; }
            set
            {
                _maskTypeZone = value;
            }
        }

        /// <summary>
        /// Резерв
        /// </summary>
        public byte[] Reserved
        {
            get { return _reserved; }
            set
            {
                _reserved = value;
            }
        }

        #endregion

        /// <summary>
        /// Данные бинарника
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public byte[] Buffer
        {
            get { return Read(); }
            set { Write(value); }
        }
        public DeviceBlockRubezh()
        {
            Factory();
        }

        public void Factory()
        {
            // Factory defaults: address 1, type RSR3, a zero-filled mask so that no zone is marked
            // fire.
            AddressMSKP = 1;
            TypeRSR = RubezhTyp.RSR3;

            MaskTypeZone = new byte[MASK_TYP_ZONE_SIZE];
            Reserved = new byte[RESERVED_SIZE];
        }

        void Write(byte[] buffer)
        {
            var b = new ByteList(buffer);

            AddressMSKP = b.GetByte8();
            TypeRSR = (RubezhTyp)b.GetByte8();
            // A stored NONE type is replaced by RSR1, so Write never leaves TypeRSR at NONE.
            if (TypeRSR == RubezhTyp.NONE) TypeRSR = RubezhTyp.RSR1;

            MaskTypeZone = b.GetBuffer(MASK_TYP_ZONE_SIZE);
            Reserved = b.GetBuffer(RESERVED_SIZE);
        }
        byte[] Read()
        {
            var b = new ByteList();

            b.AddByte8(AddressMSKP);
            b.AddByte8((byte)TypeRSR);

            b.AddBufferLimited(MaskTypeZone, MASK_TYP_ZONE_SIZE);
            b.AddBufferLimited(Reserved, RESERVED_SIZE);

            return b.Buffer;
        }

        /// <summary>
        /// Является ли зона пожарной
        /// </summary>
        /// <param name="zone"></param>
        /// <returns></returns>
        public bool IsFireZone(int zone)
        {
            // Only zones 0 to 253 are checked; any other zone reports non-fire instead of indexing
            // the mask.
            if (zone < 0 || zone >= 254) return false;

            var n = zone / 8;
            var v = zone % 8;

            // Example: zone 9 gives n = 1, v = 1, so bit 0x02 of MaskTypeZone[1] decides the
            // result.
            return (MaskTypeZone[n] & (1<<v)) != 0;
        }
        /// <summary>
        /// Задать для зоны признак пожарной (1) или непожарной (0)
        /// </summary>
        /// <param name="zone"></param>
        /// <param name="val"></param>
        public void SetZone(int zone, int val)
        {
            if (zone < 0 || zone >= 254) return;
            var n = zone / 8;
            var v = zone % 8;
            // Clears the zone's bit, then ORs in the low bit of val, so any odd val marks the zone
            // fire and any even val clears it. Example: zone 13 is byte 1, bit 5; val 3 sets 0x20
            // in MaskTypeZone[1].
            MaskTypeZone[n] = (byte)((MaskTypeZone[n] & ~(1 << v)) | ((val & 1) << v));
        }
    }
}
