/*
 * Implements IWinAPI for desktop Windows by passing each call unchanged to the kernel32 export of
 * the same name through P/Invoke. Callers therefore get raw Win32 results: event handles, wait
 * codes, and ints that are nonzero on success. The private externs carry a "32" suffix so they
 * don't clash with the public interface methods that have the same signatures. EntryPoint maps
 * each one back to the real export name.
 */
using System;
using System.Runtime.InteropServices;

namespace Galsabex.Payments.Core.DeviceIndependent
{
	/// <summary>
	/// Implements the IWinAPI interface for Win32 platforms.
	/// </summary>
	public class Win32API : IWinAPI
	{
		/// <summary>
		/// milliseconds is the Win32 wait timeout, and the returned int is the native wait result
		/// code, passed back without interpretation.
		/// </summary>
		[DllImport("kernel32", EntryPoint="WaitForSingleObject", SetLastError=true)]
		private static extern int WaitForSingleObject32(IntPtr handle, int milliseconds);

		/// <summary>
		/// manualReset and initialState are Win32 BOOLs passed as ints, where zero means false and
		/// any other value means true. A zero IntPtr return means creation failed.
		/// </summary>
		[DllImport("kernel32", EntryPoint="CreateEvent", SetLastError=true)]
		private static extern IntPtr CreateEvent32(IntPtr eventAttributes, int manualReset, int initialState, string name);

		[DllImport("kernel32", EntryPoint="ResetEvent", SetLastError=true)]
		private static extern int ResetEvent32(IntPtr hEvent);

		[DllImport("kernel32", EntryPoint="SetEvent", SetLastError=true)]
		private static extern int SetEvent32(IntPtr hEvent);

		[DllImport("kernel32", EntryPoint="PulseEvent", SetLastError=true)]
		private static extern int PulseEvent32(IntPtr hEvent);

		[DllImport("kernel32", EntryPoint="CloseHandle", SetLastError=true)]
		private static extern int CloseHandle32(IntPtr handle);

		[DllImport("kernel32", EntryPoint="GetLastError", SetLastError=true)]
		private static extern int GetLastError32();

		#region IWinAPI implementation methods

		/// <summary>
		/// Each public method is a one-line pass-through. Callers that hold an IWinAPI can
		/// therefore swap in WinCEAPI without changing call sites.
		/// </summary>
		public int WaitForSingleObject(IntPtr handle, int milliseconds)
		{
			return WaitForSingleObject32(handle, milliseconds);
		}

		public IntPtr CreateEvent(IntPtr eventAttributes, int manualReset, int initialState, string name)
		{
			return CreateEvent32(eventAttributes, manualReset, initialState, name);
		}

		public int SetEvent(IntPtr handle)
		{
			return SetEvent32(handle);
		}

		public int ResetEvent(IntPtr handle)
		{
			return ResetEvent32(handle);
		}

		public int PulseEvent(IntPtr handle)
		{
			return PulseEvent32(handle);
		}

		public int CloseHandle(IntPtr handle)
		{
			return CloseHandle32(handle);
		}

		public int GetLastError()
		{
			return GetLastError32();
		}

		#endregion IWinAPI implementation methods
	}
}
