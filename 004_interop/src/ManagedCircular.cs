using System;
using System.Collections.Generic;

public partial class ManagedCircular
{
	/// <summary>
	/// Creates the board's native circular interface, which is also its buffer interface.
	/// </summary>
	public unsafe ManagedCircular(UInt32 board)
	{
		BufferAcquisition.CircularInterface* circular;
		NativeResult.Check(Module1.CreateCircular(board, &circular));
		m_pUnmanagedCirClass = circular;
		m_pUnmanagedBase = (BufferAcquisition.BufferInterface*)circular;
		Init();
	}

	public override void Setup(List<IntPtr> BufPtrList, UInt32 NumberOfBuffers, UInt32 Options)
	{
		SetupFromList(BufPtrList, NumberOfBuffers, Options);
	}

	public override unsafe void Setup(Byte** MemPtrArray, UInt32 NumberOfBuffers, UInt32 Options)
	{
		SetupBuffers(MemPtrArray, NumberOfBuffers, Options, 0);
	}

	public override unsafe void Setup(UInt32 NumberOfBuffers, UInt32 Options, UInt32 Alignment)
	{
		SetupBuffers(null, NumberOfBuffers, Options, Alignment);
	}

	public override unsafe void Setup(UInt32 NumberOfBuffers, UInt32 Options)
	{
		SetupBuffers(null, NumberOfBuffers, Options, 0);
	}

	/// <summary>
	/// A null MemPtrArray lets native make the buffers, aligned to Alignment (0 for none). The
	/// error mode set before goes to native with them.
	/// </summary>
	private unsafe void SetupBuffers(Byte** MemPtrArray, UInt32 NumberOfBuffers, UInt32 Options, UInt32 Alignment)
	{
		NativeResult.Check(Module1.CircularSetup(m_pUnmanagedCirClass, MemPtrArray, NumberOfBuffers, Options, Alignment, m_ErrorMode));
		m_NumBuffers = NumberOfBuffers;
		m_BufferCount = NumberOfBuffers;
	}

	public override unsafe void Cleanup()
	{
		NativeResult.Check(Module1.CleanupAcquisition(m_pUnmanagedBase));
	}

	/// <summary>
	/// Gives 0 and fills BufInfo with the oldest queued buffer, or the ManagedFrameDoneReturns
	/// code when the acquisition has stopped, been aborted or been cleaned up.
	/// </summary>
	public override UInt32 WaitForFrameDone(UInt32 Timeout, ManBufferInfo BufInfo)
	{
		return WaitForFrame(Timeout, BufInfo);
	}

	/// <summary>
	/// Status is a ManagedBufferStatus: Hold keeps the buffer from being filled, Available frees
	/// it again.
	/// </summary>
	public override unsafe UInt32 SetBufferStatus(UInt32 BufferNumber, UInt32 Status)
	{
		int code = Module1.SetCircularBufferStatus(m_pUnmanagedCirClass, BufferNumber, Status);
		NativeResult.Check(code);
		return (UInt32)code;
	}

	/// <summary>
	/// A ManagedCirBufferStatus.
	/// </summary>
	public override unsafe UInt32 GetBufferStatus(UInt32 BufferNumber)
	{
		UInt32 status;
		NativeResult.Check(Module1.GetCircularBufferStatus(m_pUnmanagedCirClass, BufferNumber, &status));
		return status;
	}
};
