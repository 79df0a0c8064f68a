using Galsabex.Payments.VTS.R100.POSTypes;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Management
{
    /// <summary>
    /// Method to determine where a container should be placed in the host's client area.
    /// </summary>
    public enum HorizontalLocation
    {
        Left,
        Center,
        Right,
        /// <summary>
        /// Default leaves the horizontal placement to the host.
        /// </summary>
        Default
    }

    /// <summary>
    /// Method to determine where a container should be placed in the host's client area.
    /// </summary>
    public enum VerticalLocation
    {
        Top,
        Center,
        Bottom,
        /// <summary>
        /// Default leaves the vertical placement to the host.
        /// </summary>
        Default
    }
}
