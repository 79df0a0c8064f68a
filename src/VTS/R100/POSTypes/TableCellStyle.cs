namespace Galsabex.Payments.VTS.R100.POSTypes
{
    /// <summary>
    /// Display style of a table cell.
    /// </summary>
    public enum TableCellStyle
    {
        /// <summary>
        /// The numeric values are part of the shared contract.
        /// </summary>
        Alternate = 0,
        Inverse = 1,
        Negative = 2,
        Normal = 3,
        Positive = 4,
    }
}
