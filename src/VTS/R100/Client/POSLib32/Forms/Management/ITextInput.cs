/*
 * Declares a text entry field that takes appended text and single-character deletion, reports its
 * length limit and numeric-only flag, and can be activated, deactivated or focused.
 */
using System.Windows.Forms;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Management
{
    public interface ITextInput 
    {
        string Text { get; set; }

        int MaxLength { get; }

        void AddText(string text);

        bool DeleteChar();

        bool IsNumericOnly { get; }

        void Activate();

        void Deactivate();

        bool Focus();
    }
}
