/*
 * Holds the calibration block: the crystal and radio crystal frequencies and the ADC reference.
 * OnWrite fills the properties from a received buffer, and each setter raises OnPropertyChanged
 * only when the value actually changes. Unlike the sibling blocks, the constructor does not call
 * OnFactory, so the numeric properties stay zero until OnFactory or OnWrite runs.
 */
using System;

namespace SolteRex
{
    public class DeviceBlockCalibr : DeviceBlockBase
    {
        private const int RESERVED_SIZE = 3;

        /// <summary>
        /// These are the defaults applied by OnFactory; FREQ_XTAL_RADIO seeds both radio frequency
        /// properties.
        /// </summary>
        private const int FREQ_XTAL = 18372800;

        public const int FREQ_XTAL_RADIO = 26000000;

        public const int FREQ_XTAL_RADIO_10MHz = 10000000;

        private const float ADC_REF = 3.3f;

        private byte[] _reserved;

        private UInt32 _freqXtal;

        private UInt32 _freqXtalRadio;

        private float _adcRef;

        private UInt32 _freqXtalRadio2;

        public byte[] Reserved
        {
            get { return _reserved; }
            set { _reserved = value; }
        }

        public UInt32 FreqXtal
        {
            get { return _freqXtal; }
            set
            {
                if (_freqXtal != value)
                {
                    _freqXtal = value;
                    this.OnPropertyChanged("FreqXtal");
                }
            }
        }

        public UInt32 FreqXtalRadio
        {
            get { return _freqXtalRadio; }
            set
            {
                if (_freqXtalRadio != value)
                {
                    _freqXtalRadio = value;
                    this.OnPropertyChanged("FreqXtalRadio");
                }
            }
        }

        public UInt32 FreqXtalRadio2
        {
            get { return _freqXtalRadio2; }
            set
            {
                if (_freqXtalRadio2 != value)
                {
                    _freqXtalRadio2 = value;
                    this.OnPropertyChanged("FreqXtalRadio2");
                }
            }
        }

        public float AdcRef
        {
            get { return _adcRef; }
            set
            {
                // This is an exact float comparison, so any difference, however small, counts as a
                // change and raises the event.
                if (_adcRef != value)
                {
                    _adcRef = value;
                    this.OnPropertyChanged("AdcRef");
                }
            }
        }

        public DeviceBlockCalibr()
            : base(DeviceBlockBaseTyp.Calibr)
        {
            // Only Reserved is allocated here; FreqXtal, FreqXtalRadio, FreqXtalRadio2 and AdcRef
            // keep their zero defaults.
            this.Reserved = new byte[RESERVED_SIZE];
        }
        protected override void OnFactory()
        {
            this.Reserved = new byte[RESERVED_SIZE];

            this.FreqXtal = FREQ_XTAL;
            this.FreqXtalRadio = FREQ_XTAL_RADIO;
            this.FreqXtalRadio2 = FREQ_XTAL_RADIO;
            this.AdcRef = ADC_REF;
        }
        protected override byte[] OnRead()
        {
            return null;
        }
        /// <summary>
        /// Reads the buffer in this order: the version at offset 0, three reserved bytes at 1–3,
        /// then FreqXtal at 4–7 and FreqXtalRadio at 8–11, both little-endian, then AdcRef through
        /// GetFloat, and last FreqXtalRadio2, little-endian. For example, the bytes C0 58 18 01 at
        /// offset 4 give FreqXtal 0x011858C0 = 18372800.
        /// </summary>
        protected override bool OnWrite(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);

            this.Version = list.GetByte8();
            this.Reserved = list.GetBuffer(RESERVED_SIZE);
            this.FreqXtal = list.GetByte32(Endianess.Little);
            this.FreqXtalRadio = list.GetByte32(Endianess.Little);
            this.AdcRef = list.GetFloat();
            this.FreqXtalRadio2 = list.GetByte32(Endianess.Little);
            
            return true;
        }
    }
}
