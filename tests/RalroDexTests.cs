/*
 * Tests the RalroDex Device and its tree of typed feature nodes. Board 0 is opened before each
 * test and closed after it. Node<T> looks up and casts a node, and Fails checks an
 * ApplicationException message. The tests cover the ways a board can be opened, lookup and node
 * metadata, typed values and their string forms, commands, registers, categories, enumeration
 * entries, and refused writes and boards.
 */
using System;
using NUnit.Framework;
using RalroDex;

namespace Tests
{
    public class RalroDexTests
    {
        private Device device;

        [SetUp]
        public void OpenBoard0()
        {
            device = new Device();
            device.Open(0);
        }

        [TearDown]
        public void CloseBoard()
        {
            device.Close();
        }

        /// <summary>
        /// Casts whatever GetNode returns for the name to the requested node type, so asking for
        /// the wrong type throws InvalidCastException.
        /// </summary>
        private T Node<T>(string name) where T : BaseNode
        {
            return (T)device.GetNode(name);
        }

        /// <summary>
        /// Assert.Throws passes only on exactly ApplicationException, not a derived type. The
        /// reason is matched as a substring of the message, such as "range".
        /// </summary>
        private static void Fails(TestDelegate code, string reason)
        {
            StringAssert.Contains(reason, Assert.Throws<ApplicationException>(code).Message);
        }

        [Test]
        public void LibraryIsGood()
        {
            Assert.IsTrue(Library.IsGood);
        }

        [Test]
        public void OpensBoardsEachWay()
        {
            // Two boards exist. Board 1 opened as switch 1, connector 0 reports the same pair
            // through GetBoardSWConnector, and the starting value 9 proves that the call overwrote
            // it.
            Assert.AreEqual(2, Device.BoardCount);
            device.Close();
            Assert.IsFalse(device.IsOpen);
            device.OpenSWConnector(1, 0);
            uint swtch = 9, connector = 9;
            device.GetBoardSWConnector(ref swtch, ref connector);
            Assert.AreEqual(new[] { 1u, 1u, 0u, 1u, 0u },
                new[] { device.BoardNumber, device.BoardSwitch, device.BoardConnector, swtch, connector });
            device.Close();
            using (ManagedSequence sequence = new ManagedSequence(0))
            {
                // Opens board 0 with a handle taken from a ManagedSequence. The assertions below
                // show the device still open after that sequence is disposed.
                device.Open(0, sequence.GetBoardHandle());
            }
            Assert.IsTrue(device.IsOpen);
            Assert.AreEqual(0, device.BoardNumber);
        }

        [Test]
        public void FindsNodesTyped()
        {
            Assert.Contains("ExposureTime", device.NodeNames);
            Assert.IsTrue(device.NodeExists("ExposureTime"));
            Assert.IsInstanceOf<FloatNode>(device.GetNode("ExposureTime"));
        }

        [Test]
        public void NodeTellsWhatItIs()
        {
            BaseNode width = device.GetNode("Width");
            Assert.AreEqual("Width", width.Name);
            // Has.All.Not.Empty requires each of the three strings to be non-empty.
            Assert.That(new[] { width.DisplayName, width.ToolTip, width.Description }, Has.All.Not.Empty);
            Assert.AreEqual(NodeType.Integer, width.Type);
            Assert.AreEqual(Access.RW, width.Access);
            Assert.IsTrue(width.IsReadable && width.IsWritable);
            BaseNode vendor = device.GetNode("DeviceVendorName");
            Assert.IsTrue(vendor.IsReadable && !vendor.IsWritable);
            // The flag set on one object shows up on a fresh lookup, so it belongs to the
            // underlying node. Nodes from separate lookups are equal and hash alike.
            width.IgnoreCache = true;
            Assert.IsTrue(device.GetNode("Width").IgnoreCache);
            width.IgnoreCache = false;
            Assert.AreEqual(width, device.GetNode("Width"));
            Assert.AreEqual(width.GetHashCode(), device.GetNode("Width").GetHashCode());
            Assert.AreNotEqual(width, vendor);
            // A node also converts to a truth value that matches IsValid. After the device closes,
            // both are false for nodes fetched earlier.
            Assert.IsTrue(width.IsValid && width && !!width);
            device.Close();
            Assert.IsFalse(width.IsValid || width);
        }

        [Test]
        public void ValuesReadBackAsSet()
        {
            IntegerNode width = Node<IntegerNode>("Width");
            width.Value = 320;
            Assert.AreEqual(320, width.Value);
            // Width ranges from 16 to 640 in steps of 16, so 320 is accepted. Exposure below
            // ranges from 10 to 100000 in steps of 0.5.
            Assert.AreEqual(new long[] { 16, 640, 16 }, new[] { width.Minimum, width.Maximum, width.Increment });
            FloatNode exposure = Node<FloatNode>("ExposureTime");
            exposure.Value = 20.5;
            Assert.AreEqual(new[] { 20.5, 10, 100000, 0.5 },
                new[] { exposure.Value, exposure.Minimum, exposure.Maximum, exposure.Increment });
            BooleanNode reverse = Node<BooleanNode>("ReverseX");
            reverse.Value = true;
            Assert.IsTrue(reverse.Value);
            StringNode id = Node<StringNode>("DeviceUserID");
            id.Value = "left";
            Assert.AreEqual("left", id.Value);
            Assert.AreEqual(16, id.MaxLength);
            // StringValue parses on write and formats on read for each node type, giving "160",
            // "12.5", "false" and "right".
            width.StringValue = "160";
            exposure.StringValue = "12.5";
            reverse.StringValue = "false";
            id.StringValue = "right";
            Assert.AreEqual(new[] { "160", "12.5", "false", "right" },
                new[] { width.StringValue, exposure.StringValue, reverse.StringValue, id.StringValue });
        }

        [Test]
        public void UserSetLoadPutsDefaultsBack()
        {
            Node<IntegerNode>("Width").Value = 320;
            // Running the command puts Width back from 320 to 640.
            Node<CommandNode>("UserSetLoad").Execute();
            Assert.AreEqual(640, Node<IntegerNode>("Width").Value);
        }

        [Test]
        public void RegisterKeepsItsData()
        {
            RegisterNode lut = Node<RegisterNode>("LUTValueAll");
            Assert.AreEqual(0x8000, lut.Address);
            // The buffer is sized from Length, and byte 15 is made nonzero so the round trip
            // compares real content.
            byte[] data = new byte[lut.Length];
            data[15] = 7;
            lut.SetData(data);
            Assert.AreEqual(data, lut.GetData());
        }

        [Test]
        public void RootGivesTypedFeatures()
        {
            CategoryNode root = Node<CategoryNode>("Root");
            // GetFeatures returns FeatureCount nodes in the same order as FeatureNames, so the
            // index of a name picks out its node.
            BaseNode[] features = root.GetFeatures();
            Assert.AreEqual(root.FeatureCount, features.Length);
            Assert.AreEqual(root.FeatureNames, Array.ConvertAll(features, feature => feature.Name));
            Assert.IsInstanceOf<EnumerationNode>(features[Array.IndexOf(root.FeatureNames, "PixelFormat")]);
        }

        [Test]
        public void EnumerationSelectsEntries()
        {
            EnumerationNode format = Node<EnumerationNode>("PixelFormat");
            // An entry can be chosen by symbolic, by full name or by value. "Mono12" gives
            // 0x01100005, the name "EnumEntry_PixelFormat_Mono10" gives the string "Mono10", and
            // 0x01080001 gives Mono8.
            format.EntrySymbolic = "Mono12";
            Assert.AreEqual(0x01100005, format.EntryValue);
            format.EntryName = "EnumEntry_PixelFormat_Mono10";
            Assert.AreEqual("Mono10", format.StringValue);
            format.EntryValue = 0x01080001;
            Assert.AreEqual("EnumEntry_PixelFormat_Mono8", format.EntryName);
            Assert.AreEqual("Mono8", format.EntrySymbolic);
            Assert.AreEqual(3, format.EntryCount);
            // The entries line up with the EntryValues, EntryNames and EntrySymbolics arrays, and
            // GetEntry returns the selected one.
            EnumEntryNode[] entries = format.GetEntries();
            Assert.AreEqual(format.EntryValues, Array.ConvertAll(entries, entry => entry.Value));
            Assert.AreEqual(format.EntryNames, Array.ConvertAll(entries, entry => entry.Name));
            Assert.AreEqual(format.EntrySymbolics, Array.ConvertAll(entries, entry => entry.Symbolic));
            Assert.AreEqual(format.EntryValue, format.GetEntry().Value);
        }

        [Test]
        public void PortHasTheBaseMembers()
        {
            // Port nodes answer the same base members as any other node.
            PortNode port = Node<PortNode>("Device");
            Assert.AreEqual(NodeType.Port, port.Type);
            Assert.AreEqual(Access.RW, port.Access);
        }

        [Test]
        public void UnknownNameGivesNull()
        {
            // An unknown name yields null rather than an exception.
            Assert.IsNull(device.GetNode("Gain"));
            Assert.IsFalse(device.NodeExists("Gain"));
        }

        [Test]
        public void RefusesBadWrites()
        {
            IntegerNode width = Node<IntegerNode>("Width");
            // 656 is above the maximum of 640. 100 lies in range but is not on the 16-step grid
            // (100 - 16 = 84). The vendor name is read-only.
            Fails(() => width.Value = 656, "range");
            Fails(() => width.Value = 100, "increment");
            Fails(() => Node<StringNode>("DeviceVendorName").Value = "Other", "not writable");
        }

        [Test]
        public void RefusesBadBoards()
        {
            device.Close();
            // Only boards 0 and 1 exist. A handle obtained for board 0 is refused when opening
            // board 1.
            Fails(() => device.Open(2), "does not exist");
            using (ManagedSequence sequence = new ManagedSequence(0))
            {
                IntPtr handle = sequence.GetBoardHandle();
                Fails(() => device.Open(1, handle), "handle");
            }
        }
    }
}
