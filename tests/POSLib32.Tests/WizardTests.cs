/*
 * Drives the first-run configuration wizard that ServerAgent.Initialise(applicationName, printer,
 * reconfigure, defaults) shows. Start runs Initialise on the pos_ thread, where it blocks until
 * the wizard closes, and records any exception in error_. The test thread answers forms in order
 * through Step, which waits for a named form that is not the one answered last. Finish joins the
 * thread and rethrows any failure. Each test uses a unique application name, so its saved
 * configuration stays separate and Dispose can delete that folder.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Galsabex.Payments.Stubs.TerminalServer;
using Galsabex.Payments.VTS.R100.Client.POSLib32;
using Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Management;
using Galsabex.Payments.VTS.R100.Client.POSLibCommon;
using Galsabex.Payments.VTS.R100.Common.Config;
using Xunit;

namespace Galsabex.Payments.Tests
{
    /// <summary>
    /// The first-run configuration wizard as ServerAgent.Initialise(applicationName, ...) runs it,
    /// answered through its open forms.
    /// </summary>
    public class WizardTests : IDisposable
    {
        readonly string application_ = "WizardTest" + Guid.NewGuid().ToString("N");
        readonly TerminalServer server_ = new TerminalServer(Path.GetTempPath());
        Thread pos_;
        /// <summary>
        /// Written only by the pos_ thread and read by tests only after Join, so no locking is
        /// needed.
        /// </summary>
        Exception error_;
        /// <summary>
        /// Holds the form answered last, so WaitFor skips it. This matters when the same form type
        /// reappears, as TerminalServerForm does after a failed server check.
        /// </summary>
        Form last_;

        public WizardTests()
        {
            server_.Start(0);
        }

        public void Dispose()
        {
            try { ServerAgent.Finalise(); } catch (ApplicationException) { }
            server_.Dispose();
            string folder = ConfigFileBase.GetClientsConfigPath(application_);
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        void Start(IPrinter printer, bool reconfigure, ConfigurationDefaults defaults)
        {
            error_ = null;
            pos_ = new Thread(delegate()
            {
                try { ServerAgent.Initialise(application_, printer, reconfigure, defaults); }
                catch (Exception e) { error_ = e; }
            });
            pos_.Start();
        }

        OpenDialog Step(string form)
        {
            OpenDialog dialog = OpenDialog.WaitFor(form, last_);
            last_ = dialog.Form;
            return dialog;
        }

        void Finish()
        {
            // Wrapping the captured exception keeps the pos_ thread's stack as the inner
            // exception.
            Assert.True(pos_.Join(TimeSpan.FromSeconds(30)), "the wizard did not finish");
            if (error_ != null)
                throw new Exception("Initialise failed", error_);
        }

        [Fact]
        public void FirstRunConfiguresSavesAndTheNextRunLoadsWithoutTheWizard()
        {
            Start(null, false, ConfigurationDefaults.None);
            OpenDialog dialogs = Step("DialogParameters");
            // The first run shows the wizard at 1.5 times its designed 410 pixels.
            dialogs.Run(() => Assert.Equal(615, dialogs.Form.ClientSize.Width));
            dialogs.Press("Continue");
            OpenDialog terminal = Step("TerminalServerForm");
            // A non-numeric port makes Continue leave DialogResult at None, so the form stays
            // open. Port "1" passes the form but fails the server check, which shows
            // TerminalServerCheckError and then a fresh TerminalServerForm.
            terminal.Type("port", "none");
            terminal.Press("Continue");
            terminal.Run(() => Assert.Equal(DialogResult.None, terminal.Form.DialogResult));
            terminal.Type("port", "1");
            terminal.Press("Continue");
            Step("TerminalServerCheckError").Press("Ok");
            terminal = Step("TerminalServerForm");
            terminal.Type("port", server_.Port.ToString());
            terminal.Press("Continue");
            Step("PrinterSelection").Press("Direct Serial Printer");
            OpenDialog serial = Step("SerialPrinterParameters");
            serial.Type("comPort", "EMULATOR1");
            serial.Press("Continue");
            Step("PrintTestPageQuery").Press("Yes");
            Step("PrintedOkQuery").Press("Yes");
            Finish();
            Assert.IsType<SerialPrinter>(ServerAgent.DefaultPrinter);

            // ServerAgentConfig reads the saved file back, which shows the wizard wrote the port,
            // the 1.5 scaling and the serial printer settings.
            ServerAgentConfig saved = new ServerAgentConfig(application_);
            Assert.Equal(server_.Port, saved.TerminalServerPort);
            Assert.Equal(1.5, saved.DialogScalingFactor);
            Assert.Equal("EMULATOR1", Assert.IsType<SerialPrinterConfig>(saved.PrinterConfig).ComPort);
            using (ITerminalSession session = ServerAgent.CreateSession())
            {
                Assert.True(session.Open("till1", "Front"));
                session.Close();
            }
            ServerAgent.Finalise();

            // The same application name without reconfigure loads the saved file, and no form
            // appears, so Finish is reached without any Step.
            Start(null, false, ConfigurationDefaults.None);
            Finish();
            Assert.IsType<SerialPrinter>(ServerAgent.DefaultPrinter);
        }

        [Fact]
        public void DefaultsSkipTheirSectionsAndAPosPrinterSkipsPrinterSelection()
        {
            // Reconfiguring with Dialog and Printer defaulted shows only TerminalServerForm. A
            // defaulted printer is saved as a null PrinterConfig.
            Start(null, true, ConfigurationDefaults.Dialog | ConfigurationDefaults.Printer);
            OpenDialog terminal = Step("TerminalServerForm");
            terminal.Type("port", server_.Port.ToString());
            terminal.Press("Continue");
            Finish();
            Assert.Null(new ServerAgentConfig(application_).PrinterConfig);
            ServerAgent.Finalise();

            ServerAgentConfig saved = new ServerAgentConfig(application_);
            // The saved file is edited before the next run. With TerminalServer defaulted and a
            // printer passed in, only DialogParameters appears, and Continue keeps the saved x
            // position. The given NullPrinter becomes the default without PrinterSelection being
            // shown.
            saved.DialogDefaultXPos = HorizontalLocation.Default;
            saved.ToXml(application_);
            Start(new NullPrinter(), true, ConfigurationDefaults.TerminalServer);
            Step("DialogParameters").Press("Continue");
            Finish();
            Assert.IsType<NullPrinter>(ServerAgent.DefaultPrinter);
            Assert.Equal(HorizontalLocation.Default, new ServerAgentConfig(application_).DialogDefaultXPos);
            ServerAgent.Finalise();

            Start(null, true, ConfigurationDefaults.Dialog | ConfigurationDefaults.TerminalServer);
            // Choosing Windows Printer and continuing without picking one saves a
            // WindowsPrinterConfig whose PrinterName is null.
            Step("PrinterSelection").Press("Windows Printer");
            Step("WindowsPrinterParameters").Press("Continue");
            Step("PrintTestPageQuery").Press("Yes");
            Step("PrintedOkQuery").Press("Yes");
            Finish();
            WindowsPrinterConfig windows = Assert.IsType<WindowsPrinterConfig>(new ServerAgentConfig(application_).PrinterConfig);
            Assert.Null(windows.PrinterName);
            ServerAgent.Finalise();

            // With every section defaulted, no form appears, and the port written is 21000.
            Start(null, true, ConfigurationDefaults.All);
            Finish();
            Assert.Equal(21000, new ServerAgentConfig(application_).TerminalServerPort);
        }

        [Fact]
        public void CancelledWizardDoesNotInitialise()
        {
            Start(null, false, ConfigurationDefaults.None);
            // Cancelling the first form makes Initialise throw with this message. No config file
            // is written and the agent stays uninitialised, so Finalise throws.
            Step("DialogParameters").Press("Cancel");
            Assert.True(pos_.Join(TimeSpan.FromSeconds(30)));
            Assert.Equal("The auto-configuration did not complete.", error_.Message);
            Assert.False(File.Exists(ConfigFileBase.GetClientsConfigFilePath(ServerAgentConfig.ConfigName, application_)));
            Assert.Throws<ApplicationException>(() => ServerAgent.Finalise());

            // Cancel can take the focus, as a click does, from a port that fails its check.
            Start(null, false, ConfigurationDefaults.Dialog);
            OpenDialog terminal = Step("TerminalServerForm");
            terminal.Type("port", "none");
            TextBox port = terminal.Find<TextBox>(t => t.Name == "port");
            Button cancel = terminal.Find<Button>(b => b.Text == "Cancel");
            // The focus calls go through Run, the same way form state is read elsewhere in these
            // tests. Focus must move from a port that fails its check to Cancel, and Cancel must
            // then end the wizard unfinished.
            terminal.Run(() => { port.Focus(); cancel.Focus(); Assert.True(cancel.Focused); });
            terminal.Press("Cancel");
            Assert.True(pos_.Join(TimeSpan.FromSeconds(30)));
            Assert.Equal("The auto-configuration did not complete.", error_.Message);
        }
    }
}
