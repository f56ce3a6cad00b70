using System;
using System.Runtime.InteropServices;

public class ManagedCXPRegDevice : IDisposable
{
	private unsafe CXPReg.Device* m_device;

	/// <summary>
	/// The native device is made here and kept for this object's life, so Close and a later Open
	/// act on the same device.
	/// </summary>
	public unsafe ManagedCXPRegDevice()
	{
		m_device = Module1.NewCxpDevice();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe bool isOpen()
	{
		return Module1.IsCxpDeviceOpen(m_device);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe bool isCxp()
	{
		return Module1.IsCxpBoard(m_device);
	}

	public unsafe uint getBoardNumber()
	{
		uint boardNumber, swtch, connector;
		NativeResult.Check(Module1.GetCxpBoard(m_device, &boardNumber, &swtch, &connector));
		return boardNumber;
	}

	public unsafe void getBoardSWConnector(ref uint Switch, ref uint Connector)
	{
		uint boardNumber, swtch, connector;
		NativeResult.Check(Module1.GetCxpBoard(m_device, &boardNumber, &swtch, &connector));
		Switch = swtch;
		Connector = connector;
	}

	public unsafe void open(uint boardNumber)
	{
		NativeResult.Check(Module1.OpenCxpDevice(m_device, boardNumber));
	}

	public unsafe void openSWConnector(uint Switch, uint Connector)
	{
		NativeResult.Check(Module1.OpenCxpDeviceSWConnector(m_device, Switch, Connector));
	}

	public unsafe void close()
	{
		Module1.CloseCxpDevice(m_device);
	}

	/// <summary>
	/// The calls without a link use link 0, the master link.
	/// </summary>
	public uint readReg(uint address)
	{
		return readReg(0, address);
	}

	public unsafe uint readReg(uint link, uint address)
	{
		uint value;
		NativeResult.Check(Module1.CxpReadReg(m_device, link, address, &value));
		return value;
	}

	public void writeReg(uint address, uint value)
	{
		writeReg(0, address, value);
	}

	public unsafe void writeReg(uint link, uint address, uint value)
	{
		NativeResult.Check(Module1.CxpWriteReg(m_device, link, address, value));
	}

	public byte[] readData(uint address, uint bytes)
	{
		return readData(0, address, bytes);
	}

	public unsafe byte[] readData(uint link, uint address, uint bytes)
	{
		byte[] data = new byte[bytes];
		fixed (byte* buffer = data)
		{
			NativeResult.Check(Module1.CxpReadData(m_device, link, address, buffer, bytes));
		}
		return data;
	}

	public void writeData(uint address, byte[] data)
	{
		writeData(0, address, data);
	}

	public unsafe void writeData(uint link, uint address, byte[] data)
	{
		fixed (byte* buffer = data)
		{
			NativeResult.Check(Module1.CxpWriteData(m_device, link, address, buffer, (uint)data.Length));
		}
	}

	/// <summary>
	/// Closes the device before freeing it. The pointer is cleared after, so a second Dispose
	/// releases nothing.
	/// </summary>
	private unsafe void destroy()
	{
		if (m_device != null)
		{
			Module1.CloseCxpDevice(m_device);
			Module1.@delete(m_device);
			m_device = null;
		}
	}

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
