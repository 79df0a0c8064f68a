/*
 * Defines the frame that carries log events over a socket, and holds one decoded event with its
 * target file name. A frame is a 4-byte ASCII signature, then a little-endian 4-byte length of
 * everything after the header, then the file name length, the ASCII file name, the content length
 * and the content. MakeRawMsg builds a frame, BodyLength checks the 8-byte header, and PutInt and
 * GetInt encode and decode the integers.
 */
#region Using directives

using System;
using System.Text;

#endregion

namespace Galsabex.Payments.Core.Logging
{
   public class EventMessage
   {
      /// <summary>
      /// The signature plus the 4-byte length field that BodyLength reads.
      /// </summary>
      public const int HeaderLength = 8;
      public const string HeaderSignature = "SA10" ;
      public const int MinMessageLength = 16;

      private object parameter_;
      private string  fileName_;

      public EventMessage(string fileName, object parameter)
      {
         fileName_ = fileName;
         parameter_ = parameter;
      }
      public object Parameter
      {
         get{return parameter_;}
      }
      public string FileName
      {
         get{return fileName_;}
      }
      /// <summary>
      /// Returns the body length from the header's length field, or -1 after logging when the
      /// header is short, the signature differs or the length is outside 9..32768; a header of the
      /// signature followed by 19,0,0,0 returns 19.
      /// </summary>
      public static int BodyLength(ByteArray header)
      {
         int length = -1;

         if (header.Count >= HeaderLength)
         {
            // Check the signature ...

            string sig = System.Text.Encoding.ASCII.GetString(header.Bytes,0,HeaderSignature.Length);

            if (string.Compare(HeaderSignature,sig) != 0)
            {
               logger_.LogDebug("Header signature mismatch expected '{0}' got '{1}'",HeaderSignature,sig);
            }
            else
            {
               int index = HeaderSignature.Length;
               length = GetInt(header.Bytes,ref index);
               if ((length <= HeaderLength) || (length > 32768))
               {
                  logger_.LogDebug("Message data length is invalid {0}",length);
                  length = -1;
               }
            }
         }
         else
         {
            logger_.LogDebug("Data passed is too short to be a valid header only got {0} bytes",header.Count);
         }
         if (length < 0)
         {
            logger_.LogDebug("Header bytes {0}",header);
         }

         return length;
      }
      /// <summary>
      /// Writes the low byte first: 0x01020304 at index 4 fills bytes 4..7 with 04 03 02 01 and
      /// returns 8, the next free index.
      /// </summary>
      public static int PutInt(byte[] destination,int index,int intValue)
      {
         destination[index] = (byte)(intValue & 0xFF);
         destination[index+1] = (byte)((intValue >> 8) & 0xFF);
         destination[index+2] = (byte)((intValue >> 16) & 0xFF);
         destination[index+3] = (byte)((intValue >> 24) & 0xFF);

         return index+4;
      }
      /// <summary>
      /// The inverse of PutInt, and it advances index by 4; a top byte of 0x80 or more yields a
      /// negative value, which the length checks then reject.
      /// </summary>
      public static int GetInt(byte[] data,ref int index)
      {
         int intValue = data[index];
         intValue |= data[index+1] << 8;
         intValue |= data[index+2] << 16;
         intValue |= data[index+3] << 24;

         index    += 4;

         return intValue;
      }
      public static byte[] MakeRawMsg(string fileName, byte[] data)
      {
         int contentLength = 0;
         if (data != null)
         {
            contentLength = data.Length;
         }

         // A 1-character name with 10 data bytes gives 8+1+10 = 19, and the buffer adds the 8
         // header bytes for 27 in total.
         int messageLength = 4 + 4 + fileName.Length + contentLength;    // filelength + contentlength + filename + rawdata

         byte[] buffer = new byte[HeaderSignature.Length+4+messageLength];

         byte[] sigBytes = System.Text.Encoding.ASCII.GetBytes(HeaderSignature);
         System.Array.Copy(sigBytes,0,buffer,0,sigBytes.Length);

         int index = HeaderSignature.Length;
         index = PutInt(buffer,index,messageLength);
         index = PutInt(buffer,index,fileName.Length);
         sigBytes = System.Text.Encoding.ASCII.GetBytes(fileName);
         System.Array.Copy(sigBytes,0,buffer,index,sigBytes.Length);

         index += sigBytes.Length;

         index = PutInt(buffer,index,contentLength);
         if (data != null)
         {
            System.Array.Copy(data,0,buffer,index,data.Length);
         }

         return buffer;
      }
      private static SimpleLogger logger_ = new SimpleLogger("EventMessage");
   }
}
