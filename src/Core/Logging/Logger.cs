using System;
using System.IO;
using System.Diagnostics;

namespace Galsabex.Payments.Core.Logging
{
	/// <summary>
	/// Raises logging events for a source and passes them to the registered appenders.
	/// </summary>
	public class Logger
	{
        /// <summary>
        /// Default constructor
        /// </summary>
        public Logger()
        {
            // GetCreatingClass must be called directly from each public constructor, because it
            // relies on a fixed stack depth.
            Init(GetCreatingClass(), EventType.Operation);
        }

        /// <summary>
        /// Constructor with type
        /// </summary>
        /// <param name="type">The type of events this logger should raise</param>
        public Logger(EventType type)
        {
            Init(GetCreatingClass(), type);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="source">The event source</param>
        /// <param name="type">The event type to be raised by this logger</param>
        public Logger(string source, EventType type)
        {
			Init(source, type);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="source">The event source</param>
        public Logger(string source)
        {
			Init(source, EventType.Operation);
        }

        /// <summary>
        /// Raise an event of the classes type and at the specified level
        /// </summary>
        /// <param name="level">The event level to be associated with this event.</param>
        /// <param name="eventObject">Ther event object to be logged that contains the logging information</param>
        public void Log(EventLevel level, object eventObject)
        {
            try
            {
                // Any failure, including one thrown by an appender, is written to the console
                // instead of being passed to the caller.
                Event newEvent = new Event(DateTime.Now, this.type_, level, source_, eventObject);
                // Pass it over to all of the eventappenders
                EventManager.ProcessEvent(newEvent);
            }
            catch(Exception e)
            {
                Console.WriteLine("!!! Event Logging Exception ({0}) {1}", e.ToString(), source_);
            }
        }

        /// <summary>
        /// Raise an event of the classes defined event type
        /// </summary>
        /// <param name="level">The event level</param>
        /// <param name="description">A description of the event that can contain formatting commands.</param>
        /// <param name="objs">The objects associated with the formatting markup in the description. Must match the number.</param>
        public void Log(EventLevel level, string description, params object[] objs)
        {
            StringWriter desc = new StringWriter();

            try
            {
                // A description whose placeholders need more arguments than objs supplies throws
                // FormatException. The catch below then reports it with the raw description.
                desc.Write(description, objs);
                Event newEvent = new Event(DateTime.Now, this.type_, level, source_, desc.ToString());

                // Pass it over to all of the eventappenders
                EventManager.ProcessEvent(newEvent);
            }
            catch (Exception e)
            {
                Console.WriteLine("!!! Event Logging Exception ({0}) {1}:{2}", e.ToString(), source_, description);
            }
            finally
            {
                desc.Close();
            }
        }

        #region Logging Convenience Functions
        public void LogSevere(string description, params object[] objs)
        {
            this.Log(EventLevel.Severe, description, objs);
        }

        public void LogSevere(object eventObject)
        {
            this.Log(EventLevel.Severe, eventObject);
        }

        public void LogError(string description, params object[] objs)
        {
            this.Log(EventLevel.Error, description, objs);
        }

        public void LogError(object eventObject)
        {
            this.Log(EventLevel.Error, eventObject);
        }

        public void LogWarning(string description, params object[] objs)
        {
            this.Log(EventLevel.Warning, description, objs);
        }

        public void LogWarning(object eventObject)
        {
            this.Log(EventLevel.Warning, eventObject);
        }

        public void LogInfo(string description, params object[] objs)
        {
            this.Log(EventLevel.Info, description, objs);
        }

        public void LogInfo(object eventObject)
        {
            this.Log(EventLevel.Info, eventObject);
        }

        public void LogDebug(string description, params object[] objs)
        {
            this.Log(EventLevel.Debug, description, objs);
        }

        public void LogDebug(object eventObject)
        {
            this.Log(EventLevel.Debug, eventObject);
        }
        #endregion

        private void Init(string source, EventType type)
        {
            this.source_ = source;
            this.type_ = type;
        }

        private string GetCreatingClass()
        {
            try
            {
                StackTrace callStack = new StackTrace();
                // Frame 0 is this method, frame 1 the Logger constructor and frame 2 the code
                // creating the Logger. Adding another constructor or helper in between shifts this
                // and records the wrong class.
                StackFrame creator = callStack.GetFrame(2);
            
                return creator.GetMethod().DeclaringType.FullName;
            }
            catch
            {
                // Falls back to a fixed source name if the stack frame or its declaring type
                // cannot be read.
                return "<Unknown>";
            }
        }

        private string source_;
        private EventType type_;
    }
}
