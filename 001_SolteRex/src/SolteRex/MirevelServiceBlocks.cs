/*
 * Builds and parses the payloads of service command blocks. Each block turns its request into a
 * byte array whose first byte is the service code, and reads a reply whose first byte is also that
 * code, followed by block-specific data. The base constructor looks up the code and description
 * for the block type in MirevelServiceTable, so creating the first block loads that table.
 * ToBuffer calls the subclass Read to get the request body. FromBuffer takes the code byte off the
 * reply and hands the rest to the subclass Write, which fills the block's fields.
 */
using System;

namespace SolteRex
{
    /// <summary>
    /// Базовый класс для сервисных Стелс блоков.
    /// </summary>
    public abstract class MirevelServiceBlockBase : IMarshalBuffer
    {
        public const MsrvCommandCode BASE_COMMAND_CODE = MsrvCommandCode.MSRV_SERVICE;

        private MirevelServiceBlockTyp _typ;
        private MsrvCommandServiceCode _code;
        private string _desc;

        public MirevelServiceBlockTyp Typ { get { return _typ; } set { _typ = value; } }
        public MsrvCommandServiceCode Code { get { return _code; } set { _code = value; } }
        public string Desc { get { return _desc; } set { _desc = value; } }

        public MirevelServiceBlockBase(MirevelServiceBlockTyp typ)
        {
            _typ = typ;
            // Code and description come from the loaded service table; a type with no row gives
            // MsrvCommandServiceCode.Unknow and an empty description.
            _code = MirevelServiceTable.GetCode(typ);
            _desc = MirevelServiceTable.GetDesc(typ);
        }

        public byte[] ToBuffer()
        {
            byte[] data = Read();
            // Read may return null for blocks with no request body, and then the buffer is just
            // the single code byte.
            if (data == null)
                data = new byte[1];
            else
                data = Mem.Resize(data, 1);

            // Byte 0 always carries the service code, which is the layout FromBuffer expects on
            // the reply side.
            data[0] = (byte)Code;
            return data;
        }

        public void FromBuffer(byte[] buffer)
        {
            // The reply's first byte overwrites Code, so after parsing Code reflects what the
            // device answered; an empty buffer makes this index throw IndexOutOfRangeException.
            Code = (MsrvCommandServiceCode)buffer[0];
            // The bytes from offset 1 on are copied out, so Write sees only the block data,
            // without the code byte.
            buffer = Mem.Clone(buffer, 1, buffer.Length - 1);
            Write(buffer);
        }

        protected abstract bool Write(byte[] buffer);
        protected abstract byte[] Read();
    }

    /// <summary>
    /// Блок START_DIAG.
    /// </summary>
    public class MirevelServiceBlockStartDiag : MirevelServiceBlockBase
    {
        private string _successString;

        /// <summary>
        /// Успешно ли завершилось сервисное меню.
        /// </summary>
        public bool IsSuccessful { get { return _successString == "SUCCESS"; } }

        /// <summary>
        /// Конструктор.
        /// </summary>
        public MirevelServiceBlockStartDiag()
            : base(MirevelServiceBlockTyp.StartDiag)
        {
            // Starts empty so IsSuccessful stays false until a seven-byte reply spelling SUCCESS
            // arrives.
            _successString = "";
        }

        protected override byte[] Read()
        {
            // The request body is the text DIAG in the system default code page.
            return System.Text.Encoding.Default.GetBytes("DIAG");
        }

        protected override bool Write(byte[] buffer)
        {
            // Only a reply body of exactly seven bytes, the length of SUCCESS, replaces the stored
            // string; any other length keeps the previous value and still returns true.
            if (buffer != null && buffer.Length == 7)
                _successString = System.Text.Encoding.Default.GetString(buffer);
            return true;
        }
    }

    /// <summary>
    /// Блок GET_SHL_ADC.
    /// </summary>
    public class MirevelServiceBlockGetShlResis : MirevelServiceBlockBase
    {
        private byte _index;
        private byte _resis;
        private ushort _adc;

        /// <summary>
        /// Номер резистора (0..N).
        /// </summary>
        public byte Index { get { return _index; } set { _index = value; } }
        /// <summary>
        /// Измеренное АЦП.
        /// </summary>
        public ushort Adc { get { return _adc; } set { _adc = value; } }

        /// <summary>
        /// Конструктор.
        /// </summary>
        public MirevelServiceBlockGetShlResis(int index)
            : base(MirevelServiceBlockTyp.GetShlResis)
        {
            // The index is truncated to one byte, so for example 256 becomes 0.
            _index = (byte)index;
            // _resis goes out as the second request byte; after construction only Write changes
            // it.
            _resis = 0;
            _adc = 0;
        }

        protected override byte[] Read()
        {
            // The request body is the resistor index followed by the resistor byte, which is 0
            // unless an earlier reply set it.
            return new byte[] { _index, _resis };
        }

        protected override bool Write(byte[] buffer)
        {
            // The reply body is read in order as index byte, resistor byte, then a little-endian
            // 16-bit ADC value; for example 02 00 34 12 gives Index 2 and Adc 0x1234 = 4660.
            ByteList bl = new ByteList(buffer);
            _index = bl.GetByte8();
            _resis = bl.GetByte8();
            _adc = bl.GetByte16(Endianess.Little);

            return true;
        }
    }

    public class MirevelServiceBlockStartTm : MirevelServiceBlockBase
    {
        public MirevelServiceBlockStartTm()
            : base(MirevelServiceBlockTyp.StartTm)
        {
        }

        protected override byte[] Read()
        {
            // START_TM has no request body, so ToBuffer sends only the code byte.
            return null;
        }

        protected override bool Write(byte[] buffer)
        {
            // The reply body is ignored.
            return true;
        }
    }

    public class MirevelServiceBlockGetTm : MirevelServiceBlockBase
    {
        private DallasRomId _key;

        public DallasRomId Key { get { return _key; } set { _key = value; } }

        public MirevelServiceBlockGetTm()
            : base(MirevelServiceBlockTyp.GetTm)
        {
            // Created up front so Write can fill Value64 without a null check.
            _key = new DallasRomId();
        }

        protected override byte[] Read()
        {
            return null;
        }

        protected override bool Write(byte[] buffer)
        {
            ByteList bl = new ByteList(buffer);
            // The first eight reply bytes are taken as a little-endian 64-bit ID and written into
            // the existing Key object, so the instance the caller holds receives the value.
            Key.Value64 = bl.GetByte64(Endianess.Little);

            return true;
        }
    }

    /// <summary>
    /// Блок GET_TM2 (для ТМ-32.02М и выше).
    /// </summary>
    public class MirevelServiceBlockGetTm2 : MirevelServiceBlockBase
    {
        private DallasRomId _key;

        public DallasRomId Key { get { return _key; } set { _key = value; } }

        /// <summary>
        /// Конструктор.
        /// </summary>
        public MirevelServiceBlockGetTm2()
            : base(MirevelServiceBlockTyp.GetTm2)
        {
            _key = new DallasRomId();
        }

        protected override byte[] Read()
        {
            return null;
        }

        protected override bool Write(byte[] buffer)
        {
            ByteList bl = new ByteList(buffer);
            // Parsed exactly like GET_TM; only the block type passed to the base differs.
            Key.Value64 = bl.GetByte64(Endianess.Little);

            return true;
        }
    }
}
