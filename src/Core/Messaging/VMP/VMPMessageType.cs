using System;

namespace Galsabex.Payments.Core.Messaging.VMP
{
    /// <summary>
    /// Enumeration of supported VMP message types.
    /// </summary>
    /// <remarks>The Type property is the message type converted to an enum.</remarks>
    public enum VMPMessageType
    {
        /// <summary>
        /// Event message with no ACK request.
        /// </summary>
        Event,
        /// <summary>
        /// Service request message.
        /// </summary>
        Request,
        /// <summary>
        /// Service response message.
        /// </summary>
        Response,
        /// <summary>
        /// Event message with ACK.
        /// </summary>
        AcknowledgedEvent,
        /// <summary>
        /// Service request message which requires ACK before response.
        /// </summary>
        AcknowledgedRequest,
        /// <summary>
        /// Service response message after an acknowledged request.
        /// </summary>
        AcknowledgedResponse,
        /// <summary>
        /// Acknowledgement of AcknowledgedRequest or AcknowledgedEvent.
        /// </summary>
        Acknowledgement,
    }
}
