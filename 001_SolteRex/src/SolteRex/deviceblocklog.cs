/*
 * Keeps the device's logging configuration: a log level for each of 256 modules, a 16-bit
 * retention value and 5 reserved bytes, packed behind a version byte into a 264-byte buffer. The
 * IsLogEnableOnDevice setter replaces the whole module table with a preset that depends on the
 * device type, and its getter reports whether any module is not Off. OnRead first recomputes
 * CountLogRes from the table so the value sent matches the modules. OnWrite loads the fields
 * straight from the device in the same order. GetPartialParts and GetPartialSize split the block
 * into transfers of 140 bytes.
 */
using System;
using System.Xml.Serialization;

namespace SolteRex
{
    /// <summary>
    /// Сервисные данные для [SEC|RTC][CMD][DATA<LOG>]
    /// </summary>
    public class DeviceBlockLog : DeviceBlockBase
    {
        // ============================================================================
        // CONST
        // Сервисные данные
        private const int RESERVED_SIZE = 5;
        private const int LOG_MOD_COUNT = 256;   // log.service in STM config

        /// <summary>
        /// The constructor, LogDaysRecalculate and the IsLogEnableOnDevice setter set CountLogRes
        /// only to one of these two values. LOGDAYS_ON is used while any module logs, and
        /// LOGDAYS_OFF (65535) when none do.
        /// </summary>
        public const int LOGDAYS_ON = 30;      // default on, always
        public const int LOGDAYS_OFF = 0xFFFF; // infinite data log

        /// <summary>
        /// Display names. ConfigName starts as LOG_NAME_NONAME and is not part of the packed device
        /// buffer.
        /// </summary>
        public const string LOG_NAME_NONAME = "Без имени";
        public const string LOG_NAME_OFF = "Выкл.";
        public const string LOG_NAME_ON = "Вкл.";

        // ============================================================================
        // State

        // 1+5+2+256
        // Пакет от исходной STM
        private byte[] _reserved;
        /// <summary>
        /// поправка, данные от исходной STM: {0, 0, 0, 0, 0}
        /// </summary>
        public byte[] Reserved { get { return _reserved; } set { _reserved = value; } }

        public ushort CountLogRes { get; set; }

        /// <summary>
        /// Indexed by module number 0 to 255. Every loop in this class walks exactly LOG_MOD_COUNT
        /// entries, so a replacement array must hold at least 256 items.
        /// </summary>
        public MirevelDeviceLogLevel[] Mods { get; set; }

        /// <summary>
        /// Пользовательское имя
        /// </summary>
        public string ConfigName { get; set; }

        /// <summary>
        /// Just default
        /// </summary>
        [XmlIgnore]
        public bool IsLogEnableOnDevice
        {
            // Scans from module 0 and stops at the first level that is not Off; an all-Off table
            // returns false.
            get 
            {
                foreach (MirevelDeviceLogLevel mod in Mods)
                {
                    // Есть
                    if (mod != MirevelDeviceLogLevel.Off)
                        return true;
                }

                // Нету
                return false;
            }

            // Both branches first reset all 256 modules to Off and then apply a preset chosen by
            // the inherited TypDevice. The result therefore depends on the device type being set
            // before this runs.
            set
            {
                // -----------------------
                // Вкл.
                if (value)
                {
                    CountLogRes = LOGDAYS_ON;

                    // base
                    // `log service` in STM
                    // SO
                    for (int i = 0; i < LOG_MOD_COUNT; i++)
                        Mods[i] = MirevelDeviceLogLevel.Off;
                    // Mirag
                    if (TypDevice == MirevelDeviceTyp.Mirag_A4_02 || TypDevice == MirevelDeviceTyp.Mirag_A4_03 ||
                        TypDevice == MirevelDeviceTyp.Mirag_A8_01 || TypDevice == MirevelDeviceTyp.Mirag_A8_03)
                    {
                        // The four Mirag models get this list of 18 modules at Info, and every
                        // other device type gets the 21-module list in the else branch.
                        Mods[1] = MirevelDeviceLogLevel.Info; // System
                        Mods[27] = MirevelDeviceLogLevel.Info; // Config
                        Mods[5] = MirevelDeviceLogLevel.Info; // Power1
                        Mods[33] = MirevelDeviceLogLevel.Info; // Power2
                        Mods[34] = MirevelDeviceLogLevel.Info; // Power3
                        // LOGDAYS_ON is 30, so this line enables module 30.
                        Mods[LOGDAYS_ON] = MirevelDeviceLogLevel.Info; // Power4
                        Mods[4] = MirevelDeviceLogLevel.Info;  // Battery

                        Mods[13] = MirevelDeviceLogLevel.Info; // NoInput
                        Mods[2] = MirevelDeviceLogLevel.Info;  // Tamper
                        Mods[24] = MirevelDeviceLogLevel.Info; // Tamper State                        
                        Mods[46] = MirevelDeviceLogLevel.Info; // Reboots

                        Mods[40] = MirevelDeviceLogLevel.Info; // Gsm, con
                        Mods[41] = MirevelDeviceLogLevel.Info; // Gsm, call
                        Mods[42] = MirevelDeviceLogLevel.Info; // Gsm, cmd
                        Mods[43] = MirevelDeviceLogLevel.Info; // Gsm, user level
                        Mods[11] = MirevelDeviceLogLevel.Info; // Uart devices
                        Mods[59] = MirevelDeviceLogLevel.Info; // System IR                        
                        Mods[16] = MirevelDeviceLogLevel.Info; // FRAM
                    }
                    else
                    {
                        // Systems Logging
                        Mods[1] = MirevelDeviceLogLevel.Info; // System
                        Mods[2] = MirevelDeviceLogLevel.Info; // Tamper
                        Mods[21] = MirevelDeviceLogLevel.Info; // SetNorm
                        Mods[24] = MirevelDeviceLogLevel.Info; // Tamp.State
                        Mods[27] = MirevelDeviceLogLevel.Info; // Conf
                        Mods[46] = MirevelDeviceLogLevel.Info; // Reboot
                        Mods[40] = MirevelDeviceLogLevel.Info; // Gsm, con
                        Mods[41] = MirevelDeviceLogLevel.Info; // Gsm, call
                        Mods[42] = MirevelDeviceLogLevel.Info; // Gsm, cmd
                        Mods[43] = MirevelDeviceLogLevel.Info; // Gsm, UserLevel
                        Mods[44] = MirevelDeviceLogLevel.Info; // Gsm, Msg

                        // Power
                        Mods[5] = MirevelDeviceLogLevel.Info; // Ups
                        Mods[4] = MirevelDeviceLogLevel.Info; // Bat
                        Mods[11] = MirevelDeviceLogLevel.Info; // Uart
                        Mods[LOGDAYS_ON] = MirevelDeviceLogLevel.Info; // Power
                        Mods[32] = MirevelDeviceLogLevel.Info; // Power2
                        Mods[65] = MirevelDeviceLogLevel.Info; // Power4
                        Mods[33] = MirevelDeviceLogLevel.Info; // Power3
                        Mods[59] = MirevelDeviceLogLevel.Info; // System.Ir
                        Mods[34] = MirevelDeviceLogLevel.Info; // PwrStatus
                        Mods[16] = MirevelDeviceLogLevel.Info; // Fram
                    }
                }
                // -----------------------
                // Выкл
                else
                {
                    // Disabling sets retention to LOGDAYS_OFF and clears every module, but the
                    // four Mirag models then get six modules back at Info (1, 27, 5, 33, 34 and
                    // 30). For them the getter still returns true, and the next OnRead
                    // recalculates CountLogRes to LOGDAYS_ON.
                    CountLogRes = LOGDAYS_OFF;

                    // base
                    // `log service` in STM
                    // SO
                    for (int i = 0; i < LOG_MOD_COUNT; i++)
                        Mods[i] = MirevelDeviceLogLevel.Off;

                    // Mirag
                    if (TypDevice == MirevelDeviceTyp.Mirag_A4_02 || TypDevice == MirevelDeviceTyp.Mirag_A4_03 ||
                        TypDevice == MirevelDeviceTyp.Mirag_A8_01 || TypDevice == MirevelDeviceTyp.Mirag_A8_03)
                    {
                        Mods[1] = MirevelDeviceLogLevel.Info; // System
                        Mods[27] = MirevelDeviceLogLevel.Info; // Config
                        Mods[5] = MirevelDeviceLogLevel.Info; // Power1
                        Mods[33] = MirevelDeviceLogLevel.Info; // Power3
                        Mods[34] = MirevelDeviceLogLevel.Info; // Power4
                        Mods[LOGDAYS_ON] = MirevelDeviceLogLevel.Info; // Power2
                    }
                }
            }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public DeviceBlockLog()
            :base(DeviceBlockBaseTyp.Log)
        {
            // Starts with every module Off and retention at LOGDAYS_OFF, which agrees with
            // LogDaysRecalculate. Unlike OnFactory, this does not apply the device-type preset.
            Reserved = new byte[RESERVED_SIZE];
            Mods = new MirevelDeviceLogLevel[LOG_MOD_COUNT];
            CountLogRes = LOGDAYS_OFF;
            for (int i = 0; i < LOG_MOD_COUNT; i++)
                Mods[i] = MirevelDeviceLogLevel.Off;
            ConfigName = LOG_NAME_NONAME;
        }

        protected override void OnFactory()
        {
            Reserved = new byte[RESERVED_SIZE];
            // Setting false applies the disable preset from the setter, so after a factory reset
            // Mirag models still keep six modules at Info.
            IsLogEnableOnDevice = false;
        }

        /// <summary>
        /// Так как настройка сразу же сохраняется на устройстве, пересчитываем
        /// Поля данных для устройства
        /// </summary>
        /// <returns></returns>
        protected override byte[] OnRead()
        {
            // Recomputing first keeps the 2 retention bytes in step with the module table, since
            // edits to Mods do not touch CountLogRes themselves.
            LogDaysRecalculate();

            // пакуем данные
            ByteList buffer = new ByteList();

            // Версия
            buffer.AddByte8(Version);

            // Данные
            buffer.AddBufferLimited(Reserved, RESERVED_SIZE);
            // The version byte and 5 reserved bytes come first; this adds 2 retention bytes and
            // the loop adds 256 level bytes, 264 in total.
            buffer.AddByte16(CountLogRes, Endianess.Little);
            for (int i = 0; i < LOG_MOD_COUNT; i++)
                buffer.AddByte8((byte)Mods[i]);

            return buffer.Buffer;
        }

        protected override bool OnWrite(byte[] buffer)
        {
            // Upacket
            ByteList bufferByteList = new ByteList(buffer);
            // Unpacks in the same order OnRead packs. CountLogRes is taken as sent, not
            // recalculated, and each level byte is cast to MirevelDeviceLogLevel as is.
            Version = bufferByteList.GetByte8();
            Reserved = bufferByteList.GetBuffer(RESERVED_SIZE);
            CountLogRes = bufferByteList.GetByte16(Endianess.Little);
            for (int i = 0; i < LOG_MOD_COUNT; i++)
                Mods[i] = (MirevelDeviceLogLevel)bufferByteList.GetByte8();
            return true;
        }
                      

        // ---------------------------------------------------------------------------
        // Standard methods, не рассчитаны для `DeviceUartData`
        public bool IsSame(DeviceBlockLog blockLog)
        {
            // Compares only the module levels and ignores CountLogRes, Reserved, Version and
            // ConfigName; the first differing entry ends the scan.
            for (int i = 0; i < LOG_MOD_COUNT; i++)
            {
                if (Mods[i] != blockLog.Mods[i])
                    return false;
            }
            return true;
        }

        public void CopyLogConfig(DeviceBlockLog blockLog)
        {
            // Copies values entry by entry into this block's own Mods array rather than taking
            // over the other block's array.
            CountLogRes = blockLog.CountLogRes;            
            for (int i = 0; i < LOG_MOD_COUNT; i++)
                Mods[i] = blockLog.Mods[i];
        }

        /// <summary>
        /// Called by OnRead before packing. It switches to LOGDAYS_ON as soon as one module is not
        /// Off, so an all-Off table is the only case that yields LOGDAYS_OFF.
        /// </summary>
        public void LogDaysRecalculate()
        {
            for (int i = 0; i < LOG_MOD_COUNT; i++)
            {
                // Хоть что то присутствует
                if (Mods[i] != MirevelDeviceLogLevel.Off)
                {
                    CountLogRes = LOGDAYS_ON;
                    return;
                }
            }
            CountLogRes = LOGDAYS_OFF;
        }

        #region ----> IUartPartialReadWrite <----
        public override int GetPartialParts()
        {
            // Ceiling division of Size by the 140-byte part. For a 264-byte block, 264 / 140 = 1
            // with remainder 124, so one extra part makes 2.
            int n = Size / GetPartialSize();
            int r = Size % GetPartialSize() > 0 ? 1 : 0;
            return n + r;
        }

        // В одном пакете
        public override int GetPartialSize()
        {
            return 140;
        }
        #endregion
    }
}
