/*
 * Runs the MirevelDeviceConnect commands against a MirevelDeviceStub panel on a local port and
 * checks their effect on the panel's state. Each test connects with a type and serial that must
 * match the panel, runs one or more commands, and checks both the panel's fields and LastError.
 * Failures are matched against MsrvCommand.GetText or ProtoError text, so the wording the user
 * sees is checked too. xUnit builds a new instance for each test, so each test gets a fresh panel,
 * which Dispose stops.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MirevelDevice;
using SolteRex;
using Xunit;

namespace ValsaNex.Tests
{
    /// <summary>
    /// The device jobs as the windows run them: MirevelDeviceConnect over ChannelTcp to the panel
    /// stand-in on a free port.
    /// </summary>
    public class MirevelDeviceConnectTests : IDisposable
    {
        private const MirevelDeviceTyp Typ = MirevelDeviceTyp.Mirag_A4_02;
        private const uint Serial = 120345;
        private const string LinkPass = "11111";

        private readonly MirevelDeviceStub _panel;
        private readonly ManualResetEvent _interrupt = new ManualResetEvent(false);

        public MirevelDeviceConnectTests()
        {
            // The panel reports version 2.5.b with base 7, which the first test reads back.
            _panel = new MirevelDeviceStub(Typ, Serial, new MirevelDeviceVersion(2, 5, (byte)'b', 7, 0, 0, 0), LinkPass);
            _panel.Start(0);
        }

        public void Dispose()
        {
            _panel.Stop();
        }

        private MirevelDeviceConnect NewConnect(MirevelDeviceTyp typ, uint serial)
        {
            return new MirevelDeviceConnect("127.0.0.1", _panel.Port.ToString(), LinkPass, typ, serial);
        }

        private MirevelDeviceConnect Connect()
        {
            MirevelDeviceConnect device = NewConnect(Typ, Serial);
            // On failure, the assert shows LastError.Message, which carries the reason for the
            // mismatch.
            Assert.True(device.Connect(Typ, Serial, _interrupt), device.LastError.Message);
            return device;
        }

        [Fact]
        public void ConnectChecksTypeAndSerialAndReadVersionReadsThePanel()
        {
            MirevelDeviceConnect device = Connect();

            Assert.True(device.IsConnected);
            Assert.Equal(Serial, device.Version.Serial);
            Assert.Equal(Typ, device.Version.Typ);
            Assert.Equal("2.5.b", device.Version.ToStringCompact(false));
            Assert.Equal(7, device.Version.Base);

            MirevelDeviceVersion version = device.ReadVersion();
            Assert.NotNull(version);
            Assert.Equal(Serial, version.Serial);
            // An argument of 5 gets no version, and the panel's DestAdrWrong result reaches
            // LastError as its text.
            Assert.Null(device.ReadVersion(5));
            Assert.Equal(MsrvCommand.GetText(MsrvCommandResult.DestAdrWrong), device.LastError.Message);

            device.Disconnect();
            Assert.False(device.IsConnected);
        }

        [Fact]
        public void ConnectRefusesAnotherSerialOrType()
        {
            MirevelDeviceConnect device = NewConnect(Typ, Serial + 1);
            Assert.False(device.Connect(Typ, Serial + 1, _interrupt));
            Assert.StartsWith("Серийный номер не совпадает", device.LastError.Message);
            // The refusal message includes the panel's real serial, not the one that was asked
            // for.
            Assert.Contains(Serial.ToString(), device.LastError.Message);
            Assert.False(device.IsConnected);

            device = NewConnect(MirevelDeviceTyp.Mirag_A8_01, Serial);
            Assert.False(device.Connect(MirevelDeviceTyp.Mirag_A8_01, Serial, _interrupt));
            Assert.StartsWith("Тип несовпадает", device.LastError.Message);
        }

        [Fact]
        public void RemoteRestartRestartsThePanel()
        {
            MirevelDeviceConnect device = Connect();

            Assert.True(device.RemoteRestart(), device.LastError.Message);
            Assert.Equal(1, _panel.RestartCount);

            device.Disconnect();
        }

        [Fact]
        public void SetGuardArmsAndDisarmsAPartition()
        {
            MirevelDeviceConnect device = Connect();

            Assert.True(device.SetGuard(2, 1), device.LastError.Message);
            Assert.True(_panel.Guard[2]);
            Assert.True(device.SetGuard(2, 0), device.LastError.Message);
            Assert.False(_panel.Guard[2]);

            // RAZDEL_COUNT used as a partition number is refused with RazdelNotPresent, and the
            // same pattern with RELE_COUNT gives ReleWrongNum below.
            Assert.False(device.SetGuard(MirevelDeviceStub.RAZDEL_COUNT, 1));
            Assert.Equal(MsrvCommand.GetText(MsrvCommandResult.RazdelNotPresent), device.LastError.Message);

            device.Disconnect();
        }

        [Fact]
        public void SetReleSetsAndClearsARelay()
        {
            MirevelDeviceConnect device = Connect();

            Assert.True(device.SetRele(5, true), device.LastError.Message);
            Assert.True(_panel.Rele[5]);
            Assert.True(device.SetRele(5, false), device.LastError.Message);
            Assert.False(_panel.Rele[5]);

            Assert.False(device.SetRele(MirevelDeviceStub.RELE_COUNT, true));
            Assert.Equal(MsrvCommand.GetText(MsrvCommandResult.ReleWrongNum), device.LastError.Message);

            device.Disconnect();
        }

        [Fact]
        public void ConnectSetsThePanelClock()
        {
            // The panel clock is set three days back, so only Connect can bring it within 3 s of
            // the current time.
            _panel.SetClock(DateTime.Now.AddDays(-3));
            MirevelDeviceConnect device = Connect();

            Assert.InRange((_panel.Now - DateTime.Now).TotalSeconds, -3, 3);

            device.Disconnect();
        }

        [Fact]
        public async Task AnAnswerBrokenOffGivesTheTimeOut()
        {
            MirevelDeviceConnect device = Connect();
            ((ProtoMsrv)device.Prot).TimeOut = 1000;
            _panel.BreakOffNextAnswer = true;

            Task<MirevelDeviceVersion> read = Task.Run(() => device.ReadVersion());

            // WhenAny against a 10 s delay turns a hang into a test failure, because Assert.Same
            // requires the read to finish first.
            Assert.Same(read, await Task.WhenAny(read, Task.Delay(10000)));
            Assert.Null(await read);
            Assert.Equal(ProtoError.Timeout.ToText(), device.LastError.Message);

            device.Disconnect();
        }
    }
}
