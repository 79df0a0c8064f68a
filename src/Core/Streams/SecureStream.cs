/*
 * Wraps an attached IStream in a framework authenticated stream, either Negotiate or SSL/TLS, and
 * leaves the handshake to subclasses. AttachModifiedStream builds the wrapper, calls the
 * subclass's OnAuthenticate, and only then makes the wrapper the stream_ used for I/O. The status
 * properties read from the wrapper and throw until one exists. For SSL, certificate validation
 * passes through OnCertificateValidate to the optional authenticator, which receives the sender,
 * certificate, chain and policy errors packed into an array.
 */
using System;
using System.Net.Security;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;
using System.Security.Principal;
#pragma warning disable 660, 661

namespace Galsabex.Payments.Core.Streams
{
	public abstract class SecureStream : StreamConvertorBase, IStreamModifier
	{
		/// <summary>
		/// This is null until AttachModifiedStream runs, and null again after disposal, which is
		/// what ThrowIfNotAttached checks.
		/// </summary>
		protected System.Net.Security.AuthenticatedStream authStream_;
		protected ISecureProtocolAuthenticator authenticator_;

		SecureProtocol protocol_ = SecureProtocol.Negotiate;

		protected SecureStream(SecureProtocol protocol, ISecureProtocolAuthenticator authenticator)
		{
			this.protocol_ = protocol;

			authenticator_ = authenticator;
		}

		public void AttachModifiedStream(IStream stream)
		{
			ThrowOnDisposed();

			if (protocol_ == SecureProtocol.Negotiate)
			{
				// The true argument keeps the inner framework stream open when the wrapper is
				// disposed, so OnDispose leaves the underlying connection to whoever owns it.
				authStream_ = new System.Net.Security.NegotiateStream(stream.GetFrameworkStream(), true);
			}
			else if (protocol_ == SecureProtocol.SSL)
			{
				authStream_ = new System.Net.Security.SslStream(stream.GetFrameworkStream(), true, new System.Net.Security.RemoteCertificateValidationCallback(OnCertificateValidate), null);
			}
			else
			{
				// Any protocol value other than Negotiate or SSL fails here, before a wrapper is
				// created.
				throw new System.ApplicationException(string.Format("Unsupported secure protocol - {0}", protocol_));
			}

			// The handshake completes before stream_ is reassigned, so data flows through the
			// wrapper only after authentication returns without throwing.
			OnAuthenticate();

			stream_ = authStream_;
		}

		protected abstract void OnAuthenticate();

		public bool IsEncrypted
		{
			get
			{
				ThrowIfNotAttached();

				return (authStream_.IsEncrypted);
			}
		}

		public bool IsSigned
		{
			get
			{
				ThrowIfNotAttached();

				return (authStream_.IsSigned);
			}
		}

		public bool IsAuthenticated
		{
			get
			{
				ThrowIfNotAttached();

				return (authStream_.IsAuthenticated);
			}
		}

		public bool IsMutuallyAuthenticated
		{
			get
			{
				ThrowIfNotAttached();

				return (authStream_.IsMutuallyAuthenticated);
			}
		}

		public System.Security.Principal.IIdentity RemoteIdentity
		{
			get
			{
				ThrowIfNotAttached();

				System.Security.Principal.IIdentity remote = null;
				// Only a NegotiateStream exposes a remote identity here, so an SSL stream returns
				// null.
				if (authStream_ is System.Net.Security.NegotiateStream)
				{
					remote = ((System.Net.Security.NegotiateStream)authStream_).RemoteIdentity;
				}

				return (remote);
			}
		}

		public System.Security.Principal.TokenImpersonationLevel ImpersonationLevel
		{
			get
			{
				ThrowIfNotAttached();

				System.Security.Principal.TokenImpersonationLevel imperLevel = System.Security.Principal.TokenImpersonationLevel.None;
				// In the same way, an SSL stream reports None.
				if (authStream_ is System.Net.Security.NegotiateStream)
				{
					imperLevel = ((System.Net.Security.NegotiateStream)authStream_).ImpersonationLevel;
				}

				return (imperLevel);
			}
		}

		protected override void OnDispose()
		{
			// Exceptions during disposal are swallowed, including when nothing was attached and
			// authStream_ is null, so the base cleanup still runs.
			try
			{
				authStream_.Dispose();
			}
			catch { }
			authStream_ = null;

			base.OnDispose();
		}

		protected bool OnCertificateValidate(System.Object sender, X509Certificate cert, X509Chain chain, System.Net.Security.SslPolicyErrors errors)
		{
			bool bStatus;
			if (authenticator_ == null)
			{
				bStatus = true;
			}
			else
			{
				// Authenticators index this array by position: 0 is the sender, 1 the certificate,
				// 2 the chain and 3 the policy errors.
				object[] peerContext = new object[] { sender, cert, chain, errors };
				bStatus = authenticator_.Authenticate(this, peerContext);
			}

			return (bStatus);
		}

		private void ThrowIfNotAttached()
		{
			if (authStream_ == null)
			{
				throw new System.InvalidOperationException("SecureStream has not been attached.");
			}
		}
	}
}
