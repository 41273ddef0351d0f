/*
 * Parses binary records for monitoring groups, control objects, devices and observed objects out
 * of a byte buffer. MS_Base supplies readers for 32-bit integers, doubles, length-prefixed code
 * page 1251 strings, length-prefixed byte blocks and an 8-byte packed time. Each reader checks the
 * bytes left, reads at the shared index, advances it, and logs and returns false when the buffer
 * is too short. Each record's LoadBytes calls these readers in a fixed field order and stops at
 * the first failure, so a record parses only if every earlier field lined up. The version number
 * and the flags passed in decide which optional fields are expected in the stream.
 */
using System;
using System.Text;

namespace SolteRex
{
    #region MS_Base
    /// <summary>
    /// Holds no state. In every reader idx is the read position and is moved past whatever was
    /// consumed. On a false return idx may already have moved, so a caller that wants to retry must
    /// keep its own copy of the start position.
    /// </summary>
    public class MS_Base
    {
        public MS_Base()
        {

        }

        /// <summary>
        /// Reads 4 bytes with BitConverter, so the byte order is the machine's own, then advances
        /// idx by 4. Unlike the other readers it is public and static, so it needs no record
        /// instance. Example: with a 10-byte buffer and idx 7, only 3 bytes remain, so it logs and
        /// returns false with idx and Val unchanged.
        /// </summary>
        public static bool LoadBytes_Int32(byte[] inBuf, ref int idx, ref int Val)
        {
            // The subtraction form cannot overflow the way idx + 4 could. An idx past the end
            // gives a negative remainder and also fails.
            if (inBuf.Length - idx < 4) {
                Program.TraceMod(DebugLevel.Error, "App", "Ошибка LoadBytes_Int32 - недостаточная длина блока данных!, позиция " + idx.ToString());
                return false; //неправильный размер исходного массива
            }
            Val = BitConverter.ToInt32(inBuf, idx);
            idx += 4;
            return true;
        }
        /// <summary>
        /// Same pattern as the Int32 reader, for an 8-byte double.
        /// </summary>
        protected bool LoadBytes_Double(byte[] inBuf, ref int idx, ref double Val)
        {
            if (inBuf.Length - idx < 8) {
                Program.TraceMod(DebugLevel.Error, "App", "Ошибка LoadBytes_Double - недостаточная длина блока данных!, позиция " + idx.ToString());
                return false; //неправильный размер исходного массива
            }
            Val = BitConverter.ToDouble(inBuf, idx);
            idx += 8;
            return true;
        }
        /// <summary>
        /// Reads a 4-byte length N, then N bytes decoded with code page 1251, one byte per
        /// character; negative lengths and lengths above 4096 are rejected. Example: a prefix of 3
        /// followed by three bytes gives a 3-character string and moves idx by 7.
        /// </summary>
        protected bool LoadBytes_String(byte[] inBuf, ref int idx, ref string strVal)
        {
            if (inBuf.Length - idx < 4) {
                Program.TraceMod(DebugLevel.Error, "App", "Ошибка LoadBytes_String - недостаточная длина блока данных длины строки!, позиция " + idx.ToString());
                return false;   //неправильный размер исходного массива
            }
            int nCount = BitConverter.ToInt32(inBuf, idx);
            idx += 4;
            // Cleared before the remaining checks, so on the failures below the caller sees an
            // empty string rather than its old value.
            strVal = "";
            // Zero is a valid empty string: 4 bytes are consumed and nothing is decoded.
            if (nCount == 0)
                return true;
            // idx is already past the prefix here, so a rejected length leaves idx 4 bytes further
            // on.
            if (nCount < 0 || nCount > 4096) {
                Program.TraceMod(DebugLevel.Error, "App", "Ошибка LoadBytes_String - превышение ограничения на длину строки!, позиция " + idx.ToString());
                return false;  //превышение ограничения на длину строки
            }
            if (inBuf.Length - idx < nCount) {
                Program.TraceMod(DebugLevel.Error, "App", "Ошибка LoadBytes_String - недостаточная длина блока данных для загрузки строки!, позиция " + idx.ToString());
                return false; //неправильный размер исходного массива
            }
            Encoding code = Encoding.GetEncoding(1251);
            try {
                strVal = code.GetString(inBuf, idx, nCount);
            } catch (Exception ex) {
                // idx is advanced before logging, so the logged position is the end of the bad
                // string, not its start.
                idx += nCount;
                Program.TraceMod(DebugLevel.Error, "App", "Ошибка LoadBytes_String преобразования - " + ex.Message + ", позиция " + idx.ToString());
                return false;
            }
            idx += nCount;
            return true;
        }
        /// <summary>
        /// Same framing as the string reader (4-byte length, at most 4096 bytes), but it copies raw
        /// bytes into a new array. arrVal becomes an empty array for a zero length and for the
        /// length checks that fail after the prefix.
        /// </summary>
        protected bool LoadBytes_Data(byte[] inBuf, ref int idx, ref byte[] arrVal)
        {
            if (inBuf.Length - idx < 4) {
                Program.TraceMod(DebugLevel.Error, "App", "Ошибка LoadBytes_Data - недостаточная длина блока данных длины строки!, позиция " + idx.ToString());
                return false; //неправильный размер исходного массива
            }
            int nCount = BitConverter.ToInt32(inBuf, idx);
            idx += 4;
            arrVal = new byte[0];
            if (nCount == 0)
                return true;
            if (nCount < 0 || nCount > 4096) {
                Program.TraceMod(DebugLevel.Error, "App", "Ошибка LoadBytes_Data - превышение ограничения на длину данных!, позиция " + idx.ToString());
                return false;  //превышение ограничения на длину данных
            }
            if (inBuf.Length - idx < nCount) {
                Program.TraceMod(DebugLevel.Error, "App", "Ошибка LoadBytes_Data - недостаточная длина блока данных для загрузки!, позиция " + idx.ToString());
                return false; //неправильный размер исходного массива
            }
            arrVal = new byte[nCount];
            Array.Copy(inBuf, idx, arrVal, 0, nCount);
            idx += nCount;
            return true;
        }
        /// <summary>
        /// Decodes an 8-byte packed time: byte 0 second, 1 minute, 2 hour, 3 day, 4 month, bytes
        /// 5–6 a 16-bit year; byte 7 is skipped. A bad value, such as a month byte of 0, makes
        /// DateTime throw. The catch then stores default(DateTime) and still advances 8 bytes and
        /// returns true, so the following fields stay aligned.
        /// </summary>
        protected bool LoadBytes_Time(byte[] inBuf, ref int idx, ref DateTime timeVal)
        {
            if (inBuf.Length - idx < 8) {
                Program.TraceMod(DebugLevel.Error, "App", "Ошибка LoadBytes_Time - недостаточная длина блока данных!, позиция " + idx.ToString());
                return false; //неправильный размер исходного массива
            }
            try {
                timeVal = new DateTime(BitConverter.ToInt16(inBuf, idx + 5), (int)inBuf[idx + 4],
                                        (int)inBuf[idx + 3], (int)inBuf[idx + 2], (int)inBuf[idx + 1],
                                        (int)inBuf[idx + 0]);
            } catch (Exception ex) {
                Program.TraceMod(DebugLevel.Error, "App", "Ошибка LoadBytes_Time - " + ex.Message + ", позиция " + idx.ToString());
                timeVal = new DateTime();
            }
            idx += 8;
            return true;
        }
    }

    #endregion
    #region MS_GroupData
    // Расширенные данные группы объектов информации мониторинга в бинарном формате
    public class MS_GroupData : MS_Base
    {
        public int _nID;
        private int _nType;
        public String _strName;
        private String _strDescr;
        private String _strSettings;
        private int _nAutoProcess;
        private int _nServerID;
        private int _nNumber;
        private int _nExternalNumber;

        public MS_GroupData()
        {
        }
        /// <summary>
        /// Reads two ints, three strings (name, description, settings) and four ints. That is at
        /// least 36 bytes when every string is empty, or 40 from version 262153. Fields read before
        /// a failure keep their new values.
        /// </summary>
        public bool LoadBytes(byte[] inBuf, ref int idx, uint pcnVersion)
        {
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nID)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nType)) return false;
            if (!LoadBytes_String(inBuf, ref idx, ref _strName)) return false;
            if (!LoadBytes_String(inBuf, ref idx, ref _strDescr)) return false;
            if (!LoadBytes_String(inBuf, ref idx, ref _strSettings)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nAutoProcess)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nServerID)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nNumber)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nExternalNumber)) return false;
            // From version 262153 a trailing int is present; it is read into _nServerID, replacing
            // the value read a few fields earlier.
            if ((pcnVersion >= 262153) && !LoadBytes_Int32(inBuf, ref idx, ref _nServerID)) return false;
            return true;
        }
    }
    #endregion
    #region MS_ObjectData
    public class MS_ObjectData : MS_Base
    {
        //-----------------------------------------------------
        // Расширенные данные объекта упр-я информации мониторинга в бинарном формате
        //-----------------------------------------------------
        public int _nID;//4
        public int _nGroup;//4
        private int _nNumber;
        private int _nExternalNumber;
        public int _nDeviceID;
        private int _nPartition;
        private int _nType;
        private int _nFlags;
        private int _nTimeout;//4
        private int _nScheduleInterval;//4
        public String _strName;
        private String _strUnknown;
        private String _strDescr;
        private String _strPassword;
        public String _strSettings;
        private String _strGUID;
        private byte[] _pData;
        public int _nState;//4
        private int _nStateMask;
        public int _nDynamicState;//4
        private int _nMessageID;
        private int _nKey;
        private System.DateTime _CaptureDateTime;//8
        private int _nOriginServerId_ObjectData;

        public MS_ObjectData()
        {

        }

        /// <summary>
        /// читает из входного байтового массива все данные объекта, в том числе дополнительные данные
        /// </summary>
        public bool LoadBytes(byte[] inBuf, ref int idx, uint pcnVersion, bool tryWithoutGuid, bool tryWithoutUnknown)
        {
            // The two try flags let a caller parse the same bytes with the optional _strUnknown or
            // _strGUID left out. Because idx moves by ref even when parsing fails, a retry has to
            // restart from a saved index.
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nID)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nGroup)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nNumber)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nExternalNumber)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nDeviceID)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nPartition)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nType)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nFlags)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nTimeout)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nScheduleInterval)) return false;
            if (!LoadBytes_String(inBuf, ref idx, ref _strName)) return false;
            // Version 262152 always carries the GUID, so the caller's request to skip it is
            // overridden.
            if (pcnVersion == 262152)
                tryWithoutGuid = false;
            // _strUnknown sits between name and description. Versions 262150 and 262151 never have
            // it; other versions have it unless tryWithoutUnknown is set.
            if ((pcnVersion != 262150) && (pcnVersion != 262151) && !tryWithoutUnknown) {
                if (!LoadBytes_String(inBuf, ref idx, ref _strUnknown)) return false;
            }
            if (!LoadBytes_String(inBuf, ref idx, ref _strDescr)) return false;
            if (!LoadBytes_String(inBuf, ref idx, ref _strPassword)) return false;
            if (!LoadBytes_String(inBuf, ref idx, ref _strSettings)) return false;
            // The record is rejected when the settings text has fewer than two CRLF-separated
            // parts and exactly five '-'-separated parts. Such a value in the settings slot fails
            // the whole record instead of being accepted.
            if ((_strSettings.SplitEx("\r\n").Length < 2) && (_strSettings.SplitEx("-").Length == 5)) //проверка для версии 2011(2) ТК
                return false;
            // The GUID string follows the settings. Version 262150 never has it, 262152 always has
            // it, and other versions have it unless tryWithoutGuid is set.
            if ((pcnVersion != 262150) && !tryWithoutGuid) {
                if (!LoadBytes_String(inBuf, ref idx, ref _strGUID)) return false;
            }
            // Opaque block of up to 4096 bytes, followed by five state ints and the packed capture
            // time.
            if (!LoadBytes_Data(inBuf, ref idx, ref _pData)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nState)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nStateMask)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nDynamicState)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nMessageID)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nKey)) return false;
            if (!LoadBytes_Time(inBuf, ref idx, ref _CaptureDateTime)) return false;
            if ((pcnVersion >= 262153) && !LoadBytes_Int32(inBuf, ref idx, ref _nOriginServerId_ObjectData)) return false;
            return true;
        }
    }
    #endregion
    #region MS_DeviceData
    // Расширенные данные устройства в объекте упр-я информ. мониторинга в бинарном формате
    public class MS_DeviceData : MS_Base
    {
        public int _nID;
        public int _nNumber;
        public int _nType;
        public int _nFlags;
        public String _strName;
        private String _strDescr;
        private String _strPassword;
        private String _strSettings;
        private String _strInfo;
        private String _strUnknown;
        private byte[] _pData;
        private int m_nState;
        private System.DateTime _CaptureDateTime;
        private int _nOriginServerId_DeviceData;

        public MS_DeviceData()
        {
        }
        /// <summary>
        /// читает из входного байтового массива все данные устройства
        /// </summary>
        public bool LoadBytes(byte[] inBuf, ref int idx, uint pcnVersion, bool tryWithoutStrUnknown)
        {
            // Device layout: four ints, then name, description and password. Next comes an unknown
            // string, absent for versions 262150 and 262151 or when the caller asks to skip it.
            // Then settings, info, the data block, a state int and the capture time, plus an
            // origin server id from version 262153.
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nID)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nNumber)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nType)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nFlags)) return false;
            if (!LoadBytes_String(inBuf, ref idx, ref _strName)) return false;
            if (!LoadBytes_String(inBuf, ref idx, ref _strDescr)) return false;
            if (!LoadBytes_String(inBuf, ref idx, ref _strPassword)) return false;
            if ((pcnVersion != 262150) && (pcnVersion != 262151) && !tryWithoutStrUnknown) {
                if (!LoadBytes_String(inBuf, ref idx, ref _strUnknown)) return false;
            }
            if (!LoadBytes_String(inBuf, ref idx, ref _strSettings)) return false;
            if (!LoadBytes_String(inBuf, ref idx, ref _strInfo)) return false;
            if (!LoadBytes_Data(inBuf, ref idx, ref _pData)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref m_nState)) return false;
            if (!LoadBytes_Time(inBuf, ref idx, ref _CaptureDateTime)) return false;
            if ((pcnVersion >= 262153) && !LoadBytes_Int32(inBuf, ref idx, ref _nOriginServerId_DeviceData)) return false;
            return true;
        }
    }
    #endregion
    #region MD_ObjectData
    // Расширенные данные объекта наблюдения в бинарном формате
    public class  MD_ObjectData : MS_Base
    {
        public int _nID;
        private int _nNumber;
        public int _nGroup;
        public int _nDeviceNumber;
        private int _nExternalNumber;
        private int _nServerId;
        private int _nTrackLength;
        private int _nImageType;
        private int _nObjectType;
        private int _nDeviceType;
        private int _nFlags;
        public String _strName;
        private String _strDescr;
        public String _strSettings;
        private byte[] _pData;
        private String _strObjectInfo;
        private String _strOwnerInfo;
        private String _strPhoneInfo;
        private String _strIMEI;
        private String _strPhone;
        private String _strRouteInfo;
        private String _strRouteState;
        private int _nMapRegion;
        private int _nMapRegionFlags;
        private int _nScheduleInterval;
        public int _nState;
        private int _nStateMask;
        public int _nDynamicState;

        /// <summary>
        /// The plain position fields and the *Invalid ones are filled from two consecutive blocks
        /// of the same shape. Only the invalid block has two extra version-dependent ints.
        /// </summary>
        private double _coordLat;
        private double _coordLong;
        private System.DateTime _CaptureDateTime;
        private double _dSpeed;
        private double _dCourse;
        private int _nActiveSatCount;
        private int _nUnknown1;
        private int _nUnknown2;
        private double _coordLatInvalid;
        private double _coordLongInvalid;
        private System.DateTime _CaptureDateTimeInvalid;
        private double _dSpeedInvalid;
        private double _dCourseInvalid;
        private int _nActiveSatCountInvalid;
        private int _nUnknown1Invalid;
        private int _nUnknown2Invalid;
        private int _nUnknown3Invalid;
        private int _nUnknown4Invalid;

        public MD_ObjectData()
        {
        }
        /// <summary>
        /// читает из входного байтового массива все данные объекта
        /// </summary>
        public bool LoadBytes(byte[] inBuf, ref int idx, uint pcnVersion, bool isBeforeVerDecrease)
        {
            // Reads eleven ints, three strings, a data block, two strings and three ints. Then
            // come the optional phone and route string groups, chosen by pcnVersion and
            // isBeforeVerDecrease. After them is a fixed tail, plus 8 more bytes from version
            // 131073.
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nID)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nNumber)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nGroup)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nDeviceNumber)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nExternalNumber)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nServerId)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nTrackLength)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nImageType)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nObjectType)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nDeviceType)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nFlags)) return false;
            if (!LoadBytes_String(inBuf, ref idx, ref _strName)) return false;
            if (!LoadBytes_String(inBuf, ref idx, ref _strDescr)) return false;
            if (!LoadBytes_String(inBuf, ref idx, ref _strSettings)) return false;
            if (!LoadBytes_Data(inBuf, ref idx, ref _pData)) return false;
            if (!LoadBytes_String(inBuf, ref idx, ref _strObjectInfo)) return false;
            if (!LoadBytes_String(inBuf, ref idx, ref _strOwnerInfo)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nMapRegion)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nMapRegionFlags)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nScheduleInterval)) return false;
            // A true isBeforeVerDecrease raises the thresholds: the phone group needs 131073 and
            // the route group 131074. When it is false, both groups appear from 131072. Example:
            // version 131073 with the flag true reads the phone strings but not the route strings;
            // with the flag false it reads both.
            if (((isBeforeVerDecrease == true) && (pcnVersion >= 131073)) || ((isBeforeVerDecrease == false) && (pcnVersion >= 131072))) {
                if (!LoadBytes_String(inBuf, ref idx, ref _strPhoneInfo)) return false;
                if (!LoadBytes_String(inBuf, ref idx, ref _strIMEI)) return false;
                if (!LoadBytes_String(inBuf, ref idx, ref _strPhone)) return false;
            }
            if (((isBeforeVerDecrease == true) && (pcnVersion >= 131074)) || ((isBeforeVerDecrease == false) && (pcnVersion >= 131072))) {
                if (!LoadBytes_String(inBuf, ref idx, ref _strRouteInfo)) return false;
                if (!LoadBytes_String(inBuf, ref idx, ref _strRouteState)) return false;
            }
            // From here the layout is fixed at 116 bytes. It is 3 state ints (12), latitude and
            // longitude (16), time (8), speed and course (16) and three ints (12), then the same
            // 52-byte set for the invalid position.
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nState)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nStateMask)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nDynamicState)) return false;
            if (!LoadBytes_Double(inBuf, ref idx, ref _coordLat)) return false;
            if (!LoadBytes_Double(inBuf, ref idx, ref _coordLong)) return false;
            if (!LoadBytes_Time(inBuf, ref idx, ref _CaptureDateTime)) return false;
            if (!LoadBytes_Double(inBuf, ref idx, ref _dSpeed)) return false;
            if (!LoadBytes_Double(inBuf, ref idx, ref _dCourse)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nActiveSatCount)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nUnknown1)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nUnknown2)) return false;
            if (!LoadBytes_Double(inBuf, ref idx, ref _coordLatInvalid)) return false;
            if (!LoadBytes_Double(inBuf, ref idx, ref _coordLongInvalid)) return false;
            if (!LoadBytes_Time(inBuf, ref idx, ref _CaptureDateTimeInvalid)) return false;
            if (!LoadBytes_Double(inBuf, ref idx, ref _dSpeedInvalid)) return false;
            if (!LoadBytes_Double(inBuf, ref idx, ref _dCourseInvalid)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nActiveSatCountInvalid)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nUnknown1Invalid)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nUnknown2Invalid)) return false;
            // These two ints depend only on pcnVersion, not on the flag. So version 131072 with
            // the flag false reads the phone and route strings but not these 8 bytes.
            if (pcnVersion >= 131073) {
                if (!LoadBytes_Int32(inBuf, ref idx, ref _nUnknown3Invalid)) return false;
                if (!LoadBytes_Int32(inBuf, ref idx, ref _nUnknown4Invalid)) return false;
            }
            return true;
        }

        /// <summary>
        /// читает из входного байтового массива только номера объектов, состояние объектов и состояние устройств
        /// </summary>
        public bool LoadBytesEx(byte[] inBuf, ref int idx)
        {
            // Short 16-byte layout: object number, device number, state and dynamic state, with no
            // ID. Every other field keeps whatever it held before.
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nNumber)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nDeviceNumber)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nState)) return false;
            if (!LoadBytes_Int32(inBuf, ref idx, ref _nDynamicState)) return false;
            return true;
        }
    }
    #endregion
}
