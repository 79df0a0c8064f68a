/*
 * Declares a disposable session with the terminal server, opened for a terminal ID and POS label
 * with optional extra arguments. It runs functions from name-value arguments synchronously, with a
 * completion callback, or under an integer handle that is later passed to GetFunctionResult.
 * Dialog and printer handlers are attached as properties.
 */
using System;
using System.Collections.Specialized;

namespace Galsabex.Payments.VTS.R100.Client.POSLibCommon
{
    /// <summary>
    /// A session with the terminal server.
    /// </summary>
    public interface ITerminalSession : IDisposable
    {
        bool Open(string terminalID, string posLabel);

        bool Open(string terminalID, string posLabel, NameValueCollection args);

        void Close();

        void Interrupt();

        bool IsOpen { get; }

        void BeginExecuteFunction(NameValueCollection arguments, ExecuteCompleteDelegate handler);

        int BeginExecuteFunction(NameValueCollection arguments);

        ExecuteFunctionResult GetFunctionResult(int messageHandle);

        ExecuteFunctionResult ExecuteFunction(NameValueCollection arguments);

        IDialogHandler DialogHandler { get; set; }

        IPrinterHandler PrinterHandler { get; set; }
    }
}
