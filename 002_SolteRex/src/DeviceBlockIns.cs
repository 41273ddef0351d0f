/*
 * Describes a block of ten analog inputs, each a DeviceBlockIn holding tactic, inversion, delay,
 * frequency factor, two voltage thresholds, range and reference voltage. DeviceBlockIns owns the
 * array, numbers inputs from 1, and assigns per-type default tactics on factory reset. It flattens
 * every input field by field into its binary image and reads them back in the same order.
 * OnSetVerDevice separately decides from device type and firmware version whether the
 * reference-voltage field is supported.
 */
using System;

namespace SolteRex
{
    /// <summary>
    /// Параметры входа АЦП
    /// </summary>
    public class DeviceBlockIn : ModuleNotifyBase
    {
        /// <summary>
        /// One trailing reserved byte per input in the binary image.
        /// </summary>
        public const int RESERVED_SIZE = 1;

        #region Openned

        int _index;
        InputTactic _inTactic;
        byte _inInvert;
        ushort _inTime;
        uint _inFactor;
        float _inValue_0;
        float _inValue_1;

        byte _inRange;
        ushort _uRef;
        byte[] _reserved;

        public int Index
        {
            get { return _index; }
            set
            {
                _index = value;
            }
        }

        /// <summary>
        /// Тип входа (Тактика)
        /// </summary>
        public InputTactic InTactic
        {
            get { return _inTactic; }
            set
            {
                _inTactic = value;
            }
        }
        /// <summary>
        /// 1-инверсия
        /// </summary>
        public byte InInvert
        {
            get { return _inInvert; }
            set
            {
                _inInvert = value;
            }
        }
        /// <summary>
        /// задержка (мС)
        /// </summary>
        public ushort InTime
        {
            get { return _inTime; }
            set
            {
                _inTime = value;
            }
        }
        /// <summary>
        /// частота (Гц)
        /// </summary>
        public uint InFactor
        {
            get { return _inFactor; }
            set
            {
                _inFactor = value;
            }
        }
        /// <summary>
        /// Первое значение порога (В)
        /// </summary>
        public float InValue_0
        {
            get { return _inValue_0; }
            set
            {
                _inValue_0 = value;
            }
        }
        /// <summary>
        /// Второе знаечние порога (В)
        /// </summary>
        public float InValue_1
        {
            get { return _inValue_1; }
            set
            {
                _inValue_1 = value;
            }
        }
        /// <summary>
        /// Диапазон опорного напряжения
        /// 0 – до 30 В; 1 – до 72 В.
        /// </summary>
        public byte InRange
        {
            get { return _inRange; }
            set
            {
                _inRange = value;
            }
        }

        /// <summary>
        /// Опорное значение напряжения 0 – 2500
        /// </summary>
        public ushort URef
        {
            get { return _uRef; }
            set
            {
                _uRef = value;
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

        public DeviceBlockIn()
        {
            // Defaults come from Factory, so a new input and a reset input start identical, with
            // Index 0 until the owning block numbers it.
            Factory();
        }

        public void Factory()
        {
            Index = 0;
            InTactic = InputTactic.None;
            InInvert = 0;
            // Generic defaults are a delay of 10, factor 1, thresholds 1.0 and 2.5 and range 1;
            // SetTacticIgnition replaces the delay, range and thresholds for ignition inputs.
            InTime = 10;
            InFactor = 1;
            InValue_0 = 1.0f;
            InValue_1 = 2.5f;
            InRange = 1;
            URef = 0;
            Reserved = new byte[RESERVED_SIZE];
        }
    }

    /// <summary>
    /// Параметры Входы АЦП
    /// </summary>
    public class DeviceBlockIns : DeviceBlockBase
    {
        /// <summary>
        /// Размер бинарника
        /// </summary>
        const int IN_MAX = 10;
        /// <summary>
        /// Fifteen reserved bytes follow the version byte and forty close the image.
        /// </summary>
        const int RESERVED_SIZE_0 = 15;
        const int RESERVED_SIZE_1 = 40;

        /// <summary>
        /// Ignition defaults: delay 50, thresholds 3.0 and 8.0, replacing the generic 10, 1.0 and
        /// 2.5.
        /// </summary>
        const int IN_TIME_DEF_FOR_IGNITION = 50;
        const float IN_RANGE_0_FOR_IGNITION = 3.0f;
        const float IN_RANGE_1_FOR_IGNITION = 8.0f;

        byte[] _reserved_0;
        byte[] _reserved_1;

        DeviceBlockIn[] _ins;

        public byte[] Reserved_0
        {
            get { return _reserved_0; }
            set { _reserved_0 = value; }
        }
        public byte[] Reserved_1
        {
            get { return _reserved_1; }
            set { _reserved_1 = value; }
        }

        public DeviceBlockIn[] Ins
        {
            get { return _ins; }
            set { _ins = value; }
        }
        /// <summary>
        /// Not stored in the binary image; it starts true and OnSetVerDevice recomputes it.
        /// </summary>
        public bool IsURefSupported { get; set; }


        public DeviceBlockIns() : base(DeviceBlockBaseTyp.Ins)
        {
            Reserved_0 = new byte[RESERVED_SIZE_0];
            Reserved_1 = new byte[RESERVED_SIZE_1];

            // Inputs are numbered 1 to IN_MAX; the array is reused, not reallocated, by OnFactory
            // and OnWrite.
            Ins = new DeviceBlockIn[IN_MAX];
            for (int i = 0; i < IN_MAX; i++)
            {
                var ins = new DeviceBlockIn();
                ins.Index = i + 1;
                Ins[i] = ins;
            }

            IsURefSupported = true;
        }

        /// <summary>
        /// i is zero-based into Ins, so input number 4 is i = 3. Any earlier tactic, range, delay
        /// and thresholds on that input are overwritten, while inversion, factor and URef are left
        /// as they were.
        /// </summary>
        public void SetTacticIgnition(int i)
        {
            Ins[i].InTactic = InputTactic.Ignition;
            Ins[i].InRange = 1;
            Ins[i].InTime = IN_TIME_DEF_FOR_IGNITION;
            Ins[i].InValue_0 = IN_RANGE_0_FOR_IGNITION;
            Ins[i].InValue_1 = IN_RANGE_1_FOR_IGNITION;
        }

        protected override void OnFactory()
        {
            Reserved_0 = new byte[RESERVED_SIZE_0];
            Reserved_1 = new byte[RESERVED_SIZE_1];

            for (int i = 0; i < IN_MAX; i++)
            {
                // Factory sets Index to 0, so the number is restored right after; the tactic
                // assignments below must come after Factory or it would wipe them.
                Ins[i].Factory();
                Ins[i].Index = i + 1;

                // Mirag_DT_02 and DT_03 use their own layout, with ignition on input 4 (i = 3) and
                // the last two inputs set to None; every other type puts ignition on input 6 (i =
                // 5) and leaves no input at None.
                if (TypDevice == MirevelDeviceTyp.Mirag_DT_02 || TypDevice == MirevelDeviceTyp.Mirag_DT_03)
                {
                    if (i == 0)
                    {
                        Ins[i].InTactic = InputTactic.PressButton;
                    }
                    else if (i == 1)
                    {
                        Ins[i].InTactic = InputTactic.Freq;
                    }
                    else if (i == 2)
                    {
                        Ins[i].InTactic = InputTactic.Guard;
                    }
                    else if (i == 3)
                    {
                        // set input tactic (Ignition)
                        SetTacticIgnition(i);
                    }
                    else if (i == 4)
                    {
                        Ins[i].InTactic = InputTactic.Analog;
                    }
                    else if (i == 5)
                    {
                        Ins[i].InTactic = InputTactic.Pulse;
                    }
                    else if (i == 6)
                    {
                        Ins[i].InTactic = InputTactic.Analog;
                    }
                    else if (i == 7)
                    {
                        Ins[i].InTactic = InputTactic.Analog;
                    }
                    else if (i == 8)
                    {
                        Ins[i].InTactic = InputTactic.None;
                    }
                    else if (i == 9)
                    {
                        Ins[i].InTactic = InputTactic.None;
                    }
                }
                else
                {
                    if (i == 0)
                    {
                        Ins[i].InTactic = InputTactic.PressButton;
                    }
                    else if (i == 1)
                    {
                        Ins[i].InTactic = InputTactic.Freq;
                    }
                    else if (i == 2)
                    {
                        Ins[i].InTactic = InputTactic.Guard;
                    }
                    else if (i == 3)
                    {
                        Ins[i].InTactic = InputTactic.Guard;
                    }
                    else if (i == 4)
                    {
                        Ins[i].InTactic = InputTactic.StaffMode;
                    }
                    else if (i == 5)
                    {
                        SetTacticIgnition(i);
                    }
                    else if (i == 6)
                    {
                        Ins[i].InTactic = InputTactic.Analog;
                    }
                    else if (i == 7)
                    {
                        Ins[i].InTactic = InputTactic.Pulse;
                    }
                    else if (i == 8)
                    {
                        Ins[i].InTactic = InputTactic.Analog;
                    }
                    else if (i == 9)
                    {
                        Ins[i].InTactic = InputTactic.Analog;
                    }
                }
            }
        }

        /// <summary>
        /// Each input takes 1 + 1 + 2 + 4 + 4 + 4 + 1 + 2 + 1 = 20 bytes with four-byte floats, so
        /// the ten inputs span 200 bytes between the 16-byte head and the 40-byte tail. Index is
        /// not in the image and keeps its current value.
        /// </summary>
        protected override bool OnWrite(byte[] buffer)
        {
            var b = new ByteList(buffer);

            Version = b.GetByte8();
            Reserved_0 = b.GetBuffer(RESERVED_SIZE_0);

            for (int i = 0; i < IN_MAX; i++)
            {
                // Values go straight into the existing input objects, and the tactic byte is cast
                // to InputTactic as it stands.
                Ins[i].InTactic = (InputTactic)b.GetByte8();
                Ins[i].InInvert = b.GetByte8();
                Ins[i].InTime = b.GetByte16(Endianess.Little);
                Ins[i].InFactor = b.GetByte32(Endianess.Little);
                Ins[i].InValue_0 = b.GetFloat();
                Ins[i].InValue_1 = b.GetFloat();
                Ins[i].InRange = b.GetByte8();
                Ins[i].URef = b.GetByte16(Endianess.Little);
                Ins[i].Reserved = b.GetBuffer(DeviceBlockIn.RESERVED_SIZE);
            }

            Reserved_1 = b.GetBuffer(RESERVED_SIZE_1);

            return true;
        }
        protected override byte[] OnRead()
        {
            var b = new ByteList();
            b.AddByte8(Version);

            b.AddBufferLimited(Reserved_0, RESERVED_SIZE_0);

            for (int i = 0; i < IN_MAX; i++)
            {
                // The field order here must match OnWrite exactly; the tactic enum is stored as a
                // single byte.
                b.AddByte8((byte)Ins[i].InTactic);
                b.AddByte8(Ins[i].InInvert);
                b.AddByte16(Ins[i].InTime, Endianess.Little);
                b.AddByte32(Ins[i].InFactor, Endianess.Little);
                b.AddFloat(Ins[i].InValue_0);
                b.AddFloat(Ins[i].InValue_1);
                b.AddByte8(Ins[i].InRange);
                b.AddByte16(Ins[i].URef, Endianess.Little);
                b.AddBufferLimited(Ins[i].Reserved, DeviceBlockIn.RESERVED_SIZE);
            }

            b.AddBufferLimited(Reserved_1, RESERVED_SIZE_1);

            return b.Buffer;
        }

        /// <summary>
        /// Вызывается при создании и установке шаблона
        /// заключаем внутрь TypeDevice
        /// </summary>
        protected override void OnSetVerDevice()
        {
            // Starting at true means an unknown firmware version leaves URef support on for every
            // type.
            IsURefSupported = true;

            // With a known version, DT_01 loses support when IsVerBelow(1, 4, 1) holds and DT_02
            // when IsVerBelow(0, 0, 1) holds. DT_03 keeps support at any version, and every other
            // type loses it. Example: an unlisted type with a known version gets false, and the
            // same type with an unknown version gets true.
            if (IsVerKnown())
            {
                if (TypDevice == MirevelDeviceTyp.Mirag_DT_01)
                {
                    if (IsVerBelow(1, 4, 1)) IsURefSupported = false;
                }
                else if (TypDevice == MirevelDeviceTyp.Mirag_DT_02)
                {
                    if (IsVerBelow(0, 0, 1)) IsURefSupported = false;
                }
                else if (TypDevice == MirevelDeviceTyp.Mirag_DT_03)
                {
                }
                else
                {
                    IsURefSupported = false;
                }
            }
        }
    }
}
