/*
 * Computes a one-byte XOR check value over message bytes, first trimming framing bytes according
 * to which ones the message is said to contain.
 */
namespace Galsabex.Payments.Core.Serial
{
	public abstract class SerialPortUtils
	{
		public enum MessageContains {NoStxEtxNorLrc, Stx, StxAndEtx, StxEtxAndLrc};

		public static byte CalculateLrc(ByteArray data, SerialPortUtils.MessageContains messageContains)
		{
			ByteArray dataToUse = new ByteArray(data);

			switch (messageContains)
			{
				case SerialPortUtils.MessageContains.NoStxEtxNorLrc:
					break;
				case SerialPortUtils.MessageContains.Stx:
					dataToUse = dataToUse.SubArray(1, dataToUse.Count - 1);
					break;
				case SerialPortUtils.MessageContains.StxAndEtx:
					dataToUse = dataToUse.SubArray(1, dataToUse.Count - 2);
					break;
				case SerialPortUtils.MessageContains.StxEtxAndLrc:
					// Drops the first byte and the last two, e.g. six bytes become indices 1 to 3.
					dataToUse = dataToUse.SubArray(1, dataToUse.Count - 3);
					break;
			}

			return CalculateLrc(dataToUse);
		}

		public static byte CalculateLrc(ByteArray data)
		{
			byte rc = 0;
			foreach (byte nextByte in data.Bytes)
			{
				rc ^= nextByte;
			}
			// The Etx value is folded in after the loop in every mode, including when it was
			// trimmed away above.
			rc ^= (byte)AsciiTable.Etx;

			return rc;
		}
	}
}
