using System;
using System.Threading;
using System.Collections;
using Galsabex.Payments.Core.DeviceIndependent;

namespace Galsabex.Payments.Core
{
	/// <summary>
	/// Implements a simple thread safe queue in portable C#
	/// </summary>
	public class SafeQueue : IDisposable
	{
		/// <summary>
		/// Event used to indicate if the queue is NOT empty.  We use the inverse as
		/// WinAPI does not support an indefinite wait for multiple signalled objects
		/// </summary>
		ManualResetEvent notEmptyEvent_ = new ManualResetEvent(false);

		/// <summary>
		/// Our queue object thats enqueues/dequeues objects
		/// </summary>
		private Queue queue_ = new Queue();

		/// <summary>
		/// Indicates the state of this object
		/// </summary>
		private bool closed_ = false;

		/// <summary>
		/// Destructor called by C# garbage collector
		/// </summary>
		~SafeQueue()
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
			// Closing more than once has no effect. After closing, a wait on the event throws.
			if (!closed_)
			{
				notEmptyEvent_.Close();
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
				notEmptyEvent_.Reset();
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

				notEmptyEvent_.Set();
			}
		}

		/// <summary>
		/// De-queues an object from our queue if the queue is not empty.
		/// </summary>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public object Dequeue(TimeSpan timeout)
		{
			object obj = null;

			bool loopAgain = true;

			// The overall deadline is fixed here; an empty queue after a wake-up only waits for
			// the time that is left.
			DateTime endTime = System.DateTime.Now.Add(timeout);
			TimeSpan remainingTimeout = timeout;

			//We must keep looping while we haven't identified an object from the queue
			do
			{
				// Another consumer may have emptied the queue between the signal and taking the
				// lock, so the count is checked again.
				if (notEmptyEvent_.WaitOne(remainingTimeout, false))
				{
					//Get on with emptying the queue
					lock (queue_)
					{
						if (queue_.Count > 0)
						{
							obj = queue_.Dequeue();

							//Exit the loop
							loopAgain = false;

							if (queue_.Count == 0)
							{
								// The event is reset under the lock, so an Enqueue cannot slip in
								// between and lose its signal.
								notEmptyEvent_.Reset();
							}
						}
						else
						{
							remainingTimeout = (endTime - System.DateTime.Now);
							if(remainingTimeout.Ticks <= 0)
							{
								loopAgain = false;						
							}
						}
					}
				}
				else
				{
					//Exit the loop as a timeout occured
					loopAgain = false;
				}
			}

			while (loopAgain);

			//Carry on as per using Wait functions
			return obj;
		}
	}
}
