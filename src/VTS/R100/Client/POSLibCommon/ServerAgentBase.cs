using System;
using System.Net;
using System.Xml;
using Galsabex.Payments.Core.Logging;
using Galsabex.Payments.Core.DeviceIndependent;
using Galsabex.Payments.VTS.R100.POSTypes;

namespace Galsabex.Payments.VTS.R100.Client.POSLibCommon
{
	/// <summary>
	/// Base functionality provider for ServerAgent.
	/// </summary>
	public abstract class ServerAgentBase
	{
		#region protected functions

		/// <summary>
		/// Initialize from config information.
		/// </summary>
		/// <param name="configNode">Config to read</param>
		protected static void ReadConfig(XmlNode configNode)
		{
			// ReadXml fills address_ and port_ first; the end point is built from whatever values
			// they hold.
			ReadXml(configNode);
			serverEndPoint_=new IPEndPoint(address_, port_);
		}


		/// <summary>
		/// Initialize from auto config information.
		/// </summary>
		/// <param name="endPoint">Config to read</param>
		protected static void InitialiseFromAutoConfig(IPEndPoint endPoint)
		{
			address_=endPoint.Address;
			port_=endPoint.Port;
			serverEndPoint_=new IPEndPoint(address_, port_);
		}

		/// <summary>
		/// Gets VTS config information from XML document.
		/// </summary>
		/// <param name="rootNode">Root XML node</param>
		protected static void ReadXml(XmlNode rootNode)
		{
			// Get the 'vts' node
			XmlNode vtsNode=null;

			// A root with no child nodes returns without error and leaves the earlier settings
			// unchanged.
			if (rootNode.HasChildNodes)
			{
				// When several 'vts' nodes exist, the last one wins.
				foreach (XmlNode node in rootNode.ChildNodes)
				{
					if (node.Name=="vts")
					{
						vtsNode=node;
					}
				}
				
				// Read setting from 'vts' node
				if (vtsNode!=null)
				{
					// Reset so that a missing port node is caught by the check below; address_ is
					// not reset, so a host from an earlier call still counts.
					port_=-1;
					foreach (XmlNode node in vtsNode.ChildNodes)
					{
						if (node.Name=="host")
						{
							address_=Galsabex.Payments.Core.DeviceIndependent.Environment.GetIPV4Address(node.InnerText);
						}
						else if (node.Name=="port")
						{
							// int.Parse throws FormatException on text that is not a number,
							// before the range check runs.
							port_=int.Parse(node.InnerText);
							// Zero passes this check, since ports 0 to 65535 are all accepted.
							if (port_<0 || port_>IPEndPoint.MaxPort)
							{
								logger_.LogError("VTS configuration 'port' value is invalid");
								throw new ApplicationException("Configuration invalid");
							}
						}
						else
						{
							logger_.LogWarning("Ignoring unexpected VTS configuration node '{0}'", node.Name);
						}
					}

					// Check valid setting
					if (address_==null)
					{
						logger_.LogError("VTS configuration 'host' node is missing");
						throw new ApplicationException("Configuration invalid");
					}
					if (port_<0)
					{
						logger_.LogError("VTS configuration 'port' is missing or invalid");
						throw new ApplicationException("Configuration invalid");
					}
				}
				else
				{
					logger_.LogError("Configuration node 'vts' not found");
					throw new ApplicationException("Configuration invalid");
				}
			}
		}

		#endregion protected functions
		#region private data

		// IP end point
		protected static IPEndPoint serverEndPoint_=null;

		protected static IPrinter defaultPrinter_=new NullPrinter();

		private static SimpleLogger logger_=new SimpleLogger("ServerAgentBase");

		private static int port_;
		private static IPAddress address_;

		#endregion private data
	}
}
