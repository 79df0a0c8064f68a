/*
 * Serves one accepted logging connection. A MessageRelay with SocketLoggerMsgFactory decodes
 * EventMessages, and each event is appended to a file named from the message's file name plus the
 * peer's IP address. The appender is created on the first message and replaced whenever the file
 * name changes, compared without case. A missing file name, a payload that is not an event, or a
 * message of another type closes the connection. A dropped connection unregisters from the
 * registry and closes the appender.
 */
#region Using directives

using System;
using System.IO;
using Galsabex.Payments.Core.Net.TCP;

#endregion

namespace Galsabex.Payments.Core.Logging
{
   internal class ServerSocketLogger
   {
      private string logDirectory_;
      private string currentBaseLogName_;
      private string initialMessage_;
      /// <summary>
      /// Holds only the address, not the port, so connections from one host that send the same file
      /// name share one log name.
      /// </summary>
      private string connectionID_;
      private CustomFileAppender localAppender_;
      private MessageRelay relay_;
      private ILoggerRegistry registry_;
      private string fullLogName_ = string.Empty;
      private Logger logger_ = new Logger();
      public ServerSocketLogger(TcpSocket socket,ILoggerRegistry registry,string directory,string initialMessage)
      {
         logDirectory_ = directory;
         registry_ = registry;
         connectionID_ = socket.RemoteEndPoint.Address.ToString();
         initialMessage_ = initialMessage;
         relay_ = new MessageRelay(socket,new SocketLoggerMsgFactory());
         // Both handlers are set before StartListening, so no completed read finds them missing,
         // and registering comes last.
         relay_.ProcessMessage = new MessageRelay.ProcessMessageHandler(IncomingMessage);
         relay_.ConnectionDropped = new MessageRelay.ConnectionDroppedHandler(ConnectionDropped);
         relay_.StartListening();
         registry_.Add(this);
      }
      public void Close()
      {
         logger_.LogDebug("Closing server side logger");
         relay_.Close();
         CloseAppender();
         RemoveFromRegistry();
      }
      private void IncomingMessage(MessageRelay sender,object message)
      {
         if (message is EventMessage)
         {
            AppendEvent((EventMessage)message);
         }
         else
         {
            if (message == null)
            {
               logger_.LogDebug("incoming message is null");
            }
            else
            {
               logger_.LogDebug("incoming message is not valid");
               Close();
            }
         }
      }
      public string ExpandedLogName
      {
         get
         {
            return fullLogName_;
         }
      }
      /// <summary>
      /// Replaces every character that is invalid in a file name, and the volume separator, with
      /// '_'; where that separator is ':', an IPv6 address's colons become underscores.
      /// </summary>
      private string CleanFilename(string name)
      {
         char[] invalid = Path.GetInvalidFileNameChars();
         foreach (char ch in invalid)
         {
            name = name.Replace(ch,'_');
         }
         name = name.Replace(Path.VolumeSeparatorChar,'_');
         return name;
      }
      /// <summary>
      /// Returns false when the message had no file name, because Close has then released the
      /// appender. On the first message the stored name is null, so the comparison differs and a
      /// change is logged before the appender opens.
      /// </summary>
      private bool OpenAppenderIfRequired(EventMessage m)
      {
         if (m.FileName != null && m.FileName.Length > 0)
         {
            if (string.Compare(m.FileName,currentBaseLogName_,true) != 0)
            {
               logger_.LogDebug("File name has changed from '{0}' to '{1}'",currentBaseLogName_,m.FileName);
               CloseAppender();
            }
            if (localAppender_ == null)
            {
               currentBaseLogName_ = m.FileName;
               fullLogName_ = CleanFilename(string.Format("{0}_{1}",currentBaseLogName_,connectionID_));
               localAppender_ = new CustomFileAppender(logDirectory_,fullLogName_,initialMessage_);
               // CustomFileAppender.Open does nothing; the file itself is created by the first
               // Append.
               localAppender_.Open();
            }
         }
         else
         {
            logger_.LogDebug("Incoming message without a filename");
            Close();
         }
         return localAppender_ != null;
      }
      private void CloseAppender()
      {
         if (localAppender_ != null)
         {
            localAppender_.Close();
            localAppender_ = null;
         }
      }
      private void AppendEvent(EventMessage m)
      {
         if (OpenAppenderIfRequired(m))
         {
            Event ev;
            SimpleEvent sev = m.Parameter as SimpleEvent;
            // SimpleEvent is tried first, and anything that is neither type closes the connection.
            if (sev != null)
            {
               localAppender_.Append(sev);
            }
            else if ((ev = m.Parameter as Event) != null)
            {
               localAppender_.Append(ev);
            }
            else
            {
               logger_.LogDebug("Incoming log message without an event for file '{0}'",m.FileName);
               Close();
            }
         }
      }
      private void RemoveFromRegistry()
      {
         if (registry_ != null)
         {
            registry_.Remove(this);
         }
      }
      /// <summary>
      /// The relay has already closed itself, so only the registry entry and the file are released
      /// here.
      /// </summary>
      private void ConnectionDropped(MessageRelay sender)
      {
         RemoveFromRegistry();
         CloseAppender();
      }
      /// <summary>
      /// Without an appender, the system clock is returned and a set value is discarded; an
      /// appender opened later starts with no offset.
      /// </summary>
      public DateTime CurrentTime
      {
         get
         {
            DateTime dateTime = DateTime.Now;
            if (localAppender_ != null)
            {
               dateTime = localAppender_.CurrentTime;
            }
            return dateTime;
         }
         set
         {
            if (localAppender_ != null)
            {
               localAppender_.CurrentTime = value;
            }
         }
      }
   }
}
