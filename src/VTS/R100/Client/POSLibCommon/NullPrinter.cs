using System;

namespace Galsabex.Payments.VTS.R100.Client.POSLibCommon
{
    /// <summary>
    /// The printer for configuration type "null" or none: it is always available and prints
    /// nothing.
    /// </summary>
    public class NullPrinter : IPrinter
    {
        #region IPrinter methods

        public bool Acquire()
        {
            return true;
        }

        public void Release()
        {
        }

        public bool Print(string text)
        {
            return true;
        }

        public void CutPaper()
        {
        }
        #endregion

        #region IDisposable methods
        public void Dispose()
        {
        }
        #endregion
    }
}
