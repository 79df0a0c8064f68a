using System;

namespace Galsabex.Payments.VTS.R100.Client.POSLibCommon
{
    /// <summary>
    /// A printer that receipts can be printed on.
    /// </summary>
    public interface IPrinter : IDisposable
    {
        /// <summary>
        /// Acquire must succeed before Print, and each successful Acquire is paired with Release.
        /// </summary>
        bool Acquire();

        void Release();

        bool Print(string text);

        void CutPaper();
    }
}
