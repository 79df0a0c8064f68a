using System;
using System.Text;
using Galsabex.Payments.Core;

namespace Galsabex.Payments.VTS.R100.VTSLinkRenderer11
{
   /// <summary>
   /// The VTSLinkHeader class works with VTSLink header in a
   /// message
   /// </summary>
   abstract public class VTSLinkHeader
   {
      #region Constants
      /// <summary>
      /// The header size according to the ICD (16 bytes)
      /// </summary>
      public const Int32 HeaderSize = 16;
      /// <summary>
      /// The header length field is 8 bytes long
      /// </summary>
      private const Int32 HeaderLengthFieldSize = 8;
      #endregion

      #region Static Methods

      /// <summary>
      /// Gets the length of a message based on its header
      /// </summary>
      /// <param name="header">The byte array that contains the message.
      /// It can be &gt; 16 bytes</param>
      /// <returns>The length of the message without the header
      /// </returns>
      public static Int32 MessageLength ( ByteArray header )
      {
         // Layout checked: bytes 0-3 "PIPA", 4-5 a two-digit version, 6 a CR or LF, 7-14 an
         // eight-digit decimal body length, 15 the same separator as byte 6. The first error found
         // is thrown as ApplicationException.
         Int32 length = 0;

         Int32 headerSignatureIndex = 7;

         String signatureError = null;
         
         if ( header.Count < VTSLinkHeader.HeaderSize )
         {
            signatureError = "PIPA header is too short";
         }

         String signature = "";
         if ( signatureError == null )
         {
            if ( header.Count >= headerSignatureIndex )
            {
               // Only the first seven bytes are decoded: the signature, the version and the first
               // separator.
               signature = Encoding.ASCII.GetString ( header.Bytes, 0, headerSignatureIndex );
            }

            if ( signature.IndexOf ( "PIPA" ) != 0 )
            {
               signatureError = "PIPA header signature not found";
            }
         }

         if ( signatureError == null )
         {
            Char firstTerminatorCharacter = signature[6];
            if ( ( firstTerminatorCharacter != '\r' ) &&
               ( firstTerminatorCharacter != '\n' ) )
            {
               signatureError = "PIPA header separator not LF or CR";
            }
            else if ( header[6] != header[15] )
            {
               signatureError = "PIPA header separators not consistent";
            }
         }

         // Check that it is v1.1+ (isn't a v1.0 message)
         if ( signatureError == null )
         {
            Int32 headerVersionMajor = 0;
            try
            {
               headerVersionMajor = Int32.Parse ( signature.Substring ( 4, 2 ) );

               // 1.11 = 12 , 1.90 = 21
               if ( ( headerVersionMajor >= 12 ) && ( headerVersionMajor <= 21 ) )
               {
                  try
                  {
                     // Example: "00000042" gives 42. A parsed negative value is caught by the
                     // check below.
                     length = Int32.Parse ( Encoding.ASCII.GetString ( header.Bytes, 7, HeaderLengthFieldSize ) );
                  }
                  catch
                  {
                     signatureError = "PIPA header length is not numeric";
                  }
                  if ( length< 0 )
                  {
                     signatureError = "PIPA header length is invalid";
                  }
               }
               else
               {
                  signatureError = "PIPA header version is not valid";
               }
            }
            catch
            {
               signatureError = "PIPA header version is not numeric";
            }
         }

         if ( signatureError != null )
         {
            throw new ApplicationException ( signatureError );
         }
         return length;
      }

      /// <summary>
      /// Prepends the VTSLink header to a message
      /// </summary>
      /// <param name="message">The message without a header</param>
      /// <returns>Returns the message with the header attached</returns>
      public static String AttachHeader ( String message )
      {
         // Example: "ABC" becomes "PIPA21\r00000003\rABC", a 16-character header that
         // MessageLength accepts and reads as 3.
         return String.Format( "PIPA21\r{0:00000000}\r{1}", message.Length, message );
      }
      #endregion
   }
}
