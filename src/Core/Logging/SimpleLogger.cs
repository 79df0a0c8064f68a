/*
 * Turns log calls into SimpleEvent records stamped with local time and passes each to
 * EventManager.ProcessEvent, tagged with a source name and event type fixed at construction. Every
 * constructor goes through Init, which fills in "Unknown" and EventType.Operation for whatever the
 * caller leaves out. The per-level helpers pick an EventLevel and forward to one of the two Log
 * overloads. Those overloads catch failures and print them to the console instead of passing them
 * to the caller.
 */
using System;
using System.IO;

namespace Galsabex.Payments.Core.Logging
{

    /// <summary>
    /// A simple easy-to-use logging class. Basically a wrapper around
    /// EventManager.
    /// </summary>
    public class SimpleLogger
    {
        /// <summary>
        /// Only Init assigns these, and only from the constructors; they are copied into every
        /// event this instance creates.
        /// </summary>
        private string source_;
        private EventType type_;

        public SimpleLogger()
        {
            Init("Unknown", EventType.Operation);
        }

        public SimpleLogger(EventType type)
        {
            Init("Unknown", type);
        }

        public SimpleLogger(string source)
        {
            Init(source, EventType.Operation);
        }

        public SimpleLogger(string source, EventType type)
        {
            Init(source, type);
        }

        public void Log(EventLevel level, object eventObject)
        {
            try
            {
                // DateTime.Now is local time, not UTC.
                SimpleEvent e = new SimpleEvent(System.DateTime.Now, type_, level, source_, eventObject);
                EventManager.ProcessEvent(e);
            }
            catch (Exception e)
            {
                // A failure while building or dispatching the event is swallowed here, so logging
                // failures do not interrupt the caller.
                Console.WriteLine("!!! Event Logging Exception ({0}) {1}", e.ToString(), source_);
            }
        }

        public void Log(EventLevel level, string description, params object[] objs)
        {
            StringWriter sw = new StringWriter();
            try
            {
                // Uses composite formatting: "paid {0} of {1}" with 5 and 10 gives "paid 5 of 10".
                // A placeholder such as {2} with only two arguments throws a FormatException,
                // which the catch below handles.
                sw.Write(description, objs);
                SimpleEvent e = new SimpleEvent(System.DateTime.Now, type_, level, source_, sw.ToString());
                EventManager.ProcessEvent(e);
            }
            catch (Exception e)
            {
                // The raw description is printed because formatting may be the step that failed.
                Console.WriteLine("!!! Event Logging Exception ({0}) {1}:{2}", e.ToString(), source_, description);
            }
            finally
            {
                sw.Close();
            }
        }

        public void LogSevere(string description, params object[] objs)
        {
            // Each level helper only fixes the level; the formatting and error handling live in
            // Log.
            Log(EventLevel.Severe, description, objs);
        }

        public void LogSevere(object eventObject)
        {
            Log(EventLevel.Severe, eventObject);
        }

        public void LogError(string description, params object[] objs)
        {
            Log(EventLevel.Error, description, objs);
        }

        public void LogError(object eventObject)
        {
            Log(EventLevel.Error, eventObject);
        }

        public void LogWarning(string description, params object[] objs)
        {
            Log(EventLevel.Warning, description, objs);
        }

        public void LogWarning(object eventObject)
        {
            Log(EventLevel.Warning, eventObject);
        }

        public void LogInfo(string description, params object[] objs)
        {
            Log(EventLevel.Info, description, objs);
        }

        public void LogInfo(object eventObject)
        {
            Log(EventLevel.Info, eventObject);
        }

        public void LogDebug(string description, params object[] objs)
        {
            Log(EventLevel.Debug, description, objs);
        }

        public void LogDebug(object eventObject)
        {
            Log(EventLevel.Debug, eventObject);
        }

        private void Init(string source, EventType type)
        {
            source_ = source;
            type_ = type;
        }

    }
}
