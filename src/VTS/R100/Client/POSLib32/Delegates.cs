using Galsabex.Payments.VTS.R100.POSTypes;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32
{
    /// <summary>
    /// Having created a session, you can specify an alternative handler
    /// method for creating your sessions
    /// </summary>
    public delegate POSLibCommon.ITerminalSession CreateSessionHandler();

    /// <summary>
    /// An enum which sets the printer status.
    /// </summary>
    public enum PrinterStatus
    {
        /// <summary>
        /// The default.
        /// </summary>
        Undefined = 0,
        /// <summary>
        /// A temporary status.
        /// </summary>
        Other,
        /// <summary>
        /// Unknown print status.
        /// </summary>
        Unknown,
        /// <summary>
        /// Printer idle.
        /// </summary>
        Idle,
        /// <summary>
        /// Printer printing.
        /// </summary>
        Printing,
        /// <summary>
        /// Printer warming up.
        /// </summary>
        WarmingUp,
        /// <summary>
        /// Printer stopped.
        /// </summary>
        Stopped,
        /// <summary>
        /// Printer offline.
        /// </summary>
        Offline,
    }
}
