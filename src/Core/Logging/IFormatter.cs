namespace Galsabex.Payments.Core.Logging
{
    /// <summary>
    /// Converts logged events into text.
    /// </summary>
    public interface IFormatter
    {
        /// <summary>
        /// Format an event.
        /// </summary>
        /// <param name="theEvent">Event to format.</param>
        /// <returns>The formatted text.</returns>
        string Format(Event theEvent);

        /// <summary>
        /// Format a simple event.
        /// </summary>
        /// <param name="theEvent">Event to format.</param>
        /// <returns>The formatted text.</returns>
        string Format(SimpleEvent theEvent);
    }
}
