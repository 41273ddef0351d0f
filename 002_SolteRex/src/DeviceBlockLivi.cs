/*
 * Holds a radio-sensor configuration block made of a small header and 64 sensor slots, and
 * converts it to and from its byte image through the Buffer property. Writing a buffer parses the
 * header and hands each 15-byte slice to a sensor. A second pass then gives each record with a
 * nonzero channel number the type of the channel-0 record that has the same serial. Reading builds
 * the image in the same order, so Read and Write must stay in step. Lookup by serial and channel,
 * and a localized state text for a slot, work on the same array.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Serialization;

namespace SolteRex
{
    /// <summary>
    /// Anything assigned to Sensors needs at least 64 entries. Write, Read, Factory and
    /// GetChannelBySerial loop over the fixed count 32 * 2 rather than the array length.
    /// </summary>
    public class DeviceBlockLivi : ModuleNotifyBase
    {
        /// <summary>
        /// Header layout as Write consumes it: LinkAlarm (1), SnChange (4, little-endian),
        /// BitParams (1) and this padding (26), which add up to 32 bytes. With 64 sensors of 15
        /// bytes each, the full image is 32 + 960 = 992 bytes.
        /// </summary>
        private const int RESERVED_SIZE = 26;
        private byte _linkAlarm;
        private uint _snChange;
        private byte _bitParams;
        private byte[] _reserved;
        private DeviceBlockLiviSensor[] _sensors;

        public byte LinkAlarm
        {
            get
            {
                return _linkAlarm;
            }
            set { _linkAlarm = value; }
        }
        public uint SnChange
        {
            get
            {
                return _snChange;
            }
            set { _snChange = value; }
        }
        public byte BitParams
        {
            get
            {
                return _bitParams;
            }
            set { _bitParams = value; }
        }
        public Byte[] Reserved { get { return _reserved; } set { _reserved = value; } }

        public DeviceBlockLiviSensor[] Sensors { get { return _sensors; } set { _sensors = value; } }

        [XmlIgnore]
        public Byte[] Buffer { get { return this.Read(); } set { this.Write(value); } }

        [XmlIgnore]
        public bool IsExternalRadioAntenna { get { return (this.BitParams & 0x01) != 0; } set { if (value) this.BitParams |= 0x01; else this.BitParams &= 0xFE; } }

         public DeviceBlockLivi()
        {
            Reserved = new Byte[RESERVED_SIZE];

            // Slot numbers are 1-based while the array is 0-based, so Sensors[i].Index == i + 1,
            // running 1..64.
            Sensors = new DeviceBlockLiviSensor[32 * 2];
            for (int i = 0; i < 32 * 2; i++)
            {
                var id = new DeviceBlockLiviSensor();
                id.Index = i + 1;
                this.Sensors[i] = id;
            }
            LinkAlarm = 18;
            SnChange = 0;
            BitParams = 0;
        }

        /// <summary>
        /// Resets values in place and keeps the existing sensor objects, so their Index numbers and
        /// any references held elsewhere to them stay the same.
        /// </summary>
        public void Factory()
        {
            Reserved = new Byte[RESERVED_SIZE];
            for (int i = 0; i < 32 * 2; i++)
            {
                Sensors[i].Factory();
            }

            LinkAlarm = 18;
            SnChange = 0;
            BitParams = 0;
        }

        private void Write(byte[] buffer)
        {
            // Fields are taken in the order Read emits them; each Get call moves on through the
            // buffer.
            var bl = new ByteList(buffer);
            LinkAlarm = bl.GetByte8();
            SnChange = bl.GetByte32(Endianess.Little);
            BitParams = bl.GetByte8();
            Reserved = bl.GetBuffer(RESERVED_SIZE);

            // First pass collects the channel-0 records by serial. Serial 0 is skipped, and when a
            // serial repeats, the earliest slot wins.
            var dicMainChSensors = new Dictionary<UInt32, DeviceBlockLiviSensor>();
            for (int i = 0; i < 32 * 2; i++)
            {
                // A channel-0 record is decoded fully here. A record with a nonzero channel only
                // stores its raw bytes, because its layout depends on the main record's type.
                Sensors[i].Buffer = bl.GetBuffer(DeviceBlockLiviSensor.TOTAL_SIZE);

                if (Sensors[i].LSrl != 0 && Sensors[i].LNumCh == 0)
                {
                    if (!dicMainChSensors.ContainsKey(Sensors[i].LSrl))
                    {
                        dicMainChSensors.Add(Sensors[i].LSrl, Sensors[i]);
                    }
                }
            }

            // Second pass, run after every main record is known, so a secondary channel may sit
            // before its main one in the array. A secondary whose serial has no channel-0 record
            // stays unparsed and keeps its previous type.
            for (int i = 0; i < 32 * 2; i++)
            {
                DeviceBlockLiviSensor tempSensor;
                if (Sensors[i].LNumCh != 0 && dicMainChSensors.TryGetValue(Sensors[i].LSrl, out tempSensor))
                {
                    Sensors[i].ParseSecondaryChannelData(tempSensor.LTyp);
                }
            }
        }
        
        /// <summary>
        /// Mirror of Write. Every sensor contributes 15 bytes whatever branch it takes, which keeps
        /// each slot at a fixed offset.
        /// </summary>
        private byte[] Read()
        {
            var bl = new ByteList();
            bl.AddByte8(LinkAlarm);
            bl.AddByte32(SnChange, Endianess.Little);
            bl.AddByte8(BitParams);
            bl.AddBufferLimited(Reserved, RESERVED_SIZE);

            for (int i = 0; i < 32 * 2; i++)
            {
                bl.AddBuffer(Sensors[i].Buffer);
            }
            return bl.Buffer;
        }
       
        /// <summary>
        /// Linear scan that returns the first slot matching both serial and channel, or null when
        /// none does. The channel is compared with a byte value, so ch outside 0..255 never
        /// matches.
        /// </summary>
        public DeviceBlockLiviSensor GetChannelBySerial(UInt32 lSerial, int ch)
        {
            for (int i = 0; i < 32 * 2; i++)
            {
                if (Sensors[i].LSrl == lSerial && Sensors[i].LNumCh == ch)
                {
                    return Sensors[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Maps a loop state to a localized resource string. Only the Break state looks at the
        /// sensor, indexed by the 0-based idx, to choose a type-specific alarm text. Tech_0 shares
        /// the normal text and Tech_1 shares the generic break text. A state not listed returns a
        /// fixed English text instead of a resource.
        /// </summary>
        public String GetStateInfo(DiagShlState state, int idx)
        {
            if (state == DiagShlState.Undef)
            {
                return Application.Current.FindResource("notDef").ToString();
            }
            else if (state == DiagShlState.Norm || state == DiagShlState.Tech_0)
            {
                return Application.Current.FindResource("norm").ToString();
            }
            else if (state == DiagShlState.Warning)
            {
                return Application.Current.FindResource("att").ToString();
            }
            else if (state == DiagShlState.Fire)
            {
                return Application.Current.FindResource("fire").ToString();
            }
            else if (state == DiagShlState.FaultShort)
            {
                return Application.Current.FindResource("faultShort").ToString();
            }
            else if (state == DiagShlState.FaultBreak)
            {
                return Application.Current.FindResource("faultBreak").ToString();
            }
            else if (state == DiagShlState.Short)
            {
                return Application.Current.FindResource("alarmShort").ToString();
            }
            else if (state == DiagShlState.Break)
            {
                // Only this branch indexes Sensors, so idx must be 0..63 here; the other states
                // ignore it.
                var l = this.Sensors[idx];
                if (l.LTyp == 0x1000 || l.LTyp == 0x1100)
                {
                    return Application.Current.FindResource("alarmMotion").ToString();
                }
                else if (l.LTyp == 0x1001)
                {
                    return Application.Current.FindResource("alarmOpen").ToString();
                }
                else if (l.LTyp == 0x1201)
                {
                    return Application.Current.FindResource("alarmOpen").ToString();
                }
                else if (l.LTyp == 0x1101)
                {
                    return Application.Current.FindResource("alarmOpen").ToString();
                }
                else if (l.LTyp == 0x1002 || l.LTyp == 0x1102)
                {
                    return Application.Current.FindResource("alarmSmoke").ToString();
                }
                else if (l.LTyp == 0x1003)
                {
                    return Application.Current.FindResource("alarmFlooding").ToString();
                }
                else if (l.LTyp == 0x1007)
                {
                    return Application.Current.FindResource("alarmPanicButton").ToString();
                }
                else if (l.LTyp == 0x1008)
                {
                    // For type 0x1008, channel 0 and the other channels get different texts, the
                    // same split that LiviSensorNameSuffixByChannel makes for this type.
                    if (l.LNumCh == 0)
                    {
                        return Application.Current.FindResource("alarmBreaking").ToString();
                    }
                    else
                    {
                        return Application.Current.FindResource("alarmOpen").ToString();
                    }
                }
                else if (l.LTyp == 0x1009)
                {
                    // Type 0x1009, the one LiviIsSiren checks, yields an empty string instead of a
                    // resource.
                    return "";
                }
                else if (l.LTyp == 0x100E)
                {
                    return Application.Current.FindResource("alarmHit").ToString();
                }
                else if (l.LTyp == 0x110E)
                {
                    if (l.LNumCh == 0)
                    {
                        return Application.Current.FindResource("alarmHit").ToString();
                    }
                    else
                    {
                        return Application.Current.FindResource("alarmOpen").ToString();
                    }
                }
                else
                {
                    return Application.Current.FindResource("alarmBreak").ToString();
                }
            }
            else if (state == DiagShlState.Tech_1)
            {
                return Application.Current.FindResource("alarmBreak").ToString();
            }
            else if (state == DiagShlState.DontTake)
            {
                return Application.Current.FindResource("rejection").ToString();
            }
            else if (state == DiagShlState.ErrLink)
            {
                return Application.Current.FindResource("noLink").ToString();
            }
            else if (state == DiagShlState.Fire_1)
            {
                return Application.Current.FindResource("fire1").ToString();
            }
            else if (state == DiagShlState.InNorm)
            {
                return Application.Current.FindResource("inNorm").ToString();
            }
            else if (state == DiagShlState.InAlarm)
            {
                return Application.Current.FindResource("inAlarm").ToString();
            }
            else if (state == DiagShlState.InFault)
            {
                return Application.Current.FindResource("inFault").ToString();
            }
            else
            {
                return "Not localized, error";
            }
        }
    }
}
