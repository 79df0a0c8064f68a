using System;
using System.Threading;
using Galsabex.Payments.Core;

namespace Galsabex.Payments.Core.Streams
{
	/// <summary>
	/// Framework stream, wraps an IStream to implement a System.IO.Stream,
	/// thereby supporting the .NET stream interface.
	/// </summary>
	public class FrameworkStream : System.IO.Stream
	{
		/// <summary>
		/// FrameworkStream constructor.
		/// </summary>
		/// <param name="stream">Underlying IStream</param>
		public FrameworkStream(IStream stream)
		{
			// The stream is not checked for null here; a null stream fails only on first use.
			stream_=stream;
		}

		/// <summary>
		/// FrameworkStream constructor.
		/// </summary>
		/// <param name="stream">Underlying IStream</param>
		/// <param name="disposeStreamOnClose">Whether to call .Dispose() on underlying IStream when this FrameworkStream is closed</param>
		public FrameworkStream(IStream stream, bool disposeStreamOnClose)
		{
			stream_=stream;
			// When true, Close disposes the underlying stream as well; otherwise the caller keeps
			// ownership of it.
			disposeOnClose_=disposeStreamOnClose;
		}

		#region System.IO implementation

		#region properties

		/// <summary>
		/// Always returns true.
		/// </summary>
		public override bool CanRead
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Always returns false.
		/// </summary>
		public override bool CanSeek
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Always returns true.
		/// </summary>
		public override bool CanWrite
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Always returns true.
		/// </summary>
		public override bool CanTimeout
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Gets or sets the current read timeout setting.
		/// </summary>
		public override int ReadTimeout
		{
			get
			{
				// TimeSpan.MaxValue, the default, reads back as Timeout.Infinite.
				return readTimeout_ == TimeSpan.MaxValue ? System.Threading.Timeout.Infinite : (int)readTimeout_.TotalMilliseconds;
			}
			set
			{
				readTimeout_=TimeSpan.FromMilliseconds(value);
				// Negative values, such as -1 from Timeout.Infinite, are stored as
				// TimeSpan.MaxValue, which means no timeout.
				if (readTimeout_<TimeSpan.Zero)
				{
					readTimeout_=TimeSpan.MaxValue;
				}
			}
		}

		/// <summary>
		/// Gets or sets the current write timeout setting.
		/// </summary>
		public override int WriteTimeout
		{
			get
			{
				return writeTimeout_ == TimeSpan.MaxValue ? System.Threading.Timeout.Infinite : (int)writeTimeout_.TotalMilliseconds;
			}
			set
			{
				writeTimeout_=TimeSpan.FromMilliseconds(value);
				if (writeTimeout_<TimeSpan.Zero)
				{
					writeTimeout_=TimeSpan.MaxValue;
				}
			}
		}

		#endregion properties

		/// <summary>
		/// Flush the current stream, no action taken.
		/// </summary>
		public override void Flush()
		{
		}

		/// <summary>
		/// Close the stream.
		/// </summary>
		public override void Close()
		{
			// The lock and flag make Close idempotent, so the underlying stream is disposed at
			// most once.
			lock (lockObject_)
			{
				if (closed_==false)
				{
					base.Close();
					closed_=true;

					if (disposeOnClose_)
					{
						// Dispose the underlying IStream
						stream_.Dispose();
					}
				}
			}
		}
		
		/// <summary>
		/// Begin an asynchronous read on the stream.
		/// </summary>
		/// <param name="buffer">Byte array to read data into</param>
		/// <param name="offset">Offset into byte array to write</param>
		/// <param name="count">Number of bytes to read</param>
		/// <param name="callback">Completion callback</param>
		/// <param name="state">Caller defined object</param>
		/// <returns>IAsyncResult representing operation</returns>
		public override IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
		{
			// The closed check is made under the lock, but the read starts after it is released,
			// so a Close running at the same time can still overlap.
			lock (lockObject_)
			{
				if (closed_)
				{
					throw new ObjectDisposedException(this.GetType().Name);
				}
			}

			return new StreamReadOperation(stream_, buffer, offset, count, callback, state);
		}

		/// <summary>
		/// Complete an asynchronous read on the stream.
		/// </summary>
		/// <param name="asyncResult">Operation IAsyncResult</param>
		/// <returns>Number of bytes read from stream</returns>
		public override int EndRead(IAsyncResult asyncResult)
		{
			// Only a result produced by BeginRead can be passed here; any other IAsyncResult fails
			// the cast.
			return ((StreamReadOperation)asyncResult).End();
		}

		/// <summary>
		/// Synchronously reads the specified number of bytes from the current
		/// stream and writes them into the supplied buffer.
		/// </summary>
		/// <param name="buffer">Byte array to read data into</param>
		/// <param name="offset">Offset into byte array to write</param>
		/// <param name="count">Number of bytes to read</param>
		/// <returns>Total number of bytes read</returns>
		public override int Read(byte[] buffer, int offset, int count)
		{
			lock (lockObject_)
			{
				if (closed_)
				{
					throw new ObjectDisposedException(this.GetType().Name);
				}
			}

			ByteArray data=new ByteArray(buffer, false);
			// Passes a minimum of one byte and a maximum of count, so the read can return fewer
			// bytes than asked.
			return stream_.Read(data, offset, 1, count, readTimeout_);
		}

		/// <summary>
		/// Begin an asynchronous write to the stream, using the base
		/// System.IO.Stream implementation.
		/// </summary>
		/// <param name="buffer">Byte array containing data to write</param>
		/// <param name="offset">Offset in byte array to read from</param>
		/// <param name="count">Number of bytes to write</param>
		/// <param name="callback">Completion callback</param>
		/// <param name="state">Caller defined object</param>
		/// <returns>IAsyncResult representing operation</returns>
		public override IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
		{
			lock (lockObject_)
			{
				if (closed_)
				{
					throw new ObjectDisposedException(this.GetType().Name);
				}
			}

			// The base implementation runs Write on a worker, so a write still goes through the
			// closed check and the write timeout.
			return base.BeginWrite (buffer, offset, count, callback, state);
		}

		/// <summary>
		/// Synchronously writes the specified number of bytes to the current
		/// stream from the supplied buffer.
		/// </summary>
		/// <param name="buffer">Byte array containing data to write</param>
		/// <param name="offset">Offset in byte array to read from</param>
		/// <param name="count">Number of bytes to write</param>
		public override void Write(byte[] buffer, int offset, int count)
		{
			lock (lockObject_)
			{
				if (closed_)
				{
					throw new ObjectDisposedException(this.GetType().Name);
				}
			}

			// Wraps the caller's buffer without copying it, so the buffer must not change until
			// the call returns.
			stream_.Write(new ByteArray(buffer, false), offset, count, writeTimeout_);
		}

		/// <summary>
		/// Function not supported, throws NotSupportedException.
		/// </summary>
		/// <param name="offset">Offset</param>
		/// <param name="origin">Seek origin</param>
		/// <returns>Framework stream position</returns>
		public override long Seek(long offset, System.IO.SeekOrigin origin)
		{
			throw new NotSupportedException("FrameworkStream seek not supported");
		}

		/// <summary>
		/// Function not supported, throws NotSupportedException.
		/// </summary>
		/// <param name="value">Framework stream length</param>
		public override void SetLength(long value)
		{
			throw new NotSupportedException("FrameworkStream set length not supported");
		}

		/// <summary>
		/// Property not supported, throws NotSupportedException.
		/// </summary>
		public override long Length
		{
			get
			{
				throw new NotSupportedException("FrameworkStream length not supported");
			}
		}

		/// <summary>
		/// Property not supported, throws NotSupportedException.
		/// </summary>
		public override long Position
		{
			get
			{
				throw new NotSupportedException("FrameworkStream positioning not supported");
			}
			set
			{
				throw new NotSupportedException("FrameworkStream positioning not supported");
			}
		}		

		#endregion System.IO implementation

		#region internal classes

		/// <summary>
		/// Implement an asynchronous read operation.
		/// </summary>
		internal class StreamReadOperation : IAsyncResult
		{
			/// <summary>
			/// StreamReadOperation constructor.
			/// </summary>
			/// <param name="stream">IStream</param>
			/// <param name="buffer">Buffer</param>
			/// <param name="offset">Buffer offset</param>
			/// <param name="count">Count</param>
			/// <param name="callback">Completion callback</param>
			/// <param name="state">Caller state object</param>
			public StreamReadOperation(IStream stream, byte[] buffer, int offset, int count, AsyncCallback callback, object state)
			{
				stream_=stream;
				buffer_=buffer;
				offset_=offset;
				count_=count;
				callback_=callback;
				state_=state;

				// The read starts in the constructor, so OnReadComplete may run on another thread
				// before BeginRead returns.
				readOp_=stream_.BeginRead(IStreamWaitCondition.WaitForSize, count_, new EventHandler(OnReadComplete));
			}

			#region IAsyncResult implementation

			public object AsyncState
			{
				get
				{
					return state_;
				}
			}

			public System.Threading.WaitHandle AsyncWaitHandle
			{
				get
				{
					return GetEvent();
				}
			}

			public bool CompletedSynchronously
			{
				get
				{
					return false;
				}
			}

			public bool IsCompleted
			{
				get
				{
					return isComplete_;
				}
			}

			#endregion IAsyncResult implementation

			#region helper methods

			private static Galsabex.Payments.Core.Logging.Logger logger_=new Galsabex.Payments.Core.Logging.Logger();

			/// <summary>
			/// Called to complete the operation.
			/// </summary>
			/// <returns>Number of bytes read</returns>
			public int End()
			{
				// Waits with no overall limit; each pass waits up to ten seconds and loops until
				// the read completes.
				if (isComplete_==false)
				{
					while (WaitForCompletion(TimeSpan.FromSeconds(10))==false)
					{
					}
				}
				if (error_ != null)
				{
					throw new System.IO.IOException(error_.Message, error_);
				}

				return bytesRead_;
			}

			/// <summary>
			/// A failed read is logged and kept, and End throws it.
			/// </summary>
			private void OnReadComplete(object sender, EventArgs args)
			{
				try
				{
					IStreamReadOperation streamOp=(IStreamReadOperation)sender;

					ByteArray data=streamOp.End();
					
					data.CopyTo(buffer_, offset_);
					bytesRead_=data.Count;
				}
				catch (Exception ex)
				{
					logger_.LogWarning("Unexpected exception during read completion - {0}", ex);
					error_ = ex;
				}
				finally
				{
					// The flag is set before the event is signalled, so a waiter woken by the
					// event always sees it set.
					isComplete_=true;
					GetEvent().Set();

					if (callback_!=null)
					{
						try
						{
							// The callback exception is caught and logged so it cannot escape into
							// the stream's completion thread.
							callback_(this);
						}
						catch (Exception ex)
						{
							logger_.LogWarning("Completion callback handler threw exception: {0}", ex);
						}
					}
				}
			}

			private bool WaitForCompletion(TimeSpan timeout)
			{
				DateTime finalTimestamp=DateTime.Now.Add(timeout);

				while (isComplete_==false && DateTime.Now<finalTimestamp)
				{
					TimeSpan remainingTimeout=finalTimestamp-DateTime.Now;
					// The deadline can pass between the loop test and this line; the check avoids
					// waiting with a negative timeout.
					if (remainingTimeout>=TimeSpan.Zero)
					{
						try
						{
							GetEvent().WaitOne(remainingTimeout, false);
						}
						catch
						{
						}
					}
				}

				return isComplete_;
			}

			private System.Threading.ManualResetEvent GetEvent()
			{
				lock (lockObject_)
				{
					if (event_==null)
					{
						// Created lazily, already signalled if the read has finished, so a late
						// caller does not block.
						event_=new System.Threading.ManualResetEvent(isComplete_);
					}

					return event_;
				}
			}

			#endregion helper methods

			#region private data

			private IStream stream_;
			private byte[] buffer_;
			private int offset_;
			private int count_;
			private AsyncCallback callback_;
			private object state_;
			private IStreamReadOperation readOp_;

			private ManualResetEvent event_;

			private int bytesRead_=0;
			private Exception error_;

			private object lockObject_ =new object();

			private bool isComplete_=false;

			#endregion private data
		}

		#endregion internal classes

		#region private data

		private IStream stream_;

		private object lockObject_ =new object();

		private bool closed_=false;
		private bool disposeOnClose_=false;

		private TimeSpan readTimeout_=TimeSpan.MaxValue;
		private TimeSpan writeTimeout_=TimeSpan.MaxValue;

		#endregion private data
	}
}
