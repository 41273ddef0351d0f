/*
 * xUnit tests that drive the device-link classes through their public calls and check the bytes on
 * each side. An Msrv packet is sent through a channel that only records the buffer, then fed back
 * to CheckPacket with the same key, and then with damaged bytes or a wrong key. Other tests cover
 * ProtoHttp recovering after a packet it cannot parse, the keyed Encode/Decode pair, Dallas ROM id
 * text and CRC8 handling, and the byte layouts of diag blocks.
 */
using System;
using System.Linq;
using System.Text;
using SolteRex;
using Xunit;

namespace ValsaNex.Tests
{
    /// <summary>
    /// The rules the device link rests on, through the program's classes that use them: the Msrv
    /// packet, its key, the Dallas key ids and the block layouts.
    /// </summary>
    public class LinkRulesTests
    {
        /// <summary>
        /// A channel that keeps what is sent over it.
        /// </summary>
        private class CaptureLink : LinkBase
        {
            /// <summary>
            /// Holds only the latest buffer, because each send replaces it. It stays null until the
            /// first send.
            /// </summary>
            public byte[] Sent;

            public CaptureLink() : base(ModuleTyp.ChannelTcp, "Capture")
            {
            }

            protected override bool OnOpen()
            {
                return true;
            }

            protected override bool OnClose()
            {
                return true;
            }

            protected override bool OnSend(byte[] buffer)
            {
                // Storing the buffer is all the send does, so the test can read back exactly what
                // SendPacket built.
                Sent = buffer;
                return true;
            }
        }

        /// <summary>
        /// Clones the packet so that one good packet can be damaged at several positions in turn.
        /// XOR with 0x40 always changes the byte, for example 0x31 becomes 0x71.
        /// </summary>
        private static byte[] Damage(byte[] packet, int index)
        {
            byte[] damaged = (byte[])packet.Clone();
            damaged[index] ^= 0x40;
            return damaged;
        }

        [Fact]
        public void APacketSendPacketBuildsPassesCheckPacketAndADamagedOneFails()
        {
            CaptureLink link = new CaptureLink();
            link.Open();
            ProtoMsrv proto = new ProtoMsrv();
            proto.Channel = link;
            uint key = 0x1234ABCD;
            byte[] data = { 0, (byte)MsrvCommandCode.MSRV_GUARD_ON, 3 };

            Assert.True(proto.SendPacket(MsrvVersion.Ver_11, MsrvTyp.Req, 120345, 7, key, MsrvSubpacket.Command, data));
            // The sent buffer starts with the ASCII signature. CheckPacket is given the bytes
            // after it.
            Assert.Equal(ProtoMsrv.MSRV_SIGN, Encoding.ASCII.GetString(link.Sent, 0, ProtoMsrv.MSRV_SIGN_LEN));
            byte[] packet = link.Sent.Skip(ProtoMsrv.MSRV_SIGN_LEN).ToArray();
            // Five bytes come on top of the header and the data. With three data bytes the length
            // is MSRV_HLEN + 8.
            Assert.Equal(ProtoMsrv.MSRV_HLEN + 5 + data.Length, packet.Length);

            MsrvPacket parsed = new MsrvPacket();
            Assert.Equal(ProtoError.Ok, proto.CheckPacket(packet, key, ref parsed));
            Assert.Equal(MsrvVersion.Ver_11, parsed.Ver);
            Assert.Equal(MsrvTyp.Req, parsed.Typ);
            Assert.Equal(120345u, parsed.DestId);
            Assert.Equal(7u, parsed.SourceId);
            Assert.Equal(MsrvSubpacket.Command, parsed.Sp);
            Assert.Equal(data, parsed.Data);

            MsrvPacket ignored = new MsrvPacket();
            // Byte 6 lies inside the header, so the header check is the one that fails.
            Assert.Equal(ProtoError.CrcHeader, proto.CheckPacket(Damage(packet, 6), key, ref ignored));
            // Damage past the header leaves the header check passing but breaks the body check.
            Assert.Equal(ProtoError.CrcBody, proto.CheckPacket(Damage(packet, ProtoMsrv.MSRV_HLEN + 3), key, ref ignored));
            // A key one off still passes the header check, so the key only affects the body check.
            Assert.Equal(ProtoError.CrcBody, proto.CheckPacket(packet, key + 1, ref ignored));
            // One byte short is reported as a length error rather than a CRC error.
            Assert.Equal(ProtoError.LenWrong, proto.CheckPacket(packet.Take(packet.Length - 1).ToArray(), key, ref ignored));
        }

        private static byte[] HttpPacket(string body)
        {
            // Content-Length uses the string length, which matches the byte count because the text
            // is ASCII.
            return Encoding.ASCII.GetBytes("POST / HTTP/1.1\r\nContent-Length: " + body.Length + "\r\n\r\n" + body);
        }

        /// <summary>
        /// ProtoHttp.Receive, as the USB channel hands it a panel's packets: one whose fields cannot
        /// be read leaves the buffer, so the next packet is still taken.
        /// </summary>
        [Fact]
        public void AnHttpPacketThatCannotBeReadDoesNotStopTheNext()
        {
            ProtoHttp proto = new ProtoHttp();
            // The same instance receives both packets. If the failed packet stayed buffered ahead
            // of the next one, that next one could not be read.
            Assert.ThrowsAny<Exception>(() => proto.Receive(HttpPacket("name=\"SBIN\" res=\"0\"\r\n")));

            proto.Receive(HttpPacket("name=\"DEVICE\" typ=\"7\" serial=\"1234\" ver=\"1.2\"\r\n"));
            Assert.Equal(1234, proto.DeviceInfo.Serial);
            Assert.Equal("1.2", proto.DeviceInfo.Version);
        }

        [Fact]
        public void EncodeWithAKeyIsUndoneByDecodeWithTheSameKeyOnly()
        {
            byte[] plain = Encoding.ASCII.GetBytes("MSRV packet body");
            uint key = ProtoMsrv.GetKey1();

            // Only the ten bytes from index 4 through 13 are coded. The result is a new array, as
            // the unchanged plain text shows.
            byte[] coded = ProtoMsrv.Encode(plain, 4, 10, key);

            Assert.Equal("MSRV packet body", Encoding.ASCII.GetString(plain));
            Assert.Equal(plain.Take(4), coded.Take(4));
            Assert.Equal(plain.Skip(14), coded.Skip(14));
            Assert.NotEqual(plain.Skip(4).Take(10), coded.Skip(4).Take(10));
            Assert.Equal(plain, ProtoMsrv.Decode(coded, 4, 10, key));
            // Changing a single key bit is enough to stop Decode from restoring the text.
            Assert.NotEqual(plain, ProtoMsrv.Decode(coded, 4, 10, key ^ 0x00010000));
        }

        [Fact]
        public void DallasKeyTextRoundTripsAndItsCrc8IsChecked()
        {
            // CRC8 over the usual nine-digit check string.
            Assert.Equal(0xA1, CRC8.Get(Encoding.ASCII.GetBytes("123456789"), 0, 9));

            // Printed most significant byte first, stored family first
            DallasRomId key = new DallasRomId("A2 00 00 00 01 B8 1C 02");
            // The stored bytes are the printed bytes reversed. The family byte 0x02 comes first
            // and 0xA2, the CRC, comes last.
            Assert.Equal(new byte[] { 0x02, 0x1C, 0xB8, 0x01, 0x00, 0x00, 0x00, 0xA2 }, key.Buffer);
            Assert.Equal(0x02, key.Family);
            Assert.True(key.IsCrcCorrect());
            Assert.Equal("02 1C B8 01 00 00 00 A2", key.Text);
            Assert.Equal("A2 00 00 00 01 B8 1C 02", key.ToString(2));

            // Flipping one bit of a stored byte breaks the CRC.
            key.Buffer[3] ^= 0x01;
            Assert.False(key.IsCrcCorrect());

            // A code typed as digits: family 0x01, digits as nibbles, then the CRC
            byte[] code = DallasRomId.TextToKey("123", 1);
            // Digits are packed two per byte, lowest pair first: "123" gives 0x23 and then 0x01.
            // The eighth byte is the CRC.
            Assert.Equal(new byte[] { 0x01, 0x23, 0x01, 0x00, 0x00, 0x00, 0x00 }, code.Take(7));
            Assert.True(new DallasRomId(code).IsCrcCorrect());
            Assert.Equal("123", DallasRomId.KeyToStr(code, 0, 1));
        }

        [Fact]
        public void DiagBlocksPutTheCodeInFrontAndReadALittleEndianLayoutInOrder()
        {
            MirevelDiagBlockWriteChannel write = new MirevelDiagBlockWriteChannel(3, new byte[] { 0xAA, 0xBB, 0xCC });
            // Layout is code, channel id 3, a little-endian length of 3 as (3, 0), then the data.
            Assert.Equal(new byte[] { (byte)write.Code, 3, 3, 0, 0xAA, 0xBB, 0xCC }, write.ToBuffer());

            MirevelDiagBlockReadChannel read = new MirevelDiagBlockReadChannel(0, 0);
            // Byte 0 holds the code. Only Size bytes are taken, so the trailing 0x33 is ignored.
            read.FromBuffer(new byte[] { 0, 5, 2, 0, 0x11, 0x22, 0x33 });
            Assert.Equal(5, read.IdChannel);
            Assert.Equal(2, read.Size);
            Assert.Equal(new byte[] { 0x11, 0x22 }, read.Data);
            Assert.True(read.IsReadAtLeastOnce);

            // After the code, id 4 and scale 2 come three little-endian 16-bit raws, for example
            // 0x34 0x12 becomes 0x1234. The three floats follow in BitConverter order.
            byte[] accel = new byte[] { 0, 4, 2, 0x34, 0x12, 0xFF, 0x7F, 0x01, 0x80 }
                .Concat(BitConverter.GetBytes(1.5f)).Concat(BitConverter.GetBytes(-0.25f)).Concat(BitConverter.GetBytes(9.75f))
                .ToArray();
            MirevelDiagBlockAccel block = new MirevelDiagBlockAccel();
            block.FromBuffer(accel);
            Assert.Equal(4, block.Id);
            Assert.Equal(2, block.Scale);
            Assert.Equal(0x1234, block.Raw_x);
            Assert.Equal(0x7FFF, block.Raw_y);
            Assert.Equal(0x8001, block.Raw_z);
            Assert.Equal(1.5f, block.X);
            Assert.Equal(-0.25f, block.Y);
            Assert.Equal(9.75f, block.Z);
        }
    }
}
