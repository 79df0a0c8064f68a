/*
 * Exposes Win32-style event synchronisation through an interface: event handles are created,
 * signalled, reset, waited on and closed, with integer results and a separate last-error query.
 */
using System;

namespace Galsabex.Payments.Core.DeviceIndependent
{
    public interface IWinAPI
    {
        int WaitForSingleObject(IntPtr handle, int milliseconds);

        IntPtr CreateEvent(IntPtr eventAttributes, int manualReset, int initialState, string name);

        int SetEvent(IntPtr handle);

        int ResetEvent(IntPtr handle);

        int PulseEvent(IntPtr handle);

        int CloseHandle(IntPtr handle);

        int GetLastError();
    }
}
