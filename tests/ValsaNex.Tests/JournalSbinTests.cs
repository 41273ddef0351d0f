/*
 * Tests the event journal and the firmware upload against a MirevelDeviceStub panel, which each
 * test starts on a local port and reaches through MirevelDeviceConnect. Journal reads go through
 * LoadJournal, which builds a Journal inside a ModuleThreadBase via RunThread and blocks until
 * that thread ends, so the returned object is complete when the asserts run. Firmware tests write
 * .sbin files with MakeSbin into a per-test temp folder and decode them with Sbin. They then
 * repeat GetBlock, send, DecodeBlock and NextBlock until NextBlock returns false. xUnit builds a
 * new instance for each test, so every test gets its own panel and folder, and Dispose stops the
 * panel and deletes the folder with its contents.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using MirevelDevice;
using SolteRex;
using Xunit;

namespace ValsaNex.Tests
{
    /// <summary>
    /// The event journal (Journal run in a ModuleThreadBase, as WindowReadJournal runs it) and the
    /// firmware write (Sbin with the loop of window.writesbin), over ChannelTcp to the panel
    /// stand-in.
    /// </summary>
    public class JournalSbinTests : IDisposable
    {
        /// <summary>
        /// Typ and Serial both create the panel and are what Connect must match, so a file made by
        /// MakeSbin for any other type is one this panel refuses.
        /// </summary>
        private const MirevelDeviceTyp Typ = MirevelDeviceTyp.Mirag_A4_02;
        private const uint Serial = 88002;
        private const string LinkPass = "11111";
        /// <summary>
        /// Every Journal built here reads this bank, and the events logged by the commands below
        /// are expected in it.
        /// </summary>
        private const int EventBank = 0;    // Device.xml: "Рабочие записи"

        private readonly MirevelDeviceStub _panel;
        /// <summary>
        /// Created unsignalled, and nothing in this class ever sets it; it is only handed to
        /// Connect.
        /// </summary>
        private readonly ManualResetEvent _interrupt = new ManualResetEvent(false);
        /// <summary>
        /// A Guid makes the folder name unique, so runs in parallel do not share files.
        /// </summary>
        private readonly string _dir;

        public JournalSbinTests()
        {
            _panel = new MirevelDeviceStub(Typ, Serial, null, LinkPass);
            // The panel is started with 0, and the port it actually listens on is read back from
            // _panel.Port when connecting.
            _panel.Start(0);
            _dir = Path.Combine(Path.GetTempPath(), "JournalSbinTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            _panel.Stop();
            // Recursive, because the tests leave .sbin and journal files in the folder.
            Directory.Delete(_dir, true);
        }

        private MirevelDeviceConnect Connect()
        {
            MirevelDeviceConnect device = new MirevelDeviceConnect("127.0.0.1", _panel.Port.ToString(), LinkPass, Typ, Serial);
            // The assert message is LastError.Message, so a failed connect reports the device's
            // own reason.
            Assert.True(device.Connect(Typ, Serial, _interrupt), device.LastError.Message);
            return device;
        }

        /// <summary>
        /// Runs body in a ModuleThreadBase, as WindowReadJournal.ExecuteThread runs, and waits for it.
        /// </summary>
        private static void RunThread(Action<ModuleThreadBase> body)
        {
            var done = new ManualResetEvent(false);
            // Declared before the lambda so the body can capture the variable, which holds the
            // constructed thread by the time StartThread runs it.
            ModuleThreadBase thread = null;
            thread = new ModuleThreadBase("SolteRex.ReadJournal", () =>
            {
                try
                {
                    body(thread);
                }
                finally
                {
                    // Set in finally so that an exception in body still releases the wait below,
                    // which would otherwise wait out its full timeout.
                    done.Set();
                }
            });
            thread.StartThread();
            // Waits at most 20 000 ms, and a timeout fails the test.
            Assert.True(done.WaitOne(20000));
        }

        /// <summary>
        /// WindowReadJournal's read: writer open, bank, load, writer close.
        /// </summary>
        private static Journal LoadJournal(MirevelDeviceConnect device, int maxEvents, string file)
        {
            Journal journal = null;
            bool isOk = false;
            RunThread(thread =>
            {
                journal = new Journal(0, thread, Typ);
                journal.JournalMaxEvents = maxEvents;
                journal.JournalFile = file;
                // Tests that pass an empty file name still expect isOk to be true, so with "" this
                // open has to succeed, because isOk stays false otherwise.
                if (journal.JournalWriterOpen())
                {
                    journal.Device = device;
                    journal.JournalBank = EventBank;
                    isOk = journal.JournalLoad();
                }
                // Runs whether or not the open or the load succeeded.
                journal.JournalWriterClose();
            });
            // journal is only read after RunThread has waited for the thread, and JournalError
            // gives the failure text.
            Assert.True(isOk, journal.JournalError);
            return journal;
        }

        private string MakeSbin(MirevelDeviceTyp typ, byte[] image)
        {
            // Version 2.6.c, which the firmware test later expects to see in the panel's update
            // event.
            var version = new MirevelDeviceVersion(2, 6, (byte)'c', 7, 0, 0, 0);
            version.Typ = typ;
            string path = Path.Combine(_dir, typ + ".sbin");
            File.WriteAllBytes(path, new Sbin().EncodeFile(null, version, image, false, false));
            return path;
        }

        [Fact]
        public void JournalGivesTheEventsThePanelLoggedAndWritesThemToTheFile()
        {
            MirevelDeviceConnect device = Connect();
            // Each of these three commands makes the panel log one event, in this order, which is
            // the order asserted below.
            Assert.True(device.SetGuard(2, 1), device.LastError.Message);
            Assert.True(device.SetRele(5, true), device.LastError.Message);
            Assert.True(device.RemoteRestart(), device.LastError.Message);
            device.Disconnect();
            // After RemoteRestart the old link is dropped and a new one is opened.
            device = Connect();
            string file = Path.Combine(_dir, "journal.txt");
            // Filled beforehand, so the equality check below shows the load replaced the old text
            // rather than appending to it.
            File.WriteAllText(file, "старый журнал");

            Journal journal = LoadJournal(device, 65535, file);

            Assert.Equal(3, journal.List.Count);
            Assert.StartsWith("Взятие под охрану,  (Код соб.=897,Раздел=2,", journal.List[0].Text);
            Assert.StartsWith("Включение выхода, Номер: 5 (Код соб.=259,", journal.List[1].Text);
            Assert.StartsWith("Произведен рестарт устройства, Причина: удаленная перезагрузка (Код соб.=775,", journal.List[2].Text);
            DateTime time = DateTime.ParseExact(journal.List[0].Time, "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            // The panel stamps events with its own clock; the -5 to 30 s window allows for clock
            // drift and the time the test takes.
            Assert.InRange((DateTime.Now - time).TotalSeconds, -5, 30);
            // Each file line is the four-digit counter counted from 1, the time and the text, for
            // example "[0001] <time> - <text>".
            Assert.Equal(
                journal.List.Select((e, i) => string.Format("[{0:D4}] {1} - {2}", i + 1, e.Time, e.Text)),
                File.ReadAllLines(file, Encoding.Default));

            device.Disconnect();
        }

        [Fact]
        public void AFixedPointValueWithTheSignBitIsShownNegative()
        {
            // Read little-endian, 0xB039 has the sign bit 0x8000 set and the remaining 0x3039 =
            // 12345, shown with three decimals as -12.345; likewise 0x81F4 leaves 0x01F4 = 500,
            // shown as -0.500.
            _panel.LogEvent(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_VALUE_LOW, 0, JournalIDDataType.MIRAJ_ID_DATA_TYPE_FIXEDPOINT, new byte[] { 0x39, 0xB0 });
            _panel.LogEvent(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_VALUE_LOW, 0, JournalIDDataType.MIRAJ_ID_DATA_TYPE_FIXEDPOINT, new byte[] { 0xF4, 0x81 });
            MirevelDeviceConnect device = Connect();

            Journal journal = LoadJournal(device, 65535, "");

            Assert.StartsWith("Значение меньше порогового, Данные: -12.345 (", journal.List[0].Text);
            Assert.StartsWith("Значение меньше порогового, Данные: -0.500 (", journal.List[1].Text);
            device.Disconnect();
        }

        [Fact]
        public void ClearingTheJournalLeavesItEmpty()
        {
            MirevelDeviceConnect device = Connect();
            // Logs one event, so the clear has something to remove.
            Assert.True(device.SetGuard(0, 1), device.LastError.Message);
            bool cleared = false;

            RunThread(thread =>
            {
                var journal = new Journal(0, thread, Typ);
                journal.Device = device;
                journal.JournalBank = EventBank;
                // JournalClear runs without JournalWriterOpen; only Device and JournalBank are
                // set.
                cleared = journal.JournalClear();
            });

            Assert.True(cleared);
            Assert.Empty(LoadJournal(device, 65535, "").List);

            device.Disconnect();
        }

        [Fact]
        public void JournalPagesThroughTheBankAndALimitTakesTheNewest()
        {
            MirevelDeviceConnect device = Connect();
            // 30 records of 23 bytes: more than one 512-byte page
            for (int i = 0; i < 30; i++)
            {
                // i % RELE_COUNT cycles the relay numbers, so the expected text for each record
                // can be rebuilt from its index.
                Assert.True(device.SetRele(i % MirevelDeviceStub.RELE_COUNT, true), device.LastError.Message);
            }

            Journal all = LoadJournal(device, 65535, "");
            // With a limit of 10, the newest ten of the 30 records are expected, which are records
            // 21 to 30 of the full read, hence Skip(20).
            Journal last = LoadJournal(device, 10, "");

            Assert.Equal(30, all.List.Count);
            for (int i = 0; i < 30; i++)
            {
                Assert.Equal(string.Format("[{0:D4}] ", i + 1), all.List[i].Counter);
                Assert.StartsWith("Включение выхода, Номер: " + (i % MirevelDeviceStub.RELE_COUNT) + " (", all.List[i].Text);
            }
            Assert.Equal(all.List.Skip(20).Select(e => e.Text), last.List.Select(e => e.Text));
            // The counter starts again at [0001] for the limited read instead of continuing from
            // the record's place in the bank.
            Assert.Equal("[0001] ", last.List[0].Counter);

            device.Disconnect();
        }

        [Fact]
        public void WriteSbinSendsTheImagePacketByPacket()
        {
            var image = new byte[1000];
            new Random(7).NextBytes(image);
            string path = MakeSbin(Typ, image);
            MirevelDeviceConnect device = Connect();

            // The second argument depends on whether Typ is a Siberia model.
            var sbin = new Sbin(0, MirevelDevices.IsSiberia(Typ));
            Assert.True(sbin.DecodeFile(path, 0));
            int packets = 0;
            // window.writesbin ExecuteThread: GetBlock, WriteSbinPacket, DecodeBlock, NextBlock
            for (;;)
            {
                byte[] answer = device.WriteSbinPacket(0, sbin.GetBlock());
                Assert.NotNull(answer);
                // Every answer must decode as BlockOk, so the first refusal fails the test instead
                // of being retried.
                Assert.Equal(SbinResult.BlockOk, sbin.DecodeBlock(answer));
                packets++;
                // The current block has already been acknowledged when NextBlock returns false, so
                // the loop ends without sending again.
                if (!sbin.NextBlock())
                {
                    break;
                }
            }

            // The test expects one leading packet plus eight more for the 1000-byte image.
            Assert.Equal(1 + 8, packets);
            Assert.Equal(image.Length, _panel.FirmwareSize);
            // Size and CRCXmodem over the raw image show the panel put back exactly the bytes that
            // were sent.
            Assert.Equal(CRCXmodem.Get(image), _panel.FirmwareCrc);
            Assert.StartsWith("Обновление ПО, Версия: 2.6.c (Код соб.=1043,", LoadJournal(device, 65535, "").List.Single().Text);

            device.Disconnect();
        }

        [Fact]
        public void XmodemSendsTheWholeFileUpToItsPartialLastPacket()
        {
            var image = new byte[1000];
            new Random(5).NextBytes(image);
            var version = new MirevelDeviceVersion(2, 6, (byte)'c', 7, 0, 0, 0);
            // This type makes the file decode as Xmodem, as the IsXmodem check below confirms.
            version.Typ = MirevelDeviceTyp.SKP_12_01;
            byte[] file = new Sbin().EncodeFile(null, version, image, false, false);
            var sbin = new Sbin();
            Assert.True(sbin.DecodeFile(file, false));
            Assert.True(sbin.IsXmodem);

            var sent = new List<byte>();
            // ProtoXmodem answers each ACK with Ok, the packets taken and the packet size 128
            for (int taken = 1; ; taken++)
            {
                sent.AddRange(sbin.GetBlock());
                // The taken count goes low byte first; for example, taken = 300 is sent as 0x2C,
                // 0x01.
                Assert.Equal(SbinResult.BlockOk, sbin.DecodeBlock(new byte[] { 0, (byte)taken, (byte)(taken >> 8), 128, 0 }));
                if (!sbin.NextBlock())
                {
                    break;
                }
            }

            // The last packet can run past the end of the file, so only the first file.Length
            // bytes sent are compared.
            Assert.Equal(file, sent.Take(file.Length));
            // A one-byte Ok asks for the packet after the highest one taken
            Assert.Equal(SbinResult.BlockOk, sbin.DecodeBlock(new byte[] { (byte)SbinResult.Ok }));
        }

        [Fact]
        public void ARefusalOrAMalformedAnswerStopsThePacket()
        {
            // The file is made for Mirag_A8_01, but the panel is Mirag_A4_02.
            string path = MakeSbin(MirevelDeviceTyp.Mirag_A8_01, new byte[300]);
            MirevelDeviceConnect device = Connect();
            var sbin = new Sbin();
            Assert.True(sbin.DecodeFile(path, 0));

            // Only the first block is sent, and the panel answers it with a refusal.
            SbinResult status = sbin.DecodeBlock(device.WriteSbinPacket(0, sbin.GetBlock()));

            Assert.Equal(SbinResult.DeviceWrong, status);
            Assert.Equal("Тип прибора не совпадает", Sbin.ResultToString(status));
            // A bare Ok, a CrcError with one extra byte and a null answer all decode as
            // WrongFormat for this non-Xmodem file.
            Assert.Equal(SbinResult.WrongFormat, sbin.DecodeBlock(new byte[] { (byte)SbinResult.Ok }));
            Assert.Equal(SbinResult.WrongFormat, sbin.DecodeBlock(new byte[] { (byte)SbinResult.CrcError, 0 }));
            Assert.Equal(SbinResult.WrongFormat, sbin.DecodeBlock(null));

            device.Disconnect();
        }

        [Fact]
        public void DecodeFileRefusesADamagedSbin()
        {
            string path = MakeSbin(Typ, new byte[500]);
            byte[] file = File.ReadAllBytes(path);

            byte[] damaged = (byte[])file.Clone();
            // Flips the lowest bit of one byte 100 bytes into the data after the header.
            damaged[HeaderSbin.LENGTH + 100] ^= 0x01;
            File.WriteAllBytes(path, damaged);
            Assert.False(new Sbin().DecodeFile(path, 0));

            // A file one byte short is refused.
            File.WriteAllBytes(path, file.Take(file.Length - 1).ToArray());
            Assert.False(new Sbin().DecodeFile(path, 0));

            // A file that is only the header is refused.
            File.WriteAllBytes(path, file.Take(HeaderSbin.LENGTH).ToArray());
            Assert.False(new Sbin().DecodeFile(path, 0));

            var missing = new Sbin();
            Assert.False(missing.DecodeFile(Path.Combine(_dir, "none.sbin"), 0));
            // A missing file is reported as ErrOpenFile in LastError.
            Assert.Equal(SbinResult.ErrOpenFile, missing.LastError);
        }
    }
}
