/*
 * Builds request payloads for numbered device commands and parses their answers. Each subclass
 * fixes the command code and often address 0, and implements two hooks: OnFillSend returns the
 * request bytes, and OnFillAnswer decodes reply bytes into the subclass's own fields. Call
 * FillSend before sending, because it overwrites Data with the request. FillAnswer then decodes
 * whatever is in Data, so the reply bytes must be stored there and Result set to Ok first.
 * Multi-byte fields use little-endian order through the Mem and ByteList helpers. GetText turns a
 * result code into a Russian message for display.
 */
using System;
using SolteRex;

namespace SolteRex
{
    #region BASE

    /// <summary>
    /// Base for every command. The Data property is shared by the request and the reply: FillSend
    /// fills it with the request, and the reply must replace it before FillAnswer runs.
    /// </summary>
    public abstract class MsrvCommand
    {
        public int Addr
        {
            set { _addrRecord = value; }
            get { return _addrRecord; }
        }

        public MsrvCommandCode Code
        {
            set { _code = value; }
            get { return _code; }
        }

        public MsrvCommandResult Result
        {
            set { _result = value; }
            get { return _result; }
        }

        public byte[] Data
        {
            set { _data = value; }
            get { return _data; }
        }

        public byte[] DataPartial
        {
            set { _dataPartial = value; }
            get { return _dataPartial; }
        }

        /// <summary>
        /// Result starts as Unknow, so FillAnswer does nothing until a caller sets Ok. Data and
        /// DataPartial start null.
        /// </summary>
        public MsrvCommand( int addr, MsrvCommandCode cmdCode )
        {
            Addr = addr;
            Code = cmdCode;
            Result = MsrvCommandResult.Unknow;
            Data = null;
            DataPartial = null;
        }

        /// <summary>
        /// Replaces Data with the subclass payload. Commands without parameters, such as
        /// MsrvCmdReadVersion, leave Data null here.
        /// </summary>
        public void FillSend()
        {
            Data = OnFillSend();
        }

        /// <summary>
        /// For any result other than Ok the answer is not parsed, and the subclass fields keep
        /// their constructor or earlier values.
        /// </summary>
        public void FillAnswer()
        {
            if( Result == MsrvCommandResult.Ok )
            {
                OnFillAnswer( Data );
            }
        }

        /// <summary>
        /// Maps each listed result to a fixed message. Any value not listed falls to the default
        /// text instead of throwing.
        /// </summary>
        public static string GetText( MsrvCommandResult result )
        {
            switch( result )
            {
                case MsrvCommandResult.Ok: return "Операция успешна";
                case MsrvCommandResult.CmdUnknow: return "Неизвестная команда";
                case MsrvCommandResult.DevNoAnswer: return "Интерфейсное устройство не отвечает";
                case MsrvCommandResult.DevNotPresent: return "Интерфейсное устройство не записано в конфигурации";
                case MsrvCommandResult.ReleNotPresent: return "Реле не записано в конфигурации";
                case MsrvCommandResult.ReleWrongNum: return "Номер реле вне допустимого диапазона";
                case MsrvCommandResult.ReleNotRemote: return "Реле не сконфирурировано для удаленного управления";
                case MsrvCommandResult.CmdExecute: return "Команда выполняется";
                case MsrvCommandResult.RazdelNotPresent: return "Раздел не существует";
                case MsrvCommandResult.NotDiagnostic: return "Прибор не в режиме диагностики";
                case MsrvCommandResult.DataLarger: return "Данных в команде больше, чем требуется";
                case MsrvCommandResult.DataSmaller: return "Данных в команде меньше, чем требуется";
                case MsrvCommandResult.DataWrong: return "Неверный формат данных";
                case MsrvCommandResult.PumpAlreadyOn: return "Насос уже включен";
                case MsrvCommandResult.PumpAlreadyOff: return "Насос уже выключен";
                case MsrvCommandResult.PhaseNotPresent: return "Отстутствует фаза";
                case MsrvCommandResult.PressureNotPresent: return "Отстутствует давление";            
                case MsrvCommandResult.NotSupport: return "Команда не поддерживается";
                case MsrvCommandResult.DestAdrWrong: return "Адрес назначения не совпадает с локальным адресом";
                case MsrvCommandResult.ChannelOpen: return "Невозможно открыть канал";
                case MsrvCommandResult.ChannelClose: return "Невозможно закрыть канал";
                case MsrvCommandResult.ChannelSend: return "Невозможно передать данные в канал";
                case MsrvCommandResult.NetworkInit: return "Ошибка инициализации сети";
                case MsrvCommandResult.InterfaceNotPresent: return "Отсутствует интерфейс";
                case MsrvCommandResult.InterfaceIdWrong: return "Неверный идентификатор интерфейса";
                case MsrvCommandResult.OperationNotSupport: return "Операция не поддерживается";
                case MsrvCommandResult.HeapEof: return "Нехватка динамической памяти";
                case MsrvCommandResult.BankTypWrong: return "Неверный идентификатор банка";
                case MsrvCommandResult.UnknowParam: return "Неизвестный параметр";
                case MsrvCommandResult.UnknowPowerNode: return "Неизвестный режим энергопотребления";
                case MsrvCommandResult.Error: return "Ошибка выполнения";
                case MsrvCommandResult.UnknowConfig: return "Неизвестная конфигурация";
                case MsrvCommandResult.UnknowDiagOperation: return "Неизвестная операция";
                case MsrvCommandResult.TypMemNotSupport: return "Неподдерживаемый тип памяти";
                case MsrvCommandResult.IdWrong: return "Неверный идентификатор";
                case MsrvCommandResult.DevBusy: return "Устройство занято";
                case MsrvCommandResult.DevNoAnswerBoot: return "Устройство не отвечает (для boot-загрузки)";
                case MsrvCommandResult.Unknow: return "Результат выполнения команды неопределен";
                default: return "Не определен текст ошибки";
            }
        }

        /// <summary>
        /// Returns the request payload for this command. Null means the request carries no data.
        /// </summary>
        protected abstract byte[] OnFillSend();
        /// <summary>
        /// Receives the current Data. It is called only when Result is Ok.
        /// </summary>
        protected abstract void OnFillAnswer( byte[] data );

        int _addrRecord;
        MsrvCommandCode _code;
        MsrvCommandResult _result;
        byte[] _data;
        byte[] _dataPartial;
    }

    #endregion

    /// <summary>
    /// Sends no payload. The whole reply is handed to MirevelDeviceVersion.FromBuffer.
    /// </summary>
    public class MsrvCmdReadVersion : MsrvCommand
    {
        public MirevelDeviceVersion Version
        {
            get { return _version; }
        }

        public MsrvCmdReadVersion( int adr )
            : base( adr, MsrvCommandCode.MSRV_READ_DEVICE )
        {
            // Created up front, so Version is never null even if no answer is ever parsed.
            _version = new MirevelDeviceVersion();
        }

        /// <summary>
        /// Targets address 0.
        /// </summary>
        public MsrvCmdReadVersion()
            : this( 0 )
        {
        }

        protected override byte[] OnFillSend()
        {
            return null;
        }

        protected override void OnFillAnswer( byte[] data )
        {
            _version.FromBuffer( data );
        }

        MirevelDeviceVersion _version;
    }


    /// <summary>
    /// Requests a search and reads back a fixed table of eight 8-byte ROM identifiers, 64 bytes in
    /// total.
    /// </summary>
    public class MsrvCmdSearchDs1820 : MsrvCommand
    {
        public DallasRomId[] DsId
        {
            get { return _dsId; }
        }

        public MsrvCmdSearchDs1820()
            : base( 0, MsrvCommandCode.MSRV_SEARCH_DS1820 )
        {
            // Every slot is allocated in advance, so DsId always has eight non-null entries before
            // and after parsing.
            _dsId = new DallasRomId[DS1820_MAX_COUNT];
            for( int i = 0; i < DS1820_MAX_COUNT; i++ )
            {
                _dsId[i] = new DallasRomId();
            }
        }

        protected override byte[] OnFillSend()
        {
            return null;
        }

        protected override void OnFillAnswer( byte[] data )
        {
            ByteList list = new ByteList( data );
            for( int i = 0; i < DS1820_MAX_COUNT; i++ )
            {
                // The 8-byte blocks are taken in turn from the list, so slot i receives reply
                // bytes 8*i through 8*i+7. For example, slot 2 gets bytes 16 to 23.
                _dsId[i].Buffer = list.GetBuffer( 8 );
            }
        }


        DallasRomId[] _dsId;
        const int DS1820_MAX_COUNT = 8;
    }


    /// <summary>
    /// Shares its command code with MsrvCmdRouteTalralia. The first payload byte selects the
    /// sub-operation: 2 starts a sensor search and 3 continues it.
    /// </summary>
    public class MsrvCmdSearchTalralia : MsrvCommand
    {
        public DeviceBlockTalraliaSensor TalraliaFound
        {
            get { return _talraliaFound; }
        }

        public MsrvCmdSearchTalralia( int addr, byte addrPhy, byte addrLog, ushort timeLink, bool startSearch )
            : base( addr, MsrvCommandCode.MSRV_MANAGE_TALRALIA )
        {
            _addrPhy = addrPhy;
            _addrLog = addrLog;
            _timeLink = timeLink;
            _startSearch = startSearch;

            _talraliaFound = new DeviceBlockTalraliaSensor();
        }

        protected override byte[] OnFillSend()
        {
            ByteList list = new ByteList();

            // The start flag picks the sub-operation byte. The rest of the payload is the same in
            // both cases.
            if( _startSearch ) list.AddByte8( TALRALIA_SEARCH_SENSOR_START ); 
            else list.AddByte8( TALRALIA_SEARCH_SENSOR_CONTINUE);

            // A temporary block is used only to serialize the three search parameters. Any other
            // fields it has keep their defaults in the request.
            DeviceBlockTalraliaSensor block = new DeviceBlockTalraliaSensor();
            block.AdrPhy = _addrPhy;
            block.AdrLog = _addrLog;
            block.TimeLinkSens = _timeLink;

            list.AddBuffer( block.Buffer );

            return list.Buffer;
        }

        protected override void OnFillAnswer( byte[] data )
        {
            ByteList list = new ByteList( data );
            // Only the first 16 bytes of the reply are decoded into the found-sensor block.
            _talraliaFound.Buffer = list.GetBuffer( 16 );

        }

        DeviceBlockTalraliaSensor _talraliaFound;
        byte _addrPhy;
        byte _addrLog;
        ushort _timeLink;
        bool _startSearch;

        const byte TALRALIA_SEARCH_SENSOR_START = 2;
        const byte TALRALIA_SEARCH_SENSOR_CONTINUE = 3;
    }

    /// <summary>
    /// Uses the same command code as the search command. Its request is exactly four bytes:
    /// sub-operation (4 to start, 3 to continue), the add flag, the sensor physical address and the
    /// router physical address.
    /// </summary>
    public class MsrvCmdRouteTalralia : MsrvCommand
    {
        public DranorixRouteState RouteState
        {
            get { return _routeState; }
        }

        public MsrvCmdRouteTalralia( int addr, byte addrPhySensor, byte addrPhyRouter, byte isAdd, bool startRoute )
            : base( addr, MsrvCommandCode.MSRV_MANAGE_TALRALIA )
        {
            _addrPhySensor = addrPhySensor;
            _addrPhyRouter = addrPhyRouter;
            _isAdd = isAdd;
            _startRoute = startRoute;

            // Stays InProgress until a successful answer is parsed.
            _routeState = DranorixRouteState.InProgress;
        }

        protected override byte[] OnFillSend()
        {
            ByteList list = new ByteList();

            if( _startRoute ) list.AddByte8( TALRALIA_ROUTE_SENSOR_START );
            else list.AddByte8( TALRALIA_ROUTE_SENSOR_CONTINUE );

            list.AddByte8( _isAdd );
            list.AddByte8( _addrPhySensor );
            list.AddByte8( _addrPhyRouter );

            return list.Buffer;
        }

        protected override void OnFillAnswer( byte[] data )
        {
            ByteList list = new ByteList( data );
            // Only the first reply byte is read. It is cast to DranorixRouteState without a range
            // check, so an unknown value becomes an unnamed enum value.
            _routeState = (DranorixRouteState)list.GetByte8();
        }

        DranorixRouteState _routeState;
        byte _addrPhySensor;
        byte _addrPhyRouter;
        byte _isAdd;
        bool _startRoute;

        const byte TALRALIA_ROUTE_SENSOR_START = 4;
        const byte TALRALIA_ROUTE_SENSOR_CONTINUE = 3;
    }


    /// <summary>
    /// Sends no payload to address 0 and ignores any reply data.
    /// </summary>
    public class MsrvCmdUnencryptedFactory : MsrvCommand
    {
        public MsrvCmdUnencryptedFactory()
            : base( 0, MsrvCommandCode.MSRV_UNENCRYPTED_FACTORY )
        {
        }

        protected override byte[] OnFillSend()
        {
            return null;
        }

        protected override void OnFillAnswer( byte[] data ) { }
    }


    /// <summary>
    /// Request is 9 bytes: the stage byte followed by exactly 8 secret bytes.
    /// </summary>
    public class MsrvCmdWriteTokenSecret : MsrvCommand
    {
        public MsrvCmdWriteTokenSecret( int addr, byte stage, byte[] keysSecret8Bytes )
            : base( addr, MsrvCommandCode.MSRV_WRITE_TOKEN_SECRET )
        {
            _stage = stage;

            // A null key is replaced by a fresh 8-byte array, so the copy in OnFillSend always has
            // a source array.
            if( keysSecret8Bytes != null ) _keysSecret8Bytes = keysSecret8Bytes;
            else _keysSecret8Bytes = new byte[8];
        }

        protected override byte[] OnFillSend()
        {
            byte[] buffer = new byte[9];

            Mem.PutByte8( buffer, 0, _stage );
            // Exactly 8 bytes are copied from offset 0. A longer array contributes only its first
            // 8 bytes.
            Mem.Copy( buffer, 1, _keysSecret8Bytes, 0, 8 );

            return buffer;
        }

        protected override void OnFillAnswer( byte[] data ) {}

        byte _stage;
        byte[] _keysSecret8Bytes;
    }


    /// <summary>
    /// Request is a single byte holding the relay's global index. The cast keeps only the low 8
    /// bits, so 300 is sent as 44.
    /// </summary>
    public class MsrvCmdReleSet : MsrvCommand
    {
        public MsrvCmdReleSet( int globalIndex )
            : base( 0, MsrvCommandCode.MSRV_RELE_ACTIVATION )
        {
            _globalIndex = globalIndex;
        }

        protected override byte[] OnFillSend()
        {
            byte[] buffer = new byte[1];
            Mem.PutByte8( buffer, 0, (byte)_globalIndex );
            return buffer;
        }

        protected override void OnFillAnswer( byte[] data ) {}

        int _globalIndex;
    }


    /// <summary>
    /// Same one-byte layout as MsrvCmdReleSet, but with the deactivation command code.
    /// </summary>
    public class MsrvCmdReleClear : MsrvCommand
    {
        public MsrvCmdReleClear( int globalIndex )
            : base( 0, MsrvCommandCode.MSRV_RELE_DEACTIVATION )
        {
            _globalIndex = globalIndex;
        }

        protected override byte[] OnFillSend()
        {
            byte[] buffer = new byte[1];
            Mem.PutByte8( buffer, 0, (byte)_globalIndex );
            return buffer;
        }

        protected override void OnFillAnswer( byte[] data ) {}

        int _globalIndex;
    }


    /// <summary>
    /// Sends the razdel number as one byte. Values above 255 wrap, as with the relay index.
    /// </summary>
    public class MsrvCmdGuardOn : MsrvCommand
    {
        public MsrvCmdGuardOn( int razdel )
            : base( 0, MsrvCommandCode.MSRV_GUARD_ON )
        {
            _razdel = razdel;
        }

        protected override byte[] OnFillSend()
        {
            byte[] buffer = new byte[1];
            Mem.PutByte8( buffer, 0, (byte)_razdel );
            return buffer;
        }

        protected override void OnFillAnswer( byte[] data ) { }

        int _razdel;
    }


    /// <summary>
    /// Same one-byte layout as MsrvCmdGuardOn, but with the guard-off command code.
    /// </summary>
    public class MsrvCmdGuardOff : MsrvCommand
    {
        public MsrvCmdGuardOff( int razdel )
            : base( 0, MsrvCommandCode.MSRV_GUARD_OFF )
        {
            _razdel = razdel;
        }

        protected override byte[] OnFillSend()
        {
            byte[] buffer = new byte[1];
            Mem.PutByte8( buffer, 0, (byte)_razdel );
            return buffer;
        }

        protected override void OnFillAnswer( byte[] data ) { }

        int _razdel;
    }


    /// <summary>
    /// Sends four zero bytes as the payload.
    /// </summary>
    public class MsrvCmdRemoteRestart : MsrvCommand
    {
        public MsrvCmdRemoteRestart()
            : base( 0, MsrvCommandCode.MSRV_REMOTE_RESTART )
        {
        }

        protected override byte[] OnFillSend()
        {
            byte[] buffer = new byte[RESERVED_SIZE];
            return buffer;
        }

        protected override void OnFillAnswer( byte[] data ) { }

        const int RESERVED_SIZE = 4;
    }

    /// <summary>
    /// Request is 7 bytes: memory type, 32-bit block address, 16-bit block size. The reply repeats
    /// that 7-byte header before the data.
    /// </summary>
    public class MsrvCmdReadMem : MsrvCommand
    {
        public MirevelMemType MemTyp
        {
            set { _memTyp = value; }
            get { return _memTyp; }
        }

        public uint MemSize
        {
            get { return _memSize; } 
        }

        public uint BlockAddr
        {
            get { return _blockAddr; }
        }

        public ushort BlockSize
        {
            get { return _blockSize; }
        }

        public MsrvCmdReadMem( MirevelMemType memTyp, uint addr, ushort size )
            : base( 0, MsrvCommandCode.MSRV_READ_MEM )
        {
            _memTyp = memTyp;
            // MemSize stays 0 unless the reply is for the memory-info address.
            _memSize = 0;
            _blockAddr = addr;
            _blockSize = size;
        }

        protected override byte[] OnFillSend()
        {
            byte[] buffer = new byte[7];
            Mem.PutByte8( buffer, 0, (byte)_memTyp );
            Mem.PutByte32( buffer, 1, _blockAddr, Endianess.Little );
            Mem.PutByte16( buffer, 5, _blockSize, Endianess.Little );

            return buffer;
        }

        protected override void OnFillAnswer( byte[] data )
        {
            // The header fields are overwritten from the reply. After parsing they describe what
            // the device returned, not what was requested.
            _memTyp = (MirevelMemType)Mem.GetByte8( data, 0 );
            _blockAddr = Mem.GetByte32( data, 1, Endianess.Little );
            _blockSize = Mem.GetByte16( data, 5, Endianess.Little );
            // Drops the 7-byte header. A 71-byte reply leaves 64 data bytes.
            data = Mem.Clone( data, 7, data.Length - 7 );

            // Compares the address echoed in the reply. For the info query, the first 4 data bytes
            // hold the memory size.
            if( BlockAddr == ADDR_GET_MEM_INFO )
            {
                _memSize = Mem.GetByte32( data, 0, Endianess.Little );
            }

            // After parsing, Data holds only the bytes after the header.
            Data = data;
        }

        MirevelMemType _memTyp;
        uint _blockAddr;
        ushort _blockSize;
        uint _memSize;

        /// <summary>
        /// Block address that asks for memory information instead of contents.
        /// </summary>
        public static uint ADDR_GET_MEM_INFO = 0xFFFFFFFF;
    }


    /// <summary>
    /// Request is the same 7-byte header as the read command, followed by the bytes to write.
    /// </summary>
    public class MsrvCmdWriteMem : MsrvCommand
    {
        public MirevelMemType MemTyp
        {
            set { _memTyp = value; }
            get { return _memTyp; }
        }

        public uint BlockAddr
        {
            get { return _blockAddr; }
        }

        public ushort BlockSize
        {
            get { return _blockSize; }
        }

        public MsrvCmdWriteMem( MirevelMemType memTyp, uint addr, byte[] buffer )
            : base( 0, MsrvCommandCode.MSRV_WRITE_MEM )
        {
            _memTyp = memTyp;
            _blockAddr = addr;
            // Reading buffer.Length throws on a null buffer. The length is kept as a 16-bit value,
            // so a 70000-byte buffer is recorded as 4464, and only that many bytes are sent.
            _blockSize = (ushort)buffer.Length;
            _buffer = buffer;
        }

        protected override byte[] OnFillSend()
        {
            byte[] sendBuffer = new byte[7 + _blockSize];
            Mem.PutByte8( sendBuffer, 0, (byte)_memTyp );
            Mem.PutByte32( sendBuffer, 1, _blockAddr, Endianess.Little );
            Mem.PutByte16( sendBuffer, 5, _blockSize, Endianess.Little );
            // Copies _blockSize bytes into the request right after the header.
            Mem.Copy( sendBuffer, 7, _buffer, 0, (int)_blockSize );

            return sendBuffer;
        }

        protected override void OnFillAnswer( byte[] data ) { }

        MirevelMemType _memTyp;
        uint _blockAddr;
        ushort _blockSize;
        byte[] _buffer;
    }

    /// <summary>
    /// Request is 3 bytes: 16-bit depth, then the bank type. Reply: 32-bit record address followed
    /// by a 16-bit total.
    /// </summary>
    public class MsrvCmdBankReadAddr : MsrvCommand
    {
        public MsrvBankTyp BankTyp
        {
            set { _bankTyp = value; }
            get { return _bankTyp; }
        }

        public ushort Deep
        {
            set { _deep = value; }
            get { return _deep; }
        }

        public uint AddrRecord
        {
            set { _addrRecord = value; }
            get { return _addrRecord; }
        }

        public ushort Total
        {
            set { _total = value;}
            get { return _total; }
        }

        public MsrvCmdBankReadAddr( int addr, MsrvBankTyp BankTyp, ushort deep )
            : base( addr, MsrvCommandCode.MSRV_BANK_RECORD_READ_ADDR )
        {
            _bankTyp = BankTyp;
            _deep = deep;
        }

        protected override byte[] OnFillSend()
        {
            ByteList list = new ByteList();
            list.AddByte16( Deep, Endianess.Little );
            list.AddByte8( (byte)BankTyp );
            return list.Buffer;
        }

        protected override void OnFillAnswer( byte[] data )
        {
            ByteList list = new ByteList( data );
            AddrRecord      = list.GetByte32( Endianess.Little );
            // Fields are read in reply order, so the address must come before the total.
            Total           = list.GetByte16( Endianess.Little );
        }

        MsrvBankTyp _bankTyp;
        ushort _deep;
        uint _addrRecord;
        ushort _total;
    }


    /// <summary>
    /// Request is 7 bytes: 32-bit record address, 16-bit size and bank type. The reply echoes
    /// address and size before the record bytes.
    /// </summary>
    public class MsrvCmdBankReadData : MsrvCommand
    {
        public MsrvBankTyp BankTyp
        {
            set { _bankTyp = value; }
            get { return _bankTyp; }
        }

        public uint AddrRecord
        {
            set { _addrRecord = value; }
            get { return _addrRecord; }
        }

        public ushort Size
        {
            set { _size = value; }
            get { return _size; }
        }

        public MsrvCmdBankReadData( int rs485Adr, MsrvBankTyp bankTyp, uint addr, ushort size )
            : base( rs485Adr, MsrvCommandCode.MSRV_BANK_RECORD_READ_DATA )
        {
            _bankTyp = bankTyp;
            _addrRecord = addr;
            _size = size;
        }

        protected override byte[] OnFillSend()
        {
            ByteList list = new ByteList();
            list.AddByte32( AddrRecord, Endianess.Little );
            list.AddByte16( Size, Endianess.Little );
            list.AddByte8( (byte)BankTyp );
            return list.Buffer;
        }

        protected override void OnFillAnswer( byte[] data )
        {
            ByteList list = new ByteList( data );
            AddrRecord = list.GetByte32( Endianess.Little );
            Size = list.GetByte16( Endianess.Little );
            // After the 6-byte echo, whatever GetBuffer(0) returns becomes Data.
            Data = list.GetBuffer( 0 );
        }

        MsrvBankTyp _bankTyp;
        uint _addrRecord;
        ushort _size;
    }


    /// <summary>
    /// Request is the bank type as a single byte. Reply data is ignored.
    /// </summary>
    public class MsrvCmdBankErase : MsrvCommand
    {
        public MsrvBankTyp BankTyp
        {
            set { _bankTyp = value; }
            get { return _bankTyp; }
        }

        public MsrvCmdBankErase( int addr, MsrvBankTyp BankTyp )
            : base( addr, MsrvCommandCode.MSRV_BANK_RECORD_ERASE )
        {
            _bankTyp = BankTyp;
        }

        protected override byte[] OnFillSend()
        {
            ByteList list = new ByteList();
            list.AddByte8( (byte)BankTyp );
            return list.Buffer;
        }

        protected override void OnFillAnswer( byte[] data ) { }

        MsrvBankTyp _bankTyp;
    }


    /// <summary>
    /// Runs a bank operation on address 0. The request always starts with bank type and operation.
    /// The reply echoes both, then carries fields that depend on the operation.
    /// </summary>
    public class MsrvCmdBankWork : MsrvCommand
    {
        public MsrvBankTyp BankTyp
        {
            set { _bankTyp = value; }
            get { return _bankTyp; }
        }

        public MsrvBankOper BankOper
        {
            set { _bankOper = value; }
            get { return _bankOper; }
        }

        public uint RecordId
        {
            set { _recordId = value; }
            get { return _recordId; }
        }

        public ushort RecordSize
        {
            set { _recordSize = value; }
            get { return _recordSize; }
        }

        public uint IdFirst
        {
            set { _idFirst = value; }
            get { return _idFirst; }
        }

        public uint IdLast
        {
            set { _idLast = value; }
            get { return _idLast; }
        }

        public uint IdDeliv
        {
            set { _idDeliv = value; }
            get { return _idDeliv; }
        }

        public uint IdRecordFrom
        {
            set { _idRecordFrom = value; }
            get { return _idRecordFrom; }
        }

        public uint IdRecordTo
        {
            set { _idRecordTo = value; }
            get { return _idRecordTo; }
        }

        public MsrvCmdBankWork( MsrvBankTyp bank, MsrvBankOper oper, uint recordId )
            : base( 0, MsrvCommandCode.MSRV_BANK_WORK )
        {
            _bankTyp = bank;
            _bankOper = oper;
            _recordId = recordId;
        }

        protected override byte[] OnFillSend()
        {
            ByteList list = new ByteList();
            list.AddByte8( (byte)BankTyp );
            list.AddByte8( (byte)BankOper );
            // Only these three operations append a 32-bit record id. Every other operation sends
            // just the two-byte prefix.
            switch( BankOper )
            {
                case MsrvBankOper.GetRecord:        list.AddByte32( RecordId, Endianess.Little ); break;
                case MsrvBankOper.SetDeliv:         list.AddByte32( RecordId, Endianess.Little ); break;
                case MsrvBankOper.GetRecordFrom:    list.AddByte32( RecordId, Endianess.Little ); break;
            }
            return list.Buffer;
        }

        protected override void OnFillAnswer( byte[] buffer )
        {
            ByteList list   = new ByteList( buffer );
            BankTyp         = (MsrvBankTyp)list.GetByte8();
            BankOper        = (MsrvBankOper)list.GetByte8();

            // Branches on the operation echoed by the device, not the one requested. Operations
            // not listed here leave all result fields unchanged.
            switch( BankOper )
            {
                case MsrvBankOper.GetFirst: RecordId = list.GetByte32( Endianess.Little ); break;
                case MsrvBankOper.GetLast:  RecordId = list.GetByte32( Endianess.Little ); break;
                case MsrvBankOper.GetDeliv: RecordId = list.GetByte32( Endianess.Little ); break;
                case MsrvBankOper.SetDeliv: RecordId = list.GetByte32( Endianess.Little ); break;

                // Here the record size is one byte, whereas GetRecordFrom reads it as 16 bits.
                case MsrvBankOper.GetRecord:
                    {
                        RecordId = list.GetByte32( Endianess.Little );
                        RecordSize = list.GetByte8();
                        Data = list.GetBuffer( 0 );
                    }
                    break;

                // Returns the first, last and delivered record ids, each 32 bits, in that order.
                case MsrvBankOper.GetAll:
                    {
                        IdFirst = list.GetByte32( Endianess.Little );
                        IdLast = list.GetByte32( Endianess.Little );
                        IdDeliv = list.GetByte32( Endianess.Little );
                    }
                    break;

                // Reply layout: from-id, to-id, 16-bit size, then the record bytes as Data.
                case MsrvBankOper.GetRecordFrom:
                    {
                        IdRecordFrom        = list.GetByte32( Endianess.Little );
                        IdRecordTo          = list.GetByte32( Endianess.Little );
                        RecordSize          = list.GetByte16( Endianess.Little );
                        Data = list.GetBuffer( 0 );
                    }
                    break;
            }

        }

        MsrvBankTyp _bankTyp;
        MsrvBankOper _bankOper;
        uint _recordId;
        ushort _recordSize;
        uint _idFirst;
        uint _idLast;
        uint _idDeliv;
        uint _idRecordFrom;
        uint _idRecordTo;
    }


    /// <summary>
    /// Sends one byte: 2 to enable battery charging, 1 to disable it. Reply data is ignored.
    /// </summary>
    public class MsrvPowerChargeBat : MsrvCommand
    {
        public MsrvPowerChargeBat( bool enable )
            : base( 0, MsrvCommandCode.MSRV_POWER_CHARGE_BAT )
        {
            _enable = enable;
        }

        protected override byte[] OnFillSend()
        {
            byte[] send = new byte[1];
            Mem.PutByte8( send, 0, _enable ? CHARGE_ON : CHARGE_OFF );
            return send;
        }

        protected override void OnFillAnswer( byte[] data ) { }

        bool _enable;

        const byte CHARGE_OFF = 1;
        const byte CHARGE_ON = 2;
    }
}
