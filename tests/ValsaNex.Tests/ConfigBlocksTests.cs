/*
 * Runs configuration-block round trips between a MirevelDeviceConnect link and a MirevelDeviceStub
 * panel on a loopback port. The constructor starts a new panel for each test and connects to it.
 * Dispose closes the link before it stops the panel. Blocks are sent whole (part -1) or one part
 * index at a time, and the test compares the ToBuffer bytes of what was sent with what the panel
 * holds or returns. The last test checks two refusals. A part sequence that switches to another
 * block object is refused, and so is a block this type does not have.
 */
using System;
using System.Linq;
using System.Threading;
using MirevelDevice;
using SolteRex;
using Xunit;

namespace ValsaNex.Tests
{
    /// <summary>
    /// A panel's configuration blocks written and read as WindowWriteReadBase does it, through
    /// MirevelDeviceConnect to the panel stand-in. The type has blocks that load without WPF.
    /// </summary>
    public class ConfigBlocksTests : IDisposable
    {
        private const MirevelDeviceTyp Typ = MirevelDeviceTyp.Mirag_TR_433L;
        private const uint Serial = 433001;
        /// <summary>
        /// The same password goes to the panel and to the link, so Connect can succeed.
        /// </summary>
        private const string LinkPass = "11111";

        private readonly MirevelDeviceStub _panel;
        private readonly MirevelDeviceConnect _device;

        public ConfigBlocksTests()
        {
            _panel = new MirevelDeviceStub(Typ, Serial, new MirevelDeviceVersion(3, 1, 0, 0, 0, 0, 0), LinkPass);
            // With port 0 the panel takes a free port. The link is therefore built only after
            // Start, when _panel.Port holds the real number.
            _panel.Start(0);
            _device = new MirevelDeviceConnect("127.0.0.1", _panel.Port.ToString(), LinkPass, Typ, Serial);
            Assert.True(_device.Connect(Typ, Serial, new ManualResetEvent(false)), _device.LastError.Message);
        }

        public void Dispose()
        {
            _device.Disconnect();
            _panel.Stop();
        }

        /// <summary>
        /// UpdateMainVersion: the Version block read whole, its type checked, its version set
        /// in every block.
        /// </summary>
        private void ReadVersionBlock(MirevelDeviceConfig config)
        {
            // ReadConfig takes the block by ref, and a property cannot be passed that way. The
            // result is therefore read from this local, not from config.BlockVersion.
            DeviceBlockBase block = config.BlockVersion;
            // The first argument is 0 in every call here. A part of -1 asks for the whole block.
            Assert.True(_device.ReadConfig(0, ref block, -1), _device.LastError.Message);
            DeviceBlockVersion version = (DeviceBlockVersion)block;
            Assert.Equal(Typ, version.DeviceTyp);
            foreach (DeviceBlockBase item in config.Blocks)
            {
                // Every block gets the panel's version before any other block is sent.
                // IsSupportedByFirmware in the filters below depends on it. With the panel made as
                // 3.1, VerHi becomes 3.
                item.SetVerDevice(version.Hi, version.Lo, version.Lit, version.HwRev, version.SwRev, version.ProcRev);
            }
        }

        private static DeviceBlockDvn ChangedDvn()
        {
            // Starts from factory values and changes TimeOut and two sensors, the middle one and
            // the last. A read that starts from factory values can then only match if the panel's
            // data arrived.
            var dvn = new DeviceBlockDvn();
            dvn.SetTypDevice(Typ);
            dvn.Factory();
            dvn.TimeOut = 777;
            DeviceBlockTalraliaSensor[] sensors = dvn.Talralia.Sensors;
            sensors[sensors.Length / 2].AdrPhy = 0x5A;
            sensors[sensors.Length - 1].Secret = 0x1234;
            return dvn;
        }

        [Fact]
        public void WriteThenReadCarriesTheConfigurationToThePanelAndBack()
        {
            var written = new MirevelDeviceConfig(Typ);
            written.BlockRcd.TryCount = 5;
            written.BlockRcd.ServiceCode = "4321";
            written.BlockDvn.TimeOut = 555;

            ReadVersionBlock(written);
            Assert.Equal(3, written.BlockRcd.VerHi);
            // Only blocks with a write command that the firmware supports are sent. After each
            // write, the panel's stored copy must equal the block's bytes.
            foreach (DeviceBlockBase block in written.Blocks.Where(b => b.CmdWrite != MsrvCommandCode.Null && b.IsSupportedByFirmware))
            {
                Assert.True(_device.WriteConfig(0, block, -1), block.Typ + ": " + _device.LastError.Message);
                Assert.Equal(block.ToBuffer(), _panel.GetBlock(block.Typ));
            }

            // A new config object, so the values checked below can only come from the panel.
            var read = new MirevelDeviceConfig(Typ);
            ReadVersionBlock(read);
            foreach (DeviceBlockBase item in read.Blocks.Where(b => b.CmdRead != MsrvCommandCode.Null && b.IsSupportedByFirmware))
            {
                DeviceBlockBase block = item;
                Assert.True(_device.ReadConfig(0, ref block, -1), block.Typ + ": " + _device.LastError.Message);
            }

            // Both the raw bytes and the decoded fields are compared, so a mismatch in decoding
            // shows as well as one in transfer.
            Assert.Equal(written.BlockRcd.ToBuffer(), read.BlockRcd.ToBuffer());
            Assert.Equal("4321", read.BlockRcd.ServiceCode);
            Assert.Equal(written.BlockDvn.ToBuffer(), read.BlockDvn.ToBuffer());
            Assert.Equal(555, read.BlockDvn.TimeOut);
        }

        [Fact]
        public void ABlockReadInPartsIsDecodedAtItsLastPartAndEqualsTheBlockWritten()
        {
            DeviceBlockDvn written = ChangedDvn();
            int parts = written.GetPartialParts();
            // The loops below depend on this block splitting into 5 parts for this type.
            Assert.Equal(5, parts);

            Assert.True(_device.WriteConfig(0, written, -1), _device.LastError.Message);

            DeviceBlockBase read = new DeviceBlockDvn();
            read.SetTypDevice(Typ);
            read.Factory();
            // A snapshot of the factory bytes. The loop checks it against the block before each
            // part is read.
            byte[] factory = read.ToBuffer();
            for (int part = 0; part < parts; part++)
            {
                // The block stays at factory values until its last part arrives. When part 4 is
                // about to be read, parts 0 to 3 are in and the bytes are still the factory ones.
                Assert.Equal(factory, read.ToBuffer());
                Assert.True(_device.ReadConfig(0, ref read, part), "part " + part + ": " + _device.LastError.Message);
            }

            // Only after part 4 is the whole block decoded, so it matches the written one.
            Assert.Equal(written.ToBuffer(), read.ToBuffer());
            Assert.Equal(777, ((DeviceBlockDvn)read).TimeOut);
        }

        [Fact]
        public void ABlockWrittenInPartsIsReadBackWhole()
        {
            DeviceBlockDvn written = ChangedDvn();
            for (int part = 0; part < written.GetPartialParts(); part++)
            {
                Assert.True(_device.WriteConfig(0, written, part), "part " + part + ": " + _device.LastError.Message);
            }
            // PartialBlock goes back to -1, the value the whole-block calls use, before the buffer
            // comparison below.
            written.PartialBlock = -1;

            DeviceBlockBase read = new DeviceBlockDvn();
            read.SetTypDevice(Typ);
            read.Factory();
            Assert.True(_device.ReadConfig(0, ref read, -1), _device.LastError.Message);
            Assert.Equal(written.ToBuffer(), read.ToBuffer());
        }

        [Fact]
        public void APartOfAnotherBlockOrABlockThePanelHasNotIsRefused()
        {
            DeviceBlockBase dvn = ChangedDvn();
            // Reading part 0 of this object starts a partial read on the panel.
            Assert.True(_device.ReadConfig(0, ref dvn, 0), _device.LastError.Message);

            DeviceBlockBase other = ChangedDvn();
            // Part 1 from a different block object does not continue that sequence, so it is
            // refused with the sequence error text.
            Assert.False(_device.ReadConfig(0, ref other, 1));
            Assert.Equal("Ошибка последовательности кусочного чтения блока конфигурации", _device.LastError.Message);

            Assert.True(_device.WriteConfig(0, dvn, 0), _device.LastError.Message);
            // Writes keep the same rule: part 0 of one object, then part 1 of another, is refused.
            Assert.False(_device.WriteConfig(0, other, 1));
            Assert.Equal("Ошибка последовательности кусочной записи блока конфигурации", _device.LastError.Message);

            // Keys are not a block of this type (Device.xml): the panel does not know the command
            DeviceBlockBase keys = new DeviceBlockKeys();
            keys.SetTypDevice(Typ);
            // The panel has no command for this block, so the result text is the one for
            // CmdUnknow.
            Assert.False(_device.ReadConfig(0, ref keys, -1));
            Assert.Equal(MsrvCommand.GetText(MsrvCommandResult.CmdUnknow), _device.LastError.Message);
        }
    }
}
