namespace Galsabex.Payments.Core.Streams
{
    /// <summary>
    /// Enumeration of different streaming security protocols.
    /// </summary>
    public enum SecureProtocol
    {
        /// <summary>
        /// None means the stream is used without any security layer.
        /// </summary>
        None,
        Negotiate,
        SSL,
    }

    /// <summary>
    /// Enumeration of peer context to be used for SSL validation.
    /// </summary>
    public enum SslPeerContext
    {
        /// <summary>
        /// Context for peer source.
        /// </summary>
        Sender,
        /// <summary>
        /// Context for the peer certificate.
        /// </summary>
        Certificate,
        /// <summary>
        /// Context for the certificate chain.
        /// </summary>
        Chain,
        /// <summary>
        /// Context for certificate failure.
        /// </summary>
        Errors,
    }

    /// <summary>
    /// Validates a secure stream against the given peer context; it returns false when
    /// authentication fails.
    /// </summary>
    public interface ISecureProtocolAuthenticator
    {
        /// <summary>
        /// Perform security validation with the streams and peer authentication.
        /// </summary>
        /// <param name="validatingStream">Secure stream provider.</param>
        /// <param name="peerContext">Peer context information.</param>
        bool Authenticate(SecureStream validatingStream, object peerContext);
    }

    
}
