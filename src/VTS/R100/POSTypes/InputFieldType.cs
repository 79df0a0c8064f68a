namespace Galsabex.Payments.VTS.R100.POSTypes
{
    /// <summary>
    /// Kind of value entered in an input field.
    /// </summary>
    public enum InputFieldType
    {
        /// <summary>
        /// Date is 0; the numbers should stay fixed.
        /// </summary>
        Date = 0,
        Numeric = 1,
        Password = 2,
        Text = 3,
    }
}
