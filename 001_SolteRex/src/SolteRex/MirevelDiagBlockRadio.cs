/*
 * Parses a radio diagnostic block into a fixed header and a table of 64 radio device records.
 * Write reads five single-byte header fields in the order task, subtask, Tr, LocalAdr, NativeAdr,
 * then hands each device an 8-byte slice. That takes 5 + 64 × 8 = 517 bytes in total. Read returns
 * null rather than a byte image.
 */
using System;

namespace SolteRex
{
    public class MirevelDiagBlockRadio : MirevelDiagBlockBase
    {
        #region Constants

        const int DEVS_MAX_COUNT = 64;

        #endregion

        #region Private fields

        DiagRadioTask _task;
        byte _subtask;
        byte _tr;
        byte _localAdr;
        byte _nativeAdr;
        MirevelDiagRadioDevice[] _devs;

        #endregion

        #region Public properties

        public DiagRadioTask Task { get { return _task; } set { _task = value; } }
        public byte Subtask { get { return _subtask; } set { _subtask = value; } }
        public byte Tr { get { return _tr; } set { _tr = value; } }
        public byte LocalAdr { get { return _localAdr; } set { _localAdr = value; } }
        public byte NativeAdr { get { return _nativeAdr; } set { _nativeAdr = value; } }
        public MirevelDiagRadioDevice[] Devs { get { return _devs; } set { _devs = value; } }

        #endregion

        #region Constructor

        public MirevelDiagBlockRadio()
            : base(MirevelDiagBlockTyp.Radio)
        {
            // All 64 entries are created up front so Write can fill each one through its Buffer
            // setter without null checks.
            _devs = new MirevelDiagRadioDevice[DEVS_MAX_COUNT];
            for (int i = 0; i < DEVS_MAX_COUNT; i++)
            {
                _devs[i] = new MirevelDiagRadioDevice();
            }
        }

        #endregion

        #region Protected functions

        protected override byte[] Read()
        {
            return null;
        }

        protected override bool Write(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);

            // The first byte is cast straight to DiagRadioTask with no range check.
            Task = (DiagRadioTask)list.GetByte8();
            Subtask = list.GetByte8();
            Tr = list.GetByte8();
            LocalAdr = list.GetByte8();
            NativeAdr = list.GetByte8();
            for (int i = 0; i < DEVS_MAX_COUNT; i++)
            {
                // Slices are taken in order, so device i comes from bytes 5 + 8i through 12 + 8i
                // of the block.
                Devs[i].Buffer = list.GetBuffer(MirevelDiagRadioDevice.TOTAL_SIZE);
            }

            return true;
        }

        #endregion

    }
}
