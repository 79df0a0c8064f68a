using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

using Galsabex.Payments.Core.Logging;


namespace Galsabex.Payments.Core.Streams
{
	/// <summary>
	/// Abstract implementation of a IStreamHandle derived class
	/// </summary>
	public abstract class StreamConvertorBase:StreamBase
	{
		#region Fields

        /// <summary>
        /// Set by the derived class and owned by this object, since OnDispose disposes it.
        /// </summary>
        protected System.IO.Stream stream_ = null;
        /// <summary>
        /// Separate locks let one read and one write run at the same time. Readers are serialized
        /// with each other and writers with each other.
        /// </summary>
        private object readMutex_ = new object();
        private object writeMutex_ = new object();

		#endregion
		#region Methods

        /// <summary>
        /// Begin an asynchronous read on the underlying stream.
        /// </summary>
        /// <param name="minBytes">The minimum number of bytes required to read</param>
        /// <param name="maxBytes">The maximum amount of data that can be read</param>
        /// <param name="readCompleteHandler">Event Handler to be called on read complete</param>
        /// <returns>An asynchronous read operation context instance</returns>
        public override IStreamReadOperation BeginRead(int minBytes, int maxBytes, EventHandler readCompleteHandler)
        {
            this.ThrowOnDisposed();

            // Each call gets its own operation object and buffer. Completion is reported through
            // readCompleteHandler or by waiting on the returned operation.
            FrameworkStreamReadOperation op = new FrameworkStreamReadOperation(this.stream_);
            op.Begin(minBytes, maxBytes, readCompleteHandler);
            return op;
        }

		/// <summary>
		/// Synchronously gets bytes from the StreamHandle (the underlying stream).
		/// </summary>
		/// <param name="buffer">Buffer where received data stored.</param>
		/// <param name="index">Index into the supplied buffer at which to store the data.</param>
		/// <param name="minCount">The minimum number of bytes required back from the read. 
		/// The read will wait until the timeout specified lapses before returning if this option is specified.</param>
		/// <param name="maxCount">The maximum number of bytes to return from the read. This determines the buffer 
		/// size created internally by this call to store the bytes received. On return the size of the buffer 
		/// created is set to the number of bytes read.</param>
		/// <param name="timeout">Specifes how long to wait for the minimum amount of data to be received.</param>
		/// <returns>The number of bytes received.</returns>		
		public override int Read(ByteArray buffer, int index, int minCount, int maxCount, TimeSpan timeout)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			if (index < 0)
				throw new ArgumentOutOfRangeException("index", index, "index must be >= 0");

			if (index + maxCount > buffer.Count)
				throw new ArgumentException("buffer size too small", "buffer");

			if (minCount < 0)
				throw new ArgumentOutOfRangeException("minCount", minCount, "min count must be >= 0");

			if (maxCount < minCount)
				throw new ArgumentOutOfRangeException("maxCount", maxCount, "max count must be >= minCount");

			if (timeout < TimeSpan.Zero)
				throw new ArgumentOutOfRangeException("timeout", timeout.TotalSeconds, "timeout must be 0 secs or more");

			// Limit the maximum timeout
			if (timeout > TimeSpan.FromDays(20)) // Long enough for anyone!
				timeout = TimeSpan.FromDays(20);

			// The 20-day cap above keeps the timeout within int milliseconds for ReadTimeout and
			// Monitor.TryEnter: 20 days is 1,728,000,000 ms, under Int32.MaxValue of 2,147,483,647
			// (about 24.8 days).

			int bytesReceived = 0;
			int bytesRead = 0;
			bool isFailingRead = false;

			DateTime start = DateTime.Now;

			// If the lock is not obtained within the timeout, 0 is returned without touching the
			// stream. Time spent waiting for the lock counts against the same timeout.
			if (Monitor.TryEnter(readMutex_, timeout))
			{
                try
				{
                    //Check the dispose status
                    this.ThrowOnDisposed();

					// Stops once minCount bytes have arrived, the stream returns 0 (end of
					// stream), or the time is used up. The caller gets whatever arrived, which may
					// be fewer than minCount; with minCount 0 no read is made and 0 is returned.
					while (bytesReceived < minCount && !isFailingRead)
					{
						// Calculate the amount of time left of the timeout period for this call
						timeout = timeout - (DateTime.Now - start);
						start = DateTime.Now;

						if (timeout >= TimeSpan.Zero)
						{
                            if (this.stream_.CanTimeout)
                            {
                                // Only streams that support timeouts get the per-read limit. On
                                // other streams Read blocks as long as the stream itself does.
                                this.stream_.ReadTimeout = Math.Max(1, (int)timeout.TotalMilliseconds);
                            }
                            
                            //Read max possible amount we can as we are just going to be
                            //building up a buffer. We cannot use the min count to read,
                            //as we know have a buffer per read.
                            //if min > reaceived then wer do another read and build our buffer on top of received.
							try
							{
								bytesRead = this.stream_.Read(buffer.Bytes, index + bytesReceived, maxCount - bytesReceived);
							}
							catch (IOException e)
							{
								// A stream's own read timeout throws instead of returning 0; the
								// bytes that arrived before it are still returned.
								SocketException socketError = e.InnerException as SocketException;
								if (socketError == null || (socketError.SocketErrorCode != SocketError.TimedOut && socketError.SocketErrorCode != SocketError.WouldBlock))
									throw;
								bytesRead = 0;
							}
						
							// Each read asks for all the space left up to maxCount, so the total
							// can exceed minCount. Example: with minCount 10 and maxCount 100, a
							// first read of 4 bytes makes the next read start at index + 4 for up
							// to 96 bytes.
							if (bytesRead != 0)
							{
								bytesReceived = bytesReceived + bytesRead;
							}
							else
							{
								isFailingRead = true; 
							}
						}
						else
						{
							isFailingRead = true;
						}
					}
				}
				finally
				{
					Monitor.Exit(readMutex_);
				}
			}

			return bytesReceived;
		}

		/// <summary>
		/// Synchronously writes bytes to the StreamHandle (the underlying stream).
		/// </summary>
		/// <param name="buffer">Buffer containing the data to write</param>
		/// <param name="index">Index into the buffer from where to begin reading the data to write.</param>
		/// <param name="count">Count of number of bytes to write starting from index in buffer.</param>
		/// <param name="timeout">Specifes how long to wait for the attempted write to complete.</param>
		/// <returns>Number of bytes written by this call.</returns>
		public override int Write(ByteArray buffer, int index, int count , TimeSpan timeout)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer", "cannot be null");

			if(index < 0)
				throw new ArgumentException("index must be >= 0", "index");

			if (index + count > buffer.Count)
				throw new ArgumentException("buffer size too small", "buffer");

			if(count < 0)
				throw new ArgumentException("write count must be >= 0", "count");

			if (timeout < TimeSpan.Zero)
				throw new ArgumentOutOfRangeException("timeout", "must be 0 secs or more");

			// Limit the maximum timeout
			if (timeout > TimeSpan.FromDays(20)) // Long enough for anyone!
				timeout = TimeSpan.FromDays(20);

			int bytesWritten = 0;

			DateTime start = DateTime.Now;

			// As in Read, the 20-day cap keeps WriteTimeout within int milliseconds, and 0 is
			// returned if the lock is not obtained in time.
			if (Monitor.TryEnter(writeMutex_, timeout))
			{
                try
				{
                    //Check the dispose status
                    this.ThrowOnDisposed();

					TimeSpan recalcdTimeout = timeout - (DateTime.Now - start);

					if (recalcdTimeout >= TimeSpan.Zero)
					{
                        if (this.stream_.CanTimeout)
                        {
                            this.stream_.WriteTimeout = Math.Max(1, (int) recalcdTimeout.TotalMilliseconds);
                        }
                        
                        // Stream.Write writes all count bytes or throws, so success reports the
                        // full count.
                        this.stream_.Write(buffer.Bytes, index, count);

						bytesWritten = count;
					}
				}
				finally
				{
					Monitor.Exit(writeMutex_);
				}
			}

			return bytesWritten;
		}

        /// <summary>
        /// Closes the underlying stream.
        /// </summary>
        protected override void OnDispose()
        {
            //Close our stream handle.
            if (this.stream_ != null)
            {
                // Disposing the wrapped stream also closes it for anyone else holding a reference.
                this.stream_.Dispose();
            }
        }
        
		/// <summary>
		/// Provides an abstraction wrapper around an underlying stream read operation.
		/// </summary>
		internal class FrameworkStreamReadOperation:IStreamReadOperation
		{
			#region Fields

			/// <summary>
			/// Allocated by Begin with maxBytes capacity, and bytesRead_ counts how much of it is
			/// filled. A non-null buffer_ also marks that Begin has already run.
			/// </summary>
			private ByteArray buffer_;
			private int bytesRead_;
			private int minBytes_;
			private int maxBytes_;
			private System.IO.Stream stream_;
			private System.EventHandler readCompleteHandler_;
			private System.IAsyncResult asyncResult_;

			private object lockObject_ = new object();
			private bool isComplete_ = false;
			private static Logger logger_ = new Logger();
			#endregion
			#region Methods

            /// <summary>
            /// Construct instance with a framework stream.
            /// </summary>
            /// <param name="stream"></param>
			public FrameworkStreamReadOperation(System.IO.Stream stream)
			{
				this.stream_ = stream;
			}

			/// <summary>
			/// Waits up to the specified time period for the read operation to complete
			/// </summary>
			/// <param name="timeout">The time to wait for</param>
			/// <returns>True if the operation completed, otherwise false</returns>
			public bool WaitForCompletion(TimeSpan timeout)
			{
				// asyncResult_ is set by the first StartRead inside Begin.
				if (this.asyncResult_ == null)
				{
					throw new InvalidOperationException("Begin must be called first.");
				}

				DateTime start = DateTime.Now;

				// Each WaitOne is bounded by the time left, and the loop ends as soon as
				// isComplete_ is set.
				while (this.isComplete_ == false && DateTime.Now < start.Add(timeout))
				{
					TimeSpan timeLeft = (start + timeout) - DateTime.Now;

					if (timeLeft >= TimeSpan.Zero)
					{
						lock (this.lockObject_)
						{
							this.asyncResult_.AsyncWaitHandle.WaitOne(timeLeft, false);
						}
					}
				}

				return this.isComplete_;
			}

			/// <summary>
			/// Begins an asynchronous read operation
			/// </summary>
			/// <param name="minBytes">The minimum bytes to return from this call.</param>
			/// <param name="maxBytes">The maximum bytes to return from this call.</param>
			/// <param name="completionHandler">The method to be called upon comnpletion of the read i.e. when the minimum number of
			/// bytes has been achieved or an error occured. </param>
			public void Begin(int minBytes, int maxBytes, EventHandler completionHandler)
			{
				// One read per operation: a second Begin throws NotSupportedException.
				lock (this.lockObject_)
				{
					if (this.buffer_ == null)
					{
						bytesRead_ = 0;
						minBytes_ = minBytes;
						maxBytes_ = maxBytes;
						this.readCompleteHandler_ = completionHandler;

						this.buffer_ = new ByteArray(maxBytes, 0);

						this.StartRead();
					}
					else
					{
						throw new NotSupportedException("Attempt to call Begin() twice.");
					}
				}
			}

            /// <summary>
            /// The asynchronous read is completing, close the stream and return resulting data.
            /// </summary>
            /// <returns>The data that was read successfully from the stream.</returns>
			public ByteArray End()
			{
				// Blocks until the read completes by retrying 10-second waits with no overall
				// limit. It then returns exactly the bytes read, e.g. 12 bytes read into a 64-byte
				// buffer come back as a 12-byte array.
				if (this.isComplete_ == false)
				{
					while (!this.WaitForCompletion(TimeSpan.FromSeconds(10)))
					{
						// Not complete, keep on looping just stops error!
					}
				}
				
				// Create a buffer that exactly fills the available data
				return this.buffer_.SubArray(0, this.bytesRead_);
			}

			/// <summary>
			/// The operation completes on a read that brings the total to minBytes or more, on a
			/// zero-byte read, or on any error. Otherwise another read is started for the remaining
			/// space.
			/// </summary>
			private void OnReadComplete(IAsyncResult result)
			{
				try
				{
					int read = 0;
					try
					{
                        read = this.stream_.EndRead(result);
					}
					catch
					{
                        //Complete, read is 0 but an exception was encountered.
                        this.Complete();
					}
					
					// Getting 0 indicates a closed connection - so we cannot read!
					// Getting 0 is the standard way of knowing the client closed! The TCP Channel closes itself.
					// You can determine if a client is connected by calling Poll or reading a socket. Then the
					// client object will report a closed connection!
					if (read > 0 )
					{
						bytesRead_ = bytesRead_ + read;

						if ( bytesRead_ < minBytes_)
						{
							try
							{
							// Fetch more
								StartRead();
							}
							catch
							{
								// This will signal async event.
								this.Complete();
							}
						}
						else
						{
							this.Complete();
						}
					}
					else
					{
						this.Complete();
					}
				}
				finally
				{
                    // Raise the async event, passing on the last amount back.
                    if (this.isComplete_ && this.readCompleteHandler_ != null)
					{
                        // A synchronous completion runs on the thread that called BeginRead,
                        // possibly inside an earlier callback. The handler is therefore queued to
                        // the thread pool so chained reads do not keep growing the stack.
                        if (result.CompletedSynchronously)
                        {
                            // Queue a thread to handle this to avoid stack overflow.
                            ThreadPool.QueueUserWorkItem(new WaitCallback(this.ExecuteHandler));
                        }
                        else
                        {
                            this.ExecuteHandler(null);
                        }
					}
				}
			}

			private void StartRead()
			{
				lock (this.lockObject_)
				{
                    // Reads into the unfilled tail: with maxBytes 64 and 20 bytes already read, up
                    // to 44 bytes go in at offset 20.
                    this.asyncResult_ = this.stream_.BeginRead(
                        this.buffer_.Bytes,
                        this.bytesRead_,
                        this.maxBytes_ - this.bytesRead_,
                        new AsyncCallback(OnReadComplete),
                        null);
                }
			}

			private void Complete()
			{
				this.isComplete_ = true;
			}

			/// <summary>
			/// Handler exceptions are logged and swallowed so they cannot escape into the stream's
			/// callback thread or the thread pool.
			/// </summary>
			private void ExecuteHandler(object state)
			{
                try
                {
                    this.readCompleteHandler_(this, null);
                }
                catch (Exception exc)
                {
                    try
                    {
                        logger_.LogWarning("Completion handler threw exception: {0}", exc);
                    }
                    catch
                    {
                    }
                }
			}
			#endregion			
		}
	
		#endregion
	}
}
