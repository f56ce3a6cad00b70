// Stand-in for the native SDK that drives the frame grabbers; neither it nor a board can be had
// here (see README.md). In memory and deterministic: what it gives back
// comes from what was set, written or captured.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// The SDK's native functions, under the names the interop layer calls them by. Each area of the
/// SDK adds its own in its file of stubs/. Failures come back as negative codes; GetErrorText
/// tells what each means.
/// </summary>
public static unsafe partial class Module1
{
	// A board number, or a switch and connector, that is not in the table.
	internal const int ErrNoBoard = -1001;
	// The stand-in's own codes, for failures that no code of the interop layer names.
	internal const int ErrNotOpen = -20001;
	internal const int ErrNotCxp = -20002;
	internal const int ErrNoLink = -20003;
	internal const int ErrAddress = -20004;
	internal const int ErrHandle = -20005;
	internal const int ErrNoNode = -20010;
	internal const int ErrRange = -20011;
	internal const int ErrIncrement = -20012;
	internal const int ErrNotWritable = -20013;
	internal const int ErrNotReadable = -20014;
	internal const int ErrParse = -20015;
	internal const int ErrNodeType = -20016;
	internal const int ErrNotSetUp = -20020;
	internal const int ErrSetUp = -20021;
	internal const int ErrBufferNumber = -20022;
	internal const int ErrArgument = -20024;

	private static readonly Dictionary<int, string> s_errorTexts = new Dictionary<int, string>
	{
		{ 0, "No error occurred." },
		{ -10001, "The buffer passed in is too small." },
		{ -10002, "The manufacturer's library does not exist." },
		{ -10003, "Port is valid but cannot be opened because it is in use." },
		{ -10004, "Operation not completed within specified timeout period." },
		{ -10005, "Not a valid index." },
		{ -10006, "The serial reference is not valid." },
		{ -10007, "No text was found for this error code." },
		{ -10008, "Requested baud rate not supported by this interface." },
		{ -10009, "The system is out of memory." },
		{ -10010, "The registry key was not found." },
		{ -10011, "The pointer passed in is not valid." },
		{ -10098, "The library could not be loaded." },
		{ -10099, "The function does not exist in the library." },
		{ -1000, "The board has no serial port." },
		{ ErrNoBoard, "The board does not exist." },
		{ -1008, "The baud rate is not valid." },
		{ -1009, "The number of data bits is not valid." },
		{ -1010, "The parity is not valid." },
		{ -1013, "The number of stop bits is not valid." },
		{ -1015, "The read was cancelled." },
		{ ErrNotOpen, "The device is not open." },
		{ ErrNotCxp, "The board is not a CoaXPress board." },
		{ ErrNoLink, "The board has no such link." },
		{ ErrAddress, "The address is outside the register space." },
		{ ErrHandle, "The board handle does not belong to this board." },
		{ ErrNoNode, "The node does not exist." },
		{ ErrRange, "The value is out of the node's range." },
		{ ErrIncrement, "The value is not on the node's increment." },
		{ ErrNotWritable, "The node is not writable." },
		{ ErrNotReadable, "The node is not readable." },
		{ ErrParse, "The text does not parse as the node's value." },
		{ ErrNodeType, "The node is not of that type." },
		{ ErrNotSetUp, "The acquisition is not set up." },
		{ ErrSetUp, "The acquisition is already set up." },
		{ ErrBufferNumber, "The buffer number is out of range." },
		{ ErrArgument, "An argument is not valid." },
	};

	/// <summary>
	/// The text for a failure code; -10007's for a code it does not know.
	/// </summary>
	public static string GetErrorText(int code)
	{
		string text;
		return s_errorTexts.TryGetValue(code, out text) ? text : s_errorTexts[-10007];
	}

	/// <summary>
	/// Frees an object that one of the stand-in's open or create functions made.
	/// </summary>
	public static void @delete(void* obj)
	{
		Native.Delete(obj);
	}

	/// <summary>
	/// Frees memory that the stand-in allocated with Native.Alloc.
	/// </summary>
	public static void FreeBuffer(void* buffer)
	{
		NativeMemory.AlignedFree(buffer);
	}

	public static uint GetMajorVersion()
	{
		return 6;
	}

	public static uint GetMinorVersion()
	{
		return 0x401;
	}
}

/// <summary>
/// A native object is a block of unmanaged memory whose first word is a handle to its managed
/// state, so that the interop layer can hold it as a plain pointer.
/// </summary>
internal static unsafe class Native
{
	internal static T* New<T>(object state) where T : unmanaged
	{
		IntPtr* obj = (IntPtr*)NativeMemory.AllocZeroed((nuint)Math.Max(sizeof(T), sizeof(IntPtr)));
		*obj = GCHandle.ToIntPtr(GCHandle.Alloc(state));
		return (T*)obj;
	}

	/// <summary>
	/// The state behind a native object, or null for a null pointer or a state of another type.
	/// </summary>
	internal static TState State<TState>(void* obj) where TState : class
	{
		return obj == null ? null : GCHandle.FromIntPtr(*(IntPtr*)obj).Target as TState;
	}

	internal static void Delete(void* obj)
	{
		if (obj != null)
		{
			GCHandle.FromIntPtr(*(IntPtr*)obj).Free();
			NativeMemory.Free(obj);
		}
	}

	/// <summary>
	/// Zeroed memory, aligned to a power of two; Module1.FreeBuffer frees it.
	/// </summary>
	internal static byte* Alloc(nuint size, nuint alignment)
	{
		byte* memory = (byte*)NativeMemory.AlignedAlloc(size, Math.Max(alignment, (nuint)sizeof(IntPtr)));
		NativeMemory.Clear(memory, size);
		return memory;
	}
}
