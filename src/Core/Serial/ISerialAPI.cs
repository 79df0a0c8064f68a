/*
 * Declares access to one serial port, which is opened with a port name and line settings, then
 * read and written in bytes under configurable timeouts.
 */
using System;

namespace Galsabex.Payments.Core.Serial
{
    /// <summary>
    /// Access to a serial port.
    /// </summary>
    internal interface ISerialAPI
    {
        void Open(string serialPort, int baudRate, ByteSize byteSize, Parity parity, StopBits stopBits);

        void Close();

        ByteArray Read(int numBytes);

        int Write(byte[] writeBytes);

        bool Connected { get; }

        void SetCommunicationTimeouts(TimeSpan readTotalTimeoutConstant, TimeSpan writeTotalTimeoutConstant);

        /// <summary>
        /// DTR and RTS can only be set and CTS and DSR can only be read, so the output lines cannot
        /// be read back.
        /// </summary>
        bool DTR { set; }

        bool RTS { set; }

        bool CTS { get; }

        bool DSR { get; }
    }
}
