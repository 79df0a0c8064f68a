using System;

namespace Galsabex.Payments.Core
{
	/// <summary>
	/// Wrapper for other collections
	/// </summary>
	[Serializable]
	[System.Diagnostics.DebuggerStepThrough]
	public class ByteArray : ICloneable
	{
		private byte[] bytes_ = null;
		
		//constructors
		public ByteArray()
		{
			bytes_ = new byte[0]; //actual empty collection...
		}
		
		public ByteArray(int size, byte filler)
		{
			bytes_ = new byte[size];
			// A new byte array is already all zeros, so the fill loop only runs for a non-zero
			// filler.
			if (filler != 0)
			{
				for (int i = 0; i < size; i++)
				{
					bytes_[i] = filler;
				}
			}
		}
		public ByteArray(byte b)
		{
			bytes_ = new byte[] {b};
		}
		
		public ByteArray(byte[] bytes)
		{
			bytes_ = (byte[])bytes.Clone(); //by default we copy the bytes...
		}

		/// <summary>
		/// With clone false the instance shares the caller's array, so a later write through either
		/// one is seen by both.
		/// </summary>
		public ByteArray(byte[] bytes, bool clone)
		{
			if (clone)
				bytes_ = (byte[]) bytes.Clone();
			else bytes_ = bytes;
		}

		public ByteArray(ByteArray byteArray)
		{
			bytes_ = (byte[])byteArray.bytes_.Clone(); //we copy the bytes as a separate new object...
		}

		/// <summary>
		/// Convert a string like  "0102F402" into a ByteArray as 0x0102F402.
		/// It is assumed that the odd length string is pre-padded with 0. Non-hex
		/// digits cause an ApplicationException.
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static ByteArray Parse(string str) {
			int byteIndex, highNibble, d;
			// Upper-casing first lets the digits a-f pass the 'A'..'F' range check below.
			string hex = str.ToUpper();
			int len = hex.Length;
			if (len == 0) {
				return new ByteArray();
			}
			// An odd length gets a leading zero: "ABC" becomes "0ABC" and gives the bytes 0x0A
			// 0xBC.
			if (len % 2 != 0) {
				len++;
				hex = "0" + hex;
			}
			ByteArray r = new ByteArray(len / 2, 0);
			for (int i = 0; i < len; i++) {
				byteIndex = i / 2;
				// highNibble is 1 for even i, which fills the high nibble of byte i/2, and 0 for odd i,
				// which fills the low nibble.
				highNibble = (i + 1) % 2;
				d = hex[i];  // get an hex digit
				if (d >= '0' && d <= '9') {
					d -= '0';
				}
				else {
					if (d >= 'A' && d <= 'F') {
						d = 10 + d - 'A';
					}
					else {
						d = -1;
					}
				}
				if (d < 0 || d > 15) {
					throw new ApplicationException("out-of-range hex digit");
				}
				if (highNibble != 0) {
					r[byteIndex] = (byte) (r[byteIndex] | ((d << 4) & 0xF0));
				} else {
					r[byteIndex] = (byte) (r[byteIndex] | d);
				}
			}
			return r;
		}

		public void Clear()
		{
			bytes_ = new byte[0];
		}

		public object Clone()
		{
			return new ByteArray(bytes_);
		}

		public int Count
		{
			get{return bytes_.Length;}
		}

		public void CopyTo(System.Array array, int index)
		{
			bytes_.CopyTo(array, index);
		}

		/// <summary>
		/// Accepts either a raw byte[] or another ByteArray. Equal means the same length and the
		/// same bytes in order; anything else, including null, is unequal.
		/// </summary>
		public override bool Equals(object o)
		{
			bool result = false;
			byte[] bytesToCompare = o as byte[];
			if (bytesToCompare == null)
			{
				ByteArray byteArrayToCompare = o as ByteArray;
				if (byteArrayToCompare != null)
				{
					bytesToCompare = byteArrayToCompare.bytes_;
				}
			}
			if (bytesToCompare != null)
			{
				int length = bytes_.Length;
				if (bytesToCompare.Length == length)
				{
					result = true;
					int i = 0;
					while ((i < length) && result)
					{
						result = bytes_[i] == bytesToCompare[i];
						i++;
					}
				}
			}
			return result;
		}

		public override int GetHashCode()
		{
			uint h = 0;
			byte v = 0;
			for (int i = 0;  i < bytes_.Length; i++)
			{
				v = bytes_[i];
				// Same as h = h * 65599 + v, wrapping modulo 2^32. Equal contents always give
				// equal hashes, which keeps this consistent with Equals.
				h = v + (h << 6) + (h << 16) - (h);
			}
			return (int)h;
		}

		/// <summary>
		/// Get/set the byte referred to by 'index'
		/// </summary>
		public byte this[int index]
		{
			get
			{
				return bytes_[index];
			}

			set
			{
				bytes_[index] = value;
			}
		}

		/// <summary>
		/// Get the internal byte[]
		/// </summary>
		public byte[] Bytes
		{
			// Returns the internal array itself, not a copy, so writing through it changes this
			// instance.
			get
			{
				return bytes_;
			}
		}


		/// <summary>
		/// Get a copy of a part of the array, or null if the range is out of bounds
		/// </summary>
		/// <param name="startIndex"></param>
		/// <param name="length"></param>
		/// <returns></returns>
		public ByteArray SubArray(int startIndex, int length)
		{
			ByteArray result = null;
			// The range is taken only when startIndex + length fits within Count. Otherwise null
			// is returned instead of an exception.
			if( startIndex + length <= bytes_.Length )
			{
				byte[] arr = new byte[length];
				System.Array.Copy(bytes_, startIndex, arr, 0, length);
				result = new ByteArray(arr);
			}
			return result;
		}
			
		/// <summary>
		/// Add a byte at the end of the array
		/// </summary>
		/// <param name="b"></param>
		public void Append(byte b)
		{
			byte[] arr = new byte[1] {b};
			Append(arr);
		}

		/// <summary>
		/// Add an array of bytes at the end of the array
		/// </summary> 
		/// <param name="byteArray"></param>
		public void Append(ByteArray byteArray)
		{
			if (byteArray != null)
			{
				Append(byteArray.bytes_);
			}
		}

		public void Append(byte[] bytes)
		{
			if ((bytes != null) && (bytes.Length > 0))
			{
				// Each append allocates a new array and copies both parts, so the cost grows with
				// the current length.
				byte[] arr = new byte[bytes_.Length + bytes.Length];
				System.Array.Copy(bytes_, 0, arr, 0, bytes_.Length);
				System.Array.Copy(bytes, 0, arr, bytes_.Length, bytes.Length);
				bytes_ = arr;
			}
		}

		public void Append(byte[] bytes, int offset, int length)
		{
			// Does nothing when length is zero or negative, when bytes is null, or when offset +
			// length runs past its end.
			if ((length > 0) && (bytes != null) && (bytes.Length >= (offset + length)))
			{
				byte[] arr = new byte[bytes_.Length + length];
				System.Array.Copy(bytes_, 0, arr, 0, bytes_.Length); //keep our array
				System.Array.Copy(bytes, offset, arr, bytes_.Length, length);
				bytes_ = arr;
			}
		}
		
		public override string ToString()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			for (int i = 0; i < bytes_.Length; i++)
			{
				// Two upper-case hex digits per byte, the form Parse reads back: {0x01, 0xF4}
				// gives "01F4".
				sb.Append(bytes_[i].ToString("X2"));
			}
			return sb.ToString();
		}
	}
}
