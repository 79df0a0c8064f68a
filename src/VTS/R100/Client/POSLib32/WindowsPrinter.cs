using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Threading;
using System.Xml;
using Galsabex.Payments.Core.Logging;
using Galsabex.Payments.VTS.R100.Client.POSLibCommon;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32
{
	/// <summary>
	/// Prints receipt text through System.Drawing.Printing on the configured Windows printer, or
	/// the default printer when no name is set. Each Print call is one print job in a fixed-pitch
	/// font, starting at the configured margins and running onto further pages as needed.
	/// </summary>
	public class WindowsPrinter : IPrinter
	{
		public WindowsPrinter(WindowsPrinterConfig config)
		{
			if (config == null)
			{
				throw new ArgumentException("Windows printer configuration parameters were not supplied.", "config");
			}
			config_ = config;
		}

		public WindowsPrinter(XmlNode rootNode)
		{
			if (rootNode == null)
			{
				throw new ArgumentNullException("rootNode");
			}
			config_ = new WindowsPrinterConfig(rootNode);
		}

		#region IPrinter methods

		/// <summary>
		/// Succeeds when the named printer, or a default printer, is installed.
		/// </summary>
		public bool Acquire()
		{
			try
			{
				PrinterSettings settings = new PrinterSettings();
				if (config_.PrinterName != null)
				{
					settings.PrinterName = config_.PrinterName;
				}
				if (settings.IsValid && !string.IsNullOrEmpty(settings.PrinterName))
				{
					settings_ = settings;
					return true;
				}
				logger_.LogError("Windows printer '{0}' is not installed", config_.PrinterName == null ? "(default)" : config_.PrinterName);
			}
			catch (Exception exc)
			{
				logger_.LogError("Failed to acquire Windows printer - {0}", exc.Message);
			}
			return false;
		}

		public void Release()
		{
			settings_ = null;
		}

		/// <summary>
		/// Prints the text as one job and returns whether the job was spooled within the print
		/// timeout. Returns false when the printer has not been acquired.
		/// </summary>
		public bool Print(string text)
		{
			if (settings_ == null || text == null)
			{
				return false;
			}

			lines_ = text.Replace("\r\n", "\n").Split('\n');
			nextLine_ = 0;
			bool printed = false;
			Exception error = null;

			using (PrintDocument document = new PrintDocument())
			{
				document.PrinterSettings = settings_;
				document.DocumentName = "Receipt";
				document.PrintController = new StandardPrintController();
				document.PrintPage += new PrintPageEventHandler(OnPrintPage);

				Thread printThread = new Thread(delegate()
				{
					try
					{
						document.Print();
						printed = true;
					}
					catch (Exception exc)
					{
						error = exc;
					}
				});
				printThread.IsBackground = true;
				printThread.Start();
				if (!printThread.Join(TimeSpan.FromSeconds(config_.PrintTimeout)))
				{
					logger_.LogError("Windows printer did not finish within {0} seconds", config_.PrintTimeout);
					return false;
				}
			}
			if (error != null)
			{
				logger_.LogError("Windows printer failed to print - {0}", error.Message);
			}
			return printed;
		}

		/// <summary>
		/// A Windows print job ends with a page feed, which the printer driver turns into a cut,
		/// so there is nothing more to send.
		/// </summary>
		public void CutPaper()
		{
		}

		#endregion

		#region IDisposable methods
		public void Dispose()
		{
			Release();
		}
		#endregion

		/// <summary>
		/// Draws lines from the top margin down; lines that do not fit go onto the next page.
		/// Margins are in millimetres and the page in hundredths of an inch.
		/// </summary>
		private void OnPrintPage(object sender, PrintPageEventArgs e)
		{
			using (Font font = new Font(FontFamily.GenericMonospace, 10.0F))
			{
				float lineHeight = config_.LineHeight > 0.0F ? config_.LineHeight : font.GetHeight(e.Graphics);
				float left = e.PageBounds.Left + config_.MarginLeft * 100.0F / 25.4F;
				float top = e.PageBounds.Top + config_.MarginTop * 100.0F / 25.4F;
				float y = top;
				while (nextLine_ < lines_.Length && (y == top || y + lineHeight <= e.PageBounds.Bottom))
				{
					e.Graphics.DrawString(lines_[nextLine_], font, Brushes.Black, left, y);
					y += lineHeight;
					nextLine_++;
				}
				e.HasMorePages = nextLine_ < lines_.Length;
			}
		}

		#region private members

		private readonly WindowsPrinterConfig config_;
		private PrinterSettings settings_ = null;
		private string[] lines_;
		private int nextLine_;

		private static SimpleLogger logger_ = new SimpleLogger("WindowsPrinter");

		#endregion
	}
}
