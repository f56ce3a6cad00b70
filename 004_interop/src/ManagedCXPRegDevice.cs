using System;
using System.Runtime.InteropServices;

public class ManagedCXPRegDevice : IDisposable
{
	private unsafe CXPReg.Device* m_device;

	/// <summary>
	/// Closes the device before freeing it. A null pointer means nothing was opened, so nothing is
	/// released.
	/// </summary>
	private unsafe void destroy()
	{
		if (m_device != null)
		{
			Module1.CloseCxpDevice(m_device);
			Module1.@delete((void*)m_device);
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
