using System;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using Galsabex.Payments.Core.DeviceIndependent;
using Galsabex.Payments.Core.Net.TCP;
using Galsabex.Payments.Core.Streams;
using NativeLogging = Galsabex.Payments.Core.Logging;

namespace Galsabex.Payments.Core.Messaging.VMP
{
    /// <summary>
    /// Summary description for VMPClient.
    /// </summary>
    /// <remarks>
    /// Every request path locks on the client itself, so requests never overlap and each reads
    /// only its own reply from the shared stream.
    /// </remarks>
    public class VMPClient : IDisposable
    {
        bool isWinCE_;
        bool enableAcks_ = false;

        /// <summary>
        /// Guards only the timeout properties. Request paths hold the lock on this instead.
        /// </summary>
        object lock_ = new object();
        /// <summary>
        /// Incremented after every attempt that reached a connection, whether or not the send
        /// succeeded. A late reply to a failed attempt therefore cannot match the next request.
        /// </summary>
        ulong nextMessageID_ = 0;

        string host_;
        int port_;
        /// <summary>
        /// The timeout when writing to the server or when waiting for an ack.
        /// </summary>
        TimeSpan writeTimeout_ = TimeSpan.FromSeconds(5);
        TimeSpan ackTimeout_ = TimeSpan.FromSeconds(5);

        TcpSocket socket_;
        SecureProtocol secureProtocol_ = SecureProtocol.None;
        ISecureProtocolAuthenticator serverAuthenticator_;
        bool sslPerformCRLChecking_;

        uint sourceNode_ = 0;

        StreamStack stream_;
        static NativeLogging.SimpleLogger log_ = new NativeLogging.SimpleLogger("VMPClient");

        /// <summary>
        /// The time to disconnect from the remote server. This value is 
        /// used when the connection is supposed to remain connected to the 
        /// remote server until a certain time, which is evaluated in 
        /// EnsureConnected(). 
        /// </summary>
        DateTime disconnectTime_ = DateTime.MinValue;

        /// <summary>
        /// Instantiate a new VMPClient and prepare to connect to the given host.
        /// </summary>
        /// <param name="host"></param>
        /// <param name="port"></param>
        public VMPClient(string host, int port)
            : this(host, port, false, SecureProtocol.None, null)
        {
        }

        /// <summary>
        /// Instantiate a new VMPClient and prepare to connect to the given host.
        /// </summary>
        /// <param name="host"></param>
        /// <param name="port"></param>
        public VMPClient(string host, int port, bool enableAcks)
            : this(host, port, enableAcks, SecureProtocol.None, null)
        {
        }

        /// <summary>
        /// Instantiate a new VMPClient and prepare to connect to the given host.
        /// </summary>
        /// <param name="host"></param>
        /// <param name="port"></param>
        public VMPClient(string host, int port, bool enableAcks, SecureProtocol secureProtocol, ISecureProtocolAuthenticator serverAuthenticator) 
            : this(host, port, enableAcks, secureProtocol, serverAuthenticator, false)
        {
        }

        /// <summary>
        /// Instantiate a new VMPClient and prepare to connect to the given host.
        /// </summary>
        /// <param name="host"></param>
        /// <param name="port"></param>
        public VMPClient(string host, int port, bool enableAcks, SecureProtocol secureProtocol, ISecureProtocolAuthenticator serverAuthenticator, bool sslPerformCRLChecking)
        {
            if (host == null)
            {
                throw new ArgumentNullException("host");
            }

            TestPort(port);

            host_ = host;
            port_ = port;

            enableAcks_ = enableAcks;
            // Determines whether the socket receive timeout is set in EnsureConnected.
            isWinCE_ = System.Environment.OSVersion.Platform == PlatformID.WinCE;

            secureProtocol_ = secureProtocol;
            serverAuthenticator_ = serverAuthenticator;
            sslPerformCRLChecking_ = sslPerformCRLChecking;

            log_.LogDebug("Preparing ({0}, {1}) connection to '{2}:{3}'", enableAcks_, secureProtocol_, host_, port_);
        }

        /// <summary>
        /// Connect to the remote host immediately - otherwise connection is (attempted) lazily
        /// when a request is made.
        /// </summary>
        /// <returns></returns>
        public bool Connect()
        {
            return EnsureConnected();
        }

        /// <summary>
        /// test if the 'port' is valid port number.
        /// </summary>
        static void TestPort(int port)
        {
            // Valid range is 1 to IPEndPoint.MaxPort (65535) inclusive.
            if ((port <= 0) || (port > IPEndPoint.MaxPort))
            {
                throw new ArgumentOutOfRangeException("port");
            }
        }

        /// <summary>
        /// The timeout to use when waiting for a response to a request.
        /// This can be overridden by the 'timeout' parameter in SendRequest.
        /// Note that if message acks have been enabled, the AckTimeout defines 
        /// how long to wait after receiving an ack before timing out, not how long
        /// to wait for an ack.
        /// </summary>
        public TimeSpan AckTimeout
        {
            // While an ack is still pending and the request timeout exceeds this value, each
            // header read waits only this long. If no ack arrives in that time, the request ends
            // with ResponseTimeout.
            get { lock (lock_) { return ackTimeout_; } }
            set { lock (lock_) { ackTimeout_ = value; log_.LogDebug("AckTimeout has been set to {0}", ackTimeout_); } }
        }

        /// <summary>
        /// The timeout to use when sending data to the remote server. 
        /// Setting this value to TimeSpan.Zero will cause timeouts
        /// to be ignored. By default, the timeout is set to five seconds.
        /// </summary>
        public TimeSpan WriteTimeout
        {
            get { lock (lock_) { return writeTimeout_; } }
            set
            {
                // Zero is accepted; only negative values are rejected.
                if (value.TotalMilliseconds < 0)
                {
                    throw new ArgumentOutOfRangeException("value", "Timeout cannot be less than zero");
                }
                lock (lock_)
                {
                    writeTimeout_ = value;
                    log_.LogDebug("WriteTimeout has been set to {0}", writeTimeout_);
                }
            }
        }

        public uint SourceNode
        {
            // Written into every request header. A response is accepted only if its DestNode
            // equals this value.
            get { return (sourceNode_); }
            set { sourceNode_ = value; }
        }

        /// <summary>
        /// Sends a bare header with no payload and never reads a reply. True only means the whole
        /// header was written. The type is always Request, whatever enableAcks_ says.
        /// </summary>
        public bool TestRoute(uint format)
        {
            bool routed = false;
            lock (this)
            {
                if (EnsureConnected())
                {
                    try
                    {
                        VMPHeader header = new VMPHeader();
                        header.SourceNode = sourceNode_;
                        header.MessageID = nextMessageID_;
                        header.FormatCode = format;
                        header.Type = VMPMessageType.Request;
                        header.PayloadSize = 0;
                        header.TestRoute = true;
                        ByteArray headerData = header.WriteToBuffer();
                        try
                        {
                            int bytesWritten = stream_.Write(headerData, writeTimeout_);
                            // A short write is treated as failure. The catch below drops the
                            // connection so the next call reconnects.
                            if (bytesWritten != headerData.Count)
                            {
                                throw new System.IO.IOException("incomplete write");
                            }
                            routed = true;
                        }
                        catch (Exception ex)
                        {
                            log_.LogError("Unable to send test route request - {0}", ex.Message);
                            Disconnect();
                        }
                    }
                    finally
                    {
                        nextMessageID_++;
                    }
                }
                else
                {
                    log_.LogError("Unable to send test route request - connection not available");
                }
            }
            return (routed);
        }

        /// <summary>
        /// Test if the route to an application with the given message format id is live. The call will block 
        /// until either a TestRoute response message is received from the target of the format or the timeout expires. 
        /// </summary>
        /// <param name="format">Format of the request.</param>
        /// <param name="request">Data for the request.</param>
        /// <param name="timeout">Timeout for the request.</param>
        /// <returns>true if a TestRoute response was received, false otherwise.</returns>
        public bool TestRoute(uint format, ByteArray request, TimeSpan timeout)
        {
            // Returns true only when a matching response carries exactly one byte with value 255.
            bool routeIsLive = false;
            ByteArray response_data = null;

            lock (this)
            {
                if (EnsureConnected())
                {
                    try
                    {
                        VMPHeader req_header = new VMPHeader();
                        req_header.SourceNode = sourceNode_;
                        req_header.MessageID = nextMessageID_;
                        req_header.FormatCode = format;
                        if (enableAcks_)
                        {
                            req_header.Type = VMPMessageType.AcknowledgedRequest;
                        }
                        else
                        {
                            req_header.Type = VMPMessageType.Request;
                        }
                        req_header.PayloadSize = 0;
                        req_header.TestRoute = true;
                        ByteArray req_data = new ByteArray();
                        if (request != null)
                        {
                            req_data.Append(request);
                        }
                        // A null request gives a zero-length payload.
                        req_header.PayloadSize = req_data.Count;
                        ByteArray hdr_data = req_header.WriteToBuffer();
                        hdr_data.Append(req_data);
                        try
                        {
                            // The deadline is fixed before the write so the write and the wait
                            // share one budget. For example, with a 10 s timeout and a 2 s write,
                            // the read gets about 8 s.
                            DateTime end_time = (DateTime.Now + timeout);
                            // The write uses the caller's timeout, not writeTimeout_.
                            int bytesWritten = stream_.Write(hdr_data, timeout);
                            if (bytesWritten != hdr_data.Count)
                            {
                                throw new System.IO.IOException("incomplete write");
                            }
                            try
                            {
                                timeout = (end_time - DateTime.Now);
                                // Clamped to zero when the write used up the whole budget.
                                if (timeout.TotalMilliseconds < 0)
                                {
                                    timeout = TimeSpan.Zero;
                                }
                                ClientResult res = ReadResponseEx(req_header, timeout);
                                if (res.Result == ClientResultType.Ok)
                                {
                                    response_data = res.Response;
                                }
                            }
                            catch (Exception ex)
                            {
                                // Read failures are only logged here. ReadResponseEx drops the
                                // connection itself when framing breaks.
                                log_.LogError("Unexpected exception in TestRoute - {0}", ex.Message);
                            }
                        }
                        catch (Exception ex)
                        {
                            log_.LogError("Unable to send test route request - {0}", ex.Message);
                            Disconnect();
                        }
                    }
                    finally
                    {
                        nextMessageID_++;
                    }
                }
                else
                {
                    log_.LogError("Unable to send test route request - connection not available");
                }
                if (response_data != null)
                {
                    // Any other payload length or value counts as a failed test.
                    if (response_data.Count == 1)
                    {
                        routeIsLive = (response_data[0] == 255);
                    }
                }
            }

            return (routeIsLive);

        }

        /// <summary>
        /// Send the request and wait up to the given timeout for the response.
        /// This is a convenient wrapper around SendRequestEx with obsolete
        /// semantics.
        /// 
        /// DEPRECATE - use SendRequestEx instead
        /// </summary>
        /// <param name="format"></param>
        /// <param name="request"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public ByteArray SendRequest(uint format, ByteArray request, TimeSpan timeout)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }
            // Destination node 0 is used.
            return SendRequest(0, format, request, timeout);
        }

        /// <summary>
        /// Send the request and wait up to the given timeout for the response.
        /// This is a convenient wrapper around SendRequestEx with obsolete
        /// semantics.
        /// 
        /// DEPRECATE - use SendRequestEx instead
        /// </summary>
        /// <param name="destination"></param>
        /// <param name="format"></param>
        /// <param name="request"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public ByteArray SendRequest(uint destination, uint format, ByteArray request, TimeSpan timeout)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }
            ClientResult result = SendRequestEx(destination, format, request, timeout);
            ByteArray response = null;
            // Every non-Ok result becomes null, so a timeout cannot be told apart from a lost
            // connection. SendRequestEx keeps that distinction.
            if (result.Result == ClientResultType.Ok)
            {
                response = result.Response;
            }
            return response;
        }

        /// <summary>
        /// Send the request and wait up to the given timeout for a response. 
        /// Returns a ClientResult indicating a success code and the response. 
        /// The responses in general are VMP data messages in which the header 
        /// is to be parsed by the owning message service connect layer. The 
        /// ClientResult code is set to ResponseTimeout if the timeout occurs 
        /// while waiting for the response.
        /// </summary>
        /// <param name="destination"></param>
        /// <param name="format"></param>
        /// <param name="request"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public ClientResult SendRequestEx(uint destination, uint format, ByteArray request, TimeSpan timeout)
        {
            // Outcomes: NoConnection if connecting fails, RequestCouldNotBeSent if the write
            // fails, ResponseTimeout if the wait throws, otherwise whatever ReadResponseEx
            // returns.
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }
            ClientResult result;
            lock (this)
            {
                if (EnsureConnected())
                {
                    try
                    {
                        VMPHeader header = new VMPHeader();
                        header.MessageID = nextMessageID_;
                        header.SourceNode = sourceNode_;
                        header.DestNode = destination;
                        header.FormatCode = format;
                        // The VMP header format allows us to set this
                        // up so that the server returns an ack.  This is not
                        // normally used.
                        if (enableAcks_)
                        {
                            header.Type = VMPMessageType.AcknowledgedRequest;
                        }
                        else
                        {
                            header.Type = VMPMessageType.Request;
                        }
                        header.PayloadSize = request.Count;
                        ByteArray data = header.WriteToBuffer();
                        data.Append(request);
                        try
                        {
                            // Same shared budget as in TestRoute. The remainder after the write is
                            // what the response wait receives.
                            DateTime end_time = DateTime.Now + timeout;
                            int bytesWritten = stream_.Write(data, timeout);
                            if (bytesWritten != data.Count)
                            {
                                throw new System.IO.IOException("incomplete write");
                            }
                            try
                            {
                                timeout = end_time - DateTime.Now;
                                if (timeout.TotalMilliseconds < 0)
                                {
                                    timeout = TimeSpan.Zero;
                                }
                                result = ReadResponseEx(header, timeout);
                            }
                            catch (Exception ex)
                            {
                                // An exception while waiting is reported as a timeout and leaves
                                // the connection open.
                                result = new ClientResult(ClientResultType.ResponseTimeout, null);
                                log_.LogError("Unexpected exception in SendRequest - {0}", ex.Message);
                            }
                        }
                        catch (Exception ex)
                        {
                            result = new ClientResult(ClientResultType.RequestCouldNotBeSent, null);
                            log_.LogError("Unable to send request - {0}", ex.Message);
                            // After a failed or partial write the stream position is unknown, so
                            // the connection is dropped to force a reconnect.
                            Disconnect();
                        }
                    }
                    finally
                    {
                        nextMessageID_++;
                    }
                }
                else
                {
                    result = new ClientResult(ClientResultType.NoConnection, null);
                    log_.LogError("Unable to send request - connection not available");
                }
            }
            return (result);
        }

        /// <summary>
        /// Disconnect from the remote server when the object is being disposed. 
        /// </summary>
        public void Dispose()
        {
            Disconnect();
        }

        /// <summary>
        /// Send an acknowledgement. The header buffer is cloned, 
        /// the msgType and payload size fields updated and the message sent.
        /// </summary>
        /// <param name="headerBuffer">The header information to base the ack on</param>
        bool SendAck(ByteArray headerBuffer)
        {
            // The received header is reused as is, so the ack echoes the incoming MessageID and
            // node fields unchanged.
            VMPHeader header = VMPHeader.ReadFromBuffer(headerBuffer);
            header.PayloadSize = 0;
            header.Type = VMPMessageType.Acknowledgement;
            ByteArray data = header.WriteToBuffer();

            log_.LogDebug("Sending ACK");

            bool success;
            try
            {
                // With a zero payload the buffer is just a header, so success means exactly one
                // header's worth of bytes was written.
                success = (stream_.Write(data, writeTimeout_) == VMPHeader.Size);
            }
            catch
            {
                success = false;
            }
            return (success);
        }

        /// <summary>
        /// Read the given size of data from the socket
        /// </summary>
        /// <param name="timeout"></param>
        /// <param name="count"></param>
        ClientResult ReadRaw(TimeSpan timeout, int count)
        {
            // Result mapping: all bytes read gives Ok; zero bytes with the peer still open gives
            // ResponseTimeout; a partial read, null, end of stream or an exception gives
            // NoConnection. Partial reads are not resumed.
            ClientResult result;
            try
            {
                //	We're gonna insist that we read the whole thing here.
                ByteArray data = stream_.Read(count, timeout);
                if (data != null && data.Count == count)
                {
                    result = new ClientResult(ClientResultType.Ok, data);
                }
                else
                {
                    if (data != null && data.Count == 0 && !socket_.EndOfStream)
                    {
                        result = new ClientResult(ClientResultType.ResponseTimeout, null);
                    }
                    else
                    {
                        log_.LogWarning("ReadRaw failed to read requested bytes({0})", count);
                        result = new ClientResult(ClientResultType.NoConnection, null);
                    }
                }
            }
            catch (Exception ex)
            {
                log_.LogWarning("Exception reading from socket - {0}", ex.Message);
                result = new ClientResult(ClientResultType.NoConnection, null);
            }
            return (result);
        }

        /// <summary>
        /// Read the next response from the stream
        /// </summary>
        /// <returns></returns>
        ClientResult ReadResponseEx(VMPHeader requestHeader, TimeSpan timeout)
        {
            // Loops over incoming frames until a matching response, a timeout or a broken
            // connection. Other frames are skipped.
            ClientResult result = null;
            // Copied once, so a concurrent AckTimeout change does not affect a wait already in
            // progress.
            TimeSpan ackTimeout = ackTimeout_;
            bool expectAck = enableAcks_;
            bool disconnect = false;
            ClientResult headerResult;
            VMPHeader header = null;
            DateTime start = DateTime.Now;
            while (result == null)
            {
                // Wait for what remains of the response timeout, or for the ack
                // timeout while an ack is still expected.
                TimeSpan waitTime = timeout - (DateTime.Now - start);
                headerResult = null;
                // Example: with a 30 s timeout and a 5 s ack timeout, each header read waits 5 s
                // until the ack arrives.
                if (expectAck && timeout > ackTimeout)
                {
                    waitTime = ackTimeout;
                }
                else if (waitTime < TimeSpan.Zero)
                {
                    // Once the budget is spent, a timeout is produced without touching the stream.
                    headerResult = new ClientResult(ClientResultType.ResponseTimeout, null);
                }

                if (headerResult == null)
                {
                    header = null;
                    headerResult = ReadRaw(waitTime, VMPHeader.Size);

                    switch (headerResult.Result)
                    {
                        case ClientResultType.Ok:
                            try
                            {
                                header = VMPHeader.ReadFromBuffer(headerResult.Response);
                            }
                            catch
                            {
                                // A header that cannot be parsed means framing is lost, so the
                                // connection is dropped.
                                disconnect = true;
                            }
                            break;

                        case ClientResultType.ResponseTimeout:
                            break;
                        default:
                            disconnect = true;
                            break;
                    }
                }

                if (disconnect)
                {
                    Disconnect();
                    result = new ClientResult(ClientResultType.NoConnection, null);
                }

                else
                {
                    //	Check if there is an error reading that - if there is, this is bad...
                    if (headerResult.Result != ClientResultType.Ok)
                    {
                        // A timeout ends the wait but keeps the connection.
                        result = headerResult;
                        log_.LogWarning("Failed to read header - {0} '{1}'", headerResult.Result, headerResult.Response);
                    }
                    else
                    {
                        // Having parsed the header, read the payload now
                        ByteArray payloadData = null;

                        if (header.PayloadSize > 0)
                        {
                            waitTime = timeout - (DateTime.Now - start);
                            // The payload read gets at least 5 s, because once its header is
                            // consumed, abandoning the payload would leave the stream misaligned.
                            // For example, with 1 s left the read still waits 5 s.
                            if (waitTime < TimeSpan.FromSeconds(5))
                            {
                                waitTime = TimeSpan.FromSeconds(5);
                            }

                            ClientResult payloadResult = ReadRaw(waitTime, header.PayloadSize);

                            if (payloadResult.Result == ClientResultType.Ok)
                            {
                                payloadData = payloadResult.Response;
                            }
                            else
                            {
                                // A missing or partial payload breaks framing, so the connection
                                // is dropped.
                                Disconnect();
                                result = new ClientResult(payloadResult.Result, null);
                            }
                        }
                        else
                        {
                            payloadData = new ByteArray();
                        }


                        if (result == null)
                        {
                            // Respond with an ack (if this message requests it)
                            if (header.Type == VMPMessageType.AcknowledgedEvent ||
                                header.Type == VMPMessageType.AcknowledgedRequest)
                            {
                                // The ack is sent before the type check, so frames ignored below
                                // are still acknowledged. A failed ack is acted on only after the
                                // next header read, and not at all if this frame completes the
                                // request.
                                if (!SendAck(headerResult.Response))
                                {
                                    disconnect = true;
                                }
                            }

                            switch (header.Type)
                            {
                                case VMPMessageType.Response:
                                case VMPMessageType.AcknowledgedResponse:
                                    if (header.MessageID == requestHeader.MessageID)
                                    {
                                        // The node fields must mirror the request: the response's
                                        // DestNode is our source and its SourceNode is our
                                        // destination.
                                        if (header.DestNode == requestHeader.SourceNode && header.SourceNode == requestHeader.DestNode)
                                        {
                                            result = new ClientResult(ClientResultType.Ok, payloadData);
                                        }
                                        else
                                        {
                                            // Test-route frames that do not match are dropped
                                            // without a warning.
                                            if (!header.TestRoute)
                                            {
                                                log_.LogWarning("Ignoring message(ID:{0}) with incorrect nodes: expected Src {1}, Dest {2} got {3},{4}", header.MessageID, requestHeader.SourceNode, requestHeader.DestNode, header.DestNode, header.SourceNode);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (!header.TestRoute)
                                        {
                                            log_.LogWarning("Ignoring unexpected message ID '{0}'", header.MessageID);
                                        }
                                    }
                                    break;
                                case VMPMessageType.Request:
                                case VMPMessageType.AcknowledgedRequest:
                                    log_.LogWarning("Ignoring unexpected message type '{0}'", header.Type);
                                    break;
                                case VMPMessageType.Event:
                                case VMPMessageType.AcknowledgedEvent:
                                    log_.LogWarning("Ignoring unexpected message type '{0}'", header.Type);
                                    break;
                                case VMPMessageType.Acknowledgement:
                                    // A matching ack clears expectAck, so later reads wait for the
                                    // full remaining response budget. Acks arriving when none is
                                    // pending are ignored silently.
                                    if (expectAck)
                                    {
                                        if (header.MessageID == requestHeader.MessageID)
                                        {
                                            expectAck = false;
                                        }
                                        else
                                        {
                                            log_.LogWarning("Ignoring unexpected ACK ID '{0}'. Expected '{1}'.", header.MessageID, requestHeader.MessageID);
                                        }
                                    }
                                    break;

                            }
                        }
                    }
                }
            }
            return (result);
        }



        /// <summary>
        /// Ensure that we are still connected to the remote host
        /// </summary>
        /// <returns>true if we are connected, false otherwise</returns>
        bool EnsureConnected()
        {
            bool connected = false;

            // MinValue means no idle disconnect time is set.
            if (disconnectTime_ != DateTime.MinValue && DateTime.Now >= disconnectTime_)
            {
                log_.LogDebug("EnsureConnected; Idle disconnect time reached (Now={0}, DisconnectTime={1}, Diff={2}).",
                    DateTime.Now, disconnectTime_, DateTime.Now - disconnectTime_);
                Disconnect(true);
            }

            if (socket_ != null)
            {
                // A socket the peer has closed is dropped here and reopened below.
                if (socket_.EndOfStream)
                {
                    Disconnect(true);
                }
            }

            if (socket_ == null)
            {
                try
                {
                    // A resolution failure is caught by the outer catch. It is logged, socket_
                    // stays null and false is returned.
                    IPEndPoint endPoint = new IPEndPoint(DeviceIndependent.Environment.GetIPV4Address(host_), port_);

                    try
                    {
                        socket_ = new TcpSocket();
                        stream_ = new StreamStack(socket_);
                        if (!isWinCE_)
                        {
                            // 1000 ms receive timeout on the raw socket. This is skipped on
                            // Windows CE.
                            socket_.Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 1000);
                        }

                        socket_.Connect(endPoint);
                        // The secure layer is pushed only after the TCP connect, and None adds
                        // nothing. A wrong authenticator type throws inside the try, so the
                        // connect fails.
                        switch (secureProtocol_)
                        {
                            case SecureProtocol.SSL:
                                stream_.PushModifier(new SslClientStream(null, System.Security.Authentication.SslProtocols.Tls12, (ISslServerAuthenticator)serverAuthenticator_, sslPerformCRLChecking_));
                                break;
                            case SecureProtocol.Negotiate:
                                stream_.PushModifier(new SecureClientStream());
                                break;
                        }

                        log_.LogDebug("Connected to '{0}'", endPoint);
                        connected = true;
                    }
                    catch (Exception ex)
                    {
                        log_.LogError("Failed to connect to '{0}' - {1}", endPoint, ex.Message);
                        // Clears both socket_ and stream_ so the next call starts a fresh
                        // connection.
                        Disconnect(true);
                    }
                }
                catch (Exception ex)
                {
                    log_.LogError("Unable to resolve host '{0}' to an address - {1}", host_, ex.Message);
                }
            }
            else
            {
                connected = true;
            }



            return (connected);
        }

        void Disconnect()
        {
            Disconnect(false);
        }

        void Disconnect(bool ignoreErrors)
        {
            // The fields are cleared before disposing, so the next EnsureConnected reconnects even
            // if Dispose throws.
            StreamStack oldstream = stream_;
            stream_ = null;
            socket_ = null;
            try
            {
                if (oldstream != null)
                {
                    oldstream.Dispose();
                }
            }
            catch (Exception ex)
            {
                if (!ignoreErrors)
                {
                    log_.LogWarning("Unable to shutdown socket - {0}", ex.Message);
                }
            }
        }
    }
}
