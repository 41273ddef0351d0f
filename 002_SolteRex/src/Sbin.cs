/*
 * Reads, writes and streams firmware images made of a 128-byte header followed by a data payload,
 * each scrambled with its own 16-bit key. One key-stream routine both encrypts and decrypts:
 * DecodeFile unscrambles the header with a fixed default key, parses it, then unscrambles the data
 * with the key stored in the header and checks its size and CRC. EncodeFile does the reverse for a
 * fresh payload. After decoding, GetBlock, DecodeBlock, NextBlock and IsLastBlock work together on
 * the shared packet number and size to feed the image to a device one packet at a time. The
 * device's replies choose which packet comes next.
 */
using System;
using SolteRex;
using System.Collections.Generic;


namespace SolteRex
{
    public class Sbin
    {
        #region Public Constant

        /// <summary>
        /// Key used for the header of plain images; the header of ".sbinx" images uses
        /// KEY_DEFAULT_SBINX instead, and the data always uses the key read from the header.
        /// </summary>
        private const ushort KEY_DEFAULT = 0xABDE;
        private const ushort KEY_DEFAULT_SBINX = 0xBADC;
        /// <summary>
        /// Both the fixed header length and the starting packet size; many offsets below assume the
        /// header is exactly this long.
        /// </summary>
        private const int PACKET_SIZE_DEFAULT = 128;
        /// <summary>
        /// Key lookup by index; EncodeFile always takes index 5 and records both the index and the
        /// key in the header it builds.
        /// </summary>
        public static readonly Dictionary<byte, ushort> KEY_TABLE = new Dictionary<byte, ushort>()
        {
            {0 , KEY_DEFAULT},
            {5, 0x5468},
            {0xFF, 0},
            {7, 0x328A},
            {0x11, 0xF8B8},
            {0x13, 0xC63C},
            {0x17, 0x1F8E}
        };

        #endregion


        #region Private Var

        /// <summary>
        /// Current state of the key stream; every ShiftKey call advances it, so SetKey must run
        /// before each independent buffer is scrambled.
        /// </summary>
        private ushort _key;
        private HeaderSbin _header;
        private byte[] _data;
        /// <summary>
        /// The whole image as read or rebuilt, with header and data still scrambled; XMODEM
        /// transfers send slices of it as they are.
        /// </summary>
        private byte[] _file;
        private SbinResult _lastError;

        /// <summary>
        /// Receiver address; when it is non-zero, GetBlock adds a four-byte addressed prefix
        /// instead of the one-byte one.
        /// </summary>
        private int _adr;
        /// <summary>
        /// -1 means the header packet is next; 0 and up index data packets of _packetSize bytes.
        /// </summary>
        private int _packetNum;
        /// <summary>
        /// Highest packet number the device has asked for so far, used by DecodeBlock to tell a
        /// restart request from progress.
        /// </summary>
        private int _packetNumMax;
        private int _packetSize;
        private bool _isSibir;
        /// <summary>
        /// Index of the image taken from a ".sbinx" bundle; Info shows it one-based, so a stored 1
        /// prints as " Rev 2", and 0 prints nothing.
        /// </summary>
        private byte _processorRev;
        
        public string Info
        {
            get
            {
                string ver = string.Format("Тип: {0}, Версия: {1}",
                    MirevelDevices.GetDesc(Header.Typ), Header.Version);
                
                if (_processorRev > 0)
                    ver += " Rev " + (_processorRev + 1);

                return ver;
            }
        }

        public HeaderSbin Header { get { return _header; } }
        public byte[] Data { get { return _data; } }
        public SbinResult LastError { get { return _lastError; } set { _lastError = value; } }
        public int PacketNum { get { return _packetNum; } set { _packetNum = value; } }
        public int PacketSize { get { return _packetSize; } set { _packetSize = value; } }
        public bool IsXmodem { get; set; }
        public bool IsForceVerBaseChange { get; set; } //прибить ревизию базового ПО, чтобы установилась новая


        #endregion

        #region Construct

        public Sbin()
            : this(0, false)
        {
        }


        public Sbin(int adr, bool isSibir)
        {
            _processorRev = 0;
            _header = new HeaderSbin();
            _data = null;
            _file = null;
            _adr = adr;
            _packetSize = PACKET_SIZE_DEFAULT;
            _packetNum = -1;
            _packetNumMax = -1;
            IsXmodem = false;
            _isSibir = isSibir;

            IsForceVerBaseChange = false;
        }

        #endregion

        #region Encryption

        void SetKey(ushort key)
        {
            _key = key;
        }

        /// <summary>
        /// Steps a 16-bit right-shifting feedback register eight times and returns the eight bits
        /// shifted out of bit 0. The first bit out ends up as bit 0 of the result. The new top bit
        /// is the XOR of bits 0, 2, 6 and 11. For example, with a key of 0x0001 the first step
        /// outputs 1 and leaves 0x8000, because only bit 0 was set.
        /// </summary>
        byte ShiftKey()
        {
            const ushort MASK_KEY_0 = (1 << 0);
            const ushort MASK_KEY_2 = (1 << 2);
            const ushort MASK_KEY_6 = (1 << 6);
            const ushort MASK_KEY_11 = (1 << 11);

            byte t;

            int bit0, bit2, bit6, bit11;
            byte key_hi, key_enc;
            ushort key_t;

            key_enc = 0;
            key_hi = 0;

            key_t = _key;

            for (int i = 0; i < 8; i++)
            {
                bit0 = bit2 = bit6 = bit11 = 0;

                if ((key_t & MASK_KEY_0) == MASK_KEY_0)
                    bit0 = 1;

                if ((key_t & MASK_KEY_2) == MASK_KEY_2)
                    bit2 = 1;

                if ((key_t & MASK_KEY_6) == MASK_KEY_6)
                    bit6 = 1;

                if ((key_t & MASK_KEY_11) == MASK_KEY_11)
                    bit11 = 1;

                t = (byte)(bit0 ^ bit2 ^ bit6 ^ bit11);

                // Shifting before inserting at 0x80 means that after eight rounds the earliest
                // output bit has moved down to bit 0.
                key_hi >>= 1;

                if ((key_t & MASK_KEY_0) == MASK_KEY_0)
                    key_hi |= 0x80;

                key_t >>= 1;

                if (t > 0)
                    key_t |= 0x8000;
            }

            // The register is stored back, so the next call continues the same stream instead of
            // restarting it.
            _key = key_t;

            return key_hi;
        }

        /// <summary>
        /// XOR with the key stream, so running it twice from the same key gives back the input; the
        /// decode paths rely on this. Only bytes from offset to offset+size are changed, in a copy.
        /// Null, empty or zero-size input and a range past the end all return null.
        /// </summary>
        byte[] Encrypt(byte[] bufIn, int offset, int size)
        {
            if (bufIn == null || bufIn.Length == 0 || size == 0)
                return null;

            if (offset + size > bufIn.Length)
                return null;

            byte[] buf = Mem.Clone(bufIn);

            for (int i = offset; i < offset + size; i++)
            {
                byte key = ShiftKey();
                buf[i] ^= key;
            }
            return buf;
        }

        byte[] Encrypt(byte[] bufIn)
        {
            return Encrypt(bufIn, 0, bufIn.Length);
        }

        #endregion

        #region Decode

        /// <summary>
        /// Splits a file into a 128-byte header and the data that follows. The header is decrypted
        /// with KEY_DEFAULT and the data with the key parsed from the header. The plain bytes are
        /// copied into the two arrays handed back through the ref parameters. Returns null for a
        /// file of 128 bytes or less, and the parsed header otherwise. It does no size or CRC
        /// check.
        /// </summary>
        public HeaderSbin DecodeInData(string filename, ref byte[] headerBuf, ref byte[] dataBuf)
        {           
            var pkt = Files.Read(filename);
            if (pkt == null)
            {
                LastError = SbinResult.ErrOpenFile;
                return null;
            }
            _file = pkt;

            if (pkt.Length <= PACKET_SIZE_DEFAULT)
                return null;

            headerBuf = Mem.Clone(pkt, 0, PACKET_SIZE_DEFAULT);
            dataBuf = Mem.Clone(pkt, PACKET_SIZE_DEFAULT, pkt.Length - PACKET_SIZE_DEFAULT);

            SetKey(KEY_DEFAULT);

            var dec = Encrypt(headerBuf);

            var header = new HeaderSbin();
            header.FromBuffer(dec);
            _header = header;

            SetKey(header.Key);
            var editedDataBuf = Encrypt(dataBuf);
            Array.Copy(dec, headerBuf, dec.Length);
            Array.Copy(editedDataBuf, dataBuf, editedDataBuf.Length);

            return header;
        }

        /// <summary>
        /// With the default sizes, spreads the input over 1024-byte slots, putting each 512-byte
        /// chunk at the start of a slot and zero-filling the rest. A 1300-byte input gives 3 slots
        /// (3072 bytes) holding chunks of 512, 512 and 276 bytes.
        /// </summary>
        public byte[] LegacyPrivateExtendBuffer(byte[] Buffer, int FromSize = 512, int ToSize = 1024)
        {
            int BlockCount = Buffer.Length / FromSize;
            if (decimal.Remainder(Buffer.Length, 512) != 0)
                BlockCount += 1;

            byte[] Result = new byte[BlockCount * 1024];
            Array.Clear(Result, 0, Result.Length);

            for (int i = 0; i < BlockCount; i++)
                Array.Copy(Buffer, FromSize * i, Result, ToSize * i, Math.Min(FromSize, Buffer.Length - FromSize * i));

            return Result;
        }

        /// <summary>
        /// Inverse of DecodeInData: the first 128 header bytes are scrambled with KEY_DEFAULT, and
        /// the data is scrambled separately from a fresh header.Key. The result is header followed
        /// by data, so headerBuf needs at least 128 bytes.
        /// </summary>
        public byte[] EncodeInData(HeaderSbin header, byte[] headerBuf, byte[] dataBuf)
        {
            SetKey(KEY_DEFAULT);
            headerBuf = Encrypt(headerBuf, 0, PACKET_SIZE_DEFAULT);

            SetKey(header.Key);
            dataBuf = Encrypt(dataBuf);

            byte[] bufOut = new byte[headerBuf.Length + dataBuf.Length];
            Array.Copy(headerBuf, bufOut, PACKET_SIZE_DEFAULT);
            Array.Copy(dataBuf, 0, bufOut, PACKET_SIZE_DEFAULT, dataBuf.Length);

            return bufOut;
        }


        public bool DecodeFile(string filename, byte preferredProcRev)
        {
            var buffer = Files.Read(filename);
            if (buffer == null)
            {
                LastError = SbinResult.ErrOpenFile;
                return false;
            }

            // A ".sbinx" file bundles several complete images, one for each processor revision, in
            // front of which sits a table of little-endian 32-bit values: a count, then one size
            // per image.
            bool sbinx = filename.ToLower().EndsWith(".sbinx");
            byte[] selectedSbin = buffer;
            _processorRev = 0;

            if (sbinx)
            {
                if (buffer.Length <= 384)
                    return false;

                int buffer_Offset = 0;

                uint customProcessorRev_Count = Mem.GetByte32(buffer, buffer_Offset, Endianess.Little);
                buffer_Offset += 4;

                uint[] customProcessorRev_Sizes = new uint[20];

                if (customProcessorRev_Count >= 20)
                    return false;

                // Rejects a requested revision the bundle does not hold; revision r needs a count
                // of at least r+1.
                if (((uint)preferredProcRev + 1) > customProcessorRev_Count)
                    return false;

                for (int i = 0; i < customProcessorRev_Count; i++)
                {
                    customProcessorRev_Sizes[i] = Mem.GetByte32(buffer, buffer_Offset, Endianess.Little);
                    buffer_Offset += 4;
                }

                // Get processor version
                long selectedSbinOffset = buffer_Offset;
                long selectedSbinSize = 0;
                // Finds the start of the wanted image by summing the sizes of the ones before it.
                // With count 2, sizes 1000 and 1200, and revision 1, the table ends at 12, the
                // first image is skipped to reach 1012, and bytes 1012 to 2211 are taken.
                for (int i = 0; i < customProcessorRev_Count; i++)
                {
                    selectedSbinSize = customProcessorRev_Sizes[i];

                    // If compatible version found, move to it
                    if (i == preferredProcRev) break;

                    // Move to next header    
                    selectedSbinOffset += customProcessorRev_Sizes[i];
                }

                if((selectedSbinOffset + selectedSbinSize) > buffer.Length)
                    return false;

                selectedSbin = Mem.Clone(buffer, (int)selectedSbinOffset, (int)selectedSbinSize);
                _processorRev = preferredProcRev;
            }

            return DecodeFile(selectedSbin, sbinx);
        }

        /// <summary>
        /// Decodes one image and, on success, leaves Header, Data and _file ready for block
        /// transfer. It returns false for a null or too-short buffer, or when the decrypted data
        /// does not match the header's SoftSize or FlashCrc.
        /// </summary>
        public bool DecodeFile(byte[] buffer, bool isSbinX)
        {            
            _file = buffer;
            if (buffer == null) return false;

            if(buffer.Length <= PACKET_SIZE_DEFAULT)
                return false;

            byte[] headerBuf = Mem.Clone(buffer, 0, PACKET_SIZE_DEFAULT);
            byte[] dataBuf = Mem.Clone(buffer, PACKET_SIZE_DEFAULT, buffer.Length - PACKET_SIZE_DEFAULT);

            SetKey(isSbinX ? KEY_DEFAULT_SBINX : KEY_DEFAULT);
            headerBuf = Encrypt(headerBuf);

            _header.FromBuffer(headerBuf);

            // These device types are fed the scrambled file over XMODEM instead of the framed
            // packets of plain data.
            if (_header.Typ == MirevelDeviceTyp.SKP_12_01
                || _header.Typ == MirevelDeviceTyp.SKP_08_03
                || _header.Typ == MirevelDeviceTyp.SMKU_02_Prof
                || _header.Typ == MirevelDeviceTyp.SMKU_02_Univ)
                IsXmodem = true;

            // For XMODEM the scrambled file itself is sent, so the edited header must be scrambled
            // again into _file. Otherwise GetBlock sends Header.Buffer directly. The flag is
            // cleared so that the change applies to one decode only.
            if (IsForceVerBaseChange)
            {
                _header.VBase = 0;
                _header.ToBuffer();

                if (IsXmodem)
                {
                    SetKey(isSbinX ? KEY_DEFAULT_SBINX : KEY_DEFAULT);
                    headerBuf = Encrypt(_header.Buffer);
                    buffer = Mem.Concat(headerBuf, dataBuf);
                    _file = buffer;
                }

                IsForceVerBaseChange = false;
            }

            // encode data with the key as in header
            SetKey(_header.Key);
            // The data key stream starts fresh from the header key and does not continue from the
            // header's stream.
            dataBuf = Encrypt(dataBuf);

            if (_header.SoftSize != dataBuf.Length)
                return false;

            if (_header.FlashCrc != CRCXmodem.Get(dataBuf))
                return false;

            _data = dataBuf;

            return true;
        }

        #endregion

        #region Encode

        /// <summary>
        /// Builds a header for the payload, with its size, CRC, version fields and the key at index
        /// 5, and stores the header and the plain payload for later transfer. It returns the
        /// scrambled image: the header under the default key (or the ".sbinx" one) followed by the
        /// payload under the header key. With logging on, an unscrambled copy is also written next
        /// to the target name.
        /// </summary>
        public byte[] EncodeFile(string filename, MirevelDeviceVersion version, byte[] buffer, bool logEnable, bool isSbinX)
        {
            byte keyIndex = 5;
            ushort key = KEY_TABLE[keyIndex];
            ushort flashCrc = CRCXmodem.Get(buffer);

            var header = new HeaderSbin();
            header.Typ = version.Typ;
            header.V1 = version.Hi;
            header.V2 = version.Lo;
            header.V3 = version.Lit;
            header.KeyIndex = keyIndex;
            header.VBase = version.Base;
            header.Key = key;
            header.FlashCrc = flashCrc;
            header.EepromCrc = 0;
            header.SoftSize = buffer.Length;
            header.TimeCreate = DateTime.Now;
            header.BootRev = version.HwRev;
            header.ToBuffer();

            _header = header;
            _data = buffer;

            if (logEnable && filename != null)
            {
                byte[] toFile = Mem.Concat(header.Buffer, buffer);
                Files.Write(Files.RemoveExt(filename) + " (decode).sbin", toFile);
            }


            SetKey(isSbinX ? KEY_DEFAULT_SBINX : KEY_DEFAULT);
            byte[] bufInDef = Encrypt(header.Buffer);

            SetKey(header.Key);
            byte[] bufIn = Encrypt(buffer);

            return Mem.Concat(bufInDef, bufIn);
        }

        #endregion

        #region Block Transfer

        /// <summary>
        /// The header packet is sent while _packetNum is -1. For framed transfers it is the plain
        /// header; for XMODEM it is the first 128 scrambled bytes of _file. A data packet n covers
        /// bytes n*_packetSize onward. Framed packets carry a little-endian 16-bit packet number
        /// and plain Data; XMODEM packets carry raw _file bytes.
        /// </summary>
        public byte[] GetBlock()
        {
            byte[] block;
            bool info = false;

            if (_packetNum == -1)
            {
                if (!(IsXmodem))
                {
                    block = Header.Buffer;
                    info = true;
                }
                else
                {
                    block = new byte[PACKET_SIZE_DEFAULT];
                    Mem.Copy(block, 0, _file, 0, PACKET_SIZE_DEFAULT); // читаем только первый блок с заголовком
                }
            }
            else
            {
                if (!IsXmodem)
                {
                    int addr = _packetNum * _packetSize;
                    block = new byte[_packetSize + 2];
                    Mem.PutByte16(block, 0, (ushort)_packetNum, Endianess.Little);
                    Mem.Copy(block, 2, Data, addr, _packetSize);
                }
                else
                {
                    int addr = _packetNum * _packetSize;
                    block = new byte[_packetSize];
                    Mem.Copy(block, 0, _file, addr, _packetSize);
                }
            }

            // Framed packets get a prefix, whose leading offset bytes are then filled. Addressed
            // packets get a type byte (2 for header, 3 for data), the address, 0, and 0 or 1.
            // Unaddressed packets get just 0 for header or 1 for data.
            if (!IsXmodem)
            {
                int offset;
                if (_adr != 0)
                {
                    offset = 4;
                    block = Mem.Resize(block, offset);
                    block[0] = info ? (byte)2 : (byte)3;
                    block[1] = (byte)_adr;
                    block[2] = 0;
                    block[3] = info ? (byte)0 : (byte)1;
                }
                else
                {
                    offset = 1;
                    block = Mem.Resize(block, offset);
                    block[0] = info ? (byte)0 : (byte)1;
                }
                // Overwrites five header bytes, counted after the prefix, with fixed values when
                // the target was built with isSibir set.
                if (info && _isSibir)
                {
                    block[20 + offset] = 1;
                    block[21 + offset] = 0;
                    block[22 + offset] = 0;
                    block[23 + offset] = 0;
                    block[24 + offset] = 0;
                }
            }

            return block;
        }

        /// <summary>
        /// Turns a device reply into the next step. The first byte is a result code. An Ok reply
        /// with buf.Count of 5 carries two little-endian 16-bit values: the packet number asked for
        /// and the packet size to use. An Ok reply of one byte asks for the packet after the
        /// highest one seen. A non-Ok reply of one byte is returned as is, and anything else is
        /// WrongFormat.
        /// </summary>
        public SbinResult DecodeBlock(byte[] data)
        {

            if (data != null && data.Length != 0)
            {

                ByteList buf = new ByteList(data);
                SbinResult result = (SbinResult)buf.GetByte8();

                if (result == SbinResult.Ok)
                {
                    //подтверждение
                    if (buf.Count == 5)
                    {
                        _packetNum = buf.GetByte16(Endianess.Little);
                        if (_packetNum > _packetNumMax)
                            _packetNumMax = _packetNum;

                        // A request for packet 0 after later packets have been seen moves on to
                        // the next new packet; with a highest packet of 7, packet 8 is sent.
                        if (_packetNumMax > 0 && _packetNum == 0)
                            _packetNum = _packetNumMax + 1;

                        _packetSize = buf.GetByte16(Endianess.Little);
                        return SbinResult.BlockOk;
                    }//запрошен следующий пакет (1 байт)
                    else if (buf.Count == 1)
                    {
                        // A bare acknowledgment only works once a packet above 0 has been asked
                        // for; before that there is nothing to continue from.
                        if (_packetNumMax > 0)
                        {
                            _packetNum = _packetNumMax + 1;
                            return SbinResult.BlockOk;
                        }
                        else
                            return SbinResult.WrongFormat;
                    }
                    else
                    {
                        return SbinResult.WrongFormat;
                    }
                }//данные обработаны успешно либо переход из sbin
                else if (buf.Count == 1)
                {
                    return result;
                }
            }

            return SbinResult.WrongFormat;
        }

        /// <summary>
        /// XMODEM adds the 128-byte header to the limit because _file holds the header as well as
        /// SoftSize bytes of data, so it needs one more packet than the data alone.
        /// </summary>
        public bool NextBlock()
        {
            // With SoftSize 1000 and 128-byte packets, framed packet 7 starts at 896 and is
            // allowed, but packet 8 starts at 1024 and is not. Under XMODEM the limit is 1128, so
            // packet 8 is still sent.
            int addr = _packetNum * _packetSize;

            return IsXmodem ? addr < Header.SoftSize + PACKET_SIZE_DEFAULT : addr < Header.SoftSize;
        }

        public bool IsLastBlock()
        {
            // A framed packet is last when its end reaches SoftSize; with 1000 bytes and 128-byte
            // packets that is packet 7 (896+128=1024). XMODEM transfers never report a last block
            // here.
            return IsXmodem ? false : (_packetNum * _packetSize + _packetSize) >= Header.SoftSize;
        }

        #endregion

        #region Utils

        /// <summary>
        /// Maps each result code to a Russian message for the user; any code not listed gives the
        /// generic unknown-code text.
        /// </summary>
        public static string ResultToString(SbinResult result)
        {
            switch (result)
            {
                case SbinResult.ErrOpenFile:
                    return "Ошибка открытия файла";

                case SbinResult.WrongFormat:
                    return "Неверный формат ответа";

                case SbinResult.Ok:
                    return "Ок";

                case SbinResult.DeviceWrong:
                    return "Тип прибора не совпадает";

                case SbinResult.BaseWrong:
                    return "Тип базы не совпадает";

                case SbinResult.CrcError:
                    return "Контрольная сумма неверна";

                case SbinResult.CrcErrorEeprom:
                    return "Контрольная сумма EEPROM неверна";

                case SbinResult.WriteError:
                    return "Ошибка записи в память";

                case SbinResult.Busy:
                    return "Устройство занято";

                case SbinResult.UnexpectPacket:
                    return "Неожидаемый пакет";

                case SbinResult.LoadSuccess:
                    return "Загрузка ПО выполнена успешно";

                case SbinResult.UnknowSbin:
                    return "Неизвестный SBIN";

                case SbinResult.UnknowTypAddr:
                    return "Неизвестный тип адреса получателя";

                case SbinResult.UnknowAddr:
                    return "Неизвестный адрес получателя SBIN";

                case SbinResult.HeaderNotReceived:
                    return "Не был получен header-пакет";

                case SbinResult.SbinWrongSize:
                    return "Неверный размер SBIN";

                case SbinResult.DevNoAnswer:
                    return "Устройство не отвечает";

                case SbinResult.BootResSbinDone:
                    return "SBIN записан, переход в bootloader через 15 сек";

                case SbinResult.ProcRevWrong:
                    return "Ревизия процессора не совпадает";


                default:
                    return "Неизвестный код";
            }
        }

        #endregion
    }
}
