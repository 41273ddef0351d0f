/*
 * Encodes an event record as 30 bytes: the record type byte, a 32-bit packed timestamp, StiId,
 * StiRazdel, StiMsgId, DevId, DevAdr, the device type byte, and then the 12-byte nested
 * MsrvAtomicEvent. GetBuffer and SetBuffer walk the fields in the same order with little-endian
 * multi-byte values, so each is the inverse of the other.
 */
using System;

namespace SolteRex
{
    class MsrvRecordEvent : MsrvRecord
    {
        TimePacked _timeStamp;
        UInt32 _stiId;
        byte _stiRazdel;
        UInt16 _stiMsgId;
        UInt32 _devId;
        byte _devAdr;
        MirevelDeviceTyp _devTyp;
        MsrvAtomicEvent _event;

        public TimePacked TimeStamp
        {
            get { return _timeStamp; }
            set { _timeStamp = value; }
        }

        public UInt32 StiId
        {
            get { return _stiId; }
            set { _stiId = value; }
        }

        public byte StiRazdel
        {
            get { return _stiRazdel; }
            set { _stiRazdel = value; }
        }

        public UInt16 StiMsgId
        {
            get { return _stiMsgId; }
            set { _stiMsgId = value; }
        }

        public UInt32 DevId
        {
            get { return _devId; }
            set { _devId = value; }
        }

        public byte DevAdr
        {
            get { return _devAdr; }
            set { _devAdr = value; }
        }

        public MirevelDeviceTyp DevTyp
        {
            get { return _devTyp; }
            set { _devTyp = value; }
        }

        public MsrvAtomicEvent Event
        {
            get { return _event; }
            set { _event = value; }
        }

        public MsrvRecordEvent() : base(MsrvRecordTyp.Event)
        {
            _event = new MsrvAtomicEvent();
            // Both nested objects are created here because SetBuffer writes into them instead of
            // replacing them.
            _timeStamp = new TimePacked(0);
        }

        protected override byte[] GetBuffer()
        {
            ByteList bl = new ByteList();

            bl.AddByte8((byte)Typ);
            bl.AddByte32(TimeStamp.Data32, Endianess.Little);
            bl.AddByte32(StiId, Endianess.Little);
            bl.AddByte8(StiRazdel);
            bl.AddByte16(StiMsgId, Endianess.Little);
            bl.AddByte32(DevId, Endianess.Little);
            bl.AddByte8(DevAdr);
            bl.AddByte8((byte)DevTyp);
            bl.AddBuffer(Event.Buffer);

            return bl.Buffer;
        }

        protected override void SetBuffer(byte[] buffer)
        {
            ByteList bl = new ByteList(buffer);

            // The type comes from the buffer, so decoding the bytes of another record type
            // overwrites Typ.
            Typ = (MsrvRecordTyp)bl.GetByte8();
            // The decoded value goes into the existing TimePacked object, so any code holding that
            // instance sees the change.
            TimeStamp.Data32 = bl.GetByte32(Endianess.Little);
            StiId = bl.GetByte32(Endianess.Little);
            StiRazdel = bl.GetByte8();
            StiMsgId = bl.GetByte16(Endianess.Little);
            DevId = bl.GetByte32(Endianess.Little);
            DevAdr = bl.GetByte8();
            DevTyp = (MirevelDeviceTyp)bl.GetByte8();
            Event.Buffer = bl.GetBuffer(MsrvAtomicEvent.TOTAL_SIZE);
        }
    }
}
