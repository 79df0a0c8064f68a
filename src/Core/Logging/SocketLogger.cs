/*
 * Runs a TCP log server: Open listens on a port, and each connected socket gets a
 * ServerSocketLogger, which registers itself here through ILoggerRegistry. The registry is a
 * Hashtable keyed by the logger instance and guarded by its SyncRoot. Registering first closes any
 * other logger with the same expanded log name, so one file has one writer at a time. Close stops
 * the listener and closes every registered logger, and CurrentTime forwards to the loggers'
 * appenders.
 */
#region Using directives

using System;
using System.Net;
using System.Collections;
using Galsabex.Payments.Core.Net.TCP;

#endregion

namespace Galsabex.Payments.Core.Logging
{
   public class SocketLogger : ILoggerRegistry 
   {
      private string logDirectory_;
      private int port_;
      private string initialMessage_;
      private Galsabex.Payments.Core.Net.TCP.TcpSocketListener listener_;
      private Hashtable activeLoggers_ = new Hashtable();
      private static Logger logger_ = new Logger();

      public SocketLogger(string logDirectory,int port)
      { 
         port_ = port;
         logDirectory_ = logDirectory;
         initialMessage_ = null;
      }

      public SocketLogger(string logDirectory,int port, string initialMessage)
      {
         port_ = port;
         logDirectory_ = logDirectory;
         initialMessage_ = initialMessage;
      }
      public void Open()
      {
         StartListening();
      }
      public void Close()
      {
         StopListening();
         DropActiveLoggers();
      }
      /// <summary>
      /// The localhost lookup only confirms that some address exists and throws
      /// ApplicationException otherwise; the addresses it returns are not used.
      /// </summary>
      private void StartListening()
      {
    	   IPHostEntry ipHostEntry = System.Net.Dns.GetHostEntry("localhost");
         if (ipHostEntry.AddressList.Length > 0)
         {
   			listener_ = new TcpSocketListener();
   			listener_.StartListening(new TcpConnectionHandler(ConnectionHandler),port_);
         }
         else
         {
            throw new System.ApplicationException("No IP addresses available for this machine");
         }
      }
      /// <summary>
      /// The new logger is not stored here; it is tracked only through the registry entry it adds
      /// for itself.
      /// </summary>
      private void ConnectionHandler(TcpSocket socket)
      {
         if (socket.Socket.Connected)
         {
            logger_.LogInfo("New socket logger connection from '{0}' connecting to '{1}'",socket.RemoteEndPoint.ToString(),socket.LocalEndPoint.ToString());
            new ServerSocketLogger(socket,this,logDirectory_,initialMessage_);
         }
      }
      private void StopListening()
      {
         try
         {
            if (listener_ != null)
            {
               listener_.Dispose();
            }
         }
         catch (Exception exception)
         {
            logger_.LogDebug("Exception stopping listener - '{0}'",exception.Message);
         }
      }
      /// <summary>
      /// Snapshots and clears the table under the lock, then closes the loggers outside it; each
      /// Close then calls Remove for an entry that is already gone, which has no effect.
      /// </summary>
      private void DropActiveLoggers()
      {
         ArrayList loggersToDrop;
         lock(activeLoggers_.SyncRoot)
         {
            loggersToDrop = new ArrayList(activeLoggers_.Values);
            activeLoggers_.Clear();
         }
         foreach (ServerSocketLogger logger in loggersToDrop)
         {
            logger.Close();
         }
      }
      /// <summary>
      /// Reads from whichever logger the Hashtable enumerates first, or from the system clock when
      /// none is registered; setting it updates every registered logger.
      /// </summary>
      public DateTime CurrentTime
      {
         get
         {
            DateTime currentTime = DateTime.Now;
            lock(activeLoggers_.SyncRoot)
            {
               IEnumerator enumerator = activeLoggers_.Values.GetEnumerator();
               if (enumerator.MoveNext())
               {
                  currentTime = ((ServerSocketLogger)enumerator.Current).CurrentTime;
               }
            }
            return currentTime;
         }
         set
         {
            lock(activeLoggers_.SyncRoot)
            {
               foreach (ServerSocketLogger logger in activeLoggers_.Values)
               {
                  logger.CurrentTime = value;
               }
            }
         }
      }
      public int Active
      {
         get
         {
            lock(activeLoggers_.SyncRoot)
            {
               return activeLoggers_.Count;
            }
         }
      }
      /// <summary>
      /// Runs from Add with SyncRoot already held. Monitor locks are re-entrant, so the removals
      /// and each Close, whose Remove takes the same lock, happen inside that hold.
      /// </summary>
      private void DropLogger(ServerSocketLogger loggerToDrop)
      {
         string expandedLogName = loggerToDrop.ExpandedLogName;
         ArrayList existingLoggers = new ArrayList();
         lock(activeLoggers_.SyncRoot)
         {
            foreach (ServerSocketLogger logger in activeLoggers_.Values)
            {
               // Matches the logger itself or any other logger already writing to the same
               // expanded name.
               if (logger == loggerToDrop || (string.Compare(expandedLogName,logger.ExpandedLogName) == 0))
               {
                  existingLoggers.Add(logger);
               }
            }
         }
         foreach (ServerSocketLogger logger in existingLoggers)
         {
            logger_.LogDebug("Removing pre-existing logger {0}",expandedLogName);
            activeLoggers_.Remove(logger);
            logger.Close();
         }
      }
      void ILoggerRegistry.Add(ServerSocketLogger logger)
      {
         lock(activeLoggers_.SyncRoot)
         {
            DropLogger(logger);
            // Hashtable.Add throws on a duplicate key, and DropLogger prevents that by removing
            // this logger first if it is present.
            activeLoggers_.Add(logger,logger);
         }
      }
      void ILoggerRegistry.Remove(ServerSocketLogger logger)
      {
         lock(activeLoggers_.SyncRoot)
         {
            activeLoggers_.Remove(logger);
         }
      }
   }
}
