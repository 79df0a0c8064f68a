namespace Galsabex.Payments.Core.Messaging
{
    /// <summary>
    /// Outcome of a client messaging request.
    /// </summary>
    public enum ClientResultType
    {
        /// <summary>
        /// Ok is 0 and each failure has its own nonzero value, so callers can tell where a request
        /// stopped.
        /// </summary>
        Ok = 0,
        NoConnection = 1,
        RequestCouldNotBeSent = 2,
        AcknowledgementTimeout = 3,
        ResponseTimeout = 4,
    }
}
