/*
 * Common base for diagnostic blocks. Each subclass supplies its request payload through Read and
 * parses its reply through Write, while this class frames both with a one-byte diag code. The
 * constructor takes the code and description from MirevelDiagTable by block type, falling back to
 * Unknow and an empty string when the table has no entry.
 */
using SolteRex;
using System;

namespace SolteRex {
    public abstract class MirevelDiagBlockBase : IMarshalBuffer {
        public const MsrvCommandCode BASE_COMMAND_CODE = MsrvCommandCode.MSRV_CMD_DIAG;

        private MirevelDiagBlockTyp _typ;
        private MsrvCommandDiagCode _code;
        private String _desc;
        private MirevelDeviceTyp _typDevice;

        public MirevelDiagBlockTyp Typ {
            get { return _typ; }
            set { _typ = value; }
        }

        public MsrvCommandDiagCode Code {
            get { return _code; }
            set { _code = value; }
        }

        public string Desc {
            get { return _desc; }
            set { _desc = value; }
        }
        public MirevelDeviceTyp TypDevice {
            get { return _typDevice; }
            set { _typDevice = value; }
        }

        /// <summary>
        /// Был ли хотя бы раз прочитан. 
        /// Часть данных регулярно читается драйвером, но только часть из них отображается в UI
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsReadAtLeastOnce {
            get;
            set;
        }

        [System.Xml.Serialization.XmlIgnore]
        public int DiagPartialBlock {
            get;
            set;
        }

        public MirevelDiagBlockBase(MirevelDiagBlockTyp typ) {
            _typ = typ;
            _code = MirevelDiagTable.GetCode(typ);
            _desc = MirevelDiagTable.GetDesc(typ);

            IsReadAtLeastOnce = false;

            DiagPartialBlock = -1;
        }

        public byte[] ToBuffer() {
            // Index 0 of the outgoing frame holds the diag code in both branches; a null payload
            // gives a one-byte frame.
            byte[] data = Read();
            if (data == null) {
                data = new byte[1];
            }
            else {
                data = Mem.Resize(data, 1);
            }
            data[0] = (byte)Code;
            return data;
        }

        public void FromBuffer(byte[] buffer) {
            // The code is taken from the reply and can replace the one set from the table, and an
            // empty buffer throws on index 0. Write's result is ignored, and the block is flagged
            // as read either way.
            Code = (MsrvCommandDiagCode)buffer[0];
            buffer = Mem.Clone(buffer, 1, buffer.Length - 1);
            Write(buffer);
            IsReadAtLeastOnce = true;
        }

        protected abstract Boolean Write(Byte[] buffer);

        protected abstract Byte[] Read();

        /// <summary>
        /// By default a block is sent in one part with no fixed part size; subclasses may override
        /// these.
        /// </summary>
        public virtual int DiagGetPartialParts() {
            return 1;
        }

        public virtual int DiagGetPartialSize() {
            return 0;
        }

        public void SetTypDevice(MirevelDeviceTyp typDevice) {
            _typDevice = typDevice;
            // The hook runs after the field is stored, so overrides can already read TypDevice.
            OnSetTypDevice(typDevice);
        }

        protected virtual void OnSetTypDevice(MirevelDeviceTyp typDevice) {

        }
    }
}
