/*
 * Models the configuration of one Shl entry as two packed values and exposes their bits as typed
 * properties. Cfg is a 16-bit word: its low byte holds the type in bits 0–4 and a schedule-mode
 * bit in bit 7. Its high byte is read either as a policy value or as seven flag bits, so Policy
 * and the flags share storage. CfgEx holds an extended type in bits 0–2 and a mark in bits 3–7.
 * DecideShlTypDetailed turns type and marks into a cached detailed type, which must be refreshed
 * after Cfg or CfgEx are assigned directly.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

namespace SolteRex
{
    public class DeviceBlockShl : ModuleNotifyBase
    {
        /// <summary>
        /// Bit 7 of the low Cfg byte; the Sched setter keeps it equal to the schedule bit of TypEx.
        /// </summary>
        const byte BIT_CFG_MODE =     (byte)(1 << (8 - 1));
        const byte BIT_SCHED_MODE = (byte)(1 << 0);

        private int _index;			// индекс ШЛ в рабочей таблице (Только для ПК)
        private ushort _cfg;
        private byte _cfgEx;

        /// <summary>
        /// Cached detailed type; the value Unknow makes the getter recompute it.
        /// </summary>
        private MirevelShlTypDetailed _typDetailedOverride;

        [XmlIgnore]
        public MirevelShlTyp Typ
        {
            get
            {
                // Only bits 0–4 form the type. Example: for a low byte of 0x83 the type is 3, and
                // bit 7 is the schedule-mode bit.
                return (MirevelShlTyp)(GetLowByteCfg() & 0x1F);
            }
            set
            {
                // Changing the type wipes the whole configuration: flags, policy, marks, extended
                // type and schedule mode are all cleared before the new type is stored.
                Cfg = 0;
                CfgEx = 0;

                // A Fire entry starts with policy One in the high byte. Other types leave that
                // byte zero and announce that every flag property changed, since each now reads
                // false.
                if (value == MirevelShlTyp.Fire)
                    Policy = MirevelShlPolicy.One;
                else
                {
                    OnPropertyChanged("Quick");
                    OnPropertyChanged("Pause");
                    OnPropertyChanged("Auto");
                    OnPropertyChanged("Always");
                    OnPropertyChanged("Invert");
                    OnPropertyChanged("Quiet");
                    OnPropertyChanged("Night");
                    OnPropertyChanged("Sched");
                }

                // The type is masked to five bits so it cannot spill into the schedule-mode bit.
                SetLowByteCfg((byte)((int)value & 0x1F));
                OnPropertyChanged("Typ");
            }
        }

        [XmlIgnore]
        public MirevelShlMarkEx MarkEx
        {
            // MarkEx is CfgEx shifted right by 3, and the setter keeps the low three TypEx bits.
            // Example: TypEx 5 and MarkEx 2 give CfgEx 0x15.
            get { return (MirevelShlMarkEx)(CfgEx >> 3); }
            set { CfgEx = (byte)((CfgEx & 7) | ((int)value << 3)); }
        }

        [XmlIgnore]
        public MirevelShlTypEx TypEx
        {
            // TypEx is the low three bits; the setter masks the value to three bits and leaves the
            // mark bits untouched.
            get { return (MirevelShlTypEx)(CfgEx & 7); }
            set { CfgEx = (byte)((CfgEx & ~7) | ((int)value & 7)); }
        }

        [XmlIgnore]
        public MirevelShlPolicy Policy
        {
            get
            {
                // Policy is the whole high byte of Cfg, the same byte used by Flags and the seven
                // flag properties, so setting either view changes the other.
                return (MirevelShlPolicy)GetHighByteCfg();
            }
            set
            {
                SetHighByteCfg((byte)value);
                OnPropertyChanged("Policy");
            }
        }

        [XmlIgnore]
        public byte Flags
        {
            get { return GetHighByteCfg(); }
            set { SetHighByteCfg(value); }
        }

        [XmlIgnore]
        public bool Quick
        {
            // Each flag is one bit of the high Cfg byte: Quick 0, Pause 1, Auto 2, Always 3,
            // Invert 4, Quiet 5, Night 6. LFlgsSet and LFlgsGet use the same positions. These
            // setters raise no PropertyChanged.
            get { return Conv.GetBit(Flags, 0); }
            set { Flags = Conv.SetBit(Flags, 0, value); }
        }

        [XmlIgnore]
        public bool Pause
        {
            get { return Conv.GetBit(Flags, 1); }
            set { Flags = Conv.SetBit(Flags, 1, value); }
        }

        [XmlIgnore]
        public bool Auto
        {
            get { return Conv.GetBit(Flags, 2); }
            set { Flags = Conv.SetBit(Flags, 2, value); }
        }

        [XmlIgnore]
        public bool Always
        {
            get { return Conv.GetBit(Flags, 3); }
            set { Flags = Conv.SetBit(Flags, 3, value); }
        }

        [XmlIgnore]
        public bool Invert
        {
            get { return Conv.GetBit(Flags, 4); }
            set { Flags = Conv.SetBit(Flags, 4, value); }
        }

        [XmlIgnore]
        public bool Quiet
        {
            get { return Conv.GetBit(Flags, 5); }
            set { Flags = Conv.SetBit(Flags, 5, value); }
        }

        [XmlIgnore]
        public bool Night
        {
            get { return Conv.GetBit(Flags, 6); }
            set { Flags = Conv.SetBit(Flags, 6, value); }
        }

        [XmlIgnore]
        public bool Sched
        {
            // Sched reads only the schedule bit of TypEx. The setter updates that bit and bit 7 of
            // the low Cfg byte together, so the two stay equal.
            get { return (TypEx & MirevelShlTypEx.Schedule) != 0; }
            set
            {
                if (value)
                {
                    TypEx |= MirevelShlTypEx.Schedule;
                    SetLowByteCfg((byte)(GetLowByteCfg() | BIT_CFG_MODE));
                }
                else
                {
                    TypEx &= ~MirevelShlTypEx.Schedule;
                    SetLowByteCfg((byte)(GetLowByteCfg() & ~BIT_CFG_MODE));
                }
            }
        }

        [XmlIgnore]
        public bool IsMark_Kts
        {
            // The three mark properties share the Mark bit of TypEx and the MarkEx field, so at
            // most one of them is true, and setting one true replaces any other mark.
            get { return (TypEx & MirevelShlTypEx.Mark) != 0 && (MarkEx == MirevelShlMarkEx.Kts); }
            set
            {
                if (value)
                {
                    TypEx |= MirevelShlTypEx.Mark;
                    MarkEx = MirevelShlMarkEx.Kts;
                }
                else
                {
                    // Clearing removes the mark whatever it was. For example, setting IsMark_Kts
                    // false while a Water mark is active also clears Water.
                    TypEx &= ~MirevelShlTypEx.Mark;
                    MarkEx = MirevelShlMarkEx.None;
                }
            }
        }

        [XmlIgnore]
        public bool IsMark_Water
        {
            get { return (TypEx & MirevelShlTypEx.Mark) != 0 && (MarkEx == MirevelShlMarkEx.Water); }
            set
            {
                if (value)
                {
                    TypEx |= MirevelShlTypEx.Mark;
                    MarkEx = MirevelShlMarkEx.Water;
                }
                else
                {
                    TypEx &= ~MirevelShlTypEx.Mark;
                    MarkEx = MirevelShlMarkEx.None;
                }
            }
        }

        [XmlIgnore]
        public bool IsMark_Gas
        {
            get { return (TypEx & MirevelShlTypEx.Mark) != 0 && (MarkEx == MirevelShlMarkEx.Gas); }
            set
            {
                if (value)
                {
                    TypEx |= MirevelShlTypEx.Mark;
                    MarkEx = MirevelShlMarkEx.Gas;
                }
                else
                {
                    TypEx &= ~MirevelShlTypEx.Mark;
                    MarkEx = MirevelShlMarkEx.None;
                }
            }
        }

        public int Index
        {
            get { return _index; }
            set
            {
                // Notifies only when the value actually changes.
                if (_index != value)
                {
                    _index = value;
                    OnPropertyChanged("Index");
                }
            }
        }

        public ushort Cfg
        {
            get { return _cfg; }
            set
            {
                _cfg = value;
            }
        }

        public byte CfgEx
        {
            get { return _cfgEx; }
            set
            {
                _cfgEx = value;
            }
        }

        public MirevelShlTypDetailed TypDetailedOverride
        {
            get
            {
                // Refresh is lazy: only an Unknow cache triggers DecideShlTypDetailed. A known but
                // outdated value is returned as it is until DecideShlTypDetailed is called
                // explicitly.
                if (_typDetailedOverride == MirevelShlTypDetailed.Unknow)
                {
                    DecideShlTypDetailed();
                }

                return _typDetailedOverride;
            }
            set
            {
                _typDetailedOverride = value;
            }
        }

        public DeviceBlockShl()
        {
            // Starting at Guard means the getter does not recompute for a new instance unless the
            // field is later set to Unknow.
            TypDetailedOverride = MirevelShlTypDetailed.Guard;
        }

        public void Factory()
        {
            Cfg = 0;
            CfgEx = 0;
            TypDetailedOverride = MirevelShlTypDetailed.Guard;
        }

        public void DecideShlTypDetailed()
        {
            // Guard entries are refined by mark, checked in the order Kts, Water, Gas. Every other
            // listed type maps to its detailed counterpart, and any unmatched type value falls
            // back to Guard.
            if (Typ == MirevelShlTyp.Guard)
            {
                //Охранный
                //Kts
                if (IsMark_Kts)
                {
                    TypDetailedOverride = MirevelShlTypDetailed.Kts;
                }
                else
                    //Water
                    if (IsMark_Water)
                    {
                        TypDetailedOverride = MirevelShlTypDetailed.WaterLeaks;
                    }
                    else
                        //Gas
                        if (IsMark_Gas)
                        {
                            TypDetailedOverride = MirevelShlTypDetailed.GasLeaks;
                        }
                        else
                        {
                            TypDetailedOverride = MirevelShlTypDetailed.Guard;
                        }
            }
            else
                if (Typ == MirevelShlTyp.Fire)
                {
                    //Пожарный 1
                    TypDetailedOverride = MirevelShlTypDetailed.Fire;
                }
                else
                    if (Typ == MirevelShlTyp.FirePcn)
                    {
                        //Пожарный 2
                        TypDetailedOverride = MirevelShlTypDetailed.FirePcn;
                    }
                    else
                        if (Typ == MirevelShlTyp.Tech)
                        {
                            //Технический
                            TypDetailedOverride = MirevelShlTypDetailed.Tech;
                        }
                        else
                            if (Typ == MirevelShlTyp.Birp)
                            {
                                //БИРП
                                TypDetailedOverride = MirevelShlTypDetailed.Birp;
                            }
                            else
                                if (Typ == MirevelShlTyp.Emerg)
                                {
                                    //Доп. оборудование
                                    TypDetailedOverride = MirevelShlTypDetailed.Emerg;
                                }
                                else
                                    if (Typ == MirevelShlTyp.None)
                                    {
                                        //Дежурное
                                        TypDetailedOverride = MirevelShlTypDetailed.None;
                                    }
                                    else
                                        if (Typ == MirevelShlTyp.FireIn)
                                        {
                                            //Пожарный ввод
                                            TypDetailedOverride = MirevelShlTypDetailed.FireIn;
                                        }
                                        else
                                            if (Typ == MirevelShlTyp.DefectIn)
                                            {
                                                //Дефектный
                                                TypDetailedOverride = MirevelShlTypDetailed.DefectIn;
                                            }
                                            else
                                            {
                                                //Неопределен по умолчанию охранный
                                                TypDetailedOverride = MirevelShlTypDetailed.Guard;
                                            }

        }

        //Read/Write from lflgs

        public void LFlgsSet(byte lflgs)
        {
            // Copies bits 0–6 of lflgs into the flags and ignores bit 7. Example: 0x41 sets Quick
            // and Night and clears the rest.
            Quick = ((lflgs & 0x01) != 0);//0
            Pause = ((lflgs & 0x02) != 0);//1
            Auto = ((lflgs & 0x04) != 0);//2
            Always = ((lflgs & 0x08) != 0);//3
            Invert = ((lflgs & 0x10) != 0);//4
            Quiet = ((lflgs & 0x20) != 0);//5
            Night = ((lflgs & 0x40) != 0);//6
        }

        public byte LFlgsGet(byte lflgs)
        {
            // Merges the flags into the given byte: bits 0–6 are forced to the flag values and bit
            // 7 is left as passed in. Example: input 0x80 with only Quick and Night set returns
            // 0xC1.
            if (Quick)
                lflgs |= 0x01;//0
            else
                lflgs &= 0xFE;//0

            if (Pause)
                lflgs |= 0x02;//1
            else
                lflgs &= 0xFD;//1

            if (Auto)
                lflgs |= 0x04;//2
            else
                lflgs &= 0xFB;//2

            if (Always)
                lflgs |= 0x08;//3
            else
                lflgs &= 0xF7;//3

            if (Invert)
                lflgs |= 0x10;//4
            else
                lflgs &= 0xEF;//4

            if (Quiet)
                lflgs |= 0x20;//5
            else
                lflgs &= 0xDF;//5

            if (Night)
                lflgs |= 0x40;//6
            else
                lflgs &= 0xBF;//6

            return lflgs;
        }

        private byte GetLowByteCfg()
        {
            // These helpers split and rebuild Cfg through Conv. Every typed property above goes
            // through them, so Cfg is the only stored copy of type, policy, flags and schedule
            // mode.
            return Conv.GetLow(Cfg);
        }

        private byte GetHighByteCfg()
        {
            return Conv.GetHigh(Cfg);
        }

        private void SetLowByteCfg(byte value)
        {
            Cfg = Conv.SetLow(Cfg, value);
        }

        private void SetHighByteCfg(byte value)
        {
            Cfg = Conv.SetHigh(Cfg, value);
        }


    }
}
