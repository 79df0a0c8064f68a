/*
 * Checks each logging appender end to end: a test opens an appender, logs through a Logger or
 * SimpleLogger, closes the appender, then reads the console text, the daily file or the socket
 * server's file where the event landed. The loggers are never handed an appender, so each test
 * relies on an appender it opened to pick up their events. It therefore opens before logging and
 * closes in a finally block. Files go under folder_, unique to each test instance and removed by
 * Dispose. The socket tests use a free loopback port and poll with short sleeps, because the
 * server writes what it receives on its own schedule.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Galsabex.Payments.Core.Logging;
using Xunit;

namespace Galsabex.Payments.Tests
{
    /// <summary>
    /// Logger and SimpleLogger events written by each appender, read back from where they went.
    /// </summary>
    public class LoggingTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the GUID-named folder keeps tests from
        /// sharing or reading each other's log files.
        /// </summary>
        readonly string folder_ = Path.Combine(Path.GetTempPath(), "poslib-logs-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // The folder exists only when a test created it; the check keeps Dispose from throwing
            // for tests that never wrote there, and the recursive delete removes the day files
            // with it.
            if (Directory.Exists(folder_))
                Directory.Delete(folder_, true);
        }

        [Fact]
        public void ConsoleAppenderWritesFormattedEvents()
        {
            // The original writer is restored in finally, so an exception while logging cannot
            // leave later tests writing into this StringWriter.
            TextWriter original = Console.Out;
            StringWriter output = new StringWriter();
            ConsoleAppender appender = new ConsoleAppender(new SimpleFormatter());
            // Redirecting before Open covers an appender that looks up Console.Out when it opens
            // as well as one that looks it up on each write.
            Console.SetOut(output);
            appender.Open();
            try
            {
                // The arguments must be expanded before output: "Paper low on {0}" with "printer
                // 1" has to appear as "Paper low on printer 1", next to the level name and the
                // logger name "Till".
                new SimpleLogger("Till").LogWarning("Paper low on {0}", "printer 1");
            }
            finally
            {
                appender.Close();
                Console.SetOut(original);
            }
            string line = output.ToString();
            Assert.Contains("Warning", line);
            Assert.Contains("Till", line);
            Assert.Contains("Paper low on printer 1", line);
        }

        [Fact]
        public void FileAppenderWritesTheDaysFileAndPurgesOldOnes()
        {
            // With 7 passed here, a file dated 10 days back is gone once the appender has been
            // opened and closed, while one dated 3 days back survives; "POS started" is the header
            // written at the top of the day's file.
            FileAppender appender = new FileAppender(folder_, "pos", 7, "POS started");
            // LogFilePath gives the file name for any day, so the test can plant earlier days'
            // files without knowing the naming scheme.
            string old = appender.LogFilePath(DateTime.Now.AddDays(-10));
            string recent = appender.LogFilePath(DateTime.Now.AddDays(-3));
            Directory.CreateDirectory(folder_);
            File.WriteAllText(old, "old");
            File.WriteAllText(recent, "recent");

            appender.Open();
            try
            {
                new Logger("Session").LogError("Link down");
            }
            finally
            {
                appender.Close();
            }
            string today = appender.LogFilePath(DateTime.Now);
            // The expected name is pos_yyyy-MM-dd.txt in the folder; backslashes become the local
            // separator and the path is made full, so the comparison also holds when LogFilePath
            // joins with '\'.
            Assert.Equal(Path.Combine(folder_, "pos_" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt"), Path.GetFullPath(today.Replace('\\', Path.DirectorySeparatorChar)));
            string[] lines = File.ReadAllLines(today);
            // The header must come first and the event second; lines[1] fails if the header is
            // left out or written after events.
            Assert.Contains("<<POS started>>", lines[0]);
            Assert.Contains("Link down", lines[1]);
            Assert.False(File.Exists(old));
            Assert.True(File.Exists(recent));
        }

        [Fact]
        public void SocketAppenderEventsLandInTheSocketLoggersFile()
        {
            int port = FreePort();
            // The third argument is the server's header text, looked for later as "<<log server>>"
            // in the file the server writes.
            SocketLogger server = new SocketLogger(folder_, port, "log server");
            server.Open();
            SocketAppender appender = new SocketAppender("till1", "127.0.0.1", port);
            appender.Open();
            try
            {
                // One event from each logger type; both must reach the server's file, the second
                // being the one the loop waits for.
                new SimpleLogger("Till").LogInfo("simple event {0}", 1);
                new Logger("Till").LogInfo("full event {0}", 2);
                string text = null;
                // Polls for up to about 10 seconds (100 rounds of 100 ms) until the file holds the
                // second event; the first file found is read because the server should create only
                // one.
                for (int i = 0; i < 100 && (text == null || !text.Contains("full event 2")); i++)
                {
                    Thread.Sleep(100);
                    string file = Directory.Exists(folder_) ? Directory.GetFiles(folder_).FirstOrDefault() : null;
                    if (file != null)
                        text = ReadShared(file);
                }
                Assert.NotNull(text);
                Assert.StartsWith("till1_127.0.0.1_", Path.GetFileName(Directory.GetFiles(folder_).Single()));
                Assert.Contains("<<log server>>", text);
                Assert.Contains("simple event 1", text);
                Assert.Contains("full event 2", text);
                // The decoded event keeps the sender's process and thread.
                Assert.Contains(string.Format("({0}:{1})", System.Diagnostics.Process.GetCurrentProcess().Id, Thread.CurrentThread.ManagedThreadId), text);
                DateTime tomorrow = DateTime.Now.AddDays(1);
                // Moves the server's clock a day ahead; reading it back must give a value no
                // earlier than the one set and less than a minute later.
                server.CurrentTime = tomorrow;
                Assert.InRange(server.CurrentTime, tomorrow, tomorrow.AddMinutes(1));
            }
            finally
            {
                // The appender is closed before the server, so the client side ends its connection
                // first.
                appender.Close();
                server.Close();
            }
        }

        [Fact]
        public void SocketLoggerDropsAConnectionThatClosesMidMessage()
        {
            int port = FreePort();
            SocketLogger server = new SocketLogger(folder_, port);
            server.Open();
            try
            {
                // A bare TcpClient lets the test decide exactly which bytes reach the server.
                using (TcpClient client = new TcpClient("127.0.0.1", port))
                {
                    // Active counts connections the server is handling and reaches 1 only once it
                    // has accepted this one, so the test waits up to about 5 seconds first.
                    for (int i = 0; i < 50 && server.Active == 0; i++)
                        Thread.Sleep(100);
                    Assert.Equal(1, server.Active);
                    // Only the first 3 bytes of the framed message from MakeRawMsg are sent,
                    // leaving the server waiting for the rest when the client closes at the end of
                    // the using block.
                    client.GetStream().Write(EventMessage.MakeRawMsg("till3", new byte[] { 1 }), 0, 3);
                    // The pause lets the partial bytes arrive before the connection is closed.
                    Thread.Sleep(300);
                }
                // After the close the server must give up on the half-read message and drop the
                // connection, bringing Active back to 0 within about 5 seconds.
                for (int i = 0; i < 50 && server.Active > 0; i++)
                    Thread.Sleep(100);
                Assert.Equal(0, server.Active);
            }
            finally
            {
                server.Close();
            }
        }

        [Fact]
        public void SocketAppenderConfigurationIsChecked()
        {
            // An in-memory node is enough for the constructor's checks; each case leaves out or
            // spoils one element and expects its message word for word.
            Assert.Equal("Configuration is missing a host (address)", Assert.Throws<ApplicationException>(() => new SocketAppender(Xml("<port>1</port><filename>a</filename>"))).Message);
            Assert.Equal("Configuration is missing a port", Assert.Throws<ApplicationException>(() => new SocketAppender(Xml("<host>127.0.0.1</host><filename>a</filename>"))).Message);
            Assert.Equal("Configuration timeout value is invalid", Assert.Throws<ApplicationException>(() => new SocketAppender(Xml("<host>127.0.0.1</host><port>1</port><filename>a</filename><timeout>0</timeout>"))).Message);

            Directory.CreateDirectory(folder_);
            string file = Path.Combine(folder_, "appender.xml");
            // This time the string overload is given a file path; 70000 is above the highest TCP
            // port, 65535, so it fails as an invalid port value rather than a missing one.
            File.WriteAllText(file, "<socketappender><host>127.0.0.1</host><port>70000</port><filename>a</filename></socketappender>");
            Assert.Equal("Configuration port value is invalid.", Assert.Throws<ApplicationException>(() => new SocketAppender(file)).Message);
        }

        /// <summary>
        /// Wraps the given child elements in a socketappender root and returns that root, the
        /// element the node constructor reads.
        /// </summary>
        static System.Xml.XmlNode Xml(string children)
        {
            System.Xml.XmlDocument document = new System.Xml.XmlDocument();
            document.LoadXml("<socketappender>" + children + "</socketappender>");
            return document.DocumentElement;
        }

        /// <summary>
        /// FileShare.ReadWrite allows reading while the log server still holds the file open for
        /// writing, which File.ReadAllText's read-only sharing would not.
        /// </summary>
        static string ReadShared(string file)
        {
            using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }

        /// <summary>
        /// Binding to port 0 makes the system pick a free port, which is read back and released for
        /// the test to use.
        /// </summary>
        static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
