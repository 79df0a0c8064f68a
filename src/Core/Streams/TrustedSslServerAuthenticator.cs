/*
 * Accepts a server certificate only when the framework reports no policy errors and the current
 * local time falls within the certificate's validity period. The target host is handed back
 * unchanged for the handshake.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Galsabex.Payments.Core.Streams
{
	public class TrustedSslServerAuthenticator : ISslServerAuthenticator
	{
		private readonly string targetHost_;

		public TrustedSslServerAuthenticator(string targetHost)
		{
			this.targetHost_ = targetHost;
		}

		#region ISslServerAuthenticator Members

		public string TargetHost
		{
			get
			{
				return targetHost_;
			}
		}

		public bool Authenticate(SecureStream validatingStream, object peerContext)
		{
			object[] peerInfo = (object[])peerContext;
			// Indexes 1 and 3 follow the array built in SecureStream.OnCertificateValidate.
			X509Certificate2 serverCert = new X509Certificate2((X509Certificate)peerInfo[1]);
			SslPolicyErrors ssErrors = (System.Net.Security.SslPolicyErrors)peerInfo[3];

			// Both bounds are inclusive, so a certificate whose NotAfter is 12:00 still passes at
			// exactly 12:00.
			bool bPeerStatus = (ssErrors == SslPolicyErrors.None && (System.DateTime.Now >= serverCert.NotBefore) && (System.DateTime.Now <= serverCert.NotAfter));

			return bPeerStatus;
		}

		#endregion
	}
}
