/*
 * Serializes and parses the 15-byte diagnostic record for a single loop: a 16-bit ADC reading, a
 * float U, three enum bytes for zone, state and mode, and three 16-bit counters. Read and Write
 * walk the same field order. The Buffer property calls them, so a get returns a fresh array and a
 * set overwrites every field.
 */
using System;

namespace SolteRex
{
    public class MirevelDiagBlockShl
    {
        public const int TOTAL_SIZE = 15;

        private UInt16 _adc;

        public UInt16 Adc
        {
            get { return _adc; }
            set { _adc = value; }
        }

        private float _u;

        public float U
        {
            get { return _u; }
            set { _u = value; }
        }

        private DiagShlZone _zone;

        public DiagShlZone Zone
        {
            get { return _zone; }
            set { _zone = value; }
        }

        private DiagShlState _state;

        public DiagShlState State
        {
            get { return _state; }
            set { _state = value; }
        }

        private DiagShlMode _mode;

        public DiagShlMode Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        private UInt16 _hAuto;

        public UInt16 hAuto
        {
            get { return _hAuto; }
            set { _hAuto = value; }
        }

        private UInt16 _hRestore;

        public UInt16 hRestore
        {
            get { return _hRestore; }
            set { _hRestore = value; }
        }

        private UInt16 _hPause;

        public UInt16 hPause
        {
            get { return _hPause; }
            set { _hPause = value; }
        }

        public byte[] Buffer
        {
            get { return Read(); }
            set { Write(value); }
        }

        public MirevelDiagBlockShl()
            : base()
        {
        }

        private byte[] Read()
        {
            ByteList buf = new ByteList();

            // The layout is Adc 2 + U 4 + Zone, State and Mode 1 each + hAuto, hRestore and hPause
            // 2 each = 15 bytes, matching TOTAL_SIZE. Any change here must be mirrored in Write
            // and in TOTAL_SIZE.
            buf.AddByte16(Adc, Endianess.Little);

            buf.AddFloat(U);

            // Each enum is written as one byte, so only its low 8 bits are kept.
            buf.AddByte8((byte)Zone);

            buf.AddByte8((byte)State);

            buf.AddByte8((byte)Mode);

            buf.AddByte16(hAuto, Endianess.Little);

            buf.AddByte16(hRestore, Endianess.Little);

            buf.AddByte16(hPause, Endianess.Little);

            return buf.Buffer;
        }

        private void Write(byte[] buffer)
        {
            ByteList buf = new ByteList(buffer);

            Adc = buf.GetByte16(Endianess.Little);

            U = buf.GetFloat();

            // The raw byte is cast without a range check, so a value not defined in the enum is
            // kept as it is.
            Zone = (DiagShlZone)buf.GetByte8();

            State = (DiagShlState)buf.GetByte8();

            Mode = (DiagShlMode)buf.GetByte8();

            hAuto = buf.GetByte16(Endianess.Little);

            hRestore = buf.GetByte16(Endianess.Little);

            hPause = buf.GetByte16(Endianess.Little);
        }
    }
}
