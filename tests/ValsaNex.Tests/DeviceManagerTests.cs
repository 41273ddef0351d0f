using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MirevelDevice;
using SolteRex;
using Xunit;

namespace ValsaNex.Tests
{
    /// <summary>
    /// The program's list of panels: MirevelDeviceModel and the device managers, with the panel
    /// stand-in for the links. Types whose blocks load without WPF.
    /// </summary>
    public class DeviceManagerTests : IDisposable
    {
        private const MirevelDeviceTyp Typ = MirevelDeviceTyp.Mirag_TR_433L;
        private const uint Serial = 433002;

        private readonly MirevelDeviceStub _panel;

        public DeviceManagerTests()
        {
            _panel = new MirevelDeviceStub(Typ, Serial, new MirevelDeviceVersion(3, 1, 0, 0, 0, 0, 0));
            _panel.Start(0);
        }

        public void Dispose()
        {
            _panel.Stop();
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static bool WaitUntil(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(50);
            }
            return condition();
        }

        [Fact]
        public void GetDeviceConnectForATcpPanelConnectsAndReadsItsVersion()
        {
            var model = new MirevelDeviceModel(Typ, Serial);
            model.ConnectTyp = DeviceConnectTyp.Tcp;
            model.TcpAddress = "127.0.0.1";
            model.TcpPort = _panel.Port.ToString();

            MirevelDeviceConnect device = model.GetDeviceConnect(null);
            Assert.NotNull(device);
            Assert.True(device.Connect(model.Typ, model.Serial, new ManualResetEvent(false)), device.LastError.Message);
            Assert.Equal(Serial, device.ReadVersion().Serial);
            Assert.Equal("3.1", device.Version.ToStringCompact(false));

            // The link stays for the next window; another port gives a new one and closes it
            Assert.Same(device, model.GetDeviceConnect(device));
            model.TcpPort = FreePort().ToString();
            MirevelDeviceConnect other = model.GetDeviceConnect(device);
            Assert.NotSame(device, other);
            Assert.False(device.IsConnected);
            Assert.False(other.Connect(model.Typ, model.Serial, new ManualResetEvent(false)));

            model.TcpAddress = "";
            Assert.Null(model.GetDeviceConnect(other));
            Assert.Equal("Не указан адрес или порт TCP", model.GetDeviceConnectNullReason());
        }

        /// <summary>
        /// What MirevelDeviceManagerTcp.RaiseTcpConnect does with a panel that calls in; the
        /// manager itself reports it through Version.Title (a WPF resource) and Callback (the WPF
        /// dispatcher), so it runs only in the program on Windows.
        /// </summary>
        [Fact]
        public void APanelCallingInIsIdentifiedByItsSerialAndKeepsItsLineUntilItHangsUp()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            MirevelDeviceConnect device = null;
            try
            {
                _panel.ConnectTo("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
                device = new MirevelDeviceConnect(listener.AcceptSocket(), "11111", MirevelDeviceTyp.Unknow, 0);

                Assert.True(device.Connect(MirevelDeviceTyp.Unknow, 0, null), device.LastError.Message);
                Assert.Equal(Serial, device.Version.Serial);
                Assert.Equal(Typ, device.Version.Typ);
                device.Disconnect(false);
                Assert.True(device.IsGprsIncoming());

                // A job takes the listed panel over the same line
                Assert.True(device.Connect(Typ, Serial, new ManualResetEvent(false)), device.LastError.Message);
                Assert.Equal(Serial, device.ReadVersion().Serial);
                device.Disconnect(false);

                // The manager's poll drops the panel when its line is closed by the panel
                ChannelTcp channel = (ChannelTcp)device.Channel;
                _panel.Stop();
                Assert.True(WaitUntil(() => channel.IsClosedByRemote));
            }
            finally
            {
                device?.Disconnect(true);
                listener.Stop();
            }
        }

        /// <summary>
        /// The cell providers (ThisAppCellProviders, read when a panel's ISP block is): a folder
        /// of an older version is brought up to date, also with a provider the user added.
        /// </summary>
        [Fact]
        public void AnOlderProvidersFolderWithAnAddedProviderIsBroughtUpToDate()
        {
            string dir = Path.Combine(Path.GetTempPath(), "ValsaNex.Tests." + Guid.NewGuid().ToString("N"));
            string dirName = SLibX.DirName;
            SLibX.DirName = dir;
            try
            {
                // Version 1: the presets without their own-number request
                foreach (CellProvider item in CellProviderTypes.List)
                {
                    ThisAppCellProviders.ProviderConfigSave(new CellProvider(item.Id, item.Name, item.IconFile, item.Ussd, item.Login, item.Pass, item.Apn, ""));
                }
                ThisAppCellProviders.ProviderConfigSave(new CellProvider(10, "Свой", "", "*100#", "own", "own", "own.apn", "*99#"));
                Xmler.SaveSerialize(dir + @"\providers\version.txt", 1u);

                // The folder is read again, as at the program's next start
                typeof(ThisAppCellProviders).TypeInitializer.Invoke(null, null);
                Assert.Equal(10, ThisAppCellProviders.ProvidersColl.Count);
                Assert.Equal("*111*0887#", ThisAppCellProviders.ProvidersColl.Single(p => p.Name == "МТС").UssdSelfNumber);
                Assert.Equal("*99#", ThisAppCellProviders.ProvidersColl.Single(p => p.Name == "Свой").UssdSelfNumber);
                Assert.Equal(CellProviderTypes.CellProvidersVersion, (uint)Xmler.LoadSerialize(dir + @"\providers\version.txt", typeof(uint)));
            }
            finally
            {
                SLibX.DirName = dirName;
                if (Directory.Exists(dir))
                {
                    Directory.Delete(dir, true);
                }
            }
        }

        /// <summary>
        /// MirevelDeviceManager keeps window fields of WPF types and LoadAll completes each model
        /// with WPF calls (MirevelDeviceConfig.CheckBlocksAfterDeserialize), so this runs on
        /// Windows only.
        /// </summary>
        [WpfFact]
        public void ManagerSavesItsPanelsLoadsThemBackDeletesAndSearches()
        {
            string dir = Path.Combine(Path.GetTempPath(), "ValsaNex.Tests." + Guid.NewGuid().ToString("N"));
            string dirName = SLibX.DirName;
            SLibX.DirName = dir;
            try
            {
                var manager = new MirevelDeviceManager();
                MirevelDeviceModel store = manager.Add(Typ, 1002, true, false);
                MirevelDeviceModel office = manager.Add(MirevelDeviceTyp.SKP_12_01, 1001, true, false);
                Assert.Null(manager.Add(Typ, 1002, true, false));

                // Edited as the window does: the panel chosen, then another chosen saves it
                manager.Current = store;
                store.Title = "Склад";
                store.Config.BlockRcd.TryCount = 5;
                manager.Current = office;
                office.Title = "Офис";
                manager.Save();

                var loaded = new MirevelDeviceManager();
                Assert.True(loaded.LoadAll());
                Assert.Equal(new uint[] { 1001, 1002 }, loaded.Models.Select(m => m.Serial).ToArray());
                Assert.Equal("Склад", loaded.Search(1002).Title);
                Assert.Equal(store.Config.BlockRcd.ToBuffer(), loaded.Search(1002).Config.BlockRcd.ToBuffer());
                Assert.Equal(store.Config.Blocks.Select(b => b.Typ), loaded.Search(1002).Config.Blocks.Select(b => b.Typ));
                Assert.Equal("Офис", loaded.Search(1001).Title);
                Assert.Equal(MirevelDeviceTyp.SKP_12_01, loaded.Search(1001).Typ);

                Assert.True(loaded.Delete(1001));
                Assert.Null(loaded.Search(1001));
                Assert.False(loaded.Delete(1001));

                var again = new MirevelDeviceManager();
                again.LoadAll();
                Assert.Equal(new uint[] { 1002 }, again.Models.Select(m => m.Serial).ToArray());
            }
            finally
            {
                SLibX.DirName = dirName;
                if (Directory.Exists(dir))
                {
                    Directory.Delete(dir, true);
                }
            }
        }
    }

    /// <summary>
    /// A fact that needs WPF at run time: skipped where PresentationFramework does not load (Mono).
    /// </summary>
    public sealed class WpfFactAttribute : FactAttribute
    {
        public WpfFactAttribute()
        {
            if (Type.GetType("System.Windows.Window, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35") == null)
            {
                Skip = "Needs WPF (PresentationFramework): runs on Windows only";
            }
        }
    }
}
