/*
 * Wraps native RalroDex nodes in typed managed classes. A caller takes a plain base node, for
 * example one from a category's Features, and hands it to the constructor of the type that fits.
 * That constructor takes its own native copy through CopyNode, so the plain wrapper can be
 * disposed right away. Every accessor passes m_node to one Module1 call and sends the code to
 * NativeResult.Check. A failing call therefore throws a TimeoutException, an
 * OperationCanceledException or an ApplicationException instead of giving a value.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// A node whose value reads and writes as text. A typed wrapper made from another node holds a
/// native copy of that node, so each wrapper frees only its own.
/// </summary>
public class ManagedRalroDexValueNode : ManagedRalroDexBaseNode
{
	/// <summary>
	/// CopyNode runs before the base constructor, so node is left untouched and stays with the
	/// caller, who still disposes it.
	/// </summary>
	public unsafe ManagedRalroDexValueNode(ManagedRalroDexBaseNode node) : base(CopyNode(node))
	{
	}

	/// <summary>
	/// Works for every type that derives from this one, whatever its typed accessor; the text comes
	/// back only when Check did not throw.
	/// </summary>
	public unsafe string ValueAsString()
	{
		string value;
		NativeResult.Check(Module1.GetNodeValueAsString(m_node, out value));
		return value;
	}

	/// <summary>
	/// The node's value changes through its text, and the native side's refusal reaches the caller
	/// as an exception from Check.
	/// </summary>
	public unsafe void ValueFromString(string value)
	{
		NativeResult.Check(Module1.SetNodeValueFromString(m_node, value));
	}
};

public class ManagedRalroDexIntegerNode : ManagedRalroDexValueNode
{
	public ManagedRalroDexIntegerNode(ManagedRalroDexBaseNode node) : base(node)
	{
	}

	public unsafe System.Int64 Value()
	{
		System.Int64 value;
		NativeResult.Check(Module1.GetIntegerValue(m_node, out value));
		return value;
	}

	public unsafe void SetValue(System.Int64 value)
	{
		NativeResult.Check(Module1.SetIntegerValue(m_node, value));
	}

	/// <summary>
	/// SetValue passes its argument on unchecked. Minimum, Maximum and Increment are each a
	/// separate native call, so they show the bounds at the moment each one is read.
	/// </summary>
	public unsafe System.Int64 Minimum()
	{
		System.Int64 minimum;
		NativeResult.Check(Module1.GetIntegerMinimum(m_node, out minimum));
		return minimum;
	}

	public unsafe System.Int64 Maximum()
	{
		System.Int64 maximum;
		NativeResult.Check(Module1.GetIntegerMaximum(m_node, out maximum));
		return maximum;
	}

	public unsafe System.Int64 Increment()
	{
		System.Int64 increment;
		NativeResult.Check(Module1.GetIntegerIncrement(m_node, out increment));
		return increment;
	}
};

public class ManagedRalroDexBooleanNode : ManagedRalroDexValueNode
{
	public ManagedRalroDexBooleanNode(ManagedRalroDexBaseNode node) : base(node)
	{
	}

	/// <summary>
	/// The bool crosses as a single byte, both here as the return value and as SetValue's argument.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe bool Value()
	{
		bool value;
		NativeResult.Check(Module1.GetBooleanValue(m_node, out value));
		return value;
	}

	public unsafe void SetValue([MarshalAs(UnmanagedType.U1)] bool value)
	{
		NativeResult.Check(Module1.SetBooleanValue(m_node, value));
	}
};

public class ManagedRalroDexCommandNode : ManagedRalroDexValueNode
{
	public ManagedRalroDexCommandNode(ManagedRalroDexBaseNode node) : base(node)
	{
	}

	/// <summary>
	/// Only failure is reported; no result of the command is read back.
	/// </summary>
	public unsafe void Execute()
	{
		NativeResult.Check(Module1.ExecuteCommand(m_node));
	}
};

public class ManagedRalroDexFloatNode : ManagedRalroDexValueNode
{
	public ManagedRalroDexFloatNode(ManagedRalroDexBaseNode node) : base(node)
	{
	}

	public unsafe System.Double Value()
	{
		System.Double value;
		NativeResult.Check(Module1.GetFloatValue(m_node, out value));
		return value;
	}

	public unsafe void SetValue(System.Double value)
	{
		NativeResult.Check(Module1.SetFloatValue(m_node, value));
	}

	public unsafe System.Double Minimum()
	{
		System.Double minimum;
		NativeResult.Check(Module1.GetFloatMinimum(m_node, out minimum));
		return minimum;
	}

	public unsafe System.Double Maximum()
	{
		System.Double maximum;
		NativeResult.Check(Module1.GetFloatMaximum(m_node, out maximum));
		return maximum;
	}

	public unsafe System.Double Increment()
	{
		System.Double increment;
		NativeResult.Check(Module1.GetFloatIncrement(m_node, out increment));
		return increment;
	}
};

public class ManagedRalroDexStringNode : ManagedRalroDexValueNode
{
	public ManagedRalroDexStringNode(ManagedRalroDexBaseNode node) : base(node)
	{
	}

	public unsafe string Value()
	{
		string value;
		NativeResult.Check(Module1.GetStringValue(m_node, out value));
		return value;
	}

	public unsafe void SetValue(string value)
	{
		NativeResult.Check(Module1.SetStringValue(m_node, value));
	}

	/// <summary>
	/// MaxLength is a separate query; SetValue does not compare its string against it.
	/// </summary>
	public unsafe System.Int64 MaxLength()
	{
		System.Int64 maxLength;
		NativeResult.Check(Module1.GetStringMaxLength(m_node, out maxLength));
		return maxLength;
	}
};

public class ManagedRalroDexRegisterNode : ManagedRalroDexValueNode
{
	public ManagedRalroDexRegisterNode(ManagedRalroDexBaseNode node) : base(node)
	{
	}

	public unsafe System.Int64 Address()
	{
		System.Int64 address;
		NativeResult.Check(Module1.GetRegisterAddress(m_node, out address));
		return address;
	}

	public unsafe System.Int64 Length()
	{
		System.Int64 length;
		NativeResult.Check(Module1.GetRegisterLength(m_node, out length));
		return length;
	}

	/// <summary>
	/// Reads the register's Length bytes.
	/// </summary>
	public unsafe System.Byte[] Data()
	{
		// Length is read first and sizes the array, so a register of Length 4 gets a 4-byte array
		// that stays pinned only while the native call fills it. With Length 0 the empty array
		// pins as a null pointer, passed with a length of 0.
		System.Byte[] data = new System.Byte[Length()];
		fixed (System.Byte* buffer = data)
		{
			NativeResult.Check(Module1.GetRegisterData(m_node, buffer, data.LongLength));
		}
		return data;
	}

	/// <summary>
	/// The native side refuses data whose size is not the register's Length.
	/// </summary>
	public unsafe void SetData(System.Byte[] data)
	{
		// data must not be null, because its LongLength is read inside the fixed block. The size
		// that is passed is the array's own length.
		fixed (System.Byte* buffer = data)
		{
			NativeResult.Check(Module1.SetRegisterData(m_node, buffer, data.LongLength));
		}
	}
};

public class ManagedRalroDexCategoryNode : ManagedRalroDexValueNode
{
	public ManagedRalroDexCategoryNode(ManagedRalroDexBaseNode node) : base(node)
	{
	}

	public unsafe System.Int64 FeatureCount()
	{
		System.Int64 count;
		NativeResult.Check(Module1.GetFeatureCount(m_node, out count));
		return count;
	}

	public unsafe string[] FeatureNames()
	{
		string[] names;
		NativeResult.Check(Module1.GetFeatureNames(m_node, out names));
		return names;
	}

	/// <summary>
	/// Plain base wrappers, one for each feature, in the order of FeatureNames.
	/// </summary>
	public unsafe ManagedRalroDexBaseNode[] Features()
	{
		// The count is read once and GetFeature is asked for each index from 0 below it. If any
		// index fails, Check throws and the wrappers already made are not returned.
		ManagedRalroDexBaseNode[] features = new ManagedRalroDexBaseNode[FeatureCount()];
		for (int i = 0; i < features.Length; i++)
		{
			RalroDex.BaseNode* feature;
			NativeResult.Check(Module1.GetFeature(m_node, i, out feature));
			features[i] = Wrap(feature);
		}
		return features;
	}
};

public class ManagedRalroDexEnumerationNode : ManagedRalroDexValueNode
{
	public ManagedRalroDexEnumerationNode(ManagedRalroDexBaseNode node) : base(node)
	{
	}

	public unsafe System.Int64 EntryValue()
	{
		System.Int64 value;
		NativeResult.Check(Module1.GetEntryValue(m_node, out value));
		return value;
	}

	public unsafe void SetEntryValue(System.Int64 value)
	{
		NativeResult.Check(Module1.SetEntryValue(m_node, value));
	}

	public unsafe string EntryName()
	{
		string name;
		NativeResult.Check(Module1.GetEntryName(m_node, out name));
		return name;
	}

	public unsafe void SetEntryName(string name)
	{
		NativeResult.Check(Module1.SetEntryName(m_node, name));
	}

	public unsafe string EntrySymbolic()
	{
		string symbolic;
		NativeResult.Check(Module1.GetEntrySymbolic(m_node, out symbolic));
		return symbolic;
	}

	public unsafe void SetEntrySymbolic(string symbolic)
	{
		NativeResult.Check(Module1.SetEntrySymbolic(m_node, symbolic));
	}

	public unsafe System.Int64 EntryCount()
	{
		System.Int64 count;
		NativeResult.Check(Module1.GetEntryCount(m_node, out count));
		return count;
	}

	public unsafe System.Int64[] EntryValues()
	{
		System.Int64[] values;
		NativeResult.Check(Module1.GetEntryValues(m_node, out values));
		return values;
	}

	public unsafe string[] EntryNames()
	{
		string[] names;
		NativeResult.Check(Module1.GetEntryNames(m_node, out names));
		return names;
	}

	public unsafe string[] EntrySymbolics()
	{
		string[] symbolics;
		NativeResult.Check(Module1.GetEntrySymbolics(m_node, out symbolics));
		return symbolics;
	}

	/// <summary>
	/// The entry now selected. The plain wrapper of the native entry is freed once it is typed.
	/// </summary>
	public unsafe ManagedRalroDexEnumEntryNode Entry()
	{
		RalroDex.BaseNode* entry;
		NativeResult.Check(Module1.GetCurrentEntry(m_node, out entry));
		// The typed entry copies the node in its constructor, so it stays usable after the using
		// block disposes the plain wrapper; returning from inside the block still runs that
		// dispose.
		using (ManagedRalroDexBaseNode node = Wrap(entry))
		{
			return new ManagedRalroDexEnumEntryNode(node);
		}
	}

	public unsafe ManagedRalroDexEnumEntryNode[] Entries()
	{
		// Index 0 up to EntryCount minus 1 is wrapped the way Entry does it, with one plain
		// wrapper disposed on each pass, so the array holds only typed copies.
		ManagedRalroDexEnumEntryNode[] entries = new ManagedRalroDexEnumEntryNode[EntryCount()];
		for (int i = 0; i < entries.Length; i++)
		{
			RalroDex.BaseNode* entry;
			NativeResult.Check(Module1.GetEntry(m_node, i, out entry));
			using (ManagedRalroDexBaseNode node = Wrap(entry))
			{
				entries[i] = new ManagedRalroDexEnumEntryNode(node);
			}
		}
		return entries;
	}
};

public class ManagedRalroDexEnumEntryNode : ManagedRalroDexValueNode
{
	public ManagedRalroDexEnumEntryNode(ManagedRalroDexBaseNode node) : base(node)
	{
	}

	public unsafe System.Int64 Value()
	{
		System.Int64 value;
		NativeResult.Check(Module1.GetEnumEntryValue(m_node, out value));
		return value;
	}

	public unsafe string Symbolic()
	{
		string symbolic;
		NativeResult.Check(Module1.GetEnumEntrySymbolic(m_node, out symbolic));
		return symbolic;
	}
};

/// <summary>
/// A port has only the base members.
/// </summary>
public class ManagedRalroDexPortNode : ManagedRalroDexBaseNode
{
	/// <summary>
	/// Like the value wrappers, a port takes its own copy, so node is still the caller's to
	/// dispose.
	/// </summary>
	public unsafe ManagedRalroDexPortNode(ManagedRalroDexBaseNode node) : base(CopyNode(node))
	{
	}
};
