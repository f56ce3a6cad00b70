/*
 * Wraps a native buffer-acquisition object. An abstract base holds three native pointers (the base
 * interface, a sequence object and a circular object) and forwards board queries, status flags,
 * frame counters and general-purpose I/O to Module1 calls. Most of these calls go through the base
 * pointer and throw ApplicationException when it is null. Each subclass implements the abstract
 * Setup and wait calls for one acquisition mode and throws NotSupportedException for calls that
 * belong to the other mode. Disposing a subclass resets its own state, then the base releases the
 * native interface.
 */
using System;
using System.Collections.Generic;
using BufferAcquisition;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

public class BFTimeManaged
{
 public BFTimeManaged() {
		m_uSec = 0;
		m_Sec = 0;
		m_Min = 0;
		m_Hour = 0;
		m_HighResCount = 0;
		m_TotalSec = 0;
	}

	public System.UInt32 m_uSec;
	public System.UInt32 m_Sec;
	public System.UInt32 m_Min;
	public System.UInt32 m_Hour;
	public System.UInt64 m_HighResCount;
	public System.Double m_TotalSec;
};

// This class represent the "SequenceInterface" or "CircularInterface" class. 
// Only one of them can be instantiate at the same time, so both of them will reference to a
// BufferInterface.
public abstract partial class ManagedBufferInterface : System.IDisposable 
{
	public abstract void Setup(List<System.IntPtr> BufPtrList, System.UInt32 NumberOfBuffers, System.UInt32 Options);
	
	public abstract unsafe void Setup(System.Byte** MemPtrArray, System.UInt32 NumberOfBuffers, System.UInt32 Options);

	public abstract void Setup(System.UInt32 NumberOfBuffers, System.UInt32 Options, System.UInt32 Alignment);
	
	public abstract void Setup(System.UInt32 NumberOfBuffers, System.UInt32 Options);
	
	public abstract void Cleanup();
	public abstract System.UInt32 WaitForFrameDone(System.UInt32 Timeout);
	public abstract System.UInt32 WaitForFrameDone(System.UInt32 Timeout, ManBufferInfo BufInfo);
	public abstract System.UInt32 WaitForSequenceDone(System.UInt32 Timeout);
	public abstract void GetBufferInfo(System.UInt32 BufferNumber, ManBufferInfo BufInfo);
	public abstract void ClearBufferInfo();
	public abstract void SequenceSettings(System.UInt32 StartFrame, System.UInt32 NumberOfFrames);
	public abstract System.UInt32 GetCurrentFrameAcquired();
	public abstract void SetCircularErrorMode(System.UInt32 ErrorMode);
	public abstract System.UInt32 GetBufferQueueSize();
	public abstract System.UInt32 SetBufferStatus(System.UInt32 BufferNumber, System.UInt32 Status);
	public abstract System.UInt32 GetBufferStatus(System.UInt32 BufferNumber);

	public unsafe void Close() 
	{
		ThrowIfNoBase();
		Module1.StartBuffer(m_pUnmanagedBase);
	}


    public unsafe System.UInt32 GetBoardInfo(System.UInt32 brdInqVar) 
	{
		ThrowIfNoBase();
		return Module1.GetBoardInfo(m_pUnmanagedBase,brdInqVar);
	}


	/// <summary>
	/// The handle comes from GetBoardHandleInternal and is wrapped in an IntPtr; no base-pointer
	/// check runs before it.
	/// </summary>
	public unsafe System.IntPtr GetBoardHandle() {	
		return new System.IntPtr(GetBoardHandleInternal());
	}


	public unsafe System.UInt32 GetNumberOfFramesAcquired() {
		ThrowIfNoBase();
		return Module1.GetNumberOfFramesAcquired(m_pUnmanagedBase);	
	}


	public unsafe System.UInt32 GetNumberOfFramesOverwritten() {
		ThrowIfNoBase();
		return Module1.GetNumberOfFramesOverwritten(m_pUnmanagedBase);	
	}


	public unsafe void ClearBuffers() {
		ThrowIfNoBase();
		Module1.ReleaseBuffer(m_pUnmanagedBase);	
	}


    /// <summary>
    /// Each flag getter turns the native result into a bool, with nonzero meaning true; this one
    /// reads Module1.IsBufferOverrun. The return is marshalled as a one-byte bool.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
	public unsafe System.Boolean GetAcqStartFlag() {
		ThrowIfNoBase();
		return Module1.IsBufferOverrun(m_pUnmanagedBase) != 0;	
	}


    [return: MarshalAs(UnmanagedType.U1)]
	public unsafe System.Boolean GetAcqStopFlag() {
		ThrowIfNoBase();
		return Module1.IsBufferRunning(m_pUnmanagedBase) != 0;	
	}

    [return: MarshalAs(UnmanagedType.U1)]
	public unsafe System.Boolean GetAcqAbortFlag() {
		ThrowIfNoBase();
		return Module1.IsBufferReady(m_pUnmanagedBase) != 0;			
	}


    [return: MarshalAs(UnmanagedType.U1)]
	public unsafe System.Boolean GetAcqPauseFlag() {
		ThrowIfNoBase();
		return Module1.GetAcqPauseFlag(m_pUnmanagedBase) != 0;
	}


	/// <summary>
	/// The version calls pass no pointer to the library, but they still run the base check, so they
	/// throw when no base pointer is set.
	/// </summary>
	public UInt32 GetMajorVersion() 
	{						
		ThrowIfNoBase();
		return Module1.GetMajorVersion();
	}
	public UInt32 GetMinorVersion() 
	{					
		ThrowIfNoBase();
		return Module1.GetMinorVersion();
	}

	/// <summary>
	/// Output indexes 0 to 6 each select a fixed register number, and BFRegPokeManaged writes Val
	/// to it. For example, GP0ut 2 gives 1449. Indexes 0 to 5 map to consecutive numbers, 6 maps to
	/// 1682, and any index from 7 up throws before anything is written.
	/// </summary>
	public void SetGPOut(UInt32 GP0ut, UInt32 Val)
	{
		UInt32 dwGP0ut;
		switch (GP0ut)
		{
		case 0:
			dwGP0ut = 1447;
			break;
		case 1:
			dwGP0ut = 1448;
			break;
		case 2:
			dwGP0ut = 1449;
			break;
		case 3:
			dwGP0ut = 1450;
			break;
		case 4:
			dwGP0ut = 1451;
			break;
		case 5:
			dwGP0ut = 1452;
			break;
		case 6:
			dwGP0ut = 1682;
			break;
		default:
			throw new System.ApplicationException("Unknown GPOut");
		}
		BFRegPokeManaged(dwGP0ut, Val);
	}
 
	/// <summary>
	/// Input indexes 0 to 4 select the register that BFRegPeekManaged reads. Indexes 0 to 3 map to
	/// 1473 through 1476, so GP0In 1 reads 1474, and index 4 maps to 1671. Any other index throws
	/// without reading anything.
	/// </summary>
	public UInt32 GetGPIn(UInt32 GP0In)
	{
		UInt32 dwGP0In;
		switch (GP0In)
		{
		case 0:
			dwGP0In = 1473;
			break;
		case 1:
			dwGP0In = 1474;
			break;
		case 2:
			dwGP0In = 1475;
			break;
		case 3:
			dwGP0In = 1476;
			break;
		case 4:
			dwGP0In = 1671;
			break;
		default:
			throw new System.ApplicationException("Unknown GPIn");
		}
		return BFRegPeekManaged(dwGP0In);
	}

		
	/// <summary>
	/// The sequence pointer is tested first, so the circular pointer is used only when no sequence
	/// object is set. Each mode has one native code that is reported as 0: 65539 for sequence and
	/// 65542 for circular. For example, a circular wait returning 65542 yields 0, and any other
	/// value passes through unchanged. With neither pointer set, it throws.
	/// </summary>
	public unsafe System.UInt32 WaitForError()
	{
		if (m_pUnmanagedSeqClass != null)
		{
			UInt32 errval = Module1.SequenceWaitForError(m_pUnmanagedSeqClass);
			return (errval == 65539u) ? 0u : errval;
		}
		else if (m_pUnmanagedCirClass != null)
		{
			UInt32 errval = Module1.CircularWaitForError(m_pUnmanagedCirClass);
			return (errval == 65542u) ? 0u : errval;
		}
		throw new System.ApplicationException("A unmanaged sequence or " +
				"circular instance could not be found.");
	}

	/// <summary>
	/// Chooses the mode the same way as WaitForError, sequence first, but returns the native count
	/// unchanged with no value mapped to 0.
	/// </summary>
	public unsafe System.UInt32 GetError()
	{
		if (m_pUnmanagedSeqClass != null)
		{
			return Module1.GetSequenceCount(m_pUnmanagedSeqClass);
		}
		else if (m_pUnmanagedCirClass != null)
		{
			return Module1.GetCircularCount(m_pUnmanagedCirClass);
		}
		throw new System.ApplicationException("A unmanaged sequence or " +
				"circular instance could not be found.");	
	}



	/// <summary>
	/// Leaves all three pointers null and takes nothing from other, so this constructor never makes
	/// two wrappers share a native object.
	/// </summary>
	private unsafe ManagedBufferInterface(ManagedBufferInterface other)
	{
		m_pUnmanagedSeqClass = null;
		m_pUnmanagedCirClass = null;
		m_pUnmanagedBase = null;
	}

	protected unsafe ManagedBufferInterface() 
	{		
		m_pUnmanagedSeqClass = null;
	    m_pUnmanagedCirClass = null;
		m_pUnmanagedBase = null;
	}

	private unsafe void ThrowIfNoBase()
	{
		if (m_pUnmanagedBase == null)
		{
         throw new System.ApplicationException("A unmanaged sequence or " +
				"circular instance could not be found.");	
		}
	}

	[System.Runtime.CompilerServices.SpecialName]
    private ManagedBufferInterface op_Assign(ManagedBufferInterface other)
	{
        return this;
	}

	/// <summary>
	/// Only explicit disposal calls ReleaseInterface; Dispose(false) releases nothing.
	/// </summary>
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			ReleaseInterface();
		}
	}

	/// <summary>
	/// The call to Dispose(true) is virtual, so a subclass override runs its own reset before
	/// handing on to the base release.
	/// </summary>
	public void Dispose()                  // IDisposable::Dispose()
	{
		Dispose(true);
        System.GC.SuppressFinalize(this);
	}

	/// <summary>
	/// WaitForError and GetError act on whichever of these two pointers is non-null, testing the
	/// sequence pointer first.
	/// </summary>
	protected unsafe BufferAcquisition.SequenceInterface* m_pUnmanagedSeqClass;
	protected unsafe BufferAcquisition.CircularInterface* m_pUnmanagedCirClass;
	/// <summary>
	/// Starts null from the constructor, and every call that goes through ThrowIfNoBase needs it
	/// set.
	/// </summary>
	protected unsafe BufferAcquisition.BufferInterface* m_pUnmanagedBase;
	/// <summary>
	/// ManagedSequence.Init sets both counts back to 0 when it is disposed.
	/// </summary>
	protected System.UInt32 m_NumBuffers;
	protected System.UInt32 m_BufferCount;
};

// This class represents a sequence interface. 
public partial class ManagedSequence : ManagedBufferInterface
{

	private void Init()  
	{
		m_NumBuffers = 0;
		m_BufferCount = 0;
	}


	public override void SetCircularErrorMode(System.UInt32 ErrorMode)
	{
		throw new System.NotSupportedException("Setting the error mode is not supported in sequence acquisition.");	
	}


	/// <summary>
	/// Passes a throwaway ManBufferInfo to the two-argument overload, so the caller gets only the
	/// returned code.
	/// </summary>
	public override System.UInt32 WaitForFrameDone(System.UInt32 Timeout)
	{
		ManBufferInfo bufInfo = new ManBufferInfo();
		return WaitForFrameDone(Timeout, bufInfo);
	}

	/// <summary>
	/// Reads the current frame from the sequence object rather than through the base pointer.
	/// </summary>
	public override unsafe UInt32 GetCurrentFrameAcquired()
	{
		return Module1.GetSequenceEntry(m_pUnmanagedSeqClass);
	}

    public override UInt32 GetBufferQueueSize()
	{
		throw new System.NotSupportedException("GetBufferQueueSize is not supported in sequence acquisition.");
	}

    public override UInt32 SetBufferStatus(UInt32 BufferNumber, UInt32 Status)
	{
		throw new System.NotSupportedException("SetBufferStatus is not supported in sequence acquisition.");
	}

    public override UInt32 GetBufferStatus(UInt32 BufferNumber)
	{
		throw new System.NotSupportedException("GetBufferStatus is not supported in sequence acquisition.");
	}

	[HandleProcessCorruptedStateExceptions]
	protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		// Init runs inside try, so base.Dispose(true), and with it ReleaseInterface, still runs if
		// the reset throws.
		if (disposing)
		{
			try
			{
				Init();
			}
			finally
			{
				base.Dispose(true);
			}
		}
		else
		{
			base.Dispose(false);
		}
	}
};


// This class represents a circular interface.
public partial class ManagedCircular : ManagedBufferInterface
{
	private void Init() 
	{
	}

	/// <summary>
	/// Stays 0 until SetCircularErrorMode stores a value.
	/// </summary>
	private UInt32 m_ErrorMode;


    public override UInt32 WaitForSequenceDone(UInt32 Timeout)
	{
		throw new System.NotSupportedException("WaitForSequenceDone is not supported " +
				"in circular acquisition.");
	}


    /// <summary>
    /// The mode is stored here and handed to native by Setup, so it is set before Setup.
    /// </summary>
    public override void SetCircularErrorMode(UInt32 ErrorMode)
	{
		m_ErrorMode = ErrorMode;
	}

	public override UInt32 WaitForFrameDone(UInt32 Timeout)
	{
		ManBufferInfo bufInfo = new ManBufferInfo();
		return WaitForFrameDone(Timeout, bufInfo);
	}

    public override void GetBufferInfo(UInt32 BufferNumber, ManBufferInfo BufInfo)
	{
		throw new System.NotSupportedException("GetBufferInfo is not supported " +
				"in circular acquisition.");
	}

    public override void ClearBufferInfo()
	{
		throw new System.NotSupportedException("ClearBufferInfo is not supported " +
				"in circular acquisition.");
	}

    public override void SequenceSettings(UInt32 StartFrame, UInt32 NumberOfFrames)
	{
		throw new System.NotSupportedException("SequenceSettings is not supported " +
				"in circular acquisition.");	
	}

	public override UInt32 GetCurrentFrameAcquired()
	{
		throw new System.NotSupportedException("Get current frame acquired is not supported " +
				"in circular acquisition.");	
	}

    /// <summary>
    /// The circular pointer is cast to BufferInterface*, so the queue size is read through the
    /// circular object and not through m_pUnmanagedBase.
    /// </summary>
    public override unsafe UInt32 GetBufferQueueSize()
	{
		return Module1.GetBufferQueueSize((BufferAcquisition.BufferInterface*)m_pUnmanagedCirClass);
	}

	[HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		// Init does nothing for this class, so disposing comes down to the base release.
		if (disposing)
		{
			try
			{
				Init();
			}
			finally
			{
				base.Dispose(true);
			}
		}
		else 
		{
			base.Dispose(false);
		}
	}
};
