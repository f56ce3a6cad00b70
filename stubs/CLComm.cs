// Stand-in for the native Camera Link serial library (see README.md):
// one port, on board 0, wired in loopback, so that what is written arrives in its own input.
using System;
using System.Collections.Generic;
using System.Threading;

namespace CLComm
{
	/// <summary>
	/// A native serial reference: an open port, made by one of the init functions.
	/// </summary>
	public struct CLAllSerial
	{
	}
}

public static unsafe partial class Module1
{
	private const uint SupportedBaudRates = 0x3F;

	private sealed class SerialPort
	{
		internal readonly Board Board;
		internal readonly uint Index;
		internal readonly Queue<sbyte> Input = new Queue<sbyte>();
		internal bool InUse;
		internal bool CancelRead;
		internal uint BaudRate = 0x1;
		internal uint DataBits = 3;
		internal uint Parity = 2;
		internal uint StopBits;

		internal SerialPort(Board board, uint index)
		{
			Board = board;
			Index = index;
		}
	}

	private sealed class SerialReference
	{
		internal readonly SerialPort Port;
		internal readonly bool IsBF;

		internal SerialReference(SerialPort port, bool isBF)
		{
			Port = port;
			IsBF = isBF;
		}
	}

	private static readonly SerialPort[] s_serialPorts = Array.ConvertAll(
		Array.FindAll(Board.All, board => board.SerialIndex >= 0),
		board => new SerialPort(board, (uint)board.SerialIndex));

	public static uint GetNumSerialPorts()
	{
		return (uint)s_serialPorts.Length;
	}

	/// <summary>
	/// An index past the last port leaves the three values as they were.
	/// </summary>
	public static void GetSerialPortInfo(uint serialIndex, ref string manufacturerName, ref string portID, ref uint version)
	{
		if (serialIndex < s_serialPorts.Length)
		{
			manufacturerName = "SelsaTro, Inc.";
			portID = "Port #" + serialIndex;
			version = 3;
		}
	}

	private static int OpenSerialPort(SerialPort port, bool isBF, CLComm.CLAllSerial** serialRef)
	{
		lock (port)
		{
			if (port.InUse)
			{
				return -10003;
			}
			port.InUse = true;
		}
		*serialRef = Native.New<CLComm.CLAllSerial>(new SerialReference(port, isBF));
		return 0;
	}

	public static int SerialInit(uint serialIndex, CLComm.CLAllSerial** serialRef)
	{
		if (serialIndex >= s_serialPorts.Length)
		{
			return -10005;
		}
		return OpenSerialPort(s_serialPorts[serialIndex], false, serialRef);
	}

	private static int BFSerialInit(Board board, CLComm.CLAllSerial** serialRef)
	{
		if (board == null)
		{
			return ErrNoBoard;
		}
		if (board.SerialIndex < 0)
		{
			return -1000;
		}
		return OpenSerialPort(s_serialPorts[board.SerialIndex], true, serialRef);
	}

	public static int BFSerialInit(uint boardNumber, CLComm.CLAllSerial** serialRef)
	{
		return BFSerialInit(Board.Find(boardNumber), serialRef);
	}

	public static int BFSWConnectorSerialInit(uint swtch, uint connector, CLComm.CLAllSerial** serialRef)
	{
		return BFSerialInit(Board.Find(swtch, connector), serialRef);
	}

	/// <summary>
	/// Frees the port for another init; @delete then frees the reference.
	/// </summary>
	public static void CloseSerialPort(CLComm.CLAllSerial* serialRef)
	{
		SerialPort port = Native.State<SerialReference>(serialRef).Port;
		lock (port)
		{
			port.InUse = false;
			port.Input.Clear();
		}
	}

	public static bool IsBFSerial(CLComm.CLAllSerial* serialRef)
	{
		return Native.State<SerialReference>(serialRef).IsBF;
	}

	public static uint GetSerialIndex(CLComm.CLAllSerial* serialRef)
	{
		return Native.State<SerialReference>(serialRef).Port.Index;
	}

	public static uint GetSerialBoardNumber(CLComm.CLAllSerial* serialRef)
	{
		return Native.State<SerialReference>(serialRef).Port.Board.Number;
	}

	public static void GetSerialSWConnector(CLComm.CLAllSerial* serialRef, uint* swtch, uint* connector)
	{
		Board board = Native.State<SerialReference>(serialRef).Port.Board;
		*swtch = board.Switch;
		*connector = board.Connector;
	}

	/// <summary>
	/// The open port behind a reference, or null for a reference that is not valid.
	/// </summary>
	private static SerialPort Port(CLComm.CLAllSerial* serialRef)
	{
		SerialReference reference = Native.State<SerialReference>(serialRef);
		return reference == null ? null : reference.Port;
	}

	/// <summary>
	/// The loopback takes every byte at once, so a write never waits.
	/// </summary>
	public static int SerialWrite(CLComm.CLAllSerial* serialRef, sbyte* buffer, uint* bufferSize, uint serialTimeout)
	{
		SerialPort port = Port(serialRef);
		if (port == null)
		{
			return -10006;
		}
		lock (port)
		{
			for (uint i = 0; i < *bufferSize; i++)
			{
				port.Input.Enqueue(buffer[i]);
			}
			Monitor.PulseAll(port);
		}
		return 0;
	}

	/// <summary>
	/// Waits until bufferSize bytes are waiting or the time-out has passed, then gives what is
	/// there, up to bufferSize, and sets bufferSize to the count given.
	/// </summary>
	public static int SerialRead(CLComm.CLAllSerial* serialRef, sbyte* buffer, uint* bufferSize, uint serialTimeout)
	{
		SerialPort port = Port(serialRef);
		if (port == null)
		{
			return -10006;
		}
		DateTime deadline = DateTime.UtcNow.AddMilliseconds(serialTimeout);
		lock (port)
		{
			while (port.Input.Count < *bufferSize)
			{
				TimeSpan left = deadline - DateTime.UtcNow;
				if (left <= TimeSpan.Zero || !Monitor.Wait(port, left))
				{
					break;
				}
			}
			bool complete = port.Input.Count >= *bufferSize;
			*bufferSize = Take(port, *bufferSize, buffer);
			return complete ? 0 : -10004;
		}
	}

	private static uint Take(SerialPort port, uint maxBytes, sbyte* buffer)
	{
		uint count = 0;
		while (count < maxBytes && port.Input.Count > 0)
		{
			buffer[count++] = port.Input.Dequeue();
		}
		return count;
	}

	public static int FlushPort(CLComm.CLAllSerial* serialRef)
	{
		SerialPort port = Port(serialRef);
		if (port == null)
		{
			return -10006;
		}
		lock (port)
		{
			port.Input.Clear();
		}
		return 0;
	}

	public static int GetNumBytesAvail(CLComm.CLAllSerial* serialRef, uint* numBytes)
	{
		SerialPort port = Port(serialRef);
		if (port == null)
		{
			return -10006;
		}
		lock (port)
		{
			*numBytes = (uint)port.Input.Count;
		}
		return 0;
	}

	public static int GetSupportedBaudRates(CLComm.CLAllSerial* serialRef, uint* baudRates)
	{
		if (Port(serialRef) == null)
		{
			return -10006;
		}
		*baudRates = SupportedBaudRates;
		return 0;
	}

	/// <summary>
	/// A rate is one flag of the supported set.
	/// </summary>
	private static bool IsSupportedBaudRate(uint baudRate)
	{
		return (baudRate & SupportedBaudRates) != 0 && (baudRate & (baudRate - 1)) == 0;
	}

	public static int SetBaudRate(CLComm.CLAllSerial* serialRef, uint baudRate)
	{
		SerialPort port = Port(serialRef);
		if (port == null)
		{
			return -10006;
		}
		if (!IsSupportedBaudRate(baudRate))
		{
			return -10008;
		}
		port.BaudRate = baudRate;
		return 0;
	}

	public static int BFSerialSettings(CLComm.CLAllSerial* serialRef, uint baudRate, uint dataBits, uint parity, uint stopBits)
	{
		SerialPort port = Port(serialRef);
		if (!IsSupportedBaudRate(baudRate))
		{
			return -1008;
		}
		if (dataBits > 3)
		{
			return -1009;
		}
		if (parity > 2)
		{
			return -1010;
		}
		if (stopBits > 2)
		{
			return -1013;
		}
		port.BaudRate = baudRate;
		port.DataBits = dataBits;
		port.Parity = parity;
		port.StopBits = stopBits;
		return 0;
	}

	public static uint BFGetBaudRate(CLComm.CLAllSerial* serialRef)
	{
		return Port(serialRef).BaudRate;
	}

	/// <summary>
	/// Waits until at least one byte is waiting, then gives up to bufferSize. A cancel, even one
	/// that came before the read, ends the wait with -1015.
	/// </summary>
	public static int BFSerialRead(CLComm.CLAllSerial* serialRef, sbyte* buffer, uint* bufferSize)
	{
		SerialPort port = Port(serialRef);
		lock (port)
		{
			while (port.Input.Count == 0 && !port.CancelRead)
			{
				Monitor.Wait(port);
			}
			if (port.CancelRead)
			{
				port.CancelRead = false;
				*bufferSize = 0;
				return -1015;
			}
			*bufferSize = Take(port, *bufferSize, buffer);
			return 0;
		}
	}

	public static void BFSerialCancelRead(CLComm.CLAllSerial* serialRef)
	{
		SerialPort port = Port(serialRef);
		lock (port)
		{
			port.CancelRead = true;
			Monitor.PulseAll(port);
		}
	}
}
