namespace Galsabex.Payments.VTS.R100.POSTypes
{
    /// <summary>
    /// Kind of receipt to print.
    /// </summary>
    public enum ReceiptType
    {
        /// <summary>
        /// Unspecified is 0, the default.
        /// </summary>
        Unspecified = 0,
        Customer = 1,
        Merchant = 2,
        SignatureSlip = 3,
    }
}
