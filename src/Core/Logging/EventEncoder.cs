namespace Galsabex.Payments.Core.Logging
{
    /// <summary>
    /// Contains methods for encoding and decoding Event object instances
    /// </summary>
    internal abstract class EventEncoder
    {
        /// <summary>
        /// A type identifer for the logged event
        /// </summary>
        public enum TypeID
        {
            /// <summary>
            /// Written as the first byte of an encoded event and used by EventFactory to dispatch,
            /// so existing values must not change.
            /// </summary>
            Simple = 0x00,
            Standard = 0x01,
        }

        /// <summary>
        /// Converts an int into a HEX string
        /// </summary>
        /// <param name="intValue">The integer number</param>
        /// <returns>A HEX string representation</returns>
        public static ByteArray IntToHex(int intValue)
        {
            return ArrayUtils.IntToHex(intValue);
        }

        /// <summary>
        /// Converts a HEX string into an int
        /// </summary>
        /// <param name="bytes">The HEX</param>
        /// <param name="index">The index to start conversion</param>
        /// <returns>An int value</returns>
        public static int HexToInt(ByteArray bytes, int index)
        {
            return ArrayUtils.HexToInt(bytes, index);
        }

        /// <summary>
        /// Converts a HEX string into a long
        /// </summary>
        /// <param name="bytes">The HEX string</param>
        /// <param name="index">The index in the HEX string to start conversion</param>
        /// <returns>A long value</returns>
        public static long HexToLong(ByteArray bytes, int index)
        {
            return ArrayUtils.HexToLong(bytes, index);
        }

        /// <summary>
        /// Converts a long to a HEX string
        /// </summary>
        /// <param name="longValue">The long integer value</param>
        /// <returns>A HEX string</returns>
        public static ByteArray LongToHex(long longValue)
        {
            return ArrayUtils.LongToHex(longValue);
        }

        /// <summary>
        /// Appends a string to a ByteArray stream
        /// </summary>
        /// <param name="array">The byte array</param>
        /// <param name="value">The string value to append to the hex stream</param>
        public static void AppendString(ByteArray array, string value)
        {
            // OK just because they use the term unicode we cannot assume wide-characters. the data is char based I think!
            // using a UTF-8 encoding would potentially be better.
            byte[] ab = System.Text.Encoding.ASCII.GetBytes(value);
            // Writes a length prefix, then the bytes. ASCII encoding turns each non-ASCII
            // character into '?', and a null value throws, so every encoded string must be
            // non-null.
            array.Append(ArrayUtils.IntToHex(ab.Length));
            array.Append(ab);
        }

        /// <summary>
        /// Gets an int from a hex string
        /// </summary>
        /// <param name="array">The string</param>
        /// <param name="index">The index to start reading in the string</param>
        /// <returns>The number that should occur at this position in the string</returns>
        public static int GetInt(ByteArray array, ref int index)
        {
            // Every int field is taken as four bytes wide. The encoder's IntToHex output must
            // match that width, or every later field shifts.
            index += 4;
            return ArrayUtils.HexToInt(array, index - 4);
        }

        /// <summary>
        /// Gets a string from a hex string
        /// </summary>
        /// <param name="array">The HEX string</param>
        /// <param name="index">The index at which to read the string</param>
        /// <returns>A string read fromt the stream</returns>
        public static string GetString(ByteArray array, ref int index)
        {
            // Reads the four-byte length prefix, then that many bytes, leaving index just past the
            // string.
            int count = GetInt(array, ref index);
            string value = System.Text.Encoding.ASCII.GetString(array.Bytes, index, count);
            index += count;
            return value;
        }
	}
}
