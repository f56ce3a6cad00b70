// Stand-in for the frame grabber boards (see README.md): two boards,
// each with a camera, that live in memory while the process runs.
using System;
using System.Runtime.InteropServices;

/// <summary>
/// One board of the stand-in's table. Each area of the SDK keeps its part of the board's state in
/// its own file of stubs/.
/// </summary>
internal sealed unsafe partial class Board
{
	internal const uint ModelNeonQ = 0x0101F;
	internal const uint ModelKbnCXP4 = 0x01029;

	internal static readonly Board[] All =
	{
		new Board(0, 0, 0, ModelNeonQ, 0, 0),
		new Board(1, 1, 0, ModelKbnCXP4, -1, 4),
	};

	internal readonly uint Number;
	internal readonly uint Switch;
	internal readonly uint Connector;
	internal readonly uint Model;
	/// <summary>The Camera Link serial port's index, or -1 on a board that has none.</summary>
	internal readonly int SerialIndex;
	/// <summary>The number of CoaXPress links; 0 on a Camera Link board.</summary>
	internal readonly uint Links;
	/// <summary>The board's handle, which stays the same while the process runs.</summary>
	internal readonly void* Handle = NativeMemory.AllocZeroed(1);

	private Board(uint number, uint swtch, uint connector, uint model, int serialIndex, uint links)
	{
		Number = number;
		Switch = swtch;
		Connector = connector;
		Model = model;
		SerialIndex = serialIndex;
		Links = links;
	}

	internal bool IsCxp
	{
		get { return Links > 0; }
	}

	/// <summary>The board with this number, or null.</summary>
	internal static Board Find(uint number)
	{
		return number < All.Length ? All[number] : null;
	}

	/// <summary>The board at this switch and connector, or null.</summary>
	internal static Board Find(uint swtch, uint connector)
	{
		return Array.Find(All, board => board.Switch == swtch && board.Connector == connector);
	}
}
