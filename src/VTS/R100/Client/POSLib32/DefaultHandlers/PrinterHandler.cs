using System;

using Galsabex.Payments.VTS.R100.Client.POSLibCommon;
using Galsabex.Payments.VTS.R100.POSTypes;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32.DefaultHandlers
{
	/// <summary>
	/// The default merchant printer handler.  This handler uses the default printer
    /// class the POSLib offers and prints the merchant receipt text more or less
    /// directly to the printer (ie. no optimizations are done).
	/// </summary>
	public class PrinterHandler : IPrinterHandler
	{
        /// <summary>
        /// The printer bound to this printer handler
        /// </summary>
        private IPrinter printer_;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="printer">The printer that this class will use to do the printing requests</param>
        public PrinterHandler(IPrinter printer)
        {
            this.printer_ = printer;
        }

        #region IDisposable Members

        public void Dispose()
        {
            printer_ = null;
        }
        #endregion

        #region IPrinterHandler Members and virtual counterparts

        /// <summary>
        /// A merchant receipt needs to be printed
        /// </summary>
        /// <param name="receiptText">The receipt to be printed</param>
        /// <returns>True if the receipt was printed successfully.  False if the printer was not
        /// able to print the receipt.</returns>
        public virtual bool OnPrintReceipt(string receiptText, ReceiptType receiptType)
        {
            // Stays false when there is no printer, when the printer cannot be acquired, or when
            // printing fails.
            bool printed = false;
            
            if (printer_ != null)
            {
                // The printer is released only if it was acquired, and the finally releases it
                // even when Print or CutPaper throws.
                if (printer_.Acquire())
                {
                    try
                    {
                        printed = printer_.Print(receiptText);
                        // Paper is cut only after a successful print, so a failed receipt is not
                        // cut off.
                        if (printed)
                        {
                            printer_.CutPaper();
                        }
                    }

                    finally
                    {
                        printer_.Release();
                    }
                }
            }

            return printed;
        }
        #endregion
    }
}
