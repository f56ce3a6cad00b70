using System;
using System.Collections.Generic;

public abstract partial class ManagedBufferInterface
{
	/// <summary>
	/// Ends the acquisition and frees the native interface, then clears all three pointers, so a
	/// second Dispose finds nothing to release.
	/// </summary>
	private unsafe void ReleaseInterface()
	{
		if (m_pUnmanagedBase != null)
		{
			NativeResult.Check(Module1.CleanupAcquisition(m_pUnmanagedBase));
			Module1.@delete(m_pUnmanagedBase);
			m_pUnmanagedSeqClass = null;
			m_pUnmanagedCirClass = null;
			m_pUnmanagedBase = null;
		}
	}

	/// <summary>
	/// The board's handle, or null when no native interface is attached.
	/// </summary>
	private unsafe void* GetBoardHandleInternal()
	{
		return m_pUnmanagedBase == null ? null : Module1.GetBoardHandle(m_pUnmanagedBase);
	}

	private unsafe void BFRegPokeManaged(UInt32 reg, UInt32 val)
	{
		ThrowIfNoBase();
		Module1.RegisterPoke(m_pUnmanagedBase, reg, val);
	}

	private unsafe UInt32 BFRegPeekManaged(UInt32 reg)
	{
		ThrowIfNoBase();
		return Module1.RegisterPeek(m_pUnmanagedBase, reg);
	}

	/// <summary>
	/// Sets up with the first NumberOfBuffers pointers of the list as the buffers.
	/// </summary>
	protected unsafe void SetupFromList(List<IntPtr> BufPtrList, UInt32 NumberOfBuffers, UInt32 Options)
	{
		fixed (IntPtr* memory = BufPtrList.GetRange(0, (int)NumberOfBuffers).ToArray())
		{
			Setup((Byte**)memory, NumberOfBuffers, Options);
		}
	}

	/// <summary>
	/// Gives 0 and fills BufInfo with the oldest buffer done, or the ManagedFrameDoneReturns code
	/// when the acquisition has stopped, been aborted or been cleaned up.
	/// </summary>
	protected unsafe UInt32 WaitForFrame(UInt32 Timeout, ManBufferInfo BufInfo)
	{
		BufferAcquisition.BufferInfo info;
		int code = Module1.WaitForFrame(m_pUnmanagedBase, Timeout, &info);
		NativeResult.Check(code);
		if (code == 0)
		{
			CopyBufferInfo(&info, BufInfo);
		}
		return (UInt32)code;
	}

	/// <summary>
	/// Copies what native told about a buffer into the caller's ManBufferInfo, with a new time
	/// stamp.
	/// </summary>
	internal static unsafe void CopyBufferInfo(BufferAcquisition.BufferInfo* info, ManBufferInfo BufInfo)
	{
		BufInfo.m_BufData = new IntPtr(info->Data);
		BufInfo.m_FrameCount = info->FrameCount;
		BufInfo.m_BufferNumber = info->BufferNumber;
		BufInfo.m_NumLinesAcquired = info->LinesAcquired;
		BufInfo.m_NumItemsOnQueue = info->ItemsOnQueue;
		BufInfo.m_TimeStamp = new BFTimeManaged();
		BufInfo.m_TimeStamp.m_uSec = info->Time.USec;
		BufInfo.m_TimeStamp.m_Sec = info->Time.Sec;
		BufInfo.m_TimeStamp.m_Min = info->Time.Min;
		BufInfo.m_TimeStamp.m_Hour = info->Time.Hour;
		BufInfo.m_TimeStamp.m_HighResCount = info->Time.HighResCount;
		BufInfo.m_TimeStamp.m_TotalSec = info->Time.TotalSec;
	}
};
