using System;
using RalroDex;
using System.Runtime.InteropServices;

public class ManagedRalroDexLibrary 
{
	public ManagedRalroDexLibrary()
	{
	}

	/// <summary>
	/// Asks the native library whether it is ready; no board needs to be open.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public static unsafe bool IsGood()
	{
		return Module1.IsRalroDexLibraryGood();
	}
};

public class ManagedRalroDexDevice : IDisposable 
{
	private unsafe RalroDex.Device* m_device; 

	/// <summary>
	/// Makes the native device, closed; it lives until Dispose, through any number of Open and Close.
	/// </summary>
	public unsafe ManagedRalroDexDevice()
	{
		m_device = Module1.CreateRalroDexDevice();
	}

	public static unsafe System.UInt32 BoardCount()
	{
		return Module1.GetRalroDexBoardCount();
	}

	public unsafe void Open(System.UInt32 BoardNumber)
	{
		NativeResult.Check(Module1.OpenDevice(m_device, BoardNumber));
	}

	/// <summary>
	/// The handle must be the one the acquisition gives for this board; another board's is refused.
	/// </summary>
	public unsafe void Open(System.UInt32 BoardNumber, System.IntPtr BoardHandle)
	{
		NativeResult.Check(Module1.OpenDevice(m_device, BoardNumber, (void*)BoardHandle));
	}

	public unsafe void OpenSWConnector(System.UInt32 Switch, System.UInt32 Connector)
	{
		NativeResult.Check(Module1.OpenDeviceSWConnector(m_device, Switch, Connector));
	}

	public unsafe void Close()
	{
		Module1.CloseDevice(m_device);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe bool IsOpen()
	{
		return Module1.IsDeviceOpen(m_device);
	}

	public unsafe System.UInt32 GetBoardNumber()
	{
		System.UInt32 boardNumber;
		NativeResult.Check(Module1.GetDeviceBoardNumber(m_device, out boardNumber));
		return boardNumber;
	}

	public unsafe void GetBoardSWConnector(ref System.UInt32 Switch, ref System.UInt32 Connector)
	{
		NativeResult.Check(Module1.GetDeviceSWConnector(m_device, out Switch, out Connector));
	}

	public unsafe string[] GetNodeNames()
	{
		string[] names;
		NativeResult.Check(Module1.GetNodeNames(m_device, out names));
		return names;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe bool NodeExists(string name)
	{
		bool exists;
		NativeResult.Check(Module1.NodeExists(m_device, name, out exists));
		return exists;
	}

	/// <summary>
	/// A name the device lacks gives a node that is not set, whose type is Unknown.
	/// </summary>
	public unsafe ManagedRalroDexBaseNode GetNode(string name)
	{
		RalroDex.BaseNode* node;
		NativeResult.Check(Module1.GetNode(m_device, name, out node));
		return ManagedRalroDexBaseNode.Wrap(node);
	}

	/// <summary>
	/// The close call comes before delete so the device is still valid when it is closed. The pointer
	/// is cleared after, so a second Dispose deletes nothing.
	/// </summary>
	private unsafe void destroy()
	{
		if (m_device != null)
		{
			Module1.CloseDevice(m_device);
			Module1.@delete(m_device);
			m_device = null;
		}
	}

	/// <summary>
	/// Native release happens only when disposing is true. The finalizer path releases nothing.
	/// </summary>
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			destroy();
		}
	}

	public void Dispose()
	{
		Dispose(true);
        GC.SuppressFinalize(this);
	}
};

public partial class ManagedRalroDexBaseNode : System.IDisposable {
	/// <summary>
	/// The node pointer is taken as given from the derived constructor. ReleaseNode gives it up on
	/// Dispose.
	/// </summary>
	protected unsafe RalroDex.BaseNode* m_node;
	protected unsafe ManagedRalroDexBaseNode(RalroDex.BaseNode* dynnode){ m_node = dynnode;}

	/// <summary>
	/// The plain wrapper that takes over a native node the device or a node has just given.
	/// </summary>
	internal static unsafe ManagedRalroDexBaseNode Wrap(RalroDex.BaseNode* node)
	{
		return new ManagedRalroDexBaseNode(node);
	}

	/// <summary>
	/// A native copy of another wrapper's node, so that a typed wrapper made from it owns its own.
	/// </summary>
	protected static unsafe RalroDex.BaseNode* CopyNode(ManagedRalroDexBaseNode node)
	{
		RalroDex.BaseNode* copy;
		NativeResult.Check(Module1.CopyNode(node.m_node, out copy));
		return copy;
	}

	public unsafe string Name()
	{
		string name;
		NativeResult.Check(Module1.GetNodeName(m_node, out name));
		return name;
	}

	public unsafe string DisplayName()
	{
		string displayName;
		NativeResult.Check(Module1.GetNodeDisplayName(m_node, out displayName));
		return displayName;
	}

	public unsafe string ToolTip()
	{
		string toolTip;
		NativeResult.Check(Module1.GetNodeToolTip(m_node, out toolTip));
		return toolTip;
	}

	public unsafe string Description()
	{
		string description;
		NativeResult.Check(Module1.GetNodeDescription(m_node, out description));
		return description;
	}

	/// <summary>
	/// A node that is not set reports Unknown.
	/// </summary>
	public unsafe ManagedRalroDexNodeType Type()
	{
		int type;
		NativeResult.Check(Module1.GetNodeType(m_node, out type));
		return (ManagedRalroDexNodeType)type;
	}

	public unsafe ManagedRalroDexAccess Access()
	{
		int access;
		NativeResult.Check(Module1.GetNodeAccess(m_node, out access));
		return (ManagedRalroDexAccess)access;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe bool IgnoreCache()
	{
		bool ignoreCache;
		NativeResult.Check(Module1.GetNodeIgnoreCache(m_node, out ignoreCache));
		return ignoreCache;
	}

	public unsafe void SetIgnoreCache([MarshalAs(UnmanagedType.U1)] bool ignoreCache)
	{
		NativeResult.Check(Module1.SetNodeIgnoreCache(m_node, ignoreCache));
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe bool IsValid()
	{
		return Module1.IsNodeEnabled(m_node);
	}

	[System.Runtime.CompilerServices.SpecialName]
	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe System.Boolean op_Implicit()
	{
		return Module1.NodeIsSet(m_node);
	}

	[System.Runtime.CompilerServices.SpecialName]
	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe System.Boolean op_LogicalNot()
	{
		return Module1.NodeIsNotSet(m_node);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe System.Boolean Equals(ManagedRalroDexBaseNode other)
	{
		return Module1.NodesEqual(m_node, other.m_node);
	}

	/// <summary>
	/// Frees this wrapper's own native node and clears the pointer, so a second Dispose frees nothing.
	/// </summary>
	private unsafe void ReleaseNode()
	{
		Module1.@delete(m_node);
		m_node = null;
	}

	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			ReleaseNode();
		}
	}

	public void Dispose()
	{
		Dispose(true);
        System.GC.SuppressFinalize(this);
	}
};
