using System;
using RalroDex;
using System.Runtime.InteropServices;

public class ManagedRalroDexLibrary 
{
	public ManagedRalroDexLibrary()
	{
	}
};

public class ManagedRalroDexDevice : IDisposable 
{
	private unsafe RalroDex.Device* m_device; 


	/// <summary>
	/// The close call comes before delete so the device is still valid when it is closed.
	/// </summary>
	private unsafe void destroy()
	{
		if (m_device != null)
		{
			Module1.CloseDevice(m_device);
			Module1.@delete((void*)m_device);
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

public partial class ManagedRalroDexNodeBase : System.IDisposable {
	/// <summary>
	/// The node pointer is taken as given from the derived constructor. ReleaseNode gives it up on
	/// Dispose.
	/// </summary>
	protected unsafe RalroDex.BaseNode* m_node;
	protected unsafe ManagedRalroDexNodeBase(RalroDex.BaseNode* dynnode){ m_node = dynnode;}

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
	public unsafe System.Boolean Equals(ManagedRalroDexNodeBase other)
	{
		return Module1.NodesEqual(m_node, other.m_node);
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
