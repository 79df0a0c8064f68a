/*
 * Emulates a serial device in memory with no port behind it. Open and Close only switch hComm_
 * between 1 and the invalid value, which Write checks. Each Write picks a reply for the framed
 * message and keeps it in responseBa_. The next Read returns that whole reply, whatever count is
 * asked for, and empties it, so a second Read before another Write gets nothing.
 */
using System;
using System.Text;

namespace Galsabex.Payments.Core.Serial
{
    internal class WinEmulatorAPI : SerialAPIBase, ISerialAPI
    {
        public void SetCommunicationTimeouts(TimeSpan readTotalTimeoutConstant, TimeSpan writeTotalTimeoutConstant)
        {
            // no-op
        }

        public void Open(string serialPort, int baudRate, ByteSize byteSize, Parity parity, StopBits stopBits)
        {
            hComm_ = 1;
        }

        public void Close()
        {
            hComm_ = INVALID_HANDLE_VALUE;
        }

        // Read bytes from serial
        public ByteArray Read(int numBytes)
        {
            ByteArray result = new ByteArray(responseBa_);
            responseBa_.Clear();

            return result;
        }


        public int Write(byte[] writeBytes)
        {
            if (hComm_ != INVALID_HANDLE_VALUE)
            {
                ByteArray ba = new ByteArray(writeBytes);

                // Strip out STX...ETX-LRC if present
                if (ba.Count > 3)
                {
                    // Takes the payload between a leading STX and a trailing ETX and LRC, e.g. the
                    // 7 bytes STX A B C D ETX LRC give ABCD; messages of 3 bytes or fewer are kept
                    // whole.
                    ba = ba.SubArray(1, ba.Count - 3);
                }

                string s = System.Text.ASCIIEncoding.ASCII.GetString(ba.Bytes, 0, ba.Count);
                // The payload text is compared in lower case. "devicetimeout" leaves an empty
                // reply, so the next Read returns nothing, and a lone ACK byte leaves the previous
                // reply in place.
                if (s.ToLower() == "devicetimeout")
                {
                    responseBa_ = new ByteArray();
                }
                else if (s.ToLower() == "nak")
                {
                    responseBa_ = new ByteArray(NAK);
                }
                else if (ba.Equals(new byte[] { ACK }))
                {
                    // Do 'hardware ack'
                }
                else if (s.ToLower() == "ackrequest")
                {
                    responseBa_ = new ByteArray(ACK);
                }
                else
                {
                    // Reply to a command
                    responseBa_ = new ByteArray();
                    // Echoes the command framed as ACK, STX, payload, ETX and an LRC over the
                    // payload only, e.g. a 2-byte payload gives a 6-byte reply.
                    responseBa_.Append(ACK);
                    responseBa_.Append(STX);
                    responseBa_.Append(ba);
                    responseBa_.Append(ETX);
                    responseBa_.Append(SerialPortUtils.CalculateLrc(ba));
                }
            }
            else
            {
                throw new SerialException("Attempt to write to closed port");
            }

            // Reports the full input length as written, even though only the payload was used.
            return writeBytes.Length;
        }

        /// <summary>
        /// The emulated device is wired back to back: it raises DSR while DTR is set and CTS
        /// while RTS is set.
        /// </summary>
        public bool DTR
        {
            set
            {
                dtr_ = value;
            }
        }

        public bool RTS
        {
            set
            {
                rts_ = value;
            }
        }

        public bool CTS
        {
            get
            {
                return rts_;
            }
        }

        public bool DSR
        {
            get
            {
                return dtr_;
            }
        }

        protected IntPtr CreateFile(string fileName)
        {
            return IntPtr.Zero;
        }

        private const byte STX = 0x02;
        private const byte ETX = 0x03;
        private const byte ACK = 0x06;
        private const byte NAK = 0x15;

        private ByteArray responseBa_ = new ByteArray();
        private bool dtr_ = false;
        private bool rts_ = false;
    }
}
