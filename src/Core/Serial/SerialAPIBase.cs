/*
 * Holds what the serial back ends share: the native DCB and COMMTIMEOUTS layouts, Win32 constants,
 * and the port handle in hComm_. Derived Open methods set the handle and Close methods return it
 * to INVALID_HANDLE_VALUE. GetTimeoutStructure turns TimeSpan timeouts into a COMMTIMEOUTS record
 * for the derived timeout setters.
 */
using System;
using System.Runtime.InteropServices;

namespace Galsabex.Payments.Core.Serial
{
    /// <summary>
    /// Common serial definitions and functions.
    /// </summary>
    internal class SerialAPIBase
    {
        #region DCS Device Control Block
		
		//http://msdn.microsoft.com/library/default.asp?url=/library/en-us/dv_withotc/html/wc_dcb.asp
        [StructLayout(LayoutKind.Sequential)]
        protected struct DCB
        {
            /// <summary>
            /// The sequential layout must match the native DCB field for field, because
            /// GetCommState and SetCommState marshal it by reference; flags packs the native bit
            /// fields into one 32-bit word.
            /// </summary>
            public int DCBlength;
            public int BaudRate;
            public UInt32 flags;
           
            public UInt16 wReserved; 
            public UInt16 XonLim;
            public UInt16 XoffLim;
            public Byte ByteSize;
            public Byte Parity;
            public Byte StopBits;
            public Byte XonChar;
            public Byte XoffChar;
            public Byte ErrorChar;
            public Byte EofChar;
            public Byte EvtChar;
            public UInt16 wReserved1;
        }       
        #endregion

		#region COMMTIMEOUTS Communication Timeout Record
		
		// http://msdn.microsoft.com/library/default.asp?url=/library/en-us/wceserial5/htm/_wcesdk_communication_timeout_record.asp

        [StructLayout(LayoutKind.Sequential)]
        protected struct COMMTIMEOUTS
        {
            public UInt32 ReadIntervalTimeout;					//max time betwee reads
            public UInt32 ReadTotalTimeoutMultiplier;			//multiplier of characters.
            public UInt32 ReadTotalTimeoutConstant;				//constant in milliseconds.
            public UInt32 WriteTotalTimeoutMultiplier;			//multiplier of characters.
            public UInt32 WriteTotalTimeoutConstant;			//constant in milliseconds.
        }
        #endregion

        /// <summary>
        /// Only the total constants are used: the interval and both multipliers are 0, so the wait
        /// does not grow with the byte count. Zero gives 0 (no timeout), and MaxValue or MinValue
        /// give MAXDWORD. Anything else becomes whole milliseconds, e.g. 1.75 s gives 1750 and
        /// 250.9 ms gives 250.
        /// </summary>
        protected static COMMTIMEOUTS GetTimeoutStructure(TimeSpan readTimeout, TimeSpan writeTimeout)
        {
            COMMTIMEOUTS cto = new COMMTIMEOUTS();

            cto.ReadIntervalTimeout = 0; //max time between reads in milliseconds

            if (readTimeout == TimeSpan.Zero)
            {
                cto.ReadTotalTimeoutConstant = 0; //no timeout
            }
            else if (readTimeout == TimeSpan.MaxValue || readTimeout == TimeSpan.MinValue)
            {
                cto.ReadTotalTimeoutConstant = MAXDWORD;
            }
            else
            {
                cto.ReadTotalTimeoutConstant = (uint)readTimeout.TotalMilliseconds;
            }

            cto.ReadTotalTimeoutMultiplier  = 0;
            cto.WriteTotalTimeoutMultiplier = 0;

            if (writeTimeout == TimeSpan.Zero)
            {
                cto.WriteTotalTimeoutConstant = 0; //no timeout
            }
            else if (writeTimeout == TimeSpan.MaxValue || writeTimeout == TimeSpan.MinValue)
            {
                cto.WriteTotalTimeoutConstant = MAXDWORD;
            }
            else
            {
                cto.WriteTotalTimeoutConstant = (uint)writeTimeout.TotalMilliseconds;
            }

            return cto;
        }

        protected const uint MAXDWORD = 0XFFFFFFFF;
        protected const uint GENERIC_READ = 0x80000000;
        protected const uint GENERIC_WRITE = 0x40000000;
        protected const int OPEN_EXISTING = 3;
        protected const int INVALID_HANDLE_VALUE = -1;
        protected const int ERROR_INVALID_DATA = 0x000D;

        /// <summary>
        /// The native handle as an int. The value -1 means no port is open, which Connected and the
        /// derived Read and Write test.
        /// </summary>
        protected int hComm_	= INVALID_HANDLE_VALUE;

        public bool Connected
        {
            get { return hComm_ != INVALID_HANDLE_VALUE; }
        }
    }
}
