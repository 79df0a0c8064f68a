using System;
using Galsabex.Payments.VTS.R100.POSTypes;

namespace Galsabex.Payments.VTS.R100.Client.POSLibCommon
{
    /// <summary>
    /// Handles receipts that need to be printed.
    /// </summary>
    public interface IPrinterHandler : IDisposable
    {
        /// <summary>
        /// A receipt needs to be printed
        /// </summary>
        /// <param name="receiptText">The receipt to be printed</param>
        /// <param name="receiptType">The kind of receipt</param>
        /// <returns>True if the receipt was printed successfully.</returns>
        bool OnPrintReceipt(string receiptText, ReceiptType receiptType);
    }
}
