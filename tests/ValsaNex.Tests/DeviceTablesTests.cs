/*
 * Tests of the device block tables: each model's blocks must have Base.xml entries whose Size
 * matches the bytes the block writes, a configuration must hold the blocks its device type gets,
 * and block images must survive FromBuffer and the XML round trip. Wrong-length buffers must be
 * ignored, names after an empty one must keep their places, and wrapping a stored integration
 * sensor must not mark it changed. IsWpfPresent and IsTypeLoad together decide which load failures
 * the size check may pass over when WPF is absent. Tests share no state beyond the two static type
 * arrays.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using SolteRex;
using Xunit;
using Xunit.Abstractions;

namespace ValsaNex.Tests
{
    /// <summary>
    /// Base.xml and Device.xml as the configuration blocks use them. Mono has no WPF, so the block
    /// classes that hold WPF types (CommonBlockOutput and DeviceBlockUser keep Visibility fields)
    /// cannot be loaded here: the size check names them when it has to pass them over, and the XML
    /// round trip uses a device type without them.
    /// </summary>
    public class DeviceTablesTests
    {
        // Blocks whose ToBuffer is not padded to Size and whose FromBuffer skips the length check
        // (DeviceBlockBase.ToBuffer/FromBuffer): their length follows the content, Size is the largest.
        static readonly DeviceBlockBaseTyp[] VariableLength = { DeviceBlockBaseTyp.Rs485, DeviceBlockBaseTyp.Outputs2, DeviceBlockBaseTyp.Outputs2Remote };

        /// <summary>
        /// Block types whose classes can fail to load without WPF; a failure is excused only for
        /// these, only when WPF is absent, and only if it is a type load error.
        /// </summary>
        static readonly DeviceBlockBaseTyp[] WpfBlocks = { DeviceBlockBaseTyp.Outputs, DeviceBlockBaseTyp.Outputs2, DeviceBlockBaseTyp.Outputs2Remote, DeviceBlockBaseTyp.Users };

        /// <summary>
        /// Receives the list of block types the size check could not create, so they show in the
        /// test output.
        /// </summary>
        readonly ITestOutputHelper _output;

        public DeviceTablesTests(ITestOutputHelper output)
        {
            _output = output;
        }

        /// <summary>
        /// The assembly-qualified Type.GetType returns null when the type cannot be resolved, so
        /// this is false on a runtime without PresentationCore.
        /// </summary>
        static bool IsWpfPresent
        {
            get { return Type.GetType("System.Windows.Visibility, PresentationCore, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35") != null; }
        }

        /// <summary>
        /// Walks the InnerException chain because Activator.CreateInstance wraps a failing
        /// constructor in a TargetInvocationException, so the type load error can sit one or more
        /// levels down.
        /// </summary>
        static bool IsTypeLoad(Exception e)
        {
            for (; e != null; e = e.InnerException)
            {
                if (e is TypeLoadException)
                {
                    return true;
                }
            }
            return false;
        }

        [Fact]
        public void EveryBlockOfEveryModelHasABaseEntryWhoseSizeIsItsLength()
        {
            // Every fault is collected first so that one assertion reports them all at once.
            var offenders = new List<string>();
            var notLoaded = new HashSet<DeviceBlockBaseTyp>();
            // Longest image seen per variable-length type, over all models; compared with Size
            // once all models are checked.
            var longest = new Dictionary<DeviceBlockBaseTyp, int>();
            Assembly program = typeof(DeviceBlockBase).Assembly;

            foreach (MirevelDeviceModelConst model in MirevelDeviceModelConst.Devices)
            {
                foreach (DeviceBlockBaseTyp typ in model.Base.Childs)
                {
                    // Size comes from the Base.xml table; the entry's presence is checked next,
                    // and a missing entry skips the block.
                    int size = DeviceBlockBaseTable.GetSize(typ);
                    if (!DeviceBlockBaseTable.Items.Any(item => item.Typ == typ))
                    {
                        offenders.Add(model.Typ + "/" + typ + ": no Base.xml entry");
                        continue;
                    }

                    DeviceBlockBase block;
                    try
                    {
                        // The class is found by name, e.g. typ Rcd gives SolteRex.DeviceBlockRcd;
                        // throwOnError makes a missing class throw, and that fails the test unless
                        // the filter below excuses it.
                        block = (DeviceBlockBase)Activator.CreateInstance(program.GetType("SolteRex.DeviceBlock" + typ, true));
                    }
                    catch (Exception e) when (!IsWpfPresent && WpfBlocks.Contains(typ) && IsTypeLoad(e))
                    {
                        // Recorded and skipped: its size stays unchecked on this runtime.
                        notLoaded.Add(typ);
                        continue;
                    }

                    // The device type is set before Factory so the defaults and layout follow this
                    // model.
                    block.SetTypDevice(model.Typ);
                    block.Factory();

                    // Read-only blocks are checked by calling the non-public OnWrite with a zero
                    // buffer of exactly Size bytes; false means that length is refused.
                    if (block.CmdWrite == MsrvCommandCode.Null)
                    {
                        // Read-only (Version, Calibr): OnRead gives nothing, so check the length OnWrite takes.
                        MethodInfo onWrite = typeof(DeviceBlockBase).GetMethod("OnWrite", BindingFlags.Instance | BindingFlags.NonPublic);
                        if (!(bool)onWrite.Invoke(block, new object[] { new byte[size] }))
                        {
                            offenders.Add(model.Typ + "/" + typ + ": OnWrite refuses " + size + " bytes");
                        }
                        continue;
                    }

                    // Each RS-485 device gets a nonzero address before the image is built, so that
                    // image enters the longest-length comparison with that content.
                    if (block is DeviceBlockRs485 rs485)
                    {
                        foreach (DeviceBlockRs485Device device in rs485.Devices)
                        {
                            device.Adr = 1;
                        }
                    }

                    int length = block.ToBuffer().Length;
                    // Variable-length images may be shorter than Size on one model, but never
                    // longer.
                    if (VariableLength.Contains(typ))
                    {
                        longest[typ] = Math.Max(length, longest.ContainsKey(typ) ? longest[typ] : 0);
                        if (length > size)
                        {
                            offenders.Add(model.Typ + "/" + typ + ": " + length + " bytes, Size " + size);
                        }
                    }
                    else if (length != size)
                    {
                        offenders.Add(model.Typ + "/" + typ + ": " + length + " bytes, Size " + size);
                    }
                }
            }

            // The longest image over all models must equal Size: if Size is 100 and the longest
            // seen is 96, this reports "longest 96 bytes, Size 100".
            foreach (KeyValuePair<DeviceBlockBaseTyp, int> item in longest.Where(item => item.Value != DeviceBlockBaseTable.GetSize(item.Key)))
            {
                offenders.Add(item.Key + ": longest " + item.Value + " bytes, Size " + DeviceBlockBaseTable.GetSize(item.Key));
            }

            Assert.Empty(offenders);
            // Reached only if the assertion passed.
            _output.WriteLine("Not loadable without WPF, sizes unchecked: " + string.Join(", ", notLoaded));
        }

        [Fact]
        public void ConfigurationOfADeviceTypeHoldsTheBlocksDeviceXmlGivesIt()
        {
            var ladoga = new MirevelDeviceConfig(MirevelDeviceTyp.Mirag_TR_433L);
            var skp = new MirevelDeviceConfig(MirevelDeviceTyp.SKP_12_01);

            // Order matters: Version, Rcd, Dvn for this type, while SKP_12_01 holds Version alone.
            Assert.Equal(new[] { DeviceBlockBaseTyp.Version, DeviceBlockBaseTyp.Rcd, DeviceBlockBaseTyp.Dvn }, ladoga.Blocks.Select(b => b.Typ).ToArray());
            Assert.All(ladoga.Blocks, b => Assert.Equal(MirevelDeviceTyp.Mirag_TR_433L, b.TypDevice));
            Assert.Equal(MirevelProto.Talralia, ladoga.BlockDvn.Proto);
            Assert.Equal(MsrvCommandCode.MSRV_CMD_READ_RCD, ladoga.BlockRcd.CmdRead);
            Assert.Equal(new[] { DeviceBlockBaseTyp.Version }, skp.Blocks.Select(b => b.Typ).ToArray());
        }

        [Fact]
        public void BlockBytesSurviveFromBufferAndTheConfigurationXml()
        {
            var config = new MirevelDeviceConfig(MirevelDeviceTyp.Mirag_TR_433L);
            config.BlockRcd.TryCount = 5;
            config.BlockRcd.ServiceCode = "4321";
            config.BlockRcd.IdentTime = 1500;
            // These images are the reference for both the FromBuffer copy and the XML round trip.
            byte[] rcd = config.BlockRcd.ToBuffer();
            byte[] dvn = config.BlockDvn.ToBuffer();

            var copy = new DeviceBlockRcd();
            // The copy gets the same device type but no Factory, so every field it ends with comes
            // from the bytes.
            copy.SetTypDevice(MirevelDeviceTyp.Mirag_TR_433L);
            copy.FromBuffer(rcd);
            Assert.Equal(rcd, copy.ToBuffer());
            Assert.Equal("4321", copy.ServiceCode);

            // Xmler.SaveSerialize/LoadSerialize build XmlSerializer(typeof(MirevelDeviceConfig)), which
            // imports every [XmlInclude] of DeviceBlockBase, WPF-typed ones too; without WPF the members
            // holding those types are left out. This device type has none of those blocks, so the XML is
            // the same.
            var overrides = new XmlAttributeOverrides();
            // With WPF present the serializer is built as the program builds it; otherwise the
            // WPF-typed members are ignored, which leaves this type's XML unchanged.
            if (!IsWpfPresent)
            {
                overrides.Add(typeof(DeviceBlockOutputs), "Outputs", new XmlAttributes { XmlIgnore = true });
                overrides.Add(typeof(DeviceBlockOutputs2), "Outputs", new XmlAttributes { XmlIgnore = true });
                overrides.Add(typeof(DeviceBlockOutputs2Remote), "Outputs", new XmlAttributes { XmlIgnore = true });
                overrides.Add(typeof(DeviceBlockUsers), "Users", new XmlAttributes { XmlIgnore = true });
            }
            var serializer = new XmlSerializer(typeof(MirevelDeviceConfig), overrides);
            var stream = new MemoryStream();
            serializer.Serialize(stream, config);
            // Rewinds the stream; Deserialize would otherwise start reading at the end of what was
            // written.
            stream.Position = 0;
            var loaded = (MirevelDeviceConfig)serializer.Deserialize(stream);

            Assert.Equal(MirevelDeviceTyp.Mirag_TR_433L, loaded.Typ);
            Assert.Equal(config.Blocks.Select(b => b.Typ).ToArray(), loaded.Blocks.Select(b => b.Typ).ToArray());
            Assert.Equal(rcd, loaded.BlockRcd.ToBuffer());
            Assert.Equal(dvn, loaded.BlockDvn.ToBuffer());
        }

        [Fact]
        public void ABufferOfAnotherLengthIsIgnored()
        {
            var block = new DeviceBlockRcd();
            block.SetTypDevice(MirevelDeviceTyp.Mirag_TR_433L);
            block.Factory();
            block.TryCount = 7;
            byte[] bytes = block.ToBuffer();
            // Resets TryCount to the default 3, so a change below can only come from a buffer that
            // was accepted.
            block.Factory();

            // One byte too many and one too few: both are ignored, so TryCount stays at 3.
            block.FromBuffer(bytes.Concat(new byte[] { 0 }).ToArray());
            block.FromBuffer(bytes.Take(bytes.Length - 1).ToArray());
            Assert.Equal(3, block.TryCount);

            block.FromBuffer(bytes);
            Assert.Equal(7, block.TryCount);

            // Version passes any length on to OnWrite, which takes only 9 or 64 bytes.
            var version = new DeviceBlockVersion();
            byte[] answer = new byte[64];
            answer[0] = 1;
            answer[4] = (byte)MirevelDeviceTyp.Mirag_A4_02;
            // 63 bytes are refused and Serial stays 0; the 64-byte answer gives Serial 1 from byte
            // 0 and the device type from byte 4.
            version.FromBuffer(answer.Take(63).ToArray());
            Assert.Equal(0u, version.Serial);
            version.FromBuffer(answer);
            Assert.Equal(1u, version.Serial);
            Assert.Equal(MirevelDeviceTyp.Mirag_A4_02, version.DeviceTyp);

            // Telem takes 256 bytes only while it has 8 filters or fewer; its own image is 936.
            var telem = new DeviceBlockTelem();
            // This type's image is over the 256-byte limit, so the 256 zero bytes are ignored and
            // Param0 at index 20 keeps its 7.
            telem.SetTypDevice(MirevelDeviceTyp.Mirag_A4_04);
            telem.Factory();
            telem.TelemLevel[20].Param0 = 7;
            telem.FromBuffer(new byte[256]);
            Assert.Equal(7, telem.TelemLevel[20].Param0);
            // Under Mirag_A4_02 the block's own image round trips, carrying Param0 9 at index 3.
            telem.SetTypDevice(MirevelDeviceTyp.Mirag_A4_02);
            telem.Factory();
            telem.TelemLevel[3].Param0 = 9;
            bytes = telem.ToBuffer();
            telem.Factory();
            telem.FromBuffer(bytes);
            Assert.Equal(9, telem.TelemLevel[3].Param0);
        }

        [Fact]
        public void NamesAfterAnEmptyNameSurviveTheBlockBytes()
        {
            var strings = new DeviceBlockStrings();
            strings.SetTypDevice(MirevelDeviceTyp.Mirag_A4_02);
            strings.Factory();
            strings.Device = "Panel";
            // Users[0] is left empty, so the check below shows that Users[1] and the later Shls
            // are read back at their own indexes and not shifted.
            strings.Users[1] = "User2";
            strings.Shls[75] = "Zone76";
            byte[] bytes = strings.ToBuffer();

            strings.Factory();
            strings.FromBuffer(bytes);
            Assert.Equal("Panel", strings.Device);
            Assert.Equal("", strings.Users[0]);
            Assert.Equal("User2", strings.Users[1]);
            Assert.Equal("Zone76", strings.Shls[75]);
            // The reread block also writes the same bytes it was read from.
            Assert.Equal(bytes, strings.ToBuffer());
        }

        /// <summary>
        /// The integration sensor list (AstraControl.Load) wraps each stored sensor and leaves it
        /// as the configuration holds it.
        /// </summary>
        [Fact]
        public void AListedIntegrationSensorKeepsItsStoredSettings()
        {
            // The types with integration sensors have output blocks (WPF): a type without them,
            // given the integration block
            var model = new MirevelDeviceModel(MirevelDeviceTyp.Mirag_TR_433L, 801);
            DeviceBlockDvn dvn = model.Config.BlockDvn;
            dvn.Astra = new DeviceBlockAstra();
            dvn.Astra.Sensors[1].AdrLog = 9;
            dvn.Astra.Sensors[1].Rpu = 1;
            // Cleared so that any write made by the wrapper would show as IsDirty.
            dvn.IsDirty = false;

            // Index 0 with ASTRA_SENSORS_MIN_DIGIT wraps the stored Sensors[1], as its AdrLog of 9
            // shows.
            var sensor = new AstraShlViewModel(0, AstraControl.ASTRA_SENSORS_MIN_DIGIT, model);
            Assert.Equal(9, sensor.AdrLog);
            Assert.False(dvn.IsDirty);
        }

        /// <summary>
        /// The text that About (WindowHistory.History) shows.
        /// </summary>
        [Fact]
        public void AboutReadsTheHistoryText()
        {
            // Only the start of the resource text is checked: the program name followed by a
            // space.
            Assert.StartsWith("ValsaNex ", ResourcesWpf.ReadText("history.txt"));
        }
    }
}
