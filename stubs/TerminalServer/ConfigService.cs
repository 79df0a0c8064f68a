// Stand-in for the terminal server's configuration service: answers VMP readconfig requests,
// as ClientConfigurationReader sends them, from a folder of configuration documents laid out as
// FOLDER/<client>/<application>.xml. A client or application with no document is answered with
// <application><configserver error="..."/></application>.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using Galsabex.Payments.Core;
using Galsabex.Payments.Core.Messaging.VMP;
using Galsabex.Payments.Core.Net.TCP;
using Galsabex.Payments.Core.Streams;

namespace Galsabex.Payments.Stubs.TerminalServer
{
    public class ConfigService : IDisposable
    {
        static readonly TimeSpan IdleTimeout = TimeSpan.FromMinutes(5);

        readonly string folder_;
        TcpSocketListener listener_;

        public ConfigService(string folder)
        {
            folder_ = folder;
        }

        public int Port
        {
            get { return listener_.Address.Port; }
        }

        /// <summary>
        /// Listens on 127.0.0.1; port 0 takes a free port.
        /// </summary>
        public void Start(int port)
        {
            listener_ = new TcpSocketListener();
            listener_.StartListening(delegate(TcpSocket socket)
            {
                using (StreamStack stream = new StreamStack(socket))
                    Serve(stream);
            }, IPAddress.Loopback, port);
        }

        public void Dispose()
        {
            listener_.Dispose();
        }

        /// <summary>
        /// Answers VMP requests on the stream until the client closes it: an acknowledgement first
        /// when the request asks for one, then a response with the same message ID and the nodes
        /// swapped.
        /// </summary>
        public void Serve(IStream stream)
        {
            while (true)
            {
                ByteArray headerBytes = stream.Read(VMPHeader.Size, IdleTimeout);
                if (headerBytes.Count < VMPHeader.Size)
                    return;
                VMPHeader request = VMPHeader.ReadFromBuffer(headerBytes);
                ByteArray payload = request.PayloadSize > 0 ? stream.Read(request.PayloadSize, IdleTimeout) : new ByteArray();
                if (payload.Count < request.PayloadSize)
                    return;

                if (request.Type == VMPMessageType.AcknowledgedRequest)
                {
                    VMPHeader ack = VMPHeader.ReadFromBuffer(headerBytes);
                    ack.Type = VMPMessageType.Acknowledgement;
                    ack.PayloadSize = 0;
                    stream.Write(ack.WriteToBuffer(), IdleTimeout);
                }
                if (request.Type != VMPMessageType.Request && request.Type != VMPMessageType.AcknowledgedRequest)
                    continue;

                ByteArray answer = new ByteArray(Encoding.UTF8.GetBytes(Answer(Encoding.UTF8.GetString(payload.Bytes, 0, payload.Count))));
                VMPHeader response = new VMPHeader();
                response.Type = VMPMessageType.Response;
                response.MessageID = request.MessageID;
                response.SourceNode = request.DestNode;
                response.DestNode = request.SourceNode;
                response.FormatCode = request.FormatCode;
                response.TestRoute = request.TestRoute;
                response.PayloadSize = answer.Count;
                ByteArray message = response.WriteToBuffer();
                message.Append(answer);
                stream.Write(message, IdleTimeout);
            }
        }

        /// <summary>
        /// The answer to one configrequest.
        /// </summary>
        public string Answer(string requestXml)
        {
            string application = "config";
            try
            {
                XmlDocument request = new XmlDocument();
                request.XmlResolver = null;
                request.LoadXml(requestXml);
                XmlElement operation = (XmlElement)request.DocumentElement.SelectSingleNode("operation");
                if (operation == null || operation.GetAttribute("name") != "readconfig")
                    return Error(application, "Unsupported configuration request");
                string client = operation.GetAttribute("client");
                application = operation.GetAttribute("application");
                if (!IsName(client) || !IsName(application))
                    return Error(IsName(application) ? application : "config", "Invalid client or application name");
                string path = Path.Combine(Path.Combine(folder_, client), application + ".xml");
                Console.WriteLine("readconfig client='{0}' application='{1}': {2}", client, application, File.Exists(path) ? "found" : "none");
                if (!File.Exists(path))
                    return Error(application, string.Format("No configuration for client '{0}' and application '{1}'", client, application));
                XmlDocument config = new XmlDocument();
                config.XmlResolver = null;
                config.Load(path);
                return config.DocumentElement.OuterXml;
            }
            catch (XmlException e)
            {
                return Error(application, e.Message);
            }
        }

        static bool IsName(string name)
        {
            return name.Length > 0 && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && name.Trim('.').Length > 0;
        }

        static string Error(string application, string error)
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement(application);
            XmlElement server = document.CreateElement("configserver");
            server.SetAttribute("error", error);
            root.AppendChild(server);
            document.AppendChild(root);
            return document.OuterXml;
        }
    }
}
