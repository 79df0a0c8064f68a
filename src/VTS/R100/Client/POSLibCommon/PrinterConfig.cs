namespace Galsabex.Payments.VTS.R100.Client.POSLibCommon
{
    /// <summary>
    /// Abstract base class for printer-specific configurations.
    /// </summary>
    public abstract class PrinterConfig
    {
        protected PrinterConfig()
        {
        }
    }
}
