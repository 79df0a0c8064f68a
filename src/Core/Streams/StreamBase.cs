using System;
using System.Threading;
using Galsabex.Payments.Core.Logging;

namespace Galsabex.Payments.Core.Streams
{
	/// <summary>
	/// Convenience abstract base stream class with additional helpers for read/write.
	/// </summary>
	public abstract class StreamBase : DisposableObject, IStream	
	{
		#region IStream Members
        
		/// <summary>
		/// This method must be implemented in derived classes.
		/// </summary>
		public abstract int Read(ByteArray buffer, int index, int minCount, int maxCount, TimeSpan timeout);

		/// <summary>
		/// This method must be implemented in derived classes.
		/// </summary>
		public abstract int Write(ByteArray buffer, int index, int count, TimeSpan timeout);

        /// <summary>
        /// Perform a read for at least 'count' bytes, up to count bytes, with a specified timeout.
        /// </summary>
        /// <param name="buffer">The byte buffer to copy received data into.</param>
        /// <param name="index">The first index in the buffer to copy to.</param>
        /// <param name="count">The excact number of bytes to read.</param>
        /// <param name="timeout">The maximum time to wait for the read to complete.</param>
        /// <returns>The number of bytes read.</returns>
        public int Read(ByteArray buffer, int index, int count, TimeSpan timeout)
        {
            // Exact-count read: minimum and maximum are both count.
            return Read(buffer, index, count, count, timeout);
        }

		/// <summary>
		/// Initiate an asynchronous read operation.
		/// </summary>
		/// <param name="bytes">The exact number of bytes to read.</param>
		/// <param name="readCompleteHandler">The method to call once the read has completed</param>
		/// <returns>A read operation object.</returns>
        public IStreamReadOperation BeginRead(int bytes, EventHandler readCompleteHandler)
		{
            // Exact-count asynchronous read: minimum and maximum are both bytes.
            return BeginRead(bytes, bytes, readCompleteHandler);
		}

        /// <summary>
        /// Initiate an asynchronous read operation.
        /// </summary>
        /// <param name="minBytes">The minimum number of bytes to read.</param>
        /// <param name="maxBytes">The maximum number of bytes to read.</param>
        /// <param name="readCompleteHandler">The method to call once the read has completed</param>
        /// <returns>A read operation object.</returns>
        public virtual IStreamReadOperation BeginRead(int minBytes, int maxBytes, EventHandler readCompleteHandler)
        {
            ThrowOnDisposed();

            // Each call gets a fresh operation object, since one operation can only be begun once.
            StreamReadOperation readOperation = new StreamReadOperation(this);
            readOperation.Begin(minBytes, maxBytes, readCompleteHandler);

            return readOperation;
        }
	
		/// <summary>
		/// Perform a blocking read for a specific number of bytes - no timeout.
		/// </summary>
		/// <param name="count">The exact number of bytes to read.</param>
		/// <returns>The bytes read.</returns>
        public virtual ByteArray Read(int count)
		{
			// TimeSpan.MaxValue is passed through as the wait-forever timeout.
			return Read(count, TimeSpan.MaxValue);
		}

		/// <summary>
		/// Perform a blocking read for a specific number of bytes.
		/// </summary>
		/// <param name="count">The exact number of bytes to read.</param>
		/// <param name="timeout">A read timeout period.</param>
		/// <returns>The bytes read.</returns>
		public virtual ByteArray Read(int count, TimeSpan timeout)
		{
			ThrowOnDisposed();

            if (count < 0)
                throw new ArgumentOutOfRangeException("count", "must be 0 or greater");

			// If fewer bytes arrive before the timeout, only those are returned; for example count
			// 8 with 5 bytes read gives a 5-byte array.
			ByteArray buffer = new ByteArray(count, (byte)0);
			int bytesRead = Read(buffer, 0, count, timeout);

			if (bytesRead == buffer.Count)
				return buffer;
			else
				return buffer.SubArray(0, bytesRead);
		}

		/// <summary>
		/// Perform a blocking write - no timeout.
		/// </summary>
		/// <param name="buffer">The bytes to write.</param>
		/// <returns>The number of bytes written.</returns>
		public virtual int Write(ByteArray buffer)
		{
			return Write(buffer, TimeSpan.MaxValue);
		}

		/// <summary>
		/// Perform a blocking write.
		/// </summary>
		/// <param name="buffer">The bytes to write.</param>
		/// <param name="timeout">A write timeout period.</param>
		/// <returns>The number of bytes written.</returns>
		public virtual int Write(ByteArray buffer, TimeSpan timeout)
		{
			ThrowOnDisposed();

			if (buffer == null)
				throw new ArgumentNullException("buffer", "cannot be null");

			// Writes the whole buffer from index 0.
			return Write(buffer, 0, buffer.Count, timeout);
		}

        /// <summary>
        /// Wrap this stream in a .NET conform Stream() object.
        /// </summary>
        public virtual System.IO.Stream GetFrameworkStream()
        {
            return new FrameworkStream(this);
        }

        public virtual System.IO.Stream GetFrameworkStream(bool disposeBaseStreamOnClose)
        {
            return new FrameworkStream(this, disposeBaseStreamOnClose);
        }

        #endregion

        protected StreamBase()
		{
		}

        #region Inner Classes

        /// <summary>
        /// Asynchronous read operation implementation
        /// </summary>
        internal class StreamReadOperation : IStreamReadOperation
        {
            public StreamReadOperation(IStream stream)
            {
                stream_ = stream;
            }

            public bool WaitForCompletion(TimeSpan timeout)
            {
                if (!isComplete_)
                {
                    try
                    {
                        // Waits without a retry; the result is whatever the completion flag holds
                        // afterwards, so a timeout returns false.
                        completeEvent_.WaitOne(timeout, false);
                    }
                    catch
                    {
                        // Inexplicable events can cause  ThreadStateException...
                        Thread.Sleep(TimeSpan.FromSeconds(0.1));
                    }
                }

                return isComplete_;
            }

            /// <summary>
            /// Initiate asynchronous read operation. Completion handler is called 
            /// once the number of bytes have been read.
            /// </summary>
            /// <param name="minBytes">The minimum number of bytes to read.</param>
            /// <param name="maxBytes">The maximum number of bytes to read.</param>
            /// <param name="completionHandler">The method to call once the read is complete.</param>
            public void Begin(int minBytes, int maxBytes, EventHandler completionHandler)
            {
                lock (lockObject_)
                {
                    // An operation runs once; a second Begin throws, whether or not the first has
                    // finished.
                    if (buffer_ == null)
                    {
                        bytesRead_ = 0;

                        minBytes_ = minBytes;
                        maxBytes_ = maxBytes;

                        readCompleteHandler_ = completionHandler;

                        // The buffer is sized to the maximum so the single Read call can fill it
                        // in place from index 0.
                        buffer_ = new ByteArray(maxBytes_, (byte)0);

                        ThreadPool.QueueUserWorkItem(PerformRead);
                    }
                    else
                    {
                        throw new NotSupportedException("Attempt to call Begin() twice.");
                    }
                }
            }

            /// <summary>
            /// Get all bytes read during asynchronous operation.
            /// </summary>
            /// <returns>A byte array containing all bytes read.</returns>
            public ByteArray End()
            {
                // Blocks until the read completes, checking every ten seconds with no overall
                // limit.
                if (!isComplete_)
                {
                    while (!WaitForCompletion(TimeSpan.FromSeconds(10)))
                    {
                    }
                }

                // Returns only the bytes actually read; after a failed read this is an empty
                // array.
                return buffer_.SubArray(0, bytesRead_);
            }

            /// <summary>
            /// Private method to perform actual asynchronous reads
            /// </summary>
            /// <param name="context">Not used.</param>
            private void PerformRead(object context)
            {
                // Runs on a thread-pool thread with an infinite timeout, so it finishes only when
                // the stream returns or throws.
                try
                {
                    bytesRead_ += stream_.Read(buffer_, 0, minBytes_, maxBytes_, TimeSpan.MaxValue);
                }
                catch (Exception e)
                {
                    // Read errors are logged and not passed on; the caller only sees fewer bytes
                    // from End.
                    logger_.LogError("PerformRead; Caught unhandled exception: {0}", e);
                }
                finally
                {
                    // Set completion flag
                    isComplete_ = true;
                    completeEvent_.Set();

                    // Call completion handler if it was supplied
                    if (readCompleteHandler_ != null)
                    {
                        try
                        {
                            readCompleteHandler_(this, null);
                        }
                        catch (Exception e)
                        {
                            // Squash unhandled exceptions in completion handler
                            logger_.LogWarning("Completion handler threw exception: {0}", e);
                        }
                    }
                }
            }

            private static SimpleLogger logger_ = new SimpleLogger("StreamReadOperation");
            private ByteArray buffer_;
            private int bytesRead_;
            private int minBytes_;
            private int maxBytes_;
            private IStream stream_;
            private object lockObject_ = new object();
            private bool isComplete_ = false;
            private ManualResetEvent completeEvent_ = new ManualResetEvent(false);
            private EventHandler readCompleteHandler_;
        }

        #endregion
    }
}
