/*
 * Sends logging events over TCP to a remote endpoint, tagging each one with a target file name.
 * Settings come from an XML file, an XML node or constructor arguments, and the XML path checks
 * them and throws ApplicationException on a missing or bad value. Open registers the appender with
 * EventManager and tries to connect. Each Append serializes the event, wraps it with the file name
 * and writes it, reconnecting first if the socket was dropped. A connect or write failure discards
 * the socket so the next append starts a new connection, and Close disposes it before
 * deregistering.
 */
using System;
using System.Net;

using Galsabex.Payments.Core.Logging;
using Galsabex.Payments.Core.Net.TCP;
using Galsabex.Payments.Core.DeviceIndependent;


namespace Galsabex.Payments.Core.Logging
{
	/// <summary>
	/// Summary description for SocketAppender.
	/// </summary>
	public class SocketAppender : AppenderBase
	{
		private string ipAddress_;
		/// <summary>
		/// Stays -1 until a port is given; the XML path tracks whether a port was seen through
		/// gotPort rather than this value.
		/// </summary>
		private int port_ = -1;
		private string fileName_;

        private IPEndPoint ipEndPoint_ = null;
        private TcpSocket socket_ = null;

		/// <summary>
		/// Write timeout for each send; the three-argument constructor supplies 900 seconds.
		/// </summary>
		private TimeSpan timeout_;
		public SocketAppender(string configFile)
		{
			this.LoadConfiguration(configFile);
		}
		public SocketAppender(System.Xml.XmlNode config)
		{
			this.LoadConfiguration(config);
		}
		
		public SocketAppender(string fileName, string ipAddress, int port)  : this(fileName, ipAddress, port, TimeSpan.FromSeconds(900))
		{
		}

		/// <summary>
		/// Stores the values without the presence and range checks that the XML path applies.
		/// </summary>
		public SocketAppender(string fileName, string ipAddress, int port, TimeSpan timeout)
		{
			this.fileName_ = fileName;
			this.ipAddress_ = ipAddress;
			this.port_ = port;
			this.timeout_ = timeout;
		}
        /// <summary>
        /// Loads the file and takes the first child element named socketappender; if none is found,
        /// null goes to the node overload, which throws ArgumentNullException.
        /// </summary>
        private void LoadConfiguration(string configFile) {
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            xmlDoc.Load(configFile);
            System.Xml.XmlNode rootNode = xmlDoc;
            System.Xml.XmlNode socketappenderNode = null;
            if (rootNode.Name == "socketappender") {
                socketappenderNode = rootNode;
            }
            else {
                foreach (System.Xml.XmlNode node in rootNode.ChildNodes) {
                    if (node.Name == "socketappender" && node is System.Xml.XmlElement) {
                        socketappenderNode = node;
                        break;
                    }
                }
            }

            LoadConfiguration(socketappenderNode);
        }

        private void LoadConfiguration(System.Xml.XmlNode configNode)
		{
			if (configNode == null) {
				throw new ArgumentNullException("configNode");
			}

			bool gotPort = false;
			// Child names are matched exactly and case-sensitively; a repeated element overwrites
			// the earlier value, and unknown elements are ignored.
			foreach(System.Xml.XmlNode node in configNode)
			{
				if (node.Name == "port")
				{
					// int.Parse throws FormatException or OverflowException on non-numeric or
					// out-of-range text, and that exception reaches the caller.
					this.port_ = int.Parse(node.InnerText);
					gotPort = true;
				}
				else if(node.Name == "host")
				{
					this.ipAddress_ = node.InnerText.Trim();
				}
				else if(node.Name == "filename")
				{
					this.fileName_ = node.InnerText.Trim();
				}
				else if (node.Name == "timeout")
				{
					// A timeout of zero or less is rejected; for example, 30 gives a 30-second
					// write timeout.
					int seconds = int.Parse(node.InnerText);
					if(seconds > 0)
					{
						this.timeout_ = TimeSpan.FromSeconds(seconds);
					}
					else
					{
						throw new ApplicationException("Configuration timeout value is invalid");
					}
				}
			}
			if (this.ipAddress_ == null || this.ipAddress_.Length == 0)
			{
				throw new ApplicationException("Configuration is missing a host (address)");
			}

			if (gotPort == false)
			{
				throw new ApplicationException("Configuration is missing a port");
			}

            // Valid ports run from 1 to IPEndPoint.MaxPort (65535), so 0 and -1 are both rejected.
            if (this.port_ > IPEndPoint.MaxPort || this.port_ <= 0) {
                throw new ApplicationException("Configuration port value is invalid.");
            }

			if (this.fileName_ == null || this.fileName_.Length == 0)
			{
				throw new ApplicationException("Configuration is missing a filename");
			}

            // The host is first parsed as an IP literal; if that throws, it is treated as a name
            // and resolved to an IPv4 address.
            try {
                ipEndPoint_ = new IPEndPoint(IPAddress.Parse(this.ipAddress_), this.port_);
            }
            catch {
                // Get the end point using DNS.
                ipEndPoint_ = new IPEndPoint(Galsabex.Payments.Core.DeviceIndependent.Environment.GetIPV4Address(this.ipAddress_), this.port_);
            }

        }
		/// <summary>
		/// Clears the field before disposing so that OpenSocket sees null and reconnects next time;
		/// errors from Dispose are swallowed.
		/// </summary>
		private void CloseSocket()
		{
            // If there is an existing open we will throw it away.
            TcpSocket currSock = socket_;
            socket_ = null;
            try {
                if (currSock != null) {
                    currSock.Dispose();
                }
            }
            catch {
            }
        }
        
        /// <summary>
        /// Connects only when no socket is held. Returns true only when a new connection was made,
        /// and false when one already existed or the connect failed; on failure the partly built
        /// socket is disposed.
        /// </summary>
        private bool OpenSocket() {

			bool opened = false;
            try {
                if (socket_ == null)
                {
                    socket_ = new TcpSocket();
                    socket_.Connect(this.ipAddress_, this.port_);
                    opened = true;
                }
            }
            catch {
                CloseSocket();
            }

            return opened;
		}


		public override void Open()
		{
			base.Open();

            // A failed connect here is not reported, because SendData retries the connection on
            // each append.
            OpenSocket();
		}

		public override void Close()
		{
            CloseSocket();

			base.Close();
		}

		public override void Append(Event theEvent)
		{
			AppendToLog(theEvent.ToBytes());
		}

		public override void Append(SimpleEvent theEvent)
		{
			AppendToLog(theEvent.ToBytes());
		}

		private void AppendToLog(ByteArray eventData)
		{
            // MakeRawMsg combines the configured file name with the serialized event bytes into
            // one raw message.
            SendData(EventMessage.MakeRawMsg(this.fileName_, eventData.Bytes));
		}

		private void SendData(byte[] data)
		{
			try
			{
                // Reconnects if an earlier failure cleared the socket; if the connect fails again,
                // this message is skipped.
                OpenSocket();
                if (socket_ != null) {
                    socket_.Write(new ByteArray(data, false), timeout_);
                }
			} 
			catch  
			{
                // A write failure drops the connection so the next append reconnects; the failed
                // message is not resent and no error reaches the caller.
                CloseSocket();
			}
		}
	}
}
