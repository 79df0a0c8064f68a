namespace Galsabex.Payments.VTS.R100.VTSLinkRenderer11
{
    /// <summary>
    /// Result of a VTSLink operation.
    /// </summary>
    public enum ResultCode
    {
        /// <summary>
        /// The numeric values may be relied on outside this code, so they should not be renumbered.
        /// </summary>
        OK = 0,
        FAILED = 1,
    }
}
