namespace Galsabex.Payments.Core.Serial
{
    /// <summary>
    /// ASCII character tables containing values from 0 to 31
    /// </summary>
    public enum AsciiTable : byte
    {
        /// <summary>
        /// null charcter
        /// </summary>
        Nul = 0x00,
        /// <summary>
        /// Start of header
        /// </summary>
        Soh = 0x01,
        /// <summary>
        /// Start of text
        /// </summary>
        Stx = 0x02,
        /// <summary>
        /// End of text
        /// </summary>
        Etx = 0x03,
        /// <summary>
        /// End of transmit
        /// </summary>
        Eot = 0x04,
        /// <summary>
        /// Enquiry
        /// </summary>
        Enq = 0x05,
        /// <summary>
        /// Acknowledge
        /// </summary>
        Ack = 0x06,
        /// <summary>
        /// Bell
        /// </summary>
        Bel = 0x07,
        /// <summary>
        /// Backspace
        /// </summary>
        Bs = 0x08,
        /// <summary>
        /// Horizontal tab
        /// </summary>
        Ht = 0x09,
        /// <summary>
        /// Linefeed
        /// </summary>
        Lf = 0x0A,
        /// <summary>
        /// Vertical tab
        /// </summary>
        Vt = 0x0B,
        /// <summary>
        /// form feed
        /// </summary>
        Ff = 0x0C,
        /// <summary>
        /// Carriage return
        /// </summary>
        Cr = 0x0D,
        /// <summary>
        /// Shift out
        /// </summary>
        So = 0x0E,
        /// <summary>
        /// Shift in
        /// </summary>
        Si = 0x0F,
        /// <summary>
        /// Data link escape
        /// </summary>
        Dle = 0x10,
        /// <summary>
        /// Device control 1
        /// </summary>
        Dc1 = 0x11,
        /// <summary>
        /// Device control 2
        /// </summary>
        Dc2 = 0x12,
        /// <summary>
        /// Device control 3
        /// </summary>
        Dc3 = 0x13,
        /// <summary>
        /// Device cntrol 4
        /// </summary>
        Dc4 = 0x14,
        /// <summary>
        /// Negative acknowledge
        /// </summary>
        Nak = 0x15,
        /// <summary>
        /// Sychronize
        /// </summary>
        Syn = 0x16,
        /// <summary>
        /// End of transmitted block
        /// </summary>
        Etb = 0x17,
        /// <summary>
        /// Cancel
        /// </summary>
        Can = 0x18,
        /// <summary>
        /// End of medium
        /// </summary>
        Em = 0x19,
        /// <summary>
        /// Substitute
        /// </summary>
        Sub = 0x1A,
        /// <summary>
        /// Escape
        /// </summary>
        Esc = 0x1B,
        /// <summary>
        /// File separator
        /// </summary>
        Fs = 0x1C,
        /// <summary>
        /// Group separator
        /// </summary>
        Gs = 0x1D,
        /// <summary>
        /// Record separator
        /// </summary>
        Rs = 0x1E,
        /// <summary>
        /// Unit separator
        /// </summary>
        Us = 0x1F,
    }

    /// <summary>
    /// Serial port supported character sizes
    /// </summary>
    public enum ByteSize : byte
    {
        /// <summary>
        /// 5 Bits per character
        /// </summary>
        FiveBit = 5,
        /// <summary>
        /// 6 Bits per character
        /// </summary>
        SixBit = 6,
        /// <summary>
        /// 7 Bits per character
        /// </summary>
        SevenBit = 7,
        /// <summary>
        /// 8 Bits per character
        /// </summary>
        EightBit = 8,
    }

    /// <summary>
    /// Serial port supported parity settings
    /// </summary>
    public enum Parity : byte
    {
        /// <summary>
        /// No parity bit
        /// </summary>
        No = 0,
        /// <summary>
        /// Odd parity
        /// </summary>
        Odd,
        /// <summary>
        /// Even parity
        /// </summary>
        Even,
        /// <summary>
        /// Mark parity
        /// </summary>
        Mark,
        /// <summary>
        /// space parity
        /// </summary>
        Space,
    }

    /// <summary>
    /// Serial port supported stop bit values
    /// </summary>
    public enum StopBits : byte
    {
        /// <summary>
        /// 1 stopbit
        /// </summary>
        One = 0,
        /// <summary>
        /// 1.5 stop bits
        /// </summary>
        OnePointFive,
        /// <summary>
        /// 2 stop bits.
        /// </summary>
        Two,
    }
}
