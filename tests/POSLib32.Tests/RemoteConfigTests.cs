/*
 * Runs ServerAgent against a ConfigService that serves files from a temp folder laid out as
 * client/poslib-config.xml, with Default as the fallback client. The constructor writes till1's
 * configuration with a FilePrinter and starts the service; Dispose finalises the agent, stops the
 * service and deletes the folder. The tests reach the service through a remote-config file or
 * through host, port and client arguments. They check the errors for a bad port or a stopped
 * service, and send a VMP request over TLS with a self-signed certificate made by openssl.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Galsabex.Payments.Core;
using Galsabex.Payments.Core.Messaging.VMP;
using Galsabex.Payments.Core.Net.TCP;
using Galsabex.Payments.Core.Streams;
using Galsabex.Payments.Stubs.TerminalServer;
using Galsabex.Payments.VTS.R100.Client.POSLib32;
using Galsabex.Payments.VTS.R100.Client.POSLibCommon;
using Xunit;

namespace Galsabex.Payments.Tests
{
    /// <summary>
    /// Configuration read from the terminal server's configuration service over VMP.
    /// </summary>
    public class RemoteConfigTests : IDisposable
    {
        readonly string folder_ = Path.Combine(Path.GetTempPath(), "poslib-" + Guid.NewGuid().ToString("N"));
        readonly ConfigService service_;

        public RemoteConfigTests()
        {
            Directory.CreateDirectory(Path.Combine(folder_, "till1"));
            File.WriteAllText(Path.Combine(folder_, "till1", "poslib-config.xml"),
                "<poslib-config><vts><host>127.0.0.1</host><port>21000</port></vts>"
                + "<default-printer type='FilePrinter'><printtofile>" + Path.Combine(folder_, "r.txt") + "</printtofile></default-printer></poslib-config>");
            service_ = new ConfigService(folder_);
            // Port 0 lets the service choose a free port, which the tests read back from
            // service_.Port.
            service_.Start(0);
        }

        public void Dispose()
        {
            // An ApplicationException from Finalise is ignored, since the agent may already be
            // finalised or never have started.
            try { ServerAgent.Finalise(); } catch (ApplicationException) { }
            service_.Dispose();
            Directory.Delete(folder_, true);
        }

        void WriteDefault()
        {
            // The fallback uses a null printer, so a client served from Default is easy to tell
            // from till1 with its FilePrinter.
            Directory.CreateDirectory(Path.Combine(folder_, "Default"));
            File.WriteAllText(Path.Combine(folder_, "Default", "poslib-config.xml"),
                "<poslib-config><vts><host>127.0.0.1</host><port>21000</port></vts><default-printer type='null'/></poslib-config>");
        }

        [Fact]
        public void NamedClientThenDefaultThenNeither()
        {
            string file = Path.Combine(folder_, "remote.xml");
            // The remote-config file names the service and the client; the FilePrinter on the
            // result shows the configuration came from till1's file.
            File.WriteAllText(file, "<configuration><remote-config><host>127.0.0.1</host><port>" + service_.Port + "</port><client>till1</client></remote-config></configuration>");
            ServerAgent.Initialise(file);
            Assert.IsType<FilePrinter>(ServerAgent.DefaultPrinter);
            ServerAgent.Finalise();

            // till2 has no folder, so the service falls back to Default; with no Default folder
            // yet, the error names Default rather than till2.
            ApplicationException neither = Assert.Throws<ApplicationException>(() => ServerAgent.Initialise("127.0.0.1", service_.Port, "till2"));
            Assert.Equal("Unable to retrieve configuration for 'Default' POS Lib client. No configuration for client 'Default' and application 'poslib-config'", neither.Message);

            WriteDefault();
            // Once Default exists, the same call succeeds and takes its null printer.
            ServerAgent.Initialise("127.0.0.1", service_.Port, "till2");
            Assert.IsType<NullPrinter>(ServerAgent.DefaultPrinter);
        }

        [Fact]
        public void RemoteConfigFileWithABadPortOrNoServer()
        {
            string file = Path.Combine(folder_, "remote.xml");
            File.WriteAllText(file, "<configuration><remote-config><host>127.0.0.1</host><port>abc</port></remote-config></configuration>");
            // The port text must parse as a number, and the message quotes the text that did not.
            Assert.Equal("Invalid remote config port (abc)", Assert.Throws<ApplicationException>(() => ServerAgent.Initialise(file)).Message);

            int closedPort = service_.Port;
            // With the service stopped, the failed fetch shows up as an invalid configuration
            // rather than a connection error.
            service_.Dispose();
            Assert.Equal("Invalid configuration received from the Terminal Server.",
                Assert.Throws<ApplicationException>(() => ServerAgent.Initialise("127.0.0.1", closedPort, "till1")).Message);
        }

        [Fact]
        public void VmpRequestOverSsl()
        {
            // A null response from SslRequest marks a refused connection.
            X509Certificate2 certificate = MakeCertificate();
            // Refused while the self-signed certificate is not trusted.
            Assert.Null(SslRequest(certificate, SslProtocols.Tls12, false));
            // Mono's TLS trusts the hashed PEM files in its user store.
            string trust = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "new-certs", "Trust");
            Directory.CreateDirectory(trust);
            // openssl prints the certificate's subject hash, and the copy is named from it with a
            // ".0" suffix so the store can find it.
            string trusted = Path.Combine(trust, OpenSsl("x509 -hash -noout -in \"" + Path.Combine(folder_, "cert.pem") + "\"").Trim() + ".0");
            File.Copy(Path.Combine(folder_, "cert.pem"), trusted, true);
            try
            {
                // With trust in place the request succeeds, a second request through the same
                // client must succeed too, and the response is till1's configuration file.
                ByteArray response = SslRequest(certificate, SslProtocols.Tls12, true);
                Assert.StartsWith("<poslib-config><vts>", Encoding.UTF8.GetString(response.Bytes, 0, response.Count));
                // A server that offers only TLS 1.0 is refused.
                Assert.Null(SslRequest(certificate, SslProtocols.Tls, false));
            }
            finally
            {
                // Removing the trust file makes the certificate untrusted again for later tests.
                File.Delete(trusted);
            }
        }

        /// <summary>
        /// Sets up a one-off TLS endpoint: each accepted socket goes into a StreamStack with an
        /// SslServerStream pushed on top, and that stack is handed to the ConfigService; protocols
        /// limits what the server offers.
        /// </summary>
        ByteArray SslRequest(X509Certificate2 certificate, SslProtocols protocols, bool twice)
        {
            using (TcpSocketListener listener = new TcpSocketListener())
            {
                listener.StartListening(delegate(TcpSocket socket)
                {
                    using (StreamStack stream = new StreamStack(socket))
                    {
                        stream.PushModifier(new SslServerStream(certificate, false, protocols, null));
                        service_.Serve(stream);
                    }
                }, IPAddress.Loopback, 0);

                // The client checks the server name against "localhost", the CN the certificate is
                // made with, and connects to the port the listener actually bound, read from
                // Address.
                using (VMPClient client = new VMPClient("127.0.0.1", listener.Address.Port, true, SecureProtocol.SSL, new SslServerNameAuthenticator("localhost")))
                {
                    // Asks for the poslib-config file of client till1.
                    ByteArray request = new ByteArray(Encoding.ASCII.GetBytes("<configrequest><operation name=\"readconfig\" client=\"till1\" application=\"poslib-config\" /></configrequest>"));
                    ByteArray response = client.SendRequest(0, request, TimeSpan.FromSeconds(10));
                    if (twice)
                        Assert.NotNull(client.SendRequest(0, request, TimeSpan.FromSeconds(10)));
                    return response;
                }
            }
        }

        X509Certificate2 MakeCertificate()
        {
            string key = Path.Combine(folder_, "key.pem"), cert = Path.Combine(folder_, "cert.pem"), pfx = Path.Combine(folder_, "cert.pfx");
            // A self-signed RSA 2048 certificate for CN=localhost, valid one day, with an
            // unencrypted key.
            OpenSsl("req -x509 -newkey rsa:2048 -nodes -days 1 -subj /CN=localhost -keyout \"" + key + "\" -out \"" + cert + "\"");
            // Bundles key and certificate into a PKCS#12 file with password "test" and SHA1/3DES
            // protection, which X509Certificate2 then loads with its private key.
            OpenSsl("pkcs12 -export -in \"" + cert + "\" -inkey \"" + key + "\" -out \"" + pfx + "\" -passout pass:test -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1");
            return new X509Certificate2(pfx, "test");
        }

        static string OpenSsl(string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo("openssl", arguments);
            info.UseShellExecute = false;
            info.RedirectStandardError = true;
            info.RedirectStandardOutput = true;
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                // A non-zero exit fails the test with openssl's error output as the message.
                Assert.True(process.ExitCode == 0, error);
                return output;
            }
        }
    }
}
