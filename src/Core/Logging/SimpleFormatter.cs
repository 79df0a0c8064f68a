using System;

namespace Galsabex.Payments.Core.Logging
{
	/// <summary>
	/// A concrete formatter that uses a template string to output an event
	/// </summary>
	public class SimpleFormatter : IFormatter
	{
        private string format_;
        private string simpleFormat_;

        /// <summary>
        /// Default constructor. Uses a standard format string
        /// </summary>
        public SimpleFormatter()
        {
            // Default output reads like 14:05:09.123 for %t.%m and (4120:9) for %P(%p:%c), because
            // %P is replaced with nothing.
            this.format_ = "%d, %t.%m, %H, %P(%p:%c), %T, %L, %S, %M";
            this.simpleFormat_ = "%d, %t.%m, %T, %L, %S, %M";
        }

        /// <summary>
        /// Constructor specifyingt the format
        /// </summary>
        /// <param name="format">The format string</param>
        /// <seealso cref="Galsabex.Payments.Core.Logging.IFormatter">Formatter template escape sequences</seealso>
        public SimpleFormatter(string format)
        {
            this.format_ = format;
            this.simpleFormat_ = format;
        }

        /// <summary>
        /// Constructor specifying standard format and that to use if an event doesnt support standard (e.g its a Simple event)
        /// </summary>
        /// <param name="format">Standard format</param>
        /// <param name="simpleFormat">Simple format</param>
        public SimpleFormatter(string format, string simpleFormat)
        {
            this.format_ = format;
            this.simpleFormat_ = simpleFormat;
        }

        /// <summary>
        /// Overidden, formats a standard event
        /// </summary>
        /// <param name="theEvent">The event to format</param>
        /// <returns>The format event</returns>
        public string Format(Event theEvent) 
        {
            // Replace is case-sensitive, so %P and %p are separate tokens. %M is replaced last so
            // message text is never scanned for tokens, but a host or source containing a later
            // token would still be expanded.
            string output = this.format_;

            // Date format
            output = output.Replace("%d", theEvent.TimeStamp.ToString("yyyy-MM-dd"));

            // Time format but no millisecs
            output = output.Replace("%t", theEvent.TimeStamp.ToString("HH:mm:ss"));

            // Millisecs
            output = output.Replace("%m", theEvent.TimeStamp.ToString("fff"));

            output = output.Replace("%H", theEvent.HostName);
            output = output.Replace("%P", "");
            output = output.Replace("%p", theEvent.ProcessId.ToString());
            output = output.Replace("%c", theEvent.ThreadId.ToString());
            output = output.Replace("%T", theEvent.Type.ToString());
            output = output.Replace("%L", theEvent.Level.ToString());
            output = output.Replace("%S", theEvent.Source);
            output = output.Replace("%M", theEvent.EventObject.ToString());
            return output;
        }

        /// <summary>
        /// Overridden, formats a simple event
        /// </summary>
        /// <param name="theEvent">The event to format</param>
        /// <returns>THe formatted event</returns>
        public string Format(SimpleEvent theEvent)
        {
            string output = this.simpleFormat_;

            // Date format
            output = output.Replace("%d", theEvent.TimeStamp.ToString("yyyy-MM-dd"));

            // Time format but no millisecs
            output = output.Replace("%t", theEvent.TimeStamp.ToString("HH:mm:ss"));

            // Millisecs
            output = output.Replace("%m", theEvent.TimeStamp.ToString("fff"));
            // A simple event has no host, process or thread, so those tokens become '?', letting
            // one template serve both event kinds.
            output = output.Replace("%H", "?");
            output = output.Replace("%P", "?");
            output = output.Replace("%p", "?");
            output = output.Replace("%c", "?");
            output = output.Replace("%T", theEvent.Type.ToString());
            output = output.Replace("%S", theEvent.Source);
            output = output.Replace("%L", theEvent.Level.ToString());
            output = output.Replace("%M", theEvent.EventObject.ToString());
            return output;
        }
	}
}
