/*
 * Runs the server side of an SSL/TLS connection. Once the base wraps the attached stream in an
 * SslStream, OnAuthenticate presents the server certificate and negotiates one of the supported
 * protocols. It can also demand a client certificate, which the base callback hands to the client
 * authenticator.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;
using System.Security.Principal;

namespace Galsabex.Payments.Core.Streams
{
	public class SslServerStream : SecureStream
	{
		X509Certificate serverCertificate_;
		bool clientCertificateRequired_ = false;
		SslProtocols supportedProtocols_ = System.Security.Authentication.SslProtocols.Tls12;

		/// <summary>
		/// The defaults are no client certificate required, TLS 1.2 only, and no client
		/// authenticator.
		/// </summary>
		public SslServerStream(X509Certificate serverCertificate)
			: this(serverCertificate, false, System.Security.Authentication.SslProtocols.Tls12, null)
		{
		}

		public SslServerStream(X509Certificate serverCertificate, bool clientCertificateRequired, SslProtocols supportedProtocols, ISecureProtocolAuthenticator clientAuthenticator)
			: base(SecureProtocol.SSL, clientAuthenticator)
		{
			serverCertificate_ = serverCertificate;
			clientCertificateRequired_ = clientCertificateRequired;
			supportedProtocols_ = supportedProtocols;
		}

		/// <summary>
		/// The final false passed to AuthenticateAsServer turns off revocation checking, and a
		/// failed handshake disposes this stream before rethrowing.
		/// </summary>
		protected override void OnAuthenticate()
		{
			ThrowOnDisposed();

			try
			{
                ((System.Net.Security.SslStream)authStream_).AuthenticateAsServer(serverCertificate_, clientCertificateRequired_, supportedProtocols_, false);
			}
			catch (System.Exception)
			{
				Dispose();

				throw;
			}
		}
	}
}
