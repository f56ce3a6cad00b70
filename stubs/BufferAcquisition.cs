// Stand-in for the SDK's frame acquisition and the boards' cameras (see README.md).
// Nothing runs in the background: each call first brings the acquisition up to the
// present, a frame for every 10 ms since capture started, so what it answers follows from the
// clock and from what was set.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using BufferAcquisition;

namespace BufferAcquisition
{
	/// <summary>
	/// The native acquisition that sequence and circular ones are; their pointers cast to this one.
	/// </summary>
	public struct BufferInterface
	{
		public struct Properties
		{
		}
	}

	public struct SequenceInterface
	{
	}

	public struct CircularInterface
	{
	}

	/// <summary>
	/// When a frame came, counted from the start of capture.
	/// </summary>
	public struct TimeStamp
	{
		public uint USec;
		public uint Sec;
		public uint Min;
		public uint Hour;
		/// <summary>Microseconds since capture started.</summary>
		public ulong HighResCount;
		public double TotalSec;
	}

	/// <summary>
	/// What a wait or a buffer query tells about one buffer and the frame in it.
	/// </summary>
	public unsafe struct BufferInfo
	{
		public byte* Data;
		public uint FrameCount;
		public uint BufferNumber;
		public uint LinesAcquired;
		public uint ItemsOnQueue;
		public TimeStamp Time;
	}
}

/// <summary>
/// The state behind a BufferInterface: buffers, capture clock, queue, flags and errors.
/// </summary>
internal abstract unsafe class Acquisition
{
	internal const uint Width = 640;
	internal const uint Height = 480;
	internal const uint FrameBytes = Width * Height;
	private static readonly long s_framePeriod = Stopwatch.Frequency / 100;
	private static readonly byte[] s_ramp = MakeRamp();

	private const int TimedOut = -10004;

	private enum Phase { Idle, Ready, Running, Ended, CleanedUp }

	internal readonly Board Board;
	protected readonly object m_lock = new object();
	private Phase m_phase;
	protected IntPtr[] m_buffers;
	private bool m_ownsMemory;
	protected uint[] m_frameCount;
	protected ulong[] m_micros;
	protected uint[] m_lines;
	protected readonly List<uint> m_queue = new List<uint>();
	private long m_start;
	private uint m_frame;
	private uint m_acquired;
	protected uint m_overwritten;
	private uint m_errors;
	private uint m_firstError;
	private bool m_startFlag;
	private bool m_stopFlag;
	private bool m_abortFlag;
	private int m_cleanups;

	protected Acquisition(Board board)
	{
		Board = board;
	}

	/// <summary>What WaitForError answers when Cleanup ends the wait.</summary>
	protected abstract uint CleanupCode { get; }

	/// <summary>Puts the frame in a buffer, or stops the acquisition.</summary>
	protected abstract void Capture(uint frame);

	protected abstract void Prepare(uint count);

	private static byte[] MakeRamp()
	{
		byte[] ramp = new byte[256 + Width];
		for (int i = 0; i < ramp.Length; i++)
		{
			ramp[i] = (byte)i;
		}
		return ramp;
	}

	protected bool IsSetUp
	{
		get { return m_phase == Phase.Ready || m_phase == Phase.Running || m_phase == Phase.Ended; }
	}

	internal int Setup(byte** memory, uint count, uint alignment)
	{
		lock (m_lock)
		{
			if (IsSetUp)
			{
				return Module1.ErrSetUp;
			}
			if (count == 0 || (alignment & (alignment - 1)) != 0)
			{
				return Module1.ErrArgument;
			}
			m_buffers = new IntPtr[count];
			m_ownsMemory = memory == null;
			for (uint i = 0; i < count; i++)
			{
				m_buffers[i] = m_ownsMemory ? (IntPtr)Native.Alloc(FrameBytes, alignment) : (IntPtr)memory[i];
			}
			m_frameCount = new uint[count];
			m_micros = new ulong[count];
			m_lines = new uint[count];
			m_queue.Clear();
			m_frame = m_acquired = m_overwritten = m_errors = m_firstError = 0;
			m_startFlag = m_stopFlag = m_abortFlag = false;
			Prepare(count);
			m_phase = Phase.Ready;
			return 0;
		}
	}

	internal int Cleanup()
	{
		lock (m_lock)
		{
			Advance();
			if (!IsSetUp)
			{
				return 0;
			}
			m_abortFlag |= m_phase == Phase.Running;
			if (m_ownsMemory)
			{
				foreach (IntPtr buffer in m_buffers)
				{
					Module1.FreeBuffer((void*)buffer);
				}
			}
			m_buffers = null;
			m_queue.Clear();
			m_phase = Phase.CleanedUp;
			m_cleanups++;
			Monitor.PulseAll(m_lock);
			return 0;
		}
	}

	internal void Close()
	{
		lock (m_lock)
		{
			Advance();
			if (m_phase == Phase.Ready || m_phase == Phase.Running)
			{
				End();
			}
		}
	}

	protected void End()
	{
		m_phase = Phase.Ended;
		m_stopFlag = true;
		Monitor.PulseAll(m_lock);
	}

	protected void Fail(uint error)
	{
		if (m_errors++ == 0)
		{
			m_firstError = error;
		}
		End();
	}

	/// <summary>Captures every frame due by now.</summary>
	protected void Advance()
	{
		long now = Stopwatch.GetTimestamp();
		while (m_phase == Phase.Running && m_start + (m_frame + 1) * s_framePeriod <= now)
		{
			Capture(m_frame++);
		}
	}

	/// <summary>Writes frame n into buffer b and queues it.</summary>
	protected void Fill(uint b, uint n)
	{
		byte* data = (byte*)m_buffers[b];
		fixed (byte* ramp = s_ramp)
		{
			for (uint y = 0; y < Height; y++)
			{
				Buffer.MemoryCopy(ramp + ((n + y) & 255), data + y * Width, Width, Width);
			}
		}
		m_frameCount[b] = n;
		m_micros[b] = (n + 1) * 10000UL;
		m_lines[b] = Height;
		m_acquired++;
		m_queue.Add(b);
		Monitor.PulseAll(m_lock);
	}

	/// <summary>
	/// Checks the state a wait may not go on in, and starts capture at the first wait after Setup.
	/// Gives 0 when the wait may go on.
	/// </summary>
	private int BeginWait(int cleanedUp)
	{
		if (m_phase == Phase.Idle)
		{
			return Module1.ErrNotSetUp;
		}
		if (m_phase == Phase.CleanedUp)
		{
			return cleanedUp;
		}
		if (m_phase == Phase.Ready)
		{
			m_phase = Phase.Running;
			m_start = Stopwatch.GetTimestamp();
			m_startFlag = true;
		}
		return 0;
	}

	/// <summary>
	/// Sleeps until the next frame, a wake-up or the deadline; false once the deadline has passed.
	/// </summary>
	private bool Sleep(long deadline)
	{
		long now = Stopwatch.GetTimestamp();
		if (now >= deadline)
		{
			return false;
		}
		long until = m_phase == Phase.Running ? Math.Min(deadline, m_start + (m_frame + 1) * s_framePeriod) : deadline;
		if (until == long.MaxValue)
		{
			Monitor.Wait(m_lock);
		}
		else
		{
			Monitor.Wait(m_lock, (int)Math.Min(int.MaxValue, (until - now) * 1000 / Stopwatch.Frequency + 1));
		}
		return true;
	}

	private static long Deadline(uint timeout)
	{
		return Stopwatch.GetTimestamp() + timeout * Stopwatch.Frequency / 1000;
	}

	/// <summary>
	/// Hands out the oldest queued buffer, or answers why none will come.
	/// </summary>
	internal int WaitForFrame(uint timeout, BufferInfo* info)
	{
		lock (m_lock)
		{
			int code = BeginWait(0x1000A);
			if (code != 0)
			{
				return code;
			}
			int cleanups = m_cleanups;
			long deadline = Deadline(timeout);
			do
			{
				Advance();
				if (m_queue.Count > 0)
				{
					uint b = m_queue[0];
					m_queue.RemoveAt(0);
					HandedOut(b);
					Describe(b, info);
					return 0;
				}
				if (m_phase == Phase.Ended)
				{
					return 0x10008;
				}
				if (m_phase == Phase.CleanedUp)
				{
					return m_abortFlag && cleanups != m_cleanups ? 0x10009 : 0x1000A;
				}
			}
			while (Sleep(deadline));
			return TimedOut;
		}
	}

	protected virtual void HandedOut(uint b)
	{
	}

	/// <summary>
	/// Waits for a sequence to fill all its buffers.
	/// </summary>
	internal int WaitForDone(uint timeout, Func<bool> done)
	{
		lock (m_lock)
		{
			int code = BeginWait(0x10007);
			if (code != 0)
			{
				return code;
			}
			int cleanups = m_cleanups;
			long deadline = Deadline(timeout);
			do
			{
				Advance();
				if (m_phase == Phase.Ended)
				{
					return done() ? 0 : 0x10002;
				}
				if (m_phase == Phase.CleanedUp)
				{
					return m_abortFlag && cleanups != m_cleanups ? 0x10001 : 0x10007;
				}
			}
			while (Sleep(deadline));
			return TimedOut;
		}
	}

	/// <summary>
	/// The first error, or CleanupCode when no acquisition is set up or Cleanup ends the wait.
	/// </summary>
	internal uint WaitForError()
	{
		lock (m_lock)
		{
			while (true)
			{
				Advance();
				if (!IsSetUp)
				{
					return CleanupCode;
				}
				if (m_errors > 0)
				{
					return m_firstError;
				}
				Sleep(long.MaxValue);
			}
		}
	}

	internal void Describe(uint b, BufferInfo* info)
	{
		ulong micros = m_micros[b];
		info->Data = (byte*)m_buffers[b];
		info->BufferNumber = b;
		info->FrameCount = m_frameCount[b];
		info->LinesAcquired = m_lines[b];
		info->ItemsOnQueue = (uint)m_queue.Count;
		info->Time.HighResCount = micros;
		info->Time.TotalSec = micros / 1e6;
		info->Time.USec = (uint)(micros % 1000000);
		info->Time.Sec = (uint)(micros / 1000000 % 60);
		info->Time.Min = (uint)(micros / 60000000 % 60);
		info->Time.Hour = (uint)(micros / 3600000000);
	}

	/// <summary>Runs f on the state brought up to now, or gives ErrNotSetUp.</summary>
	internal int SetUpCall(Func<int> f)
	{
		lock (m_lock)
		{
			Advance();
			return IsSetUp ? f() : Module1.ErrNotSetUp;
		}
	}

	/// <summary>Reads a value off the state brought up to now.</summary>
	internal T Read<T>(Func<T> f)
	{
		lock (m_lock)
		{
			Advance();
			return f();
		}
	}

	internal uint Frames
	{
		get { return Read(() => m_frame); }
	}

	internal uint Acquired
	{
		get { return Read(() => m_acquired); }
	}

	internal uint Overwritten
	{
		get { return Read(() => m_overwritten); }
	}

	internal uint Errors
	{
		get { return Read(() => m_errors); }
	}

	internal uint QueueSize
	{
		get { return Read(() => (uint)m_queue.Count); }
	}

	internal bool StartFlag
	{
		get { return Read(() => m_startFlag); }
	}

	internal bool StopFlag
	{
		get { return Read(() => m_stopFlag); }
	}

	internal bool AbortFlag
	{
		get { return Read(() => m_abortFlag); }
	}

	internal void ClearMemory()
	{
		lock (m_lock)
		{
			Advance();
			if (IsSetUp)
			{
				foreach (IntPtr buffer in m_buffers)
				{
					new Span<byte>((void*)buffer, (int)FrameBytes).Clear();
				}
			}
		}
	}
}

/// <summary>
/// A sequence: frame n goes to buffer start + n until count frames have come.
/// </summary>
internal sealed unsafe class SequenceAcquisition : Acquisition
{
	private uint m_startBuffer;
	private uint m_count;

	internal SequenceAcquisition(Board board) : base(board)
	{
	}

	protected override uint CleanupCode
	{
		get { return 0x10003; }
	}

	protected override void Prepare(uint count)
	{
		m_startBuffer = 0;
		m_count = count;
	}

	protected override void Capture(uint frame)
	{
		if (frame < m_count)
		{
			Fill(m_startBuffer + frame, frame);
		}
		if (frame + 1 >= m_count)
		{
			End();
		}
	}

	internal int Settings(uint start, uint count)
	{
		return SetUpCall(() =>
		{
			if (count == 0 || (ulong)start + count > (ulong)m_buffers.Length)
			{
				return Module1.ErrBufferNumber;
			}
			m_startBuffer = start;
			m_count = count;
			return 0;
		});
	}

	internal bool Done
	{
		get { return Acquired == m_count; }
	}

	internal int Info(uint b, BufferInfo* info)
	{
		return SetUpCall(() =>
		{
			if (b >= m_buffers.Length)
			{
				return Module1.ErrBufferNumber;
			}
			Describe(b, info);
			return 0;
		});
	}

	internal int ClearInfo()
	{
		return SetUpCall(() =>
		{
			Array.Clear(m_frameCount);
			Array.Clear(m_micros);
			Array.Clear(m_lines);
			return 0;
		});
	}
}

/// <summary>
/// A circular acquisition: goes round its buffers, passing over held ones; a frame due in a buffer
/// still queued is counted as overwritten, or with error mode Stop ends the acquisition with
/// Module1.ErrOverwrite.
/// </summary>
internal sealed unsafe class CircularAcquisition : Acquisition
{
	private const uint Available = 0;
	private const uint Fresh = 1;
	private const uint Hold = 3;
	private const uint Queued = 4;
	internal const uint Stop = 0;
	internal const uint Ignore = 3;

	private uint[] m_status;
	private uint m_next;
	internal uint ErrorMode;

	internal CircularAcquisition(Board board) : base(board)
	{
	}

	protected override uint CleanupCode
	{
		get { return 0x10006; }
	}

	protected override void Prepare(uint count)
	{
		m_status = new uint[count];
		m_next = 0;
	}

	protected override void Capture(uint frame)
	{
		uint n = (uint)m_buffers.Length;
		uint b = m_next;
		while (m_status[b] == Hold)
		{
			b = (b + 1) % n;
			if (b == m_next)
			{
				return;
			}
		}
		if (m_queue.Contains(b))
		{
			if (ErrorMode == Stop)
			{
				Fail(Module1.ErrOverwrite);
				return;
			}
			m_overwritten++;
			m_queue.Remove(b);
		}
		Fill(b, frame);
		m_next = (b + 1) % n;
	}

	protected override void HandedOut(uint b)
	{
		if (m_status[b] != Hold)
		{
			m_status[b] = Fresh;
		}
	}

	internal int SetStatus(uint b, uint status)
	{
		return SetUpCall(() =>
		{
			if (b >= m_buffers.Length)
			{
				return Module1.ErrBufferNumber;
			}
			if (status != Available && status != Hold)
			{
				return Module1.ErrArgument;
			}
			m_status[b] = status;
			return 0;
		});
	}

	internal int GetStatus(uint b, uint* status)
	{
		return SetUpCall(() =>
		{
			if (b >= m_buffers.Length)
			{
				return Module1.ErrBufferNumber;
			}
			bool queued = m_status[b] != Hold && m_queue.Contains(b);
			*status = queued ? Queued : m_status[b];
			return 0;
		});
	}
}

/// <summary>
/// The board's registers for general-purpose I/O: outputs 0 to 4 are wired to inputs 0 to 4.
/// </summary>
internal sealed partial class Board
{
	private static readonly Dictionary<uint, uint> s_wires = new Dictionary<uint, uint>
	{
		{ 1447, 1473 }, { 1448, 1474 }, { 1449, 1475 }, { 1450, 1476 }, { 1451, 1671 },
	};

	private readonly Dictionary<uint, uint> m_registers = new Dictionary<uint, uint>();

	internal void Poke(uint reg, uint value)
	{
		lock (m_registers)
		{
			m_registers[reg] = value;
			uint input;
			if (s_wires.TryGetValue(reg, out input))
			{
				m_registers[input] = value;
			}
		}
	}

	internal uint Peek(uint reg)
	{
		lock (m_registers)
		{
			uint value;
			return m_registers.TryGetValue(reg, out value) ? value : 0;
		}
	}
}

public static unsafe partial class Module1
{
	/// <summary>
	/// The stand-in's own error for a circular acquisition with error mode Stop that would
	/// overwrite a buffer still queued; WaitForError answers it.
	/// </summary>
	internal const uint ErrOverwrite = 0x20001;

	private const uint Mono8 = 0x01080001;
	private const uint Lut8And12 = 0x1034;
	/// <summary>The board's acquisition time-out, in milliseconds.</summary>
	private const uint AcqTimeout = 1000;

	private static Acquisition Acq(void* obj)
	{
		return Native.State<Acquisition>(obj);
	}

	public static int CreateSequence(uint board, SequenceInterface** sequence)
	{
		Board found = Board.Find(board);
		if (found == null)
		{
			return ErrNoBoard;
		}
		*sequence = Native.New<SequenceInterface>(new SequenceAcquisition(found));
		return 0;
	}

	public static int CreateCircular(uint board, CircularInterface** circular)
	{
		Board found = Board.Find(board);
		if (found == null)
		{
			return ErrNoBoard;
		}
		*circular = Native.New<CircularInterface>(new CircularAcquisition(found));
		return 0;
	}

	/// <summary>
	/// Sets up count buffers: the caller's memory, or the stand-in's (aligned to alignment, 0 for
	/// none) when memory is null. The options change nothing on the stand-in's camera.
	/// </summary>
	public static int SequenceSetup(SequenceInterface* sequence, byte** memory, uint count, uint options, uint alignment)
	{
		return Acq(sequence).Setup(memory, count, alignment);
	}

	public static int CircularSetup(CircularInterface* circular, byte** memory, uint count, uint options, uint alignment, uint errorMode)
	{
		if (errorMode != CircularAcquisition.Stop && errorMode != CircularAcquisition.Ignore)
		{
			return ErrArgument;
		}
		CircularAcquisition acquisition = Native.State<CircularAcquisition>(circular);
		int code = acquisition.Setup(memory, count, alignment);
		if (code == 0)
		{
			acquisition.ErrorMode = errorMode;
		}
		return code;
	}

	/// <summary>
	/// Ends the acquisition and frees the buffers the stand-in made; nothing to do when not set up.
	/// </summary>
	public static int CleanupAcquisition(BufferInterface* buffer)
	{
		return Acq(buffer).Cleanup();
	}

	public static int WaitForFrame(BufferInterface* buffer, uint timeout, BufferInfo* info)
	{
		return Acq(buffer).WaitForFrame(timeout, info);
	}

	public static int SequenceWaitDone(SequenceInterface* sequence, uint timeout)
	{
		SequenceAcquisition acquisition = Native.State<SequenceAcquisition>(sequence);
		return acquisition.WaitForDone(timeout, () => acquisition.Done);
	}

	public static int SequenceSettings(SequenceInterface* sequence, uint startBuffer, uint count)
	{
		return Native.State<SequenceAcquisition>(sequence).Settings(startBuffer, count);
	}

	public static int SequenceBufferInfo(SequenceInterface* sequence, uint buffer, BufferInfo* info)
	{
		return Native.State<SequenceAcquisition>(sequence).Info(buffer, info);
	}

	public static int SequenceClearBufferInfo(SequenceInterface* sequence)
	{
		return Native.State<SequenceAcquisition>(sequence).ClearInfo();
	}

	public static int SetCircularBufferStatus(CircularInterface* circular, uint buffer, uint status)
	{
		return Native.State<CircularAcquisition>(circular).SetStatus(buffer, status);
	}

	public static int GetCircularBufferStatus(CircularInterface* circular, uint buffer, uint* status)
	{
		return Native.State<CircularAcquisition>(circular).GetStatus(buffer, status);
	}

	/// <summary>Close: stops the acquisition.</summary>
	public static void StartBuffer(BufferInterface* buffer)
	{
		Acq(buffer).Close();
	}

	private const uint Unknown = 0xFFFFFFFF;

	/// <summary>
	/// Answers an inquiry from the frame geometry and the board's model; Unknown for an unknown
	/// one, with no error.
	/// </summary>
	public static uint GetBoardInfo(BufferInterface* buffer, uint inquiry)
	{
		Board board = Acq(buffer).Board;
		switch (inquiry)
		{
		case 1:				// Model
			return board.Model;
		case 4:				// IDReg: the board's ID switch
			return board.Switch;
		case 3:				// LUT
			return Lut8And12;
		case 0x10001:		// XSize
		case 0x10009:		// FrameWidth
		case 0x1000A:		// DisplayFrameWidth
			return Acquisition.Width;
		case 0x10002:		// YSize
			return Acquisition.Height;
		case 0x10003:		// Format
			return Mono8;
		case 0x10004:		// BitsPerPix
		case 0x1000B:		// BitsPerPixDisplay
		case 0x1000D:		// BitsPerSequence
		case 0x1000E:		// BitsPerSequenceDisplay
			return 8;
		case 0x10005:		// BytesPerPix
		case 0x1000C:		// BytesPerPixDisplay
			return 1;
		case 0x10006:		// AqTimeout
			return AcqTimeout;
		case 0x10007:		// FrameSize
		case 0x10008:		// DisplayFrameSize
			return Acquisition.FrameBytes;
		default:
			return Unknown;
		}
	}

	public static void* GetBoardHandle(BufferInterface* buffer)
	{
		return Acq(buffer).Board.Handle;
	}

	public static uint GetNumberOfFramesAcquired(BufferInterface* buffer)
	{
		return Acq(buffer).Acquired;
	}

	public static uint GetNumberOfFramesOverwritten(BufferInterface* buffer)
	{
		return Acq(buffer).Overwritten;
	}

	/// <summary>ClearBuffers: zeroes every buffer's memory.</summary>
	public static void ReleaseBuffer(BufferInterface* buffer)
	{
		Acq(buffer).ClearMemory();
	}

	/// <summary>The start flag: set once capture has started.</summary>
	public static int IsBufferOverrun(BufferInterface* buffer)
	{
		return Acq(buffer).StartFlag ? 1 : 0;
	}

	/// <summary>The stop flag: set once capture has ended.</summary>
	public static int IsBufferRunning(BufferInterface* buffer)
	{
		return Acq(buffer).StopFlag ? 1 : 0;
	}

	/// <summary>The abort flag: set when Cleanup ended capture early.</summary>
	public static int IsBufferReady(BufferInterface* buffer)
	{
		return Acq(buffer).AbortFlag ? 1 : 0;
	}

	/// <summary>Nothing pauses the stand-in.</summary>
	public static int GetAcqPauseFlag(BufferInterface* buffer)
	{
		return 0;
	}

	/// <summary>The sequence's first error, or 0x10003 once Cleanup ends the wait.</summary>
	public static uint SequenceWaitForError(SequenceInterface* sequence)
	{
		return Acq(sequence).WaitForError();
	}

	/// <summary>The circular acquisition's first error, or 0x10006 once Cleanup ends the wait.</summary>
	public static uint CircularWaitForError(CircularInterface* circular)
	{
		return Acq(circular).WaitForError();
	}

	/// <summary>The number of errors the sequence met.</summary>
	public static uint GetSequenceCount(SequenceInterface* sequence)
	{
		return Acq(sequence).Errors;
	}

	/// <summary>The number of errors the circular acquisition met.</summary>
	public static uint GetCircularCount(CircularInterface* circular)
	{
		return Acq(circular).Errors;
	}

	/// <summary>The current frame: how many frames have come since capture started.</summary>
	public static uint GetSequenceEntry(SequenceInterface* sequence)
	{
		return Acq(sequence).Frames;
	}

	public static uint GetBufferQueueSize(BufferInterface* buffer)
	{
		return Acq(buffer).QueueSize;
	}

	public static void RegisterPoke(BufferInterface* buffer, uint reg, uint value)
	{
		Acq(buffer).Board.Poke(reg, value);
	}

	public static uint RegisterPeek(BufferInterface* buffer, uint reg)
	{
		return Acq(buffer).Board.Peek(reg);
	}
}
