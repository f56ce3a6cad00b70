// Stand-in for the native CoaXPress register access (see README.md):
// each link of a CoaXPress board is a 64 KiB register space in memory, zero at power-up.
using System;
using System.Buffers.Binary;

namespace CXPReg
{
	/// <summary>
	/// A native CoaXPress device: a board, once opened.
	/// </summary>
	public struct Device
	{
	}
}

internal sealed partial class Board
{
	internal const int CxpSpaceSize = 0x10000;

	/// <summary>
	/// One register space a link, made at the first access; registers are 32-bit, most
	/// significant byte first.
	/// </summary>
	internal byte[][] CxpSpaces;
}

public static unsafe partial class Module1
{
	private sealed class CxpDevice
	{
		/// <summary>The open board, or null.</summary>
		internal Board Board;
	}

	public static CXPReg.Device* NewCxpDevice()
	{
		return Native.New<CXPReg.Device>(new CxpDevice());
	}

	private static int OpenCxpDevice(CXPReg.Device* device, Board board)
	{
		if (board == null)
		{
			return ErrNoBoard;
		}
		Native.State<CxpDevice>(device).Board = board;
		return 0;
	}

	public static int OpenCxpDevice(CXPReg.Device* device, uint boardNumber)
	{
		return OpenCxpDevice(device, Board.Find(boardNumber));
	}

	public static int OpenCxpDeviceSWConnector(CXPReg.Device* device, uint swtch, uint connector)
	{
		return OpenCxpDevice(device, Board.Find(swtch, connector));
	}

	public static void CloseCxpDevice(CXPReg.Device* device)
	{
		Native.State<CxpDevice>(device).Board = null;
	}

	public static bool IsCxpDeviceOpen(CXPReg.Device* device)
	{
		return Native.State<CxpDevice>(device).Board != null;
	}

	public static bool IsCxpBoard(CXPReg.Device* device)
	{
		Board board = Native.State<CxpDevice>(device).Board;
		return board != null && board.IsCxp;
	}

	public static int GetCxpBoard(CXPReg.Device* device, uint* boardNumber, uint* swtch, uint* connector)
	{
		Board board = Native.State<CxpDevice>(device).Board;
		if (board == null)
		{
			return ErrNotOpen;
		}
		*boardNumber = board.Number;
		*swtch = board.Switch;
		*connector = board.Connector;
		return 0;
	}

	/// <summary>
	/// Finds the bytes of a link's register space that a call reaches, or gives the code that
	/// refuses it.
	/// </summary>
	private static int CxpSpan(CXPReg.Device* device, uint link, uint address, uint bytes, out Span<byte> span)
	{
		span = Span<byte>.Empty;
		Board board = Native.State<CxpDevice>(device).Board;
		if (board == null)
		{
			return ErrNotOpen;
		}
		if (!board.IsCxp)
		{
			return ErrNotCxp;
		}
		if (link >= board.Links)
		{
			return ErrNoLink;
		}
		if ((ulong)address + bytes > Board.CxpSpaceSize)
		{
			return ErrAddress;
		}
		board.CxpSpaces ??= new byte[board.Links][];
		byte[] space = board.CxpSpaces[link] ??= new byte[Board.CxpSpaceSize];
		span = space.AsSpan((int)address, (int)bytes);
		return 0;
	}

	public static int CxpReadReg(CXPReg.Device* device, uint link, uint address, uint* value)
	{
		Span<byte> span;
		int code = CxpSpan(device, link, address, 4, out span);
		if (code == 0)
		{
			*value = BinaryPrimitives.ReadUInt32BigEndian(span);
		}
		return code;
	}

	public static int CxpWriteReg(CXPReg.Device* device, uint link, uint address, uint value)
	{
		Span<byte> span;
		int code = CxpSpan(device, link, address, 4, out span);
		if (code == 0)
		{
			BinaryPrimitives.WriteUInt32BigEndian(span, value);
		}
		return code;
	}

	public static int CxpReadData(CXPReg.Device* device, uint link, uint address, byte* data, uint bytes)
	{
		Span<byte> span;
		int code = CxpSpan(device, link, address, bytes, out span);
		if (code == 0)
		{
			span.CopyTo(new Span<byte>(data, (int)bytes));
		}
		return code;
	}

	public static int CxpWriteData(CXPReg.Device* device, uint link, uint address, byte* data, uint bytes)
	{
		Span<byte> span;
		int code = CxpSpan(device, link, address, bytes, out span);
		if (code == 0)
		{
			new Span<byte>(data, (int)bytes).CopyTo(span);
		}
		return code;
	}
}
