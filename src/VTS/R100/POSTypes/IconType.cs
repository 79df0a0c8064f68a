namespace Galsabex.Payments.VTS.R100.POSTypes
{
    /// <summary>
    /// Icon shown on a dialog.
    /// </summary>
    public enum IconType
    {
        /// <summary>
        /// None shows no icon on the dialog.
        /// </summary>
        None = 0,
        Cross = 1,
        Exclamation = 2,
        Information = 3,
        Question = 4,
        Tick = 5,
    }
}
