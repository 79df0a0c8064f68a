/*
 * Checks each receipt printer type that ServerAgent builds from the default-printer element of a
 * configuration. PrintReceipt initialises ServerAgent from an in-memory document, prints one
 * customer receipt through PrinterHandler on DefaultPrinter, and finalises again, so each print
 * starts from fresh state. Output is then checked where it lands: PDF files read with pdftotext, a
 * serial emulator's status replies, or a temp file. Dispose finalises once more for tests that
 * leave the agent initialised.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using Galsabex.Payments.VTS.R100.Client.POSLib32;
using Galsabex.Payments.VTS.R100.Client.POSLib32.DefaultHandlers;
using Galsabex.Payments.VTS.R100.Client.POSLibCommon;
using Galsabex.Payments.VTS.R100.POSTypes;
using Xunit;

namespace Galsabex.Payments.Tests
{
    /// <summary>
    /// Each printer type as ServerAgent builds it from a default-printer node, printing through
    /// the default PrinterHandler.
    /// </summary>
    public class PrinterTests : IDisposable
    {
        public void Dispose()
        {
            // An ApplicationException from Finalise is ignored, since most tests have already
            // finalised the agent.
            try { ServerAgent.Finalise(); } catch (ApplicationException) { }
        }

        static XmlNode Config(string printer)
        {
            XmlDocument document = new XmlDocument();
            // Every configuration carries the same vts element; only the printer element passed in
            // varies.
            document.LoadXml("<poslib-config><vts><host>127.0.0.1</host><port>21000</port></vts>" + printer + "</poslib-config>");
            return document.DocumentElement;
        }

        static bool PrintReceipt(string printer, string text)
        {
            ServerAgent.Initialise(Config(printer));
            try
            {
                // The result is OnPrintReceipt's success flag, which the tests assert both true
                // and false.
                return new PrinterHandler(ServerAgent.DefaultPrinter).OnPrintReceipt(text, ReceiptType.Customer);
            }
            finally
            {
                ServerAgent.Finalise();
            }
        }

        [Fact]
        public void WindowsPrinterPrintsThroughThePrintQueue()
        {
            // The print queue is expected to write each job as a PDF under HOME/PDF; creating the
            // folder keeps GetFiles from throwing before the first job arrives.
            string folder = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");
            Directory.CreateDirectory(folder);
            DateTime start = DateTime.Now;
            // Digits only: the PDF text turns letter pairs such as "ff" into ligatures.
            string marker = "Receipt " + new Random().Next(100000000, 999999999);

            Assert.True(PrintReceipt("<default-printer type='WindowsPrinter'><margintop>10</margintop><printtimeout>30</printtimeout></default-printer>", marker + "\nTotal 12.50"));
            string text = null;
            for (int i = 0; i < 200 && text == null; i++)
            {
                Thread.Sleep(100);
                // Only PDFs written since the test began, less a second for clock slack, are read,
                // and polling lasts up to about 20 seconds.
                foreach (string pdf in Directory.GetFiles(folder, "*.pdf").Where(f => File.GetLastWriteTime(f) >= start.AddSeconds(-1)))
                {
                    string pageText = PdfText(pdf);
                    if (pageText.Contains(marker))
                        text = pageText;
                }
            }
            Assert.NotNull(text);
            Assert.Contains("Total 12.50", text);

            // A printer name that does not exist makes the print return false rather than throw.
            Assert.False(PrintReceipt("<default-printer type='WindowsPrinter'><printername>NoSuchPrinter</printername></default-printer>", "x"));
        }

        static string PdfText(string pdf)
        {
            // The trailing "-" makes pdftotext write the text to standard output, which is read to
            // the end before waiting, so a full pipe cannot stall the child.
            ProcessStartInfo info = new ProcessStartInfo("pdftotext", "\"" + pdf + "\" -");
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        /// <summary>
        /// Serial line settings shared by the serial tests, with EMULATOR1 as the port to print
        /// through.
        /// </summary>
        const string Serial = "<port>EMULATOR1</port><baud>9600</baud><databits>8</databits><parity>N</parity><stopbit>1</stopbit><pc>0A1B6D</pc>";

        [Fact]
        public void SerialPrinterPrintsThroughTheEmulatorAndChecksItsStatus()
        {
            // Without the status elements the print only has to go out; the next two runs add a
            // status check and differ only in the first byte of pscv, so one matches the
            // emulator's reply and the other must report failure.
            Assert.True(PrintReceipt("<default-printer type='SerialPrinter'>" + Serial + "</default-printer>", "Total 12.50\n"));
            // The emulator answers the status command 10 04 with ACK STX 10 04 ETX LRC.
            Assert.True(PrintReceipt("<default-printer type='SerialPrinter'>" + Serial + "<psc>1004</psc><pscm>FFFF00FF0000</pscm><pscv>060200040000</pscv></default-printer>", "Total 12.50\n"));
            Assert.False(PrintReceipt("<default-printer type='SerialPrinter'>" + Serial + "<psc>1004</psc><pscm>FFFF00FF0000</pscm><pscv>150200040000</pscv></default-printer>", "Total 12.50\n"));
        }

        [Fact]
        public void FileAndNullPrinters()
        {
            string file = Path.GetTempFileName();
            try
            {
                Assert.True(PrintReceipt("<default-printer type='FilePrinter'><printtofile>" + file + "</printtofile></default-printer>", "Total 12.50\n"));
                // The receipt's "\n" comes out as "\r\n", followed by a line break, a row of 30
                // asterisks and another line break, which fixes FilePrinter's exact layout.
                Assert.Equal("Total 12.50\r\n" + Environment.NewLine + "******************************" + Environment.NewLine, File.ReadAllText(file));
            }
            finally
            {
                File.Delete(file);
            }
            // type='null' yields a NullPrinter; the agent is left initialised for Dispose to
            // finalise.
            ServerAgent.Initialise(Config("<default-printer type='null'/>"));
            Assert.IsType<NullPrinter>(ServerAgent.DefaultPrinter);
        }

        [Fact]
        public void PrinterConfigurationErrorsAreReported()
        {
            // Removing the port element from the shared serial settings must make Initialise fail
            // with a message naming 'port'.
            ApplicationException noPort = Assert.Throws<ApplicationException>(() => ServerAgent.Initialise(Config(
                "<default-printer type='SerialPrinter'>" + Serial.Replace("<port>EMULATOR1</port>", "") + "</default-printer>")));
            Assert.Contains("'port' is missing", noPort.Message);
            // Finalised before the next attempt, so that attempt starts from a finalised agent.
            ServerAgent.Finalise();

            // pscm holds one byte and pscv two, so the lengths differ and Initialise rejects the
            // configuration; this second failure is left for Dispose.
            ApplicationException lengths = Assert.Throws<ApplicationException>(() => ServerAgent.Initialise(Config(
                "<default-printer type='SerialPrinter'>" + Serial + "<psc>1004</psc><pscm>FF</pscm><pscv>0000</pscv></default-printer>")));
            Assert.Contains("must match", lengths.Message);
        }
    }
}
