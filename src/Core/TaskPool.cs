using System;
using System.Threading;
using System.Collections;
using Galsabex.Payments.Core.Logging;


namespace Galsabex.Payments.Core
{
	/// <summary>
	/// Maintains a pool of threads that process one or more TaskProcessor delegates at a time.
	/// </summary>
	/// <remarks>
	/// <p>A pool of threads is created at construction. These each wait for work which is
	/// scheduled with the ScheduleTask method. The work is a TaskProcessor delegate. This
	/// is a delegate for a function that takes no arguments and returns no information. If
	/// you wish to pass information to this function then you can write a spacific class that
	/// wraps this information and exposes a method that is called by the TaskPool thread.</p>
	/// </remarks>
	public class TaskPool : IDisposable
	{
		#region private members
		/// <summary>
		/// Set by either Dispose and read by every worker at the top of its loop. It is never
		/// cleared, so a disposed pool cannot be restarted.
		/// </summary>
		private bool stopping_ = false;
		private ArrayList threads_ = new ArrayList();
		private SafeQueue queue_ = new SafeQueue();
        private Logger log_ = new Logger();
        #endregion
		
		/// <summary>
		/// Creates a TaskPool with the specified concurrency.
		/// </summary>
		/// <param name="concurrency">The degree of concurrency required. This is the number of tasks to process
		/// at once. This number of threads are created to execute the tasks. The number to choose depends upon
		/// the activities that your delegates will perform. See the remarks on this class for more information.</param>
		public TaskPool(int concurrency)
		{
			CreateThreads(concurrency, true, "");
		}

        /// <summary>
        /// Creates a TaskPool with the specified concurrency.
        /// </summary>
        /// <param name="concurrency">The degree of concurrency required. This is the number of tasks to process
        /// at once. This number of threads are created to execute the tasks. The number to choose depends upon
        /// the activities that your delegates will perform. See the remarks on this class for more information.</param>
        /// <param name="useBackgroundThreads">Pass true to use background threads.</param>
        public TaskPool(int concurrency, bool useBackgroundThreads)
        {
            CreateThreads(concurrency, useBackgroundThreads, "");
        }

        /// <summary>
        /// Creates a TaskPool with the specified concurrency.
        /// </summary>
        /// <param name="concurrency">The degree of concurrency required. This is the number of tasks to process
        /// at once. This number of threads are created to execute the tasks. The number to choose depends upon
        /// the activities that your delegates will perform. See the remarks on this class for more information.</param>
        /// <param name="taskName">Added to the thread names to distinquish between instances of TaskPools.</param>
        public TaskPool(int concurrency, string taskName)
        {
            CreateThreads(concurrency, true, taskName);
        }

        /// <summary>
        /// Creates a TaskPool with the specified concurrency.
        /// </summary>
        /// <param name="concurrency">The degree of concurrency required. This is the number of tasks to process
        /// at once. This number of threads are created to execute the tasks. The number to choose depends upon
        /// the activities that your delegates will perform. See the remarks on this class for more information.</param>
        /// <param name="useBackgroundThreads">Pass true to use background threads.</param>
        /// <param name="taskName">Added to the thread names to distinquish between instances of TaskPools.</param>
        public TaskPool(int concurrency, bool useBackgroundThreads, string taskName)
        {
            CreateThreads(concurrency, useBackgroundThreads, taskName);
        }

        /// <summary>
        /// Threads start at once and begin polling the queue. A concurrency of zero or less creates
        /// no threads, and scheduled tasks then never run.
        /// </summary>
        private void CreateThreads(int concurrency, bool useBackgroundThreads, string taskName)
        {
            for (int n = 0; n < concurrency; ++n)
            {
                Thread thread = new Thread(new ThreadStart(ThreadMain));
                // Foreground threads keep the process alive until Dispose is called and each
                // thread has left its loop.
                thread.IsBackground = useBackgroundThreads;
                // Assign a name to the thread for easier debugging.
                if (taskName != "")
                    thread.Name = "TaskPool-" + n.ToString() + "-" + taskName;
                else
                    thread.Name = "TaskPool-" + n.ToString();

                // Kept only so Dispose(TimeSpan) can join each thread.
                threads_.Add(thread);
                thread.Start();
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Releases the resources used by the TaskPool.
        /// </summary>
        public void Dispose()
        {
            // Does not wait. Each thread stops after its current task and its current one-second
            // dequeue wait, and the queue is not disposed.
            this.stopping_ = true;
        }

        /// <summary>
        /// Releases the resources used by the TaskPool. Waits for the specified time to see if the TaskPool
        /// resources can be released cleanly. 
        /// </summary>
        /// <remarks>
        /// TaskPool will keep on calling working delegates whilst it waits for a clean exit unless they are blocked. 
        /// If the clean exit cannot be acheived within the time specified then this function returns false. This does 
        /// not mean that the TaskPool did not attempt to clean up but that threads are possibly blocked on TaskProcessor
        /// delegates and do not have an opportunity to check if we are trying to exit. Whether the TaskPool succeeds or 
        /// results in an alternate get-a-way depends upon the instability of the program at that stage and the behaviour 
        /// of the TaskProcessors. We recommend a zero wait on the Dispose unless the tasks are blocked on other objects 
        /// such as queues that are expecting a clean exit signal, in which case you should use this method in conjunction 
        /// with your queue/signalling code.
        /// <p>Note that if the dispose is succesful, the calling code can assume that all threads have stopped and therefore
        /// the TaskPool is in a known state.</p>
        /// </remarks>
        /// <param name="waitTime">The maximum time to wait for a clean exit.</param>
        /// <returns>True if the TaskPool was cleanly released within the specified time, false otherwise.</returns>
        public bool Dispose(TimeSpan waitTime)
        {
            this.stopping_ = true;

            // Wait each thread to finish, waiting for a maximum of the allotted time.
            DateTime endTime = DateTime.Now.Add(waitTime);

            bool completed;
            // Each pass joins every thread for up to 250 ms in turn, so one pass over N blocked
            // threads takes about N × 250 ms and can overrun waitTime. For example, 4 blocked
            // threads with a zero wait still take about one second, because the do-while always
            // makes at least one pass.
            do
            {
                completed = true;

                foreach (Thread thread in this.threads_)
                {
                    if (false == thread.Join(TimeSpan.FromMilliseconds(250)))
                    {
                        completed = false;
                    }
                }
            }
            while (!completed && DateTime.Now <= endTime);

            // These 10 ms joins only find the threads still running so they can be logged. The
            // queue is disposed only when every thread has ended, since a running thread may still
            // be inside Dequeue.
            if (false == completed)
                {
                    foreach (Thread thread in this.threads_)
                    {
                        if (false == thread.Join(TimeSpan.FromMilliseconds(10)))
                        {
                            this.log_.LogError("Thread '{0}' did not stop in the allotted time", thread.Name);
                        }
                    }
                }
                else
                {
                    //Safe to dispose threads, all have finished.
                    this.queue_.Dispose();
                }

                return completed;
            
        }

        #endregion

        /// <summary>
        /// Schedules a task to execute. The delegate will be executed at some point in the future.
        /// </summary>
        /// <remarks>
        /// Tasks are executed in the order in which they are presented to this method.
        /// </remarks>
        /// <param name="task">A TaskProcessor delegate that will be called when a thread from the pool becomes available. 
        /// This cannot be null.</param>
        public void ScheduleTask(TaskProcessor task)
        {
            // Scheduling is still accepted after Dispose, but tasks left in the queue when the
            // workers stop are never run.
            queue_.Enqueue(task);
        }

        /// <summary>
        /// Worker loop. The one-second dequeue timeout bounds how long an idle thread takes to
        /// notice stopping_.
        /// </summary>
        private void ThreadMain()
        {
            // A failure outside a task, such as a queue item that is not a TaskProcessor, ends
            // this thread and leaves the pool one worker short.
            try
            {

                while (false == this.stopping_)
                {
                    TaskProcessor task = (TaskProcessor)queue_.Dequeue(TimeSpan.FromSeconds(1));

                    // A null result means the dequeue timed out with no work, and the loop just
                    // rechecks stopping_.
                    if (task != null)
                    {
                        try
                        {
                            // A throwing task is logged and the thread carries on with the next
                            // one.
                            task();
                        }
                        catch (Exception exc)
                        {
                            this.log_.LogError("TaskPool {0} exception - {1}", Thread.CurrentThread.Name, exc);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                //Cannot raise an exception in a threadpool. So we simply catch all and log it!
                try
                {
                    this.log_.LogSevere("ThreadMain: Caught unhandled exception. The thread will finish: {0}", exc);
                }
                catch
                {
                }
            }
        }
    }
    
    /// <summary>
    /// Simpler variant. Threads are unnamed, untracked and always foreground, and Dispose only sets
    /// the stop flag, so there is no way to wait for the workers to finish.
    /// </summary>
    public class TaskPoolCE : IDisposable
    {
        private static SimpleLogger log_ = new SimpleLogger();
        #region private members
        private bool stopping_ = false;
        private SafeQueueCE queue_ = new SafeQueueCE();
        #endregion
		
		/// <summary>
		/// Creates a TaskPool with the specified concurrency.
		/// </summary>
		/// <param name="concurrency">The degree of concurrency required. This is the number of tasks to process
		/// at once. This number of threads are created to execute the tasks. The number to choose depends upon
		/// the activities that your delegates will perform. See the remarks on this class for more information.</param>
		public TaskPoolCE(int concurrency)
		{
			CreateThreads(concurrency);
		}

        private void CreateThreads(int concurrency)
        {
            for (int n = 0; n < concurrency; ++n)
            {
                // No reference to the thread is kept; it runs until stopping_ is set.
                Thread thread = new Thread(new ThreadStart(ThreadMain));
                thread.Start();
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Releases the resources used by the TaskPool.
        /// </summary>
        public void Dispose()
        {
            this.stopping_ = true;
        }

        #endregion

        /// <summary>
        /// Schedules a task to execute. The delegate will be executed at some point in the future.
        /// </summary>
        /// <remarks>
        /// Tasks are executed in the order in which they are presented to this method.
        /// </remarks>
        /// <param name="task">A TaskProcessor delegate that will be called when a thread from the pool becomes available. 
        /// This cannot be null.</param>
        public void ScheduleTask(TaskProcessor task)
        {
            queue_.Enqueue(task);
        }

        /// <summary>
        /// Same loop as TaskPool.ThreadMain: one-second polls, task exceptions logged, and any
        /// other failure ends the thread.
        /// </summary>
        private void ThreadMain()
        {
            try
            {

                while (false == this.stopping_)
                {
                    TaskProcessor task = (TaskProcessor)queue_.Dequeue(TimeSpan.FromSeconds(1));

                    if (task != null)
                    {
                        try
                        {
                            task();
                        }
                        catch (Exception exc)
                        {
                            log_.LogError("TaskPoolCE exception - {0}", exc);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                //Cannot raise an exception in a threadpool. So we simply catch all and log it!
                try
                {
                    log_.LogSevere("ThreadMain: Caught unhandled exception. The thread will finish: {0}", exc);
                }
                catch
                {
                }
            }
        }
    }
        
}
