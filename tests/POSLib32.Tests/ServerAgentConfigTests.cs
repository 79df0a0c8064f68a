/*
 * Round-trips ServerAgentConfig through its XML storage: each case sets properties, saves them
 * with ToXml under a fresh application name, reads them back through the constructor and compares.
 * SaveAndLoad deletes the saved folder afterwards and can read under another culture to check
 * number parsing. A second test checks how the admin log folder path is built from a URL.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Galsabex.Payments.Core.Serial;
using Galsabex.Payments.VTS.R100.Client.POSLib32;
using Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Management;
using Galsabex.Payments.VTS.R100.Client.POSLibCommon;
using Galsabex.Payments.VTS.R100.Common.Config;
using Xunit;

namespace Galsabex.Payments.Tests
{
    public class ServerAgentConfigTests
    {
        /// <summary>
        /// A GUID in the application name gives each save its own folder, so reads never see
        /// another run's file; the folder is deleted in finally even if reading throws, and the
        /// thread culture changes only for the read and is always restored.
        /// </summary>
        static ServerAgentConfig SaveAndLoad(ServerAgentConfig config, string readCulture = null)
        {
            string application = "ConfigTest" + Guid.NewGuid().ToString("N");
            config.ToXml(application);
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                if (readCulture != null)
                    Thread.CurrentThread.CurrentCulture = new CultureInfo(readCulture);
                return new ServerAgentConfig(application);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                Directory.Delete(ConfigFileBase.GetClientsConfigPath(application), true);
            }
        }

        [Fact]
        public void SettingsAndEachPrinterTypeReadBackAsSaved()
        {
            ServerAgentConfig config = new ServerAgentConfig();
            config.TerminalServerAddress = "localhost";
            config.TerminalServerPort = 21555;
            config.DialogScalingFactor = 2;
            config.DialogUseTouchscreen = true;
            config.DialogForceFocus = false;
            config.DialogDefaultXPos = HorizontalLocation.Right;
            config.DialogDefaultYPos = VerticalLocation.Top;
            WindowsPrinterConfig windows = new WindowsPrinterConfig();
            windows.PrinterName = "Receipts";
            windows.MarginTop = 5;
            windows.MarginLeft = 7;
            windows.LineHeight = 18;
            windows.PrintTimeout = 12;
            config.PrinterConfig = windows;

            // Every setting, including the WindowsPrinterConfig margins, line height and timeout,
            // must read back unchanged.
            ServerAgentConfig read = SaveAndLoad(config);
            Assert.Equal("localhost", read.TerminalServerAddress);
            Assert.Equal(21555, read.TerminalServerPort);
            Assert.Equal(2.0, read.DialogScalingFactor);
            Assert.True(read.DialogUseTouchscreen);
            Assert.False(read.DialogForceFocus);
            Assert.Equal(HorizontalLocation.Right, read.DialogDefaultXPos);
            Assert.Equal(VerticalLocation.Top, read.DialogDefaultYPos);
            WindowsPrinterConfig readWindows = Assert.IsType<WindowsPrinterConfig>(read.PrinterConfig);
            Assert.Equal("Receipts", readWindows.PrinterName);
            Assert.Equal(5F, readWindows.MarginTop);
            Assert.Equal(7F, readWindows.MarginLeft);
            Assert.Equal(18F, readWindows.LineHeight);
            Assert.Equal(12, readWindows.PrintTimeout);

            // A printer name of null must read back as null.
            windows.PrinterName = null;
            Assert.Null(((WindowsPrinterConfig)SaveAndLoad(config).PrinterConfig).PrinterName);

            // Assigning another printer config replaces the saved printer type, and the type read
            // back follows it.
            SerialPrinterConfig serial = new SerialPrinterConfig();
            serial.ComPort = "EMULATOR2";
            serial.BaudRate = 19200;
            serial.Parity = Parity.Even;
            config.PrinterConfig = serial;
            SerialPrinterConfig readSerial = Assert.IsType<SerialPrinterConfig>(SaveAndLoad(config).PrinterConfig);
            Assert.Equal("EMULATOR2", readSerial.ComPort);
            Assert.Equal(19200, readSerial.BaudRate);
            Assert.Equal(Parity.Even, readSerial.Parity);

            FilePrinterConfig file = new FilePrinterConfig();
            file.PrintToFile = "/tmp/receipt.txt";
            config.PrinterConfig = file;
            Assert.Equal("/tmp/receipt.txt", Assert.IsType<FilePrinterConfig>(SaveAndLoad(config).PrinterConfig).PrintToFile);

            // With no printer configured, none is read back.
            config.PrinterConfig = null;
            Assert.Null(SaveAndLoad(config).PrinterConfig);

            // Fractions read back under a comma culture, and so does the POS's own printer.
            config.DialogScalingFactor = 1.5;
            windows.MarginTop = 5.5F;
            config.PrinterConfig = windows;
            // Saved under the current culture and read under de-DE, where the decimal separator is
            // a comma, 1.5 and 5.5 must still read as written.
            read = SaveAndLoad(config, "de-DE");
            Assert.Equal(1.5, read.DialogScalingFactor);
            Assert.Equal(5.5F, ((WindowsPrinterConfig)read.PrinterConfig).MarginTop);
            // PrinterPOSControlled set to true must survive the round trip with a printer config
            // present.
            config.PrinterPOSControlled = true;
            Assert.True(SaveAndLoad(config).PrinterPOSControlled);
        }

        [Fact]
        public void AdminLogLocationIsOneFolderNamedAfterTheUrl()
        {
            Assert.Equal(Path.Combine(ComponentLocator.GetCommonApplicationDataFolder(), "BrideLin", "POS", "http___10_0_0_1_8080_admin", "Logs"),
                ComponentLocator.GetAdminLogLocation("http://10.0.0.1:8080/admin", "POS", false));
        }
    }
}
