/*
 * Implements IWinAPI for Windows CE through coredll.dll. The wait, create, close and last-error
 * calls are forwarded directly to their exports. Set, reset and pulse are all routed through the
 * single EventModify export, which is told which action to perform by an EventAction code. Return
 * values are passed back raw, as in Win32API.
 */
using System;
using System.Runtime.InteropServices;

namespace Galsabex.Payments.Core.DeviceIndependent
{
	/// <summary>
	/// Implements the IWinAPI interface for WinCE platforms.
	/// </summary>
	public class WinCEAPI : IWinAPI
	{
		#region Interface for WinCE

		[DllImport("coredll.dll", EntryPoint="WaitForSingleObject", SetLastError=true)]
		private static extern int WaitForSingleObjectCE(IntPtr handle, int milliseconds);

		[DllImport("coredll.dll", EntryPoint="CreateEvent", SetLastError=true)]
		private static extern IntPtr CreateEventCE(IntPtr attr, int manualReset, int state, string name);

		[DllImport("coredll.dll", EntryPoint="EventModify", SetLastError=true)]
		private static extern int EventModify(IntPtr handle, EventAction action);

		[DllImport("coredll.dll", EntryPoint="CloseHandle", SetLastError=true)]
		private static extern int CloseHandleCE(IntPtr handle);

		[DllImport("coredll.dll", EntryPoint="GetLastError", SetLastError=true)]
		private static extern int GetLastErrorCE();

		/// <summary>
		/// The underlying type is uint so that the value marshals as the unsigned native action
		/// parameter of EventModify.
		/// </summary>
		private enum EventAction : uint
		{
			EVENT_PULSE=0x1,
			EVENT_RESET=0x2,
			EVENT_SET=0x3
		}

		#endregion Interface for WinCE

		#region IWinAPI implementation methods

		public int WaitForSingleObject(IntPtr handle, int milliseconds)
		{
			return WaitForSingleObjectCE(handle, milliseconds);
		}

		public IntPtr CreateEvent(IntPtr eventAttributes, int manualReset, int initialState, string name)
		{
			return CreateEventCE(eventAttributes, manualReset, initialState, name);
		}

		/// <summary>
		/// SetEvent, ResetEvent and PulseEvent differ only in the EventAction they pass, so each
		/// returns EventModify's result unchanged.
		/// </summary>
		public int SetEvent(IntPtr handle)
		{
			return EventModify(handle, EventAction.EVENT_SET);
		}

		public int ResetEvent(IntPtr handle)
		{
			return EventModify(handle, EventAction.EVENT_RESET);
		}

		public int PulseEvent(IntPtr handle)
		{
			return EventModify(handle, EventAction.EVENT_PULSE);
		}

		public int CloseHandle(IntPtr handle)
		{
			return CloseHandleCE(handle);
		}

		public int GetLastError()
		{
			return GetLastErrorCE();
		}

		#endregion IWinAPI implementation methods
	}
}
