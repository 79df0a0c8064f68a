/*
 * Fetches an application's configuration text from a remote service. Each call opens a VMPClient
 * to the stored address and port, sends an XML read request, and decodes the reply as UTF-8. Any
 * kind of failure reaches the caller only as a null return.
 */
using System;
using Galsabex.Payments.Core.Logging;
using Galsabex.Payments.VTS.R100.ClientConfiguration;

namespace Galsabex.Payments.VTS.R100.ClientConfiguration
{
	
	public class ClientConfigurationReader : IClientConfiguration
	{
		private static readonly SimpleLogger logger_ = new SimpleLogger("ClientConfiguration");
		private string  address_;
		private int port_;
		
		public ClientConfigurationReader(string address, int port)
		{
			this.address_ = address;
			this.port_ = port;
		}
		public string ReadApplicationConfig(string client, string application)
		{
			string config = null;
			Galsabex.Payments.Core.ByteArray configBytes;
			try
			{
                // The using block disposes the connection after every call, so nothing is shared
                // between requests.
                using (Galsabex.Payments.Core.Messaging.VMP.VMPClient vmpClient = new Galsabex.Payments.Core.Messaging.VMP.VMPClient(this.address_, this.port_))
                {
                    Galsabex.Payments.Core.ByteArray requestMessage = this.MakeReadApplicationRequest(client, application);

                    // This waits at most five seconds for a reply. A null reply is logged as an
                    // error, while exceptions are logged only at debug level.
                    configBytes = vmpClient.SendRequest(0, requestMessage, System.TimeSpan.FromSeconds(5.0));
                    if (configBytes != null)
                    {
                        config = System.Text.Encoding.UTF8.GetString(configBytes.Bytes, 0, configBytes.Bytes.Length);
                    }
                    else
                    {
                        logger_.LogError("Failed to read application configuration, client='{0}' application='{1}'", client, application);
                    }
                }
			}
			catch(System.Exception exp)
			{
				logger_.LogDebug("ReadApplicationConfig exception - '{0}'", exp.Message);
			}
			return (config);
		}
		
		private Galsabex.Payments.Core.ByteArray MakeReadApplicationRequest(string client, string application)
		{
			// Escape replaces XML special characters in the attribute values, so a client of a&b
			// is sent as a&amp;b.
			string fullReq = string.Format("<configrequest><operation name=\"readconfig\" client=\"{0}\" application=\"{1}\" /></configrequest>", System.Security.SecurityElement.Escape(client), System.Security.SecurityElement.Escape(application));
			
			Galsabex.Payments.Core.ByteArray request = new Galsabex.Payments.Core.ByteArray();
			// ASCII encoding turns any non-ASCII character into '?', even though replies are read
			// as UTF-8.
			request.Append(System.Text.Encoding.ASCII.GetBytes(fullReq));
			
			return (request);
		}
	}
}
