using Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Management;
using Galsabex.Payments.VTS.R100.POSTypes;

namespace Galsabex.Payments.VTS.R100.Client.POSLibCommon
{
    /// <summary>
    /// This handler is used for synchronous dialogs.  The caller invokes a dialog handler
    /// method which blocks and then returns control to it, at which time the DialogResult
    /// can be examined.
    /// </summary>
    /// <param name="result">The dialogs result information</param>
    /// <remarks>This delegate gets called back from the thread on which the POSLib
    /// object was created.  You typically have to marshal this information on to the
    /// thread which has the UI you are updating.</remarks>
    public delegate void ExecuteDialogComplete(POSDialogResult result);

    /// <summary>
    /// Called when an asynchronously executed function has completed.
    /// </summary>
    /// <param name="result">The function's result information</param>
    public delegate void ExecuteCompleteDelegate(ExecuteFunctionResult result);
}
