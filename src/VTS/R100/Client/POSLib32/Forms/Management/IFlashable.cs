namespace Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Management
{
    /// <summary>
    /// Controls that can be made to flash; each StartFlash call is paired with an EndFlash call.
    /// </summary>
    interface IFlashable
    {
        /// <summary>
        /// Start flashing this instance of the control.
        /// </summary>
        void StartFlash();

        /// <summary>
        /// Stop flashing this instance of the control.
        /// </summary>
        void EndFlash();
    }
}
