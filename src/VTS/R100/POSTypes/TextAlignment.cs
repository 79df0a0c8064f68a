namespace Galsabex.Payments.VTS.R100.POSTypes
{
    /// <summary>
    /// Horizontal alignment of text.
    /// </summary>
    public enum TextAlignment
    {
        /// <summary>
        /// AlignCenter is 0, the default value.
        /// </summary>
        AlignCenter = 0,
        AlignLeft = 1,
        AlignRight = 2,
    }
}
