/*
 * Converts between integers and fixed-width byte sequences in big-endian order, with the most
 * significant byte at the lowest index. The ...ToHex methods build a new 4- or 8-byte ByteArray.
 * The HexTo... methods read 4 or 8 consecutive bytes starting at index, so callers must keep index
 * plus that width within the array.
 */
namespace Galsabex.Payments.Core
{
	/// <summary>
	/// Utilities for handling ByteArray
	/// </summary>
	public abstract class ArrayUtils
	{
		public static ByteArray IntToHex(int intValue)
		{
			ByteArray arr = new ByteArray(4, (byte)0);
			arr[3] = (byte)(intValue & 0xff);
			arr[2] = (byte)((intValue >> 8) & 0xff);
			arr[1] = (byte)((intValue >> 16) & 0xff);
			arr[0] = (byte)((intValue >> 24) & 0xff);
			return arr;
		}

		public static ByteArray UIntToHex(uint value)
		{
			ByteArray arr = new ByteArray(4, (byte)0);
			arr[3] = (byte)((value) & 0xff);
			arr[2] = (byte)((value >> 8) & 0xff);
			arr[1] = (byte)((value >> 16) & 0xff);
			arr[0] = (byte)((value >> 24) & 0xff);
			return arr;
		}

		/// <summary>
		/// Example: bytes 01 02 03 04 give 0x01020304, and FF FF FF FE give -2 because the shifted
		/// high byte wraps into the sign bit, so IntToHex output reads back unchanged.
		/// </summary>
		public static int HexToInt(ByteArray bytes, int index)
		{
			int res = (bytes[index] << 24) + (bytes[index+1] << 16) + (bytes[index+2] << 8) + bytes[index+3];
			return res;
		}

		public static uint HexToUInt(ByteArray bytes, int index)
		{
			uint res = ((uint)bytes[index] << 24) + ((uint)bytes[index+1] << 16) + ((uint)bytes[index+2] << 8) + (uint)bytes[index+3];
			return res;
		}

		public static long HexToLong(ByteArray bytes, int index)
		{
			long res = ((long)bytes[index] << 56) + ((long)bytes[index+1] << 48) + ((long)bytes[index+2] << 40) + ((long)bytes[index+3] << 32) +
				((long)bytes[index+4] << 24) + ((long)bytes[index+5] << 16) + ((long)bytes[index+6] << 8) + (long)bytes[index+7];
			return res;
		}

		public static ByteArray LongToHex(long longValue)
		{
			ByteArray arr = new ByteArray(8, (byte)0);
			arr[7] = (byte)(longValue & 0xff);
			arr[6] = (byte)((longValue >> 8) & 0xff);
			arr[5] = (byte)((longValue >> 16) & 0xff);
			arr[4] = (byte)((longValue >> 24) & 0xff);
			arr[3] = (byte)((longValue >> 32) & 0xff);
			arr[2] = (byte)((longValue >> 40) & 0xff);
			arr[1] = (byte)((longValue >> 48) & 0xff);
			arr[0] = (byte)((longValue >> 56) & 0xff);
			return arr;
		}
	}
}
