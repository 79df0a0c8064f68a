namespace Galsabex.Payments.VTS.R100.Client.POSLibCommon
{
    /// <summary>
    /// Outcome of a request.
    /// </summary>
    public enum RequestResult
    {
        /// <summary>
        /// Only OK means success.
        /// </summary>
        OK = 0,
        NoConnection = 1,
        GeneralFailure = 2,
    }
}
