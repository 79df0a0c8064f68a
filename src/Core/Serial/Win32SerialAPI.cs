/*
 * Drives a serial port on desktop Windows through kernel32 calls. Open opens the device
 * exclusively, reads its DCB, overwrites baud rate, flags, parity, byte size and stop bits, and
 * writes it back. If any step after opening fails, it closes the handle and rethrows. The
 * inherited hComm_ carries the handle to Read, Write, the timeout setter, the line-control
 * properties and Close. Read and Write are single blocking calls that throw SerialException with
 * the system error code when the call fails.
 */
using System;
using System.Runtime.InteropServices;

namespace Galsabex.Payments.Core.Serial
{
	/// <summary>
	/// Summary description for SerialAPI_Win32.
	/// </summary>
	internal class Win32SerialAPI : SerialAPIBase, ISerialAPI
	{
		#region DLL import functions for Win32

		/// <summary>
		/// Returns the handle as IntPtr; Open stores it with ToInt32 in hComm_.
		/// </summary>
		[DllImport("kernel32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		private static extern IntPtr CreateFile(string lpFileName,
			uint dwDesiredAccess,
			uint dwShareMode,
			IntPtr lpSecurityAttributes,
			uint dwCreationDisposition,
			uint dwFlagsAndAttributes,
			IntPtr hTemplateFile);
		//doc: http://msdn.microsoft.com/library/default.asp?url=/library/en-us/FILEIO/base/createfile.asp

		[DllImport("kernel32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		private static extern bool GetCommState(int hFile, ref DCB lpDCB); //doc: http://msdn.microsoft.com/library/default.asp?url=/library/en-us/wceserial5/htm/_wcesdk_get_comm_state_dll.asp

		[DllImport("kernel32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		private static extern bool BuildCommDCB(string lpDef, ref DCB lpDCB); //doc: http://msdn.microsoft.com/library/default.asp?url=/library/en-us/wceserial5/htm/_wcesdk_build_comm_dcb.asp

		[DllImport("kernel32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		private static extern bool SetCommState(int hFile, ref DCB lpDCB); //doc: http://msdn.microsoft.com/library/default.asp?url=/library/en-us/wceserial5/htm/_wcesdk_set_comm_state_dll.asp

		[DllImport("kernel32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		private static extern bool GetCommTimeouts(int hFile, ref COMMTIMEOUTS lpCommTimeouts);

		[DllImport("kernel32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		private static extern bool SetCommTimeouts(int hFile, ref COMMTIMEOUTS lpCommTimeouts); //doc http://msdn.microsoft.com/library/default.asp?url=/library/en-us/wceserial5/htm/_wcesdk_get_comm_timeouts_dll.asp

		[DllImport("kernel32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		private static extern bool ReadFile(int hFile, byte[] lpBuffer, int nNumberOfBytesToRead, ref int lpNumberOfBytesRead, IntPtr lpOverlapped);

		[DllImport("kernel32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		private static extern bool WriteFile(int hFile, byte[] lpBuffer, int nNumberOfBytesToWrite, ref int lpNumberOfBytesWritten, IntPtr lpOverlapped);

		[DllImport("kernel32.dll")]
		private static extern bool CloseHandle(int hObject);

		[DllImport("kernel32.dll")]
		private static extern uint GetLastError();

		[DllImport("kernel32.dll")]
		private static extern bool EscapeCommFunction(int hFile, uint dwFunc);

		[DllImport("kernel32.dll")]
		private static extern bool GetCommModemStatus(int hFile, ref uint lpdwModemStat);
		#endregion

		#region SerialAPIBase overrides

		/// <summary>
		/// With both multipliers at 0, each ReadFile or WriteFile waits at most the constant,
		/// whatever count is requested; the handle must already be open.
		/// </summary>
		public void SetCommunicationTimeouts(TimeSpan readTotalTimeoutConstant, TimeSpan writeTotalTimeoutConstant)
		{
            COMMTIMEOUTS cto = GetTimeoutStructure(readTotalTimeoutConstant, writeTotalTimeoutConstant);
    
			SetCommTimeouts(hComm_, ref cto);
		}

        /// <summary>
        /// System call to configure the serial port.
        /// </summary>
        /// <param name="serialPort">Serial port name e.g. "COM1"</param>
        /// <param name="baudRate">Unsigned 32-bit serial baud rate 2400, 4800, 9600, 19200, 38400, 56000, 57600, 115200, 128000, 256000</param>
        /// <param name="byteSize">The number of bits per byte, the range is 7 to 8</param>
        /// <param name="parity">The parity, 0 None, 1 Odd, 2 Even</param>
        /// <param name="stopBits">The number of stop bits 1, 2</param>
        public void Open(string serialPort, int baudRate, ByteSize byteSize, Parity parity, StopBits stopBits)
        {
            // GetCommState fills this block from the port, so fields not set below keep the
            // driver's current values.
            DCB dcb = new DCB(); //device control block (http://msdn.microsoft.com/library/default.asp?url=/library/en-us/dv_withotc/html/wc_dcb.asp)

			// The device-namespace prefix turns "COM1" into \\.\COM1, a form that also opens ports
			// numbered above 9.
			hComm_	= CreateFile(@"\\.\" + serialPort).ToInt32();

			if (hComm_ == INVALID_HANDLE_VALUE)
			{
                throw new SerialException("Serial port cannot be initialised: " + GetLastError());	
			}

			try
			{
   
			    if (!GetCommState(hComm_, ref dcb)) 
			    {
					throw new SerialException("Unable to gain exclusive access to the serial device: " + GetLastError());	
			    }

			    dcb.BaudRate	= baudRate;

				// Clearing flags drops every bit GetCommState returned, including the flow-control
				// settings. Only fBinary is left, plus fParity when parity is used.
				dcb.flags		= 0;
				dcb.flags	   |= 1;	// fBinary = 1 otherwise we can't use event char

				// Any Parity value above No turns parity checking on.
				if (parity > Parity.No) //no parity if none
				{
					dcb.flags	|= 2; 	// fParity = 1
				}

				// These enum values are written as raw bytes, so they must equal the codes the DCB
				// expects.
				dcb.Parity		= (byte)parity;
			    dcb.ByteSize	= (byte)byteSize;
			    dcb.StopBits	= (byte)stopBits;

			    if (!SetCommState(hComm_, ref dcb)) 
			    {
				    uint lastSysError = GetLastError();

					// ERROR_INVALID_DATA means the driver refused the values; any other error is
					// reported by its number.
					if(lastSysError == ERROR_INVALID_DATA)
				    {
						throw new SerialException("Comm port settings are invalid");	
				    }
				    else
				    {
						throw new SerialException("Unable to gain exclusive access to the serial device: " + lastSysError);	
				    }
			    }
			}
			catch
			{
				// Releases the handle so a failed Open leaves Connected false; the bare throw
				// keeps the original exception.
				Close();
				throw;
			}
		}


		public void Close()
		{
			// The check lets Close be called again without a second CloseHandle.
			if(hComm_ != INVALID_HANDLE_VALUE)
			{
				CloseHandle(hComm_);
				hComm_		   = INVALID_HANDLE_VALUE; 
			}
		}

		// Read bytes from serial
		public ByteArray Read(int numBytes)
		{
			// Returns between 0 and numBytes bytes, because ReadFile stops when the read timeout
			// runs out. For example, asking for 10 bytes when 4 arrive in time gives 4.
			ByteArray baReceivedBytes = new ByteArray();

			if (hComm_ != INVALID_HANDLE_VALUE)
			{
				int nBytesRead = 0;
				byte[] bytesbuffer = new byte[numBytes];
				if (!ReadFile(hComm_, bytesbuffer, numBytes, ref nBytesRead, IntPtr.Zero))
				{
					throw new SerialException("Serial port read failure: " + GetLastError());	
				}

				// Appends nBytesRead from read buffer
				baReceivedBytes.Append(bytesbuffer, 0, nBytesRead);
			}
			else
			{
				throw new SerialException("Attempt to read from closed port");
			}

			return baReceivedBytes;
		}

		// Write all bytes to serial
		public int Write(byte[] writeBytes)
		{
			// Returns the count WriteFile reports, which can fall short of writeBytes.Length when
			// the write timeout runs out.
			int nBytesWritten = 0; 
			if (hComm_ != INVALID_HANDLE_VALUE)
			{
				if (!WriteFile(hComm_, writeBytes, writeBytes.Length, ref nBytesWritten, IntPtr.Zero))
				{
					throw new SerialException("Serial port write failure: " + GetLastError());	
				}
			}
			else
			{
				throw new SerialException("Attempt to write to closed port");
			}

			return nBytesWritten;
		}

		public bool DTR
		{
			set
			{
				// DTR and RTS are write-only; EscapeCommFunction raises or drops the line on the
				// open handle.
				if(value)
				{
					EscapeCommFunction(hComm_, SETDTR);
				}
				else
				{
					EscapeCommFunction(hComm_, CLRDTR);
				}
			}
		}

		public bool RTS
		{
			set
			{
				if(value)
				{
					EscapeCommFunction(hComm_, SETRTS);
				}
				else
				{
					EscapeCommFunction(hComm_, CLRRTS);
				}
			}
		}

        public bool CTS
        {
            get
            {
                // False both when the line is low and when GetCommModemStatus fails.
                bool result = false;
                uint lpdwModemStat = 0;

                if (GetCommModemStatus(hComm_, ref lpdwModemStat))
                {
                    if ((lpdwModemStat & MS_CTS_ON) == MS_CTS_ON)
                        result = true;
                }

                return result;
            }
        }

        public bool DSR
        {
            get
            {
                bool result = false;
                uint lpdwModemStat = 0;

                if (GetCommModemStatus(hComm_, ref lpdwModemStat))
                {
                    if ((lpdwModemStat & MS_DSR_ON) == MS_DSR_ON)
                        result = true;
                }

                return result;
            }
        }

        #endregion

        #region Serial port management methods
        /// <summary>
        /// Open the serial port for read.
        /// </summary>
        /// <returns>Returns the handle of the serial object. INVALID_HANDLE_VALUE if it failed.</returns>
        protected IntPtr CreateFile(string fileName)
        {
            // Share mode 0 asks for exclusive access, so a port already open elsewhere fails here.
            // Flags 0 means non-overlapped I/O, which is why ReadFile and WriteFile pass
            // IntPtr.Zero.
            return CreateFile(fileName,
                                GENERIC_READ | GENERIC_WRITE,
                                0,
                                IntPtr.Zero,
                                OPEN_EXISTING,
                                0,
                                IntPtr.Zero);
        }
        #endregion

        /// <summary>
        /// Function codes for EscapeCommFunction.
        /// </summary>
        private const int SETXOFF = 1;
        private const int SETXON = 2;
        private const int SETRTS = 3;
        private const int CLRRTS = 4;
        private const int SETDTR = 5;
        private const int CLRDTR = 6;
        private const int RESETDEV = 7;
        private const int SETBREAK = 8;
        private const int CLRBREAK = 9;

        /// <summary>
        /// Bit masks tested against the modem status word.
        /// </summary>
        private const uint MS_CTS_ON = 0x0010;
        private const uint MS_DSR_ON = 0x0020;
    }
}
