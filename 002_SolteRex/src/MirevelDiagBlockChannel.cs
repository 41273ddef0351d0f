/*
 * Diagnostic blocks that get or set a channel's float value and read or write a channel's raw
 * bytes, each naming the channel by a one-byte id in the request. Read builds the request payload
 * and Write parses the reply; the set and write blocks ignore their replies.
 */
using SolteRex;
using System;

namespace SolteRex {
    public class MirevelDiagBlockGetChannel : MirevelDiagBlockBase {
        private int _idChannel;
        private float _value;

        public int IdChannel {
            get { return _idChannel; }
            set { _idChannel = value; }
        }

        public float Value {
            get { return _value; }
            set { _value = value; }
        }

        public MirevelDiagBlockGetChannel(int idChannel)
            : base(MirevelDiagBlockTyp.ChannelGet) {
            _idChannel = idChannel;
        }

        protected override byte[] Read() {
            ByteList bl = new ByteList();
            // The int id is cast to a byte, so only its low 8 bits are sent; for example, 300 goes
            // out as 44.
            bl.AddByte8((byte)IdChannel);
            return bl.Buffer;
        }

        protected override bool Write(byte[] buffer) {
            // Reply: an id byte, then a float; the echoed id also overwrites IdChannel.
            ByteList bl = new ByteList(buffer);
            IdChannel = bl.GetByte8();
            Value = bl.GetFloat();
            return true;
        }
    }




    public class MirevelDiagBlockSetChannel : MirevelDiagBlockBase {
        private int _idChannel;
        private float _value;

        public int IdChannel {
            get { return _idChannel; }
            set { _idChannel = value; }
        }

        public float Value {
            get { return _value; }
            set { _value = value; }
        }

        public MirevelDiagBlockSetChannel(int idChannel, float value)
            : base(MirevelDiagBlockTyp.ChannelSet) {
            _idChannel = idChannel;
            _value = value;
        }

        protected override byte[] Read() {
            ByteList bl = new ByteList();
            // Request: an id byte, then a float, 5 bytes in all.
            bl.AddByte8((byte)IdChannel);
            bl.AddFloat(Value);
            return bl.Buffer;
        }

        protected override bool Write(byte[] buffer) {
            //nothing
            return true;
        }
    }




    public class MirevelDiagBlockReadChannel : MirevelDiagBlockBase {
        private int _idChannel;
        private int _size;
        private byte[] _data;

        public int IdChannel {
            get { return _idChannel; }
            set { _idChannel = value; }
        }

        public int Size {
            get { return _size; }
            set { _size = value; }
        }

        public byte[] Data {
            get { return _data; }
            set { _data = value; }
        }

        public MirevelDiagBlockReadChannel(int idChannel, int size)
            : base(MirevelDiagBlockTyp.ChannelRead) {
            _idChannel = idChannel;
            _size = size;
        }

        protected override byte[] Read() {
            ByteList bl = new ByteList();
            bl.AddByte8((byte)IdChannel);
            // Request: an id byte, then the wanted size as a 2-byte little-endian value, 3 bytes
            // in all.
            bl.AddByte16((UInt16)Size, Endianess.Little);
            return bl.Buffer;
        }

        protected override bool Write(byte[] buffer) {
            // Reply: an id byte, a 2-byte little-endian size, then that many data bytes. Size is
            // replaced by the size the device reports, so Data follows the reply rather than the
            // request.
            ByteList bl = new ByteList(buffer);
            IdChannel = bl.GetByte8();
            Size = bl.GetByte16(Endianess.Little);
            Data = bl.GetBuffer(Size);
            return true;
        }
    }




    public class MirevelDiagBlockWriteChannel : MirevelDiagBlockBase {
        private int _idChannel;
        private byte[] _data;

        public int IdChannel {
            get { return _idChannel; }
            set { _idChannel = value; }
        }

        public byte[] Data {
            get { return _data; }
            set { _data = value; }
        }

        public MirevelDiagBlockWriteChannel(int idChannel, byte[] data)
            : base(MirevelDiagBlockTyp.ChannelWrite) {
            _idChannel = idChannel;
            _data = data;
        }

        protected override byte[] Read() {
            ByteList bl = new ByteList();
            bl.AddByte8((byte)IdChannel);
            // Request: an id byte, the 2-byte little-endian length of Data, then the data itself.
            // Data must not be null, since its Length is read.
            bl.AddByte16((UInt16)Data.Length, Endianess.Little);
            bl.AddBuffer(Data);
            return bl.Buffer;
        }

        protected override bool Write(byte[] buffer) {
            //nothing
            return true;
        }
    }
}
