// Stand-in for the SDK's camera-feature part (see README.md): each board's camera has a
// node map that lives in memory while the process runs; devices open boards and hand out nodes.
using System;
using System.Globalization;
using RalroDex;

namespace RalroDex
{
	/// <summary>A native device; its state is a DeviceState.</summary>
	public struct Device
	{
	}

	/// <summary>A native node; its state is a NodeState.</summary>
	public struct BaseNode
	{
	}

	/// <summary>The node types, numbered as the interop layer's node type enum.</summary>
	internal enum NodeKind
	{
		Unknown = 0,
		Integer = 3,
		Boolean = 4,
		Command = 5,
		Float = 6,
		String = 7,
		Register = 8,
		Category = 9,
		Enumeration = 10,
		EnumEntry = 11,
		Port = 12
	}

	/// <summary>The access modes, numbered as the interop layer's access enum.</summary>
	internal enum NodeAccess
	{
		RO = 3,
		WO = 4,
		RW = 5
	}

	/// <summary>What a node function needs of the node besides being set and of the right type.</summary>
	internal enum Use
	{
		/// <summary>Nothing more: the name, texts, type and access stay known after Close.</summary>
		Describe,
		/// <summary>Its device still open on its board.</summary>
		Look,
		/// <summary>Open, and readable.</summary>
		Read,
		/// <summary>Open, and writable.</summary>
		Write
	}

	/// <summary>A device: the board it has open, or null while closed.</summary>
	internal sealed unsafe class DeviceState
	{
		internal Board Board;

		internal static int Open(Device* device, Board board)
		{
			DeviceState state = Native.State<DeviceState>(device);
			if (state == null)
			{
				return Module1.ErrNotOpen;
			}
			if (board == null)
			{
				return Module1.ErrNoBoard;
			}
			state.Board = board;
			return 0;
		}

		/// <summary>The board of an open device, or ErrNotOpen.</summary>
		internal static int Get(Device* device, out Board board)
		{
			DeviceState state = Native.State<DeviceState>(device);
			board = state == null ? null : state.Board;
			return board == null ? Module1.ErrNotOpen : 0;
		}
	}

	/// <summary>
	/// A native node: a node of the map of the board that its device had open when it was got.
	/// Copies share it, as it never changes.
	/// </summary>
	internal sealed unsafe class NodeState
	{
		private readonly DeviceState m_device;
		private readonly Board m_board;
		private readonly MapNode m_node;

		private NodeState(DeviceState device, Board board, MapNode node)
		{
			m_device = device;
			m_board = board;
			m_node = node;
		}

		internal static BaseNode* New(Device* device, Board board, MapNode node)
		{
			return Native.New<BaseNode>(new NodeState(Native.State<DeviceState>(device), board, node));
		}

		/// <summary>A native node for another node of the same map, from the same device.</summary>
		internal static BaseNode* Sibling(BaseNode* node, MapNode other)
		{
			NodeState state = Native.State<NodeState>(node);
			return Native.New<BaseNode>(new NodeState(state.m_device, state.m_board, other));
		}

		internal static MapNode Of(BaseNode* node)
		{
			NodeState state = Native.State<NodeState>(node);
			return state == null ? null : state.m_node;
		}

		internal static bool IsOpen(BaseNode* node)
		{
			NodeState state = Native.State<NodeState>(node);
			return state != null && state.m_device.Board == state.m_board;
		}

		/// <summary>The map node behind a native node, if it is a T and allows the use; else the code.</summary>
		internal static int Find<T>(BaseNode* node, Use use, out T mapNode) where T : MapNode
		{
			MapNode found = Of(node);
			mapNode = found as T;
			if (found == null)
			{
				return Module1.ErrNoNode;
			}
			if (mapNode == null)
			{
				return Module1.ErrNodeType;
			}
			if (use != Use.Describe && !IsOpen(node))
			{
				return Module1.ErrNotOpen;
			}
			if (use == Use.Read && found.Access == NodeAccess.WO)
			{
				return Module1.ErrNotReadable;
			}
			if (use == Use.Write && found.Access == NodeAccess.RO)
			{
				return Module1.ErrNotWritable;
			}
			return 0;
		}

		internal static int Get<T, TValue>(BaseNode* node, Use use, Func<T, TValue> get, out TValue value)
			where T : MapNode
		{
			T mapNode;
			int code = Find(node, use, out mapNode);
			value = code == 0 ? get(mapNode) : default(TValue);
			return code;
		}

		internal static int Do<T>(BaseNode* node, Use use, Func<T, int> action) where T : MapNode
		{
			T mapNode;
			int code = Find(node, use, out mapNode);
			return code == 0 ? action(mapNode) : code;
		}
	}

	/// <summary>
	/// A node of a camera's node map. A port is a plain MapNode; the other kinds hold a value too.
	/// </summary>
	internal class MapNode
	{
		internal readonly string Name;
		internal readonly NodeKind Kind;
		internal readonly NodeAccess Access;
		internal readonly string DisplayName;
		internal readonly string ToolTip;
		internal readonly string Description;
		internal bool IgnoreCache;

		internal MapNode(string name, NodeKind kind, NodeAccess access, string displayName, string toolTip,
			string description)
		{
			Name = name;
			Kind = kind;
			Access = access;
			DisplayName = displayName;
			ToolTip = toolTip;
			Description = description;
		}

		/// <summary>The value as text; a node without one refuses.</summary>
		internal virtual int GetText(out string text)
		{
			text = null;
			return Module1.ErrNodeType;
		}

		internal virtual int SetText(string text)
		{
			return Module1.ErrNodeType;
		}

		/// <summary>Puts the default value back.</summary>
		internal virtual void Reset()
		{
		}
	}

	internal sealed class IntegerMapNode : MapNode
	{
		internal readonly long Default;
		internal readonly long Minimum;
		internal readonly long Maximum;
		internal readonly long Increment;
		internal long Value;

		internal IntegerMapNode(string name, string displayName, string toolTip, string description, long value,
			long minimum, long maximum, long increment)
			: base(name, NodeKind.Integer, NodeAccess.RW, displayName, toolTip, description)
		{
			Default = Value = value;
			Minimum = minimum;
			Maximum = maximum;
			Increment = increment;
		}

		internal int Set(long value)
		{
			if (value < Minimum || value > Maximum)
			{
				return Module1.ErrRange;
			}
			if ((value - Minimum) % Increment != 0)
			{
				return Module1.ErrIncrement;
			}
			Value = value;
			return 0;
		}

		internal override int GetText(out string text)
		{
			text = Value.ToString(CultureInfo.InvariantCulture);
			return 0;
		}

		internal override int SetText(string text)
		{
			long value;
			return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value)
				? Set(value) : Module1.ErrParse;
		}

		internal override void Reset()
		{
			Value = Default;
		}
	}

	internal sealed class FloatMapNode : MapNode
	{
		internal readonly double Default;
		internal readonly double Minimum;
		internal readonly double Maximum;
		internal readonly double Increment;
		internal double Value;

		internal FloatMapNode(string name, string displayName, string toolTip, string description, double value,
			double minimum, double maximum, double increment)
			: base(name, NodeKind.Float, NodeAccess.RW, displayName, toolTip, description)
		{
			Default = Value = value;
			Minimum = minimum;
			Maximum = maximum;
			Increment = increment;
		}

		internal int Set(double value)
		{
			if (!(value >= Minimum && value <= Maximum))
			{
				return Module1.ErrRange;
			}
			if (Math.IEEERemainder(value - Minimum, Increment) != 0)
			{
				return Module1.ErrIncrement;
			}
			Value = value;
			return 0;
		}

		internal override int GetText(out string text)
		{
			text = Value.ToString("R", CultureInfo.InvariantCulture);
			return 0;
		}

		internal override int SetText(string text)
		{
			double value;
			return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value)
				? Set(value) : Module1.ErrParse;
		}

		internal override void Reset()
		{
			Value = Default;
		}
	}

	internal sealed class BooleanMapNode : MapNode
	{
		internal readonly bool Default;
		internal bool Value;

		internal BooleanMapNode(string name, string displayName, string toolTip, string description, bool value)
			: base(name, NodeKind.Boolean, NodeAccess.RW, displayName, toolTip, description)
		{
			Default = Value = value;
		}

		internal override int GetText(out string text)
		{
			text = Value ? "true" : "false";
			return 0;
		}

		internal override int SetText(string text)
		{
			bool value;
			if (!bool.TryParse(text, out value))
			{
				return Module1.ErrParse;
			}
			Value = value;
			return 0;
		}

		internal override void Reset()
		{
			Value = Default;
		}
	}

	internal sealed class StringMapNode : MapNode
	{
		internal readonly string Default;
		internal readonly long MaxLength;
		internal string Value;

		internal StringMapNode(string name, NodeAccess access, string displayName, string toolTip, string description,
			string value, long maxLength)
			: base(name, NodeKind.String, access, displayName, toolTip, description)
		{
			Default = Value = value;
			MaxLength = maxLength;
		}

		internal int Set(string value)
		{
			if (value == null)
			{
				return Module1.ErrArgument;
			}
			if (value.Length > MaxLength)
			{
				return Module1.ErrRange;
			}
			Value = value;
			return 0;
		}

		internal override int GetText(out string text)
		{
			text = Value;
			return 0;
		}

		internal override int SetText(string text)
		{
			return Set(text);
		}

		internal override void Reset()
		{
			Value = Default;
		}
	}

	/// <summary>A register whose text is its bytes in hexadecimal, two digits a byte.</summary>
	internal sealed class RegisterMapNode : MapNode
	{
		internal readonly long Address;
		internal readonly byte[] Data;

		internal RegisterMapNode(string name, string displayName, string toolTip, string description, long address,
			int length)
			: base(name, NodeKind.Register, NodeAccess.RW, displayName, toolTip, description)
		{
			Address = address;
			Data = new byte[length];
		}

		internal int Set(ReadOnlySpan<byte> data)
		{
			if (data.Length != Data.Length)
			{
				return Module1.ErrArgument;
			}
			data.CopyTo(Data);
			return 0;
		}

		internal override int GetText(out string text)
		{
			text = Convert.ToHexString(Data);
			return 0;
		}

		internal override int SetText(string text)
		{
			byte[] data;
			try
			{
				data = Convert.FromHexString(text);
			}
			catch (Exception e) when (e is FormatException || e is ArgumentNullException)
			{
				return Module1.ErrParse;
			}
			return Set(data);
		}

		/// <summary>The default is all zero.</summary>
		internal override void Reset()
		{
			Array.Clear(Data);
		}
	}

	internal sealed class CommandMapNode : MapNode
	{
		internal readonly Action Run;

		internal CommandMapNode(string name, string displayName, string toolTip, string description, Action run)
			: base(name, NodeKind.Command, NodeAccess.WO, displayName, toolTip, description)
		{
			Run = run;
		}
	}

	internal sealed class CategoryMapNode : MapNode
	{
		internal readonly MapNode[] Features;

		internal CategoryMapNode(string name, string displayName, string toolTip, string description,
			MapNode[] features)
			: base(name, NodeKind.Category, NodeAccess.RO, displayName, toolTip, description)
		{
			Features = features;
		}
	}

	internal sealed class EnumEntryMapNode : MapNode
	{
		internal readonly long Value;
		internal readonly string Symbolic;

		internal EnumEntryMapNode(string name, string toolTip, string description, long value, string symbolic)
			: base(name, NodeKind.EnumEntry, NodeAccess.RO, symbolic, toolTip, description)
		{
			Value = value;
			Symbolic = symbolic;
		}

		internal override int GetText(out string text)
		{
			text = Symbolic;
			return 0;
		}
	}

	/// <summary>An enumeration whose text is the symbolic of the entry selected.</summary>
	internal sealed class EnumerationMapNode : MapNode
	{
		internal readonly EnumEntryMapNode[] Entries;
		private readonly EnumEntryMapNode m_default;
		internal EnumEntryMapNode Current;

		internal EnumerationMapNode(string name, string displayName, string toolTip, string description,
			EnumEntryMapNode[] entries)
			: base(name, NodeKind.Enumeration, NodeAccess.RW, displayName, toolTip, description)
		{
			Entries = entries;
			m_default = Current = entries[0];
		}

		/// <summary>Selects the entry that matches, or gives the code when none does.</summary>
		internal int Select(Predicate<EnumEntryMapNode> match, int none)
		{
			EnumEntryMapNode entry = Array.Find(Entries, match);
			if (entry == null)
			{
				return none;
			}
			Current = entry;
			return 0;
		}

		internal override int GetText(out string text)
		{
			text = Current.Symbolic;
			return 0;
		}

		internal override int SetText(string text)
		{
			return Select(entry => entry.Symbolic == text, Module1.ErrParse);
		}

		internal override void Reset()
		{
			Current = m_default;
		}
	}

	/// <summary>The camera's node map, as README.md describes it.</summary>
	internal static class CameraMap
	{
		internal static MapNode[] New()
		{
			MapNode[] map = null;
			EnumEntryMapNode[] pixelFormats =
			{
				new EnumEntryMapNode("EnumEntry_PixelFormat_Mono8", "Monochrome, 8 bits a pixel.",
					"Each pixel is a grey level of 8 bits.", 0x01080001, "Mono8"),
				new EnumEntryMapNode("EnumEntry_PixelFormat_Mono10", "Monochrome, 10 bits a pixel.",
					"Each pixel is a grey level of 10 bits.", 0x01100003, "Mono10"),
				new EnumEntryMapNode("EnumEntry_PixelFormat_Mono12", "Monochrome, 12 bits a pixel.",
					"Each pixel is a grey level of 12 bits.", 0x01100005, "Mono12"),
			};
			MapNode[] features =
			{
				new StringMapNode("DeviceVendorName", NodeAccess.RO, "Vendor Name", "The camera's maker.",
					"The name of the maker of the camera.", "SelsaTro, Inc.", 32),
				new StringMapNode("DeviceUserID", NodeAccess.RW, "User ID", "A name for the camera.",
					"A name of at most 16 characters that the user gives the camera.", "", 16),
				new IntegerMapNode("Width", "Width", "Width of the image in pixels.",
					"The width of the image, from 16 to 640 pixels in steps of 16.", 640, 16, 640, 16),
				new IntegerMapNode("Height", "Height", "Height of the image in lines.",
					"The height of the image, from 1 to 480 lines.", 480, 1, 480, 1),
				new FloatMapNode("ExposureTime", "Exposure Time", "Exposure time in microseconds.",
					"How long the sensor is exposed for a frame, from 10 to 100000 microseconds in steps of 0.5.",
					1000.0, 10.0, 100000.0, 0.5),
				new BooleanMapNode("ReverseX", "Reverse X", "Mirrors the image left to right.",
					"When true, the camera sends each line from its last pixel to its first.", false),
				new EnumerationMapNode("PixelFormat", "Pixel Format", "Format of the pixels.",
					"The format of the pixels that the camera sends.", pixelFormats),
				new CommandMapNode("UserSetLoad", "User Set Load", "Puts the default settings back.",
					"Loads the default user set: every feature takes its default value again.",
					() => Array.ForEach(map, node => node.Reset())),
				new RegisterMapNode("LUTValueAll", "LUT Value All", "The whole lookup table.",
					"The camera's lookup table, 16 bytes at address 0x8000.", 0x8000, 16),
				new MapNode("Device", NodeKind.Port, NodeAccess.RW, "Device", "The camera's port.",
					"The port through which the camera's registers are reached."),
			};
			map = new MapNode[1 + features.Length + pixelFormats.Length];
			map[0] = new CategoryMapNode("Root", "Root", "Every feature of the camera.",
				"The category at the top of the node map, holding every feature.", features);
			features.CopyTo(map, 1);
			pixelFormats.CopyTo(map, 1 + features.Length);
			return map;
		}
	}
}

/// <summary>The camera's node map, Root first. Values set stay while the process runs.</summary>
internal sealed partial class Board
{
	internal readonly MapNode[] NodeMap = CameraMap.New();

	/// <summary>The node of that name, or null.</summary>
	internal MapNode FindNode(string name)
	{
		return Array.Find(NodeMap, node => node.Name == name);
	}
}

/// <summary>
/// The camera-feature functions. Those that can fail give 0 or a failure code and their results
/// through out parameters.
/// </summary>
public static unsafe partial class Module1
{
	/// <summary>The library is good once every board has its camera's node map.</summary>
	public static bool IsRalroDexLibraryGood()
	{
		return Array.TrueForAll(Board.All, board => board.NodeMap.Length > 0);
	}

	public static uint GetRalroDexBoardCount()
	{
		return (uint)Board.All.Length;
	}

	/// <summary>A device, closed; @delete frees it.</summary>
	public static RalroDex.Device* CreateRalroDexDevice()
	{
		return Native.New<RalroDex.Device>(new DeviceState());
	}

	/// <summary>Opening an open device opens the new board in place of the old.</summary>
	public static int OpenDevice(RalroDex.Device* device, uint boardNumber)
	{
		return DeviceState.Open(device, Board.Find(boardNumber));
	}

	/// <summary>As OpenDevice, but the handle must be that board's own.</summary>
	public static int OpenDevice(RalroDex.Device* device, uint boardNumber, void* boardHandle)
	{
		Board board = Board.Find(boardNumber);
		if (board != null && board.Handle != boardHandle)
		{
			return ErrHandle;
		}
		return DeviceState.Open(device, board);
	}

	public static int OpenDeviceSWConnector(RalroDex.Device* device, uint swtch, uint connector)
	{
		return DeviceState.Open(device, Board.Find(swtch, connector));
	}

	/// <summary>Closes the device; closing a closed one does nothing. Its nodes stop being valid.</summary>
	public static void CloseDevice(RalroDex.Device* device)
	{
		DeviceState state = Native.State<DeviceState>(device);
		if (state != null)
		{
			state.Board = null;
		}
	}

	public static bool IsDeviceOpen(RalroDex.Device* device)
	{
		Board board;
		return DeviceState.Get(device, out board) == 0;
	}

	public static int GetDeviceBoardNumber(RalroDex.Device* device, out uint boardNumber)
	{
		Board board;
		int code = DeviceState.Get(device, out board);
		boardNumber = code == 0 ? board.Number : 0;
		return code;
	}

	public static int GetDeviceSWConnector(RalroDex.Device* device, out uint swtch, out uint connector)
	{
		Board board;
		int code = DeviceState.Get(device, out board);
		swtch = code == 0 ? board.Switch : 0;
		connector = code == 0 ? board.Connector : 0;
		return code;
	}

	public static int GetNodeNames(RalroDex.Device* device, out string[] names)
	{
		Board board;
		int code = DeviceState.Get(device, out board);
		names = code == 0 ? Array.ConvertAll(board.NodeMap, node => node.Name) : null;
		return code;
	}

	public static int NodeExists(RalroDex.Device* device, string name, out bool exists)
	{
		Board board;
		int code = DeviceState.Get(device, out board);
		exists = code == 0 && board.FindNode(name) != null;
		return code;
	}

	/// <summary>A new native node, which @delete frees; null for a name the map lacks.</summary>
	public static int GetNode(RalroDex.Device* device, string name, out RalroDex.BaseNode* node)
	{
		Board board;
		int code = DeviceState.Get(device, out board);
		MapNode found = code == 0 ? board.FindNode(name) : null;
		node = found == null ? null : NodeState.New(device, board, found);
		return code;
	}

	/// <summary>Whether the node is valid: set, and its device still open on its board.</summary>
	public static bool IsNodeEnabled(RalroDex.BaseNode* node)
	{
		return NodeState.IsOpen(node);
	}

	/// <summary>Whether the pointer is set to a node.</summary>
	public static bool NodeIsSet(RalroDex.BaseNode* node)
	{
		return NodeState.Of(node) != null;
	}

	public static bool NodeIsNotSet(RalroDex.BaseNode* node)
	{
		return !NodeIsSet(node);
	}

	/// <summary>Whether both are set to the same node of the same board's camera.</summary>
	public static bool NodesEqual(RalroDex.BaseNode* node, RalroDex.BaseNode* other)
	{
		MapNode mapNode = NodeState.Of(node);
		return mapNode != null && mapNode == NodeState.Of(other);
	}

	/// <summary>A new native node for the same node, which @delete frees apart from the first.</summary>
	public static int CopyNode(RalroDex.BaseNode* node, out RalroDex.BaseNode* copy)
	{
		MapNode mapNode;
		int code = NodeState.Find(node, Use.Describe, out mapNode);
		copy = code == 0 ? NodeState.Sibling(node, mapNode) : null;
		return code;
	}

	public static int GetNodeName(RalroDex.BaseNode* node, out string name)
	{
		return NodeState.Get(node, Use.Describe, (MapNode n) => n.Name, out name);
	}

	public static int GetNodeDisplayName(RalroDex.BaseNode* node, out string displayName)
	{
		return NodeState.Get(node, Use.Describe, (MapNode n) => n.DisplayName, out displayName);
	}

	public static int GetNodeToolTip(RalroDex.BaseNode* node, out string toolTip)
	{
		return NodeState.Get(node, Use.Describe, (MapNode n) => n.ToolTip, out toolTip);
	}

	public static int GetNodeDescription(RalroDex.BaseNode* node, out string description)
	{
		return NodeState.Get(node, Use.Describe, (MapNode n) => n.Description, out description);
	}

	/// <summary>A node that is not set is of type Unknown.</summary>
	public static int GetNodeType(RalroDex.BaseNode* node, out int type)
	{
		MapNode mapNode = NodeState.Of(node);
		type = (int)(mapNode == null ? NodeKind.Unknown : mapNode.Kind);
		return 0;
	}

	public static int GetNodeAccess(RalroDex.BaseNode* node, out int access)
	{
		return NodeState.Get(node, Use.Describe, (MapNode n) => (int)n.Access, out access);
	}

	/// <summary>The flag belongs to the camera's node, so every lookup of it sees it.</summary>
	public static int GetNodeIgnoreCache(RalroDex.BaseNode* node, out bool ignoreCache)
	{
		return NodeState.Get(node, Use.Describe, (MapNode n) => n.IgnoreCache, out ignoreCache);
	}

	public static int SetNodeIgnoreCache(RalroDex.BaseNode* node, bool ignoreCache)
	{
		return NodeState.Do(node, Use.Describe, (MapNode n) => { n.IgnoreCache = ignoreCache; return 0; });
	}

	public static int GetNodeValueAsString(RalroDex.BaseNode* node, out string value)
	{
		string text = null;
		int code = NodeState.Do(node, Use.Read, (MapNode n) => n.GetText(out text));
		value = text;
		return code;
	}

	public static int SetNodeValueFromString(RalroDex.BaseNode* node, string value)
	{
		return NodeState.Do(node, Use.Write, (MapNode n) => n.SetText(value));
	}

	public static int GetIntegerValue(RalroDex.BaseNode* node, out long value)
	{
		return NodeState.Get(node, Use.Read, (IntegerMapNode n) => n.Value, out value);
	}

	public static int SetIntegerValue(RalroDex.BaseNode* node, long value)
	{
		return NodeState.Do(node, Use.Write, (IntegerMapNode n) => n.Set(value));
	}

	public static int GetIntegerMinimum(RalroDex.BaseNode* node, out long minimum)
	{
		return NodeState.Get(node, Use.Look, (IntegerMapNode n) => n.Minimum, out minimum);
	}

	public static int GetIntegerMaximum(RalroDex.BaseNode* node, out long maximum)
	{
		return NodeState.Get(node, Use.Look, (IntegerMapNode n) => n.Maximum, out maximum);
	}

	public static int GetIntegerIncrement(RalroDex.BaseNode* node, out long increment)
	{
		return NodeState.Get(node, Use.Look, (IntegerMapNode n) => n.Increment, out increment);
	}

	public static int GetFloatValue(RalroDex.BaseNode* node, out double value)
	{
		return NodeState.Get(node, Use.Read, (FloatMapNode n) => n.Value, out value);
	}

	public static int SetFloatValue(RalroDex.BaseNode* node, double value)
	{
		return NodeState.Do(node, Use.Write, (FloatMapNode n) => n.Set(value));
	}

	public static int GetFloatMinimum(RalroDex.BaseNode* node, out double minimum)
	{
		return NodeState.Get(node, Use.Look, (FloatMapNode n) => n.Minimum, out minimum);
	}

	public static int GetFloatMaximum(RalroDex.BaseNode* node, out double maximum)
	{
		return NodeState.Get(node, Use.Look, (FloatMapNode n) => n.Maximum, out maximum);
	}

	public static int GetFloatIncrement(RalroDex.BaseNode* node, out double increment)
	{
		return NodeState.Get(node, Use.Look, (FloatMapNode n) => n.Increment, out increment);
	}

	public static int GetBooleanValue(RalroDex.BaseNode* node, out bool value)
	{
		return NodeState.Get(node, Use.Read, (BooleanMapNode n) => n.Value, out value);
	}

	public static int SetBooleanValue(RalroDex.BaseNode* node, bool value)
	{
		return NodeState.Do(node, Use.Write, (BooleanMapNode n) => { n.Value = value; return 0; });
	}

	public static int GetStringValue(RalroDex.BaseNode* node, out string value)
	{
		return NodeState.Get(node, Use.Read, (StringMapNode n) => n.Value, out value);
	}

	public static int SetStringValue(RalroDex.BaseNode* node, string value)
	{
		return NodeState.Do(node, Use.Write, (StringMapNode n) => n.Set(value));
	}

	public static int GetStringMaxLength(RalroDex.BaseNode* node, out long maxLength)
	{
		return NodeState.Get(node, Use.Look, (StringMapNode n) => n.MaxLength, out maxLength);
	}

	public static int ExecuteCommand(RalroDex.BaseNode* node)
	{
		return NodeState.Do(node, Use.Write, (CommandMapNode n) => { n.Run(); return 0; });
	}

	public static int GetRegisterAddress(RalroDex.BaseNode* node, out long address)
	{
		return NodeState.Get(node, Use.Look, (RegisterMapNode n) => n.Address, out address);
	}

	public static int GetRegisterLength(RalroDex.BaseNode* node, out long length)
	{
		return NodeState.Get(node, Use.Look, (RegisterMapNode n) => n.Data.LongLength, out length);
	}

	/// <summary>Copies the register's bytes into the buffer, which must be the register's length.</summary>
	public static int GetRegisterData(RalroDex.BaseNode* node, byte* buffer, long length)
	{
		RegisterMapNode register;
		int code = NodeState.Find(node, Use.Read, out register);
		if (code != 0)
		{
			return code;
		}
		if (length != register.Data.LongLength)
		{
			return ErrArgument;
		}
		register.Data.CopyTo(new Span<byte>(buffer, register.Data.Length));
		return 0;
	}

	/// <summary>Writes the register from the data, which must be the register's length.</summary>
	public static int SetRegisterData(RalroDex.BaseNode* node, byte* data, long length)
	{
		RegisterMapNode register;
		int code = NodeState.Find(node, Use.Write, out register);
		if (code != 0)
		{
			return code;
		}
		if (length != register.Data.LongLength)
		{
			return ErrArgument;
		}
		return register.Set(new ReadOnlySpan<byte>(data, register.Data.Length));
	}

	public static int GetFeatureCount(RalroDex.BaseNode* node, out long count)
	{
		return NodeState.Get(node, Use.Look, (CategoryMapNode n) => n.Features.LongLength, out count);
	}

	public static int GetFeatureNames(RalroDex.BaseNode* node, out string[] names)
	{
		return NodeState.Get(node, Use.Look,
			(CategoryMapNode n) => Array.ConvertAll(n.Features, feature => feature.Name), out names);
	}

	/// <summary>A new native node for the feature at that index, which @delete frees.</summary>
	public static int GetFeature(RalroDex.BaseNode* node, long index, out RalroDex.BaseNode* feature)
	{
		CategoryMapNode category;
		int code = NodeState.Find(node, Use.Look, out category);
		if (code == 0 && (index < 0 || index >= category.Features.LongLength))
		{
			code = ErrArgument;
		}
		feature = code == 0 ? NodeState.Sibling(node, category.Features[index]) : null;
		return code;
	}

	public static int GetEntryValue(RalroDex.BaseNode* node, out long value)
	{
		return NodeState.Get(node, Use.Read, (EnumerationMapNode n) => n.Current.Value, out value);
	}

	/// <summary>Selects the entry of that value; a value of no entry is out of range.</summary>
	public static int SetEntryValue(RalroDex.BaseNode* node, long value)
	{
		return NodeState.Do(node, Use.Write,
			(EnumerationMapNode n) => n.Select(entry => entry.Value == value, ErrRange));
	}

	public static int GetEntryName(RalroDex.BaseNode* node, out string name)
	{
		return NodeState.Get(node, Use.Read, (EnumerationMapNode n) => n.Current.Name, out name);
	}

	public static int SetEntryName(RalroDex.BaseNode* node, string name)
	{
		return NodeState.Do(node, Use.Write,
			(EnumerationMapNode n) => n.Select(entry => entry.Name == name, ErrNoNode));
	}

	public static int GetEntrySymbolic(RalroDex.BaseNode* node, out string symbolic)
	{
		return NodeState.Get(node, Use.Read, (EnumerationMapNode n) => n.Current.Symbolic, out symbolic);
	}

	public static int SetEntrySymbolic(RalroDex.BaseNode* node, string symbolic)
	{
		return NodeState.Do(node, Use.Write,
			(EnumerationMapNode n) => n.Select(entry => entry.Symbolic == symbolic, ErrNoNode));
	}

	public static int GetEntryCount(RalroDex.BaseNode* node, out long count)
	{
		return NodeState.Get(node, Use.Look, (EnumerationMapNode n) => n.Entries.LongLength, out count);
	}

	public static int GetEntryValues(RalroDex.BaseNode* node, out long[] values)
	{
		return NodeState.Get(node, Use.Look,
			(EnumerationMapNode n) => Array.ConvertAll(n.Entries, entry => entry.Value), out values);
	}

	public static int GetEntryNames(RalroDex.BaseNode* node, out string[] names)
	{
		return NodeState.Get(node, Use.Look,
			(EnumerationMapNode n) => Array.ConvertAll(n.Entries, entry => entry.Name), out names);
	}

	public static int GetEntrySymbolics(RalroDex.BaseNode* node, out string[] symbolics)
	{
		return NodeState.Get(node, Use.Look,
			(EnumerationMapNode n) => Array.ConvertAll(n.Entries, entry => entry.Symbolic), out symbolics);
	}

	/// <summary>A new native node for the entry selected, which @delete frees.</summary>
	public static int GetCurrentEntry(RalroDex.BaseNode* node, out RalroDex.BaseNode* entry)
	{
		EnumerationMapNode enumeration;
		int code = NodeState.Find(node, Use.Read, out enumeration);
		entry = code == 0 ? NodeState.Sibling(node, enumeration.Current) : null;
		return code;
	}

	/// <summary>A new native node for the entry at that index, which @delete frees.</summary>
	public static int GetEntry(RalroDex.BaseNode* node, long index, out RalroDex.BaseNode* entry)
	{
		EnumerationMapNode enumeration;
		int code = NodeState.Find(node, Use.Look, out enumeration);
		if (code == 0 && (index < 0 || index >= enumeration.Entries.LongLength))
		{
			code = ErrArgument;
		}
		entry = code == 0 ? NodeState.Sibling(node, enumeration.Entries[index]) : null;
		return code;
	}

	public static int GetEnumEntryValue(RalroDex.BaseNode* node, out long value)
	{
		return NodeState.Get(node, Use.Read, (EnumEntryMapNode n) => n.Value, out value);
	}

	public static int GetEnumEntrySymbolic(RalroDex.BaseNode* node, out string symbolic)
	{
		return NodeState.Get(node, Use.Read, (EnumEntryMapNode n) => n.Symbolic, out symbolic);
	}
}
