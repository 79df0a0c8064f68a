using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;

namespace Galsabex.Payments.Core.Streams
{
	/// <summary>
	/// Decides using only the SslPolicyErrors flags. The certificate and chain objects are not
	/// inspected.
	/// </summary>
	public class SslServerNameAuthenticator : ISslServerAuthenticator
	{
		private string targetHost_;
		private bool validateServerCertificateName_ = true;

		public SslServerNameAuthenticator(string targetHost)
		{
			// If target host is not supplied, don't verify name
			if (targetHost == null)
			{
				// With no name check, Authenticate returns true whatever the policy errors are.
				this.validateServerCertificateName_ = false;
				this.targetHost_ = string.Empty;
			}
			// Otherwise the targetHost argument is the host name of the service - used to validate
			// that the server is what we expect
			else
			{
				this.targetHost_ = targetHost;
			}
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
			bool peerStatus = false;
			// peerContext is the object[] built in SecureStream.OnCertificateValidate, and index 3
			// holds the policy errors. Any other shape makes the cast throw.
			SslPolicyErrors sslPolicyErrors = (System.Net.Security.SslPolicyErrors)((object[])peerContext)[3];
			if (!validateServerCertificateName_ || sslPolicyErrors == System.Net.Security.SslPolicyErrors.None)
			{
				peerStatus = true;
			}
			else
			{
				if ((sslPolicyErrors & (System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch | System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors)) == 0)
				{
					peerStatus = true;
				}
			}
			return peerStatus;
		}

		#endregion
	}
}
