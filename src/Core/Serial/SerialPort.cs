using System;
using System.Text;

using Galsabex.Payments.Core;
using Galsabex.Payments.Core.Logging;

namespace Galsabex.Payments.Core.Serial
{
    /// <summary>
    /// Serial port facade that picks an implementation from the port name and platform and forwards
    /// all I/O to it.
    /// </summary>
    public class SerialPort
    {
        private ISerialAPI impl_ = null;
        private string serialPort_ = "COM1";
        private int baudRate_ = 19200;
        private Parity parity_ = Parity.No;
        private ByteSize byteSize_ = ByteSize.EightBit;
        private StopBits stopBits_ = StopBits.One;
        private TimeSpan readTimeout_ = TimeSpan.FromMilliseconds(15);
        private TimeSpan writeTimeout_ = TimeSpan.Zero;

        public SerialPort()
        {
            // Opens with the field defaults: COM1, 19200 baud, 8 data bits, no parity, one stop
            // bit.
            Open(
                serialPort_,
                baudRate_,
                byteSize_,
                parity_,
                stopBits_
                );

            // Timeouts are set after Open because the setters call into impl_, which Open creates.
            ReadTimeout = readTimeout_;
            WriteTimeout = writeTimeout_;
        }

        public SerialPort(
            string serialPort
            )
        {
            Open(
                serialPort,
                baudRate_,
                byteSize_,
                parity_,
                stopBits_
                );
            ReadTimeout = readTimeout_;
            WriteTimeout = writeTimeout_;
        }

        public SerialPort(
            string serialPort,
            int baudRate,
            ByteSize byteSize,
            Parity parity,
            StopBits stopBits
            )
        {
            Open(
                serialPort,
                baudRate,
                byteSize,
                parity,
                stopBits
                );
            ReadTimeout = readTimeout_;
            WriteTimeout = writeTimeout_;
        }

        public SerialPort(
            string serialPort,
            int baudRate,
            ByteSize byteSize,
            Parity parity,
            StopBits stopBits,
            TimeSpan readTimeout,
            TimeSpan writeTimeout
            )
        {
            Open(
                serialPort,
                baudRate,
                byteSize,
                parity,
                stopBits
                );
            ReadTimeout = readTimeout;
            WriteTimeout = writeTimeout;
        }

        #region core API functions
        private void Open(
            string serialPort,
            int baudRate,
            ByteSize byteSize,
            Parity parity,
            StopBits stopBits
            )
        {
            serialPort_ = serialPort;
            baudRate_ = baudRate;
            parity_ = parity;
            byteSize_ = byteSize;
            stopBits_ = stopBits;

            // Any port name starting with "emulator", in any case, selects the emulator instead of
            // real hardware.
            if (serialPort_.ToLower().StartsWith("emulator"))
            {
                impl_ = new WinEmulatorAPI();
            }
            else
            {
                // Windows CE needs its own serial API; every other platform uses the Win32 one.
                if (Environment.OSVersion.Platform == PlatformID.WinCE)
                {
                    impl_ = new WinCESerialAPI();
                }
                else
                {
                    impl_ = new Win32SerialAPI();
                }
            }

            // Open on the implementation runs after impl_ is assigned; if it throws, impl_ stays
            // set but the constructor fails.
            impl_.Open(
                serialPort_,
                baudRate_,
                byteSize_,
                parity_,
                stopBits_
                );
        }


        // close down the communication port
        public void Dispose()
        {
            // Guards only against a null impl_; it does not clear the field, so calling this twice
            // calls Close twice.
            if (impl_ != null)
            {
                impl_.Close();
            }
        }

        /// <summary>
        /// Write text in ascii to serial port
        /// </summary>
        /// <param name="text">The text to write (ascii)</param>
        /// <returns>the number of bytes written</returns>
        public int WriteAscii(string text)
        {
            // Characters outside ASCII are replaced by the encoder, so the byte count equals the
            // string length.
            return impl_.Write(ASCIIEncoding.ASCII.GetBytes(text));
        }

        /// <summary>
        /// Write bytes to serial port
        /// </summary>
        /// <param name="bytes">The bytes to write</param>
        /// <returns>the number of bytes written</returns>
        public int Write(ByteArray bytes)
        {
            return impl_.Write(bytes.Bytes);
        }

        /// <summary>
        /// Write bytes to serial port
        /// </summary>
        /// <param name="bytes">The bytes to write</param>
        /// <returns>the number of bytes written</returns>
        public int Write(byte[] bytes)
        {
            return impl_.Write(bytes);
        }

        /// <summary>
        /// Reads bytes from serial port.
        /// </summary>
        /// <param name="numBytes">The number of bytes to read</param>
        /// <remarks>
        /// Returns an empty array if request cannot be satisified.
        /// </remarks>
        /// <returns>The requested bytes or empty array otherwise</returns>
        public ByteArray Read(int numBytes)
        {
            return impl_.Read(numBytes);
        }

        public string ReadAscii(int numChars)
        {
            string result = "";

            ByteArray buffer = impl_.Read(numChars);
            // An empty read returns an empty string rather than null.
            if (buffer.Count > 0)
            {
                result = ASCIIEncoding.ASCII.GetString(buffer.Bytes, 0, buffer.Count);
            }

            return result;
        }
        #endregion

        #region port state
        public string Port
        {
            get
            {
                return serialPort_;
            }
        }
        public TimeSpan ReadTimeout
        {
            get
            {
                return readTimeout_;
            }

            set
            {
                // Both timeouts are always pushed together, so the current write timeout is passed
                // unchanged.
                impl_.SetCommunicationTimeouts(value, writeTimeout_);
                // The field is updated only after the implementation accepts the value; if that
                // call throws, the old value is kept.
                readTimeout_ = value;
            }
        }

        public TimeSpan WriteTimeout
        {
            get
            {
                return writeTimeout_;
            }

            set
            {
                // The read timeout is passed unchanged so the two timeouts stay consistent.
                impl_.SetCommunicationTimeouts(readTimeout_, value);
                writeTimeout_ = value;
            }
        }

        /// <summary>
        /// State: Is the serial port open?
        /// </summary>
        public bool Connected
        {
            get
            {
                return impl_.Connected;
            }
        }

        /// <summary>
        /// Data ready handshake signal ( connect to !DSR )
        /// </summary>
        public bool DTR
        {
            set
            {
                impl_.DTR = value;
            }
        }

        /// <summary>
        /// Data ready handshake signal (connect to !CTS)
        /// </summary>
        public bool RTS
        {
            set
            {
                impl_.RTS = value;
            }
        }

        /// <summary>
        /// State: Clear To Send handshake
        /// </summary>
        public bool CTS
        {
            get
            {
                return impl_.CTS;
            }
        }

        /// <summary>
        /// State: Data Set Ready handshake
        /// </summary>
        public bool DSR
        {
            get
            {
                return impl_.DSR;
            }
        }
        #endregion

        #region helper methods
        /// <summary>
        /// WaitForCTS
        /// </summary>
        /// <remarks>
        /// <para>
        /// Wait <i>timeout</i> seconds for CTS to become TRUE. Continually sleeps 
        /// <i>sleepInMilliseconds</i> during polling.
        /// </para>
        /// </remarks>
        /// <param name="timeout">Timeout period to wait</param>
        /// <param name="sleepInMilliseconds">Period to sleep between polls</param>
        /// <returns>True if CTS becomes TRUE. False if timeout period elapses</returns>
        public bool WaitForCTS(TimeSpan timeout, int sleepInMilliseconds)
        {
            bool bSuccess = false;
            // Uses wall-clock time, so a clock change during the wait can shorten or lengthen it.
            DateTime endTime = DateTime.Now.Add(timeout);

            // CTS is checked at least once even when the timeout is zero, provided the end time
            // has not yet passed.
            while (!bSuccess && DateTime.Now < endTime)
            {
                if (CTS)
                {
                    bSuccess = true;
                }
                else
                {
                    System.Threading.Thread.Sleep(sleepInMilliseconds);
                }
            }

            return bSuccess;
        }
        #endregion
    }
}
