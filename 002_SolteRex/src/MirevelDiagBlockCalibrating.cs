/*
 * Diagnostic blocks for radio calibration: start with a frequency and duration, stop, query
 * status, and set calibrated frequencies. Each block's Read builds the request payload that
 * follows the code byte, and Write parses the reply.
 */
using SolteRex;
using System;

namespace SolteRex {
    public class MirevelDiagBlockCalibrStart : MirevelDiagBlockBase {
        private UInt32 _freq;
        private UInt16 _time;

        public UInt32 Freq {
            get { return _freq; }
            set { _freq = value; }
        }

        public UInt16 Time {
            get { return _time; }
            set { _time = value; }
        }

        public MirevelDiagBlockCalibrStart(UInt32 freq, UInt16 time)
            : base(MirevelDiagBlockTyp.CalibrStart) {
            _freq = freq;
            _time = time;
        }

        protected override byte[] Read() {
            // Request: a 4-byte little-endian frequency, then a 2-byte little-endian time, 6 bytes
            // in all.
            ByteList bl = new ByteList();
            bl.AddByte32(Freq, Endianess.Little);
            bl.AddByte16(Time, Endianess.Little);
            return bl.Buffer;
        }

        protected override bool Write(byte[] buffer) {
            // The reply mirrors the request layout and overwrites the values given to the
            // constructor.
            ByteList bl = new ByteList(buffer);
            Freq = bl.GetByte32(Endianess.Little);
            Time = bl.GetByte16(Endianess.Little);
            return true;
        }
    }



    public class MirevelDiagBlockCalibrStop : MirevelDiagBlockBase {

        public MirevelDiagBlockCalibrStop()
            : base(MirevelDiagBlockTyp.CalibrStop) {

        }

        /// <summary>
        /// No payload in either direction.
        /// </summary>
        protected override byte[] Read() {
            return null;
        }

        protected override bool Write(byte[] buffer) {
            return true;
        }
    }




    /// <summary>
    /// Status query holding two parallel sets of busy, frequency, packet, RSSI and LQI values; the
    /// second set has the 2 suffix.
    /// </summary>
    public class MirevelDiagBlockCalibrGet : MirevelDiagBlockBase {
        private byte _busy;
        private UInt32 _freq;
        private UInt16 _packet;
        private sbyte _rssi;
        private byte _lqi;
        private byte _busy2;
        private UInt32 _freq2;
        private UInt16 _packet2;
        private sbyte _rssi2;
        private byte _lqi2;

        public byte Busy {
            get { return _busy; }
            set { _busy = value; }
        }

        public byte Busy2 {
            get { return _busy2; }
            set { _busy2 = value; }
        }

        public UInt32 Freq {
            get { return _freq; }
            set { _freq = value; }
        }

        public UInt32 Freq2 {
            get { return _freq2; }
            set { _freq2 = value; }
        }

        public UInt16 Packet {
            get { return _packet; }
            set { _packet = value; }
        }

        public UInt16 Packet2 {
            get { return _packet2; }
            set { _packet2 = value; }
        }

        public sbyte Rssi {
            get { return _rssi; }
            set { _rssi = value; }
        }
        public sbyte Rssi2 {
            get { return _rssi2; }
            set { _rssi2 = value; }
        }

        public byte Lqi {
            get { return _lqi; }
            set { _lqi = value; }
        }
        public byte Lqi2 {
            get { return _lqi2; }
            set { _lqi2 = value; }
        }

        public MirevelDiagBlockCalibrGet()
            : base(MirevelDiagBlockTyp.CalibrGet) {
        }

        protected override byte[] Read() {
            // The request carries only Busy, Freq and Packet, 7 bytes, and none of the signal
            // values.
            ByteList bl = new ByteList();
            bl.AddByte8(Busy);
            bl.AddByte32(Freq, Endianess.Little);
            bl.AddByte16(Packet, Endianess.Little);
            return bl.Buffer;
        }

        protected override bool Write(byte[] buffer) {
            // Reply layout: two 9-byte groups, each a busy byte, a 4-byte little-endian frequency,
            // a 2-byte little-endian packet count, a signed RSSI byte and an LQI byte, 18 bytes in
            // all.
            ByteList bl = new ByteList(buffer);
            Busy = bl.GetByte8();
            Freq = bl.GetByte32(Endianess.Little);
            Packet = bl.GetByte16(Endianess.Little);
            // The byte is reinterpreted as signed, so 0xB0 reads as -80.
            Rssi = (sbyte)bl.GetByte8();
            Lqi = bl.GetByte8();
            Busy2 = bl.GetByte8();
            Freq2 = bl.GetByte32(Endianess.Little);
            Packet2 = bl.GetByte16(Endianess.Little);
            Rssi2 = (sbyte)bl.GetByte8();
            Lqi2 = bl.GetByte8();
            return true;
        }
    }



    public class MirevelDiagBlockCalibrSet : MirevelDiagBlockBase {
        private UInt32 _freq;
        private UInt32 _freq2;

        public UInt32 Freq {
            get { return _freq; }
            set { _freq = value; }
        }

        public UInt32 Freq2 {
            get { return _freq2; }
            set { _freq2 = value; }
        }

        public MirevelDiagBlockCalibrSet(UInt32 freq)
            : base(MirevelDiagBlockTyp.CalibrSet) {
            _freq = freq;
            // Freq2 starts at 0, so a second frequency is sent only if the caller sets it after
            // construction.
            _freq2 = 0;
        }

        protected override byte[] Read() {
            ByteList bl = new ByteList();
            bl.AddByte32(Freq, Endianess.Little);
            // The payload is 4 bytes, or 8 when Freq2 is nonzero, so a second frequency of 0
            // cannot be sent.
            if (Freq2 != 0) {
                bl.AddByte32(Freq2, Endianess.Little);
            }            
            return bl.Buffer;
        }

        protected override bool Write(byte[] buffer) {
            // Only the first frequency is read back from the reply; Freq2 keeps its current value.
            ByteList bl = new ByteList(buffer);
            Freq = bl.GetByte32(Endianess.Little);
            return true;
        }
    }
}
