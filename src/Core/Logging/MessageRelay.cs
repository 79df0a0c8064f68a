/*
 * Receives length-framed messages from a TCP socket through a chain of asynchronous reads and
 * hands each one to a callback. Each cycle reads HeaderSize bytes, asks the factory for the body
 * size, reads the body, lets the factory build a message, raises ProcessMessage and then starts
 * the next header read. ReadComplete reissues short reads for the remainder. A read or send
 * failure, an empty read or an unusable message drops the connection once, which disposes the
 * socket and raises ConnectionDropped. Assign both callbacks before StartListening, since reading
 * begins there.
 */
#region Using directives

using System;
using Galsabex.Payments.Core.Net.TCP;

#endregion

namespace Galsabex.Payments.Core.Logging
{
   internal class MessageRelay 
   {
      public delegate void ConnectionDroppedHandler(MessageRelay relay);
      public delegate void ProcessMessageHandler(MessageRelay relay,object request);
      
      public ConnectionDroppedHandler ConnectionDropped;
      public ProcessMessageHandler    ProcessMessage;

      private enum MessageReceiveState
      {
         Header,
         Body
      }

      private ByteArray  rxBuffer_ = new ByteArray(1024,0);
      private bool           isSocketClosed_;

      private IMessageFactory msgFactory_;
      private TcpSocket         socket_;
      private EventHandler    readCompleteHandler_;
      /// <summary>
      /// Bytes received so far in the current phase, and the count needed to finish it; with
      /// IncludeHeaders, the target covers header and body together.
      /// </summary>
      private int currentRxBufferSize_;
      private int targetRxBufferSize_;
      private MessageReceiveState  messageReceiveState_;
      private string id_;

      private static Logger logger_ = new Logger();

      public MessageRelay(TcpSocket socket,IMessageFactory msgFactory)
      {
         if (socket == null)
         {
            throw new ArgumentNullException("socket");
         }

         if (msgFactory == null)
         {
            throw new ArgumentNullException("msgFactory");
         }
            
         socket_      = socket;
         msgFactory_  = msgFactory;

         // The endpoint text only labels log lines; if reading it throws, a placeholder is used.
         try
         {
            id_ = socket.RemoteEndPoint.ToString();
         }
         catch
         {
            id_ = "?.?.?.?";
         }
      }

      /// <summary>
      /// Creating the handler marks the relay as started, so later calls do nothing.
      /// </summary>
      public void StartListening()
      {
         if (readCompleteHandler_ == null)
         {
            readCompleteHandler_  = new EventHandler(ReadComplete);
            BeginReadHeader();
         }
      }
      public string ID
      {
         get
         {
            return id_;
         }
      }
      public bool IsOpen
      {
         get
         {
            return !isSocketClosed_;
         }
      }
      public bool IncludeHeaders
      {
         get
         {
            return msgFactory_.IncludeHeaders;
         }
      }

      public void Close()
      {
         DropConnection();
      }
      /// <summary>
      /// The flag is swapped under the lock, so when the read and send paths fail together, only
      /// one caller disposes the socket and raises ConnectionDropped.
      /// </summary>
      private void DropConnection()
      {
         bool wasOpen = false;
         lock(this)
         {
            wasOpen = !isSocketClosed_;
            isSocketClosed_ = true;
         }
         if (wasOpen)
         {
            logger_.LogDebug("{0} Dropping connection",id_);

            try
            {
               socket_.Dispose();
            }
            catch (Exception exception)
            {
               logger_.LogDebug("{0} Socket shutdown exception - {1}",id_,exception.Message);
            }

            // Notify the user ...

            try
            {
               // Handler exceptions are logged and swallowed, so they do not reach whichever read,
               // send or close call triggered the drop.
               if (ConnectionDropped != null)
               {
                  ConnectionDropped(this);
               }
            }
            catch (Exception exception)
            {
               logger_.LogDebug("{0} ConnectionDroppped exception - {1}",id_,exception.Message);
            }
         }
      }

      /// <summary>
      /// Writes are skipped once the relay is closed, and a failed write drops the connection
      /// instead of throwing to the caller.
      /// </summary>
      public void SendMessage(ByteArray array)
      {
         try
         {
            if (!isSocketClosed_)
            {
               socket_.Write(array);
            }
         }
         catch (Exception exception)
         {
            logger_.LogDebug("{0} Send message exception - '{1}'",id_,exception.Message);
            DropConnection();
         }
      }

      /// <summary>
      /// With no ProcessMessage handler, the received bytes are discarded. A factory exception or a
      /// null result drops the connection, while an exception from the handler is only logged and
      /// the connection stays open.
      /// </summary>
      private void OnIncomingMessage()
      {
         if (ProcessMessage != null)
         {
            object nextMessage = null;

            try
            {
               // targetRxBufferSize_ is the byte count of the finished buffer; it includes the
               // header only when IncludeHeaders is set.
               nextMessage = msgFactory_.MakeMessage(rxBuffer_,targetRxBufferSize_);
            }
            catch (Exception exception)
            {
               logger_.LogDebug("{0} Exception while creating a new message - {1}",id_,exception.Message);
            }

            if (nextMessage != null)
            {
               try
               {
                  ProcessMessage(this,nextMessage);
               }
               catch (Exception exception)
               {
                  logger_.LogDebug("{0} Exception while processing response - {1}",id_,exception.Message);
               }
            }
            else
            {
               logger_.LogDebug("{0} Unexpected null message created",id_);
               DropConnection();
            }
         }
      }
      /// <summary>
      /// Clearing the buffer lets the first chunk of the read become the buffer itself.
      /// </summary>
      private void BeginReadHeader()
      {
         currentRxBufferSize_ = 0;
         messageReceiveState_ = MessageReceiveState.Header;
         targetRxBufferSize_  = msgFactory_.HeaderSize;
         rxBuffer_            = null;

         try
         {
            socket_.BeginRead(targetRxBufferSize_,readCompleteHandler_);
         }
         catch (Exception exception)
         {
            logger_.LogDebug("{0} Read header exception - '{1}'",id_,exception.Message);
            DropConnection();
         }
      }
      /// <summary>
      /// With IncludeHeaders, the header stays in the buffer and the target grows to header plus
      /// body, so an 8-byte header and a 19-byte body give 27. Otherwise the buffer is discarded
      /// and the target is 19. A size of zero or less, such as -1 from a rejected header, drops the
      /// connection.
      /// </summary>
      private void BeginReadBody()
      {
         try
         {
            int bodySize = msgFactory_.BodySize(rxBuffer_);
            if (IncludeHeaders)
            {
               targetRxBufferSize_ += bodySize;
            }
            else
            {
               currentRxBufferSize_ = 0;
               targetRxBufferSize_  = bodySize;
               rxBuffer_            = null;
            }

            if (bodySize > 0)
            {
               messageReceiveState_  = MessageReceiveState.Body;
               socket_.BeginRead(bodySize,readCompleteHandler_);
            }
            else
            {
               logger_.LogDebug("{0} Illegal message body size ({1})",id_,bodySize);
               DropConnection();
            }
         }
         catch (Exception exception)
         {
            logger_.LogDebug("{0} Failed receiving message body - {1}",id_,exception.Message);
            DropConnection();
         }
      }
      private void ReadComplete(object sender, EventArgs e)
      {
         IStreamReadOperation operation = sender as IStreamReadOperation;
         if (operation != null)
         {
            try
            {
               ByteArray bytesRead = operation.End();
               // A null or empty result drops the connection.
               if (bytesRead != null && bytesRead.Count > 0)
               {
                  if (rxBuffer_ == null)
                  {
                     rxBuffer_ = bytesRead;
                  }
                  else
                  {
                     rxBuffer_.Append(bytesRead);
                  }

                  currentRxBufferSize_ = rxBuffer_.Count;
                  if (currentRxBufferSize_ >= targetRxBufferSize_)
                  {
                     switch (messageReceiveState_)
                     {
                        case MessageReceiveState.Header:
                           BeginReadBody();
                           break;
                        case MessageReceiveState.Body:
                           OnIncomingMessage();
                           // Processing can close the relay, in which case no further header is
                           // read.
                           if (!isSocketClosed_)
                           {
                              BeginReadHeader();
                           }
                           break;
                     }
                  }
                  else // Keep receiving ...
                  {
                     try
                     {
                        // Requests only the missing bytes: a target of 19 with 12 received asks
                        // for 7.
                        socket_.BeginRead(targetRxBufferSize_-currentRxBufferSize_,readCompleteHandler_);
                     }
                     catch (Exception exceptionInner)
                     {
                        logger_.LogDebug("{0} RxData.BeginRead exception - '{1}'",id_,exceptionInner.Message);
                        DropConnection();
                     }
                  }
               }
               else
               {
                  DropConnection();
               }
            }
            catch
            {
               // A failure in End or in the state handling drops the connection.
               DropConnection();
            }
         }
      }
   }
}
