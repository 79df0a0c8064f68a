using System;

namespace Galsabex.Payments.Core.Logging
{
	/// <summary>
	/// Concrete event appender that outputs to the console
	/// </summary>
	public class ConsoleAppender : AppenderBase
	{
        // Our formatter object reference
        private IFormatter formatter_;

        /// <summary>
        /// Simple constructor
        /// </summary>
        public ConsoleAppender()
        {
            this.formatter_ = new SimpleFormatter();
        }

        /// <summary>
        /// Constructor specifying the formatter to use
        /// </summary>
        /// <param name="formatter">The forat object</param>
        /// <seealso cref="Galsabex.Payments.Core.Logging.IFormatter"/>
        public ConsoleAppender(IFormatter formatter)
        {
            // formatter must not be null, since every Append calls it.
            this.formatter_ = formatter;
        }
        
        /// <summary>
        /// Overidden to output event to the console instead
        /// </summary>
        /// <param name="theEvent">The event to append</param>
        public override void Append(Event theEvent)
        {
            // Output buffer to the console!
            Console.WriteLine(this.formatter_.Format(theEvent));
        }

        /// <summary>
        /// Overridden simple
        /// </summary>
        /// <param name="theEvent"></param>
        public override void Append(SimpleEvent theEvent)
        {
            // Runs under the EventManager lock, so slow console output delays every thread that
            // logs.
            Console.WriteLine(this.formatter_.Format(theEvent));
        }

        // End of Interface Implementation
	}
}
