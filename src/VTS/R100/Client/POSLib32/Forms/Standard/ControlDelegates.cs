using System;
using System.Windows.Forms;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Standard
{
    /// <summary>
    /// Delegate for when the state of the participating control is valid and the 
    /// OK button should become enabled.
    /// </summary>
    internal delegate void ValidationDelegate(bool valid);

    /// <summary>
    /// Delegate for when a button with the given code is clicked.
    /// </summary>
    internal delegate void ButtonClickDelegate(string buttonCode);

    /// <summary>
    /// Delegate for when input needs to be validated.
    /// </summary>
    internal delegate void InputValidationDelegate();
}
