namespace Galsabex.Payments.Core.Logging
{
    /// <summary>
    /// Destination for logged events.
    /// </summary>
    public interface IAppender
    {
        /// <summary>
        /// Append an event to the destination.
        /// </summary>
        /// <param name="theEvent">Event to append.</param>
        void Append(Event theEvent);

        /// <summary>
        /// Append a simple event to the destination.
        /// </summary>
        /// <param name="theEvent">Event to append.</param>
        void Append(SimpleEvent theEvent);
    }
}
