/*
 * Encodes and decodes the fixed 28-byte header that precedes a VMP message payload. All fields are
 * big-endian: a fixed 32-bit start sequence, the source node, the destination node, a 64-bit
 * message ID, a flags word and the payload length, at offsets 0, 4, 8, 12, 20 and 24. The flags
 * word packs the encrypted, signed and test-route bits in bits 31, 30 and 29, the message type in
 * bits 24 to 26, and a 24-bit format code. ReadFromBuffer and WriteToBuffer mirror each other
 * through the nested byte helpers, while GetPayloadSize returns the length without building a
 * header object.
 */
using System;

namespace Galsabex.Payments.Core.Messaging.VMP
{
	/// <summary>
	/// Summary description for VMPHeader.
	/// </summary>
	public class VMPHeader
	{
		/// <summary>
		/// Big-endian helpers: the most significant byte goes at pos, so writing 0x01020304 stores
		/// the bytes 01 02 03 04.
		/// </summary>
		private class VMPBufferUtils
		{
			public static void WriteUInt32(ByteArray buffer, int pos, uint val)
			{
				buffer[pos + 0] =	(byte)((val & 0xFF000000U) >> 24);
				buffer[pos + 1] =	(byte)((val & 0x00FF0000U) >> 16);
				buffer[pos + 2] =	(byte)((val & 0x0000FF00U) >> 8);
				buffer[pos + 3] =	(byte)((val & 0x000000FFU));
			}

			public static void WriteUInt64(ByteArray buffer, int pos, ulong val)
			{
				buffer[pos + 0] =	(byte)((val & 0xFF00000000000000U) >> 56);
				buffer[pos + 1] =	(byte)((val & 0x00FF000000000000U) >> 48);
				buffer[pos + 2] =	(byte)((val & 0x0000FF0000000000U) >> 40);
				buffer[pos + 3] =	(byte)((val & 0x000000FF00000000U) >> 32);
				buffer[pos + 4] =	(byte)((val & 0x00000000FF000000U) >> 24);
				buffer[pos + 5] =	(byte)((val & 0x0000000000FF0000U) >> 16);
				buffer[pos + 6] =	(byte)((val & 0x000000000000FF00U) >> 8);
				buffer[pos + 7] =	(byte)((val & 0x00000000000000FFU));
			}

			public static uint ReadUInt32(ByteArray buffer, int pos)
			{
				uint val = 0;

                // Adding the shifted bytes gives the same result as OR-ing them, because the bytes
                // never overlap; the bytes 00 00 01 2C read as 300.
                val = val + (((uint)buffer[pos + 0]) << 24);
                val = val + (((uint)buffer[pos + 1]) << 16);
                val = val + (((uint)buffer[pos + 2]) << 8);
                val = val + (((uint)buffer[pos + 3]));
				return val;
			}


			public static ulong ReadUInt64(ByteArray buffer, int pos)
			{
                ulong val = 0;

                val = val + (((ulong)buffer[pos + 0]) << 56);
				val = val + (((ulong)buffer[pos + 1]) << 48);
				val = val + (((ulong)buffer[pos + 2]) << 40);
				val = val + (((ulong)buffer[pos + 3]) << 32);
				val = val + (((ulong)buffer[pos + 4]) << 24);
				val = val + (((ulong)buffer[pos + 5]) << 16);
				val = val + (((ulong)buffer[pos + 6]) << 8);
				val = val + (((ulong)buffer[pos + 7]));
				return val;
			}
		}
		
		public static VMPHeader ReadFromBuffer(ByteArray buffer)
		{
			VMPHeader ret = new VMPHeader();
            // Anything shorter than 28 bytes is rejected before reading, and any bytes past the
            // header are ignored.
            if (buffer.Count < VMPHeader.Size)
            {
                throw new System.ApplicationException("supplied buffer to small");
            }

			uint signature = VMPHeader.VMPBufferUtils.ReadUInt32(buffer,0);
        	ret.SourceNode = VMPHeader.VMPBufferUtils.ReadUInt32(buffer,4);
			ret.DestNode = VMPHeader.VMPBufferUtils.ReadUInt32(buffer,8);
			ret.MessageID = VMPHeader.VMPBufferUtils.ReadUInt64(buffer,12);
			uint sigFlags = VMPHeader.VMPBufferUtils.ReadUInt32(buffer,20);
			ret.PayloadSize = (int)VMPHeader.VMPBufferUtils.ReadUInt32(buffer,24);

			// The start sequence is checked only after all fields are read; a mismatch throws and
			// discards the partly filled header.
			if ( signature != 0x5A3CC3A5U)
			{
				throw new System.ApplicationException("start sequence is incorrect");
			}
			// Bits 0 to 23 hold the format code, and bits 27 and 28 are not read. Example: flags
			// 0x81000010 decode as Encrypted, Request, format code 0x10.
			ret.FormatCode = (sigFlags & 0x00FFFFFFU);
			ret.Encrypted = ((sigFlags  & 0x80000000U)!= 0);
			ret.Signed = ((sigFlags & 0x40000000U) !=0 );
			ret.TestRoute = ((sigFlags & 0x20000000U)!= 0);
			// Only the three type bits are switched on; the value 7 has no message type and is
			// rejected.
			switch(sigFlags & 0x07000000U)
			{
				case 0x00000000U:
					ret.Type = VMPMessageType.Event;
					break;
				case 0x01000000U:
					ret.Type = VMPMessageType.Request;
					break;
				case 0x02000000U:
					ret.Type = VMPMessageType.Response;
					break;
				case 0x03000000U:
					ret.Type = VMPMessageType.AcknowledgedEvent;
					break;
				case 0x04000000U:
					ret.Type = VMPMessageType.AcknowledgedRequest;
					break;
				case 0x05000000U:
					ret.Type = VMPMessageType.AcknowledgedResponse;
					break;
				case 0x06000000U:
					ret.Type = VMPMessageType.Acknowledgement;
					break;
				default:
					throw new System.ApplicationException("unexpected message type in header");
			}
			return ret;
		}

		/// <summary>
		/// Checks only the buffer size and the start sequence, then returns the length field
		/// without validating the flags or the type.
		/// </summary>
		public static int GetPayloadSize(ByteArray buffer)
		{
			int ret = -1;
			
			if (buffer.Count < VMPHeader.Size)
			{
				throw new System.ApplicationException("supplied buffer to small");
			}
			uint signature		= VMPHeader.VMPBufferUtils.ReadUInt32(buffer,0);
			ret					= (int)VMPHeader.VMPBufferUtils.ReadUInt32(buffer,24);

			if ( signature != 0x5A3CC3A5U)
			{
				throw new System.ApplicationException("start sequence is incorrect");
			}

			return ret;
		}
		
		public VMPHeader()
		{
		}
		
		/// <summary>
		/// Fixed header length in bytes: 4+4+4+8+4+4 = 28.
		/// </summary>
		public static int Size
		{
			get
			{
				return 28;
			}
		}

		public override string ToString()
		{
			return string.Format("VMP({0},0x{1:X},0x{2:X},{3},0x{4:X},{5},{6},{7})",
				this.Type, this.SourceNode, this.DestNode, this.MessageID, this.FormatCode, this.PayloadSize, 
				(this.Encrypted ? "Encrypted" : "Clear"), (this.Signed ? "Signed" : "Unsigned"));
		}

		/// <summary>
		/// By default a header describes a clear, unsigned Request with an empty payload until the
		/// caller sets the fields.
		/// </summary>
		public VMPMessageType Type = VMPMessageType.Request;
		public uint SourceNode = 0;
		public uint DestNode = 0;
		public ulong MessageID = 0;
		public uint FormatCode = 0;
		public int PayloadSize = 0;
		public bool Encrypted = false;
		public bool Signed = false;
		public bool TestRoute = false;

		/// <summary>
		/// Builds a new 28-byte buffer as the inverse of ReadFromBuffer for every field.
		/// </summary>
		public ByteArray WriteToBuffer()
		{
			ByteArray ret = new ByteArray( new byte[VMPHeader.Size]); 

			// The mask keeps the format code out of the flag and type bits, so a FormatCode of
			// 0x12345678 is written as 0x345678.
			uint sigFlags = this.FormatCode & 0x00FFFFFFU;
			if (this.Encrypted) {sigFlags |= 0x80000000U;}
			if (this.Signed) {sigFlags |= 0x40000000U;}
			if (this.TestRoute) {sigFlags |= 0x20000000U;}

			switch(this.Type)
			{
				// Event is type 0, so it sets no type bits.
				case VMPMessageType.Event:
					break;
				case VMPMessageType.Request:
					sigFlags |= 0x01000000U;
					break;
				case VMPMessageType.Response:
					sigFlags |= 0x02000000U;
					break;
				case VMPMessageType.AcknowledgedEvent:
					sigFlags |= 0x03000000U;
					break;
				case VMPMessageType.AcknowledgedRequest:
					sigFlags |= 0x04000000U;
					break;
				case VMPMessageType.AcknowledgedResponse:
					sigFlags |= 0x05000000U;
					break;
				case VMPMessageType.Acknowledgement:
					sigFlags |= 0x06000000U;
					break;
				default:
					// Reached only for a VMPMessageType value outside the seven handled here.
					throw new System.ApplicationException("unsupported message type");
			}

			VMPHeader.VMPBufferUtils.WriteUInt32(ret,0,0x5A3CC3A5U);
			VMPHeader.VMPBufferUtils.WriteUInt32(ret,4,this.SourceNode);
			VMPHeader.VMPBufferUtils.WriteUInt32(ret,8,this.DestNode);
			VMPHeader.VMPBufferUtils.WriteUInt64(ret,12,this.MessageID);
			VMPHeader.VMPBufferUtils.WriteUInt32(ret,20,sigFlags);
			VMPHeader.VMPBufferUtils.WriteUInt32(ret,24,(uint)this.PayloadSize);

			return ret;
		}
	}
}
