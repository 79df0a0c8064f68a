using System;

namespace Galsabex.Payments.Core.Logging
{
    /// <summary>
    /// Global factory for decoding event objects
    /// </summary>
    internal abstract class EventFactory
    {
        private static SimpleLogger logger_ = new SimpleLogger("EventFactory");
		
        /// <summary>
        /// Decodes an event from a buffer of bytes
        /// </summary>
        /// <param name="body">The encoded event</param>
        /// <returns>The decoded event instance</returns>
        public static object FromBytes(ByteArray body)
        {
            if (body == null)
                throw new ArgumentNullException("body");

            // Returns null, after a debug log, for an empty body or an unknown type byte; only a
            // null body throws.
            object instance = null;

            if (body.Count > 0)
            {
                // First value is type!
                switch (body[0])
                {
                    // Type bytes must match the TypeID values written by SimpleEvent.ToBytes and
                    // Event.ToBytes.
                    case (int) EventEncoder.TypeID.Simple:
                        instance = SimpleEvent.FromBytes(body);
                        break;
                    case (int) EventEncoder.TypeID.Standard:
                        instance = Event.FromBytes(body);
                        break;
                    default:
                        logger_.LogDebug("Unknown event type {0}", body[0]);
                        break;
                }
            }
            else
            {
                logger_.LogDebug("Invalid empty event body");
            }
				
            return instance;
        }
    }
}
