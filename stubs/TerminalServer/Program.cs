// Stand-in for the VTS terminal server, which commands the tills and cannot be had here.
// It speaks VTSLink (a 16-byte PIPA header, then the XML body) through the library's own
// VTSLink classes, on 127.0.0.1, one connection per till:
//   start-session  answered OK for a non-empty terminal name, FAILED for an empty one;
//   ping           answered at once;
//   execute-function runs the script named by the 'function' argument from the scripts
//                  folder, sending each step to the till and waiting for its answer, then
//                  answers with each step's result code and fields plus the arguments given;
//   end-session    answered, then the connection is closed.
// Beside it, on its own port, the configuration service (ConfigService.cs) answers VMP
// readconfig requests from a folder of configuration documents.
// Usage: TerminalServer.exe [--port 21000] [--scripts DIR] [--config-port 21011] [--configs DIR]
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml;
using Galsabex.Payments.Core;
using Galsabex.Payments.VTS.R100.VTSLinkRenderer11;

namespace Galsabex.Payments.Stubs.TerminalServer
{
    public class Program
    {
        public static void Main(string[] args)
        {
            int port = 21000;
            int configPort = 21011;
            string scripts = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "scripts");
            string configs = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "configs");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--scripts") scripts = args[i + 1];
                else if (args[i] == "--config-port") configPort = int.Parse(args[i + 1]);
                else if (args[i] == "--configs") configs = args[i + 1];
            }
            TerminalServer server = new TerminalServer(scripts);
            server.Start(port);
            Console.WriteLine("Terminal server stand-in listening on 127.0.0.1:{0}, scripts in {1}", server.Port, scripts);
            ConfigService configService = new ConfigService(configs);
            configService.Start(configPort);
            Console.WriteLine("Configuration service listening on 127.0.0.1:{0}, configurations in {1}", configService.Port, configs);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    /// <summary>
    /// Accepts tills on 127.0.0.1 and serves each on its own thread.
    /// </summary>
    public class TerminalServer : IDisposable
    {
        readonly string scripts_;
        TcpListener listener_;

        public TerminalServer(string scriptsFolder)
        {
            scripts_ = scriptsFolder;
        }

        public int Port
        {
            get { return ((IPEndPoint)listener_.LocalEndpoint).Port; }
        }

        /// <summary>
        /// Starts listening; port 0 takes a free port.
        /// </summary>
        public void Start(int port)
        {
            listener_ = new TcpListener(IPAddress.Loopback, port);
            listener_.Start();
            Thread accept = new Thread(AcceptLoop);
            accept.IsBackground = true;
            accept.Start();
        }

        void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    TillConnection till = new TillConnection(listener_.AcceptTcpClient(), scripts_);
                    Thread thread = new Thread(till.Serve);
                    thread.IsBackground = true;
                    thread.Start();
                }
            }
            catch (SocketException)
            {
                // The listener was stopped.
            }
            catch (ObjectDisposedException)
            {
            }
        }

        public void Dispose()
        {
            listener_.Stop();
        }
    }

    /// <summary>
    /// One till's connection: a reader that answers the till's own requests and queues its
    /// answers, and a script runner for each execute-function.
    /// </summary>
    class TillConnection
    {
        static readonly TimeSpan AnswerTimeout = TimeSpan.FromMinutes(5);

        readonly TcpClient client_;
        readonly NetworkStream stream_;
        readonly string scripts_;
        readonly BlockingCollection<VTSLinkResponse> answers_ = new BlockingCollection<VTSLinkResponse>();
        readonly object writeLock_ = new object();

        public TillConnection(TcpClient client, string scripts)
        {
            client_ = client;
            stream_ = client.GetStream();
            scripts_ = scripts;
        }

        public void Serve()
        {
            try
            {
                VTSLinkMessage message;
                while ((message = Read()) != null)
                {
                    if (message is VTSLinkResponse)
                    {
                        answers_.Add((VTSLinkResponse)message);
                    }
                    else if (message is VTSLinkPingRequest)
                    {
                        Send(new VTSLinkPingResponse(message.RequestID));
                    }
                    else if (message is VTSLinkStartSessionRequest)
                    {
                        VTSLinkStartSessionRequest start = (VTSLinkStartSessionRequest)message;
                        bool ok = !string.IsNullOrEmpty(start.TerminalName);
                        Console.WriteLine("start-session terminal='{0}' label='{1}': {2}", start.TerminalName, start.POSLabel, ok ? "OK" : "FAILED");
                        Send(new VTSLinkStartSessionResponse(start.RequestID, ok ? ResultCode.OK : ResultCode.FAILED));
                    }
                    else if (message is VTSLinkExecuteFunctionRequest)
                    {
                        VTSLinkExecuteFunctionRequest request = (VTSLinkExecuteFunctionRequest)message;
                        Thread runner = new Thread(delegate() { RunFunction(request); });
                        runner.IsBackground = true;
                        runner.Start();
                    }
                    else if (message is VTSLinkEndSessionRequest)
                    {
                        Console.WriteLine("end-session");
                        Send(new VTSLinkEndSessionResponse(message.RequestID));
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Connection closed: {0}", e.Message);
            }
            finally
            {
                answers_.CompleteAdding();
                client_.Close();
            }
        }

        VTSLinkMessage Read()
        {
            ByteArray header = ReadExactly(VTSLinkHeader.HeaderSize);
            if (header == null)
                return null;
            ByteArray body = ReadExactly(VTSLinkHeader.MessageLength(header));
            return body == null ? null : VTSLinkMessage.FromBytes(body);
        }

        ByteArray ReadExactly(int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream_.Read(buffer, read, count - read);
                if (n <= 0)
                    return null;
                read += n;
            }
            return new ByteArray(buffer);
        }

        void Send(VTSLinkMessage message)
        {
            ByteArray bytes = message.ToBytes();
            lock (writeLock_)
            {
                stream_.Write(bytes.Bytes, 0, bytes.Count);
            }
        }

        /// <summary>
        /// Runs the function's script and answers with what came back from the till.
        /// </summary>
        void RunFunction(VTSLinkExecuteFunctionRequest request)
        {
            NameValueCollection arguments = request.Arguments;
            NameValueCollection results = new NameValueCollection();
            string function = arguments["function"];
            Console.WriteLine("execute-function '{0}'", function);
            try
            {
                string path = function == null ? null : Path.Combine(scripts_, function + ".xml");
                if (path == null || function.IndexOfAny(new char[] { '/', '\\', '.' }) >= 0 || !File.Exists(path))
                {
                    results.Add("error", string.Format("Unknown function '{0}'", function));
                }
                else
                {
                    RunScript(File.ReadAllText(path), arguments, results);
                }
            }
            catch (Exception e)
            {
                results.Add("error", e.Message);
            }
            foreach (string name in arguments.Keys)
            {
                results.Add(name, arguments[name]);
            }
            try
            {
                Send(new VTSLinkExecuteFunctionResponse(request.RequestID, results));
            }
            catch (Exception e)
            {
                Console.WriteLine("Connection closed: {0}", e.Message);
            }
        }

        void RunScript(string script, NameValueCollection arguments, NameValueCollection results)
        {
            foreach (string name in arguments.Keys)
            {
                script = script.Replace("{" + name + "}", VTSLinkMessage.NormaliseXML(arguments[name]));
            }
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.LoadXml(script);
            XmlNodeList steps = document.DocumentElement.SelectNodes("step");

            for (int i = 0; i < steps.Count; i++)
            {
                Send(StepRequest(steps[i], i));
                int pending = 1;
                // A cancel-dialog step follows the dialog before it after its delay, without
                // waiting for the dialog's answer.
                VTSLinkRequest next = i + 1 < steps.Count ? StepRequest(steps[i + 1], i + 1) : null;
                if (next is VTSLinkCancelDialogRequest)
                {
                    XmlAttribute delay = ((XmlElement)steps[i + 1]).GetAttributeNode("delay");
                    Thread.Sleep(TimeSpan.FromSeconds(delay == null ? 0 : double.Parse(delay.Value)));
                    i++;
                    Send(next);
                    pending = 2;
                }
                for (; pending > 0; pending--)
                {
                    VTSLinkResponse answer;
                    if (!answers_.TryTake(out answer, AnswerTimeout))
                        throw new TimeoutException("The till did not answer step " + (i + 1));
                    Record(answer, answer.RequestID, results);
                }
            }
        }

        /// <summary>
        /// Reads the step's request; the request ID is the step's name, or step1, step2 and so on.
        /// </summary>
        static VTSLinkRequest StepRequest(XmlNode step, int index)
        {
            VTSLinkRequest request = (VTSLinkRequest)VTSLinkMessage.CreateMessage(step["pipa-request"].OuterXml);
            XmlAttribute name = ((XmlElement)step).GetAttributeNode("name");
            request.RequestID = name == null ? "step" + (index + 1) : name.Value;
            return request;
        }

        static void Record(VTSLinkResponse answer, string step, NameValueCollection results)
        {
            if (answer is VTSLinkDialogResponse)
            {
                VTSLinkDialogResponse dialog = (VTSLinkDialogResponse)answer;
                results.Add(step + ".result", dialog.Result.ResultCode);
                for (int f = 0; f < dialog.Result.ResultData.Count; f++)
                {
                    results.Add(step + ".field" + (f + 1), (string)dialog.Result.ResultData[f]);
                }
            }
            else if (answer is VTSLinkPrintReceiptResponse)
            {
                results.Add(step + ".result", ((VTSLinkPrintReceiptResponse)answer).PrintResult.ToString());
            }
            else if (answer is VTSLinkCancelDialogResponse)
            {
                results.Add(step + ".result", ((VTSLinkCancelDialogResponse)answer).CancelResult.ToString());
            }
            Console.WriteLine("  {0}: {1}", step, results[step + ".result"]);
        }
    }
}
