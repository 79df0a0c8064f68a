using System;
using System.Diagnostics;
using System.Windows.Forms;
using Galsabex.Payments.Core.Logging;
using Galsabex.Payments.VTS.R100.POSTypes;
using Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Standard;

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

    /// <summary>
    /// Types the keypad's keys into the form's text field: the focused one, or else the first
    /// enabled one on the form.
    /// </summary>
    internal class TextInputManager : ITextController
    {
        private Form form_;
        private static SimpleLogger log_ = new SimpleLogger("TextInputManager");

        public TextInputManager(Form form)
        {
            form_ = form;
        }

        public void AddText(String text)
        {
            TextBox textBox = TargetTextBox();
            if (textBox != null && (textBox.MaxLength <= 0 || textBox.TextLength + text.Length <= textBox.MaxLength))
            {
                textBox.Text += text;
                textBox.SelectionStart = textBox.TextLength;
            }
        }

        public void DeleteChar()
        {
            TextBox textBox = TargetTextBox();
            if (textBox != null && textBox.TextLength > 0)
            {
                textBox.Text = textBox.Text.Substring(0, textBox.TextLength - 1);
                textBox.SelectionStart = textBox.TextLength;
            }
        }

        /// <summary>
        /// Opens the system's on-screen keyboard for letters.
        /// </summary>
        public void ExecuteKeyboard()
        {
            TextBox textBox = TargetTextBox();
            if (textBox != null)
            {
                textBox.Focus();
            }
            try
            {
                Process.Start("osk.exe");
            }
            catch (Exception e)
            {
                log_.LogWarning("Could not start the on-screen keyboard - {0}", e.Message);
            }
        }

        private TextBox TargetTextBox()
        {
            TextBox active = form_.ActiveControl as TextBox;
            return (active != null) ? active : FindTextBox(form_, false);
        }

        /// <summary>
        /// Finds the first enabled text field under the control; with lettersOnly, one that is not
        /// a numeric field.
        /// </summary>
        public static TextBox FindTextBox(Control parent, bool lettersOnly)
        {
            foreach (Control control in parent.Controls)
            {
                if (control is TextBox && control.Enabled)
                {
                    return (TextBox)control;
                }
                TextBox found = (lettersOnly && control is NumericText) ? null : FindTextBox(control, lettersOnly);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
