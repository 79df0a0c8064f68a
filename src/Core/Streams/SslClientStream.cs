/*
 * Runs the client side of an SSL/TLS connection. The base wraps the attached stream in an
 * SslStream, and OnAuthenticate calls AuthenticateAsClient with the configured client
 * certificates, protocols and revocation setting. It takes the target host from the server
 * authenticator, and the same authenticator later decides whether to accept the certificate
 * through the base validation callback.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;
using System.Security.Principal;

namespace Galsabex.Payments.Core.Streams
{
	public class SslClientStream : SecureStream
	{
		X509CertificateCollection clientCertificates_ = new X509CertificateCollection();
		SslProtocols protocols_ = System.Security.Authentication.SslProtocols.Tls12;
		bool checkCertificateRevocationList_;

		/// <summary>
		/// This shortcut uses no client certificates, allows only TLS 1.2, skips the revocation
		/// check, and supplies a name-checking authenticator for targetHost.
		/// </summary>
		public SslClientStream(string targetHost)
			: this(new X509CertificateCollection(), SslProtocols.Tls12, new SslServerNameAuthenticator(targetHost))
		{
		}

		public SslClientStream(X509CertificateCollection clientCertificates, SslProtocols protocols, ISslServerAuthenticator serverAuthenticator)
			: this(clientCertificates, protocols, serverAuthenticator, false)
		{
		}

		public SslClientStream(X509CertificateCollection clientCertificates, SslProtocols protocols, ISslServerAuthenticator serverAuthenticator, bool checkCertificateRevocationList)
			: base(SecureProtocol.SSL, serverAuthenticator)
		{
			this.clientCertificates_ = clientCertificates;
			this.protocols_ = protocols;
			this.checkCertificateRevocationList_ = checkCertificateRevocationList;
		}

		protected override void OnAuthenticate()
		{
			ThrowOnDisposed();

			// Without an authenticator, the target host stays empty.
			string targetHost = string.Empty;
			if (authenticator_ != null)
			{
				// The cast holds because every constructor here accepts only an
				// ISslServerAuthenticator.
				targetHost = ((ISslServerAuthenticator)authenticator_).TargetHost;
			}

			try
			{
				((System.Net.Security.SslStream)authStream_).AuthenticateAsClient(targetHost, clientCertificates_, protocols_, checkCertificateRevocationList_);
			}
			catch (System.Exception)
			{
				// On handshake failure the stream is disposed before the exception propagates, so
				// the wrapper is released and authStream_ is cleared.
				Dispose();

				throw;
			}
		}
	}
}
