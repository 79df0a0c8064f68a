/*
 * Runs ServerAgent's process-wide lifecycle and terminal sessions against a TerminalServer that
 * the test starts on a port it reads back afterwards. Each test instance gets its own temp folder
 * and copies the script files from the test binaries into it, and the server is pointed at that
 * folder. Because ServerAgent state is static, each test initialises it and Dispose finalises it,
 * so the next test starts clean. Tests that need dialogs answered call ExecuteFunction on a second
 * thread. The test thread meanwhile answers the forms through OpenDialog, then joins with a
 * timeout and checks the name-value pairs the function returns.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Threading;
using System.Xml;
using Galsabex.Payments.Stubs.TerminalServer;
using Galsabex.Payments.VTS.R100.Client.POSLib32;
using Galsabex.Payments.VTS.R100.Client.POSLibCommon;
using Xunit;

namespace Galsabex.Payments.Tests
{
    /// <summary>
    /// A POS program's use of the library against the terminal server stand-in.
    /// </summary>
    public class ServerAgentTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so repeated or parallel runs each
        /// get a separate folder.
        /// </summary>
        readonly string folder_ = Path.Combine(Path.GetTempPath(), "poslib-" + Guid.NewGuid().ToString("N"));
        readonly TerminalServer server_;
        readonly string receipts_;

        public ServerAgentTests()
        {
            Directory.CreateDirectory(folder_);
            // Each file in the scripts directory beside the test assembly is copied into the
            // server folder. A later test writes short.xml here and then calls function "short",
            // which shows that functions are looked up by file in this folder.
            foreach (string script in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "scripts")))
                File.Copy(script, Path.Combine(folder_, Path.GetFileName(script)));
            server_ = new TerminalServer(folder_);
            // Start is given 0, and every configuration reads the real listening port from
            // server_.Port rather than assuming a fixed one.
            server_.Start(0);
            receipts_ = Path.Combine(folder_, "receipts.txt");
        }

        public void Dispose()
        {
            // Finalise throws ApplicationException when the agent is not initialised, as the first
            // test asserts. The catch lets cleanup proceed after a test that already finalised or
            // never initialised.
            try { ServerAgent.Finalise(); } catch (ApplicationException) { }
            server_.Dispose();
            Directory.Delete(folder_, true);
        }

        /// <summary>
        /// Builds the XML Initialise accepts: a configuration root holding poslib-config with host
        /// and port, a dialogs section whose inner XML is inserted raw, and a FilePrinter writing
        /// to the receipts path. Nothing is escaped, so dialogs must be a well-formed fragment and
        /// the path must hold no XML-special characters.
        /// </summary>
        string Config(int port, string dialogs, string receipts)
        {
            return "<configuration><poslib-config><vts><host>127.0.0.1</host><port>" + port + "</port></vts>"
                + "<dialogs>" + dialogs + "</dialogs>"
                + "<default-printer type='FilePrinter'><printtofile>" + receipts + "</printtofile></default-printer>"
                + "</poslib-config></configuration>";
        }

        /// <summary>
        /// Returns the poslib-config element rather than the document, because the XmlNode overload
        /// of Initialise takes that element directly.
        /// </summary>
        XmlNode ConfigNode()
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(Config(server_.Port, "<scaling>1</scaling>", receipts_));
            return document.DocumentElement["poslib-config"];
        }

        /// <summary>
        /// Pairs alternate name then value. For example, Function("sale", "amount", "12.50") yields
        /// function=sale and amount=12.50. A trailing name with no value is dropped, because the
        /// loop requires i + 1 &lt; Length.
        /// </summary>
        static NameValueCollection Function(string name, params string[] pairs)
        {
            NameValueCollection arguments = new NameValueCollection();
            arguments.Add("function", name);
            for (int i = 0; i + 1 < pairs.Length; i += 2)
                arguments.Add(pairs[i], pairs[i + 1]);
            return arguments;
        }

        /// <summary>
        /// Fails the test unless Open succeeds for terminal "till1" at "Front". The caller owns the
        /// returned session and disposes it.
        /// </summary>
        ITerminalSession OpenSession()
        {
            ITerminalSession session = ServerAgent.CreateSession();
            Assert.True(session.Open("till1", "Front"));
            return session;
        }

        [Fact]
        public void InitialiseFromFileAndNodeFinaliseAndInitialiseAgain()
        {
            string file = Path.Combine(folder_, "config.xml");
            File.WriteAllText(file, Config(server_.Port, "<touchscreen>false</touchscreen><x-pos>Left</x-pos>", receipts_));
            ServerAgent.Initialise(file);
            Assert.IsType<FilePrinter>(ServerAgent.DefaultPrinter);
            // A second Initialise is refused with this exact message while the first configuration
            // stays in force.
            ApplicationException second = Assert.Throws<ApplicationException>(() => ServerAgent.Initialise(ConfigNode()));
            Assert.Equal("ServerAgent has already been initialised.", second.Message);
            ServerAgent.Finalise();
            // After one Finalise the agent is uninitialised again, so a second Finalise throws.
            // This is the same rule Dispose relies on.
            Assert.Throws<ApplicationException>(() => ServerAgent.Finalise());

            // Once finalised, the agent accepts a fresh Initialise, here from a node, and sessions
            // open again.
            ServerAgent.Initialise(ConfigNode());
            using (ITerminalSession session = OpenSession())
                session.Close();
        }

        [Fact]
        public void InitialiseRejectsBadConfiguration()
        {
            // The checks run in order: missing file, missing poslib-config element, an invalid
            // port value, and an unknown dialogs element.
            Assert.Equal("Configuration file does not exist.",
                Assert.Throws<ApplicationException>(() => ServerAgent.Initialise(Path.Combine(folder_, "missing.xml"))).Message);

            string file = Path.Combine(folder_, "config.xml");
            File.WriteAllText(file, "<configuration><other/></configuration>");
            Assert.Equal("Node 'poslib-config' does not exist.",
                Assert.Throws<ApplicationException>(() => ServerAgent.Initialise(file)).Message);

            // 70000 is above the TCP maximum of 65535, and the expected message is this exact
            // text.
            File.WriteAllText(file, Config(70000, "", receipts_));
            Assert.Equal("Configuration invalid", Assert.Throws<ApplicationException>(() => ServerAgent.Initialise(file)).Message);

            File.WriteAllText(file, Config(server_.Port, "<colour>red</colour>", receipts_));
            ApplicationException unknown = Assert.Throws<ApplicationException>(() => ServerAgent.Initialise(file));
            // Only the inner exception is checked, and it must name the unrecognised element.
            Assert.Contains("colour", unknown.InnerException.Message);
        }

        [Fact]
        public void SessionOpensOnlyForATerminalNameAndAServer()
        {
            ServerAgent.Initialise(ConfigNode());
            using (ITerminalSession session = ServerAgent.CreateSession())
            {
                // An empty terminal name makes Open return false instead of throwing, and the same
                // session object can still open afterwards.
                Assert.False(session.Open("", "Front"));
                Assert.True(session.Open("till1", "Front"));
                Assert.True(session.IsOpen);
                // The session sits idle for 12 seconds and must still report open, so it must not
                // be dropped over that span.
                Thread.Sleep(TimeSpan.FromSeconds(12));
                Assert.True(session.IsOpen);
                session.Close();
                Assert.False(session.IsOpen);
            }

            // With the server stopped, Open must return false rather than throw.
            server_.Dispose();
            using (ITerminalSession session = ServerAgent.CreateSession())
                Assert.False(session.Open("till1", "Front"));
        }

        [Fact]
        public void SaleRunsEveryDialogTypeAndPrintsTheReceipt()
        {
            ServerAgent.Initialise(ConfigNode());
            using (ITerminalSession session = OpenSession())
            {
                ExecuteFunctionResult result = null;
                // ExecuteFunction blocks until the script ends, and the script shows modal dialogs
                // the test must answer. It therefore runs on its own thread, and result is read
                // only after Join returns true.
                Thread pos = new Thread(() => result = session.ExecuteFunction(Function("sale", "amount", "12.50")));
                pos.Start();

                // Every dialog is a BlankForm, so only the first is taken as found. Later steps
                // are located by title through WaitForTitle.
                OpenDialog.WaitFor("BlankForm").Press("Yes");
                WaitForTitle("Card").Type(0, "4111111111111111");
                OpenDialog card = WaitForTitle("Card");
                card.Type(1, "12");
                card.Type(2, "29");
                card.Press("OK");
                OpenDialog pin = WaitForTitle("PIN");
                pin.Type(0, "1234");
                pin.Press("OK");
                OpenDialog account = WaitForTitle("Account");
                // The Credit option is found by runtime type name and text. Choosing it is
                // expected to come back as account.field1 = "2".
                account.Click(account.Find<System.Windows.Forms.Control>(c => c.GetType().Name == "ClickableLabel" && c.Text == "Credit"));
                account.Press("OK");
                WaitForTitle("Summary").Press("Close");

                // The 30-second bound keeps a stuck dialog from hanging the run. Without the Join
                // check, result could still be null.
                Assert.True(pos.Join(TimeSpan.FromSeconds(30)));
                Assert.Equal(RequestResult.OK, result.RequestResult);
                NameValueCollection values = result.ReturnValues;
                // Return values are keyed step.result or step.fieldN. Dialog outcomes are codes
                // such as "#OK", the receipt outcome is plain "OK", and the call's own arguments
                // (amount) are echoed back.
                Assert.Equal("#OK", values["confirm.result"]);
                Assert.Equal("4111111111111111", values["card.field1"]);
                Assert.Equal("1234", values["pin.field1"]);
                Assert.Equal("2", values["account.field1"]);
                Assert.Equal("#OK", values["summary.result"]);
                Assert.Equal("OK", values["receipt.result"]);
                Assert.Equal("12.50", values["amount"]);
                session.Close();
            }
            // The receipt is read after the session closes, from the FilePrinter path given in
            // ConfigNode.
            Assert.Contains("Amount: 12.50", File.ReadAllText(receipts_));
        }

        /// <summary>
        /// WaitFor can hand back a BlankForm that is not the one wanted, so this polls every 50 ms
        /// until the title matches. The deadline is checked only after a mismatch, so a match found
        /// late is still returned.
        /// </summary>
        static OpenDialog WaitForTitle(string title)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            while (true)
            {
                OpenDialog dialog = OpenDialog.WaitFor("BlankForm");
                if (dialog.Form.Text == title)
                    return dialog;
                Assert.True(DateTime.Now < end, "no dialog titled " + title);
                Thread.Sleep(50);
            }
        }

        [Fact]
        public void DialogsCancelledTimedOutOrAbortedAndAFailedPrint()
        {
            // The script has three steps, and results are keyed by step name. "ask" is a Yes/No
            // message with a 60 s timeout. "quick" is a list with a 1 s timeout that the test
            // never answers. "print" sends a receipt.
            File.WriteAllText(Path.Combine(folder_, "short.xml"),
                "<script><step name='ask'><pipa-request requestID='0'><show-message-dialog><title>Ask</title><prompt><text>Go on?</text><align>center</align><type>info</type></prompt>"
                + "<buttons><button><label>Yes</label><code>#OK</code></button><button><label>No</label><code>#CANCEL</code></button></buttons><timeout>60</timeout></show-message-dialog></pipa-request></step>"
                + "<step name='quick'><pipa-request requestID='0'><list-dialog><title>Quick</title><prompt><text>Choose</text><align>center</align><type>info</type></prompt>"
                + "<items><item>A</item></items><default-item>0</default-item><timeout>1</timeout></list-dialog></pipa-request></step>"
                + "<step name='print'><pipa-request requestID='0'><print-receipt><receipt-data>x</receipt-data></print-receipt></pipa-request></step></script>");
            XmlNode config = ConfigNode();
            // The receipts path points into a folder that does not exist, so the FilePrinter write
            // fails and print.result becomes "FAILED".
            config["default-printer"]["printtofile"].InnerText = Path.Combine(folder_, "missing", "receipts.txt");
            ServerAgent.Initialise(config);
            using (ITerminalSession session = OpenSession())
            {
                ExecuteFunctionResult result = null;
                Thread pos = new Thread(() => result = session.ExecuteFunction(Function("short")));
                pos.Start();
                // Pressing No returns "#CANCEL" for ask. Only this one dialog is answered, so
                // quick runs out its timeout and returns "#TIMEOUT".
                OpenDialog.WaitFor("BlankForm").Press("No");
                Assert.True(pos.Join(TimeSpan.FromSeconds(30)));
                NameValueCollection values = result.ReturnValues;
                Assert.Equal("#CANCEL", values["ask.result"]);
                Assert.Equal("#TIMEOUT", values["quick.result"]);
                Assert.Equal("FAILED", values["print.result"]);

                // The copied cancel script needs no answer from the test, so it is called
                // synchronously. Its wait step returns "#ABORTED" and its cancel step "OK".
                values = session.ExecuteFunction(Function("cancel")).ReturnValues;
                Assert.Equal("#ABORTED", values["wait.result"]);
                Assert.Equal("OK", values["cancel.result"]);

                // An unknown function name is reported through an "error" return value, not an
                // exception.
                Assert.Equal("Unknown function 'none'", session.ExecuteFunction(Function("none")).ReturnValues["error"]);
                session.Close();
            }
        }

        [Fact]
        public void FunctionsRunInTheBackgroundOneAtATime()
        {
            ServerAgent.Initialise(ConfigNode());
            using (ITerminalSession session = OpenSession())
            {
                // BeginExecuteFunction returns a handle at once. GetFunctionResult stays null
                // until the function finishes, and a second Begin while one is running throws.
                int handle = session.BeginExecuteFunction(Function("cancel", "id", "1"));
                Assert.Null(session.GetFunctionResult(handle));
                Assert.Throws<ApplicationException>(() => session.BeginExecuteFunction(Function("cancel")));
                ExecuteFunctionResult polled = null;
                // Polls at most 300 times at 100 ms, a 30-second bound, stopping as soon as a
                // result appears.
                for (int i = 0; i < 300 && polled == null; i++)
                {
                    Thread.Sleep(100);
                    polled = session.GetFunctionResult(handle);
                }
                Assert.NotNull(polled);
                // The "id" argument is echoed back, which confirms the result belongs to this
                // call.
                Assert.Equal("1", polled.ReturnValues["id"]);

                ManualResetEvent done = new ManualResetEvent(false);
                ExecuteFunctionResult called = null;
                // A new Begin is accepted once the previous result has been collected. An unknown
                // function still reports RequestResult.OK, carrying its error in the return
                // values, and the callback delivers it.
                session.BeginExecuteFunction(Function("none", "id", "2"), r => { called = r; done.Set(); });
                Assert.True(done.WaitOne(TimeSpan.FromSeconds(30)));
                Assert.Equal(RequestResult.OK, called.RequestResult);
                Assert.Equal("2", called.ReturnValues["id"]);
                session.Close();
            }
        }
    }
}
