using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using Galsabex.Payments.Core.Logging;

namespace Galsabex.Payments.Core.Net.TCP
{
    /// <summary>
    /// Callback when a client has connected.
    /// </summary>
    public delegate void TcpConnectionHandler(TcpSocket socket);

    /// <summary>
    /// Listener for a TcpSocket connection.
    /// </summary>
    public class TcpSocketListener : DisposableObject
    {
        /// <summary>
        /// Initializes a new instance of the TcpSocketListener class with the default 
        /// maximum queue size.
        /// </summary>
        public TcpSocketListener()
        {
            // Ten pending connections are allowed in the backlog when no queue size is given.
            queueSize_ = 10;
        }

        /// <summary>
        /// Initializes a new instance of the TcpSocketListener class with the specified 
        /// maximum queue size.
        /// </summary>
        /// <param name="queueSize">The maximum number of pending connections in 
        /// the queue.</param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// queueSize is not in the range 0-1000.</exception>
        public TcpSocketListener(int queueSize)
        {
            // Zero and 1000 are both accepted.
            if (queueSize < 0 || queueSize > 1000)
            {
                // Runs before throwing so that the partly built object is cleaned up.
                HandleConstructorException();
                throw new ArgumentOutOfRangeException("queueSize", queueSize, "must be between 0 and 1000");
            }

            queueSize_ = queueSize;
        }

        #region DisposableObject Methods

        /// <summary>
        /// Close the listening socket.
        /// </summary>
        protected override void OnDispose()
        {
            // Closing the socket under the lock finishes any pending BeginAccept, so OnConnection
            // runs and then sees Disposed.
            lock (lockObject_)
            {
                if (socket_ != null)
                {
                    socket_.Close();
                }
            }
        }

        #endregion  // DisposableObject Methods

        #region Public Methods

        /// <summary>
        /// Gets the IP address and port number of the socket.
        /// </summary>
        /// <exception cref="ObjectDisposedException">
        /// The socket has been disposed.</exception>
        /// <exception cref="InvalidOperationException">
        /// The listener has not been marked as listening yet.</exception>
        public IPEndPoint Address
        {
            get
            {
                lock (lockObject_)
                {
                    ThrowOnDisposed();

                    // Set only after a successful Restart, and cleared when the socket is closed,
                    // so it reads as "not listening" until then.
                    if (address_ != null)
                    {
                        return address_;
                    }

                    throw new InvalidOperationException("TcpSocketListener is not listening");
                }
            }
        }

        /// <summary>
        /// Start listening for new connection in a thread from the worker pool.
        /// </summary>
        /// <param name="handler">Callback to handle each connected client.</param>
        /// <param name="port">Port for the socket.</param>
        /// <exception cref="ObjectDisposedException">
        /// The socket has been disposed.</exception>
        /// <exception cref="ArgumentNullException">
        /// handler is a null reference.</exception>
        /// <exception cref="SocketException">
        /// A socket error occurred.</exception>
        /// <exception cref="InvalidOperationException">
        /// Listener has already been started.</exception>
	    public void StartListening(TcpConnectionHandler handler, int port)
        {
            StartListening(handler, IPAddress.Any, port);
        }

        /// <summary>
        /// Start listening for new connection in a thread from the worker pool.
        /// </summary>
        /// <param name="handler">Callback to handle each connected client.</param>
        /// <param name="interfaceAddr">IP address of the listening interface.</param>
        /// <param name="port">Port for the socket.</param>
        /// <exception cref="ObjectDisposedException">
        /// The socket has been disposed.</exception>
        /// <exception cref="ArgumentNullException">
        /// handler is a null reference.</exception>
        /// <exception cref="SocketException">
        /// A socket error occurred.</exception>
        /// <exception cref="InvalidOperationException">
        /// Listener has already been started.</exception>
	    public void StartListening(TcpConnectionHandler handler, IPAddress interfaceAddr, int port)
        {
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }

            lock (lockObject_)
            {
                ThrowOnDisposed();

                connectHandler_ = handler;
                interfaceAddr_ = interfaceAddr;
                port_ = port;

                // A non-null socket means listening has already started; after a failed Restart it
                // is null again, so StartListening can be called again.
                if (socket_ == null)
                {
                    Restart();
                }
                else
                {
                    throw new InvalidOperationException("already listening");
                }
            }
        }
        #endregion  // Public Methods
        #region Private Methods

        /// <summary>
        /// Handle new connections and re-arm for new ones.
        /// </summary>
        /// <param name="result">Results for this operation.</param>
        private void OnConnection(IAsyncResult result)
        {
            Socket connection = null;
            try
            {
                // The lock keeps OnDispose from closing the socket while EndAccept or BeginAccept
                // runs on it.
                lock (lockObject_)
                {
                    if (!Disposed)
                    {
                        Testing.Exceptions.EndAccept.Simulate();
                        connection = socket_.EndAccept(result);
                        if (connection != null)
                        {
                            // Pass new connections to another thread
                            if (connectHandler_ != null)
                            {
                                // The handler runs on a pool thread so that accepting can be
                                // re-armed at once without waiting for the handler.
                                ThreadPool.QueueUserWorkItem(ConnectHandler, connection);
                            }

                            // Listen for new connections
                            if (socket_ != null)
                            {
                                Testing.Exceptions.BeginAccept.Simulate();
                                // Re-arms for the next client; without this only one connection
                                // would ever be accepted.
                                socket_.BeginAccept(OnConnection, null);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Log as much information possible about problem
                try
                {
                    // A logging failure must not stop the restart below, hence the empty catch.
                    logger_.LogError("OnConnection: Failed to accept new connection ({0}).",
                        ex.Message);
                }
                catch { }

                // Create a background thread to start a new listening
                ThreadPool.QueueUserWorkItem(QueuedRestart);
            }
        }

        /// <summary>
        /// Restart the socket after a failure.
        /// </summary>
        /// <param name="unused">Unused argument.</param>
        /// <remarks>The parameter is required to use this method as a thread entry point.</remarks>
        private void QueuedRestart(object unused)
        {
            // Retries every three seconds until Restart succeeds; there is no retry limit.
            try
            {
                // Wait a bit for things to settle on the server
                Thread.Sleep(TimeSpan.FromSeconds(3.0));

                lock (lockObject_)
                {
                    if (!Disposed)
                        Restart();
                }
            }
            catch (Exception ex)
            {
                // Log as much information possible about problem
                try
                {
                    logger_.LogError("QueuedRestart: Failed to restart listener ({0}).",
                        ex.Message);
                }
                catch { }

                // Create a background thread to restart
                ThreadPool.QueueUserWorkItem(QueuedRestart);
            }
        }

        /// <summary>
        /// Start or restart the listening socket.
        /// </summary>
        private void Restart()
        {
            try
            {
                if (socket_ != null)
                {
                    // Cleanup for a re-start
                    socket_.Shutdown(SocketShutdown.Both);
                    // Passing true allows the same socket to be bound and listened on again.
                    socket_.Disconnect(true);
                }
                else
                {
                    // Make a new socket
                    socket_ = new Socket(AddressFamily.InterNetwork,
                        SocketType.Stream, ProtocolType.Tcp);
                }

                // Bind to the correct address
                socket_.Bind(new IPEndPoint(interfaceAddr_, port_));

                // Start listening for new connections
                socket_.Listen(queueSize_);
                Testing.Exceptions.BeginAccept.Simulate();
                socket_.BeginAccept(OnConnection, null);

                // Keep a reference to our real listen IP and port
                address_ = (IPEndPoint)socket_.LocalEndPoint;

                // When bound to all interfaces, a concrete host IPv4 address is reported instead
                // of 0.0.0.0.
                if (address_.Address.Equals(IPAddress.Any))
                {
                    address_.Address = DeviceIndependent.Environment.GetIPV4Address(Dns.GetHostName());
                }
                // Stores the actual port, so that binding to port 0 and then restarting reuses the
                // port the system chose.
                port_ = address_.Port;
            }
            catch
            {
                // Cleanup
                if (socket_ != null)
                {
                    // On any failure the socket is closed and cleared before the exception is
                    // rethrown, so a later StartListening can try again.
                    socket_.Close();
                    socket_ = null;
                }

                // Pass the exception along to the caller
                throw;
            }
        }

        /// <summary>
        /// Pass new connection to the watcher handler.
        /// </summary>
        /// <param name="state">Connection casted to an object.</param>
        private void ConnectHandler(object state)
        {
            Socket socket = state as Socket;
            if (connectHandler_ != null)
            {
                TcpSocket connection = new TcpSocket(socket);
                try
                {
                    connectHandler_.Invoke(connection);
                }
                catch (Exception e)
                {
                    // Close the socket if an exception was thrown
                    // the server should clean up its own data
                    connection.Dispose();

                    // Log the problem encountered while processing the connection
                    try
                    {
                        logger_.LogWarning("ConnectHandler detected exception: {0}", e);
                    }
                    catch { }
                }
            }
        }
        #endregion  // Private Methods
        #region Private Fields

        /// <summary>
        /// Callback when a client is connected.
        /// </summary>
        private TcpConnectionHandler connectHandler_;

        /// <summary>
        /// Maximum number of connections in the queue.
        /// </summary>
        private int queueSize_;

        /// <summary>
        /// The socket used for listening.
        /// </summary>
        private Socket socket_;

        /// <summary>
        /// Combined IP address and port number of the listening socket.
        /// </summary>
        private IPEndPoint address_;

        /// <summary>
        /// IP interface address to bind to.
        /// </summary>
        private IPAddress interfaceAddr_;

        /// <summary>
        /// Port number to use.
        /// </summary>
        private int port_;

        /// <summary>
        /// Logger to use.
        /// </summary>
        private static SimpleLogger logger_ = new SimpleLogger("TcpSocketListener");

        #endregion  // Private Fields
    }
}
