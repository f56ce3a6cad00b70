using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

public partial class ManagedCLCommCLAllSerial : IDisposable
{
	private unsafe CLComm.CLAllSerial* m_clAllSerial;

	/// <summary>
	/// Closes the port before deleting the object, because the close call needs the object to still
	/// exist. The pointer is not cleared afterwards.
	/// </summary>
	private unsafe void destroy()
	{
		if (m_clAllSerial != null)
		{
			Module1.CloseSerialPort(m_clAllSerial);
			Module1.@delete((void*)m_clAllSerial);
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
