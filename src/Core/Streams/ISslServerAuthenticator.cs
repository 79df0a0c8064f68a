using System.Security.Authentication;

using Galsabex.Payments.Core.Logging;

namespace Galsabex.Payments.Core.Streams
{
    /// <summary>
    /// Interface for implementing a SSL protocol authentication.
    /// </summary>
    public interface ISslServerAuthenticator : ISecureProtocolAuthenticator
    {
        /// <summary>
        /// Server name to who is speaking.
        /// </summary>
        string TargetHost { get; }
    }
}
