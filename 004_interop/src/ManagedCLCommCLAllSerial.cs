using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Text;

public partial class ManagedCLCommCLAllSerial : IDisposable
{
	private unsafe CLComm.CLAllSerial* m_clAllSerial;

	/// <summary>
	/// Closes the port before deleting the object, because the close call needs the object to still
	/// exist. The pointer is cleared afterwards, so a closed port no longer reads as initialized and
	/// is never deleted twice.
	/// </summary>
	private unsafe void destroy()
	{
		if (m_clAllSerial != null)
		{
			Module1.CloseSerialPort(m_clAllSerial);
			Module1.@delete(m_clAllSerial);
			m_clAllSerial = null;
		}
	}

	private void throwIfInit()
	{
		if (hasInit())
		{
			throw new InvalidOperationException("The port is already initialized.");
		}
	}

	private void throwIfClosed()
	{
		if (!hasInit())
		{
			throw new InvalidOperationException("The port has not been initialized.");
		}
	}

	/// <summary>
	/// Checks initialization before the extension check, so an uninitialized port reports
	/// InvalidOperationException rather than NotSupportedException.
	/// </summary>
	private void throwIfNoBFSerial()
	{
		if (!hasInit())
		{
			throw new InvalidOperationException("The port has not been initialized.");
		}
		if (!hasBFSerial())
		{
			throw new NotSupportedException("The initialized port does not support the BFSerial extensions.");
		}
	}

	public ManagedCLCommCLAllSerial()
	{
	}

	public static string getErrorText(ManagedCLErrors errorCode)
	{
		return Module1.GetErrorText((int)errorCode);
	}

	public static uint getNumPorts()
	{
		return Module1.GetNumSerialPorts();
	}

	/// <summary>
	/// An index past the last port leaves the three values as they were and raises nothing.
	/// </summary>
	public static void getPortInfo(uint serialIndex, ref string manufacturerName, ref string portID, ref uint version)
	{
		Module1.GetSerialPortInfo(serialIndex, ref manufacturerName, ref portID, ref version);
	}

	public static void bfsVersion(ref uint majorVersion, ref uint minorVersion)
	{
		majorVersion = Module1.GetMajorVersion();
		minorVersion = Module1.GetMinorVersion();
	}

	/// <summary>
	/// The native port is made only when the open succeeds, so a failed init, such as a second
	/// init of a port in use, leaves this object as it was.
	/// </summary>
	public unsafe void serialInit(uint serialIndex)
	{
		CLComm.CLAllSerial* port;
		NativeResult.Check(Module1.SerialInit(serialIndex, &port));
		m_clAllSerial = port;
	}

	public unsafe void bfSerialInit(uint boardNumber)
	{
		CLComm.CLAllSerial* port;
		NativeResult.Check(Module1.BFSerialInit(boardNumber, &port));
		m_clAllSerial = port;
	}

	public unsafe void bfSWConnectorSerialInit(uint swtch, uint connector)
	{
		CLComm.CLAllSerial* port;
		NativeResult.Check(Module1.BFSWConnectorSerialInit(swtch, connector, &port));
		m_clAllSerial = port;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe bool hasInit()
	{
		return m_clAllSerial != null;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe bool hasBFSerial()
	{
		return hasInit() && Module1.IsBFSerial(m_clAllSerial);
	}

	public unsafe uint getSerialIndex()
	{
		throwIfClosed();
		return Module1.GetSerialIndex(m_clAllSerial);
	}

	public unsafe uint getBoardNumber()
	{
		throwIfClosed();
		return Module1.GetSerialBoardNumber(m_clAllSerial);
	}

	public unsafe void getSWConnector(ref uint swtch, ref uint connector)
	{
		throwIfClosed();
		uint boardSwitch, boardConnector;
		Module1.GetSerialSWConnector(m_clAllSerial, &boardSwitch, &boardConnector);
		swtch = boardSwitch;
		connector = boardConnector;
	}

	/// <summary>
	/// Does nothing on a port that was never opened.
	/// </summary>
	public void serialClose()
	{
		destroy();
	}

	/// <summary>
	/// The string goes out one byte a character, as Latin-1.
	/// </summary>
	public uint serialWrite(string message, uint serialTimeout)
	{
		return serialWrite((sbyte[])(Array)Encoding.Latin1.GetBytes(message), serialTimeout);
	}

	public unsafe uint serialWrite(sbyte[] buffer, uint serialTimeout)
	{
		uint size = (uint)buffer.Length;
		fixed (sbyte* data = buffer)
		{
			NativeResult.Check(Module1.SerialWrite(m_clAllSerial, data, &size, serialTimeout));
		}
		return size;
	}

	/// <summary>
	/// Reads up to numBytes and gives the native code with what did arrive.
	/// </summary>
	private unsafe int read(uint numBytes, uint serialTimeout, out sbyte[] bytesRead)
	{
		sbyte[] buffer = new sbyte[numBytes];
		uint size = numBytes;
		int code;
		fixed (sbyte* data = buffer)
		{
			code = Module1.SerialRead(m_clAllSerial, data, &size, serialTimeout);
		}
		Array.Resize(ref buffer, (int)size);
		bytesRead = buffer;
		return code;
	}

	public sbyte[] serialRead(uint numBytes, uint serialTimeout)
	{
		sbyte[] bytesRead;
		NativeResult.Check(read(numBytes, serialTimeout, out bytesRead));
		return bytesRead;
	}

	public string serialReadString(uint numBytes, uint serialTimeout)
	{
		return Encoding.Latin1.GetString((byte[])(Array)serialRead(numBytes, serialTimeout));
	}

	/// <summary>
	/// A time-out sets the flag instead of throwing, and what did arrive is given back.
	/// </summary>
	public sbyte[] serialReadEx(uint numBytes, uint serialTimeout, ref bool timeoutExceeded)
	{
		sbyte[] bytesRead;
		int code = read(numBytes, serialTimeout, out bytesRead);
		timeoutExceeded = code == (int)ManagedCLErrors.CLErrTimeout;
		if (!timeoutExceeded)
		{
			NativeResult.Check(code);
		}
		return bytesRead;
	}

	public string serialReadStringEx(uint numBytes, uint serialTimeout, ref bool timeoutExceeded)
	{
		return Encoding.Latin1.GetString((byte[])(Array)serialReadEx(numBytes, serialTimeout, ref timeoutExceeded));
	}

	public unsafe void flushPort()
	{
		NativeResult.Check(Module1.FlushPort(m_clAllSerial));
	}

	public unsafe uint getNumBytesAvail()
	{
		uint numBytes;
		NativeResult.Check(Module1.GetNumBytesAvail(m_clAllSerial, &numBytes));
		return numBytes;
	}

	public unsafe uint getSupportedBaudRates()
	{
		uint baudRates;
		NativeResult.Check(Module1.GetSupportedBaudRates(m_clAllSerial, &baudRates));
		return baudRates;
	}

	public unsafe void setBaudRate(ManagedCLBaudRate baudRate)
	{
		NativeResult.Check(Module1.SetBaudRate(m_clAllSerial, (uint)baudRate));
	}

	public unsafe void bfSerialSettings(ManagedCLBaudRate baudRate, ManagedCLDataBits dataBits, ManagedCLParity parity, ManagedCLStopBits stopBits)
	{
		throwIfNoBFSerial();
		NativeResult.Check(Module1.BFSerialSettings(m_clAllSerial, (uint)baudRate, (uint)dataBits, (uint)parity, (uint)stopBits));
	}

	/// <summary>
	/// Waits until at least one byte is waiting, then gives up to maxBytes. A cancel from another
	/// thread ends the wait with OperationCanceledException.
	/// </summary>
	public unsafe sbyte[] bfSerialRead(uint maxBytes)
	{
		throwIfNoBFSerial();
		sbyte[] buffer = new sbyte[maxBytes];
		uint size = maxBytes;
		fixed (sbyte* data = buffer)
		{
			NativeResult.Check(Module1.BFSerialRead(m_clAllSerial, data, &size));
		}
		Array.Resize(ref buffer, (int)size);
		return buffer;
	}

	public string bfSerialReadString(uint maxBytes)
	{
		return Encoding.Latin1.GetString((byte[])(Array)bfSerialRead(maxBytes));
	}

	public unsafe void bfSerialCancelRead()
	{
		throwIfNoBFSerial();
		Module1.BFSerialCancelRead(m_clAllSerial);
	}

	public unsafe ManagedCLBaudRate bfGetBaudRate()
	{
		throwIfNoBFSerial();
		return (ManagedCLBaudRate)Module1.BFGetBaudRate(m_clAllSerial);
	}

	/// <summary>
	/// The port is closed only on an explicit Dispose.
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
