using System;
using Galsabex.Payments.VTS.R100.POSTypes;

namespace Galsabex.Payments.VTS.R100.Client.POSLibCommon
{
    /// <summary>
    /// Handles dialogs sent to the terminal.
    /// </summary>
    public interface IDialogHandler : IDisposable
    {
        /// <summary>
        /// The current dialog needs to be cancelled.
        /// </summary>
        bool OnCancelDialog();

        /// <summary>
        /// Start showing a dialog, calling back on completion.
        /// </summary>
        /// <param name="dialog">The dialog to show</param>
        /// <param name="onCompletion">Called when the dialog has completed</param>
        void BeginExecuteDialog(POSDialog dialog, ExecuteDialogComplete onCompletion);
    }
}
