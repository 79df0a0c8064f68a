using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading;

using Galsabex.Payments.Core.DeviceIndependent;
using Galsabex.Payments.Core.Logging;
using Galsabex.Payments.Core.Streams;

namespace Galsabex.Payments.Core.Net.TCP
{
    /// <summary>
    /// Protects an underlying socket communication link with mutex and provides
    /// timeout controlled read/write methods.
    /// </summary>
    public class TcpSocket : DisposableObject, IStream
    {
        /// <summary>
        /// One asynchronous read on a TcpSocket. Begin may be called only once per instance, and it
        /// tries a synchronous read before falling back to BeginReceive.
        /// </summary>
        internal class TcpSocketReadOperation : IStreamReadOperation
        {
            private ByteArray buffer_;
            private int bytesRead_;
            private int minBytesToRead_;
            private int maxBytesToRead_;
            private TcpSocket socket_;
            private EventHandler readCompleteHandler_;
            private IAsyncResult asyncResult_;
            private object lockObject_ = new object();
            private bool isComplete_ = false;
            private bool started_ = false;

            private static readonly SimpleLogger logger_ = new SimpleLogger("TcpSocketReadOperation");

            public TcpSocketReadOperation(TcpSocket socket)
            {
                socket_ = socket;
            }

            public bool WaitForCompletion(TimeSpan timeout)
            {
                DateTime end = DateTime.Now.Add(timeout);
                // Spins until StartRead has run, or Begin completed at once, because asyncResult_
                // is null before that; this wait ignores the timeout.
                while (!started_)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(0.05));
                }
                while (!isComplete_ && DateTime.Now < end)
                {
                    // The remaining time is recomputed on each pass so the total wait never passes
                    // the deadline.
                    TimeSpan t = end - DateTime.Now;

                    if (t >= TimeSpan.Zero)
                    {
                        lock (lockObject_)
                        {
                            // The wait handle can signal before OnReadComplete sets isComplete_,
                            // so the loop checks again.
                            asyncResult_.AsyncWaitHandle.WaitOne(t, false);
                        }
                    }
                }

                return isComplete_;
            }

            /// <summary>
            /// Initiates an asynchronous read operation.
            /// </summary>
            /// <param name="minBytesToRead">Minimum number of bytes to read (Read will complete at
            /// first attempt to read fewer bytes or minBytesToRead if specified.</param>
            /// <param name="maxBytesToRead">The maximum number of bytes to attempt to read.</param>
            /// <remarks>
            /// <para>
            /// When this method is first called it attempts to read up to <i>maxBytesToRead</i> bytes.
            /// If the first attempt to read succeeds in reading fewer than <i>minBytesToRead</i> bytes (1
            /// if <i>minBytesToRead</i> is not specified), the read operation is assumed to complete.
            /// </para>
            /// <para>
            /// If minBytesToRead or more are successfully read on the first attempt and more are
            /// expected, an asynchronous read will be started under the assumption that if data is available
            /// to read on the first attempt then it will be available before the second
            /// asychronous read is handled and possibly again before the third, etc, such that
            /// a read operation can be invoked until all available data is read after which the read
            /// operation will complete.
            /// </para>
            /// <para>
            /// Once a read operation completes, <i>readCompleteHandler</i> is called.  The result of
            /// calling <i>Start</i> is always <i>true</i> unless <i>End</i> has already been called.
            /// </para>
            /// <para>
            /// Async reads optimize latency (to the extent possible).  They attempt to complete as
            /// quickly as possible and can return as few as 1 byte when operating in the Async mode.
            /// 
            /// Sync reads, however, try to read as much as possible up to <i>maxBytesToRead</i> where
            /// possible and will continue reading until that number is reached or <i>timeout</i> seconds
            /// elapses without receipt of data.
            /// </para>
            /// </remarks>
            public void Begin(int minBytesToRead, int maxBytesToRead, EventHandler completionHandler)
            {
                lock (lockObject_)
                {
                    // buffer_ is non-null only after Begin has run once, so it marks the second
                    // call.
                    if (buffer_ == null)
                    {
                        //// Try initial synchronous read (may complete)
                        bytesRead_ = 0;
                        minBytesToRead_ = minBytesToRead;
                        maxBytesToRead_ = maxBytesToRead;
                        readCompleteHandler_ = completionHandler;
                        buffer_ = new ByteArray(maxBytesToRead_, (byte)0);
                        // The zero timeout makes the socket Read try exactly one poll-and-receive.
                        bytesRead_ += socket_.Read(buffer_, 0, minBytesToRead, maxBytesToRead, TimeSpan.Zero);
                        if (bytesRead_ < minBytesToRead)
                        {
                            //// Not complete, start asynch read from current point in buffer
                            //// We start the new asynch on a new thread because this method
                            /// may be called on the Completion thread of another async
                            /// operation, in which case it is not OK to start a nested
                            /// Complete, which will occur if .Begin() on the
                            /// socket is called on the Begin() call stack.  Once the original
                            /// Complete call stack exits then the asynch will complete
                            /// on the new thread normally.
                            if (Thread.CurrentThread.IsThreadPoolThread)
                            {
                                StartRead();
                            }
                            else
                            {
                                System.Threading.ThreadPool.QueueUserWorkItem(StartNewRead);
                            }
                        }
                        else
                        {
                            //// Read is complete
                            started_ = true;
                            Complete();

                            //// Call user handler on a new thread
                            if (readCompleteHandler_ != null)
                            {
                                // Runs the handler on a pool thread so it never runs inside the
                                // caller's Begin or the lock.
                                System.Threading.ThreadPool.QueueUserWorkItem(ExecuteHandler);
                            }
                        }
                    }
                    else
                    {
                        throw new NotSupportedException("Attempt to call Begin() twice.");
                    }
                }
            }

            /// <summary>
            /// Ends an asynchronous read operation and returns the bytes read.
            /// </summary>
            /// <returns>The bytes read.</returns>
            public ByteArray End()
            {
                if (!isComplete_)
                {
                    // Waits in 10-second slices until the read completes; if it never completes,
                    // this never returns.
                    while (!WaitForCompletion(TimeSpan.FromSeconds(10)))
                        ;
                }
                // Returns only the bytes actually filled; the rest of the buffer is dropped.
                return buffer_.SubArray(0, bytesRead_);
            }

            private void OnReadComplete(IAsyncResult result)
            {
                try
                {
                    try
                    {
                        int bytesRead = socket_.Socket.EndReceive(result);

                        // Zero bytes from EndReceive means the peer shut down its side.
                        if (bytesRead > 0)
                        {
                            //// Update total bytes read
                            bytesRead_ += bytesRead;

                            //// Check if read has not completed
                            if (bytesRead_ < minBytesToRead_)
                            {
                                //// Not complete, continue the read process asynchronously
                                try
                                {
                                    StartRead();
                                }
                                catch
                                {
                                    // If the follow-up BeginReceive throws, the read ends and the
                                    // socket is marked as ended.
                                    CompleteAndEndStream();
                                }
                            }
                            else
                            {
                                Complete();
                            }
                        }
                        else
                        {
                            //// Unexpected case: peer closed connection
                            CompleteAndEndStream();
                        }
                    }
                    catch (Exception)
                    {
                        CompleteAndEndStream();
                    }

                }
                finally
                {
                    // Runs for every path through OnReadComplete, so the handler fires once the
                    // operation is marked complete.
                    if (isComplete_)
                    {
                        if (readCompleteHandler_ != null)
                        {
                            // A callback that completed synchronously is still on the BeginReceive
                            // call stack, so the handler is moved to a pool thread to avoid
                            // nesting.
                            if (result.CompletedSynchronously)
                            {
                                System.Threading.ThreadPool.QueueUserWorkItem(ExecuteHandler);
                            }
                            else
                            {
                                ExecuteHandler(null);
                            }
                        }
                    }
                }
            }

            private void ExecuteHandler(object state)
            {
                try
                {
                    readCompleteHandler_(this, null);
                }
                catch (Exception e)
                {
                    logger_.LogWarning("Completion handler threw exception: {0}", e);
                }
            }

            private void StartRead()
            {
                lock (lockObject_)
                {
                    try
                    {
                        // Receives into the rest of the buffer, starting at bytesRead_ and never
                        // going past maxBytesToRead_.
                        asyncResult_ = socket_.Socket.BeginReceive(
                            buffer_.Bytes,
                            bytesRead_,
                            maxBytesToRead_ - bytesRead_,
                            SocketFlags.None,
                            OnReadComplete,
                            null
                            );
                        // started_ is set on both success and failure, so WaitForCompletion never
                        // spins forever on a failed start.
                        started_ = true;
                    }
                    catch (Exception ex)
                    {
                        started_ = true;
                        CompleteAndEndStream();
                        // A failed follow-up read (asyncResult_ already set) leaves the handler
                        // to OnReadComplete's finally, so it runs once.
                        if (readCompleteHandler_ != null && asyncResult_ == null)
                        {
                            // This call runs synchronously while holding lockObject_.
                            readCompleteHandler_(this, null);
                        }
                        try
                        {
                            //// There was an unhadnled technical problem
                            logger_.LogError("StartNewRead; Caught unhandled exception: {0}", ex);
                        }
                        catch
                        {
                        }
                    }
                }
            }

            private void StartNewRead(object context)
            {
                StartRead();
            }

            private void Complete()
            {
                isComplete_ = true;
            }

            private void CompleteAndEndStream()
            {
                isComplete_ = true;
                socket_.endOfPeerStream_ = true;
            }
        }

        /// <summary>
        /// Timeouts are capped at int.MaxValue milliseconds because Monitor.TryEnter takes a
        /// TimeSpan limited to that range.
        /// </summary>
        private static readonly TimeSpan MaxTimeOut = TimeSpan.FromMilliseconds(int.MaxValue);
        /// <summary>
        /// A single Receive never asks for more than 64 KiB.
        /// </summary>
        private const int MaxReadSize = 65536;

        private Socket socket_;
        private bool endOfPeerStream_ = false;
        private object readMutex_ = new object();
        private object writeMutex_ = new object();

        public TcpSocket()
        {
            socket_ = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            socket_.Blocking = true;
        }

        /// <summary>
        /// Wrapped sockets are switched to non-blocking mode, matching the state after Connect.
        /// </summary>
        public TcpSocket(Socket socket)
        {
            socket_ = socket;
            // Accepted sockets need non-blocking mode so that Poll followed by Send or Receive
            // does not block the caller.
            socket_.Blocking = false;
        }

        protected override void OnDispose()
        {
            lock (lockObject_)
            {
                try
                {
                    // Sets the end-of-stream flag before shutdown so readers stop even if Shutdown
                    // throws.
                    endOfPeerStream_ = true;
                    socket_.Shutdown(SocketShutdown.Both);
                }
                catch { }

                try
                {
                    socket_.Close();
                }
                catch { }
            }
        }

        /// <summary>
        /// The local end point
        /// </summary>
        public IPEndPoint LocalEndPoint
        {
            get
            {
                ThrowOnDisposed();
                return socket_.LocalEndPoint as IPEndPoint;
            }
        }

        /// <summary>
        /// The remote end point
        /// </summary>
        public IPEndPoint RemoteEndPoint
        {
            get
            {
                ThrowOnDisposed();
                return socket_.RemoteEndPoint as IPEndPoint;
            }
        }

        /// <summary>
        /// Connects to specified endpoint
        /// </summary>
        /// <param name="endPoint">End point to connect to.</param>
        /// <remarks>
        /// <para>This method places the socket in UN-BLOCKING mode after connecting successfully</para>
        /// </remarks>
        public void Connect(IPEndPoint endPoint)
        {
            if (endPoint == null)
            {
                throw new ArgumentNullException("endPoint", "connection address cannot be null");
            }

            lock (lockObject_)
            {
                ThrowOnDisposed();
                socket_.Connect(endPoint);

                // After connecting, reads and writes depend on Poll, and the socket switches to
                // non-blocking mode.
                socket_.Blocking = false;
            }
        }

        /// <summary>
        /// Connects to specified end point
        /// </summary>
        /// <param name="ipAddrOrDnsName">IP Address or DNS name of destination host.</param>
        /// <param name="port">On destination host.</param>
        /// <remarks>
        /// <para>This method places the socket in UN-BLOCKING mode after connecting successfully</para>
        /// </remarks>
        public void Connect(string ipAddrOrDnsName, int port)
        {
            if (ipAddrOrDnsName == null)
            {
                throw new ArgumentNullException("ipAddrOrDnsName", "cannot be null");
            }

            // The name is resolved to an IPv4 address before connecting.
            Connect(new IPEndPoint(DeviceIndependent.Environment.GetIPV4Address(ipAddrOrDnsName), port));
        }

        public Socket Socket
        {
            get
            {
                ThrowOnDisposed();
                return socket_;
            }
        }

        /// <summary>
        /// Transmit buffer size in bytes
        /// </summary>
        public int SendBufferSize
        {
            get
            {
                lock (lockObject_)
                {
                    ThrowOnDisposed();
                    return socket_.SendBufferSize;
                }
            }

            set
            {
                lock (lockObject_)
                {
                    if (value < 1)
                    {
                        throw new ArgumentOutOfRangeException("SendBufferSize", "must be 1 or greater");
                    }
                    ThrowOnDisposed();
                    socket_.SendBufferSize = value;
                }
            }
        }

        /// <summary>
        /// Receive buffer size in bytes
        /// </summary>
        public int ReceiveBufferSize
        {
            get
            {
                lock (lockObject_)
                {
                    ThrowOnDisposed();
                    return socket_.ReceiveBufferSize;
                }
            }

            set
            {
                lock (lockObject_)
                {
                    if (value < 1)
                    {
                        throw new ArgumentOutOfRangeException("ReceiveBufferSize", "must be 1 or greater");
                    }
                    ThrowOnDisposed();
                    socket_.ReceiveBufferSize = value;
                }
            }

        }

        /// <summary>
        /// Writes count bytes from index, in chunks no larger than the send buffer, until done or
        /// timeout. Returns the number of bytes sent, which is 0 if the write mutex cannot be taken
        /// in time.
        /// </summary>
        public int Write(ByteArray buffer, int index, int count, TimeSpan timeout)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer", "cannot be null");
            }

            if (index < 0)
            {
                throw new ArgumentException("index must be >= 0", "index");
            }

            // This runs before the count sign check, so a negative count can pass it.
            if (index + count > buffer.Count)
            {
                throw new ArgumentException("buffer size too small", "buffer");
            }

            if (count < 0)
            {
                throw new ArgumentException("write count must be >= 0", "count");
            }

            if (timeout < TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException("timeout", "must be 0 secs or more");
            }

            if (timeout > MaxTimeOut)
            {
                timeout = MaxTimeOut;
            }

            // Total bytes written so far
            int bytesWritten = 0;

            // Boolean flag to keep track of timing out
            bool bTimedOut = false;

            // Microseconds to select for between send attempts
            int timeUsToSelect = 250 * 1000;

            // Caps the poll interval at the timeout; a zero timeout polls once with no wait.
            if (timeUsToSelect > timeout.TotalMilliseconds * 1000)
            {
                timeUsToSelect = (int)timeout.TotalMilliseconds * 1000;
            }

            DateTime startTime = DateTime.Now;
            // The wait for the mutex counts toward the timeout, since startTime is taken before
            // it.
            if (Monitor.TryEnter(writeMutex_, timeout))
            {
                try
                {
                    lock (lockObject_)
                    {
                        ThrowOnDisposed();
                        if (socket_.Connected == false)
                        {
                            throw new SocketException((int)SocketError.ConnectionAborted);
                        }
                    }

                    while (bytesWritten < count && bTimedOut == false)
                    {
                        int sendBytes;
                        lock (lockObject_)
                        {
                            ThrowOnDisposed();
                            if (socket_.Connected == false)
                            {
                                throw new SocketException((int)SocketError.ConnectionAborted);
                            }
                            sendBytes = count - bytesWritten;
                            if (sendBytes > socket_.SendBufferSize)
                            {
                                sendBytes = socket_.SendBufferSize;
                            }
                        }
                        // A failed poll sends nothing on this pass; the loop keeps trying until
                        // the timeout.
                        if (socket_.Poll(timeUsToSelect, SelectMode.SelectWrite))
                        {
                            int thisWrite = socket_.Send(buffer.Bytes, index + bytesWritten, sendBytes, SocketFlags.None);
                            bytesWritten += thisWrite;
                            // A Send returning 0 is treated as the connection being lost.
                            if (thisWrite == 0)
                            {
                                throw new SocketException((int)SocketError.ConnectionAborted);
                            }
                        }

                        // Checked after each attempt, so at least one attempt is made even with a
                        // zero timeout.
                        bTimedOut = DateTime.Now - startTime >= timeout;
                    }
                }
                finally
                {
                    Monitor.Exit(writeMutex_);
                }
            }

            return bytesWritten;
        }

        public int Write(ByteArray buffer)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer", "cannot be null");
            }


            // TimeSpan.MaxValue is capped to MaxTimeOut inside the four-argument Write.
            return Write(buffer, 0, buffer.Count, TimeSpan.MaxValue);
        }

        public int Write(ByteArray buffer, TimeSpan timeout)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer", "cannot be null");
            }

            return Write(buffer, 0, buffer.Count, timeout);
        }

        public void EndStream()
        {
            ThrowOnDisposed();
            // Half-closes the socket: the peer sees end of stream, and reading here can continue.
            socket_.Shutdown(SocketShutdown.Send);
        }

        public int Read(ByteArray buffer, int index, int count, TimeSpan timeout)
        {
            // Requires the full count; min and max are the same.
            return Read(buffer, index, count, count, timeout);
        }

        /// <summary>
        /// Read bytes from a socket with a timeout.
        /// </summary>
        /// <param name="buffer">Buffer (output parameter) wherein to place read data.</param>
        /// <param name="index">Data will be placed starting at this index in the buffer.</param>
        /// <param name="minCount">Number of bytes to read.</param>
        /// <param name="maxCount">Maximum number of bytes to _attempt_ to read.</param>
        /// <param name="timeout">Timeout.</param>
        /// <exception cref="SocketException"/>
        /// <exception cref="System.ObjectDisposedException"/>
        /// <returns>The number of bytes read or length of buffer, --whichever is less.</returns>
        /// <remarks>
        /// <para>
        /// This method reads from the stream until
        /// the timeout period elapses or until the timeout
        /// is reached.  It is therefore guaranteed that the
        /// read operation will end after _at most_ timeout
        /// seconds have elapsed.
        /// </para>
        /// <para>
        /// If timeout occurs count returns less than count
        /// </para>
        /// <para>
        /// If the peer closes the connection during this
        /// operation, the method will detect this and set
        /// endOfStream to true.
        /// </para>
        /// <para>
        /// Timeout values other than Timeout.Zero, which this method
        /// interprets as try once, may be updated by a real system 
        /// timer.</para>
        /// </remarks>
        public int Read(ByteArray buffer, int index, int minCount, int maxCount, TimeSpan timeout)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }

            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", index, "index must be >= 0");
            }

            // Checks maxCount, not minCount, because a Receive may fill up to maxCount bytes.
            if (index + maxCount > buffer.Count)
            {
                throw new ArgumentException("buffer size too small", "buffer");
            }

            if (minCount < 0)
            {
                throw new ArgumentOutOfRangeException("minCount", minCount, "min count must be >= 0");
            }

            if (maxCount < minCount)
            {
                throw new ArgumentOutOfRangeException("maxCount", maxCount, "max count must be >= minCount");
            }

            if (timeout < TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException("timeout", timeout.TotalSeconds, "timeout must be 0 secs or more");
            }

            if (timeout > MaxTimeOut)
            {
                timeout = MaxTimeOut;
            }

            // Total bytes read to give to user
            int bytesRead = 0;

            // Boolean to keep track of timing out
            bool timedOut = false;

            // Microseconds to select for between send attempts
            int timeUsToSelect = 250 * 1000;

            if (timeUsToSelect > timeout.TotalMilliseconds * 1000)
            {
                timeUsToSelect = (int)timeout.TotalMilliseconds * 1000;
            }

            DateTime startTime = DateTime.Now;
            if (Monitor.TryEnter(readMutex_, timeout))
            {
                try
                {

                    ThrowOnDisposed();

                    // The loop stops as soon as minCount bytes are read, and it is also exited
                    // once the peer has ended the stream.
                    while (bytesRead < minCount && timedOut == false && endOfPeerStream_ == false)
                    {
                        ThrowOnDisposed();

                        try
                        {
                            int thisRead;
                            // Asks for up to maxCount so more than minCount can arrive in one
                            // call.
                            int bytesToRead = maxCount - bytesRead;
                            if (bytesToRead > MaxReadSize)
                            {
                                bytesToRead = MaxReadSize;
                            }
                            if (socket_.Poll(timeUsToSelect, SelectMode.SelectRead))
                            {
                                thisRead = socket_.Receive(
                                    buffer.Bytes,
                                    index + bytesRead,
                                    bytesToRead,
                                    SocketFlags.None
                                    );
                                bytesRead += thisRead;
                                if (thisRead == 0)
                                {
                                    // A readable socket returning 0 bytes means the peer closed
                                    // the stream.
                                    endOfPeerStream_ = true;
                                }
                            }
                        }
                        catch (SocketException sEx)
                        {
                            switch (sEx.SocketErrorCode)
                            {
                                case SocketError.NetworkDown:
                                case SocketError.NetworkReset:
                                case SocketError.ConnectionAborted:
                                case SocketError.ConnectionReset:
                                case SocketError.NotConnected:
                                case SocketError.Shutdown:
                                case SocketError.HostDown:
                                case SocketError.Disconnecting:
                                    // These errors mean the connection is gone and are reported
                                    // through EndOfStream rather than thrown.
                                    endOfPeerStream_ = true;
                                    break;
                                // WouldBlock and Interrupted are expected on a non-blocking
                                // socket, so the loop simply tries again.
                                case SocketError.WouldBlock:
                                case SocketError.Interrupted:
                                    break;
                                default:
                                    throw;
                            }
                        }

                        // Checked after each pass, so a zero timeout still polls once.
                        timedOut = DateTime.Now - startTime >= timeout;
                    } // end while

                }
                finally
                {
                    Monitor.Exit(readMutex_);
                }
            }

            return bytesRead;
        }

        public ByteArray Read(int count, TimeSpan timeout)
        {
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", "must be 0 or greater");
            }
            ByteArray buffer = new ByteArray(count, 0);

            int nRead = Read(buffer, 0, count, timeout);

            // The buffer is returned as is only when it is full; a short read returns a trimmed
            // copy.
            if (nRead == buffer.Count)
            {
                return buffer;
            }

            return buffer.SubArray(0, nRead);
        }

        public IStreamReadOperation BeginRead(int bytes)
        {
            return BeginRead(bytes, null);
        }

        /// <summary>
        /// Initiates an asynchronous read operation.
        /// </summary>
        /// <param name="bytes">Number of bytes to read.</param>
        /// <param name="readCompleteHandler">A callback to handle the end of stream or the number of bytes
        /// read are received.</param>
        /// <remarks>
        /// When this method is called it attempts to read up to <i>bytes</i> bytes.
        /// </remarks>
        public IStreamReadOperation BeginRead(int bytes, EventHandler readCompleteHandler)
        {
            lock (lockObject_)
            {
                ThrowOnDisposed();
                // The operation starts reading inside Begin, before it is returned; it is created
                // and started under lockObject_.
                TcpSocketReadOperation read = new TcpSocketReadOperation(this);
                read.Begin(bytes, bytes, readCompleteHandler);
                return read;
            }
        }


        /// <summary>
        /// Initiates an asynchronous read operation.
        /// </summary>
        /// <param name="minBytes">Minimum number of bytes to read before completing the operation.</param>
        /// <param name="maxBytes">Maximum number of bytes to attempt to read per underlying Win32 read operation.</param>
        /// <param name="readCompleteHandler">A callback to handle the end of stream or the number of bytes
        /// read are received.</param>
        /// <remarks>
        /// When this method is called it attempts to read up to <i>bytes</i> bytes.
        /// </remarks>
        public IStreamReadOperation BeginRead(int minBytes, int maxBytes, EventHandler readCompleteHandler)
        {
            lock (lockObject_)
            {
                ThrowOnDisposed();
                TcpSocketReadOperation read = new TcpSocketReadOperation(this);
                read.Begin(minBytes, maxBytes, readCompleteHandler);
                return read;
            }
        }

        /// <summary>
        /// True if connection is not usable due to termination by client or server,
        /// false otherwise.
        /// </summary>
        public bool EndOfStream
        {
            get
            {
                ThrowOnDisposed();

                return endOfPeerStream_;
            }
        }

        /// <summary>
        /// Returns a .NET Framework stream wrapper around this stream.
        /// </summary>
        /// <returns>The stream.</returns>
        /// <remarks>
        /// The returned stream wraps this stream.  Closing it does not close this stream or inhibit
        /// the use of this stream otherwise.
        /// </remarks>
        public Stream GetFrameworkStream()
        {
            return new FrameworkStream(this);
        }

        /// <summary>
        /// Returns a .NET Framework stream wrapper around this stream.
        /// </summary>
        /// <param name="disposeBaseStreamOnClose">If True, calls Dispose() on base media
        /// stream when the returned stream is closed.  This will result in subsequent calls to
        /// IStream-derived members to throw ObjectDisposed exceptions.</param>
        /// <returns>The stream.</returns>
        /// <remarks>
        /// The returned stream wraps this stream.  Closing it does not close this stream or inhibit
        /// the use of this stream otherwise.
        /// </remarks>
        public Stream GetFrameworkStream(bool disposeBaseStreamOnClose)
        {
            return new FrameworkStream(this, disposeBaseStreamOnClose);
        }

    }
}
