using System;

using Galsabex.Payments.VTS.R100.Client.POSLib32.Forms;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Management
{
    /// <summary>
    /// Passes edits to the active text input: adding text, deleting a character, or executing the
    /// keyboard.
    /// </summary>
    internal interface ITextController
    {
        /// <summary>
        /// The text to be added to the text input
        /// </summary>
        /// <param name="text">Text to add</param>
        void AddText(String text);

        void DeleteChar();

        void ExecuteKeyboard();
    }
}
