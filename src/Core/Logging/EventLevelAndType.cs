using System;

namespace Galsabex.Payments.Core.Logging
{
    /// <summary>
    /// Event hierarchy level.
    /// </summary>
    public enum EventLevel
    {
        /// <summary>
        /// A higher value means a more serious event, from Debug = 0 up to Severe = 4.
        /// </summary>
        Severe = 4,
        Error = 3,
        Warning = 2,
        Info = 1,
        Debug = 0
    }

    /// <summary>
    /// Type of event to send.
    /// </summary>
    public enum EventType
    {
        Operation = 0,
        Audit = 1,
    }
}
