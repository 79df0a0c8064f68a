using System.Collections;

namespace Galsabex.Payments.Core.Logging
{
	/// <summary>
	/// Manages the dispatching of log events and publishes interfaces for registering event appenders
	/// </summary>
	internal class EventManager
	{
		/// <summary>
		/// Shared by every Logger in the process and also used as the lock for all access to the
		/// list.
		/// </summary>
		private static ArrayList appenders_;

        /// <summary>
        /// Static constructor
        /// </summary>
        static EventManager()
        {
            appenders_ = new ArrayList();
        }

        private EventManager()
        {
        }

        /// <summary>
        /// Process a logging event
        /// </summary>
        /// <param name="logEvent"></param>
        public static void ProcessEvent(Event logEvent)
        {
            //Guard against reentrancy on Add.
            lock (appenders_)
            {
                // Appenders run while the lock is held, so a slow appender delays every logging
                // thread. An appender must not register or deregister from Append: the lock is
                // reentrant on the same thread, and changing the list during enumeration throws.
                foreach (IAppender appender in appenders_)
                {
                    appender.Append(logEvent);
                }
            }
        }

        /// <summary>
        /// Process a simple event
        /// </summary>
        /// <param name="logEvent">The simple event</param>
        public static void ProcessEvent(SimpleEvent logEvent)
        {
            lock (appenders_)
            {
                foreach (IAppender appender in appenders_)
                {
                    appender.Append(logEvent);
                }
            }
        }

        /// <summary>
        /// Registers an event appender for logging events
        /// </summary>
        /// <param name="appender">The new appender.</param>
        public static void RegisterAppender(IAppender appender)
        {
            lock (appenders_)
            {
                appenders_.Add(appender);
            }
        }

        /// <summary>
        /// Removes a registered event appender for logging events
        /// </summary>
        /// <param name="appender">The event appender to remove.</param>
        public static void DeRegisterAppender(IAppender appender)
        {
            lock (appenders_)
            {
                appenders_.Remove(appender);
            }
        }
	}
}
