using System;
using System.Collections.Generic;

public partial class ManagedSequence
{
	/// <summary>
	/// Creates the board's native sequence interface, which is also its buffer interface.
	/// </summary>
	public unsafe ManagedSequence(UInt32 board)
	{
		BufferAcquisition.SequenceInterface* sequence;
		NativeResult.Check(Module1.CreateSequence(board, &sequence));
		m_pUnmanagedSeqClass = sequence;
		m_pUnmanagedBase = (BufferAcquisition.BufferInterface*)sequence;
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
	/// A null MemPtrArray lets native make the buffers, aligned to Alignment (0 for none).
	/// </summary>
	private unsafe void SetupBuffers(Byte** MemPtrArray, UInt32 NumberOfBuffers, UInt32 Options, UInt32 Alignment)
	{
		NativeResult.Check(Module1.SequenceSetup(m_pUnmanagedSeqClass, MemPtrArray, NumberOfBuffers, Options, Alignment));
		m_NumBuffers = NumberOfBuffers;
		m_BufferCount = NumberOfBuffers;
	}

	public override unsafe void Cleanup()
	{
		NativeResult.Check(Module1.CleanupAcquisition(m_pUnmanagedBase));
	}

	/// <summary>
	/// Gives 0 and fills BufInfo when a frame is done, or the ManagedFrameDoneReturns code when
	/// the acquisition has stopped, been aborted or been cleaned up.
	/// </summary>
	public override UInt32 WaitForFrameDone(UInt32 Timeout, ManBufferInfo BufInfo)
	{
		return WaitForFrame(Timeout, BufInfo);
	}

	/// <summary>
	/// Gives 0 when the sequence is done, or the ManagedSeqDoneReturns code.
	/// </summary>
	public override unsafe UInt32 WaitForSequenceDone(UInt32 Timeout)
	{
		int code = Module1.SequenceWaitDone(m_pUnmanagedSeqClass, Timeout);
		NativeResult.Check(code);
		return (UInt32)code;
	}

	public override unsafe void GetBufferInfo(UInt32 BufferNumber, ManBufferInfo BufInfo)
	{
		BufferAcquisition.BufferInfo info;
		NativeResult.Check(Module1.SequenceBufferInfo(m_pUnmanagedSeqClass, BufferNumber, &info));
		CopyBufferInfo(&info, BufInfo);
	}

	public override unsafe void ClearBufferInfo()
	{
		NativeResult.Check(Module1.SequenceClearBufferInfo(m_pUnmanagedSeqClass));
	}

	/// <summary>
	/// The sequence fills NumberOfFrames buffers from buffer StartFrame on.
	/// </summary>
	public override unsafe void SequenceSettings(UInt32 StartFrame, UInt32 NumberOfFrames)
	{
		NativeResult.Check(Module1.SequenceSettings(m_pUnmanagedSeqClass, StartFrame, NumberOfFrames));
	}
};
