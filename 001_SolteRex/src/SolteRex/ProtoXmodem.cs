/*
 * Provides XMODEM-style block transfer on top of another link set in Channel. PreparePacket frames
 * up to 128 bytes, and SendPacketGetAnswer sends the frame and waits for the device's one- or
 * two-byte reply. Incoming bytes arrive through the channel's DataReceived event and go into
 * Receive. Receive recognises ACK, NAK, 'C' and a two-byte NAK2 reply, and OnPacket stores the
 * first of these and signals an AutoResetEvent that WaitPacket blocks on. Open subscribes to the
 * channel and waits without limit for 'C', which also resets block numbering. Close unsubscribes
 * and sends EOT.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace SolteRex
{
    public class ProtoXmodem : LinkBase
    {
        public LinkBase Channel
        {
            set { _channel = value; }
            get { return _channel; }
        }

        public int TimeOut
        {
            set { _timeOut = value; }
            get { return _timeOut; } 
        }

        public ProtoXmodem()
            : base( ModuleTyp.ProtoXmodem, "XModem" )
        {
            _channel = null;
            _bufIn = new byte[XMODEM_BUF_SIZE];
            ResetProto();
            _eventRead = new AutoResetEvent( false );
            // Default wait for a reply to a data block is 3 seconds.
            TimeOut = 3 * 1000;
            _readPacket = null;
            _packetNum = 0;
        }

        protected override bool OnOpen()
        {
            ResetProto();
            // Subscribe before waiting, so the 'C' that WaitBigC expects can reach Receive.
            _channel.DataReceived += new ModuleDataReceivedEventHandler( EventDataReceived );

            if( WaitBigC() ) return true;

            // Removing a new delegate for the same instance and method detaches the one added
            // above, because delegate removal compares target and method.
            _channel.DataReceived -= new ModuleDataReceivedEventHandler( EventDataReceived );

            return false;
        }

        /// <summary>
        /// Unsubscribes first, so any reply to the EOT byte is not parsed.
        /// </summary>
        protected override bool OnClose()
        {
            _channel.DataReceived -= new ModuleDataReceivedEventHandler( EventDataReceived );

            // конец передачи;
            OnSend( new byte[] { 0x04 } );

            return true;
        }

        protected override bool OnSend( byte[] buffer )
        {
            bool result = _channel.SendBytes( buffer );
            return result;
        }

        void EventDataReceived( object sender, byte[] buffer ) { Receive( buffer ); }


        /// <summary>
        /// Feeds received bytes through a small state machine. Every byte is stored at _countIn
        /// before it is examined.
        /// </summary>
        public void Receive( byte[] buffer )
        {
            for( int i = 0; i < buffer.Length; i++ )
            {
                byte symbol = buffer[i];
                _bufIn[_countIn++] = symbol;

                switch( _parserStage )
                {
                    // стадия ожидания первого символа;
                    case 0:
                        // NAK2 begins a two-byte reply. The byte after it is a code, which the
                        // send path reports in its error text.
                        if( symbol == XMODEM_NAK2 )
                        {
                            _parserStage = 1;
                        }
                        else
                        {
                            // Bytes other than these three are dropped without being reported,
                            // so the next byte is read at index 0 again.
                            if( (symbol == XMODEM_ACK) ||
                                (symbol == XMODEM_NAK) ||
                                (symbol == XMODEM_SYMBOL_C) )
                            {
                                // The single control byte is handed on as a one-byte packet.
                                byte[] buf = Mem.Clone( _bufIn, _countIn - 1, 1 );
                                OnPacket( buf );
                                ResetProto();
                            }
                            else ResetProto();
                        }
                        break;

                    // стадия ожидания второго символа;
                    case 1:
                        if( _bufIn[0] == XMODEM_NAK2 )
                        {
                            // Hands on the NAK2 byte together with the byte after it, for example
                            // 0x17 followed by 0x05.
                            byte[] buf = Mem.Clone( _bufIn, 0, 2 );
                            OnPacket( buf );
                        }
                        ResetProto();
                        break;
                }

                // если пришло много символов, скорее всего возможны синхронизации, 
                // где за простыней пакетов потерян обратный ход, сбросим насильно;
                if( _countIn >= XMODEM_BUF_SIZE )
                {
                    ResetProto();
                }
            }
        }


        /// <summary>
        /// Returns the parser to waiting for a first byte, with an empty input buffer.
        /// </summary>
        void ResetProto()
        {
            _parserStage = 0;
            _countIn = 0;
        }

        /// <summary>
        /// Only one packet is held between resets of _readPacket. While it is still unread, later
        /// packets are logged and dropped.
        /// </summary>
        void OnPacket( byte[] buffer )
        {
            if( _readPacket == null )
            {
                _readPacket = buffer;
                _eventRead.Set();
            }
            else
            {
                trace_ERROR( "Произошла коллизия входящих XMODEM пакетов, пакет пропущен" );
            }
        }

        /// <summary>
        /// Waits for a packet or for the interrupt handle. A timeout of -1 waits without limit.
        /// Index 0 returns the stored packet and index 1 means interrupted. Any other result, such
        /// as a timeout, returns null. LastError is overwritten on every call with the text for Ok,
        /// Interrupted or Timeout.
        /// </summary>
        public byte[] WaitPacket( int timeout )
        {
            byte[] result = null;

            int waitResult = 0;
            if( EventInterrupt != null )
            {
                waitResult = WaitHandle.WaitAny( new WaitHandle[] { _eventRead, EventInterrupt }, timeout );
            }
            else
            {
                waitResult = WaitHandle.WaitAny( new WaitHandle[] { _eventRead }, timeout );
            }

            if( waitResult == 0 )
            {
                LastError = new ModuleError( ModuleErrorCode.Exception, Attributes.ToText( ProtoError.Ok ) );
                result = _readPacket;
            }
            else if( waitResult == 1 )
            {
                LastError = new ModuleError( ModuleErrorCode.Exception, Attributes.ToText( ProtoError.Interrupted ) );
            }
            else
            {
                LastError = new ModuleError( ModuleErrorCode.Exception, Attributes.ToText( ProtoError.Timeout ) );
            }

            return result;
        }

        /// <summary>
        /// Clears any earlier packet and waits without limit. It succeeds only when the reply is a
        /// single 'C', and it then restarts block numbering so the next frame is block 1.
        /// </summary>
        public bool WaitBigC()
        {
            trace_NOTIFY( "Синхронизация с устройством (XMODEM)" );
            _readPacket = null;
            _eventRead.Reset();
            byte[] buf = WaitPacket( -1 );
            if( buf == null ) return false;
            if( (buf.Length == 1) &&
                (buf[0] == XMODEM_SYMBOL_C) )
            {
                _packetNum = 0;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Accepts only Mftp subpackets with non-empty data. On ACK it returns a 5-byte synthetic
        /// answer: a zero byte, the count of acknowledged blocks, and the block size 128, both
        /// counts 16-bit little-endian. After the first ACK this is 00 01 00 80 00.
        /// </summary>
        public override byte[] SendPacketGetAnswer( MsrvSubpacket subPacket, byte cmdAdr, int cmdNumber, byte[] cmdData, int timeoutMsOverride = 0 )
        {
            List<byte> result = new List<byte>();

            if( subPacket != MsrvSubpacket.Mftp )
            {
                LastError = new ModuleError( ModuleErrorCode.Exception, "Ошибка типа передачи, поддерживаются лишь MFTP пакеты" );
                return null;
            }

            if( (cmdData == null) || (cmdData.Length == 0) )
            {
                LastError = new ModuleError( ModuleErrorCode.Exception, "Ошибка передачи, нет данных" );
                return null;
            }

            cmdData = PreparePacket( cmdData );
            // Clear the slot and event before sending, so a reply that arrives right after OnSend
            // is not lost or mistaken for an older one.
            _readPacket = null;
            _eventRead.Reset();

            if( !OnSend( cmdData ) )
            {
                LastError = _channel.LastError;
                return null;
            }

            byte[] buffer = WaitPacket( TimeOut );

            if( buffer != null )
            {
                if( buffer.Length == 1 )
                {
                    if( buffer[0] == XMODEM_ACK )
                    {
                        // Only an ACK advances the block counter. A NAK leaves it unchanged, so
                        // resending the same data reuses the same block number.
                        _packetNum++;
                        byte[] bufOk = new byte[5];
                        Mem.PutByte8( bufOk, 0, 0 );
                        Mem.PutByte16( bufOk, 1, (ushort)_packetNum, Endianess.Little );
                        Mem.PutByte16( bufOk, 3, XMODEM_DATA_SIZE, Endianess.Little );
                        return bufOk;
                    }

                    if( buffer[0] == XMODEM_NAK )
                    {
                        LastError = new ModuleError( ModuleErrorCode.Exception, "Пакет не подтвержден устройством" );
                        return null;
                    }

                    LastError = new ModuleError( ModuleErrorCode.Exception, "Не известный код ответа устройства: " + buffer[0] );
                    return null;
                }

                if( buffer.Length == 2 )
                {
                    if( buffer[0] == XMODEM_NAK2 )
                    {
                        LastError = new ModuleError( ModuleErrorCode.Exception, "Пакет не подтвержден устройством, код " + buffer[1] );
                        return null;
                    }

                    LastError = new ModuleError( ModuleErrorCode.Exception, "Не известный двубайтовый код ответа устройства: " + buffer[0] + ", " + buffer[1] );
                    return null;
                }

                LastError = new ModuleError( ModuleErrorCode.Exception, "Ошибка длины ответа устройства: " + buffer.Length );
                return null;
            }

            // Reached on timeout or interrupt. LastError has already been set by WaitPacket.
            return null;
        }

        /// <summary>
        /// Builds a 133-byte frame: SOH, block number, 255 minus block number, 128 data bytes
        /// padded with 0xFF, and a big-endian CRC. It returns null for null input or more than 128
        /// bytes.
        /// </summary>
        public byte[] PreparePacket( byte[] buffer )
        {
            if( buffer == null ) return null;

            int len = buffer.Length;
            if( len > XMODEM_DATA_SIZE ) return null;
            byte[] result = new byte[XMODEM_DATA_SIZE + 5];
            for( int i = 0; i < result.Length; i++ ) result[i] = 0xFF;
            Mem.PutByte8( result, 0, XMODEM_SOH );
            Mem.PutByte8( result, 1, (byte)(_packetNum + 1) );
            // With _packetNum 0 the block is 1 and its complement 254. With _packetNum 255 the
            // number wraps to 0 and its complement is 255.
            Mem.PutByte8( result, 2, (byte)(255 - (byte)(_packetNum + 1)) );
            Mem.Copy( result, 3, buffer );
            // The CRC covers only the 128 data bytes at offsets 3 to 130, and is stored at offsets
            // 131 and 132.
            Mem.PutByte16( result, 131, CRCXmodem.Get( result, 3, XMODEM_DATA_SIZE ), Endianess.Big );
            return result;
        }


        #region PRIVATE

        /// <summary>
        /// Size of the receive buffer used by the parser.
        /// </summary>
        public const int XMODEM_BUF_SIZE = 1024;
        public const int XMODEM_DATA_SIZE = 128;
        public const byte XMODEM_SOH = 0x01;
        public const byte XMODEM_EOT = 0x04;
        public const byte XMODEM_ACK = 0x06;
        public const byte XMODEM_NAK = 0x15;
        /// <summary>
        /// Marker for the two-byte negative reply that Receive handles.
        /// </summary>
        public const byte XMODEM_NAK2 = 0x17;
        public const byte XMODEM_SYMBOL_C = 0x43;

        LinkBase _channel;
        int _timeOut;

        int _parserStage;
        byte[] _bufIn;
        int _countIn;

        AutoResetEvent _eventRead;
        byte[] _readPacket;

        /// <summary>
        /// Counts acknowledged blocks since the last 'C'. PreparePacket numbers the next block as
        /// this value plus one.
        /// </summary>
        int _packetNum;

        #endregion
    }
}
