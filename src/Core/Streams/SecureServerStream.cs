/*
 * Runs the server side of a Negotiate handshake: once the base wraps the attached stream in a
 * NegotiateStream, OnAuthenticate accepts the client using the stored credentials and rejects it
 * unless the required protection and impersonation levels are met.
 */
using System.Net;
using System.Net.Security;
using System.Security.Principal;

namespace Galsabex.Payments.Core.Streams
{
	public class SecureServerStream : SecureStream
	{
		private System.Net.NetworkCredential credentials_;
		/// <summary>
		/// With the parameterless constructor, the server demands both encryption and signing, and
		/// at least Identification-level impersonation.
		/// </summary>
		private System.Net.Security.ProtectionLevel requiredProtectionLevel_ = System.Net.Security.ProtectionLevel.EncryptAndSign;
		private System.Security.Principal.TokenImpersonationLevel requiredImpersonationLevel_ = System.Security.Principal.TokenImpersonationLevel.Identification;

		public SecureServerStream()
			: base(SecureProtocol.Negotiate, null)
		{
			credentials_ = System.Net.CredentialCache.DefaultNetworkCredentials;
		}

		public SecureServerStream(System.Net.NetworkCredential credentials, System.Net.Security.ProtectionLevel requiredProtectionLevel, System.Security.Principal.TokenImpersonationLevel requiredImpersonationLevel)
			: base(SecureProtocol.Negotiate, null)
		{
			credentials_ = credentials;
			requiredProtectionLevel_ = requiredProtectionLevel;
			requiredImpersonationLevel_ = requiredImpersonationLevel;
		}

		/// <summary>
		/// The cast is valid because every constructor passes SecureProtocol.Negotiate, and a
		/// failed handshake throws out of AttachModifiedStream without this class disposing the
		/// stream.
		/// </summary>
		protected override void OnAuthenticate()
		{
            ((System.Net.Security.NegotiateStream)authStream_).AuthenticateAsServer(credentials_, requiredProtectionLevel_, requiredImpersonationLevel_);
		}
	}
}
