using System;
using System.Collections;
using Galsabex.Payments.Core.DeviceIndependent;

namespace Galsabex.Payments.Core
{
	/// <summary>
	/// Implements a simple thread safe queue
	/// </summary>
	public class SafeQueueCE : IDisposable
	{
		/// <summary>
		/// Event used to indicate if the queue is NOT empty.  We use the inverse as
		/// WinAPI does not support an indefinite wait for multiple signalled objects
		/// </summary>
		private IntPtr eventHandle_;

		/// <summary>
		/// Class used to take care of Windows API functions like WaitForSingleObject, etc
		/// </summary>
		private IWinAPI winApi_;

		/// <summary>
		/// Our queue object thats enqueues/dequeues objects
		/// </summary>
		private Queue queue_ = new Queue();

		/// <summary>
		/// Indicates the state of this object
		/// </summary>
		private bool closed_ = false;

		/// <summary>
		/// Constructor which initialises our queue
		/// </summary>
		public SafeQueueCE()
		{
			// The platform decides which native wait and event functions are used.
			if (System.Environment.OSVersion.Platform == PlatformID.WinCE)
			{
				winApi_ = new WinCEAPI();
			}
			else
			{
				winApi_ = new Win32API();
			}
			// Manual-reset event, initially unsignalled, matching the managed queue's behaviour.
			eventHandle_ = winApi_.CreateEvent(IntPtr.Zero, 1, 0, null);
		}

		/// <summary>
		/// Destructor called by C# garbage collector
		/// </summary>
		~SafeQueueCE()
		{
			try
			{
				Dispose();
			}
			catch {}
		}

		/// <summary>
		/// Dispose handler which allows us to dispose of our events
		/// </summary>
		public void Dispose()
		{
			if (!closed_)
			{
				winApi_.CloseHandle(eventHandle_);
				closed_ = true;
			}
		}

		/// <summary>
		/// Clears all of the events from this queue
		/// </summary>
		public void Clear()
		{
			lock(queue_)
			{
				queue_.Clear();
				winApi_.ResetEvent(eventHandle_);
			}
		}

		/// <summary>
		/// Enqueues the specified object in our queue and signals
		/// any waiting blocking threads that the queue is not empty
		/// </summary>
		/// <param name="obj"></param>
		public void Enqueue(object obj)
		{
			lock (queue_)
			{
				queue_.Enqueue(obj);

				//Signal the event so that any dequeue call is awakened
				winApi_.SetEvent(eventHandle_);
			}
		}

		/// <summary>
		/// De-queues an object from our queue if the queue is not empty.  Otherwise it will
		/// wait until the event object is signalled that we have a value in the queue ready
		/// for de-queueing.
		/// </summary>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public object Dequeue(TimeSpan timeout)
		{
			object obj = null;

			bool done = false;

			DateTime endTime = System.DateTime.Now.Add(timeout);
			TimeSpan remainingTimeout = timeout;

			//We need to deal with the queue being empty and hence the event not being hit - this
			//can happen if we were hit but then we emptied the queue and put back into our loop
			while (!done)
			{
				//0 is WAIT_OBJECT_0 i.e. the event was signalled
				if (winApi_.WaitForSingleObject(eventHandle_, (int)remainingTimeout.TotalMilliseconds) == 0)
				{
					//Get on with emptying the queue
					lock (queue_)
					{
						if (queue_.Count > 0)
						{
							obj = queue_.Dequeue();

							done = true;

							if (queue_.Count == 0)
							{
								// Reset under the lock while the queue is empty, so an Enqueue
								// cannot lose its signal.
								winApi_.ResetEvent(eventHandle_);
							}
						}
						else
						{
							// After a wake-up that finds nothing, the wait is retried only until
							// the original deadline.
							remainingTimeout = (endTime - System.DateTime.Now);
							if (remainingTimeout.Ticks <= 0)
							{
								done = true;
							}
						}
					}
				}
				else
				{
					//Exit the loop as a timeout occured
					done = true;
				}
			}

			//Carry on as per using Wait functions
			return obj;
		}
	}
}
