/*
 * Decodes socket log frames for MessageRelay: the header is EventMessage's 8 bytes, the body size
 * comes from EventMessage.BodyLength, and MakeMessage turns the body into an EventMessage. Because
 * IncludeHeaders is false, the body buffer starts at the file name length field. MakeMessage
 * returns null on any inconsistency, which makes the relay drop the connection.
 */
#region Using directives

using System;
using System.Text;

#endregion

namespace Galsabex.Payments.Core.Logging
{
   public class SocketLoggerMsgFactory : IMessageFactory
   {
      private static Logger logger_ = new Logger();

      public int HeaderSize
      {
         get
         {
            return EventMessage.HeaderLength;
         }
      }
      public int BodySize(ByteArray header)
      {
         return EventMessage.BodyLength(header);
      }
      public object MakeMessage(ByteArray body,int count)
      {
         if (body == null)
         {
            throw new ArgumentNullException("body");
         }

         EventMessage eventMessage = null;

         try
         {
            if (count < EventMessage.MinMessageLength)
            {
               logger_.LogDebug("Invalid incoming message its only {0} bytes long",count);
               return null;
            }

            int index = 0;
            int fileNameLength = EventMessage.GetInt(body.Bytes,ref index);
            // The name must fit after its own 4-byte length field.
            if ((fileNameLength < 0) || (fileNameLength > (count-4)))
            {
               logger_.LogDebug("Invalid filenamelength {0}",fileNameLength);
            }
            else
            {
               byte[] fileNameBytes = body.SubArray(index,fileNameLength).Bytes;
               string fileName = Encoding.ASCII.GetString(fileNameBytes,0,fileNameBytes.Length);
               index += fileNameLength;
               int dataLength = EventMessage.GetInt(body.Bytes,ref index);
               if (dataLength <= 0)
               {
                  logger_.LogDebug("Invalid bodylength {0}",dataLength);
               }
               else
               {
                  object msgObject = null;
                  // The data must end exactly at count: a 19-byte body with a 1-byte name reaches
                  // index 9 here, so the data length must be 10.
                  if ((index + dataLength) == count)
                  {
                     msgObject = EventFactory.FromBytes(body.SubArray(index,dataLength));
                     eventMessage = new EventMessage(fileName,msgObject);
                  }
                  else
                  {
                     logger_.LogDebug("Invalid event length expected {0} got {1}",(count-index),dataLength);
                  }
               }
            }
         }
         catch (Exception exception)
         {
            // Reads past the buffer and EventFactory failures are logged here and also yield null.
            logger_.LogDebug("MakeMessage exception - '{0}'",exception.Message);
         }
         return eventMessage;
      }
      public bool IncludeHeaders
      {
         get
         {
            return false;
         }
      }
   }
}
