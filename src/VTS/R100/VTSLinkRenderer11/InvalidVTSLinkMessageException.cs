using System;

namespace Galsabex.Payments.VTS.R100.VTSLinkRenderer11
{
    /// <summary>
    /// Exception thrown when a VTSLink message is malformed
    /// </summary>
    public class InvalidVTSLinkMessageException : Exception
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">A description of what was invalid about the VTSLink message</param>
        public InvalidVTSLinkMessageException(string message) : base(message) {}
    }
}
