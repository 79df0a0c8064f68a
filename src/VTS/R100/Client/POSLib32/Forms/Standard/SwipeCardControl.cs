/*
 * Lets the user type a card number and a two-digit expiry month and year when the dialog permits
 * manual entry, and collapses to nothing when it does not. Every text change reruns
 * ValidateControl, which checks the number, month and year in that order and shows a warning icon
 * beside the date. The result goes to the validation callback given to the constructor. A shared
 * KeyPress filter limits the boxes to digits, backspace and '.'. GetResultData returns the number
 * and a combined year-month string.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Galsabex.Payments.VTS.R100.POSTypes;
using Galsabex.Payments.Core;
using System.Text.RegularExpressions;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Standard
{
    /// <summary>
    /// Control for manual entry of a card number and expiry date.
    /// </summary>
    internal class SwipeCardControl : DataControl
    {
        private POSCardSwipeDialog dialog_ = null;
        private Panel panelDetails_;
        private Panel panelDate_;
        private TextBox txtYear_;
        private ValidationDelegate validateHandler_;
        private TextBox txtManualPAN_;
        private PanelBorderControl borderedPanel_ = new PanelBorderControl();
        private Panel panel_;
        private TextBox txtMonth_;
        private Label lblDate_;
        private Label lblYY_;
        private Label lblMM_;
        private Label lblManualPAN_;
        /// <summary>
        /// error_ flags an invalid entry as a whole and sits beside the date; errorPAN_ flags the
        /// card number alone and sits right of its text box.
        /// </summary>
        private ImageButton error_ = new ImageButton(17, 17);
        private ImageButton errorPAN_ = new ImageButton(17, 17);
        private System.ComponentModel.Container components = null;

        public SwipeCardControl(POSCardSwipeDialog dialog, ValidationDelegate handler, Font dataFont)
        {
            dialog_ = dialog;
            InitialiseComponent(dataFont);
            this.validateHandler_ = handler;
            // Reports initial validity at once. When manual entry is disabled the control never
            // blocks, so true is reported.
            if (dialog_.AllowManualPAN)
            {
                validateHandler_(ValidateControl());
            }
            else
            {
                validateHandler_(true);
            }
        }

        public override void Initialise(int width)
        {
            this.Width = width;
            // Disabled manual entry shrinks the control to 0x0 and hides it. Otherwise panel_ is
            // centred: width 300 and a panel width of 140 give X 80.
            if (!dialog_.AllowManualPAN)
            {
                this.Height = 0;
                this.Width = 0;
                this.Visible = false;
            }
            else
            {
                panel_.Location = new Point(width / 2 - panel_.Width / 2, panel_.Location.Y);
            }
        }

        public override int GetPreferredWidth()
        {
            return panel_.Width;
        }

        public override bool ValidateControl()
        {
            // Each check runs only if the previous one passed, so an invalid number leaves month
            // and year unchecked; error_ shows whenever any of the three fails.
            bool valid = false;

            if (ValidateManualPAN())
            {
                valid = true;
            }
            if (valid)
            {
                valid = ValidateMonth();
            }
            if (valid)
            {
                valid = ValidateYear();
            }

            error_.Visible = !valid;
            return valid;
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // Also disposes the control's Font, which InitialiseComponent set to the dataFont
                // passed to the constructor, so that font is unusable afterwards.
                this.Font.Dispose();
            }
            base.Dispose(disposing);
        }

        public override ArrayList GetResultData()
        {
            ArrayList arr = new ArrayList();
            arr.Add(txtManualPAN_.Text);
            // Format "200#" pads the year to three digits behind a literal 2, and "0#" pads the
            // month to two. Year 25 and month 3 give "202503", and year 7 gives "2007". int.Parse
            // throws on text that ValidateControl would reject.
            arr.Add(string.Format("{0}{1}", int.Parse(txtYear_.Text).ToString("200#"), int.Parse(txtMonth_.Text).ToString("0#")));
            return arr;
        }

        private bool ValidateYear()
        {
            try
            {
                // Any integer the text parses to is accepted; only parsing is checked, not the
                // year's range.
                int year = int.Parse(txtYear_.Text.Trim());
                return true;
            }
            catch { return false; }
        }

        private bool ValidateMonth()
        {
            try
            {
                int month = int.Parse(txtMonth_.Text);
                if (month > 0 && month <= 12)
                {
                    return true;
                }
                return false;
            }
            catch { return false; }
        }

        private bool ValidateManualPAN()
        {
            // An empty number fails before errorPAN_ is touched, so its icon keeps whatever
            // visibility it had.
            if (txtManualPAN_.Text.Trim() == "")
            {
                return false;
            }
            // The length must be 13 to 19 and every character a digit; MaxLength 19 already caps
            // the upper end.
            if (txtManualPAN_.Text.Length > 12 && txtManualPAN_.Text.Length < 20)
            {
                Regex r = new Regex("^\\d*$");
                if (r.IsMatch(txtManualPAN_.Text))
                {
                    errorPAN_.Visible = false;
                    return true;
                }
            }
            errorPAN_.Visible = true;
            return false;
        }

        private void InitialiseComponent(Font dataFont)
        {

            Font = dataFont;

            int heightOfPadingRequired = 10;

            panelDetails_ = new Panel();
            panelDetails_.Font = dataFont;
            panelDetails_.TabStop = false;
            panelDate_ = new Panel();
            panelDate_.Font = dataFont;
            panelDate_.TabStop = false;
            txtYear_ = new TextBox();
            txtYear_.Font = dataFont;
            txtManualPAN_ = new TextBox();
            txtManualPAN_.Font = dataFont;
            txtMonth_ = new TextBox();
            txtMonth_.Font = dataFont;
            lblDate_ = new Label();
            lblDate_.Font = dataFont;
            lblDate_.UseCompatibleTextRendering = true;
            lblYY_ = new Label();
            lblYY_.Font = dataFont;
            lblYY_.UseCompatibleTextRendering = true;
            lblMM_ = new Label();
            lblMM_.Font = dataFont;
            lblMM_.UseCompatibleTextRendering = true;
            lblManualPAN_ = new Label();
            lblManualPAN_.Font = dataFont;
            lblManualPAN_.UseCompatibleTextRendering = true;
            panel_ = new Panel();
            panel_.Font = dataFont;
            errorPAN_.Font = dataFont;
            errorPAN_.Image = ImageCollection.ValidationWarning;
            // Placed just right of the 115-wide number box, leaving a 3-pixel gap.
            errorPAN_.Location = new Point(114 + 4, 16);
            errorPAN_.TabStop = false;
            error_.Font = dataFont;
            error_.Image = ImageCollection.ValidationWarning;
            error_.TabStop = false;


            this.panelDetails_.Controls.Add(this.lblDate_);
            this.panelDetails_.Controls.Add(this.lblManualPAN_);
            this.panelDetails_.Controls.Add(this.txtManualPAN_);
            this.panelDetails_.Controls.Add(this.errorPAN_);
            panelDetails_.Location = new Point(0, 0);
            panelDetails_.Size = new Size(114 + 31, 53);

            this.panelDate_.Controls.Add(this.txtMonth_);
            this.panelDate_.Controls.Add(this.txtYear_);
            this.panelDate_.Controls.Add(this.lblYY_);
            this.panelDate_.Controls.Add(this.lblMM_);
            panelDate_.Location = new Point(22, 5);
            panelDate_.Size = new Size(70, 30);
            this.borderedPanel_.Controls.Add(this.panelDate_);
            borderedPanel_.TabStop = true;
            // The height is the date panel's 30 plus 10 padding, giving 40.
            borderedPanel_.Size = new Size(115, panelDate_.Height + heightOfPadingRequired);
            borderedPanel_.Location = new Point(0, 54);

            // Centres error_ vertically beside borderedPanel_: X is 115 + 3 = 118, and Y is 40 / 2
            // - error_.Height / 2 + 54.
            error_.Location = new Point(borderedPanel_.Width + 3, borderedPanel_.Height / 2 - error_.Height / 2 + borderedPanel_.Location.Y);
            txtManualPAN_.Location = new Point(0, 16);
            txtManualPAN_.MaxLength = 19;
            txtManualPAN_.Size = new Size(115, 16);
            txtManualPAN_.TextChanged += new EventHandler(txtManualPAN_TextChanged);
            txtManualPAN_.KeyPress += new KeyPressEventHandler(textBox_KeyPress);
            txtManualPAN_.BackColor = Color.White;
            // Tab order runs number (0), month (1), year (2).
            txtManualPAN_.TabIndex = 0;
            lblDate_.Location = new Point(0, 38);
            lblDate_.Size = new Size(115, 16);
            lblDate_.Text = "Expiry Date";
            lblYY_.Location = new Point(44, 0);
            lblYY_.Size = new Size(24, 13);
            lblYY_.Text = "YY";
            txtYear_.Location = new Point(38, 13);
            txtYear_.MaxLength = 2;
            txtYear_.Size = new Size(32, 16);
            txtYear_.TextChanged += new EventHandler(txtYear_TextChanged);
            txtYear_.KeyPress += new KeyPressEventHandler(textBox_KeyPress);
            txtYear_.BackColor = Color.White;
            txtYear_.TabIndex = 2;
            lblMM_.Location = new Point(6, 0);
            lblMM_.Size = new Size(24, 13);
            lblMM_.Text = "MM";
            txtMonth_.Location = new Point(0, 13);
            txtMonth_.MaxLength = 2;
            txtMonth_.Size = new Size(32, 16);
            txtMonth_.TextChanged += new EventHandler(txtMonth_TextChanged);
            txtMonth_.KeyPress += new KeyPressEventHandler(textBox_KeyPress);
            txtMonth_.BackColor = Color.White;
            txtMonth_.TabIndex = 1;
            lblManualPAN_.Location = new Point(0, 0);
            lblManualPAN_.Size = new Size(115, 16);
            lblManualPAN_.Text = "Manual PAN";

            panel_.Controls.Add(this.panelDetails_);
            panel_.TabStop = false;
            panel_.Controls.Add(this.borderedPanel_);
            panel_.Controls.Add(error_);
            // The overall size comes from the rightmost and lowest children: height 40 + 54 = 94,
            // which also becomes this control's height.
            panel_.Width = error_.Width + error_.Location.X;
            panel_.Height = borderedPanel_.Height + borderedPanel_.Location.Y;

            this.Controls.Add(panel_);
            this.Height = panel_.Height;
            this.TabStop = true;
        }

        /// <summary>
        /// Each edit revalidates the whole control, not just this box, so the callback always gets
        /// the combined result.
        /// </summary>
        private void txtManualPAN_TextChanged(object sender, EventArgs e)
        {
            validateHandler_(ValidateControl());
        }

        private void txtMonth_TextChanged(object sender, EventArgs e)
        {
            validateHandler_(ValidateControl());
        }

        private void txtYear_TextChanged(object sender, EventArgs e)
        {
            validateHandler_(ValidateControl());
        }

        private void textBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            Regex r = new Regex("^\\d*$");
            // Digits are inserted by hand. The key replaces the selection, or is inserted at the
            // caret when the text is below MaxLength, and the caret then moves past it.
            if (r.IsMatch(e.KeyChar.ToString()))
            {
                string oldText = tb.Text;
                // Example: text "12" with MaxLength 2 and no selection ignores the key; selecting
                // the "2" (start 1, length 1) and typing 5 yields "15" with the caret at 2.
                if ((oldText.Length < tb.MaxLength) || tb.SelectionLength > 0)
                {
                    int selectionStart = tb.SelectionStart;
                    int selectionLength = tb.SelectionLength;
                    string beforeSel = oldText.Substring(0, tb.SelectionStart);
                    string afterSel = oldText.Substring(selectionStart + selectionLength, tb.Text.Length - (selectionStart + selectionLength));
                    // Assigning Text raises TextChanged, which revalidates the control.
                    tb.Text = beforeSel + e.KeyChar.ToString() + afterSel;
                    tb.SelectionStart = selectionStart + 1;
                }
            }
            // Every key except '.' and backspace is marked handled. Digits are therefore not
            // inserted a second time by the default processing, and other keys are dropped; '.'
            // and backspace go through to the TextBox.
            if (e.KeyChar != '.'
                    && e.KeyChar != 8)  // backspace
            {
                e.Handled = true;
            }
        }
    }
}
