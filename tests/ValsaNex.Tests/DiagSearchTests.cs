/*
 * Drives a MirevelDeviceStub panel of type Mirag_A4_02 through MirevelDeviceConnect on a loopback
 * port. The tests cover diagnostic block reads, the temperature-sensor and radio-detector
 * searches, and reading a touched key through a service block and a diagnostic block. Each test
 * sets panel fields before it connects, then checks the decoded blocks against those fields and
 * against values the panel supplies itself. A search takes two calls: the first returns null with
 * "Команда выполняется" in LastError, and the second returns the result. The constructor starts a
 * new panel on a free port and Dispose stops it. Each test closes its own link.
 */
using System;
using System.Threading;
using MirevelDevice;
using SolteRex;
using Xunit;

namespace ValsaNex.Tests
{
    /// <summary>
    /// Diagnostic and service reads and the sensor and key searches, as the monitor (Kernel) and
    /// the search windows make them: MirevelDeviceConnect over ChannelTcp to the panel stand-in.
    /// </summary>
    public class DiagSearchTests : IDisposable
    {
        private const MirevelDeviceTyp Typ = MirevelDeviceTyp.Mirag_A4_02;
        private const uint Serial = 77001;
        private const string LinkPass = "11111";

        private readonly MirevelDeviceStub _panel;
        /// <summary>
        /// Shared by every Connect call and never set, so no connection attempt is interrupted.
        /// </summary>
        private readonly ManualResetEvent _interrupt = new ManualResetEvent(false);

        public DiagSearchTests()
        {
            // No version is passed, so the panel reports whatever version it takes by default.
            _panel = new MirevelDeviceStub(Typ, Serial, null, LinkPass);
            _panel.Start(0);
        }

        public void Dispose()
        {
            _panel.Stop();
        }

        /// <summary>
        /// Builds a new link on each call and asserts that it connected. The caller must disconnect
        /// it.
        /// </summary>
        private MirevelDeviceConnect Connect()
        {
            MirevelDeviceConnect device = new MirevelDeviceConnect("127.0.0.1", _panel.Port.ToString(), LinkPass, Typ, Serial);
            Assert.True(device.Connect(Typ, Serial, _interrupt), device.LastError.Message);
            return device;
        }

        private static void ReadDiag(MirevelDeviceConnect device, MirevelDiagBlockBase block)
        {
            // The ref swap happens only on this parameter. Callers read the results from the block
            // object they passed in, for example diag.BlockTamper.
            Assert.True(device.ReadDiag(0, ref block, -1), block.Typ + ": " + device.LastError.Message);
        }

        [Fact]
        public void MonitorPollDecodesThePanelState()
        {
            // The panel state is set before connecting. Loop 1 is broken, and loop 2 belongs to
            // partition 3, which SetGuard arms below.
            _panel.Shls[1].Zone = DiagShlZone.Break;
            _panel.Shls[1].State = DiagShlState.Break;
            _panel.Shls[2].Razdel = 3;
            _panel.BatteryU = 10.5f;
            // Negative with a fraction, to check that the sign and the hundredths survive
            // decoding.
            _panel.Temperature = -5.25f;
            _panel.IsTamperOpen = true;
            _panel.TempSensors.Add(new MirevelDeviceStub.TempSensor { Rom = new DallasRomId(0x5A00000123456728UL), Value = 21.5f });
            MirevelDeviceConnect device = Connect();
            // Arming partition 3 puts RazdelState[3] at On while RazdelState[2] stays Off. It also
            // makes loop 2, which is in partition 3, report Mode On. Loop 0, not assigned, stays
            // Not_def.
            Assert.True(device.SetGuard(3, 1), device.LastError.Message);
            // Turning on output 1 shows as State 1 at index 1, while index 0 stays 0.
            Assert.True(device.SetRele(1, true), device.LastError.Message);

            // The blocks Kernel.OnExecute reads, in its order
            var diag = new MirevelDeviceDiag(Typ);
            ReadDiag(device, diag.BlockTamper);
            ReadDiag(device, diag.BlockRcd);
            ReadDiag(device, diag.BlockPower);
            ReadDiag(device, diag.BlockShls);
            ReadDiag(device, diag.BlockModem1);
            ReadDiag(device, diag.BlockBalance);
            ReadDiag(device, diag.BlockOutputs);
            ReadDiag(device, diag.BlockTemp);
            ReadDiag(device, diag.BlockExDs18);
            ReadDiag(device, diag.BlockTalralia);

            // The open tamper set above is reported as Fault.
            Assert.Equal(DiagTamperState.Fault, diag.BlockTamper.State);
            Assert.Equal(DiagModeRcd.On, diag.BlockRcd.Mode);
            Assert.Equal((byte)DiagModeRcd.On, diag.BlockRcd.RazdelState[3]);
            Assert.Equal((byte)DiagModeRcd.Off, diag.BlockRcd.RazdelState[2]);

            Assert.Equal(DiagPowerZone.Norm, diag.BlockPower.Bp.Zone);
            // The test never sets 13.2 V or the 9.5 V loop voltage checked below; the panel
            // supplies both itself.
            Assert.Equal(13.2f, diag.BlockPower.Bp.U);
            // BatteryU of 10.5 V, set above, falls in the Discharge zone.
            Assert.Equal(DiagPowerZone.Discharge, diag.BlockPower.Akb.Zone);
            Assert.Equal(10.5f, diag.BlockPower.Akb.U);

            Assert.Equal(MirevelDeviceModelConst.GetShlsCount(Typ), diag.BlockShls.Count);
            Assert.Equal(DiagShlZone.Norm, diag.BlockShls.Shls[0].Zone);
            Assert.Equal(DiagShlMode.Not_def, diag.BlockShls.Shls[0].Mode);
            Assert.Equal(9.5f, diag.BlockShls.Shls[0].U);
            Assert.Equal(DiagShlZone.Break, diag.BlockShls.Shls[1].Zone);
            Assert.Equal(DiagShlState.Break, diag.BlockShls.Shls[1].State);
            Assert.Equal(DiagShlMode.On, diag.BlockShls.Shls[2].Mode);

            Assert.Equal(DiagModemState.Ready, diag.BlockModem1.State);
            Assert.Equal(21, diag.BlockModem1.Csq);
            Assert.Equal("Stand-in modem", diag.BlockModem1.ModemVersion);

            Assert.Equal(MirevelDeviceModelConst.GetOutputsCount(Typ), diag.BlockOutputs.Count);
            Assert.Equal(0, diag.BlockOutputs.Outputs[0].State);
            Assert.Equal(1, diag.BlockOutputs.Outputs[1].State);

            Assert.Equal(1, diag.BlockTemp.Present);
            Assert.Equal(-5.25f, diag.BlockTemp.Value);
            // The one sensor added sits at index 0 as present, and index 1 reads as absent.
            Assert.Equal(0x5A00000123456728UL, diag.BlockExDs18.Items[0].Rom.Value64);
            Assert.Equal(21.5f, diag.BlockExDs18.Items[0].Tmp);
            Assert.Equal(1, diag.BlockExDs18.Items[0].Present);
            Assert.Equal(0, diag.BlockExDs18.Items[1].Present);
            // No radio detectors were added, so the radio block is empty.
            Assert.Equal(0, diag.BlockTalralia.Count);

            device.Disconnect();
        }

        [Fact]
        public void SearchTemperatureSensorsGivesThePanelSensorsOnceTheSearchHasRun()
        {
            _panel.TempSensors.Add(new MirevelDeviceStub.TempSensor { Rom = new DallasRomId(0x5A00000123456728UL) });
            _panel.TempSensors.Add(new MirevelDeviceStub.TempSensor { Rom = new DallasRomId(0x3100000ABCDEF028UL) });
            MirevelDeviceConnect device = Connect();

            // WindowSearchDallas polls while the answer is "Команда выполняется"
            Assert.Null(device.SearchTemperatureSensors());
            Assert.Equal("Команда выполняется", device.LastError.Message);
            DallasRomId[] ids = device.SearchTemperatureSensors();

            Assert.NotNull(ids);
            // The result always has DS18_COUNT entries. Sensors come in the order they were added,
            // and unused slots are 0.
            Assert.Equal(MirevelDeviceStub.DS18_COUNT, ids.Length);
            Assert.Equal(0x5A00000123456728UL, ids[0].Value64);
            Assert.Equal(0x3100000ABCDEF028UL, ids[1].Value64);
            Assert.Equal(0UL, ids[2].Value64);

            device.Disconnect();
        }

        [Fact]
        public void SearchTalraliaSensorBindsADetectorToTheAddressesAsked()
        {
            _panel.RadioSensors.Add(new MirevelDeviceStub.RadioSensor { Clver = 49, Info = 48, Secret = 0x1234, Sign = 0xBEEF });
            MirevelDeviceConnect device = Connect();

            // Window.SearchTalralia starts the search, then polls it while it runs
            Assert.Null(device.SearchTalraliaSensor(0, 5, 7, 300, true));
            Assert.Equal("Команда выполняется", device.LastError.Message);
            DeviceBlockTalraliaSensor found = device.SearchTalraliaSensor(0, 5, 7, 300, false);

            Assert.NotNull(found);
            Assert.Equal(5, found.AdrPhy);
            Assert.Equal(7, found.AdrLog);
            Assert.Equal(300, found.TimeLinkSens);
            // Secret and Sign come from the detector found, not from the request. Class 49 with
            // info 48 makes it a KTS detector.
            Assert.Equal(0x1234, found.Secret);
            Assert.Equal(0xBEEF, found.Sign);
            Assert.True(found.IsKts);

            // Bound, it shows in the monitor's radio block
            var radio = new MirevelDeviceDiag(Typ).BlockTalralia;
            ReadDiag(device, radio);
            Assert.Equal(1, radio.Count);
            Assert.Equal(5, radio.Devs[0].AdrPhy);
            Assert.Equal(7, radio.Devs[0].AdrLog);
            // The signal level of -60 is supplied by the panel, not set by this test.
            Assert.Equal(-60, radio.Devs[0].Rssi);

            device.Disconnect();
        }

        [Fact]
        public void ATouchedKeyIsReadOnceThroughTheServiceOrTheDiagnosticBlock()
        {
            var key = new DallasRomId(0xC6000012345678E1UL);
            MirevelDeviceConnect device = Connect();

            // WindowSearchTm (through Sti): eight 0xFF while no key has touched the reader
            var getTm2 = new MirevelServiceBlockGetTm2();
            MirevelServiceBlockBase service = getTm2;
            Assert.True(device.ReadService(0, ref service, 15000), device.LastError.Message);
            Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF }, getTm2.Key.Buffer);

            // After the touch, a new GetTm2 block reads the key value. Using a new object keeps
            // the earlier 0xFF bytes from carrying over.
            _panel.TouchKey(key);
            getTm2 = new MirevelServiceBlockGetTm2();
            service = getTm2;
            Assert.True(device.ReadService(0, ref service, 15000), device.LastError.Message);
            Assert.Equal(key.Value64, getTm2.Key.Value64);

            // WindowSearchTm (panel itself): the Touch block flags the key as new once
            _panel.TouchKey(key);
            var touch = new MirevelDeviceDiag(Typ).BlockTouch;
            ReadDiag(device, touch);
            Assert.Equal(1, touch.IsNewKey);
            Assert.Equal(key.Value64, touch.Key.Value64);
            // The first read cleared the new-key flag, so a second read gives 0 with the same key.
            ReadDiag(device, touch);
            Assert.Equal(0, touch.IsNewKey);

            // A service the panel lacks: the result code after the repeated service code
            service = new MirevelServiceBlockStartTm();
            // StartTm is not a service this panel has, so the read fails with the
            // UnknowDiagOperation text.
            Assert.False(device.ReadService(0, ref service, 15000));
            Assert.Equal(MsrvCommand.GetText(MsrvCommandResult.UnknowDiagOperation), device.LastError.Message);

            device.Disconnect();
        }
    }
}
