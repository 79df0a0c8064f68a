/*
 * Runs the client side of a Negotiate handshake: the base class wraps the attached stream in a
 * NegotiateStream and then calls OnAuthenticate, which authenticates using the stored credentials,
 * protection level and allowed impersonation level.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Security.Principal;

namespace Galsabex.Payments.Core.Streams
{
	public class SecureClientStream : SecureStream
	{
		private System.Net.NetworkCredential credentials_;
		private System.Net.Security.ProtectionLevel protectionLevel_ = System.Net.Security.ProtectionLevel.EncryptAndSign;
		private System.Security.Principal.TokenImpersonationLevel allowedImpersonationLevel_ = System.Security.Principal.TokenImpersonationLevel.Identification;

		public SecureClientStream()
			: base(SecureProtocol.Negotiate, null)
		{
			// The parameterless constructor uses the current user's credentials and keeps the
			// EncryptAndSign and Identification defaults from the field initialisers.
			credentials_ = System.Net.CredentialCache.DefaultNetworkCredentials;
		}

		public SecureClientStream(System.Net.NetworkCredential credentials, System.Net.Security.ProtectionLevel protectionLevel, System.Security.Principal.TokenImpersonationLevel allowedImpersonationLevel)
			: base(SecureProtocol.Negotiate, null)
		{
			credentials_ = credentials;
			protectionLevel_ = protectionLevel;
			allowedImpersonationLevel_ = allowedImpersonationLevel;
		}

		/// <summary>
		/// The cast holds because every constructor passes SecureProtocol.Negotiate to the base, so
		/// authStream_ is a NegotiateStream by the time this runs.
		/// </summary>
		protected override void OnAuthenticate()
		{
            ((System.Net.Security.NegotiateStream)authStream_).AuthenticateAsClient(credentials_, System.String.Empty, protectionLevel_, allowedImpersonationLevel_);
		}
	}
}
