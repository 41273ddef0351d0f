/*
 * Holds one power diagnostic block: a current and a previous state, plus readings for five power
 * sources, all filled by Write from a byte buffer. Write takes two state bytes and then passes
 * five consecutive slices of MirevelDiagPowerSource.TOTAL_SIZE bytes to the sources' Buffer
 * setters, which decode them. Read returns null, so the block is not turned back into bytes here.
 */
using System;

namespace SolteRex
{
    public class MirevelDiagBlockPower : MirevelDiagBlockBase
    {
        private DiagPowerState _state;
        private DiagPowerState _prevState;

        /// <summary>
        /// The constructor creates each source object, and Write replaces only their contents, so
        /// none of these may be null when Write runs.
        /// </summary>
        private MirevelDiagPowerSource _bp;
        private MirevelDiagPowerSource _akb;
        private MirevelDiagPowerSource _bat;
        private MirevelDiagPowerSource _rip;
        private MirevelDiagPowerSource _ctrl;

        public DiagPowerState State
        {
            get { return _state; }
            set
            {
                _state = value;
            }
        }

        public DiagPowerState PrevState
        {
            get { return _prevState; }
            set
            {
                _prevState = value;
            }
        }

        public MirevelDiagPowerSource Bp
        {
            get { return _bp; }
            set
            {
                _bp = value;
            }
        }

        public MirevelDiagPowerSource Akb
        {
            get { return _akb; }
            set
            {
                _akb = value;
            }
        }

        public MirevelDiagPowerSource Bat
        {
            get { return _bat; }
            set
            {
                _bat = value;
            }
        }

        public MirevelDiagPowerSource Rip
        {
            get { return _rip; }
            set
            {
                _rip = value;
            }
        }

        public MirevelDiagPowerSource Ctrl
        {
            get { return _ctrl; }
            set
            {
                _ctrl = value;
            }
        }

        public MirevelDiagBlockPower()
            : base(MirevelDiagBlockTyp.Power)
        {
            _bp = new MirevelDiagPowerSource();
            _akb = new MirevelDiagPowerSource();
            _rip = new MirevelDiagPowerSource();
            _bat = new MirevelDiagPowerSource();
            _ctrl = new MirevelDiagPowerSource();
        }

        protected override byte[] Read()
        {
            return null;
        }

        protected override bool Write(byte[] buffer)
        {
            // Takes 2 + 5 × 10 = 52 bytes in total: the two state bytes, followed by one 10-byte
            // slice per source.
            var byteList = new ByteList(buffer);

            State = (DiagPowerState) byteList.GetByte8();
            PrevState = (DiagPowerState) byteList.GetByte8();

            // The slice order is Bp, Akb, Bat, Rip, Ctrl; changing it would assign each reading to
            // the wrong source.
            Bp.Buffer = byteList.GetBuffer(MirevelDiagPowerSource.TOTAL_SIZE);
            Akb.Buffer = byteList.GetBuffer(MirevelDiagPowerSource.TOTAL_SIZE);
            Bat.Buffer = byteList.GetBuffer(MirevelDiagPowerSource.TOTAL_SIZE);
            Rip.Buffer = byteList.GetBuffer(MirevelDiagPowerSource.TOTAL_SIZE);
            Ctrl.Buffer = byteList.GetBuffer(MirevelDiagPowerSource.TOTAL_SIZE);

            return true;
        }



    }
}
