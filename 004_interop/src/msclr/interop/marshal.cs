/*
 * Ties native allocations to IDisposable objects. marshal_context keeps a list of objects and,
 * when it is disposed, disposes each one that is IDisposable. The marshaler and the buffer handle
 * each free their single native block in Dispose. UnicodeStringMarshaler copies a string into
 * HGlobal memory as UTF-16 and hands the pointer to the caller's slot, where it stays valid only
 * until the marshaler is disposed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace msclr.interop
{
	internal class context_node_base
	{
		public context_node_base()
		{
		}

		public static bool _Needs_Context = true;
	}

	internal class marshal_context : IDisposable
	{
		internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

		public marshal_context()
		{
		}

		private void CleanUp()
		{
			// Items are disposed in the order they were added, and items that are not IDisposable
			// are skipped.
			foreach (object item in _clean_up_list)
			{
				IDisposable disposable = item as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				CleanUp();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	internal class UnmanagedBufferHandle : context_node_base, IDisposable
	{
		private unsafe sbyte* _ptr;

		private unsafe void FreeOnFinalize()
		{
			Module1.FreeBuffer(_ptr);
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Both branches free the buffer: Dispose(true) frees it directly and Dispose(false)
			// frees it through FreeOnFinalize.
			if (disposing)
			{
				Module1.FreeBuffer(_ptr);
			}
			else
			{
				FreeOnFinalize();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	internal class UnicodeStringMarshaler : context_node_base, IDisposable
	{
		private IntPtr _ip;

		public unsafe UnicodeStringMarshaler(char** _to_object, string _from_object)
		{
			// For a null string, StringToHGlobalUni returns IntPtr.Zero, so the caller receives a
			// null pointer and FreeString later frees nothing.
			_ip = Marshal.StringToHGlobalUni(_from_object);
			*_to_object = (char*)_ip.ToPointer();
		}

		private void FreeString()
		{
			// A zero handle means nothing was allocated, so there is nothing to free. The handle
			// is reset after freeing, so a second Dispose frees nothing.
			if (_ip != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(_ip);
				_ip = IntPtr.Zero;
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			FreeString();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
