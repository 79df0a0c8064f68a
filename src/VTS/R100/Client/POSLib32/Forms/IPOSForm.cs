/*
 * Declares a disposable form that is initialised from a POSDialog and then reports a
 * POSDialogResult.
 */
using System;
using System.Windows.Forms;

using Galsabex.Payments.Core.Logging;
using Galsabex.Payments.VTS.R100.POSTypes;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32.Forms
{
    interface IPOSForm : IDisposable
    {
        void Initialise(POSDialog dialog);
        POSDialogResult Result { get; }
    }
}
