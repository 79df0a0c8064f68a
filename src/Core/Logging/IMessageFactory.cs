namespace Galsabex.Payments.Core.Logging
{
    /// <summary>
    /// A MessageFactory inspects an incoming ByteArray and returns
    /// a message object created from the information in the ByteArray
    /// </summary>
    public interface IMessageFactory
    {
        /// <summary>
        /// Returns the number of bytes that make up the size of the header for this message format
        /// </summary>
        int HeaderSize { get;}

        /// <summary>
        /// Returns the total message size by inspecting the header portion of the message
        /// </summary>
        /// <param name="header">The header byte array, guaranteed to be at least HeaderSize bytes long</param>
        /// <returns>The total message size, or -1 indicating that message determination is not yet complete</returns>
        int BodySize(ByteArray header);

        /// <summary>
        /// Returns the message
        /// </summary>
        /// <param name="body">The byte array containing the total message, never less than the value of
        /// the previous BodySize call</param>
        /// <param name="count">The number of actual bytes in the message</param>
        object MakeMessage(ByteArray body, int count);

        /// <summary>
        /// Indicates if the headers should be included in the ByteArray message
        /// passed to MakeMessage.
        /// </summary>
        bool IncludeHeaders { get; }
    }
}
